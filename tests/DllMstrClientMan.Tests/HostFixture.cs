/*
 * Builds the one host that every test in the "Host" collection shares. It writes MSInfo.ini,
 * ClientInfo.ini, SystemMan.ini and the SSL certificate into the output folder, then calls
 * MstrClientMan.GetInstance. It attaches a SystemManStub as the MAN_SYSTEM request handler and
 * starts the service by raising EVT_START_SERVICE. Tests drive the manager through RaiseEvent,
 * which wraps its arguments in an EventObj and calls OnEvent directly. Dispose stops the service
 * when the collection is done.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CommonLib;
using CommonLib.Control;
using CommonLib.Units;
using DllMstrClientMan;
using Stubs;
using Xunit;

namespace DllMstrClientMan.Tests
{
    /// <summary>
    /// The host as the tests see it: settings in the output folder before MstrClientMan is
    /// first touched, the system-manager stand-in joined to it, the service started.
    /// </summary>
    public class HostFixture : IDisposable
    {
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        public SystemManStub m_SysMan;
        public MstrClientMan m_Man;
        /// <summary>
        /// Field initializers run before the constructor body, so both ports are chosen before
        /// SystemMan.ini is written with them.
        /// </summary>
        public int m_nControlPort = FreePort();
        public int m_nSslPort = FreePort();

        public HostFixture()
        {
            // SSL is on from the start: its certificate, whose password is the media gateway OID.
            File.WriteAllText(Path.Combine(Folder, "MSInfo.ini"), "[Common]\nHeartBeat=3\nSSLEnable=Y\n");
            File.WriteAllText(Path.Combine(Folder, "ClientInfo.ini"), "[MediaGateway]\nOID=MGOID-1\n");
            File.Copy(Path.Combine(Folder, "Certs", "master1.pfx"), Path.Combine(Folder, "MasterSSL.pfx"), true);
            // Clears any NewMasterSSL.pfx in the folder so the host starts with only
            // MasterSSL.pfx.
            File.Delete(Path.Combine(Folder, "NewMasterSSL.pfx"));
            string strSettings = Path.Combine(Folder, "SystemMan.ini");
            // The [Users] entry gives the admin/secret login every test uses.
            File.WriteAllText(strSettings, string.Format("[Master]\nControlPort={0}\nSSLControlPort={1}\nMAC=02:00:00:00:00:01\nIP=127.0.0.1\n[Users]\nadmin=secret\n",
                m_nControlPort, m_nSslPort));

            m_SysMan = new SystemManStub(strSettings);
            m_Man = MstrClientMan.GetInstance();
            // The handler is attached before Start, so the service starts with the SystemManStub
            // in place.
            m_Man.GetInput(MAN_TYPE.MAN_SYSTEM).m_RequestHandler = m_SysMan;
            Start();
        }

        public void Start()
        {
            // Public so a test that stops the service can start it again for the rest of the
            // collection.
            RaiseEvent(EVENT_TYPE.EVT_START_SERVICE, SUB_EVENT_TYPE.NONE, 0);
        }

        public void RaiseEvent(EVENT_TYPE nCommand, SUB_EVENT_TYPE nSubCommand, uint nSessID, params object[] aData)
        {
            EventObj evtObj = new EventObj();
            evtObj.m_nCommand = nCommand;
            evtObj.m_nSubCommand = nSubCommand;
            evtObj.m_lSessionID = nSessID;
            // With no data arguments, params gives an empty array and m_lstData gets nothing
            // added.
            evtObj.m_lstData.AddRange(aData);
            m_Man.OnEvent(evtObj);
        }

        /// <summary>
        /// A video whose current codec (2) is past its one-entry codec list.
        /// </summary>
        public static Video VideoPastItsCodecs()
        {
            Video video = new Video();
            video.m_VideoGetInfo.m_lstCodecInfo.Add(new CodecInfo());
            video.m_VideoGetInfo.m_nCurrentCodecID = 2;
            return video;
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port, read back from the bound endpoint
            // before the listener is stopped.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int nPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return nPort;
        }

        public static bool CanConnect(int nPort)
        {
            try
            {
                // Any accepted connection counts as listening, and the client is closed at once; a
                // refused connection raises SocketException.
                using (new TcpClient("127.0.0.1", nPort))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            // xUnit calls this once, after the last test in the collection.
            m_Man.StopService();
        }
    }

    /// <summary>
    /// Links the name "Host" to HostFixture: classes marked with that collection share one instance
    /// and xUnit does not run them in parallel.
    /// </summary>
    [CollectionDefinition("Host")]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }
}
