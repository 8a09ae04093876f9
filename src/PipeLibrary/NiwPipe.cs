using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace PipeLibrary
{
    /// <summary>
    /// A named pipe that another program writes messages to. A message is a 4-byte length and
    /// that many bytes; each one received raises OnReceive.
    /// </summary>
    public class NiwPipe
    {
        public delegate void ReceiveHandler(byte[] aMessage);

        public event ReceiveHandler OnReceive;

        private const int DEFAULT_SEND_TIMEOUT = 1000;

        private string m_strPipeName;
        private PipeDirection m_nDirection;
        private int m_nMaxInstances;

        /// <summary>
        /// Starts listening on the pipe strPipeName: inbound only, or both ways when bDuplex is
        /// set, with at most nMaxInstances connections at a time.
        /// </summary>
        public NiwPipe(string strPipeName, bool bDuplex, int nMaxInstances)
        {
            m_strPipeName = strPipeName;
            m_nDirection = bDuplex ? PipeDirection.InOut : PipeDirection.In;
            m_nMaxInstances = nMaxInstances;

            Thread thread = new Thread(ListenProc);
            thread.IsBackground = true;
            thread.Start();
        }

        private void ListenProc()
        {
            while (true)
            {
                try
                {
                    // The instance stays for the next writer, so one that connects while the last
                    // one is closing is not lost.
                    using (NamedPipeServerStream server = new NamedPipeServerStream(m_strPipeName, m_nDirection, m_nMaxInstances))
                    {
                        while (true)
                        {
                            server.WaitForConnection();
                            byte[] aMessage;
                            while ((aMessage = ReadMessage(server)) != null)
                            {
                                ReceiveHandler handler = OnReceive;
                                if (handler != null)
                                    handler(aMessage);
                            }
                            server.Disconnect();
                        }
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(string.Format("[NiwPipe.ListenProc] pipe[{0}] {1}", m_strPipeName, e.Message));
                    Thread.Sleep(100);
                }
            }
        }

        private static byte[] ReadMessage(Stream stream)
        {
            byte[] aLength = new byte[4];
            if (!ReadFull(stream, aLength))
                return null;
            byte[] aMessage = new byte[BitConverter.ToInt32(aLength, 0)];
            if (!ReadFull(stream, aMessage))
                return null;
            return aMessage;
        }

        private static bool ReadFull(Stream stream, byte[] aBuffer)
        {
            int nRead = 0;
            while (nRead < aBuffer.Length)
            {
                int n = stream.Read(aBuffer, nRead, aBuffer.Length - nRead);
                if (n <= 0)
                    return false;
                nRead += n;
            }
            return true;
        }

        public static void Send(string strTargetPipe, byte[] aPacket)
        {
            Send(strTargetPipe, aPacket, DEFAULT_SEND_TIMEOUT);
        }

        /// <summary>
        /// Connects to the pipe strTargetPipe, writes one message and closes; a null packet goes
        /// as an empty message. Gives up when no one listens within nTimeout ms.
        /// </summary>
        public static void Send(string strTargetPipe, byte[] aPacket, int nTimeout)
        {
            byte[] aMessage = aPacket ?? new byte[0];
            try
            {
                using (NamedPipeClientStream client = new NamedPipeClientStream(".", strTargetPipe, PipeDirection.Out))
                {
                    client.Connect(nTimeout);
                    client.Write(BitConverter.GetBytes(aMessage.Length), 0, 4);
                    client.Write(aMessage, 0, aMessage.Length);
                    client.Flush();
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("[NiwPipe.Send] pipe[{0}] {1}", strTargetPipe, e.Message));
            }
        }
    }
}
