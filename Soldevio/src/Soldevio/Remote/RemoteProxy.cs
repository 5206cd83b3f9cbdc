/*
 * Starts a local server process on demand, reads its TCP port from the first line of its output,
 * and exposes one .NET Remoting proxy whose Invoke forwards a command and a parameter string to
 * that server. The static constructor finds the server executable once, from the install folder
 * recorded under the machine's uninstall registry entries. Instance creates the process, channel
 * and proxy together under a lock. When the process exits, the singleton is cleared, so the next
 * Instance call starts a fresh server.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Soldevio.Remote;
using System.Collections;
using System.Linq;
using Microsoft.Win32;

namespace Soldevio.Remote
{
    public class P4TTranslateFormatParameters
    {
        public string Text;
        public int DirId;
        public Guid Topic;
    }

    public class GetTopicsForUserParameters
    {
        public string CurrentUIlanguage;
        public int DirId;
    }

    public class GetDirectionsForUserParameters
    {
        public string CurrentUIlanguage;
    }

    public class RemoteProxy
    {
        /// <summary>
        /// Left empty when no matching install entry is found; otherwise it is the install folder
        /// plus Kernel\Soldevio.Remote.Server.exe.
        /// </summary>
        private static readonly string ServerPath;

        static readonly object _sync = new object();
        static RemoteProxy _singleton = null;

        readonly IRemoteServer _proxy;
        readonly Process _process;

        private static readonly string RegPathUninstall = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";
        /// <summary>
        /// Compared with each uninstall subkey's ProductFamily value; ppnVersion is compared with
        /// its DisplayVersion.
        /// </summary>
        private static readonly string ppnFamilyName = "SOLDEVIO_NEURAL";

        public static string ppnProductName = "SOLDEVIO Professional Neural";
        public static string ppnVersion = "22";
        
        static RemoteProxy()
        {
            string ppnPath = GetProductFamilyPath(ppnFamilyName);

            ServerPath = string.IsNullOrEmpty(ppnPath) ? ppnPath : Path.Combine(ppnPath, "Kernel", "Soldevio.Remote.Server.exe");
        }

        private static string GetProductFamilyPath(string productFamilyName)
        {
            try {
                // Any registry failure, including a missing key that leaves uninstallKey null,
                // lands in the empty catch below, and the method returns an empty string.
                using (RegistryKey uninstallKey = Registry.LocalMachine.OpenSubKey(RegPathUninstall, false)) {
                    string[] keyNames = uninstallKey.GetSubKeyNames();

                    // Both ProductFamily and DisplayVersion must match; the first matching subkey
                    // wins. A missing subkey or a value that is no text does not match.
                    string productKeyName = keyNames.FirstOrDefault(keyName =>
                    {
                        using (RegistryKey productKey = uninstallKey.OpenSubKey(keyName))
                            return productKey?.GetValue("ProductFamily") as string == productFamilyName
                            && productKey.GetValue("DisplayVersion") as string == ppnVersion;
                    });

                    if (!string.IsNullOrEmpty(productKeyName))
                    {
                        // Holds the matching subkey's name rather than a display name, and is
                        // overwritten only when a match is found.
                        ppnProductName = productKeyName;

                        string productFamilyPath;
                        using (RegistryKey productKey = uninstallKey.OpenSubKey(productKeyName))
                            productFamilyPath = (string)productKey.GetValue("InstallLocation");

                        if (!string.IsNullOrEmpty(productFamilyPath))
                        {
                            return productFamilyPath;
                        }
                    }
                }
            }
            catch { }

            return string.Empty;
        }

        private RemoteProxy(Process process, IRemoteServer proxy)
        {
            _process = process;
            _proxy = proxy;
        }


        public static RemoteProxy Instance
        {
            get
            {
                // Double-checked lock, so only one server process gets started even when several
                // threads race here. The field is read once into a local, since the server's exit
                // clears it at any time.
                RemoteProxy singleton = _singleton;
                if (singleton == null)
                {
                    lock (_sync)
                    {
                        singleton = _singleton;
                        if (singleton == null)
                        {

                            Hashtable properties = new Hashtable();
                            // Remoting call timeout in milliseconds: 60 * 1000 = 60,000, so one
                            // minute.
                            properties["timeout"] = 60 * 1000;
                            var process = RunServer(out int port);

                            var channel =   new TcpChannel(properties, null, null);
                            // A channel with the same name is registered only once per process, so
                            // a restart after the server exits reuses the existing registration
                            // instead of failing.
                            if (ChannelServices.GetChannel(channel.ChannelName) == null)
                                ChannelServices.RegisterChannel(channel, false);

                            var proxy = (IRemoteServer)Activator.GetObject(typeof(IRemoteServer), String.Format("tcp://localhost:{0}/RemoteServer", port));
                            _singleton = singleton = new RemoteProxy(process, proxy);
                        }
                    }
                }
                return singleton;
            }
        }

        /// <summary>
        /// Passes the call straight through the Remoting proxy, so transport and server exceptions
        /// reach the caller unchanged.
        /// </summary>
        public string Invoke(string command, string parameters)
        {
            return _proxy.Invoke(command, parameters);
        }

        static Process RunServer(out int port)
        {
            var p = new Process();
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.FileName = ServerPath;
            // The server receives this process's id as its only argument.
            p.StartInfo.Arguments = Process.GetCurrentProcess().Id.ToString();
            p.StartInfo.RedirectStandardOutput = true;
            if (!p.Start())
                throw new InvalidOperationException("Can't create process: " + ServerPath);
            // The server must write its port number as the first line of its output; anything else
            // makes int.Parse throw, and the server is then stopped.
            try
            {
                port = int.Parse(p.StandardOutput.ReadLine());
            }
            catch
            {
                if (!p.HasExited)
                    p.Kill();
                p.Dispose();
                throw;
            }

            // Exited fires only with EnableRaisingEvents set; without it the singleton would never
            // reset and would keep pointing at a dead server.
            p.EnableRaisingEvents = true;
            p.Exited += (sender, e) => _singleton = null;

            return p;
        }
    }
}
