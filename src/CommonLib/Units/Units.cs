/*
 * Data classes for the nodes of the system tree. Unit gives every node a type, UID, parent id,
 * name, OID bytes and capability bits. Servers, videos, alarms, devices, schedules, holidays,
 * users, archiving units and e-mail units extend it, and Camera extends Video in turn. The other
 * classes are parts that a unit holds (record and archive settings, fisheye menus, schedule lines)
 * or stand alone (login info, SSL settings, log entries). ScheduleRecord is the one class here
 * with constructor code, which fills its eight day lists.
 */
using System;
using System.Collections.Generic;
using CommonLib.Control;

namespace CommonLib.Units
{
    /// <summary>
    /// One node of the system tree: a server, camera, user, schedule, ...
    /// </summary>
    public class Unit
    {
        public UNIT_TYPE m_nType;
        public uint m_nUID;
        public uint m_nParentLID;
        public string m_strName = "";
        /// <summary>
        /// Empty by default, so a new unit has a zero-length OID rather than null.
        /// </summary>
        public byte[] m_byteOID = new byte[0];
        public UNIT_CAP m_nUnitCap;
    }

    /// <summary>
    /// Each config part is created with the server, so m_NetworkInfo already holds its two NicInfo
    /// entries and the other parts start with empty lists.
    /// </summary>
    public class Server : Unit
    {
        public SERVER_MODE m_nServerMode;
        public string m_strUserID = "";
        public string m_strPassword = "";
        public string m_strVersion = "";
        public string m_strModel = "";
        public NetworkInfo m_NetworkInfo = new NetworkInfo();
        public RecordInfo m_RecordInfo = new RecordInfo();
        public SystemCfg m_SystemCfg = new SystemCfg();
        public NTPInfo m_NTPInfo = new NTPInfo();
        /// <summary>
        /// Typed as DiskInfo, so NetworkDiskInfo entries fit too; tell them apart by their run-time
        /// type or by m_nDriveType.
        /// </summary>
        public List<DiskInfo> m_lstDiskInfo = new List<DiskInfo>();
        public List<string> m_lstPeerAddress = new List<string>();
        public RegInfo m_regInfo = new RegInfo();
    }

    public class StorageServer : Server
    {
        public string m_strLicenseKeyInfo = "";
        public List<RaidDriveGroupInfo> m_lstRaidDriveGroupInfo = new List<RaidDriveGroupInfo>();
        /// <summary>
        /// These three arrays each have MAX_CAMERA_TOTAL (512) slots, all zero when created. Their
        /// length is fixed, so index 512 or higher throws.
        /// </summary>
        public uint[] m_arrActivatedCamUID = new uint[Defines.MAX_CAMERA_TOTAL];
        public uint[] m_arrActivatedCamBitrate = new uint[Defines.MAX_CAMERA_TOTAL];
        public uint[] m_arrActivatedCamRecHour = new uint[Defines.MAX_CAMERA_TOTAL];
    }

    public class MasterServer : Server
    {
        public string m_strClientOID = "";
        public bool m_bClientConnect;
    }

    /// <summary>
    /// Codec data lives in m_VideoGetInfo, created with the unit, so a Camera gets it through
    /// inheritance.
    /// </summary>
    public class Video : Unit
    {
        public VideoGetInfo m_VideoGetInfo = new VideoGetInfo();
        public List<FishEyeSubMenu> m_lstFishEyeSubMemu = new List<FishEyeSubMenu>();
        public int m_nFisheyeLensType;
        public int m_nFisheyeLensLocation;
        public int m_nFisheyeViewMode;
    }

    public class FishEyeSubMenu
    {
        public int m_nIndex;
        public int m_nType;
        public float m_fPan;
        public float m_fTilt;
        public float m_fZoom;
    }

