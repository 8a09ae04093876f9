/*
 * Drains the pipe's receive queue on this worker thread: each packet is parsed by
 * RequestManager.ConvertPipeToObject, passed to the system manager through the MstrClientMan
 * singleton, and answered here only when the answer is already known.
 */
using System;
using System.Threading;
using CommonLib;
using CommonLib.Control;

namespace DllMstrClientMan
{
    public partial class ControlSessionPipe
    {
        /// <summary>
        /// Hands each queued REQUEST to the system manager and answers it over the pipe, at once
        /// or later through OnResponse. Runs until StopThread aborts the thread.
        /// </summary>
        private void OnReceive_ObjProc()
        {
            while (true)
            {
                try
                {
                    byte[] aPacket = null;
                    // The lock is held only while dequeuing, so parsing and handling run outside
                    // it.
                    Monitor.Enter(m_QueReceiveObj);
                    if (m_QueReceiveObj.Count > 0)
                        aPacket = m_QueReceiveObj.Dequeue();
                    Monitor.Exit(m_QueReceiveObj);

                    if (aPacket == null)
                    {
                        // An empty queue is polled every 10 ms.
                        Thread.Sleep(10);
                        continue;
                    }

                    RequestObj reqObj = m_ReqMan.ConvertPipeToObject(aPacket);
                    int result = MstrClientMan.GetInstance().RequestToSysMan(reqObj);
                    // Answered here when the handler filled the request at once, returned
                    // non-zero, or the command is INVALID; otherwise the answer comes later.
                    if (reqObj.m_bSyncResponse || result != 0 || reqObj.m_nCommand == REQ_TYPE.INVALID)
                    {
                        OnResponse(reqObj);
                    }
                }
                catch (Exception e)
                {
                    // A bad packet, such as malformed XML, is logged and dropped, and the loop
                    // goes on with the next one.
                    NVRUtil.OutputDebugString(string.Format("[ControlSessionPipe.OnReceive_ObjProc][EXCEPTION] err->Message[{0}]", e.Message));
                }
            }
        }
    }
}
