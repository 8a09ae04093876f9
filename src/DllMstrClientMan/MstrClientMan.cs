/*
 * Runs the master's control-connection server as a singleton that is built when the class is first
 * used. The constructor decides SSL use from the certificate file and the SSLEnable setting,
 * registers an ISystemInput for the system manager, and creates the network server and the control
 * pipe. StartService fetches the master server record through RequestToSysMan into m_Master, which
 * RestartListen and AddSSLAcceptor reuse later; it then adds a TCP acceptor and an optional TLS
 * acceptor and starts listening. OnEvent either returns each event to its requesting session,
 * broadcasts it to the other sessions and the pipe, or acts on it here.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using CommonLib;
using CommonLib.IManager;
using CommonLib.Control;
using CommonLib.ManagerCallback;
using CommonLib.Units;

using NetServerLib;

using System.Security.Cryptography.X509Certificates;
using MSLib.MSInfo;
using System.IO;


namespace DllMstrClientMan
{
    /// <summary>
    /// Every method below shares BaseMan's m_lstInput, m_nStatus and m_nManType. The private
    /// constructor makes m_Instance, which GetInstance returns, the only instance.
    /// </summary>
    public class MstrClientMan : BaseMan
    {
        /// <summary>
        /// Owns the listening acceptors and the connected sessions; control sessions are looked up
        /// here by the type ControlSession and by session id.
        /// </summary>
        protected NetServerMan     m_ServerMan;

        // For Control 
        protected MasterServer m_Master;
        /// <summary>
        /// The static initializer creates this, so the constructor's file, INI and thread-pool work
        /// runs once, on first use of the class. An exception there surfaces as a
        /// TypeInitializationException.
        /// </summary>
        public static MstrClientMan    m_Instance = new MstrClientMan();

        /// <summary>
        /// Receives every broadcast from SendEventToClientsWithoutRequestor, and any response whose
        /// session id matches no connected ControlSession.
        /// </summary>
        protected ControlSessionPipe  m_ControlSessionPipe;

        protected int m_nMediaPort;
        protected int m_nCtrlPort;

        // For SSL
        protected int m_nSslCtrlPort;
        /// <summary>
        /// The constructor sets this only when the certificate file exists and SSLEnable is Y.
        /// EVT_SYS_SSL_CHANGE and a gateway OID mismatch in AddSSLAcceptor clear it, and nothing
        /// here sets it back to true.
        /// </summary>
        protected bool bUseSsl;
        protected bool bExistSSLCert;
        protected Enum m_storeName;
        protected Enum m_storeLocation;
        /// <summary>
        /// Holds the certificate last loaded by InstallCertificate. IsCertificateChanged compares
        /// the pending certificate against it; while it is null, any readable pending certificate
        /// counts as changed.
        /// </summary>
        protected X509Certificate2 m_sslCertificate;

        public static MstrClientMan GetInstance()
        {
            return m_Instance;
        }

        public static void Release()
        {
        }

        private MstrClientMan()
        {
            // Stays false until every step has succeeded, so the finally block can tell a failed
            // construction from a good one.
            bool bRet = false;

            try
            {
                m_nManType    = MAN_TYPE.MAN_SYS_MSTR;

                // For SSL 
                m_storeName = StoreName.Root;
                m_storeLocation = StoreLocation.LocalMachine;
                m_sslCertificate = null;

                if (File.Exists(MSInfoManager.SSLCertPath))
                {
                    bExistSSLCert = true;
                }
                else
                {
                    bExistSSLCert = false;
                }

                //-->> Check // Set Using Value 
                if (bExistSSLCert == true && MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "SSLEnable") == "Y")
                {
                    bUseSsl = true;
                }
                else
                {
                    bUseSsl = false;
                }
                //<<--
                IManInput sysInput = new ISystemInput(this);
                // This input carries requests to the system manager, and its OnResponse and
                // OnEvent call back into this object.
                m_lstInput.Add(sysInput);

                // For Control Session
                ThreadPool.SetMinThreads(5, 5);
                // These limits apply to the whole process, not just to this manager. On a machine
                // with more than 15 processors, SetMaxThreads returns false and leaves the maximum
                // unchanged.
                ThreadPool.SetMaxThreads(15, 15);

                m_ServerMan = new NetServerMan();
                m_ControlSessionPipe = new ControlSessionPipe();                

                bRet = true;
            }
            finally
            {
                // Any exception above skips bRet = true, so base.Dispose(true) runs before the
                // exception leaves the constructor.
                if( bRet == false )
                    base.Dispose(true);
            }
        }
        
        /// <summary>
        /// On explicit disposal the inputs are emptied first, and the finally makes sure
        /// base.Dispose(true) still runs if ClearInputs throws. The finalizer path only forwards to
        /// the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if( disposing )
            {
                try
                {
                   ClearInputs();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        private void ClearInputs()
        {
            // Status is marked busy before the lists are emptied, and both input lists are cleared
            // while the monitor on this object is held.
            m_nStatus = SERVICE_STATUS.SST_BUSY;

            Monitor.Enter(this);
            m_lstInput.Clear();
            m_lstInputSink.Clear();
            Monitor.Exit(this);
        }
   
        public override int OnEvent(EventObj EvtObj)
        {
            // Events fall into four groups: those sent back only to the requesting control
            // session, those broadcast to the other control sessions and the pipe, those ignored,
            // and those that change the service or listener state here. Commands not listed are
            // ignored too, and the method always returns NO_ERROR.
            switch (EvtObj.m_nCommand)
            {
                
                case EVENT_TYPE.EVT_ADD_CLIENT_LIST:
                case EVENT_TYPE.EVT_ADD_CLIENT_LIST_UI:
                case EVENT_TYPE.EVT_CHK_CLIENT_LIST:

                case EVENT_TYPE.EVT_CHANGE_CLIENT_ALLOCATED_MODE:
                case EVENT_TYPE.EVT_CHANGE_CLIENT_ALLOCATED_MODE_UI:
                case EVENT_TYPE.EVT_CHK_CHANGE_CLIENT_ALLOCATED_MODE:

                case EVENT_TYPE.EVT_CHANGE_CLIENT_ALLOCATED:
                case EVENT_TYPE.EVT_CHANGE_CLIENT_ALLOCATED_UI:
                case EVENT_TYPE.EVT_CHK_CHANGE_CLIENT_ALLOCATED:

                case EVENT_TYPE.EVT_DELETE_CLIENT:
                case EVENT_TYPE.EVT_DELETE_CLIENT_UI:
                case EVENT_TYPE.EVT_CHK_DELETE_CLIENT:
                case EVENT_TYPE.EVT_SET_CLIENT_SSL:
                case EVENT_TYPE.EVT_SET_CLIENT_SSL_UI:
                case EVENT_TYPE.EVT_CHK_SET_CLIENT_SSL:
                case EVENT_TYPE.EVT_UPGRADE_FIRMWARE_ADD_CLIENT_LIST_INFO:
                case EVENT_TYPE.EVT_UPGRADE_FIRMWARE_ADD_CLIENT_LIST_INFO_UI:
                case EVENT_TYPE.EVT_UPGRADE_FIRMWARE_DEL_CLIENT_LIST_INFO:
                case EVENT_TYPE.EVT_UPGRADE_FIRMWARE_DEL_CLIENT_LIST_INFO_UI:
                case EVENT_TYPE.EVT_UPGRADE_FIRMWARE_AGT_MGW_LIST_INFO:
                case EVENT_TYPE.EVT_UPGRADE_FIRMWARE_AGT_MGW_LIST_INFO_UI:
                case EVENT_TYPE.EVT_UPGRADE_FIRMWARE_SET_BEHAVIOR:
                case EVENT_TYPE.EVT_UPGRADE_FIRMWARE_SET_BEHAVIOR_UI:
                case EVENT_TYPE.EVT_UPGRADE_FIRMWARE_RESERVE_INFO_MSTR:
                case EVENT_TYPE.EVT_UPGRADE_FIRMWARE_RESERVE_INFO_UI:
                case EVENT_TYPE.EVT_UPGRADE_FIRMWARE_RESERVE_UPGRADE_MSMGR:
                case EVENT_TYPE.EVT_UPGRADE_FIRMWARE_RESERVE_UPGRADE_UI:
                case EVENT_TYPE.EVT_UPGRADE_FIRMWARE_DEL_ONLINE_UPGRADE_INFO:
                case EVENT_TYPE.EVT_ADD_SERVER:
                case EVENT_TYPE.EVT_DEL_SERVER:
                case EVENT_TYPE.EVT_CHG_SERVER:
                case EVENT_TYPE.EVT_ADD_GEN_SERVER:
                case EVENT_TYPE.EVT_DEL_GEN_SERVER:
                case EVENT_TYPE.EVT_CHG_GEN_SERVER:
                case EVENT_TYPE.EVT_ADD_REMOTEVIEW_SERVER:
                case EVENT_TYPE.EVT_DEL_REMOTEVIEW_SERVER:
                case EVENT_TYPE.EVT_CHG_REMOTEVIEW_SERVER:
                case EVENT_TYPE.EVT_CHG_CLIENT:
                case EVENT_TYPE.EVT_ADD_FAN:
                case EVENT_TYPE.EVT_DEL_FAN:
                case EVENT_TYPE.EVT_CHG_FAN:
                case EVENT_TYPE.EVT_ADD_POWERSUPPLY:
                case EVENT_TYPE.EVT_DEL_POWERSUPPLY:
                case EVENT_TYPE.EVT_CHG_POWERSUPPLY:
                case EVENT_TYPE.EVT_ADD_TEMPSENSOR:
                case EVENT_TYPE.EVT_DEL_TEMPSENSOR:
                case EVENT_TYPE.EVT_CHG_TEMPSENSOR:
                
                case EVENT_TYPE.EVT_ADD_ALARM_ADAPTER:
                case EVENT_TYPE.EVT_DEL_ALARM_ADAPTER:
                case EVENT_TYPE.EVT_CHG_ALARM_ADAPTER:
                case EVENT_TYPE.EVT_ADD_ALARM_ADAPTER_OUT:
                case EVENT_TYPE.EVT_DEL_ALARM_ADAPTER_OUT:
                case EVENT_TYPE.EVT_CHG_ALARM_ADAPTER_OUT:

                case EVENT_TYPE.EVT_UI_FW_UPDATE_RESULT:

                case EVENT_TYPE.EVT_RAID_VIEW_INFO:

                case EVENT_TYPE.EVT_NOTIFY_PARSING_ERROR: // OSD정보파싱에러

                case EVENT_TYPE.EVT_NFT_CLIENT_INPUT_STATUS:
                case EVENT_TYPE.EVT_TARGET_CONTROL_CHANGE_MODE:

            case EVENT_TYPE.EVT_NFY_OUTPUT_STATUS:
                case EVENT_TYPE.EVT_ACT_USERPROPERTIES:

                case EVENT_TYPE.EVT_SYS_SSL_SET: // SSL 설정.

                case EVENT_TYPE.EVT_NFY_REALTIME_TEMP_CHANGE:
                case EVENT_TYPE.EVT_NFT_CLIENT_INPUT_SENSOR_STATUS: //Client가 입력한 센서 정보를 받아서(Media 또 Control)UI로 보냄
                      
                    // Only the session whose id equals EvtObj.m_lSessionID receives these events.
                    // If that session has gone, the event is dropped and the pipe is not told.
                    List<BaseSession> sessionlist = m_ServerMan.GetSessionListWithType(typeof(ControlSession));
                    SendEventToClient(EvtObj.m_lSessionID, EvtObj, sessionlist);
                    break;

                //nvcs->mms, uscs->nvcs (startservice)
                case EVENT_TYPE.EVT_NFY_CLIENT_STATUS:
                    // A client-status notice doubles as a start trigger. While the service is not
                    // running, the notice starts it and is not forwarded; once the service is
                    // running, the notice is broadcast.
                    if (m_nStatus != SERVICE_STATUS.SST_RUNNING)
                    {
                        StartService();
                        break;
                    }
                    SendEventToClientsWithoutRequestor(EvtObj);
                    break;

                case EVENT_TYPE.EVT_ALL_RECORD_STOP:
                case EVENT_TYPE.EVT_ALL_RECORD_START:
                //Manual Record event
                case EVENT_TYPE.EVT_CLIENT_METADATA_INFO:
                //HTTP API event
                case EVENT_TYPE.EVT_CLIENT_RECORD_MODE_UI:

                case EVENT_TYPE.EVT_CLIENT_RECORD_MODE_ALL_UI:
                case EVENT_TYPE.EVT_UPDOWN_TIME_USE:
                case EVENT_TYPE.EVT_FLICKER_REDUCTION_USE:
                case EVENT_TYPE.EVT_CLIENT_RECORD_ALL_TIME_UI:

                case EVENT_TYPE.EVT_CLIENT_MODE_ALL_CHG_UI :

                case EVENT_TYPE.EVT_CLIENT_SYNC_MODE_INFO:
                case EVENT_TYPE.EVT_CODECAPABILITY_CHG:
                case EVENT_TYPE.EVT_DEVICEINFO_CHG:
                case EVENT_TYPE.EVT_SET_DEPENDENCY_TIMER:
                case EVENT_TYPE.EVT_UPDATE_BYPASS:
                    SendEventToClientsWithoutRequestor(EvtObj);
                    break;
                    
                // These two commands are accepted and cause no action, like EVT_AUD_INFO below.
                case EVENT_TYPE.EVT_CANT_GET_PROGRAM_INFO :

                case EVENT_TYPE.EVT_NFT_CLIENT_DRIVE_INFO:

                    break;
                case EVENT_TYPE.EVT_SDDI_10_BIT:
                case EVENT_TYPE.EVT_SDDI_12_BIT:

                case EVENT_TYPE.EVT_UI_DD_RESPONE:

                case EVENT_TYPE.EVT_EDITIONPROGRAM_EXPORT_PROGRESS:
                case EVENT_TYPE.EVT_EDITIONPROGRAM_EXPORT_RESULT:
                case EVENT_TYPE.EVT_UI_HW_DECODING_METHOD_RESPONSE:
                    SendEventToClientsWithoutRequestor(EvtObj);
                    break;

                case EVENT_TYPE.EVT_UI_FW_UPDATE_RESULT_WEBCONSOLE:
                    SendEventToClientsWithoutRequestor(EvtObj);
                    break;

                // StartService has no running check, so each start event fetches the master record
                // again and rebuilds the acceptors.
                case EVENT_TYPE.EVT_START_SERVICE:
                    StartService();
                    break;
                case EVENT_TYPE.EVT_STOP_SERVICE:
                    StopService();
                    break;

                // SSL-off is saved to the INI file before relistening. AddSSLAcceptor then returns
                // -1 without re-adding the TCPS acceptor, and the next construction reads N as
                // well.
                case EVENT_TYPE.EVT_SYS_SSL_CHANGE:
                    bUseSsl = false;
                    MSInfoManager.IniWriteValue(MSInfoManager.CommonSession, "SSLEnable", "N");
                    RestartListen();
                    
                    break;
                // The acceptors are rebuilt from the m_Master record already held; the record is
                // not fetched again here.
                case EVENT_TYPE.EVT_NFY_PORT_CHANGE:
                    RestartListen();
                    break;
                case EVENT_TYPE.EVT_AUD_INFO :
                    break;
                
            }
            return SystemConstant.NO_ERROR;
        }

        /// <summary>
        /// A later answer goes to the control session that asked, or to the pipe when no session
        /// has that id (requests from the pipe carry session id 0).
        /// </summary>
        public override int OnResponse(RequestObj ResObj)
        {
            // Because of the as cast, both an unknown id and a session of another type yield null,
            // so the answer goes to the pipe.
            ControlSession session = GetSession(ResObj.m_lSessionID) as ControlSession;
            if (session != null)
            {
                session.OnResponse(ResObj);
            }
            else
            {
                m_ControlSessionPipe.OnResponse(ResObj);
            }
            return SystemConstant.NO_ERROR;
        }

        public override int OnMedia(MediaObj MedObj)
        {
            return SystemConstant.NO_ERROR;
        }
        public override int StartService()
        {
            // Status is set to running first, so an EVT_NFY_CLIENT_STATUS that arrives during the
            // steps below is broadcast instead of starting the service again.
            m_nStatus = SERVICE_STATUS.SST_RUNNING;

            // master server 얻어 오기
            RequestObj ReqObj = new RequestObj(REQ_TYPE.REQ_GET_SVR_INFO, SUB_REQ_TYPE.MSG_SVR_GET_MASTER_SERVER_INFO);
            
            // The request carries an empty MasterServer placeholder, and the answer is read back
            // from the same list slot after RequestToSysMan returns.
            MasterServer emptyData = new MasterServer();
            ReqObj.m_lstData.Add(emptyData);
            RequestToSysMan(ReqObj);

            // If no system-manager input is registered, the request is never sent and the empty
            // placeholder becomes m_Master.
            m_Master = (MasterServer)ReqObj.m_lstData[0];
           
            // Connection listener             
            // 이전에 리슨 중인 것들 모두 삭제
            m_ServerMan.DeleteAcceptorAll();

            // The acceptors were all removed just above, so repeated starts do not stack
            // duplicates. The first NIC entry decides the binding: an all-zero MAC string gives an
            // acceptor with only the control port, and any other MAC binds to that NIC's IP. The
            // NIC list must hold at least one entry.
            if (m_Master.m_NetworkInfo.m_lstNicInfo[0].m_strMACAddress == "00:00:00:00:00:00")
            {
                m_ServerMan.AddAcceptor(new MasterAcceptor(typeof(ControlSession), PROTOCOL_TYPE.TCP, m_Master.m_NetworkInfo.m_nMasterControlPort));
            }
            else
            {
                m_ServerMan.AddAcceptor(new MasterAcceptor(typeof(ControlSession), PROTOCOL_TYPE.TCP, m_Master.m_NetworkInfo.m_lstNicInfo[0].m_strIPAddress, m_Master.m_NetworkInfo.m_nMasterControlPort));
            }
            // SSL 인증서가 있고, SSL 사용인가? 확인.
            AddSSLAcceptor();

            NVRUtil.OutputDebugString(LEVEL_TYPE.OUT_NORMAL, this, string.Format("[MstrClientMan.StartService] m_ServerMan->AddAcceptor mac[{0}] ip[{1}] port[{2}]",
                m_Master.m_NetworkInfo.m_lstNicInfo[0].m_strMACAddress, m_Master.m_NetworkInfo.m_lstNicInfo[0].m_strIPAddress, m_Master.m_NetworkInfo.m_nMasterControlPort));

            // Start listen            
            m_ServerMan.Start();

            // start control handler
            if (m_ControlSessionPipe != null)
            {
                m_ControlSessionPipe.StartThread();
            }

            return SystemConstant.NO_ERROR;
        }

        /// <summary>
        /// Pause management server
        /// </summary>
        /// <returns></returns>
        public override int PauseService()
        {
            // Only the network server is paused. The pipe thread keeps running, and OnEvent still
            // forwards events.
            m_nStatus = SERVICE_STATUS.SST_PAUSE;

            m_ServerMan.Pause();

            return SystemConstant.NO_ERROR;
        }

        /// <summary>
        /// Resume management server
        /// </summary>
        /// <returns></returns>
        public override int ContinueService()
        {
            m_nStatus = SERVICE_STATUS.SST_RUNNING;

            m_ServerMan.Continue();

            return SystemConstant.NO_ERROR;
        }

        /// <summary>
        /// Stop management server
        /// </summary>
        /// <returns></returns>
        public override int StopService()
        {
            // Repeated stops do nothing. StopConnect also sets SST_STOP, so after it runs this
            // branch is skipped and the pipe thread is left running.
            if (m_nStatus != SERVICE_STATUS.SST_STOP)
            {
                // 새로운 연결 허용 중지.                
                NVRUtil.OutputDebugString(LEVEL_TYPE.OUT_INFO, this, string.Format("[Stop Service - Start]"));
                m_nStatus = SERVICE_STATUS.SST_STOP;
                m_ServerMan.Stop();
                if (m_ControlSessionPipe != null)
                {
                    m_ControlSessionPipe.StopThread();
                }

                NVRUtil.OutputDebugString(LEVEL_TYPE.OUT_INFO, this, string.Format("[Stop Service - End]"));
            }
            return SystemConstant.NO_ERROR;
        }

        /// <summary>
        /// 입력 소스 정보 접근 함수.
        /// </summary>
        /// <param name="Input"></param>
        /// <returns></returns>
        public override int AcceptInput(IManInput Input)
        {
            // The input is neither stored nor inspected.
            return SystemConstant.NO_ERROR;
        }

        public int RestartListen()
        {
            // Before StartService has filled m_Master there is nothing to rebuild, so the call
            // only logs and still returns NO_ERROR.
            if (m_Master == null)
            {
                NVRUtil.OutputDebugString(LEVEL_TYPE.OUT_CRITICAL, this, string.Format("RestartListen() m_Master is null!! @@@@@"));
                return SystemConstant.NO_ERROR;
            }

            // 포트가 바꼇을 경우.
            m_ServerMan.StopListen();
            // Listening is stopped before the acceptors are dropped. They are rebuilt with the
            // same binding rule as StartService, and listening then resumes with StartListen.
            m_ServerMan.DeleteAcceptorAll();

            if (m_Master.m_NetworkInfo.m_lstNicInfo[0].m_strMACAddress == "00:00:00:00:00:00")
            {
                m_ServerMan.AddAcceptor(new MasterAcceptor(typeof(ControlSession), PROTOCOL_TYPE.TCP, m_Master.m_NetworkInfo.m_nMasterControlPort));
            }
            else
            {
                m_ServerMan.AddAcceptor(new MasterAcceptor(typeof(ControlSession), PROTOCOL_TYPE.TCP, m_Master.m_NetworkInfo.m_lstNicInfo[0].m_strIPAddress, m_Master.m_NetworkInfo.m_nMasterControlPort));
            }

            AddSSLAcceptor(); // SSL 인증서가 있고, SSL 사용인가? 확인.
            m_ServerMan.StartListen();

            return SystemConstant.NO_ERROR;
        }

        public int AddSSLAcceptor()
        {
            // Returns -1 whenever no TLS acceptor is added and NO_ERROR otherwise; the callers
            // here ignore the result.
            if (bUseSsl == false)
            {
                return -1;
            }

            // 기존에 있던거 삭제 하고 추가 합니다.
            m_ServerMan.DeleteAcceptor(typeof(ControlSession), PROTOCOL_TYPE.TCPS, m_Master.m_NetworkInfo.m_SSLControlMasterPort);
          
            // 인증서 변경 여부.
            if (IsCertificateChanged() == true)
            {
                // A readable pending certificate that differs from the cached one replaces the
                // active file. The old file is deleted and the new one is moved into its path, so
                // InstallCertificate below loads the new one.
                NVRUtil.OutputDebugString(LEVEL_TYPE.OUT_NORMAL, this, string.Format("[MstrClientMan::AddSSLAcceptor] Certificate Change!! Delete Old Certificate!"));
                // 기존 인증서를 지우고 New Tq Old 로 변경한다.
                File.Delete(MSInfoManager.SSLCertPath);
                File.Move(MSInfoManager.NewSSLCertPath, MSInfoManager.SSLCertPath);
               
            }

            // NOW MG OID
            string nowMGOID = ClientInfoManager.IniReadValue(ClientInfoManager.MediaGatewaySession, "OID");
            // SSLMGOID holds the gateway OID recorded by the last InstallCertificate. For example,
            // recorded A with current B disables SSL and saves SSLEnable N. Recorded A with
            // current A, or nothing recorded yet, goes on to install.
            string sslMGOID = MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "SSLMGOID");
        
            if (nowMGOID != sslMGOID && sslMGOID != "")
            {
                NVRUtil.OutputDebugString(LEVEL_TYPE.OUT_NORMAL, this, string.Format("[MstrClientMan::AddSSLAcceptor] Change MediaGateway!!!"
                   + " NOW MG OID[{0}] / SSL MG OID[{1}]", nowMGOID, sslMGOID));
            
                //ssl 사용 기능 끄기
                MSInfoManager.IniWriteValue(MSInfoManager.CommonSession, "SSLEnable", "N");
                bUseSsl = false;
            
                return -1;
            }
            
            // InstallCertificate logs its errors and does not throw them, so the TCPS acceptor is
            // added even when the install failed. The acceptor also receives the current gateway
            // OID along with the certificate path.
            InstallCertificate();
            MasterAcceptor SSLAcceptor = new MasterAcceptor(typeof(ControlSession), PROTOCOL_TYPE.TCPS, m_Master.m_NetworkInfo.m_SSLControlMasterPort, MSInfoManager.SSLCertPath,
                                             ClientInfoManager.IniReadValue(ClientInfoManager.MediaGatewaySession, "OID"));
           
            m_ServerMan.AddAcceptor(SSLAcceptor);          
            // 디버그 메시지
            NVRUtil.OutputDebugString(LEVEL_TYPE.OUT_NORMAL, this, string.Format("[MstrClientMan::AddSSLAcceptor] m_ServerMan->AddAcceptor for SSL mac[{0}] ip[{1}] port[{2}]",
                m_Master.m_NetworkInfo.m_lstNicInfo[0].m_strMACAddress, m_Master.m_NetworkInfo.m_lstNicInfo[0].m_strIPAddress, m_Master.m_NetworkInfo.m_SSLControlMasterPort));

            return SystemConstant.NO_ERROR;
        }

        /// <summary>
        /// Returns true only when the pending file exists, loads with the current gateway OID as
        /// its password, and either no certificate is cached or the cached one is not Equal to it.
        /// X509Certificate.Equals compares issuer and serial number.
        /// </summary>
        public bool IsCertificateChanged()
        {
            X509Certificate2     nowSslCertificate = null;

            if (File.Exists(MSInfoManager.NewSSLCertPath) == false )
            {
                return false;
            }

            try
            {
                // A wrong password or an unreadable file lands in the catch, leaves
                // nowSslCertificate null and yields false.
                nowSslCertificate = new X509Certificate2(MSInfoManager.NewSSLCertPath, ClientInfoManager.IniReadValue(ClientInfoManager.MediaGatewaySession, "OID"),
                    X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);

            }
            catch (Exception e)
            {
                NVRUtil.OutputDebugString(LEVEL_TYPE.OUT_CRITICAL, this, null, "SSL Certificate Change Exception !! :: " + e.ToString());
            }

            //기존 값과 cert값이 같은지?
            if (nowSslCertificate != null)
            {

                       
                
                //변경됐다면
                if (m_sslCertificate != null && m_sslCertificate.Equals(nowSslCertificate) == true)
                {
                    return false;
                }


                return true;
            }


            return false;
        }

        public void InstallCertificate()
        {
            try
            {
                // The same OID serves as the certificate password and is saved as SSLMGOID, which
                // AddSSLAcceptor compares against the current gateway OID.
                string ssl_oid = ClientInfoManager.IniReadValue(ClientInfoManager.MediaGatewaySession, "OID");
                X509Certificate2 sslCertificate = new X509Certificate2(MSInfoManager.SSLCertPath, ssl_oid,
                        X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);

                if (sslCertificate == null)
                {
                    NVRUtil.OutputDebugString(LEVEL_TYPE.OUT_CRITICAL, this, null, "SSL InstallCertificate is NULL !! :: ");
                    return;
                }

                // The certificate is cached before any store work, so IsCertificateChanged
                // compares against it even if the store update below fails.
                m_sslCertificate = sslCertificate;

                // 넣기전에 SSLOID 업데이트 해서 넣는다.
                MSInfoManager.IniWriteValue(MSInfoManager.CommonSession, "SSLMGOID", ssl_oid);

                // 서버 인증서의 HostName (CN)을 구하기
                string[] szTemp = sslCertificate.Issuer.Split(',');
                string[] szParameter;
                string szHostName = "";
                // The host name comes from the Issuer's CN, not the Subject's. For example, Issuer
                // "CN=host1, O=Org" splits into "CN=host1" and " O=Org", and the first part yields
                // host1. If there is no CN, szHostName stays empty.
                foreach (string szParam in szTemp)
                {
                    szParameter = szParam.Trim().Split('=');
                    if (szParameter[0] == "CN")
                    {
                        szHostName = szParameter[1];
                        break;
                    }
                }
                MSInfoManager.IniWriteValue(MSInfoManager.CommonSession, "SSLHostName", szHostName);

                // 서버인증서를 클라이언트에 설치
                
                X509Certificate2 CertificateFromStore = GetCertificateFromStore(szHostName);
                // If no valid matching root is found, the certificate is added. A match equal to
                // it is left in place, and a different match is removed and replaced. Each store
                // is closed in finally, even if Open, Remove or Add throws.
                if (CertificateFromStore == null)
                {
                    // Root = 신뢰할 수 있는 루트 인증기관 
                    X509Store cerStore = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
                    try
                    {
                        cerStore.Open(OpenFlags.ReadWrite);
                        cerStore.Add(sslCertificate);
                    }
                    finally
                    {
                        cerStore.Close();
                    }
                }
                else
                {
                    if (!CertificateFromStore.Equals(sslCertificate))
                    {
                        // Root = 신뢰할 수 있는 루트 인증기관 
                        X509Store cerStore = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
                        try
                        {
                            cerStore.Open(OpenFlags.ReadWrite);
                            cerStore.Remove(CertificateFromStore);
                            // Add the new one
                            cerStore.Add(sslCertificate);
                        }
                        finally
                        {
                            cerStore.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                NVRUtil.OutputDebugString(LEVEL_TYPE.OUT_CRITICAL, this, null, "SSL InstallCertificate Exception !! :: " + e.ToString());
            }
        }

        /// <summary>
        /// Searches the LocalMachine trusted root store, read-only, for certificates valid now
        /// whose issuer name matches certName, and returns the first one or null. Because validOnly
        /// is false, no chain check is applied.
        /// </summary>
        public X509Certificate2 GetCertificateFromStore(string certName)
        {
            // Root = 신뢰할 수 있는 루트 인증기관 
            X509Store cerStore = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
            try
            {
                cerStore.Open(OpenFlags.ReadOnly);
                X509Certificate2Collection certs = cerStore.Certificates.Find(
                    X509FindType.FindByTimeValid, DateTime.Now, false);
                certs = certs.Find(
                    X509FindType.FindByIssuerName, certName, false);
                if (certs.Count == 0)
                {
                    return null;
                }
                return certs[0];
            }
            finally
            {
                cerStore.Close();
            }
        }

        public int StopConnect()
        {
            // 새로운 연결 허용 중지.
            NVRUtil.OutputDebugString(LEVEL_TYPE.OUT_INFO, this, string.Format("[Stop Connect - Start]"));
            // Stops only the network server and leaves the pipe thread alone. Because the status
            // becomes SST_STOP, a later StopService skips its work.
            m_nStatus = CommonLib.SERVICE_STATUS.SST_STOP;
            m_ServerMan.Stop();
            NVRUtil.OutputDebugString(LEVEL_TYPE.OUT_INFO, this, string.Format("[Stop Connect - End]"));

            return SystemConstant.NO_ERROR;
        }

        /// <summary>
        /// 시스템 관리자에게 요청
        /// </summary>
        /// <param name="reqObj"></param>
        /// <returns></returns>
        public int RequestToSysMan(RequestObj reqObj)
        {
            // Returns -1 without sending when no system-manager input is found. Otherwise this
            // manager's type and a fresh sequence id are pushed onto the request, and the result
            // of that input's Request is returned.
            IManInput inputMan = GetInput(MAN_TYPE.MAN_SYSTEM);
            if (inputMan != null)
            {
                reqObj.PushRequestor(this.m_nManType, GetNextSeqID());

                return inputMan.Request(reqObj);
            }

            return -1;
        }

        // 현재 접속한 에이전트 세션 리스트 얻기
        public void GetSessionList(List<BaseSession> lstSession)
        {
            
            // Appends to the caller's list and keeps the entries already there. The foreach cast
            // to ControlSession relies on the type filter.
            List<BaseSession> sessionList = new List<BaseSession>(m_ServerMan.GetSessionListWithType(typeof(ControlSession)));
            foreach (ControlSession ssn in sessionList)
                lstSession.Add(ssn);
        }

        public BaseSession GetSession(uint nSessID)
        {
            return m_ServerMan.GetSession(nSessID);
        }

        protected void SendEventToClientsWithoutRequestor(EventObj EvtObj)
        {
            // Iterates over a copy, so sessions that join or leave during delivery do not disturb
            // the loop. For example, with sessions 3, 5 and 8 and m_lSessionID 5, sessions 3 and 8
            // get the event. The pipe always gets it.
            List<BaseSession> sessionlist = new List<BaseSession>(m_ServerMan.GetSessionListWithType(typeof(ControlSession)));
            foreach (ControlSession ssn in sessionlist)
            {
                if (EvtObj.m_lSessionID != ssn.nSessID)
                    ssn.OnEvent(EvtObj);
            }

            m_ControlSessionPipe.OnEvent(EvtObj);
        }

        protected void SendEventToClient(uint sessionID, EventObj EvtObj, List<BaseSession> lstSession)
        {   
            // Stops at the first session whose id matches; if none matches, nothing is delivered.
            foreach (ControlSession ssn in lstSession)
            {
                if (sessionID == ssn.nSessID)
                {
                    ssn.OnEvent(EvtObj);
                    break;
                }
            }
        }
    }
}
