/*
 * Contract for the remote server: takes a command and a parameter string, returns a string.
 */
namespace Soldevio.Remote
{
	public interface IRemoteServer
	{
		string Invoke(string command, string parameters);
	}
}
