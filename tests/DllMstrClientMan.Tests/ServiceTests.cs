/*
 * Takes the shared manager through start, pause, continue and stop, checking the control port by
 * trying to connect to it.
 */
using System.Net.Sockets;
using CommonLib;
using Xunit;

namespace DllMstrClientMan.Tests
{
    [Collection("Host")]
    public class ServiceTests
    {
        private HostFixture m_Host;

        public ServiceTests(HostFixture host)
        {
            m_Host = host;
        }


        [Fact]
        public void StartPauseContinueStop()
        {
            Assert.True(HostFixture.CanConnect(m_Host.m_nControlPort));

            m_Host.m_Man.PauseService();
            Assert.False(HostFixture.CanConnect(m_Host.m_nControlPort));

            m_Host.m_Man.ContinueService();
            using (ControlClient client = new ControlClient(m_Host.m_nControlPort))
            {
                Assert.Equal(RES_CODE.NO_ERROR, (RES_CODE)client.Login("admin", "secret").m_nResCode);

                m_Host.m_Man.StopService();
                // Stopping closes connections that are already open, so Receive returns null.
                Assert.Null(client.Receive());
                Assert.False(HostFixture.CanConnect(m_Host.m_nControlPort));
                // A second stop does nothing.
                m_Host.m_Man.StopService();
            }
            // Restarted so later tests in the shared collection find the service listening.
            m_Host.Start();
            Assert.True(HostFixture.CanConnect(m_Host.m_nControlPort));
        }
    }
}
