/*
 * Keeps the acceptors and the live sessions in two lists, each guarded by locking on the list
 * itself. AddAcceptor links an acceptor back to this manager. Start and Continue start listening
 * on every acceptor; Stop and Pause stop it. AddSession registers a session, fires OnConnected and
 * starts its receive thread; the session removes itself through RemoveSession when it closes. Stop
 * disconnects sessions from a copy of the list, because each close later calls RemoveSession from
 * its own thread.
 */
using System;
using System.Collections.Generic;

namespace NetServerLib
{
    /// <summary>
    /// Holds the acceptors and the sessions they made.
    /// </summary>
    public class NetServerMan
    {
        private List<BaseAcceptor> m_lstAcceptor = new List<BaseAcceptor>();
        private List<BaseSession> m_lstSession = new List<BaseSession>();

        public void AddAcceptor(BaseAcceptor acceptor)
        {
            acceptor.m_NetServerMan = this;
            lock (m_lstAcceptor)
                m_lstAcceptor.Add(acceptor);
        }

        public void DeleteAcceptor(Type SessionType, PROTOCOL_TYPE nPtclType, int nPort)
        {
            lock (m_lstAcceptor)
            {
                // FindAll returns a copy, so removing from m_lstAcceptor inside the loop does not
                // break the enumeration. All three fields must match, and any number of acceptors
                // may be removed, none included.
                foreach (BaseAcceptor acceptor in m_lstAcceptor.FindAll(a => a.SessionType == SessionType && a.nPtclType == nPtclType && a.nPort == nPort))
                {
                    acceptor.StopListen();
                    m_lstAcceptor.Remove(acceptor);
                }
            }
        }

        public void DeleteAcceptorAll()
        {
            lock (m_lstAcceptor)
            {
                foreach (BaseAcceptor acceptor in m_lstAcceptor)
                    acceptor.StopListen();
                // Cleared only after the loop, because the foreach runs over this same list.
                m_lstAcceptor.Clear();
            }
        }

        public void Start()
        {
            StartListen();
        }

        /// <summary>
        /// Stops listening and closes every session.
        /// </summary>
        public void Stop()
        {
            StopListen();
            List<BaseSession> lstSession;
            // The copy is made under the lock, but DisConnect runs outside it. Each receive thread
            // then calls RemoveSession, which takes the same lock.
            lock (m_lstSession)
                lstSession = new List<BaseSession>(m_lstSession);
            foreach (BaseSession session in lstSession)
                session.DisConnect();
        }

        public void Pause()
        {
            StopListen();
        }

        public void Continue()
        {
            StartListen();
        }

        public void StartListen()
        {
            lock (m_lstAcceptor)
            {
                foreach (BaseAcceptor acceptor in m_lstAcceptor)
                    acceptor.StartListen();
            }
        }

        public void StopListen()
        {
            lock (m_lstAcceptor)
            {
                foreach (BaseAcceptor acceptor in m_lstAcceptor)
                    acceptor.StopListen();
            }
        }

        public List<BaseSession> GetSessionListWithType(Type SessionType)
        {
            lock (m_lstSession)
                return m_lstSession.FindAll(s => s.GetType() == SessionType);
        }

        public BaseSession GetSession(uint nSessID)
        {
            lock (m_lstSession)
                return m_lstSession.Find(s => s.nSessID == nSessID);
        }

        internal void AddSession(BaseSession session)
        {
            // Set before the session is listed, so its Close can find the manager and remove it.
            session.m_ServerMan = this;
            lock (m_lstSession)
                m_lstSession.Add(session);
            // Called before StartReceive, so no OnReceive can come ahead of it. The error code
            // here is always 0 and the state is always null.
            session.OnConnected(0, null);
            session.StartReceive();
        }

        internal void RemoveSession(BaseSession session)
        {
            lock (m_lstSession)
                m_lstSession.Remove(session);
        }
    }
}
