/*
 * Hosts RemoteServer as a .NET Remoting singleton on a loopback TCP port for as long as a given
 * parent process lives. Main picks a free port and checks the parent process id. It then registers
 * the channel and service and writes the port number to standard output. Finally it blocks on
 * ExitEvent until the parent's Exited handler sets it.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;

using Soldevio.Logging;

namespace Soldevio.Remote
{
	public class Program
	{
		private static readonly ManualResetEvent ExitEvent;

		static Program()
		{
			ExitEvent = new ManualResetEvent(false);

			// Runs before Main, so assembly resolution is hooked before any Soldevio type is
			// touched.
			Resolver.InitResolver(true);
		}

		private static void Main(string[] args)
		{
			int port;
			Process parent;

			// Binding to port 0 lets the OS choose a free loopback port; the socket is closed
			// again so the channel can claim that number.
			using (var socket = new Socket(SocketType.Stream, ProtocolType.Tcp))
			{
				socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
				port = ((IPEndPoint)socket.LocalEndPoint).Port;
			}

			if (!ParseArgs(args, out parent)) return;

			try
			{
				IDictionary channelProperties = new Hashtable();
				channelProperties["port"] = port;
				// With rejectRemoteRequests set, the channel accepts connections only from the
				// local machine.
				channelProperties["rejectRemoteRequests"] = true;

				var channel = new TcpChannel(channelProperties, null, null);

				RemotingConfiguration.CustomErrorsMode = CustomErrorsModes.Off;
				ChannelServices.RegisterChannel(channel, false);

				RemotingConfiguration.RegisterWellKnownServiceType(
					typeof(RemoteServer),
					"RemoteServer",
					WellKnownObjectMode.Singleton);
			}
			catch (Exception ex)
			{
				Logger.Write(ex);

				return;
			}

			// The port is printed only once registration has succeeded; if registration fails,
			// nothing is printed and the process exits.
			Console.WriteLine(port.ToString());

			ExitEvent.WaitOne();

			// Keeps the parent Process object, whose Exited event releases the wait, reachable
			// until the wait ends.
			GC.KeepAlive(parent);
		}

		private static bool ParseArgs(string[] args, out Process process)
		{
			process = null;

			try
			{
				if (args.Length < 1)
				{
					throw new ArgumentException("Invalid command line");
				}

				// A missing or non-numeric argument, or a process id that isn't running, throws
				// here; the exception is logged and Main returns without serving.
				process = Process.GetProcessById(int.Parse(args[0]));
				process.EnableRaisingEvents = true;
				process.Exited += (sender, e) => ExitEvent.Set();

				return true;
			}
			catch (Exception ex)
			{
				Logger.Write(ex);

				return false;
			}
		}
	}
}
