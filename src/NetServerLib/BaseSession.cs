/*
 * Serves one accepted connection. Each session gets a process-wide id, and its socket is wrapped
 * in a stream: a NetworkStream, or an SslStream it is given. NetServerMan.AddSession sets the
 * manager, calls OnConnected and then StartReceive. StartReceive runs ReceiveProc on its own
 * thread, which reads a 20-byte packet header and then the length that header states, splits off
 * the 24-byte command header and body, and passes each packet to OnReceive. BeginSend writes under
 * a lock, and a failed write or DisConnect ends the read loop. An Interlocked flag lets Close run
 * only once: disconnect, removal from the manager, OnDisConnected, then Dispose.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;

namespace NetServerLib
{
    /// <summary>
    /// One accepted connection. It frames the packets it receives and hands each to OnReceive;
    /// OnDisConnected runs once, when either side closes.
    /// </summary>
    public abstract class BaseSession : IDisposable
    {
        /// <summary>
        /// Last id handed out, shared by all sessions. It is incremented atomically, so ids start
        /// at 1 and stay unique across threads until 2^32 sessions have been made (the cast to uint
        /// wraps there).
        /// </summary>
        private static int s_nLastSessID;

        protected uint m_nSessID;
        protected Socket m_Client;
        protected Stream m_Stream;
        protected PROTOCOL_TYPE m_nPtclType;
        protected EndPoint m_RemoteEP;
        internal NetServerMan m_ServerMan;
        /// <summary>
        /// 0 while open and 1 once Close has begun. It is swapped with Interlocked.Exchange, so
        /// only the first caller of Close goes on.
        /// </summary>
        private int m_nClosed;
        /// <summary>
        /// Serializes BeginSend, so two threads' packets are written whole, one after the other,
        /// and their bytes never interleave.
        /// </summary>
        private object m_SendLock = new object();

        protected BaseSession()
        {
            m_nSessID = (uint)Interlocked.Increment(ref s_nLastSessID);
        }

        protected BaseSession(Socket Sock, PROTOCOL_TYPE nPtclType, EndPoint RemoteEP) : this()
        {
            m_Client = Sock;
            // With ownsSocket false, disposing the stream leaves the socket open; DisConnect
            // closes the socket instead.
            m_Stream = new NetworkStream(Sock, false);
            m_nPtclType = nPtclType;
            m_RemoteEP = RemoteEP;
        }

        protected BaseSession(Socket Sock, SslStream stream, PROTOCOL_TYPE nPtclType) : this()
        {
            m_Client = Sock;
            m_Stream = stream;
            m_nPtclType = nPtclType;
            // Unlike the plain constructor, this one takes the remote end point from the socket
            // itself.
            m_RemoteEP = Sock.RemoteEndPoint;
        }

        public uint nSessID
        {
            get { return m_nSessID; }
        }

        public Socket Client
        {
            get { return m_Client; }
        }

        public int nSendSockBufferSize
        {
            get { return m_Client.SendBufferSize; }
            set { m_Client.SendBufferSize = value; }
        }

        public int nRecvSockBufferSize
        {
            get { return m_Client.ReceiveBufferSize; }
            set { m_Client.ReceiveBufferSize = value; }
        }

        public abstract void OnConnected(int nErrCode, object state);
        public abstract void OnDisConnected();
        public abstract void OnBlockSendBuffer();
        /// <summary>
        /// One framed packet from the peer.
        /// </summary>
        protected abstract void OnReceive(RecvPacket packet);

        /// <summary>
        /// Writes the packet's bytes on this session's connection; a failed write closes it.
        /// </summary>
        public void BeginSend(SendPacket packet)
        {
            try
            {
                lock (m_SendLock)
                {
                    // The packet's own m_Client is ignored; the bytes always go to this session's
                    // stream.
                    m_Stream.Write(packet.m_aData, 0, packet.m_aData.Length);
                    m_Stream.Flush();
                }
            }
            catch (Exception)
            {
                // This only shuts down and closes the socket. The receive thread then fails its
                // read and calls Close, which does the bookkeeping.
                DisConnect();
            }
        }

        public void DisConnect()
        {
            try
            {
                // Shutdown throws when the socket is not connected or is already closed; the error
                // is ignored so that Close still runs.
                m_Client.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            m_Client.Close();
        }

        internal void StartReceive()
        {
            // One dedicated thread per session. It is a background thread, so an open session does
            // not keep the process alive.
            Thread thread = new Thread(ReceiveProc);
            thread.IsBackground = true;
            thread.Start();
        }

        private void ReceiveProc()
        {
            try
            {
                byte[] aHeader = new byte[vnp_header_tag.SIZE];
                while (ReadFull(aHeader, vnp_header_tag.SIZE))
                {
                    vnp_header_tag vnpHeader = vnp_header_tag.FromBytes(aHeader);
                    // length counts the command header plus the body, so a value under 24 cannot
                    // hold a command header. A wrong magic or a short length ends the session.
                    if (vnpHeader.magic != vnp_header_tag.MAGIC || vnpHeader.length < cmd_header_tag.SIZE)
                        break;
                    // A length too large to allocate throws, and the catch below then closes the
                    // session.
                    byte[] aData = new byte[vnpHeader.length];
                    if (!ReadFull(aData, aData.Length))
                        break;
                    RecvPacket packet = new RecvPacket();
                    packet.m_VnpHeader = vnpHeader;
                    packet.m_CmdHeader = cmd_header_tag.FromBytes(aData, 0);
                    // Clamps the stated body length to the bytes actually read. For example,
                    // length 30 and body_length 100 give min(100, 30-24) = 6; with body_length 2,
                    // the last 4 bytes are dropped.
                    int nBodyLength = (int)Math.Min(packet.m_CmdHeader.body_length, (uint)(aData.Length - cmd_header_tag.SIZE));
                    packet.m_aBody = new byte[nBodyLength];
                    Array.Copy(aData, cmd_header_tag.SIZE, packet.m_aBody, 0, nBodyLength);
                    // Runs on the receive thread, so the next packet is not read until this
                    // returns. An exception thrown here ends the loop through the catch.
                    OnReceive(packet);
                }
            }
            catch (Exception)
            {
            }
            // Reached when the peer closes, on a bad header, or after any exception.
            Close();
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than asked for, so this loops until nLength bytes are
        /// in. A return of 0 means the stream ended before that, and gives false.
        /// </summary>
        private bool ReadFull(byte[] aBuffer, int nLength)
        {
            int nRead = 0;
            while (nRead < nLength)
            {
                int n = m_Stream.Read(aBuffer, nRead, nLength - nRead);
                if (n <= 0)
                    return false;
                nRead += n;
            }
            return true;
        }

        /// <summary>
        /// Ends the session once: closes the connection, leaves the server's list and tells the
        /// session.
        /// </summary>
        internal void Close()
        {
            // Exchange returns the previous value, so a second or concurrent caller sees 1 and
            // returns at once.
            if (Interlocked.Exchange(ref m_nClosed, 1) != 0)
                return;
            DisConnect();
            if (m_ServerMan != null)
                m_ServerMan.RemoveSession(this);
            OnDisConnected();
            // The base Dispose does nothing; derived sessions override it to release their own
            // resources.
            Dispose();
        }

        public virtual void Dispose()
        {
        }
    }
}
