/*
 * Listens on one TCP port and turns each accepted socket into a session. StartListen loads the
 * certificate once for TCPS, starts the listener, and runs the accept loop on a background thread.
 * Each socket goes to a pool thread, where MakeSession runs the TLS handshake when needed, builds
 * a session of m_SessionType through reflection, and hands it to m_NetServerMan. StopListen stops
 * the listener, which ends the accept loop.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace NetServerLib
{
    /// <summary>
    /// Listens on one port and makes a session of SessionType for each accepted socket. A TCPS
    /// acceptor serves each socket through TLS with the certificate file and its password.
    /// </summary>
    public class BaseAcceptor
    {
        /// <summary>
        /// This type must derive from BaseSession and have a constructor taking (Socket,
        /// PROTOCOL_TYPE, EndPoint), with an added SslStream argument for TCPS. Otherwise creating
        /// a session fails and the socket is closed.
        /// </summary>
        protected Type m_SessionType;
        protected PROTOCOL_TYPE m_nPtclType;
        protected IPAddress m_ListenAddress;
        protected int m_nPort;
        /// <summary>
        /// The certificate path and password are set only by the first constructor, and they are
        /// used only when a TCPS acceptor starts.
        /// </summary>
        protected string m_strSslCertPath;
        protected string m_strSslCertPassword;
        protected X509Certificate2 m_SslCertificate;
        private TcpListener m_Listener;
        /// <summary>
        /// This is set outside this class and must be in place before the first connection arrives,
        /// because MakeSession calls it without a check.
        /// </summary>
        internal NetServerMan m_NetServerMan;

        public BaseAcceptor(Type SessionType, PROTOCOL_TYPE nPtclType, int nPort, string strSslCertPath, string strSslCertPassword)
            : this(SessionType, nPtclType, nPort)
        {
            m_strSslCertPath = strSslCertPath;
            m_strSslCertPassword = strSslCertPassword;
        }

        public BaseAcceptor(Type SessionType, PROTOCOL_TYPE nPtclType, int nPort)
        {
            m_SessionType = SessionType;
            m_nPtclType = nPtclType;
            m_ListenAddress = IPAddress.Any;
            m_nPort = nPort;
        }

        public BaseAcceptor(Type SessionType, PROTOCOL_TYPE nPtclType, string strListenAddress, int nPort)
            : this(SessionType, nPtclType, nPort)
        {
            // IPAddress.Parse throws FormatException on text that is not an IP address, so a bad
            // address fails at construction.
            m_ListenAddress = IPAddress.Parse(strListenAddress);
        }

        public Type SessionType
        {
            get { return m_SessionType; }
        }

        public PROTOCOL_TYPE nPtclType
        {
            get { return m_nPtclType; }
        }

        public int nPort
        {
            get { return m_nPort; }
        }

        internal void StartListen()
        {
            // Calling this again while already listening does nothing.
            if (m_Listener != null)
                return;
            // The certificate is loaded once and kept, so restarting after StopListen does not
            // read the file again.
            if (m_nPtclType == PROTOCOL_TYPE.TCPS && m_SslCertificate == null)
                m_SslCertificate = new X509Certificate2(m_strSslCertPath, m_strSslCertPassword);
            TcpListener listener = new TcpListener(m_ListenAddress, m_nPort);
            // ReuseAddress is set before Start so that a restarted listener can bind a port still
            // held by closing connections.
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            // The listener is stored only after Start succeeds, so a failed Start leaves a later
            // call free to try again.
            m_Listener = listener;
            // The thread captures this listener rather than the field, so after a stop and restart
            // the old thread never accepts on the new listener.
            Thread thread = new Thread(() => AcceptProc(listener));
            thread.IsBackground = true;
            thread.Start();
        }

        internal void StopListen()
        {
            TcpListener listener = m_Listener;
            // The field is cleared before Stop so that StartListen can begin anew. Stop makes the
            // pending AcceptSocket throw, which ends AcceptProc.
            m_Listener = null;
            if (listener != null)
                listener.Stop();
        }

        private void AcceptProc(TcpListener listener)
        {
            while (true)
            {
                Socket sock;
                try
                {
                    sock = listener.AcceptSocket();
                }
                catch (Exception)
                {
                    // Any accept failure ends the loop, including the one caused by StopListen,
                    // and nothing restarts it.
                    return;
                }
                // The handshake and the session set-up run on a pool thread, so a slow client does
                // not hold up the next accept.
                ThreadPool.QueueUserWorkItem(state => MakeSession(sock));
            }
        }

        private void MakeSession(Socket sock)
        {
            BaseSession session;
            try
            {
                if (m_nPtclType == PROTOCOL_TYPE.TCPS)
                {
                    // The NetworkStream owns the socket, and the SslStream does not leave the
                    // NetworkStream open, so disposing the SslStream closes the socket.
                    SslStream stream = new SslStream(new NetworkStream(sock, true), false);
                    // The handshake allows only TLS 1.2, asks for no client certificate and does
                    // no revocation check.
                    stream.AuthenticateAsServer(m_SslCertificate, false, SslProtocols.Tls12, false);
                    session = (BaseSession)Activator.CreateInstance(m_SessionType, sock, m_nPtclType, sock.RemoteEndPoint, stream);
                }
                else
                {
                    session = (BaseSession)Activator.CreateInstance(m_SessionType, sock, m_nPtclType, sock.RemoteEndPoint);
                }
            }
            catch (Exception)
            {
                // If the handshake or the session constructor fails, the socket is closed and no
                // session is added.
                sock.Close();
                return;
            }
            // This call is outside the try, so an exception from AddSession is not caught here.
            m_NetServerMan.AddSession(session);
        }
    }
}
