using System;
using System.Net.Sockets;

namespace NetServerLib
{
    public enum PROTOCOL_TYPE
    {
        TCP,
        TCPS,
    }

    /// <summary>
    /// The packet header: magic "VNP1", packet type, device id and the length of what follows.
    /// The device id is stamped into the bytes by the session that sends the packet.
    /// </summary>
    public struct vnp_header_tag
    {
        public const int SIZE = 20;
        public const uint MAGIC = 0x31504E56;
        public const ushort TYPE_REQUEST = 1;
        public const ushort TYPE_RESPONSE = 2;
        public const ushort TYPE_EVENT = 3;
        public const ushort TYPE_HEARTBEAT = 4;
        public const int DEVICE_ID_OFFSET = 6;
        public const int DEVICE_ID_SIZE = 10;

        public uint magic;
        public ushort type;
        public uint length;

        public byte[] ToBytes()
        {
            byte[] aBuffer = new byte[SIZE];
            BitConverter.GetBytes(magic).CopyTo(aBuffer, 0);
            BitConverter.GetBytes(type).CopyTo(aBuffer, 4);
            BitConverter.GetBytes(length).CopyTo(aBuffer, 16);
            return aBuffer;
        }

        public static vnp_header_tag FromBytes(byte[] aBuffer)
        {
            vnp_header_tag header = new vnp_header_tag();
            header.magic = BitConverter.ToUInt32(aBuffer, 0);
            header.type = BitConverter.ToUInt16(aBuffer, 4);
            header.length = BitConverter.ToUInt32(aBuffer, 16);
            return header;
        }
    }

    /// <summary>
    /// The command header that follows the packet header, then body_length bytes of WXML.
    /// </summary>
    public struct cmd_header_tag
    {
        public const int SIZE = 24;

        public ushort command;
        public ushort sub_command;
        public uint session_id;
        public uint seq_id;
        public int res_code;
        public int param;
        public uint body_length;

        public byte[] ToBytes()
        {
            byte[] aBuffer = new byte[SIZE];
            BitConverter.GetBytes(command).CopyTo(aBuffer, 0);
            BitConverter.GetBytes(sub_command).CopyTo(aBuffer, 2);
            BitConverter.GetBytes(session_id).CopyTo(aBuffer, 4);
            BitConverter.GetBytes(seq_id).CopyTo(aBuffer, 8);
            BitConverter.GetBytes(res_code).CopyTo(aBuffer, 12);
            BitConverter.GetBytes(param).CopyTo(aBuffer, 16);
            BitConverter.GetBytes(body_length).CopyTo(aBuffer, 20);
            return aBuffer;
        }

        public static cmd_header_tag FromBytes(byte[] aBuffer, int nOffset)
        {
            cmd_header_tag header = new cmd_header_tag();
            header.command = BitConverter.ToUInt16(aBuffer, nOffset);
            header.sub_command = BitConverter.ToUInt16(aBuffer, nOffset + 2);
            header.session_id = BitConverter.ToUInt32(aBuffer, nOffset + 4);
            header.seq_id = BitConverter.ToUInt32(aBuffer, nOffset + 8);
            header.res_code = BitConverter.ToInt32(aBuffer, nOffset + 12);
            header.param = BitConverter.ToInt32(aBuffer, nOffset + 16);
            header.body_length = BitConverter.ToUInt32(aBuffer, nOffset + 20);
            return header;
        }
    }

    /// <summary>
    /// One framed packet as received: its headers and the WXML body.
    /// </summary>
    public class RecvPacket
    {
        public vnp_header_tag m_VnpHeader;
        public cmd_header_tag m_CmdHeader;
        public byte[] m_aBody;
    }

    /// <summary>
    /// Bytes to send on a session's connection.
    /// </summary>
    public class SendPacket
    {
        public Socket m_Client;
        public byte[] m_aData;

        public SendPacket(Socket Client, byte[] aData)
        {
            m_Client = Client;
            m_aData = aData;
        }
    }
}
