/*
 * Runs the ZetBBa driver against a Terminal test endpoint on loopback. Each test starts the
 * terminal, builds the driver for device row 1 on the terminal's port, and wires the shared RSA
 * key into the driver's access events. GoOnline starts the CommunicateThread and waits until the
 * terminal reports the host online. Tests of failures start the thread or the connection
 * themselves. Dispose stops the thread if one was started, then disposes the driver and the
 * terminal and deletes the data folder.
 */
using System;
using System.Linq;
using Brabenia.TimeCard.EntityFramework;
using SeltaVia;
using SeltaVia.mb90574based;
using Xunit;
using ZetBBaTerminal;

namespace SeltaViaTests
{
    /// <summary>
    /// The ZET-BBa driver against the terminal stand-in on 127.0.0.1.
    /// </summary>
    public class ZetBBaTests : IDisposable
    {
        /// <summary>
        /// The driver is built with terminal.Port, read after Start; polling every 200 ms.
        /// </summary>
        private readonly Terminal terminal = new Terminal(0) { PollIntervalMs = 200 };
        private readonly FakeDeviceApplication app = new FakeDeviceApplication();
        private ZetBBa zet;
        /// <summary>
        /// Assigned only when a test starts the loop, which is why Dispose uses ?.
        /// </summary>
        private CommunicateThread thread;

        public ZetBBaTests()
        {
            terminal.Start();
            zet = new ZetBBa(app, "127.0.0.1", terminal.Port, FakeDeviceApplication.Row(1, Brabenia.TimeCard.EntityFramework.DeviceType.ZetBBa));
            FakeDeviceApplication.Attach(zet);
        }

        public void Dispose()
        {
            thread?.Stop();
            zet.Dispose();
            terminal.Dispose();
            System.IO.Directory.Delete(app.DataPath, true);
        }

        private void GoOnline()
        {
            thread = new CommunicateThread(zet);
            thread.Start();
            // Host online comes only after the key exchange and the online commands succeed; on
            // timeout the message lists the terminal's log.
            Assert.True(terminal.WaitFor(t => t.HostOnline, 20000), string.Join("\n", terminal.Received));
        }

        [Fact]
        public void Session_SetsTheKey_RunsOverAes_AndBookingsReachTheApplication()
        {
            GoOnline();

            // The terminal now holds the application's modulus, so it can encrypt the session key
            // that the driver then decrypts through Attach.
            Assert.Equal(FakeDeviceApplication.Rsa.ExportParameters(false).Modulus, terminal.AccessKey);
            Assert.True(terminal.SessionEncrypted);
            // At least two frames, online mode and host online, came AES-encrypted after the
            // session key was set.
            Assert.True(terminal.EncryptedFrames >= 2); // online mode and host online came encrypted
            Assert.True(terminal.OnlineMode);

            var time = new DateTime(2025, 3, 14, 7, 58, 0);
            // Book returns 0 when the driver accepted the booking.
            Assert.Equal(0, terminal.Book(4711, BookingKind.Come, time));
            Assert.Equal(0, terminal.Book(4711, BookingKind.ProjectChange, time.AddHours(1), project: 12));
            Assert.Equal(0, terminal.Book(4711, BookingKind.ProjectEnd, time.AddHours(2), project: 12));
            Assert.Equal(0, terminal.Book(4711, BookingKind.Go, time.AddHours(9)));
            Assert.Equal(0, terminal.Book(4711, BookingKind.Message, time.AddHours(9)));

            // Come and project change book KO and project end and go book GE, each with its
            // project (0 when none), e.g. the change at 08:58 with project 12 gives "4711
            // 2025-03-14 08:58:00 12 KO". The Message booking is missing here because it lands in
            // Messages.
            Assert.Equal(new[]
            {
                "4711 2025-03-14 07:58:00 0 KO",
                "4711 2025-03-14 08:58:00 12 KO",
                "4711 2025-03-14 09:58:00 12 GE",
                "4711 2025-03-14 16:58:00 0 GE"
            }, app.Bookings);
            Assert.Equal(new[] { "message 4711" }, app.Messages);
        }

        [Fact]
        public void AccessRequest_IsAnsweredWithTheApplicationsDecision()
        {
            app.Access[4711] = AccessCode.OK;
            app.Access[13] = AccessCode.Denied;
            app.Access[9000] = AccessCode.OK;
            GoOnline();

            // Each answer is the access code byte plus a visitor name; only card 9000 is a visitor
            // in the fake application, so only its answer carries a name.
            Assert.Equal(Tuple.Create((byte)AccessCode.OK, ""), terminal.RequestAccess(4711));
            Assert.Equal(Tuple.Create((byte)AccessCode.Denied, ""), terminal.RequestAccess(13));
            Assert.Equal(Tuple.Create((byte)AccessCode.OK, "Erika Besucher"), terminal.RequestAccess(9000));
        }

