/*
 * Runs one client control connection on the master server. Each request object given to
 * EnqueueRecvControlObj is queued, and a worker thread started by the constructor dequeues it,
 * forwards it to the system manager through MstrClientMan, and calls OnResponse when a reply is
 * due at once. OnResponse updates session state such as the device ID and the config import/export
 * flags, builds the reply with ResponseManager and sends it on the socket. A one-shot timer,
 * rearmed on each tick, disconnects the session once more than the configured heartbeat span has
 * passed since m_lastTickCount, except while an import or export is running. On disconnect the
 * queue is emptied, the timer and thread are stopped, and a LOGOUT_CLIENT request goes to the
 * system manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using System.Collections;
using System.Net.Security;
using NetServerLib;
using CommonLib;
using CommonLib.Control;
using CommonLib.Units;
using DataXmlHelper;
using CommonUtil;
using MSLib.MSInfo;
using PipeLibrary;

namespace DllMstrClientMan
{
    public partial class ControlSession :
        BaseSession,
        IDisposable
    {
        //************************************************************
        //	Construction/Destruction
        //************************************************************
        #region Construction/Destruction
        public ControlSession()
        {
        }

        /// <summary>
        /// Request, response and event builders owned by this session; OnResponse uses the response
        /// manager to turn a finished RequestObj into the packet sent back.
        /// </summary>
        private RequestManager m_ReqMan;
        private ResponseManager m_ResMan;
        private EventManager m_EvtMan;
        /// <summary>
        /// Starts as 10 zero bytes; a PROV_SIGN_UP reply replaces it with the OID array from the
        /// NEW_USER_INFO unit, so its length then follows that unit.
        /// </summary>
        private byte[] m_aDeviceID;
        /// <summary>
        /// One-shot heartbeat timer (period 0); it keeps firing only because OnTimerHeartBeat
        /// rearms it, and StopHeartBeatTimer sets it to null so later callbacks do nothing.
        /// </summary>
        private System.Threading.Timer m_Timer;
        /// <summary>
        /// Tick count the heartbeat span is measured from; set when the session is built and zeroed
        /// when the timer stops.
        /// </summary>
        private uint m_lastTickCount;
        /// <summary>
        /// Multiplied by DEF_NETWORK.HEARTBEAT_TIME to give the timeout; InitHeartbeatTime keeps it
        /// at 6 or more.
        /// </summary>
        private int m_nHeartbeatTime; // unit : 10 second
        private CommonLib.CLIENT_TYPE m_clientType;
        /// <summary>
        /// Both flags are cleared by OnDisConnected, and import also by a final CFG_IMPORT or
        /// CFG_DEVICE SAVE_REBOOT reply; while either is set the heartbeat check is skipped.
        /// </summary>
        private bool m_bCfgImport; // cfg import(파일전송)는 heartbeat를 중단한다
        private bool m_bCfgExport; // cfg export(파일전송)는 heartbeat를 중단한다

        /// <summary>
        /// Hand-off queue between EnqueueRecvControlObj and the worker thread; every access locks
        /// on the queue object itself.
        /// </summary>
        private Queue<CommonLib.BaseObj> m_QueRecvControlObj;
        /// <summary>
        /// Runs OnRecvControlObjectProc until StopThread aborts it.
        /// </summary>
        private System.Threading.Thread m_RecvControlObjThread; // SessionManager가 받은 Command를 처리한다.

        /// <summary>
        /// TLS variant that passes the SslStream to the base session. The setup below matches the
        /// plain-socket constructor, and both create the timer and worker thread last, after the
        /// fields they read have been set.
        /// </summary>
        public ControlSession(
            Socket Sock,
            NetServerLib.PROTOCOL_TYPE nPtclType,
            System.Net.EndPoint RemoteEP,
            SslStream stream)
            : base(Sock, stream, nPtclType)
        {
            m_ReqMan = new RequestManager();
            m_ResMan = new ResponseManager();
            m_EvtMan = new EventManager();

            m_aDeviceID = new byte[10];

            m_clientType = CLIENT_TYPE.UNKNOWN;
            m_bCfgImport = false;
            m_bCfgExport = false;

            m_QueRecvControlObj = new Queue<BaseObj>();

            // Must run before the timer is armed, because each tick reads m_nHeartbeatTime.
            this.InitHeartbeatTime();
            this.m_lastTickCount = Win32API.GetTickCount();
            this.OutputDebugString((int)NVRUtil.LOG_LEVEL.L5, string.Format("[ControlSession.ControlSession] Start HeartBeat Timer! sid[{0}]", base.nSessID));
            // First tick comes DEF_NETWORK.HEARTBEAT_TIME ms after creation and, with period 0,
            // only once; with the default 6 units a tick disconnects the session when more than 6
            // × HEARTBEAT_TIME ms have passed since m_lastTickCount.
            this.m_Timer = new System.Threading.
                Timer(
                new System.Threading.TimerCallback(this.OnTimerHeartBeat), // 점검 콜백함수
                this,                       // 콜백함수에 인자로 넘겨줄 객체
                DEF_NETWORK.HEARTBEAT_TIME, // Timer에 객체를 생성한 후 얼마만에 Timer 함수를 호출하는가?(ms단위)
                0);                                 // 주기적으로 Timer 함수를 호출하기 원한다면 수치를 입력한다.(ms단위)

            //========================================================
            //	SessionManager가 받은 Command를 처리하는 Thread - Star#1
            //========================================================
            StartThread();
        }

        /// <summary>
        /// Plain-socket variant that passes the remote end point to the base instead of a stream;
        /// otherwise the same setup as the TLS constructor.
        /// </summary>
        public ControlSession(
            Socket Sock,
            NetServerLib.PROTOCOL_TYPE nPtclType,
            System.Net.EndPoint RemoteEP)
            : base(Sock, nPtclType, RemoteEP)
        {
            m_ReqMan = new RequestManager();
            m_ResMan = new ResponseManager();
            m_EvtMan = new EventManager();

            m_aDeviceID = new byte[10];

            m_clientType = CLIENT_TYPE.UNKNOWN;
            m_bCfgImport = false;
            m_bCfgExport = false;

            m_QueRecvControlObj = new Queue<BaseObj>();

            this.InitHeartbeatTime();
            this.m_lastTickCount = Win32API.GetTickCount();
            this.OutputDebugString((int)NVRUtil.LOG_LEVEL.L5, string.Format("[ControlSession.ControlSession] Start HeartBeat Timer! sid[{0}]", base.nSessID));
            this.m_Timer = new System.Threading.
                Timer(
                new System.Threading.TimerCallback(this.OnTimerHeartBeat), // 점검 콜백함수
                this,                       // 콜백함수에 인자로 넘겨줄 객체
                DEF_NETWORK.HEARTBEAT_TIME, // Timer에 객체를 생성한 후 얼마만에 Timer 함수를 호출하는가?(ms단위)
                0);                                 // 주기적으로 Timer 함수를 호출하기 원한다면 수치를 입력한다.(ms단위)

            //========================================================
            //	SessionManager가 받은 Command를 처리하는 Thread - Star#1
            //========================================================
            StartThread();
        }

        private void
        DisposeThread()
        {
            StopThread();
        }

        /// <summary>
        /// Managed cleanup only stops the worker thread; the heartbeat timer is stopped separately,
        /// in OnDisConnected.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeThread();
            }
        }

        /// <summary>
        /// Sealed, so derived classes extend cleanup through Dispose(bool); SuppressFinalize
        /// follows the standard dispose pattern.
        /// </summary>
        public sealed override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        //************************************************************
        //	Network Operation
        //************************************************************
        #region Network Operation

        //============================================================
        //	Ased Callbacks
        //============================================================
        public override void
        OnConnected(
        int nErrCode,
        object state)
        {
            // Both socket buffers are set to 64 KiB when the connection completes; nErrCode and
            // state are not read.
            base.nSendSockBufferSize = 65536;	//(표준 : 65536)
            base.nRecvSockBufferSize = 65536;	//(표준 : 65536)
        }

        public override void
        OnDisConnected()
        {
            // Teardown order: the flags and queued requests are dropped first so nothing pending
            // is forwarded, then the timer and worker stop, and the logout request with this
            // session's ID goes out last.
            this.OutputDebugString((int)NVRUtil.LOG_LEVEL.L1, string.Format("[ControlSession.OnDisConnected] Disconnected! DoLogout! sid[{0}]", base.nSessID));
            m_bCfgImport = false;
            m_bCfgExport = false;
            lock (m_QueRecvControlObj)
            {
                m_QueRecvControlObj.Clear();
            }

            StopHeartBeatTimer();

            StopThread();
            DoLogout();
        }

        //============================================================
        //	Sending Block, Resuming
        //============================================================
        public override void
        OnBlockSendBuffer()
        {
        }
        #endregion

        //************************************************************
        //	Event handlers
        //************************************************************
        #region Event handlers
        public void
        OnResponse(
            RequestObj reqObj)
        {            
            // Response to Device
            switch (reqObj.m_nCommand)
            {
                // OnResponse updates session state from the finished request before the reply is
                // built. For CFG_DEVICE, a SAVE_REBOOT reply ends an import, and a CHECK reply is
                // sent only when its result is ERR_ALREADY_LOGINED; any other CHECK result returns
                // with no packet sent.
                case REQ_TYPE.CFG_DEVICE:
                    {
                        if (reqObj.m_nSubCommand == SUB_REQ_TYPE.CFG_DEVICE_SAVE_REBOOT)
                        {
                            m_bCfgImport = false;
                        }
                        if (reqObj.m_nSubCommand == SUB_REQ_TYPE.CFG_DEVICE_CHECK && reqObj.m_nResCode != RES_CODE.ERR_ALREADY_LOGINED)
                        {
                            return;
                        }

                    }
                    break;

                // For CONTROL_AUTH only PROV_SIGN_UP changes anything here; other sub-commands go
                // straight to the reply.
                case REQ_TYPE.CONTROL_AUTH:
                    {
                        // set oid
                        switch(reqObj.m_nSubCommand)
                        {
                            // A sign-up reply stores the new OID as this session's device ID and
                            // appends an SSLConfig unit to the reply data: use_ssl is 1 only when
                            // the SSLEnable setting equals "Y", and 0 for anything else, including
                            // "y" or an empty value.
                            case SUB_REQ_TYPE.PROV_SIGN_UP:
                                {
                                    foreach(var each in reqObj.m_lstData)
                                    {
                                        // Each data item is cast to Unit and only NEW_USER_INFO
                                        // items are read, as MasterServer; if there are several,
                                        // the last one's OID is kept.
                                        CommonLib.Units.Unit inObj = (CommonLib.Units.Unit)each;
                                        if (inObj.m_nType == UNIT_TYPE.NEW_USER_INFO)
                                        {
                                            CommonLib.Units.MasterServer master = (CommonLib.Units.MasterServer)inObj;
                                            m_aDeviceID = master.m_byteOID;
                                        }
                                    }

                                    CommonLib.Units.SSLConfig sslConfig = new CommonLib.Units.SSLConfig();
                                    if (MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "SSLEnable") == "Y")
                                    {
                                        sslConfig.use_ssl = 1u;
                                    }
                                    else
                                    {
                                        sslConfig.use_ssl = 0u;
                                    }
                                    reqObj.m_lstData.Add(sslConfig);
                                }
                                break;
                        }
                    }
                    break;

                // A final import result (anything but PROCESSING) clears both transfer flags,
                // which turns the heartbeat check back on; a final export result clears only the
                // export flag.
                case REQ_TYPE.CFG_IMPORT:
                    {
                        if (reqObj.m_nResCode != RES_CODE.PROCESSING)
                        {
                            m_bCfgImport = false;
                            m_bCfgExport = false;
                        }
                    }
                    break;

                case REQ_TYPE.CFG_EXPORT:
                    {
                        if (reqObj.m_nResCode != RES_CODE.PROCESSING)
                        {
                            m_bCfgExport = false;
                        }
                    }
                    break;
            }

            // The reply is built from the request, including any data added above, then passed to
            // SetDeviceID and queued with BeginSend; logging follows the send.
            byte[] aResponseMessage = null;
            // Response to Device
            m_ResMan.MakeResponsePacket(
                ref aResponseMessage, 
                reqObj, 
                base.nSessID);

            SetDeviceID(aResponseMessage);
            // Request to Send
            SendPacket packet = new SendPacket(
                base.Client,
                aResponseMessage);
            base.BeginSend(packet);

            //============================================================
            //	LOG
            //============================================================
            PrintDebugLogOnResponse(
                reqObj);

            // A login that succeeded tells the system manager which sessions are now connected.
            if (reqObj.m_nCommand == REQ_TYPE.CONTROL_AUTH && reqObj.m_nSubCommand == SUB_REQ_TYPE.LOGIN && reqObj.m_nResCode == RES_CODE.NO_ERROR)
            {
                // Runs after the reply bytes were built and sent, so the SessionInfo this call
                // puts into reqObj does not reach the client.
                RequestClientLoginSessionToSysMan(reqObj);
            }
        }

        /// <summary>
        /// Timer callback, run on a thread-pool thread; a null m_Timer means the timer was stopped,
        /// so the tick does nothing. When the span is exceeded the session is disconnected and the
        /// timer is not rearmed.
        /// </summary>
        public void OnTimerHeartBeat(Object state)
        {
            if (this.m_Timer != null)
            {
                uint tickCount = Win32API.GetTickCount();

                // firmware 업데이트나 설정을 import/export는 heartbeat를 중단된다
                // 그래서, 중단되는것을 고려하여, heartbeat의 값을 넉넉하게 준다
                if (false == m_bCfgImport && false == m_bCfgExport && (Win32API.GetTickDiff(m_lastTickCount, tickCount) > (uint)(m_nHeartbeatTime * DEF_NETWORK.HEARTBEAT_TIME)))
                {
                    this.OutputDebugString((int)NVRUtil.LOG_LEVEL.L1, string.Format("OnTimerHeartBeat Session[{0}] DisConnect!", base.nSessID));
                    // The session is looked up by ID through the manager rather than using this;
                    // if it is no longer registered nothing is disconnected and the timer stays
                    // unarmed.
                    BaseSession session = MstrClientMan.GetInstance().GetSession(m_nSessID);
                    if (session != null)
                    {
                        session.DisConnect();   // DoLogout이 발생합니다
                    }
                }
                else
                {
                    // This Change is what keeps the check running. During import or export it
                    // rearms without checking, but the span still counts from m_lastTickCount and
                    // is tested as soon as both flags clear. StopHeartBeatTimer disposes and
                    // clears the timer under the same lock, so a stopped timer is not rearmed.
                    lock (this)
                    {
                        if (this.m_Timer != null)
                            this.m_Timer.Change(DEF_NETWORK.HEARTBEAT_TIME, 0);
                    }
                }
            }
        }
        #endregion

        //************************************************************
        //	Thread 개통 : SessionManager가 받은 Command를 처리하는 Thread
        //************************************************************		
        #region Thread 개통 : SessionManager가 받은 Command를 처리하는 Thread
        public void OnRecvControlObjectProc()
        {
            // Worker loop: while the queue is empty it polls every 10 ms, holding the lock only to
            // check and dequeue, so the system manager call runs unlocked. An exception from one
            // request is logged and the loop goes on; it ends only when StopThread aborts the
            // thread.
            while (true)
            {
                try
                {
                    RequestObj reqObj;
                    BaseObj obj = null;

                    int result = 0;
                    Monitor.Enter(m_QueRecvControlObj);

                    if (this.m_QueRecvControlObj.Count <= 0)
                    {
                        // The lock is let go before the sleep, so an abort there leaves it free.
                        Monitor.Exit(m_QueRecvControlObj);
                        Thread.Sleep(10);
                        continue;
                    }

                    obj = this.m_QueRecvControlObj.Dequeue();
                    Monitor.Exit(m_QueRecvControlObj);

                    if (obj == null)
                        continue;

                    // The cast assumes every queued object is a RequestObj; any other type throws
                    // InvalidCastException, which the catch logs before the next item.
                    reqObj = (RequestObj)obj;

                    result = MstrClientMan.GetInstance().RequestToSysMan(reqObj);

                    // A reply is sent here when the request asks for a synchronous response, when
                    // RequestToSysMan returns nonzero, or when the command is INVALID; otherwise
                    // this loop sends nothing for it.
                    if (reqObj.m_bSyncResponse || result != 0 || reqObj.m_nCommand == REQ_TYPE.INVALID)
                    {
                        // Send Response to client
                        OnResponse(reqObj);
                    }
                }
                catch (Exception e)
                {
                    this.OutputDebugString((int)NVRUtil.LOG_LEVEL.L2,
                        string.Format("[ControlSession.OnRecvControlObjectProc][EXCEPTION] err->Message[{0}]",
                        e.Message));
                }
            }
        }
        #endregion

        //************************************************************
        //	내부에서만 사용하는 Method 입니다.
        //************************************************************
        #region
        private void InitHeartbeatTime()
        {
            // Default is 6 units. A HeartBeat setting overrides it but is raised to at least 6:
            // "3" or "-1" gives 6, "12" gives 12. An empty value keeps 6; non-numeric text makes
            // Convert.ToInt32 throw out of the constructor.
            m_nHeartbeatTime = 6; // 1 minute
            string strTemp = MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "HeartBeat");
            if (strTemp != "")
            {
                int nHeartbeatTime = Convert.ToInt32(strTemp);
                m_nHeartbeatTime = nHeartbeatTime;
                if(nHeartbeatTime < 6)
                {
                    m_nHeartbeatTime = 6;
                }
            }
        }

        /// <summary>
        /// Builds a minimal request with this session's ID cast to 16 bits, sequence 0 and one
        /// integer parameter, and returns the system manager's result code.
        /// </summary>
        private Int32
        RequestToSystemManager(REQ_TYPE command, Int32 param)
        {
            RequestObj reqObj = new RequestObj();
            reqObj.m_lSessionID = (UInt16)base.nSessID;
            reqObj.m_nSeqID = 0;
            reqObj.m_nCommand = command;
            reqObj.m_nParam = param;

            return MstrClientMan.GetInstance().RequestToSysMan(reqObj);
        }


        /// <summary>
        /// Reuses the login request: its data is replaced by one SessionInfo listing the IDs of all
        /// sessions the manager returns, it is sent as SET_SESSION_LIST, and its sub-command is
        /// then set to INVALID. Each listed session is cast to ControlSession, so the list must
        /// hold only that type.
        /// </summary>
        private void 
        RequestClientLoginSessionToSysMan(RequestObj reqObj)
        {
            List<BaseSession> sessionLst = new List<BaseSession>();
            MstrClientMan.GetInstance().GetSessionList(sessionLst);

            CommonLib.Control.SessionInfo sessions = new CommonLib.Control.SessionInfo();

            reqObj.m_lstData.Clear();
            foreach (ControlSession session in sessionLst)
            {
                sessions.m_lstSessionID.Add(session.nSessID);
            }
            reqObj.m_lstData.Add(sessions);

            reqObj.m_nSubCommand =  SUB_REQ_TYPE.SET_SESSION_LIST;
            MstrClientMan.GetInstance().RequestToSysMan(reqObj);

            reqObj.m_nSubCommand = SUB_REQ_TYPE.INVALID;
        }

        /// <summary>
        /// Maps viewer login mode bytes to LOGIN_MODE; KIN_PROV_SET becomes KIN_PROV, and any byte
        /// not listed gives UNKNOWN.
        /// </summary>
        private LOGIN_MODE GetLOGIN_MODE(byte mode)
        {
            switch(mode)
            {
                case (byte)VIEWER_LOGIN_MODE.KIN_IPHONE_VIEWER:         // 6
                    return LOGIN_MODE.KIN_IPHONE_VIEWER;
                case (byte)VIEWER_LOGIN_MODE.KIN_ANDROID_VIEWER:        // 7
                    return LOGIN_MODE.KIN_ANDROID_VIEWER;
                case (byte)VIEWER_LOGIN_MODE.KIN_IPHONE_PROV:         // 8
                    return LOGIN_MODE.KIN_IPHONE_PROV;
                case (byte)VIEWER_LOGIN_MODE.KIN_ANDROID_PROV:        // 9
                    return LOGIN_MODE.KIN_ANDROID_PROV;
                case (byte)VIEWER_LOGIN_MODE.KIN_WEBOS_VIEWER:          // 10
                    return LOGIN_MODE.KIN_WEBOS_VIEWER;
                case (byte)VIEWER_LOGIN_MODE.KIN_WEBOS_PROV:            // 11
                    return LOGIN_MODE.KIN_WEBOS_PROV;
                case (byte)VIEWER_LOGIN_MODE.KIN_PROV_SET:              // 12
                    return LOGIN_MODE.KIN_PROV;
                // KIN_PROV_WEB has a login mode here but no case in GetClientType(byte), which
                // gives UNKNOWN for it.
                case (byte)VIEWER_LOGIN_MODE.KIN_PROV_WEB:              // 2
                    return LOGIN_MODE.KIN_PROV_WEB;
                default:
                    return LOGIN_MODE.UNKNOWN;
            }
        }

        /// <summary>
        /// Called from OnDisConnected; the system manager's result code is discarded.
        /// </summary>
        private void
        DoLogout()
        {
            RequestToSystemManager(REQ_TYPE.LOGOUT_CLIENT, 0);
        }

        #region HeartBeat
        /// <summary>
        /// HeartBeat Packet 요청처리
        /// </summary>
        private void
        ReceiveHeartBeat(
            RecvPacket packet)
        {
            ResponseHeartBeat(packet);
        }

        /// <summary>
        /// Locks on this, as the rearm in OnTimerHeartBeat does, so a tick cannot rearm a timer
        /// that is being disposed. If Dispose throws, the catch still clears the timer and tick
        /// count, so later ticks see null and stop.
        /// </summary>
        private void StopHeartBeatTimer()
        {
            try
            {
                lock (this)
                {
                    if (m_Timer != null)
                    {
                        // Dispose returns without waiting, so a tick already in progress can still
                        // complete; it does not rearm the timer once this lock is let go.
                        m_Timer.Dispose();
                        m_Timer = null;
                        m_lastTickCount = 0;
                    }
                }
            }
            catch (Exception e)
            {
                this.OutputDebugString((int)NVRUtil.LOG_LEVEL.L2, 
                    string.Format("[ControlSession.StopHeartBeatTimer][EXCEPTION] err->Message[{0}]", e.Message));

                m_Timer = null;
                m_lastTickCount = 0;
            }

          this.OutputDebugString((int)NVRUtil.LOG_LEVEL.L5, 
              string.Format("[ControlSession.StopHeartBeatTimer] Stop HeartBeat Timer! sid[{0}]", base.nSessID));
        }
        #endregion

        /// <summary>
        /// Routes all logging through NVRUtil with this session as the source object.
        /// </summary>
        private void OutputDebugString(int level, string debug)
        {
            NVRUtil.OutputDebugString(level, this, debug);
        }

        /// <summary>
        /// Same byte mapping as GetLOGIN_MODE but to CLIENT_TYPE; here KIN_PROV_SET keeps its name.
        /// </summary>
        private CLIENT_TYPE GetClientType(byte mode)
        {
            switch (mode)
            {
                case (byte)VIEWER_LOGIN_MODE.KIN_IPHONE_VIEWER: //6
                    return CLIENT_TYPE.KIN_IPHONE_VIEWER;
                case (byte)VIEWER_LOGIN_MODE.KIN_ANDROID_VIEWER: // 7
                    return CLIENT_TYPE.KIN_ANDROID_VIEWER;
                case (byte)VIEWER_LOGIN_MODE.KIN_IPHONE_PROV: // 8
                    return CLIENT_TYPE.KIN_IPHONE_PROV;
                case (byte)VIEWER_LOGIN_MODE.KIN_ANDROID_PROV: // 9
                    return CLIENT_TYPE.KIN_ANDROID_PROV;
                case (byte)VIEWER_LOGIN_MODE.KIN_WEBOS_VIEWER: // 10
                    return CLIENT_TYPE.KIN_WEBOS_VIEWER;
                case (byte)VIEWER_LOGIN_MODE.KIN_WEBOS_PROV: // 11
                    return CLIENT_TYPE.KIN_WEBOS_PROV;
                case (byte)VIEWER_LOGIN_MODE.KIN_PROV_SET: // 12
                    return CLIENT_TYPE.KIN_PROV_SET;
                default:
                    return CLIENT_TYPE.UNKNOWN;
            }
        }

        /// <summary>
        /// LOGIN_MODE.KIN_PROV maps back to KIN_PROV_SET, matching GetClientType(byte); any other
        /// mode gives UNKNOWN.
        /// </summary>
        private CLIENT_TYPE GetClientType(LOGIN_MODE mode)
        {
            switch (mode)
            {
                case LOGIN_MODE.KIN_IPHONE_VIEWER: //6
                    return CLIENT_TYPE.KIN_IPHONE_VIEWER;
                case LOGIN_MODE.KIN_ANDROID_VIEWER: // 7
                    return CLIENT_TYPE.KIN_ANDROID_VIEWER;
                case LOGIN_MODE.KIN_IPHONE_PROV: // 8
                    return CLIENT_TYPE.KIN_IPHONE_PROV;
                case LOGIN_MODE.KIN_ANDROID_PROV: // 9
                    return CLIENT_TYPE.KIN_ANDROID_PROV;
                case LOGIN_MODE.KIN_WEBOS_VIEWER: // 10
                    return CLIENT_TYPE.KIN_WEBOS_VIEWER;
                case LOGIN_MODE.KIN_WEBOS_PROV: // 11
                    return CLIENT_TYPE.KIN_WEBOS_PROV;
                case LOGIN_MODE.KIN_PROV: // 12
                    return CLIENT_TYPE.KIN_PROV_SET;
                default:
                    return CLIENT_TYPE.UNKNOWN;
            }
        }

        //============================================================
        //	쓰레드로 넘어가
        //============================================================
        private void
        EnqueueRecvControlObj(
            CommonLib.BaseObj reqObj)
        {
            // Producer side of the worker queue; only the enqueue is under the lock, and the
            // worker takes the item on its next poll, within about 10 ms.
            Monitor.Enter(m_QueRecvControlObj);
            m_QueRecvControlObj.Enqueue(reqObj);
            Monitor.Exit(m_QueRecvControlObj);
        }
        //============================================================
        //	SessionManager가 받은 Request를 처리하는 Thread : Star#1
        //============================================================
        private void
        StartThread()
        {
            // A foreground thread by default, since IsBackground is not set; it runs until
            // StopThread aborts it.
            m_RecvControlObjThread = new Thread(new ThreadStart(OnRecvControlObjectProc));
            m_RecvControlObjThread.Start();
        }
        //============================================================
        //	SessionManager가 받은 Request를 처리하는 Thread : Star#2
        //============================================================
        private void
        StopThread()
        {
            // Reads the field into a local and aborts the thread if one was started; the field
            // keeps its reference afterwards.
            Thread thread = m_RecvControlObjThread;
            if (thread != null)
            {
                thread.Abort();
            }
        }

        #endregion

        //************************************************************
        //	(WXML)
        //************************************************************		
        #region (WXML)
        private object
        ConvertPacketToObject(cmd_header_tag header,
            byte[] aPackData)
        {
            // Decodes a received command body into an object with MakeWXMLObject, guided by its
            // header.
            return this.MakeWXMLObject(header, aPackData);
        }

        /// <summary>
        /// Encodes the two headers into a WXML packet with MakeWXMLPacket.
        /// </summary>
        private byte[]
        ConvertObjectToPacket(
            vnp_header_tag vnp_header,
            cmd_header_tag cmd_header)
        {
            return MakeWXMLPacket(vnp_header, cmd_header);
        }
        #endregion
    }
}
