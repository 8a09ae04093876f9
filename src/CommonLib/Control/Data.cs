/*
 * Plain data holders for disks, network and NIC settings, system and time configuration, codecs,
 * configuration transfers, monitoring figures, RAID groups, sessions and device registrations.
 * None has methods; other code fills and reads the public fields directly. Every string field
 * starts as an empty string, every byte array as a zero-length array, and every list and nested
 * object is created with its owner, so a freshly built object has no null members, and its numeric
 * and enum fields start at zero. Only NetworkDiskInfo runs constructor code, and only NetworkInfo
 * starts with list entries.
 */
using System;
using System.Collections.Generic;

namespace CommonLib.Control
{
    /// <summary>
    /// Describes one disk; until set, the enum fields hold their zero value and the figures hold 0.
    /// </summary>
    public class DiskInfo
    {
        public uint m_nStorageUID;
        public string m_strName = "";
        public DRIVE_TYPE m_nDriveType;
        public FORMAT_STATUS m_nFormatStatus;
        /// <summary>
        /// Space figures are long, so sizes beyond the roughly 2 billion that an int holds still
        /// fit; nothing here keeps free plus used equal to total.
        /// </summary>
        public long m_nFreeSpace;
        public long m_nUsedSpace;
        public long m_nTotalSpace;
        public int m_nDiskStatus;
        public int m_nWriteBandwidth;
        public int m_nDisplayOption;
    }

    /// <summary>
    /// A DiskInfo for a network share, adding nas_path, the nas_ and windows_ id and pw strings,
    /// and the two retry values.
    /// </summary>
    public class NetworkDiskInfo : DiskInfo
    {
        public string nas_path = "";
        public string nas_id = "";
        public string nas_pw = "";
        public string windows_id = "";
        public string windows_pw = "";
        public int retry_time;
        public int retry_count;

        public NetworkDiskInfo()
        {
            // Set here so any NetworkDiskInfo, even one with no further setup, reports
            // DRIVE_TYPE.NETWORK; a plain DiskInfo keeps the enum's zero value instead.
            m_nDriveType = DRIVE_TYPE.NETWORK;
        }
    }

    /// <summary>
    /// A server's recording settings.
    /// </summary>
    public class RecordInfo
    {
        public int m_nOverwriteOption;
        public int m_nAutoRemoveDay;
    }

    public class NetworkInfo
    {
        /// <summary>
        /// Set apart from the list, which always starts with two entries; a count of 1 still leaves
        /// both entries present. Fill the list by writing into entries 0 and 1, because adding
        /// would make its count three.
        /// </summary>
        public int m_nNicUseCount;
        /// <summary>
        /// Two NICs, as the converters read both.
        /// </summary>
        public List<NicInfo> m_lstNicInfo = new List<NicInfo>() { new NicInfo(), new NicInfo() };
        public int m_nMasterControlPort;
        public int m_nStorageControlPort;
        public int m_nStorageMediaPort;
        public int m_nStorageRemotePort;
        public int m_nReservedPort;
        public int m_nHTTPPort;
        public int m_nRTSPPort;
        public int m_nMaxUserCount;
        public NIW_PROTOCOL_TYPE m_nProtocolType;
        /// <summary>
        /// Multicast address as text, empty until set; the port and TTL beside it start at 0.
        /// </summary>
        public string m_strMulticastAddress = "";
        public int m_nMulticastPort;
        public int m_nMulticastTTL;
        public int m_SSLControlMasterPort;
        public int m_SSLControlStoragePort;
        public int m_SSLMediaStoragePort;
    }

    /// <summary>
    /// One network card: name, MAC and IP address as strings, each empty by default, and a
    /// bandwidth figure.
    /// </summary>
    public class NicInfo
    {
        public string m_strNIC = "";
        public string m_strMACAddress = "";
        public string m_strIPAddress = "";
        public int m_nBandwidth;
    }

    /// <summary>
    /// System-wide settings of a server. Unlike NetworkInfo, its m_lstNicInfo starts empty, so code
    /// reading it must check the count before indexing.
    /// </summary>
    public class SystemCfg
    {
        public int m_nLanguage;
        public int m_nDateFormat;
        public int m_nDelimeter;
        public int m_nOverwriteOption;
        public int m_nLogDuration;
        public int m_nSaveLogType;
        public string m_strWindowsID = "";
        public string m_strWindowsPassword = "";
        /// <summary>
        /// Stored as a byte, not a bool, so any value from 0 to 255 can be held here.
        /// </summary>
        public byte m_bUseSysRestart;
        public int m_nSysRestartDuration;
        /// <summary>
        /// Starts as DateTime.MinValue, the default for a DateTime field, until a time is set.
        /// </summary>
        public DateTime m_tSysRestartTime;
        public int m_nUseIPFilter;
        public int m_nEventDiscardDuration;
        public List<NicInfo> m_lstNicInfo = new List<NicInfo>();
        /// <summary>
        /// Addresses are plain strings; the list neither checks their format nor drops duplicates.
        /// </summary>
        public List<string> m_lstAllowedIP = new List<string>();
    }

