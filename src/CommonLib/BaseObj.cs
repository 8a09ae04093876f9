using System;
using System.Collections.Generic;

namespace CommonLib
{
    public class SystemConstant
    {
        public const int NO_ERROR = 0;
    }

    /// <summary>
    /// What managers pass to each other: a command, its sub-command and the data items.
    /// </summary>
    public class BaseObj
    {
        public uint m_lSessionID;
        public uint m_nSeqID;
        public int m_nParam;
        public List<object> m_lstData = new List<object>();
    }

    public class RequestObj : BaseObj
    {
        public REQ_TYPE m_nCommand;
        public SUB_REQ_TYPE m_nSubCommand;
        public RES_CODE m_nResCode;
        public uint m_nStorageUID;
        /// <summary>
        /// Set by the handler that answered the request at once.
        /// </summary>
        public bool m_bSyncResponse;
        /// <summary>
        /// The managers that asked, last one on top, each with the sequence id it gave.
        /// </summary>
        public Stack<KeyValuePair<MAN_TYPE, uint>> m_stkRequestor = new Stack<KeyValuePair<MAN_TYPE, uint>>();

        public RequestObj()
        {
        }

        public RequestObj(REQ_TYPE nCommand, SUB_REQ_TYPE nSubCommand)
        {
            m_nCommand = nCommand;
            m_nSubCommand = nSubCommand;
        }

        public void PushRequestor(MAN_TYPE nManType, uint nSeqID)
        {
            m_stkRequestor.Push(new KeyValuePair<MAN_TYPE, uint>(nManType, nSeqID));
        }
    }

    public class EventObj : BaseObj
    {
        public EVENT_TYPE m_nCommand;
        public SUB_EVENT_TYPE m_nSubCommand;
        public DateTime m_tEvent = DateTime.Now;
    }

    public class MediaObj : BaseObj
    {
    }
}
