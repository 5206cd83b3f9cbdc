/*
 * A single string-in, string-out entry point that takes a command name and its serialized
 * parameters.
 */
namespace Soldevio.Remote
{
	public interface IRemoteServer
	{
		string Invoke(string command, string parameters);
	}
}
