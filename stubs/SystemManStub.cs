// Stand-in: the host's system manager, which owns the units database. It answers only what
// the master's control-client manager asks, from its settings file and from this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using CommonLib;
using CommonLib.Control;
using CommonLib.IManager;
using CommonLib.ManagerCallback;
using CommonLib.Units;
using MSLib.MSInfo;

namespace Stubs
{
    public class SystemManStub : IRequestHandler
    {
        private IniFile m_Settings;
        /// <summary>
        /// The live master server, handed out on every server-info request.
        /// </summary>
        public MasterServer m_Master = new MasterServer();
        /// <summary>
        /// The LOGOUT_CLIENT and SET_SESSION_LIST requests received.
        /// </summary>
        public List<RequestObj> m_lstRecord = new List<RequestObj>();

        /// <summary>
        /// Settings: [Master] ControlPort, SSLControlPort, MAC, IP; [Users] id=password;
        /// [NTP] Address.
        /// </summary>
        public SystemManStub(string strSettingsPath)
        {
            m_Settings = new IniFile(strSettingsPath);
            NetworkInfo network = m_Master.m_NetworkInfo;
            network.m_nMasterControlPort = Convert.ToInt32(m_Settings.ReadValue("Master", "ControlPort"));
            network.m_SSLControlMasterPort = Convert.ToInt32(m_Settings.ReadValue("Master", "SSLControlPort"));
            network.m_lstNicInfo[0].m_strMACAddress = m_Settings.ReadValue("Master", "MAC");
            network.m_lstNicInfo[0].m_strIPAddress = m_Settings.ReadValue("Master", "IP");
        }

        public int OnRequest(RequestObj ReqObj, IManInput Input)
        {
            if (ReqObj.m_nCommand == REQ_TYPE.LOGOUT_CLIENT || ReqObj.m_nSubCommand == SUB_REQ_TYPE.SET_SESSION_LIST)
            {
                Record(ReqObj);
                return 0;
            }
            switch (ReqObj.m_nCommand)
            {
                case REQ_TYPE.REQ_GET_SVR_INFO:
                    ReqObj.m_lstData[0] = m_Master;
                    ReqObj.m_bSyncResponse = true;
                    return 0;
                case REQ_TYPE.CONTROL_AUTH:
                    if (ReqObj.m_nSubCommand != SUB_REQ_TYPE.LOGIN)
                        break;
                    ThreadPool.QueueUserWorkItem(state => Input.OnResponse(Login(ReqObj)));
                    return 0;
                default:
                    if (ReqObj.m_nCommand.ToString().StartsWith("WXML_GET_"))
                    {
                        ReqObj.m_lstData.Clear();
                        ReqObj.m_lstData.Add(MakeStorageServer());
                    }
                    break;
            }
            ReqObj.m_bSyncResponse = true;
            return 0;
        }

        /// <summary>
        /// Waits until a recorded request matches, or the time runs out (null).
        /// </summary>
        public RequestObj WaitForRecord(Predicate<RequestObj> match, int nTimeout)
        {
            DateTime tEnd = DateTime.Now.AddMilliseconds(nTimeout);
            lock (m_lstRecord)
            {
                RequestObj found;
                while ((found = m_lstRecord.Find(match)) == null && DateTime.Now < tEnd)
                    Monitor.Wait(m_lstRecord, tEnd - DateTime.Now);
                return found;
            }
        }

        private void Record(RequestObj ReqObj)
        {
            NVRUtil.OutputDebugString(string.Format("[SystemManStub] {0} {1} session[{2}]", ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_lSessionID));
            lock (m_lstRecord)
            {
                m_lstRecord.Add(ReqObj);
                Monitor.PulseAll(m_lstRecord);
            }
        }

        /// <summary>
        /// The user with its time zone, or ERR_LOGIN_FAIL with no data.
        /// </summary>
        private RequestObj Login(RequestObj ReqObj)
        {
            User user = (User)ReqObj.m_lstData[0];
            string strPassword = m_Settings.ReadValue("Users", user.m_strName);
            ReqObj.m_lstData.Clear();
            if (strPassword == "" || strPassword != user.m_strPassword)
            {
                ReqObj.m_nResCode = RES_CODE.ERR_LOGIN_FAIL;
                return ReqObj;
            }
            ClientLoginInfo loginInfo = new ClientLoginInfo();
            loginInfo.m_User.m_strName = user.m_strName;
            loginInfo.m_User.m_nUID = DEF_NETWORK.DEFAULT_ADMIN_UID;
            ReqObj.m_lstData.Add(loginInfo);

            TimeZoneInfo zone = TimeZoneInfo.Local;
            NIWTimeZoneInfo timeZone = new NIWTimeZoneInfo();
            timeZone.m_Bias = -(int)zone.BaseUtcOffset.TotalMinutes;
            ReqObj.m_lstData.Add(timeZone);
            ReqObj.m_nResCode = RES_CODE.NO_ERROR;
            return ReqObj;
        }

        /// <summary>
        /// This machine as a storage server: its ready disks and its network interfaces.
        /// </summary>
        private StorageServer MakeStorageServer()
        {
            StorageServer storage = new StorageServer();
            storage.m_nUID = DEF_NETWORK.LOCAL_STORAGE_UID;
            storage.m_nType = UNIT_TYPE.NIV_STORAGE_SERVER;
            storage.m_strName = Environment.MachineName;
            storage.m_NetworkInfo = m_Master.m_NetworkInfo;
            storage.m_NTPInfo.m_strAddress = m_Settings.ReadValue("NTP", "Address");

            foreach (DriveInfo drive in DriveInfo.GetDrives().Where(d => d.IsReady && d.DriveType == DriveType.Fixed))
            {
                DiskInfo disk = new DiskInfo();
                disk.m_nStorageUID = storage.m_nUID;
                disk.m_strName = drive.Name;
                disk.m_nDriveType = DRIVE_TYPE.LOCAL;
                disk.m_nFormatStatus = FORMAT_STATUS.YES;
                disk.m_nTotalSpace = drive.TotalSize;
                disk.m_nFreeSpace = drive.TotalFreeSpace;
                disk.m_nUsedSpace = drive.TotalSize - drive.TotalFreeSpace;
                storage.m_lstDiskInfo.Add(disk);
            }

            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                NicInfo nicInfo = new NicInfo();
                nicInfo.m_strNIC = nic.Name;
                nicInfo.m_strMACAddress = nic.GetPhysicalAddress().ToString();
                UnicastIPAddressInformation address = nic.GetIPProperties().UnicastAddresses.FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
                nicInfo.m_strIPAddress = address == null ? "" : address.Address.ToString();
                storage.m_SystemCfg.m_lstNicInfo.Add(nicInfo);
            }
            return storage;
        }
    }
}
