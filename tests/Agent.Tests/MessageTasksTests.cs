using System;
using System.IO;
using System.Linq;
using System.Threading;
using Brabenia.TimeCard.Core;
using Xunit;

namespace Brabenia.TimeCard.Agent.Tests
{
    /// <summary>
    /// The scheduler's tasks that tell people and programs: the mail sender (against the SMTP
    /// stand-in), the notifications, the reminders, the web terminal's change notification
    /// (against the SignalR hub stand-in), the eAU reply evaluation, and the licence check with
    /// its scheduling (against the licence-server stand-in, which refuses); each run as the
    /// scheduler runs it against the run's databases.
    /// </summary>
    [Collection("Registry")]
    public class MessageTasksTests
    {
        private readonly AgentFixture fixture;

        public MessageTasksTests(AgentFixture fixture)
        {
            this.fixture = fixture;
            // Every test here needs the databases. RequireDatabase fails the test outright when
            // the databases could not be made, in case DatabaseFact did not already skip it.
            fixture.RequireDatabase();
        }

        /// <summary>
        /// Leaves exactly one row for the key, like the helper of the database tests, but with a
        /// FloatValue column in place of DateValue. The SMTP port is passed as number: and so is
        /// stored as a float.
        /// </summary>
        private void Setting(string key, int? intValue = null, string text = null, bool? flag = null, float? number = null)
        {
            fixture.Db("DELETE FROM tblSETTINGS WHERE Key = @k", ("k", key));
            fixture.Db("INSERT INTO tblSETTINGS (Key, IntValue, StringValue, BooleanValue, FloatValue) VALUES (@k, @i, @s, @b, @f)", ("k", key), ("i", intValue), ("s", text), ("b", flag), ("f", number));
        }

        /// <summary>
        /// Queues one mail with a plain body for one address: the mail, its receiver and a history
        /// entry in state 0. It returns the receiver's id, which the sent check below looks up in
        /// viewMAIL_NOT_SENT.
        /// </summary>
        private int QueueMail(string subject, string address)
        {
            int mail = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblMAIL (Subject, BodyPlain) VALUES (@s, 'Hallo') RETURNING Id", ("s", subject)));
            int receiver = Convert.ToInt32(fixture.DbScalar("INSERT INTO ltblMAIL_RECEIVER (refMail, Address) VALUES (@m, @a) RETURNING Id", ("m", mail), ("a", address)));
            fixture.Db("INSERT INTO ltblMAIL_HISTORY (refReceiver, ActionTime, eMailState) VALUES (@r, now(), 0)", ("r", receiver));
            return receiver;
        }

        [DatabaseFact]
        public void TheMailSenderDeliversTheQueuedMailsToTheSmtpServerAndMarksThemSent()
        {
            int port = AgentFixture.FreePort();
            string dir = Path.Combine(fixture.DataDir, "mails");
            using (var smtp = AgentFixture.StartStandIn("SmtpServer", "--port " + port + " --dir \"" + dir + "\""))
            {
                Setting("timecard.smtp.settings.enabled", flag: true);
                Setting("timecard.smtp.settings.server", text: "127.0.0.1");
                // The port goes in through the float column, for example 40123 is stored as
                // 40123.0.
                Setting("timecard.smtp.settings.port", number: port);
                Setting("timecard.smtp.settings.security", flag: false);
                Setting("timecard.smtp.settings.sender", text: "timecard@firma.example");
                Setting("timecard.smtp.settings.user", text: "timecard");
                Setting("timecard.smtp.settings.passwort", text: "geheim");
                // No HTML body, one stored attachment.
                int receiver = QueueMail("Testmail", "erika@firma.example");
                // The attachment belongs to the mail behind the receiver. Its content is stored as
                // base64 text of the ASCII bytes "%PDF-1.4".
                fixture.Db("INSERT INTO ltblMAIL_ATTACHMENT (refMail, MediaType, MediaSubtype, FileName, Content) SELECT refMail, 'application', 'pdf', 'Zeitnachweis.pdf', @c FROM ltblMAIL_RECEIVER WHERE Id = @r",
                    ("c", Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("%PDF-1.4"))), ("r", receiver));

                AgentFixture.RunTask("Mails verschicken");

                Assert.NotNull(smtp.WaitFor(l => l.StartsWith("mail from timecard@firma.example to erika@firma.example"), TimeSpan.FromSeconds(30)));
                // Single fails when no stored mail, or more than one, has this envelope receiver.
                string mail = Directory.GetFiles(dir).Select(File.ReadAllText).Single(m => m.Contains("X-Envelope-To: erika@firma.example"));
                Assert.Contains("Subject: Testmail", mail);
                Assert.Contains("X-Auth-User: timecard", mail);
                Assert.Contains("Zeitnachweis.pdf", mail);
                // Sent: out of the queue.
                Assert.True(AgentFixture.WaitUntil(() => fixture.DbScalar("SELECT 1 FROM viewMAIL_NOT_SENT WHERE Id = @r", ("r", receiver)) == null, TimeSpan.FromSeconds(10)));
                Setting("timecard.smtp.settings.enabled", flag: false);
            }
        }

