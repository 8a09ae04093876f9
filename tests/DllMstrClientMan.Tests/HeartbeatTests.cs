/*
 * Checks the control service's heartbeat handling. A heartbeat gets an answer, and closing a
 * logged-in client logs it out. A client that stays silent is dropped while one that sends
 * heartbeats stays. A non-numeric HeartBeat setting makes the session fail. Logouts are observed
 * as LOGOUT_CLIENT records for a session id, which the SystemManStub attached to the host
 * collects.
 */
using System.Diagnostics;
using System.IO;
using CommonLib;
using Xunit;

namespace DllMstrClientMan.Tests
{
    [Collection("Host")]
    public class HeartbeatTests
    {
        private HostFixture m_Host;

        public HeartbeatTests(HostFixture host)
        {
            m_Host = host;
        }

        private RequestObj WaitForLogout(uint nSessID, int nTimeout)
        {
            // Callers treat null as no matching logout within nTimeout milliseconds.
            return m_Host.m_SysMan.WaitForRecord(r => r.m_nCommand == REQ_TYPE.LOGOUT_CLIENT && r.m_lSessionID == nSessID, nTimeout);
        }

        [Fact]
        public void HeartbeatIsAnswered()
        {
            using (ControlClient client = new ControlClient(m_Host.m_nControlPort))
            {
                client.Send(ControlClient.HEARTBEAT, 0, 0, 3, null);
                Assert.Equal(ControlClient.HEARTBEAT, client.Receive().m_nType);
            }
        }

        [Fact]
        public void ClosedClientIsLoggedOutAtOnce()
        {
            uint nSessID;
            // Disposing the client closes its connection, and a logout record is expected within 5
            // seconds.
            using (ControlClient client = new ControlClient(m_Host.m_nControlPort))
            {
                nSessID = client.Login("admin", "secret").m_nSessID;
            }
            Assert.NotNull(WaitForLogout(nSessID, 5000));
        }

        /// <summary>
        /// HeartBeat=3 is raised to 6 periods: the silent client is dropped after 6 periods, the
        /// one that sends heartbeats stays.
        /// </summary>
        [Fact]
        public void SilentClientIsDroppedAfterTheWindow()
        {
            using (ControlClient silent = new ControlClient(m_Host.m_nControlPort))
            using (ControlClient talking = new ControlClient(m_Host.m_nControlPort))
            {
                Stopwatch watch = Stopwatch.StartNew();
                uint nSessID = silent.Login("admin", "secret").m_nSessID;
                talking.Login("admin", "secret");

                // Each pass waits up to 10 s for the silent session's logout, then keeps the
                // talking client alive with one heartbeat round trip. The 90 s cap ends the loop
                // if no logout ever shows, so the range check below fails instead of the test
                // hanging.
                while (WaitForLogout(nSessID, 10000) == null && watch.ElapsedMilliseconds < 90000)
                {
                    talking.Send(ControlClient.HEARTBEAT, 0, 0, 0, null);
                    Assert.Equal(ControlClient.HEARTBEAT, talking.Receive().m_nType);
                }
                // The watch starts before either login, so the 60–80 s range counts from before
                // the silent session existed.
                Assert.InRange(watch.ElapsedMilliseconds, 60000, 80000);
                // A null from Receive is taken as the server having closed the silent client's
                // connection.
                Assert.Null(silent.Receive());
                talking.Send(ControlClient.HEARTBEAT, 0, 0, 0, null);
                Assert.Equal(ControlClient.HEARTBEAT, talking.Receive().m_nType);
            }
        }

        [Fact]
        public void NonNumericHeartBeatSettingFailsTheSession()
        {
            string strPath = Path.Combine(HostFixture.Folder, "MSInfo.ini");
            string strSettings = File.ReadAllText(strPath);
            // The replacement relies on the fixture writing exactly "HeartBeat=3"; any other text
            // leaves the file unchanged.
            File.WriteAllText(strPath, strSettings.Replace("HeartBeat=3", "HeartBeat=ten"));
            try
            {
                using (ControlClient client = new ControlClient(m_Host.m_nControlPort))
                {
                    client.Send(ControlClient.HEARTBEAT, 0, 0, 1, null);
                    Assert.Null(client.Receive());
                }
            }
            finally
            {
                // Restored in finally so later tests on the shared host read HeartBeat=3 again.
                File.WriteAllText(strPath, strSettings);
            }
        }
    }
}
