using System;
using System.IO;
using System.Xml;
using CommonLib;
using NetServerLib;
using Units = CommonLib.Units;

namespace DllMstrClientMan
{
    /// <summary>
    /// Turns what clients and the service manager send into the requests the system manager
    /// reads.
    /// </summary>
    partial class RequestManager
    {
        /// <summary>
        /// A request from a control client: the command header's fields, no data yet.
        /// </summary>
        public RequestObj MakeRequestObj(cmd_header_tag header, uint nSessID)
        {
            RequestObj reqObj = new RequestObj((REQ_TYPE)header.command, (SUB_REQ_TYPE)header.sub_command);
            reqObj.m_lSessionID = nSessID;
            reqObj.m_nSeqID = header.seq_id;
            reqObj.m_nParam = header.param;
            return reqObj;
        }

        /// <summary>
        /// The LOGIN body: the user's id and password, and the login_mode byte.
        /// </summary>
        public Units.User ConvertLoginToObject(byte[] aBody, out byte loginMode)
        {
            XmlElement login = LoadDocument(aBody);
            Units.User user = new Units.User();
            user.m_strName = login.GetAttribute("id");
            user.m_strPassword = login.GetAttribute("password");
            byte.TryParse(login.GetAttribute("login_mode"), out loginMode);
            return user;
        }

        /// <summary>
        /// A REQUEST document from the service manager; it has no session.
        /// </summary>
        public RequestObj ConvertPipeToObject(byte[] aPacket)
        {
            XmlElement request = LoadDocument(aPacket);
            RequestObj reqObj = new RequestObj((REQ_TYPE)Convert.ToInt32(request.GetAttribute("command")),
                (SUB_REQ_TYPE)Convert.ToInt32(request.GetAttribute("subcommand")));
            reqObj.m_lSessionID = 0;
            int nParam;
            int.TryParse(request.GetAttribute("param"), out nParam);
            reqObj.m_nParam = nParam;
            return reqObj;
        }

        private XmlElement LoadDocument(byte[] aData)
        {
            XmlDocument document = new XmlDocument();
            using (MemoryStream stream = new MemoryStream(aData))
            {
                document.Load(stream);
            }
            return document.DocumentElement;
        }
    }
}
