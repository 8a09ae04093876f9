/*
 * Raises events on the shared host and checks, over live control connections, which logged-in
 * clients receive each event and what its body carries. After each event the test reads replies
 * through NextAfterEvent. That helper sends a heartbeat and reads until the heartbeat answer, so
 * an event that was written arrives ahead of the answer. A heartbeat-typed result therefore means
 * no event came.
 */
using System.Linq;
using CommonLib;
using CommonLib.Units;
using Xunit;

namespace DllMstrClientMan.Tests
{
    [Collection("Host")]
    public class EventTests
    {
        /// <summary>
        /// Injected by xUnit from the "Host" collection fixture, so every test class in that
        /// collection works against this same running service.
        /// </summary>
        private HostFixture m_Host;

        public EventTests(HostFixture host)
        {
            m_Host = host;
        }

        /// <summary>
        /// Events are written before OnEvent returns, so a heartbeat answer that comes first
        /// shows that no event came.
        /// </summary>
        private static Packet NextAfterEvent(ControlClient client)
        {
            client.Send(ControlClient.HEARTBEAT, 0, 0, 0, null);
            Packet packet = client.Receive();
            // If the first packet is not the heartbeat answer, it is taken as the event, and the
            // answer must still follow it. If it is the answer, the answer itself is returned, so
            // callers compare its type to HEARTBEAT to show nothing came.
            if (packet.m_nType != ControlClient.HEARTBEAT)
                Assert.Equal(ControlClient.HEARTBEAT, client.Receive().m_nType);
            return packet;
        }

        [Fact]
        public void EventsReachTheirGroup()
        {
            using (ControlClient requestor = new ControlClient(m_Host.m_nControlPort))
            using (ControlClient other = new ControlClient(m_Host.m_nControlPort))
            {
                // The requestor's session id is passed with the events below, and the outcome
                // differs by which client holds that session.
                uint nSessID = requestor.Login("admin", "secret").m_nSessID;
                other.Login("admin", "secret");

                // ADD_SERVER tied to the requestor's session is expected only at the requestor;
                // the other client sees just its heartbeat answer.
                m_Host.RaiseEvent(EVENT_TYPE.EVT_ADD_SERVER, SUB_EVENT_TYPE.NONE, nSessID, new Unit());
                Packet packet = NextAfterEvent(requestor);
                Assert.Equal(ControlClient.EVENT, packet.m_nType);
                Assert.Equal((ushort)EVENT_TYPE.EVT_ADD_SERVER, packet.m_nCommand);
                Assert.Equal(ControlClient.HEARTBEAT, NextAfterEvent(other).m_nType);

                // ALL_RECORD_START with the same session goes the other way: the requestor gets
                // nothing and the other client gets the event.
                m_Host.RaiseEvent(EVENT_TYPE.EVT_ALL_RECORD_START, SUB_EVENT_TYPE.NONE, nSessID);
                Assert.Equal(ControlClient.HEARTBEAT, NextAfterEvent(requestor).m_nType);
                Assert.Equal((ushort)EVENT_TYPE.EVT_ALL_RECORD_START, NextAfterEvent(other).m_nCommand);

                // CANT_GET_PROGRAM_INFO is expected to reach neither client.
                m_Host.RaiseEvent(EVENT_TYPE.EVT_CANT_GET_PROGRAM_INFO, SUB_EVENT_TYPE.NONE, nSessID);
                Assert.Equal(ControlClient.HEARTBEAT, NextAfterEvent(requestor).m_nType);
                Assert.Equal(ControlClient.HEARTBEAT, NextAfterEvent(other).m_nType);
            }
        }

        [Fact]
        public void StorageServerEventCarriesItsNVRNode()
        {
            using (ControlClient client = new ControlClient(m_Host.m_nControlPort))
            {
                client.Login("admin", "secret");
                StorageServer storage = new StorageServer();
                storage.m_nUID = 42;
                storage.m_nType = UNIT_TYPE.STORAGE;
                storage.m_strModel = "NVR-16";

                // With session 0 and the SET_STORAGE_NET sub-event, the body should hold an NVR
                // element built from the unit: uid 42, its model, and a NETWORK_INFO child
                // repeating uid 42.
                m_Host.RaiseEvent(EVENT_TYPE.EVT_UPDATE_BYPASS, SUB_EVENT_TYPE.SET_STORAGE_NET, 0, storage);
                Packet packet = NextAfterEvent(client);
                Assert.Equal((ushort)SUB_EVENT_TYPE.SET_STORAGE_NET, packet.m_nSubCommand);
                var nvr = packet.Body.Element("NVR");
                Assert.Equal("42", (string)nvr.Attribute("uid"));
                Assert.Equal("NVR-16", (string)nvr.Attribute("model"));
                Assert.Equal("42", (string)nvr.Element("NETWORK_INFO").Attribute("uid"));
            }
        }

        [Fact]
        public void VideoPastItsCodecListIsSentWithoutCodecInfo()
        {
            using (ControlClient client = new ControlClient(m_Host.m_nControlPort))
            {
                uint nSessID = client.Login("admin", "secret").m_nSessID;

                m_Host.RaiseEvent(EVENT_TYPE.EVT_ADD_SERVER, SUB_EVENT_TYPE.NONE, nSessID, HostFixture.VideoPastItsCodecs());
                var video = NextAfterEvent(client).Body.Element("VIDEO");
                Assert.Equal("33", (string)video.Attribute("video_info_size"));
                // VIDEO_INFO is still written for a current codec id of 2 against a one-entry
                // list, but it carries no CODEC_INFO child.
                Assert.Null(video.Element("VIDEO_INFO").Element("CODEC_INFO"));
            }
        }
    }
}
