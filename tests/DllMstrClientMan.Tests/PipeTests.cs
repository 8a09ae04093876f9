/*
 * Plays the service manager's side of a named pipe. A static NiwPipe named "ServiceManager" queues
 * every message it receives. Tests either send XML requests to the "Master" pipe or raise events
 * on the host, then take the queued messages in arrival order and parse them as XML. The queue is
 * static, so a message one test leaves untaken is the next one another test reads.
 */
using System.Collections.Concurrent;
using System.Text;
using System.Xml.Linq;
using CommonLib;
using CommonLib.Units;
using PipeLibrary;
using Xunit;

namespace DllMstrClientMan.Tests
{
    /// <summary>
    /// The tests act as the service manager, listening on its pipe.
    /// </summary>
    [Collection("Host")]
    public class PipeTests
    {
        /// <summary>
        /// Backed by a ConcurrentQueue by default, so messages are taken first-in, first-out.
        /// </summary>
        private static BlockingCollection<byte[]> s_Received = new BlockingCollection<byte[]>();
        private static NiwPipe s_ServiceManager;
        private HostFixture m_Host;

        // Listens before the first test runs, not at the first use of a static field.
        static PipeTests()
        {
            s_ServiceManager = new NiwPipe("ServiceManager", false, 1);
            // The receive callback only queues the message; tests take it on their own thread
            // through Next.
            s_ServiceManager.OnReceive += aMessage => s_Received.Add(aMessage);
        }

        public PipeTests(HostFixture host)
        {
            m_Host = host;
        }

        private static XElement Next()
        {
            byte[] aMessage;
            // Waits up to 10 s; a timeout fails the assertion instead of blocking the test.
            Assert.True(s_Received.TryTake(out aMessage, 10000));
            return XElement.Parse(Encoding.UTF8.GetString(aMessage));
        }

        private static void Request(REQ_TYPE nCommand)
        {
            // Sends the command as its integer value, with subcommand and param both 0.
            NiwPipe.Send("Master", Encoding.UTF8.GetBytes(string.Format("<REQUEST command=\"{0}\" subcommand=\"0\" param=\"0\"/>", (int)nCommand)));
        }

        /// <summary>
        /// Two requests back to back: each message is taken, however fast the next one comes.
        /// </summary>
        [Fact]
        public void RequestsAreAnsweredWithTheirResponses()
        {
            Request(REQ_TYPE.WXML_GET_NETWORK);
            Request(REQ_TYPE.WXML_GET_NTP);

            // Responses are expected in request order: the network answer first, with
            // master_control_port equal to the host's current control port.
            XElement response = Next();
            Assert.Equal("RESPONSE", response.Name.LocalName);
            Assert.Equal(((int)REQ_TYPE.WXML_GET_NETWORK).ToString(), (string)response.Attribute("command"));
            Assert.Equal(m_Host.m_nControlPort.ToString(), (string)response.Element("STORAGENETWORK").Attribute("master_control_port"));
            Assert.NotNull(Next().Element("NTPINFO"));
        }

        [Fact]
        public void OnlyStorageUserAndMasterEventsGoToThePipe()
        {
            // The camera event is raised first, so the storage event being the first message shows
            // the camera one was not sent to the pipe.
            m_Host.RaiseEvent(EVENT_TYPE.EVT_ALL_RECORD_START, SUB_EVENT_TYPE.NONE, 0, new Camera());
            m_Host.RaiseEvent(EVENT_TYPE.EVT_ALL_RECORD_STOP, SUB_EVENT_TYPE.NONE, 0, new StorageServer());

            XElement evt = Next();
            Assert.Equal("EVENT", evt.Name.LocalName);
            Assert.Equal(((int)EVENT_TYPE.EVT_ALL_RECORD_STOP).ToString(), (string)evt.Attribute("command"));
            // The subcommand is expected to be STORAGE even though the event was raised with NONE.
            Assert.Equal(((int)SUB_EVENT_TYPE.STORAGE).ToString(), (string)evt.Attribute("subcommand"));
        }
    }
}