    /// <summary>
    /// The date and time are held as six separate ints rather than a DateTime, so nothing here
    /// checks that they form a real moment, such as day 31 in month 2.
    /// </summary>
    public class NTPInfo
    {
        public int m_nServerStatus;
        public int m_nSetMode;
        public string m_strAddress = "";
        public int m_nYear;
        public int m_nMonth;
        public int m_nDay;
        public int m_nHour;
        public int m_nMinute;
        public int m_nSecond;
        public int m_nUseSchedule;
        public int m_nCycle;
    }

    public class ResolutionInfo
    {
        public int m_nWidth;
        public int m_nHeight;
        public int m_nMaxFramerate;
        public int m_nMinCBRBitrate;
        public int m_nMaxCBRBitrate;
        public int m_nMinVBRBitrate;
        public int m_nMaxVBRBitrate;
        public int m_nDefaultCBRBitrate;
        public int m_nDefaultVBRBitrate;
        /// <summary>
        /// Declared int despite its m_b prefix, so it holds a number rather than true or false.
        /// </summary>
        public int m_bTruncated;
    }

    /// <summary>
    /// One codec that a video source offers. Its two lists start empty and are filled apart from
    /// the matching count fields, so a count and its list's Count can differ.
    /// </summary>
    public class CodecInfo
    {
        public int m_nCodecID;
        public int m_ChangedType;
        public CODEC_TYPE m_CodecType;
        public int m_nQualityCount;
        public int m_nQualityValue;
        public int m_nCompressionCount;
        public int m_nCompressionValue;
        public int m_nFrameRateCount;
        public int m_nFrameRateValue;
        public List<int> m_lstFrameRateInfo = new List<int>();
        public int m_nBitrateControlCount;
        public int m_BitrateControlValue;
        public int m_nBitrateValue;
        public int m_nGOPSizeMin;
        public int m_nGOPSizeMax;
        public int m_nGOPSizeValue;
        public int m_nResolutionCount;
        public int m_nResolutionValue;
        public List<ResolutionInfo> m_lstResolutionInfo = new List<ResolutionInfo>();
        /// <summary>
        /// Created with the codec, so m_SensorResolution is never null on a new object, even when
        /// no sensor size has been filled in.
        /// </summary>
        public ResolutionInfo m_SensorResolution = new ResolutionInfo();
        public int m_ProfileMode;
    }

    public class VideoGetInfo
    {
        public uint m_nUID;
        public int m_nCodecCount;
        /// <summary>
        /// 1-based index into m_lstCodecInfo; 0 for none.
        /// </summary>
        public ushort m_nCurrentCodecID;
        /// <summary>
        /// Example: with three codecs listed and m_nCurrentCodecID 2, the current codec is
        /// m_lstCodecInfo[1].
        /// </summary>
        public List<CodecInfo> m_lstCodecInfo = new List<CodecInfo>();
    }

    public class CameraVideoInfo
    {
        public uint m_nUID;
        public int m_ChangedType;
        public CODEC_TYPE m_CodecType;
        public int m_Quality;
        public int m_Compression;
        public int m_FrameRate;
        /// <summary>
        /// Built with the entry, so its fields read as 0 until values are copied in.
        /// </summary>
        public ResolutionInfo m_Resolution = new ResolutionInfo();
    }

    public class CfgExport
    {
        /// <summary>
        /// Starts as an empty array, not null, so its Length can be read at once.
        /// </summary>
        public byte[] m_byteOID = new byte[0];
        public string m_strFileName = "";
        /// <summary>
        /// The exported file on this machine.
        /// </summary>
        public string m_strFilePath = "";
        /// <summary>
        /// A uint, so file sizes up to 4,294,967,295 bytes fit.
        /// </summary>
        public uint m_nFileSize;
    }

    /// <summary>
    /// Import counterpart of CfgExport: it holds no local file path and adds m_CfgImportType.
    /// </summary>
    public class ConfgImport
    {
        public byte[] m_byteOID = new byte[0];
        public string m_strFileName = "";
        public uint m_nFileSize;
        public int m_CfgImportType;
    }

