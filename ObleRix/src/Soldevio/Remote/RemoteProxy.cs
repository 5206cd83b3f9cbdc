using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Microsoft.Win32;

namespace Soldevio.Remote
{
    public class RemoteProxy
    {
        /// <summary>
        /// Empty when the product's install folder cannot be found in the registry; starting the
        /// server then fails.
        /// </summary>
        private static readonly string ServerPath;
        private static readonly object _sync = new object();
        private static RemoteProxy _singleton = null;

        static RemoteProxy()
        {
            var dir = GetProductFamilyPath(ppnFamilyName);
            // The server executable lives in the Kernel subfolder of the product's install
            // location.
            ServerPath = (String.IsNullOrEmpty(dir)) ? dir : System.IO.Path.Combine(dir, "Kernel", "Soldevio.Remote.Server.exe");
        }

        private readonly Remote.IRemoteServer _proxy;
        private readonly Process _process;
        private static readonly string RegPathUninstall = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";
        private static readonly string ppnFamilyName = @"SOLDEVIO_NEURAL";

        public static string ppnProductName = @"SOLDEVIO Professional Neural";
        public static string ppnVersion = @"22";
        private static string GetProductFamilyPath(string productFamilyName)
        {
            try
            {
                using (RegistryKey uninstallKey = Registry.LocalMachine.OpenSubKey(RegPathUninstall, false))
                {
                    // Matches an uninstall entry by both ProductFamily and DisplayVersion; an
                    // entry missing either value, or holding one that is no text, does not match.
                    string productKeyName = uninstallKey.GetSubKeyNames().FirstOrDefault(keyName =>
                    {
                        using (RegistryKey productKey = uninstallKey.OpenSubKey(keyName))
                            return (productKey?.GetValue("ProductFamily") as string == productFamilyName) && (productKey.GetValue("DisplayVersion") as string == ppnVersion);
                    });
                    if (!String.IsNullOrEmpty( productKeyName))
                    {
                        // Replaces the default product name with the matching registry key's name.
                        ppnProductName = productKeyName;
                        string installFolder;
                        using (RegistryKey productKey = uninstallKey.OpenSubKey(productKeyName))
                            installFolder = (string)productKey.GetValue("InstallLocation");
                        if (!String.IsNullOrEmpty(installFolder))
                            return installFolder;
                    }
                }
            }
            catch
            {
            }
            return String.Empty;
        }

        private RemoteProxy(Process process, Remote.IRemoteServer proxy)
        {
            _process = process;
            _proxy = proxy;
        }

        public static RemoteProxy Instance
        {
            get
            {
                // Double-checked lock, so only one server process and one channel are created per
                // process. The field is read once into a local, since the server's exit clears it
                // at any time.
                RemoteProxy singleton = _singleton;
                if (singleton == null)
                {
                    lock (_sync)
                    {
                        singleton = _singleton;
                        if (singleton == null)
                        {
                            Process process;
                            int port;

                            var props = new Hashtable();
                            // Remoting timeout in milliseconds, 60 seconds.
                            props.Add("timeout", 60000);
                            // The server is started before the channel is registered, because the
                            // port is only known once the server has printed it. The channel is
                            // registered once, as a restarted server is reached through it too.
                            process = RunServer(out port);
                            if (ChannelServices.GetChannel("tcp") == null)
                                ChannelServices.RegisterChannel(new TcpChannel(props, null, null), false);

                            var proxy = (Remote.IRemoteServer)Activator.GetObject(typeof(Remote.IRemoteServer), String.Format("tcp://localhost:{0}/RemoteServer", port));
                            _singleton = singleton = new RemoteProxy(process, proxy);
                        }
                    }
                }

                return singleton;
            }
        }

        public String Invoke(String command, String parameters)
        {
            return _proxy.Invoke(command, parameters);
        }

        static Process RunServer(out int port)
        {
            Process p = new Process();
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.FileName = ServerPath;
            // The host process id is passed to the server as its argument.
            p.StartInfo.Arguments = Process.GetCurrentProcess().Id.ToString();
            p.StartInfo.RedirectStandardOutput = true;

            if (!p.Start())
            {
                throw new InvalidOperationException("Can't create process: " + ServerPath);
            }

            // The first line the server writes to stdout must be the port number; anything else
            // makes Parse throw, and the server is then stopped.
            try
            {
                port = Int32.Parse(p.StandardOutput.ReadLine());
            }
            catch
            {
                if (!p.HasExited)
                    p.Kill();
                p.Dispose();
                throw;
            }

            p.EnableRaisingEvents = true;
            p.Exited += new EventHandler((sender, e) =>
                    {
                    // When the server exits, the next access to Instance starts a new server.
                    _singleton = null;
                    });

            return p;
        }
    }
}
