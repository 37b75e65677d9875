/*
 * Runs the IP hub driver end to end over a TLS listener on loopback. Each test builds a fresh
 * AAIpHub on a free port with the self-signed test certificate and runs it on a CommunicateThread.
 * A Hub client then connects and polls every 100 ms. The constructor blocks until the device list
 * has paired a lock, so every test starts with lock 1234AB registered. Access decisions and queued
 * commands come from the FakeDeviceApplication, and the driver's messages go to it. Dispose closes
 * the hub, then stops the thread, then deletes the application's data folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using AssaAbloyHub;
using Brabenia.TimeCard.EntityFramework;
using SeltaVia;
using SeltaVia.Alternativ.AssaAbloy;
using Xunit;

namespace SeltaViaTests
{
    /// <summary>
    /// The Assa Abloy IP hub driver (TLS listener) with the hub stand-in connecting in on 127.0.0.1.
    /// </summary>
    public class AAIpHubTests : IDisposable
    {
        private readonly FakeDeviceApplication app = new FakeDeviceApplication();
        /// <summary>
        /// Filled by the AddPairedDevice handler on the driver's communication thread, so additions
        /// lock on the list itself.
        /// </summary>
        private readonly List<EndDevice> paired = new List<EndDevice>();
        private readonly AAIpHub device;
        private readonly CommunicateThread thread;
        private readonly Hub hub;

        public AAIpHubTests()
        {
            int port = FreePort();
            // Device row id 2; the office-mode command in
            // OfficeModeCard_OpensTheDoorForTheRestOfTheWindow uses refDevice 2 to target this
            // row.
            device = new AAIpHub(app, port, TestCertificate.ServerP12, FakeDeviceApplication.Row(2, Brabenia.TimeCard.EntityFramework.DeviceType.AAIpHub));
            device.AddPairedDevice += (s, e) => { lock (paired) paired.Add(e.EndDevice); };
            thread = new CommunicateThread(device);
            thread.Start();
            // A 100 ms poll keeps the WaitFor loops below short.
            hub = new Hub("127.0.0.1", port) { PollIntervalMs = 100 };
            hub.Start();
            // Waits up to 20 s for the first paired lock; on timeout the message lists every frame
            // the hub received, so a failed handshake shows where it stopped.
            Assert.True(hub.WaitFor(h => paired.Count > 0, 20000), string.Join("\n", hub.Received));
        }

        public void Dispose()
        {
            hub.Dispose();
            thread.Stop();
            System.IO.Directory.Delete(app.DataPath, true);
        }

        private static int FreePort()
        {
            // Binding port 0 lets the system pick an unused loopback port; the listener is stopped
            // again so the driver can bind that port itself.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void Hello_IsAnswered_AndTheDeviceListRegistersTheLocks()
        {
            // The host version the hub sees is FakeDeviceApplication.Version, 26.1.8.
            Assert.Equal("26.1.8", hub.HostVersion);
            Assert.Equal(3, hub.HostPollingSeconds);
            Assert.Equal(hub.HubId, device.DeviceID);
            // The lock reported in the device list arrives both through the AddPairedDevice event
            // and in the driver's EndDevices map.
            Assert.Equal(new[] { "1234AB" }, paired.Select(e => e.Name));
            Assert.Equal(new[] { "1234AB" }, device.EndDevices.Keys);
        }

        [Fact]
        public void CardRead_OpensTheDoorOnlyWhenTheApplicationAllows()
        {
            // Cards missing from Access get UnknowAccessKey from
            // FakeDeviceApplication.IsAccessAllowed.
            app.Access[4711] = AccessCode.PermittedByCard;
            app.Access[13] = AccessCode.Denied;

            var open = hub.Card("1234AB", 4711);
            Assert.True(open.IsDoorOpening && open.Open);
            Assert.Equal(0, open.TimingMode);

            // The second case uses a permitted card on lock ABCDEF, which was never paired, and
            // expects the same refusal as a denied card.
            foreach (var denied in new[] { hub.Card("1234AB", 13), hub.Card("ABCDEF", 4711) })
            {
                Assert.False(denied.IsDoorOpening);
                Assert.Equal(new[] { (byte)Indication.Failure }, denied.Indications);
                // 30 tenths, that is a 3-second failure indication.
                Assert.Equal(30u, denied.TimeInTenths);
            }
        }

        [Fact]
        public void OfficeModeCard_OpensTheDoorForTheRestOfTheWindow()
        {
            app.Access[4712] = AccessCode.DoubleClick;
            // The command is due because its ExecuteTime lies a minute in the past; Param_1
            // carries the lock id 1234AB as a number.
            app.Commands.Add(new tblDEVICE_COMMAND
            {
                Id = 7, refDevice = 2, Command = -2, Param_1 = 0x1234AB,
                ExecuteTime = DateTime.Now.AddMinutes(-1), Validation = new TimeSpan(23, 59, 59)
            });

            Assert.True(hub.Card("1234AB", 4712).IsDoorOpening);

            // The office-mode opening comes as a separate door command with TimingMode 1, after
            // the card answer, so the test waits for it.
            Assert.True(hub.WaitFor(h => h.Commands.Any(c => c.IsDoorOpening && c.TimingMode == 1), 10000), string.Join("\n", hub.Received));
            var office = hub.Commands.Last(c => c.IsDoorOpening && c.TimingMode == 1);
            Assert.Equal("1234AB", office.Lock);
            // Expected tenths until 23:59:59 today, e.g. at 12:00:00 that is 43199 s, so 431990;
            // the hub's value was computed a moment earlier and is slightly larger, hence the
            // range of 1 s below to 10 s above.
            uint expected = (uint)(10 * (DateTime.Today.Add(new TimeSpan(23, 59, 59)) - DateTime.Now).TotalSeconds);
            Assert.InRange(office.TimeInTenths, expected - 10, expected + 100); // sent a moment before
        }

        [Fact]
        public void BatteryLowDtc_BecomesAnApplicationMessageForTheLock()
        {
            // Sends a failing trouble code for lock 1234AB; the test expects the application
            // message that follows.
            hub.Dtc("1234AB", 0x1A1100, failing: true);

            Assert.True(hub.WaitFor(h => app.Messages.Count > 0, 10000));
            // The entry has the form address|subject (see AddApplicationMessage), with the lock
            // name as the address and the device placeholder left in the subject.
            Assert.Equal("1234AB|AssaAbloy Geräteproblem #DEVICE#: Batterie schwach, bitte demnächst erneuern", app.Messages.Single());
            // The frame's device id is the lock's whole 12-byte id, right after the PDU id.
            byte[] frame = new byte[] { Hub.DtcNotification, 1, 0, 0, 0, 0, 0x12, 0x34, 0xAB, 0, 0, 0, 0 }
                .Concat(Hub.UintVar(0x1A1100)).Concat(Hub.UintVar(0)).Concat(new byte[] { 0xFF, 0xFF, 0xFF }).ToArray();
            // The frame is the PDU byte, 12 id bytes, two UintVar fields and three 0xFF bytes;
            // DeviceID.ID must equal exactly bytes 1 to 12.
            Assert.Equal(frame.Skip(1).Take(12), new DtcNotification(device, frame).DeviceID.ID);
        }
    }
}