        [DatabaseFact]
        public void TheNotificationTaskMailsTheDueNotificationsToTheEventsAndThePersonsAddresses()
        {
            int person = fixture.Person("Benachrichtigt");
            // The person's default address, one of the two receivers expected below.
            fixture.Db("INSERT INTO tblEMAIL (refPerson, Email, \"default\") VALUES (@p, 'max@firma.example', true)", ("p", person));
            // An enabled event of a type of the test's own. Its id ties together the texts, the
            // event's extra address and the notification below.
            int ev = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblNOTIFICATION_EVENT (eType, Enabled) VALUES (4711, true) RETURNING Id"));
            // The text of type 1 becomes the subject and the text of type 2 the body, with
            // #PARAM1# and #PARAM2# replaced by the notification's Param1 and Param2. Here that
            // gives "Hinweis Fehlbuchung" and "Am Montag", as the assertions below check.
            fixture.Db("INSERT INTO tblNOTIFICATION_TEXT (refEvent, eType, Text) VALUES (@e, 1, 'Hinweis #PARAM1#'), (@e, 2, 'Am #PARAM2#')", ("e", ev));
            // A second receiver, set on the event and not on the person.
            fixture.Db("INSERT INTO ltblNOTIFICATION_EMAIL (refEvent, EMail) VALUES (@e, 'chef@firma.example')", ("e", ev));
            int notification = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblNOTIFICATION (refPerson, refEvent, BalanceDate, EventTime, Notified, Param1, Param2) VALUES (@p, @e, current_date, now(), false, 'Fehlbuchung', 'Montag') RETURNING Id", ("p", person), ("e", ev)));

            AgentFixture.RunTask("Benachrichtigungen prüfen und verschicken");

            // The notification is marked done, so a later run won't mail it again.
            Assert.Equal(true, fixture.DbScalar("SELECT Notified FROM tblNOTIFICATION WHERE Id = @n", ("n", notification)));
            var mails = fixture.Db("SELECT m.Subject, m.BodyPlain, r.Address FROM tblMAIL m JOIN ltblMAIL_RECEIVER r ON r.refMail = m.Id WHERE m.Subject = 'Hinweis Fehlbuchung' ORDER BY r.Address");
            // One mail row for each address, ordered by address, so "chef" comes before "max".
            Assert.Equal(new[] { "chef@firma.example", "max@firma.example" }, mails.Select(r => (string)r[2]).ToArray());
            Assert.Equal("Am Montag", mails[0][1]);
        }

        [DatabaseFact]
        public void TheReminderTaskRemindsOfAnApplicationWaitingSinceBeforeTheCutOffOnce()
        {
            // A reminder is due after 1 day of waiting.
            Setting("timecard.reminder.days", 1);
            int person = fixture.Person("Antrag");
            // Any absence type will do: the lowest id.
            int absence = Convert.ToInt32(fixture.DbScalar("SELECT min(Id) FROM tblABSENCE"));
            // Adds an open application for a two-day absence a week ahead, with a history entry of
            // action type 1 dated daysAgo days back.
            int Application(int daysAgo)
            {
                int app = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblABSAPP (refPerson, refAbsence) VALUES (@p, @a) RETURNING Id", ("p", person), ("a", absence)));
                int details = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblABSAPP_DETAILS (refAbsApp, Finished, Begin, \"end\") VALUES (@a, false, current_date + 7, current_date + 8) RETURNING Id", ("a", app)));
                fixture.Db("INSERT INTO tblABSAPP_HISTORY (refAbsApp, refAbsAppDetails, refPerson, ActionTime, eActionType) VALUES (@a, @d, @p, now() - make_interval(days => @n), 1)", ("a", app), ("d", details), ("p", person), ("n", daysAgo));
                return app;
            }
            // Only the application from 10 days ago is past the 1-day limit. The one made today is
            // not.
            int waiting = Application(10), recent = Application(0);

            AgentFixture.RunTask("Erinnerungen verschicken");
            // The second run must not remind again.
            AgentFixture.RunTask("Erinnerungen verschicken");

