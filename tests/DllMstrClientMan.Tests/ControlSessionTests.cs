/*
 * Runs xUnit tests that share one HostFixture through the "Host" collection, each opening a fresh
 * ControlClient on the fixture's control port. The tests cover login with right and wrong
 * passwords, WXML answers to storage requests, responses pushed later through the system manager's
 * input, an immediate answer to INVALID, and a bad magic closing the connection.
 */
using System.IO;
using System.Linq;
using CommonLib;
using CommonLib.Control;
using CommonLib.IManager;
using Xunit;

namespace DllMstrClientMan.Tests
{
    /// <summary>
    /// Tests in the same collection share one fixture instance and do not run in parallel with each
    /// other.
    /// </summary>
    [Collection("Host")]
    public class ControlSessionTests
    {
        private HostFixture m_Host;

        public ControlSessionTests(HostFixture host)
        {
            m_Host = host;
        }

        [Fact]
        public void LoginWithRightPasswordAnswersTheUser()
        {
            using (ControlClient client = new ControlClient(m_Host.m_nControlPort))
            {
                Packet packet = client.Login("admin", "secret");
                // The answer must be a RESPONSE that echoes sequence 1 and carries a RES_LOGIN
                // body with the user id and a TIMEZONE element.
                Assert.Equal(ControlClient.RESPONSE, packet.m_nType);
                Assert.Equal(RES_CODE.NO_ERROR, (RES_CODE)packet.m_nResCode);
                Assert.Equal(1u, packet.m_nSeqID);
                Assert.Equal("RES_LOGIN", packet.Body.Name.LocalName);
                Assert.Equal("admin", (string)packet.Body.Attribute("id"));
                Assert.NotNull(packet.Body.Element("TIMEZONE"));
            }
        }

        [Fact]
        public void LoginWithWrongPasswordAnswersTheErrorAlone()
        {
            using (ControlClient client = new ControlClient(m_Host.m_nControlPort))
            {
                Packet packet = client.Login("admin", "wrong");
                Assert.Equal(RES_CODE.ERR_LOGIN_FAIL, (RES_CODE)packet.m_nResCode);
                // Compares the raw string, because Body would throw on an empty body.
                Assert.Equal("", packet.m_strBody);
            }
        }

        [Fact]
        public void StorageRequestsAreAnsweredWithTheirWXML()
        {
            using (ControlClient client = new ControlClient(m_Host.m_nControlPort))
            {
                // The login answer is read and discarded, so the next Receive gets the storage
                // answer.
                client.Login("admin", "secret");

                client.Request(REQ_TYPE.WXML_GET_NETWORK, SUB_REQ_TYPE.INVALID, 7);
                Packet network = client.Receive();
                Assert.Equal(7u, network.m_nSeqID);
                Assert.Equal((ushort)REQ_TYPE.WXML_GET_NETWORK, network.m_nCommand);
                // The port written in the answer must equal the fixture's control port.
                Assert.Equal(m_Host.m_nControlPort.ToString(), (string)network.Body.Element("NETWORK_INFO").Attribute("master_control_port"));

                client.Request(REQ_TYPE.WXML_GET_BASIC, SUB_REQ_TYPE.INVALID, 8);
                Packet basic = client.Receive();
                Assert.Equal(8u, basic.m_nSeqID);
                Assert.Equal("NVR", basic.Body.Name.LocalName);
                // Expects exactly Defines.MAX_CAMERA_TOTAL ACTIVATE_CAMERA elements.
                Assert.Equal(Defines.MAX_CAMERA_TOTAL, basic.Body.Elements("ACTIVATE_CAMERA").Count());
            }
        }

        /// <summary>
        /// Later answers from the system manager whose data the converters cannot write in full:
        /// a video past its codec list, an export file that is gone.
        /// </summary>
        [Fact]
        public void LaterResponsesWithIncompleteDataAreAnswered()
        {
            using (ControlClient client = new ControlClient(m_Host.m_nControlPort))
            {
                // The session id from the login answer addresses the responses pushed below.
                uint nSessID = client.Login("admin", "secret").m_nSessID;
                // Responses go straight to the MAN_SYSTEM input, as if the system manager answered
                // later; m_lSessionID picks the session that receives each one.
                IManInput input = m_Host.m_Man.GetInput(MAN_TYPE.MAN_SYSTEM);

                RequestObj videoRes = new RequestObj(REQ_TYPE.WXML_GET, SUB_REQ_TYPE.INVALID);
                videoRes.m_lSessionID = nSessID;
                videoRes.m_lstData.Add(HostFixture.VideoPastItsCodecs());
                input.OnResponse(videoRes);
                var video = client.Receive().Body.Element("VIDEO");
                // The answer still states a video_info_size of 33, yet writes no CODEC_INFO
                // element.
                Assert.Equal("33", (string)video.Attribute("video_info_size"));
                Assert.Null(video.Element("VIDEO_INFO").Element("CODEC_INFO"));

                RequestObj fileRes = new RequestObj(REQ_TYPE.WXML_GET_CFG_EXPORT_FILE, SUB_REQ_TYPE.INVALID);
                fileRes.m_lSessionID = nSessID;
                CfgExport cfgExport = new CfgExport();
                cfgExport.m_strFilePath = Path.Combine(HostFixture.Folder, "NoSuchExport.cfg");
                fileRes.m_lstData.Add(cfgExport);
                input.OnResponse(fileRes);
                Packet file = client.Receive();
                Assert.Equal((ushort)REQ_TYPE.WXML_GET_CFG_EXPORT_FILE, file.m_nCommand);
                // A missing export file is answered with FILE_NOT_FOUND under the same command,
                // not dropped.
                Assert.Equal(RES_CODE.FILE_NOT_FOUND, (RES_CODE)file.m_nResCode);
            }
        }

        [Fact]
        public void InvalidCommandIsAnsweredAtOnce()
        {
            using (ControlClient client = new ControlClient(m_Host.m_nControlPort))
            {
                // Sent without logging in first.
                client.Request(REQ_TYPE.INVALID, SUB_REQ_TYPE.INVALID, 9);
                Packet packet = client.Receive();
                Assert.Equal(ControlClient.RESPONSE, packet.m_nType);
                Assert.Equal(9u, packet.m_nSeqID);
                Assert.Equal("", packet.m_strBody);
            }
        }

        [Fact]
        public void BadMagicClosesTheConnection()
        {
            using (ControlClient client = new ControlClient(m_Host.m_nControlPort))
            {
                // Forty-four zero bytes carry magic 0, so the server closes the connection, and
                // Receive returns null instead of timing out.
                client.m_Stream.Write(new byte[44], 0, 44);
                Assert.Null(client.Receive());
            }
        }
    }
}
