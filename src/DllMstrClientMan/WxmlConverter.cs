/*
 * A shared base for EventManager and ResponseManager, holding the static packet framing and the
 * protected writers for WXML nodes that both of them emit. MakePacket lays out a packet header,
 * then a command header, then the body. The node writers add attributes or child nodes to an
 * XMLHelper that the caller has already opened.
 */
using System;
using CommonLib;
using CommonLib.Control;
using CommonLib.Units;
using DataXmlHelper;
using NetServerLib;

namespace DllMstrClientMan
{
    /// <summary>
    /// The WXML pieces that responses and events write alike, and the packet framing around a
    /// WXML body.
    /// </summary>
    class WxmlConverter
    {
        /// <summary>
        /// Packet header, command header, then the body (none when null).
        /// </summary>
        public static byte[] MakePacket(ushort nType, ushort nCommand, ushort nSubCommand, uint nSessID, uint nSeqID, int nResCode, int nParam, byte[] aBody)
        {
            // A null body is treated as empty, so body_length is 0 and the final copy writes
            // nothing.
            byte[] aBodyData = aBody ?? new byte[0];

            cmd_header_tag cmdHeader = new cmd_header_tag();
            cmdHeader.command = nCommand;
            cmdHeader.sub_command = nSubCommand;
            cmdHeader.session_id = nSessID;
            cmdHeader.seq_id = nSeqID;
            cmdHeader.res_code = nResCode;
            cmdHeader.param = nParam;
            // body_length counts the body alone.
            cmdHeader.body_length = (uint)aBodyData.Length;

            vnp_header_tag vnpHeader = new vnp_header_tag();
            vnpHeader.magic = vnp_header_tag.MAGIC;
            vnpHeader.type = nType;
            // length counts the command header plus the body but not the packet header. For
            // example, a 100-byte body gives length = cmd_header_tag.SIZE + 100 and a buffer of
            // vnp_header_tag.SIZE + cmd_header_tag.SIZE + 100 bytes.
            vnpHeader.length = (uint)(cmd_header_tag.SIZE + aBodyData.Length);

            byte[] aPacket = new byte[vnp_header_tag.SIZE + vnpHeader.length];
            // The two headers and the body are copied in that order at consecutive offsets,
            // filling the buffer exactly.
            vnpHeader.ToBytes().CopyTo(aPacket, 0);
            cmdHeader.ToBytes().CopyTo(aPacket, vnp_header_tag.SIZE);
            aBodyData.CopyTo(aPacket, vnp_header_tag.SIZE + cmd_header_tag.SIZE);
            return aPacket;
        }

        protected void AddBaseUnitAttribute(XMLHelper xmlhelper, Unit unit)
        {
            // These are the identity attributes written on a unit node; name is written through
            // SetAttributeEx, unlike the others.
            xmlhelper.SetAttribute("uid", unit.m_nUID);
            xmlhelper.SetAttribute("type", unit.m_nType);
            xmlhelper.SetAttribute("parent_l_uid", unit.m_nParentLID);
            xmlhelper.SetAttributeEx("name", unit.m_strName);
        }

        protected byte GetCodecType(CODEC_TYPE codecType)
        {
            return (byte)codecType;
        }

        protected void MakeRecordInfoWXML(XMLHelper xmlhelper, RecordInfo record, int storageUID)
        {
            xmlhelper.BeginNode("RECORD_INFO");
            // The node takes the storage server's UID both as its own uid and as parent_p_uid,
            // with a fixed record-info type.
            xmlhelper.SetAttribute("uid", storageUID);
            xmlhelper.SetAttribute("type", NIW_MSG_TYPE_ID.NIW_WXML_ID_RECORDINFO);
            xmlhelper.SetAttribute("parent_p_uid", storageUID);
            xmlhelper.SetAttribute("overwrite_option", record.m_nOverwriteOption);
            xmlhelper.SetAttribute("rec_autodel_duration", record.m_nAutoRemoveDay);
            xmlhelper.EndNode();
        }

        protected void MakeCameraAlarmListWXML(XMLHelper xmlhelper, Camera camera)
        {
            // Writes one ALARM_IN node per linked alarm input, each carrying only the uid.
            foreach (uint alarmInUID in camera.m_lstLinkedAlarmInUID)
            {
                xmlhelper.BeginNode("ALARM_IN");
                xmlhelper.SetAttribute("uid", alarmInUID);
                xmlhelper.EndNode();
            }
        }
    }
}
