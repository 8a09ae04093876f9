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

        private bool CanConnect()
        {
            try
            {
                using (new TcpClient("127.0.0.1", m_Host.m_nControlPort))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        [Fact]
        public void StartPauseContinueStop()
        {
            Assert.True(CanConnect());

            m_Host.m_Man.PauseService();
            Assert.False(CanConnect());

            m_Host.m_Man.ContinueService();
            using (ControlClient client = new ControlClient(m_Host.m_nControlPort))
            {
                Assert.Equal(RES_CODE.NO_ERROR, (RES_CODE)client.Login("admin", "secret").m_nResCode);

                m_Host.m_Man.StopService();
                Assert.Null(client.Receive());
                Assert.False(CanConnect());
                // A second stop does nothing.
                m_Host.m_Man.StopService();
            }
            m_Host.Start();
            Assert.True(CanConnect());
        }
    }
}
