/*
 * Handles traffic between a control session and its client. A received packet updates the
 * last-activity tick and is then either answered as a heartbeat or turned into a request for the
 * worker thread. Events and replies are built into packets and sent. Each outgoing packet built
 * here gets the session's device id written into its header. While being converted, login, CFG
 * import and CFG export requests also set session state: the client type and the two transfer
 * flags.
 */
using System;
using CommonLib;
using CommonLib.Control;
using CommonUtil;
using NetServerLib;

namespace DllMstrClientMan
{
    public partial class ControlSession
    {
        /// <summary>
        /// Every packet restarts the heartbeat window; heartbeats are answered, requests go to the
        /// worker thread.
        /// </summary>
        protected override void OnReceive(RecvPacket packet)
        {
            // Taken before checking the type, so any packet, not only a heartbeat, counts as
            // activity; tick values wrap, so compare them with Win32API.GetTickDiff.
            m_lastTickCount = Win32API.GetTickCount();

            if (packet.m_VnpHeader.type == vnp_header_tag.TYPE_HEARTBEAT)
            {
                ReceiveHeartBeat(packet);
            }
            else if (packet.m_VnpHeader.type == vnp_header_tag.TYPE_REQUEST)
            {
                // The request is queued rather than handled here; packet types other than
                // heartbeat and request do nothing beyond the tick update.
                EnqueueRecvControlObj((BaseObj)ConvertPacketToObject(packet.m_CmdHeader, packet.m_aBody));
            }
        }

        public void OnEvent(EventObj evtObj)
        {
            byte[] aEventMessage = null;
            m_EvtMan.MakeEventPacket(ref aEventMessage, evtObj, base.nSessID);
            // Stamped after MakeEventPacket builds the bytes, so the device id overwrites whatever
            // that part of the header held.
            SetDeviceID(aEventMessage);
            base.BeginSend(new SendPacket(base.Client, aEventMessage));
        }

        private void ResponseHeartBeat(RecvPacket packet)
        {
            vnp_header_tag vnpHeader = new vnp_header_tag();
            vnpHeader.type = vnp_header_tag.TYPE_HEARTBEAT;
            cmd_header_tag cmdHeader = new cmd_header_tag();
            cmdHeader.session_id = base.nSessID;
            // The reply reuses the received seq_id, so it answers that exact heartbeat.
            cmdHeader.seq_id = packet.m_CmdHeader.seq_id;

            base.BeginSend(new SendPacket(base.Client, ConvertObjectToPacket(vnpHeader, cmdHeader)));
        }

        /// <summary>
        /// The request with its data; a login gives the user and its login mode, and a CFG
        /// import or export starts its transfer, which holds the heartbeat check.
        /// </summary>
        private object MakeWXMLObject(cmd_header_tag header, byte[] aPackData)
        {
            RequestObj reqObj = m_ReqMan.MakeRequestObj(header, base.nSessID);

            if (reqObj.m_nCommand == REQ_TYPE.CONTROL_AUTH && reqObj.m_nSubCommand == SUB_REQ_TYPE.LOGIN)
            {
                byte loginMode;
                reqObj.m_lstData.Add(m_ReqMan.ConvertLoginToObject(aPackData, out loginMode));
                // The login mode always goes into m_lstData right after the login object.
                reqObj.m_lstData.Add(GetLOGIN_MODE(loginMode));
                // The same loginMode byte sets m_clientType, which PrintDebugLogOnResponse writes
                // into each response log line.
                m_clientType = GetClientType(loginMode);
            }
            else if (reqObj.m_nCommand == REQ_TYPE.CFG_IMPORT)
            {
                m_bCfgImport = true;
            }
            else if (reqObj.m_nCommand == REQ_TYPE.CFG_EXPORT)
            {
                m_bCfgExport = true;
            }
            return reqObj;
        }

        private byte[] MakeWXMLPacket(vnp_header_tag vnp_header, cmd_header_tag cmd_header)
        {
            byte[] aPacket = WxmlConverter.MakePacket(vnp_header.type, cmd_header.command, cmd_header.sub_command, cmd_header.session_id,
                cmd_header.seq_id, cmd_header.res_code, cmd_header.param, null);
            SetDeviceID(aPacket);
            return aPacket;
        }

        /// <summary>
        /// The session's device id in the packet header, cut or padded to 10 bytes.
        /// </summary>
        private void SetDeviceID(byte[] aPacket)
        {
            // Cleared first so a short id leaves zeros, not old bytes: a 6-byte id fills the first
            // 6 bytes and the other 4 stay zero, while a 12-byte id has only its first 10 bytes
            // copied.
            Array.Clear(aPacket, vnp_header_tag.DEVICE_ID_OFFSET, vnp_header_tag.DEVICE_ID_SIZE);
            Array.Copy(m_aDeviceID, 0, aPacket, vnp_header_tag.DEVICE_ID_OFFSET, Math.Min(vnp_header_tag.DEVICE_ID_SIZE, m_aDeviceID.Length));
        }

        private void PrintDebugLogOnResponse(RequestObj reqObj)
        {
            this.OutputDebugString((int)NVRUtil.LOG_LEVEL.L5, string.Format("[ControlSession.OnResponse] sid[{0}] client[{1}] seq[{2}] cmd[{3}] sub_cmd[{4}] res_code[{5}]",
                base.nSessID, m_clientType, reqObj.m_nSeqID, reqObj.m_nCommand, reqObj.m_nSubCommand, reqObj.m_nResCode));
        }
    }
}