        [Fact]
        public void PersonRequest_GetsTheRecord_WithTheNameInAscii()
        {
            app.Persons[17] = new tblPERSON { Firstname = "Jürgen", Surname = "Müller", PersonalNo = 17 };
            GoOnline();

            var person = terminal.RequestPerson(17, byCard: false);
            // The umlauts are spelled out in ASCII, e.g. ü becomes ue.
            Assert.Equal("Juergen Mueller", person.Name);
            Assert.Equal(17u, person.PersonalNo);
            // 4700 plus personal number 17, from GetPERSON_MAINACCESS.
            Assert.Equal(4717u, person.CardKey);
            Assert.Equal("+12:30", person.FlexiTime);
            Assert.Equal("12.5", person.RestHoliday);
            // An unknown personal number gives no record.
            Assert.Null(terminal.RequestPerson(18, byCard: false));
            Assert.Equal(new DateTime(2025, 3, 14, 15, 9, 26), terminal.RequestTime());
        }

        [Fact]
        public void LoadAccessDataCommand_LetsTheTerminalPullTheSignedAccessFile()
        {
            // Due a minute ago for device row 1, so the first command poll after going online
            // hands it over.
            app.Commands.Add(new tblDEVICE_COMMAND
            {
                Id = 1, refDevice = 1, Command = (int)tblDEVICE.Action.LoadAccData,
                ExecuteTime = DateTime.Now.AddMinutes(-1), Validation = new TimeSpan(23, 59, 59)
            });
            GoOnline();

            Assert.True(terminal.WaitFor(t => t.AccessFile != null, 10000), string.Join("\n", terminal.Received));
            // The signature made by SignAccessData checks out against the modulus the terminal
            // received.
            Assert.True(terminal.AccessFile.Verified);
            Assert.Empty(terminal.AccessFile.Persons);
            Assert.Single(terminal.AccessFile.Blocks); // the settings, no time lists
        }

        [Fact]
        public void TerminalWithAnotherAccessKey_IsNotSetOnline()
        {
            // A 256-byte key that differs from the application's 2048-bit modulus, so the key
            // check when reading the key fails.
            terminal.AccessKey = Enumerable.Repeat((byte)0x5A, 256).ToArray();
            thread = new CommunicateThread(zet);
            thread.Start();

            // Waits until the driver has read the terminal's access key, then checks that the host
            // is not set online within 6 s.
            Assert.True(terminal.WaitFor(t => t.Received.Any(l => l.EndsWith("ZuKo Schlüssel lesen")), 10000), string.Join("\n", terminal.Received));
            Assert.False(terminal.WaitFor(t => t.HostOnline, 6000), string.Join("\n", terminal.Received));
        }

        [Fact]
        public void Stop_AfterAFailedConnection_EndsTheLoop()
        {
            // The first connection fails at its first command; the loop connects anew after its
            // pause (an await).
            terminal.CommErrorNext();
            // Only the first command of the first connection fails, so GoOnline still succeeds on
            // the reconnect, and the log records the disconnect.
            GoOnline();
            Assert.Contains("Host getrennt", terminal.Received);

            thread.Stop();

            // After Stop, the connection must close within 5 s and stay closed for 2.5 s, which
            // shows the loop did not connect again.
            Assert.True(terminal.WaitFor(t => !t.Connected, 5000), string.Join("\n", terminal.Received));
            Assert.False(terminal.WaitFor(t => t.Connected, 2500));
        }

        [Theory]
        [InlineData(false, Ack.LEN_ERROR)]
        [InlineData(true, Ack.LRC_ERROR)]
        public void CommandNotConfirmed_RaisesTheAcknowledge_AndTheNextOneGoesThrough(bool commError, Ack expected)
        {
            // Connects without the loop, so the commands below run on the test thread.
            zet.Connection.Connect();
            if (commError)
                terminal.CommErrorNext();
            else
                terminal.NakNext((byte)Ack.LEN_ERROR);

            // A NAK surfaces with the terminal's code (LEN_ERROR), and a communication error
            // surfaces as LRC_ERROR.
            var e = Assert.Throws<AcknowledgeException>(() => zet.TransmitPersonBegin());
            Assert.Equal(expected, e.Ack);

            // The next command goes through on the same connection, so the failed one left no
            // state behind.
            zet.TransmitPersonBegin();
            Assert.EndsWith("Personen Beginn", terminal.Received.Last());
        }
    }
}