            var reminders = fixture.Db("SELECT ObjectTypId, Typ FROM tblPERSONMESSAGE WHERE refPerson = @p", ("p", person));
            // Single fails when there is no reminder or more than one. The message points at the
            // waiting application through ObjectTypId and has Typ "15".
            Assert.Equal(new object[] { waiting, "15" }, reminders.Single());
        }

        [DatabaseFact]
        public void TheChangeNotificationAsksTheWebTerminalsHubToRefreshNewMessages()
        {
            int person = fixture.Person("Nachricht");
            // the marks that every TIMECARD holds (create.sh), at the newest messages
            fixture.Db("UPDATE tblSETTINGS SET IntValue = (SELECT coalesce(max(Id), 0) FROM tblAPPLICATIONMESSAGE) WHERE Key = 'timecard.messagenotification.lastapplicationmessage'");
            fixture.Db("UPDATE tblSETTINGS SET IntValue = (SELECT coalesce(max(Id), 0) FROM tblPERSONMESSAGE) WHERE Key = 'timecard.messagenotification.lastpersonalmessage'");
            fixture.Db("INSERT INTO tblAPPLICATIONMESSAGE (Date, Subject, eType, eState) VALUES (now(), 'neu', 1, 1)");
            int message = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblPERSONMESSAGE (refPerson, Date, Subject) VALUES (@p, now(), 'Hallo') RETURNING Id", ("p", person)));
            // The number of hub calls so far, so that Call below looks only at the calls made
            // after this point.
            int calls = fixture.HubCalls.Length;

            // A run of a minute ago: the marks decide, not the hourly full pass.
            var seed = TimeCardScheduler.timecardSystemTasks.Single(s => s.Task.Name == "Aufforderung zur Aktualisierung");
            // seed is the shared entry of the scheduler's task list. RunTask copies its
            // LastExecution into the task's OldLastExecution.
            seed.Task.LastExecution = DateTime.Now.AddMinutes(-1);
            AgentFixture.RunTask("Aufforderung zur Aktualisierung");

            // The hub of the web terminal's https binding (AgentFixture), trusted by the
            // certificate that the binding names.
            string Call(string entity) => fixture.HubCalls.Skip(calls).FirstOrDefault(l => l.StartsWith("invoke TimeCardHub.Send [\"belsatixservice\",") && l.Contains(entity));
            // The \" after the person's id matches the escaped quote in the call's JSON, so
            // refPerson=12 does not also match refPerson=123. The wait is 40 seconds because the
            // Agent connects to the hub only at its first change notification. On failure, every
            // hub call is shown.
            Assert.True(AgentFixture.WaitUntil(() => Call("tblAPPLICATIONMESSAGE") != null && Call("tblPERSONMESSAGE#refPerson=" + person + "\\\"") != null, TimeSpan.FromSeconds(40)), string.Join("\n", fixture.HubCalls));
            // The marks moved on to the newest messages.
            Assert.Equal(message, fixture.DbScalar("SELECT IntValue FROM tblSETTINGS WHERE Key = 'timecard.messagenotification.lastpersonalmessage'"));
        }

        [DatabaseFact]
        public void TheEauEvaluationMailsTheErrorsOfTheEauDatabaseOnceAndMarksThemProcessed()
        {
            // Errors of the eAU database are mailed to the specialists of message profile 77.
            Setting("timecard.eau.errormessageprofile", 77);
            // The one address of profile 77, which the single mail below must go to.
            fixture.Db("INSERT INTO tblMESSAGEPROFILESPECIALLIST (refMessageProfile, Email) VALUES (77, 'personal@firma.example')");
            // An unprocessed error in the separate eAU database, which the fixture reaches as
            // "eau_timecard".
            int error = Convert.ToInt32(fixture.Sql.Scalar("eau_timecard", "INSERT INTO tblERRORLOG (Description, ErrorDate, ErrorProcessed, ErrorType) VALUES ('Datensatz abgewiesen', now(), false, 1) RETURNING Id"));

            AgentFixture.RunTask("Auswertung eAU der Antworten");
            // The second run finds the error already processed, so no second mail may be written.
            AgentFixture.RunTask("Auswertung eAU der Antworten");

            Assert.Equal(true, fixture.Sql.Scalar("eau_timecard", "SELECT ErrorProcessed FROM tblERRORLOG WHERE Id = @e", ("e", error)));
            var mails = fixture.Db("SELECT m.BodyPlain, r.Address FROM tblMAIL m JOIN ltblMAIL_RECEIVER r ON r.refMail = m.Id WHERE m.Subject = 'timeCard AU Meldung'");
            Assert.Equal("personal@firma.example", mails.Single()[1]);
            // The body ends with the error's description.
            Assert.EndsWith("Datensatz abgewiesen", (string)mails.Single()[0]);
        }

        [DatabaseFact]
        public void TheLicenceCheckRemovesALicenceWithoutTheVendorsSignatureAndTellsTheAdministration()
        {
            int port = AgentFixture.FreePort();
            using (var server = AgentFixture.StartStandIn("LicenceServer", "--port " + port))
            {
                fixture.Set(Settings.LicenceServerUrl, "http://127.0.0.1:" + port + "/");
                try
                {
                    // A licence valid from yesterday for a year, whose signature is a single byte
                    // that the vendor did not make.
                    int licence = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblLICENSE (Key, NameType, Count, ActivationDate, LicenseExpirationDate, LicenceSignature) VALUES ('TC-ZEIT-0001', 'Zeiterfassung', 50, now() - interval '1 day', now() + interval '1 year', '\\x00'::bytea) RETURNING Id"));
                    // its token goes first: the model knows the foreign key
                    fixture.DbScalar("INSERT INTO tblLICENSETOKEN (refLicense, Token, TokenExpiration, TokenSignature) VALUES (@l, gen_random_uuid(), now() + interval '7 days', '\\x01'::bytea)", ("l", licence));

                    AgentFixture.RunTask("Lizenzprüfung");

                    // The licence row is polled until the check has deleted it.
                    Assert.True(AgentFixture.WaitUntil(() => fixture.DbScalar("SELECT 1 FROM tblLICENSE WHERE Id = @l", ("l", licence)) == null, TimeSpan.FromSeconds(30)));
                    // The administration is told through an application message that names the
                    // deleted licence's key.
                    Assert.True(AgentFixture.WaitUntil(() => fixture.DbScalar("SELECT 1 FROM tblAPPLICATIONMESSAGE WHERE Text = 'Nicht autorisierte Änderung einer Lizenz wurde erkannt. Die Lizenz TC-ZEIT-0001 wurde gelöscht.'") != null, TimeSpan.FromSeconds(10)));
                    // Without a licence there is no token to renew: the licence server is not asked.
                    Assert.DoesNotContain("POST", server.Output);
                }
                finally
                {
                    // Deletes the registry value again, even when an assertion failed.
                    fixture.Set(Settings.LicenceServerUrl, null);
                }
            }
        }

        [DatabaseFact]
        public void TheLicenceCheckIsMovedToARandomTimeAfterThreeThirtyFiveOrToHalfPastOne()
        {
            // The licence check's row as the scheduler seeds it (ServiceTests may have seeded it).
            bool seeded = fixture.DbScalar("SELECT 1 FROM tblSCHEDULED_TASK WHERE Name = 'Lizenzprüfung'") != null;
            if (!seeded)
                fixture.Db("INSERT INTO tblSCHEDULED_TASK (Startdate, Date, Interval, WEEDAYS, LastExecution, Name, UserAlterAllowed) VALUES (now(), current_date + time '01:30', 6, 0, now(), 'Lizenzprüfung', false)");
            // Reads the licence check's next date from its row after each run of the scheduling
            // task.
            DateTime Date() => (DateTime)fixture.DbScalar("SELECT Date FROM tblSCHEDULED_TASK WHERE Name = 'Lizenzprüfung'");

            // Midnight of the check's date before the move, the base for the range below.
            DateTime day = Date().Date;
            fixture.Set(Settings.WithRandomWaitForLicenseTask, "true");
            try
            {
                AgentFixture.RunTask("Lizenzprüfungssteuerung");
                // Accepts any new time from 03:35 on that day up to 02:30 of the next day (26 h 30
                // min after its midnight). For example, a date of the next day at 01:00 is 25
                // hours on, which is inside the range.
                Assert.InRange(Date() - day, new TimeSpan(3, 35, 0), new TimeSpan(26, 30, 0));
            }
            finally
            {
                // Deleting the value brings back the default.
                fixture.Set(Settings.WithRandomWaitForLicenseTask, null);
            }

            // Without the random wait (its default is on).
            fixture.Set(Settings.WithRandomWaitForLicenseTask, "false");
            try
            {
                AgentFixture.RunTask("Lizenzprüfungssteuerung");
                // Without the random wait, the next check is set to exactly 01:30.
                Assert.Equal(new TimeSpan(1, 30, 0), Date().TimeOfDay);
            }
            finally
            {
                // Deletes the registry value, and removes the row only when this test inserted it,
                // so a row that another test seeded is kept.
                fixture.Set(Settings.WithRandomWaitForLicenseTask, null);
                if (!seeded)
                    fixture.Db("DELETE FROM tblSCHEDULED_TASK WHERE Name = 'Lizenzprüfung'");
            }
        }
    }
}