    /// <summary>
    /// Standard and daylight rules held as plain ints; nothing here validates them.
    /// </summary>
    public class NIWTimeZoneInfo
    {
        public int m_Bias;
        public int m_StandardMonth;
        public int m_StandardDayOfweek;
        public int m_StandardDay;
        public int m_StandardHour;
        public int m_StandardBias;
        public int m_DaylightMonth;
        public int m_DaylightDayOfweek;
        public int m_DaylightDay;
        public int m_DaylightHour;
        public int m_DaylightBias;
    }

    /// <summary>
    /// Unit capabilities by model name.
    /// </summary>
    public class ModelCap
    {
        /// <summary>
        /// Uses the default comparer, so model names are case-sensitive, and calling Add with a
        /// name already present throws; each long value holds the caps bits.
        /// </summary>
        public Dictionary<string, long> m_dicModelCap = new Dictionary<string, long>();
    }

    /// <summary>
    /// Resource figures for one server; the app, disk and camera lists start empty.
    /// </summary>
    public class MonitoringServerInfo
    {
        public uint m_nUID;
        public int m_nCPU;
        public long m_nTotalMemory;
        public long m_nMemory;
        public long m_nNetworkBytesSent;
        public long m_nNetworkBytesReceived;
        public int m_nNetworkUsage;
        public List<MonitoringAppInfo> m_lstAppInfo = new List<MonitoringAppInfo>();
        public List<MonitoringDiskInfo> m_lstDiskInfo = new List<MonitoringDiskInfo>();
        public List<MonitoringCameraInfo> m_lstCameraInfo = new List<MonitoringCameraInfo>();
    }

    public class MonitoringAppInfo
    {
        public string m_strName = "";
        public int m_nCPU;
        public long m_nVirtualBytes;
        public long m_nWorkingSetPrivate;
    }

    public class MonitoringDiskInfo
    {
        public string m_strName = "";
        public long m_nTotalSpace;
        public long m_nFreeSpace;
        public long m_nRSUsedSpace;
        public long m_nOtherUsedSpace;
        public long m_nAvgDiskBytesRead;
        public long m_nAvgDiskBytesWrite;
        public double m_nAvgDiskReadQueueLength;
        public double m_nAvgDiskWriteQueueLength;
        public double m_nAvgDiskSecRead;
        public double m_nAvgDiskSecWrite;
    }

    public class MonitoringCameraInfo
    {
        public uint m_nUID;
        public int m_nStatus;
        public int m_nRecordHeight;
        public int m_nRecordWidth;
        public int m_nRecordFramerate;
        public int m_nRecordBitrate;
        public int m_nAutoRemoveDay;
    }

    /// <summary>
    /// Derives from BaseObj, so a RAID group carries a session id, a sequence id, a parameter and a
    /// data list, and can go wherever a BaseObj is passed.
    /// </summary>
    public class RaidDriveGroupInfo : BaseObj
    {
        public int m_nIndex;
        public int m_nDeviceVendor;
        public List<PhysicalDiskInfo> m_lstPhysicalDisk = new List<PhysicalDiskInfo>();
        public List<VirtualDiskInfo> m_lstVirtualDisk = new List<VirtualDiskInfo>();
    }

    public class PhysicalDiskInfo
    {
        public int m_nSlotNumber;
        public int m_nStatus;
    }

    public class VirtualDiskInfo
    {
        public string m_strName = "";
        public int m_nTargetID;
        public int m_nStatus;
        public long m_nTotalSpace;
        public long m_nUsedSpace;
        public long m_nFreeSpace;
        public int m_nUsedRatio;
    }

    /// <summary>
    /// The ids of the control sessions now connected.
    /// </summary>
    public class SessionInfo
    {
        /// <summary>
        /// A plain list that neither sorts nor drops duplicates, so an id added twice appears
        /// twice.
        /// </summary>
        public List<uint> m_lstSessionID = new List<uint>();
    }

    /// <summary>
    /// The device drivers (DEVICE_SP) and vendors a storage server supports in AP mode.
    /// </summary>
    public class RegInfo
    {
        /// <summary>
        /// Both lists start empty.
        /// </summary>
        public List<DeviceID> m_lstDeviceID = new List<DeviceID>();
        public List<Vendor> m_lstVendor = new List<Vendor>();
    }

    public class DeviceID
    {
        public int m_nDeviceID;
        public string m_strSPPath = "";
    }

    public class Vendor
    {
        public string m_strVendorName = "";
        public string m_strDeviceName = "";
        /// <summary>
        /// An int, the same type as DeviceID.m_nDeviceID.
        /// </summary>
        public int m_nDeviceID;
        public int m_nExistMAC;
        public int m_nUpdate;
        public string m_strAddressType = "";
        public string m_strIP = "";
        public string m_strURL = "";
        public string m_strQuavilorDDNS = "";
        public string m_striPOLiSDDNS = "";
        public int m_nSupportSUNAPI;
    }
}
