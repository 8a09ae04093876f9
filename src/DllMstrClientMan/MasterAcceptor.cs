/*
 * Listens on a port and creates sessions of a given type through BaseAcceptor, with constructors
 * for TLS (certificate path and password), plain, and address-bound listening. It also carries a
 * NetServerMan reference that callers set through ServerMan.
 */
using System;

namespace DllMstrClientMan
{
    using CommonLib.Control;
    using CommonUtil;
    using NetServerLib;

    internal class MasterAcceptor : BaseAcceptor
    {
        /// <summary>
        /// Null until assigned through ServerMan; none of the constructors set it to anything else.
        /// </summary>
        protected NetServerMan m_ServerMan;

        public MasterAcceptor(
		    Type SessionType,
		    NetServerLib.PROTOCOL_TYPE nPtclType,
		    int				nPort,
            string          strSslCertPath,
            string          strSslCertPassword)
            : base(SessionType, nPtclType, nPort, strSslCertPath, strSslCertPassword)
        {
            m_ServerMan = null;
        }

        public MasterAcceptor(
            Type SessionType,
            NetServerLib.PROTOCOL_TYPE nPtclType,
            int nPort)
            : base(SessionType, nPtclType, nPort)
        {
            m_ServerMan = null;
        }

        /// <summary>
        /// Binds to the given listen address; m_ServerMan keeps its default of null.
        /// </summary>
        public MasterAcceptor(
            Type SessionType,
            NetServerLib.PROTOCOL_TYPE nPtclType,
            string strListenAddress,
            int nPort)
            : base(SessionType, nPtclType, strListenAddress, nPort)
        {

        }

        public NetServerMan ServerMan
        {
            get
            {
                return this.m_ServerMan;
            }

            set
            {
                this.m_ServerMan = value;
            }
        }
    }
}
