/*
 * Acts as a test client for the packet format, on loopback and optionally over TLS. Send builds
 * the 20-byte packet header (magic, type, ten zero device-id bytes, length) and the 24-byte
 * command header, then the UTF-8 body, all written little-endian by BinaryWriter. Receive reads
 * the 44 header bytes, takes fields from the same offsets and then reads body_length more bytes.
 * Packet holds the decoded fields and parses its body as XML on each access.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Xml.Linq;
using CommonLib;

namespace DllMstrClientMan.Tests
{
    /// <summary>
    /// One packet as a client reads it.
    /// </summary>
    public class Packet
    {
        public ushort m_nType;
        public byte[] m_aDeviceID;
        public ushort m_nCommand;
        public ushort m_nSubCommand;
        public uint m_nSessID;
        public uint m_nSeqID;
        public int m_nResCode;
        public string m_strBody;

        public XElement Body
        {
            // Parses on every access. An empty body, as in error answers, throws.
            get { return XElement.Parse(m_strBody); }
        }
    }

    /// <summary>
    /// A control client speaking the protocol with its own framing.
    /// </summary>
    public class ControlClient : IDisposable
    {
        public const ushort REQUEST = 1, RESPONSE = 2, EVENT = 3, HEARTBEAT = 4;
        public TcpClient m_Client;
        public Stream m_Stream;

        public ControlClient(int nPort, bool bSsl = false)
        {
            m_Client = new TcpClient("127.0.0.1", nPort);
            // A read waiting longer than 15 s fails with a timeout, which Read rethrows instead of
            // returning null.
            m_Client.ReceiveTimeout = 15000;
            m_Stream = m_Client.GetStream();
            if (bSsl)
            {
                // The validation callback returns true, so any server certificate is accepted.
                SslStream stream = new SslStream(m_Stream, false, (sender, certificate, chain, errors) => true);
                // No client certificates, TLS 1.2 only, and no revocation check.
                stream.AuthenticateAsClient("127.0.0.1", null, SslProtocols.Tls12, false);
                m_Stream = stream;
            }
        }

        public void Send(ushort nType, ushort nCommand, ushort nSubCommand, uint nSeqID, string strBody)
        {
            byte[] aBody = Encoding.UTF8.GetBytes(strBody ?? "");
            MemoryStream ms = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms);
            writer.Write(0x31504E56u);
            writer.Write(nType);
            writer.Write(new byte[10]);
            // Counts the 24-byte command header plus the body; a 4-byte body gives 28.
            writer.Write((uint)(24 + aBody.Length));
            writer.Write(nCommand);
            writer.Write(nSubCommand);
            // session_id is 0 here; the two zeros below are res_code and param.
            writer.Write(0u);
            writer.Write(nSeqID);
            writer.Write(0);
            writer.Write(0);
            writer.Write((uint)aBody.Length);
            writer.Write(aBody);
            byte[] aPacket = ms.ToArray();
            m_Stream.Write(aPacket, 0, aPacket.Length);
        }

        public void Request(REQ_TYPE nCommand, SUB_REQ_TYPE nSubCommand, uint nSeqID, string strBody = null)
        {
            Send(REQUEST, (ushort)nCommand, (ushort)nSubCommand, nSeqID, strBody);
        }

        /// <summary>
        /// The next packet, or null when the server closed the connection.
        /// </summary>
        public Packet Receive()
        {
            // 44 = 20-byte packet header + 24-byte command header. Gives null if the connection
            // ends first.
            byte[] aHeader = Read(44);
            if (aHeader == null)
                return null;
            Packet packet = new Packet();
            packet.m_nType = BitConverter.ToUInt16(aHeader, 4);
            packet.m_aDeviceID = new byte[10];
            Array.Copy(aHeader, 6, packet.m_aDeviceID, 0, 10);
            // The command header starts at byte 20, so each field sits at 20 plus its offset in
            // cmd_header_tag; body_length is at 20 + 20 = 40.
            packet.m_nCommand = BitConverter.ToUInt16(aHeader, 20);
            packet.m_nSubCommand = BitConverter.ToUInt16(aHeader, 22);
            packet.m_nSessID = BitConverter.ToUInt32(aHeader, 24);
            packet.m_nSeqID = BitConverter.ToUInt32(aHeader, 28);
            packet.m_nResCode = BitConverter.ToInt32(aHeader, 32);
            byte[] aBody = Read((int)BitConverter.ToUInt32(aHeader, 40));
            packet.m_strBody = Encoding.UTF8.GetString(aBody);
            return packet;
        }

        public Packet Login(string strID, string strPassword)
        {
            // Sends the login as request sequence 1 and returns whatever packet comes next.
            Request(REQ_TYPE.CONTROL_AUTH, SUB_REQ_TYPE.LOGIN, 1, string.Format("<LOGIN id=\"{0}\" password=\"{1}\" login_mode=\"6\"/>", strID, strPassword));
            return Receive();
        }

        private byte[] Read(int nLength)
        {
            byte[] aBuffer = new byte[nLength];
            int nRead = 0;
            // Timeouts are not caught and propagate to the test. Other IOExceptions give null, the
            // same as a closed connection.
            try
            {
                while (nRead < nLength)
                {
                    int n = m_Stream.Read(aBuffer, nRead, nLength - nRead);
                    if (n <= 0)
                        return null;
                    nRead += n;
                }
            }
            catch (IOException e) when (!(e.InnerException is SocketException) || ((SocketException)e.InnerException).SocketErrorCode != SocketError.TimedOut)
            {
                return null;
            }
            return aBuffer;
        }

        public void Dispose()
        {
            m_Client.Close();
        }
    }
}