    /// <summary>
    /// Adds per-camera flags, stream choices and talk-audio settings on top of Video and Unit.
    /// </summary>
    public class Camera : Video
    {
        public int m_nStatus;
        public byte[] m_byteRemoteOID = new byte[0];
        public int m_nPtzCap;
        public int m_nPlayCap;
        public int m_nSpeedCap;
        public int m_nSpeedSlowCap;
        /// <summary>
        /// These m_b fields are bytes, not bools, so each holds a number from 0 to 255.
        /// </summary>
        public byte m_bVideoOn;
        public byte m_bAudioOn;
        public byte m_bCovert;
        public byte m_bAudioRecOn;
        public byte m_bActivated;
        public byte m_bAutoRecoveryBackupOn;
        public byte m_bRecEncryptOn;
        /// <summary>
        /// Record and archive settings are created with the camera, so they are never null on a new
        /// one.
        /// </summary>
        public CameraRecord m_Record = new CameraRecord();
        public CameraArchive m_Archive = new CameraArchive();
        /// <summary>
        /// Alarm inputs are kept as UIDs, unlike Email, which holds whole Camera objects.
        /// </summary>
        public List<uint> m_lstLinkedAlarmInUID = new List<uint>();
        public List<uint> m_lstEmailAlarmInUID = new List<uint>();
        public int m_nEventDuration;
        public int m_nVideoSourceCount;
        public int m_LiveVideoSource;
        public int m_LiveVideoSource2;
        public int m_RecordVideoSource;
        public int m_RecordVideoSource2;
        public int m_nEventRecordingProfileOn;
        public int m_MobileVideoSource;
        public int m_NormalCamResolution;
        public int m_NormalCamQuality;
        public int m_NormalCamFrameRate;
        public int m_nResolutionCap;
        public int m_nFrameRateCap;
        public int m_nQualityCap;
        public int m_nActivationIndex;
        public CODEC_TYPE m_nVideoCodec;
        public CODEC_TYPE m_nAudioDecoder;
        public CODEC_TYPE m_nAudioEncoder;
        public int m_nTalkSampleRate;
        public int m_nTalkBitsPerSample;
        public int m_nTalkChannel;
        public int m_nTalkFrameSize;
        public uint m_nScheduleRemoteBackupUID;
    }

    /// <summary>
    /// A camera's recording settings.
    /// </summary>
    public class CameraRecord
    {
        public uint m_nScheduleUID;
        public int m_nRecType;
        public bool m_isStartManual;
        public int m_nMotionPreRecTime;
        public int m_nMotionPostRecTime;
        public int m_nAlarmPreRecTime;
        public int m_nAlarmPostRecTime;
        public int m_nVlossPreRecTime;
        public int m_nIVPreRecTime;
        public int m_nIVPostRecTime;
        public int m_nAudioPreRecTime;
        public int m_nAudioPostRecTime;
        public int m_NormalRecFrameType;
        public int m_NormalRecFPS;
        public int m_EventRecFrameType;
        public int m_EventRecFPS;
        public int m_NormalMaxRecFrameType;
        public int m_NormalMaxRecFPS;
        public int m_EventMaxRecFrameType;
        public int m_EventMaxRecFPS;
        public int m_RecDisk;
        public int m_CurrRecDisk;
        public int m_nCurrRecDiskWriteBandwidth;
        public int m_nAutoRemoveDay;
    }

    public class CameraArchive
    {
        public int m_ArchiveDisk;
    }

    public class AlarmIn : Unit
    {
        public int m_nPreset;
    }

    public class AlarmOut : Unit
    {
        public int m_nEventStatus;
        public bool m_bActivated;
        public int m_nActivationIndex;
    }

    public class Device : Unit
    {
        public string m_strVendorName = "";
        public string m_strModelName = "";
        public string m_strVersion = "";
        public int m_nAddressType;
        public string m_strMACAddress = "";
        public string m_strAddress = "";
        public int m_nDevicePort;
        public int m_nHttpPort;
        public string m_strUserID = "";
        public string m_strPassword = "";
        public string m_strDDNSID = "";
        public int m_nEnc;
        public int m_nPriority;
        public string m_strDisplayName = "";
        public int m_nProtocolType;
        public string m_strRemoteName = "";
        public int m_nDeviceProtocolType;
        public string m_strIPAddress = "";
        public string m_strSetupUri = "";
    }

