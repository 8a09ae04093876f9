/*
 * Checks the SSL control port against the certificate, the port settings and the SSL settings. A
 * login over SSL should serve the MasterTest1 certificate and record the gateway OID and host name
 * in MSInfo settings. A port change then installs a new certificate and moves the control port.
 * EVT_SYS_SSL_CHANGE closes the SSL port and writes SSLEnable=N. With SSL forced back on but a
 * different gateway OID, a port change leaves SSL closed.
 */
using System.IO;
using System.Net.Security;
using System.Reflection;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using CommonLib;
using MSLib.MSInfo;
using Xunit;

namespace DllMstrClientMan.Tests
{
    [Collection("Host")]
    public class SslTests
    {
        private HostFixture m_Host;

        public SslTests(HostFixture host)
        {
            m_Host = host;
        }


        private static string ServerName(ControlClient client)
        {
            // The cast only holds for clients built with the SSL flag. SimpleName gives the server
            // certificate's name.
            return new X509Certificate2(((SslStream)client.m_Stream).RemoteCertificate).GetNameInfo(X509NameType.SimpleName, false);
        }

        /// <summary>
        /// SSL is switched on only when the manager is built, so the steps that switch it off
        /// run in order, last.
        /// </summary>
        [Fact]
        public void SslPortFollowsCertificatePortsAndSettings()
        {
            using (ControlClient client = new ControlClient(m_Host.m_nSslPort, true))
            {
                Assert.Equal("RES_LOGIN", client.Login("admin", "secret").Body.Name.LocalName);
                Assert.Equal("MasterTest1", ServerName(client));
            }
            // The OID comes from ClientInfo.ini as written by the fixture, and the host name from
            // the served certificate.
            Assert.Equal("MGOID-1", MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "SSLMGOID"));
            Assert.Equal("MasterTest1", MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "SSLHostName"));

            // A newer certificate and a new control port, taken on the next restart.
            File.Copy(Path.Combine(HostFixture.Folder, "Certs", "master2.pfx"), MSInfoManager.NewSSLCertPath, true);
            int nOldPort = m_Host.m_nControlPort;
            m_Host.m_nControlPort = HostFixture.FreePort();
            // The manager is expected to take the new port from the SystemManStub's master network
            // info when EVT_NFY_PORT_CHANGE arrives.
            m_Host.m_SysMan.m_Master.m_NetworkInfo.m_nMasterControlPort = m_Host.m_nControlPort;
            m_Host.RaiseEvent(EVENT_TYPE.EVT_NFY_PORT_CHANGE, SUB_EVENT_TYPE.NONE, 0);

            Assert.False(HostFixture.CanConnect(nOldPort));
            Assert.True(HostFixture.CanConnect(m_Host.m_nControlPort));
            // The new certificate is consumed: its file is gone and its bytes now sit at
            // SSLCertPath, served as MasterTest2.
            Assert.False(File.Exists(MSInfoManager.NewSSLCertPath));
            Assert.Equal(File.ReadAllBytes(Path.Combine(HostFixture.Folder, "Certs", "master2.pfx")), File.ReadAllBytes(MSInfoManager.SSLCertPath));
            using (ControlClient client = new ControlClient(m_Host.m_nSslPort, true))
            {
                Assert.Equal("MasterTest2", ServerName(client));
            }

            m_Host.RaiseEvent(EVENT_TYPE.EVT_SYS_SSL_CHANGE, SUB_EVENT_TYPE.NONE, 0);
            Assert.False(HostFixture.CanConnect(m_Host.m_nSslPort));
            Assert.True(HostFixture.CanConnect(m_Host.m_nControlPort));
            Assert.Equal("N", MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "SSLEnable"));

            // As after a restart of the host with SSL on, but with another media gateway.
            typeof(MstrClientMan).GetField("bUseSsl", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(m_Host.m_Man, true);
            MSInfoManager.IniWriteValue(MSInfoManager.CommonSession, "SSLEnable", "Y");
            string strClientInfo = Path.Combine(HostFixture.Folder, "ClientInfo.ini");
            // MGOID-2 differs from the SSLMGOID recorded earlier (MGOID-1), and with that mismatch
            // the port change is expected to keep SSL closed.
            File.WriteAllText(strClientInfo, "[MediaGateway]\nOID=MGOID-2\n");
            try
            {
                m_Host.RaiseEvent(EVENT_TYPE.EVT_NFY_PORT_CHANGE, SUB_EVENT_TYPE.NONE, 0);
                Assert.False(HostFixture.CanConnect(m_Host.m_nSslPort));
                Assert.Equal("N", MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "SSLEnable"));
            }
            finally
            {
                // Restores the fixture's OID for other tests on the shared host.
                File.WriteAllText(strClientInfo, "[MediaGateway]\nOID=MGOID-1\n");
            }
        }
    }
}
