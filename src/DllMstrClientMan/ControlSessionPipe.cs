/*
 * Links the master process to a ServiceManager process over a NiwPipe. Bytes arriving on the pipe
 * are queued by NiwPipe_OnReceive for the thread started with StartThread, while OnResponse and
 * OnEvent turn request and event objects into pipe packets and send them to "ServiceManager".
 */
using System;
using System.Collections.Generic;
using CommonLib.Control;
using CommonLib.Units;
using CommonUtil;
using CommonLib;
using NetServerLib;
using System.Threading;
using MSLib.MSInfo;
using PipeLibrary;

namespace DllMstrClientMan
{
    public partial class ControlSessionPipe
    {
        private RequestManager m_ReqMan;
        private ResponseManager m_ResMan;
        private EventManager m_EvtMan;
        private NiwPipe m_NiwPipe;

        /// <summary>
        /// Raw pipe messages waiting for the worker; both sides lock on the queue itself.
        /// </summary>
        private Queue<byte[]> m_QueReceiveObj;
        private Thread m_ReceiveObjThread;

        public ControlSessionPipe()
        {
            m_ReqMan = new RequestManager();
            m_ResMan = new ResponseManager();
            m_EvtMan = new EventManager();

            // The pipe is opened as "Master"; the receive handler is attached only after the queue
            // exists, so an early message has somewhere to go.
            m_NiwPipe = new NiwPipe("Master", false, 1);

            m_QueReceiveObj = new Queue<byte[]>();

            m_NiwPipe.OnReceive += NiwPipe_OnReceive;
        }
        
		public void OnResponse(
            CommonLib.RequestObj reqObj)
        {
            //============================================================
            //	Response Packet을 생성 후 Pipe로 전송
            //============================================================
            Byte[] packet = null;

            NVRUtil.OutputDebugString(string.Format("[ControlSessionPipe.OnResponse] Response To ServiceManager m_nSeqID[{0}] cmd[{1}] sub_cmd[{2}] res_code[{3}]",
                    reqObj.m_nSeqID, reqObj.m_nCommand, reqObj.m_nSubCommand, reqObj.m_nResCode));

            // Uses the PIPE packet form, which takes no session ID, and sends through the static
            // NiwPipe.Send rather than the m_NiwPipe instance.
            m_ResMan.MakeResponsePacketPIPE(
                ref packet,
                reqObj);
            
            NiwPipe.Send("ServiceManager", packet, 5000);
        }

        public void OnEvent(
            CommonLib.EventObj evtObj)
        {
            Byte[] packet = null;

            // Only events whose first data item is a StorageServer, User or MasterServer are
            // forwarded; an empty list or any other first type sends nothing. A packet goes out
            // when one was built, and the SETTING / SET_FIRMWARE_VERSION event reaches Send even
            // when none was.
            if (evtObj.m_lstData.Count != 0)
            {
                if (evtObj.m_lstData[0].GetType() == typeof(CommonLib.Units.StorageServer)
                    || evtObj.m_lstData[0].GetType() == typeof(CommonLib.Units.User)
                    || evtObj.m_lstData[0].GetType() == typeof(CommonLib.Units.MasterServer)
                    )
                {
                    m_EvtMan.MakeEventPacketPIPE(
                        ref packet,
                        evtObj);

                    if (packet != null || (evtObj.m_nCommand == EVENT_TYPE.SETTING && evtObj.m_nSubCommand == SUB_EVENT_TYPE.SET_FIRMWARE_VERSION))
                    {
                        NVRUtil.OutputDebugString(string.Format("[ControlSessionPipe.OnEvent] Event To ServiceManager cmd[{0}] sub_cmd[{1}]",
                            evtObj.m_nCommand, evtObj.m_nSubCommand));

                        NiwPipe.Send("ServiceManager", packet);
                    }
                }
            }
        }

        #region Thread 개통 : SessionManager가 받은 Command를 처리하는 Thread
        public void
        StartThread()
        {
            m_ReceiveObjThread = new Thread(new ThreadStart(OnReceive_ObjProc));
            m_ReceiveObjThread.Start();
        }

        public void
        StopThread()
        {
      // Aborts the receive worker if one was started; the field keeps its reference.
      Thread thread = m_ReceiveObjThread;
      if (thread != null)
      {
        thread.Abort();
      }
        }
        #endregion
        
        /// <summary>
        /// Runs on the pipe's receive path and only enqueues under the lock, so the callback
        /// returns quickly.
        /// </summary>
        public void NiwPipe_OnReceive(byte[] aMessage)
        {
            Monitor.Enter(m_QueReceiveObj);
            m_QueReceiveObj.Enqueue(aMessage);
            Monitor.Exit(m_QueReceiveObj);
        }
    }
}