    public class ScheduleRecord : Unit
    {
        /// <summary>
        /// One list of lines for each day of the week and one for holidays.
        /// </summary>
        public List<ScheduleLine>[] m_aScheduleLineList = new List<ScheduleLine>[8];
        public string m_strGUID = "";
        public int m_nRevisionNumber;

        public ScheduleRecord()
        {
            // Fills all eight slots, so every day list exists and can take lines at once; without
            // this loop each slot would be null.
            for (int i = 0; i < m_aScheduleLineList.Length; i++)
                m_aScheduleLineList[i] = new List<ScheduleLine>();
        }
    }

    public class ScheduleLine
    {
        /// <summary>
        /// Start and end are separate hour and minute ints; nothing here checks that the end comes
        /// after the start.
        /// </summary>
        public int m_nDayOfWeek;
        public int m_nStartHour;
        public int m_nStartMin;
        public int m_nEndHour;
        public int m_nEndMin;
        public int m_ScheduleType;
        public bool m_bUseHoliday;
    }

    public class Holiday : Unit
    {
        /// <summary>
        /// The DateTime fields hold DateTime.MinValue until set.
        /// </summary>
        public DateTime m_tDate;
        public int m_nCycleType;
        public int m_nCycleCount;
        public DateTime m_tRangeStart;
        public int m_nRangeType;
        public int m_nRangeCount;
        public DateTime m_tRangeEnd;
        public string m_strRule = "";
    }

    /// <summary>
    /// A user or a user group.
    /// </summary>
    public class User : Unit
    {
        public string m_strDescription = "";
        public string m_strPassword = "";
        public string m_strPhone = "";
        public string m_strEmail = "";
        public int m_nDepthL;
        public int m_nFuncPermission;
        public int m_nMaxCamera;
        /// <summary>
        /// MAC addresses as strings and authorised cameras as UIDs; both lists start empty.
        /// </summary>
        public List<string> m_lstMACAddress = new List<string>();
        public List<uint> m_lstAuthCameraUID = new List<uint>();
    }

    public class ArchivingSchedule : Unit
    {
        public bool m_ArchivingOverWriteFlag;
        /// <summary>
        /// The schedule owns its tasks as ArchivingTask units and lists its cameras by UID.
        /// </summary>
        public List<ArchivingTask> m_ArchivingTaskList = new List<ArchivingTask>();
        public List<uint> m_ArchivingCameraUIDList = new List<uint>();
    }

    /// <summary>
    /// Being a Unit, each task has its own UID and name.
    /// </summary>
    public class ArchivingTask : Unit
    {
        public int m_ArchivingTargetDisk;
        public int m_ArchivingType;
        public bool m_EncryptEnable;
        public int m_ArchivingPeriod;
        public int m_Priority;
    }

    public class Email : Unit
    {
        public List<string> m_lstReceiver = new List<string>();
        public List<string> m_lstCC = new List<string>();
        public List<Camera> m_lstCamera = new List<Camera>();
    }

    /// <summary>
    /// A successful login: the user, with the time zone and model caps beside it in the request.
    /// </summary>
    public class ClientLoginInfo
    {
        /// <summary>
        /// Created with the login info, so m_User is never null on a new object.
        /// </summary>
        public User m_User = new User();
    }

    public class SSLConfig
    {
        public uint use_ssl;
        public uint cert_file_size;
    }

    public class Log
    {
        /// <summary>
        /// A DateTime despite its m_n prefix.
        /// </summary>
        public DateTime m_nTime;
        public int m_nType;
        public string m_strDescription = "";
        public string m_strUser = "";
        public string m_strWhat = "";
        public string m_strBefore = "";
        public string m_strAfter = "";
    }
}
