using System;
using System.Collections.Generic;
using System.Threading;
using CommonLib.ManagerCallback;

namespace CommonLib.IManager
{
    /// <summary>
    /// A manager the host loads. Its inputs link it to other managers: each input names the
    /// manager that requests go to.
    /// </summary>
    public abstract class BaseMan : IDisposable
    {
        public MAN_TYPE m_nManType;
        public SERVICE_STATUS m_nStatus = SERVICE_STATUS.SST_STOP;
        /// <summary>
        /// Inputs through which this manager asks other managers.
        /// </summary>
        public List<IManInput> m_lstInput = new List<IManInput>();
        /// <summary>
        /// Inputs that other managers gave to this one.
        /// </summary>
        public List<IManInput> m_lstInputSink = new List<IManInput>();

        private int m_nSeqID;

        public IManInput GetInput(MAN_TYPE nDestManType)
        {
            lock (this)
            {
                return m_lstInput.Find(input => input.m_nDestManType == nDestManType);
            }
        }

        public uint GetNextSeqID()
        {
            return (uint)Interlocked.Increment(ref m_nSeqID);
        }

        public abstract int OnEvent(EventObj EvtObj);
        public abstract int OnMedia(MediaObj MedObj);
        /// <summary>
        /// A later answer to a request this manager sent.
        /// </summary>
        public abstract int OnResponse(RequestObj ResObj);
        public abstract int StartService();
        public abstract int PauseService();
        public abstract int ContinueService();
        public abstract int StopService();
        public abstract int AcceptInput(IManInput Input);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>
    /// One manager's link to another: requests go to the destination's handler, answers and
    /// events come back through OnResponse and OnEvent.
    /// </summary>
    public abstract class IManInput
    {
        public MAN_TYPE m_nManType;
        public MAN_TYPE m_nDestManType;
        public BaseMan m_BaseMan;
        /// <summary>
        /// The destination manager's request handler, set by the host.
        /// </summary>
        public IRequestHandler m_RequestHandler;

        public abstract int OnResponse(RequestObj ResObj);
        public abstract int OnEvent(EventObj EvtObj);

        public int Request(RequestObj ReqObj)
        {
            IRequestHandler handler = m_RequestHandler;
            if (handler == null)
                return -1;
            return handler.OnRequest(ReqObj, this);
        }
    }
}
