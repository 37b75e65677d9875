/*
 * Lazily created single application object for the terminal server. It builds database connection
 * strings from configured settings and opens a new database context on each access. It also
 * exposes the logger and falls back to the Windows event log when that logger cannot be reached.
 */
using Newtonsoft.Json;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DbMgr;
using System;
using System.Diagnostics;

namespace Brabenia.TimeCard.TcTerminalServer {
	internal class TerminalServerApp : Application {
		public static readonly ApplicationProperties Config = new ApplicationProperties();

		private static TerminalServerApp instance = null;

		private static readonly string ApplicatioName = "TerminalServer";

		public TerminalServerApp(string Name) : base(Name) { }

		/// <summary>
		/// Read again from Config on every access, so settings changes apply to later reads.
		/// </summary>
		public string ConnectionString =>
			ContextTIMECARD.CreateConnection(
				Config.Get(Settings.CONNECTION_DB_USER),
				Config.Get(SecretSettings.CONNECTION_DB_PASSWORD),
				Config.Get(Settings.CONNECTION_DB_SERVER),
				Config.Get(Settings.CONNECTION_DB_INSTANCE),
				Config.Get(Settings.CONNECTION_DB_NAME));

		/// <summary>
		/// Creates the instance on the first read and returns the same object afterwards.
		/// </summary>
		public static TerminalServerApp App {
			get {
				if (instance == null) {
					instance = new TerminalServerApp(ApplicatioName);
				}
				return instance;
			}
		}

		public static ContextTIMECARD Entities {
			get {
				// Each read opens a new context with the current user set to null. The caller owns
				// the context and must dispose it.
				var c = new ContextTIMECARD(App.ConnectionString, true);
				c.SetCurrentUser((string)null);
				return c;
			}
		}

		public override ApplicationProperties InitConfig() => new ApplicationProperties();

		/// <summary>
		/// Connects as a fixed agent user and uses a literal password when the agent password
		/// setting is absent.
		/// </summary>
		public override string InitConnection() => ContextTIMECARD.CreateConnection("BrabeniaAgent", Config.Get(SecretSettings.CONNECTION_DB_AGENT_PASSWORD, "<DB_PASSWORD>"), Config.Get(Settings.CONNECTION_DB_SERVER), Config.Get(Settings.CONNECTION_DB_INSTANCE), Config.Get(Settings.CONNECTION_DB_NAME));

		public static NLog.Logger Log {
			get {
				NLog.Logger logger;
				try {
					logger = App.log;
				} catch (Exception e) {
					// When reading the logger throws, the exception is written as JSON to the
					// Application event log and null is returned, so callers can receive null.
					using (EventLog eventLog = new EventLog("Application")) {
						eventLog.Source = "Application";
						eventLog.WriteEntry(JsonConvert.SerializeObject(e), EventLogEntryType.Information, 101, 1);
						return null;
					}
				}
				return logger;
			}
		}
	}
}
