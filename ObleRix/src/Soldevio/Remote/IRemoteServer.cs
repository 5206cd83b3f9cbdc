/*
 * Declares one text command call: a command and its parameters in, a text result out.
 */
using System;

namespace Soldevio.Remote
{
    public interface IRemoteServer
    {
        String Invoke(String command, String parameters);
    }
}
