/*
 * Dispatches string commands to translator operations, taking JSON parameters and returning JSON
 * or plain text. Each handler deserializes its parameter class and may switch the calling thread's
 * UI culture. It then calls the translator, which is created once on first use. The handlers turn
 * their own failures into an empty string. Any exception that reaches Invoke, such as one from
 * CheckLicense, is logged and becomes null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Principal;
using System.Text;
using System.Threading;

using Newtonsoft.Json;

using Soldevio.Data;
using Soldevio.Logging;
using Soldevio.Remote.My;

using SoldevioTranslator = Soldevio.Translation.Translator;

namespace Soldevio.Remote
{
	public class RemoteServer : MarshalByRefObject, IRemoteServer
	{
		private SoldevioTranslator _tr;
		private readonly object _trSync = new object();
		public SoldevioTranslator SoldevioTranslator
		{
			get
			{
				// Created once, on first use, under the current Windows user; concurrent first
				// calls wait for that one.
				lock (_trSync)
				{
					if (_tr == null)
					{
						var user = WindowsIdentity.GetCurrent().Name;

						_tr = new SoldevioTranslator(user, true);
					}

					return _tr;
				}
			}
		}

		public string Invoke(string command, string parameters)
		{
			try
			{
				if (string.IsNullOrEmpty(command))
				{
					// A null or empty command lands in the catch below, so the caller gets null.
					throw new ArgumentNullException("command");
				}

				switch (command)
				{
					case "GetDirectionsForUser":
						return GetDirectionsForUser(parameters);
					case "GetTopicsForUser":
						return GetTopicsForUser(parameters);
					case "P4TTranslateFormat":
						return P4TTranslateFormat(parameters);
					case "CheckLicense":
						return CheckLicense();
					default:
						// Unknown commands are echoed back: command "Ping" with parameters "x"
						// returns "Ping: x".
						return command + ": " + parameters;
				}
			}
			catch (Exception ex)
			{
				Logger.Write(ex);

				return null;
			}
		}

		private string GetDirectionsForUser(string parameters)
		{
			try
			{
				// Any failure here returns an empty string without logging, including unparseable
				// JSON, null parameters or an unknown culture name.
				var par = JsonConvert.DeserializeObject<GetDirectionsForUserParameters>(parameters);
				if (!string.IsNullOrEmpty(par.CurrentUIlanguage))
				{
					// The culture stays set on this thread after the call returns.
					Thread.CurrentThread.CurrentUICulture = new CultureInfo(par.CurrentUIlanguage);
				}

				return JsonConvert.SerializeObject(SoldevioTranslator.DataManager.GetDirectionsForUser());
			}
			catch
			{
				return string.Empty;
			}
		}

		private string GetTopicsForUser(string parameters)
		{
			try
			{
				// Failures are swallowed the same way as in GetDirectionsForUser.
				var par = JsonConvert.DeserializeObject<GetTopicsForUserParameters>(parameters);
				if (!string.IsNullOrEmpty(par.CurrentUIlanguage))
				{
					Thread.CurrentThread.CurrentUICulture = new CultureInfo(par.CurrentUIlanguage);
				}

				return JsonConvert.SerializeObject(SoldevioTranslator.DataManager.GetTopicsForUser(par.DirId));
			}
			catch
			{
				return string.Empty;
			}
		}

		private string P4TTranslateFormat(string parameters)
		{
			var result = string.Empty;

			// GetTempFileName creates both files on disk, so the finally block must delete them on
			// every path.
			var source = Path.GetTempFileName();
			var output = Path.GetTempFileName();

			try
			{
				var par = JsonConvert.DeserializeObject<P4TTranslateFormatParameters>(parameters);

				// The text is written as UTF-16 with a byte order mark. The reader below detects
				// the output's encoding from its byte order mark and defaults to UTF-8.
				using (var sw = new StreamWriter(source, false, Encoding.Unicode))
				{
					sw.Write(par.Text);
				}

				var properties = new Properties();
				properties.SetValue("IFConverterFormat", 28);

				// The per-topic data is built for the same direction and topic that the
				// translation uses.
				var myData = new ConfigMyDataImpl().MakeMyDataForTopic(SoldevioTranslator.DataManager, par.DirId, par.Topic);

				SoldevioTranslator.TranslateFormat(source, output, properties, par.DirId, par.Topic, myData);

				using (var sr = new StreamReader(output))
				{
					result = sr.ReadToEnd();
				}
			}
			catch (Exception ex)
			{
				// Failures are logged and yield an empty string; the temp files are still removed.
				Logger.Write(ex);
				result = string.Empty;
			}
			finally
			{
				File.Delete(source);
				File.Delete(output);
			}

			return result;
		}

		private string CheckLicense()
		{
			LicenseState state;
			DateTime date;

			// The license state and date outputs are discarded; only the call's return value is
			// sent, as text.
			return SoldevioTranslator.DataManager.TryCheckLicense(out state, out date).ToString();
		}

		public RemoteServer()
		{
		}
	}
}
