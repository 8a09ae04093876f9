/*
 * Builds the response payloads that go back to clients from a RequestObj: XML documents assembled
 * with XMLHelper and serialized to byte arrays, plus one raw file read for configuration export.
 * Each ConvertXxxToWXMLPacket method creates a root element, casts entries of reqObj.m_lstData to
 * the expected type, and hands the open helper to MakeXxxWXML methods. Those methods either set
 * attributes on whatever node is currently open or wrap each item in their own BeginNode/EndNode
 * pair, so the single XMLHelper acts as a shared cursor whose Begin/End calls must stay balanced.
 * The PIPE path first builds a RESPONSE root carrying command, subcommand and result code, and the
 * ConvertXxxPIPE helpers append child nodes under it. Alongside sit fixed byte-size estimates per
 * unit type and switch tables mapping enum values to the single-byte codes written on the wire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonLib;
using DataXmlHelper;
using System.Runtime.CompilerServices;
using System.IO;
using Units = CommonLib.Units;
using Control = CommonLib.Control;

namespace DllMstrClientMan
{
    partial class ResponseManager
    {
        /// <summary>
        /// No fields are initialised; every method works only on its arguments, so one instance can
        /// serve any number of requests in sequence.
        /// </summary>
        public ResponseManager() { }

        /// <summary>
        /// The result replaces whatever aBuffer referenced before, so callers pass the variable by
        /// ref and read the new array after the call.
        /// </summary>
        public void MakeResponsePacketPIPE(ref byte[] aBuffer, RequestObj reqObj)
        {
            // Starts as null because MakeBasicXmlPIPE allocates the helper itself and assigns it
            // back through the ref parameter.
            XMLHelper xmlHelper = null;
            // Must run first: it creates the RESPONSE root with command, subcommand and res_code,
            // and the conversion step that follows appends to that same helper instance.
            MakeBasicXmlPIPE(reqObj, ref xmlHelper);
            // The serialized bytes come from ConvertObjtoXMLPacketPIPE, which receives the
            // prepared helper by ref.
            aBuffer = ConvertObjtoXMLPacketPIPE(reqObj, ref xmlHelper);
        }

        /// <summary>
        /// Returns an estimated body size in bytes for one unit, as a fixed base per unit type plus
        /// per-item amounts for the lists some types carry. A REQUEST of type WXML_MINI keeps the
        /// fixed base for types that would otherwise add list sizes, because the mini forms of
        /// camera and schedule output also leave their lists out. Unit types with no case fall to
        /// default and return 0.
        /// </summary>
        uint GetBodyLength(Units.Unit unit, BASE_OBJ_TYPE mode, REQ_TYPE reqType, EVENT_TYPE evtType)
        {
            uint nLen = 0;

            // The switch is on the unit's own m_nType, not on its runtime class, so several
            // branches cast unit to a concrete class and need the object to really be that class.
            switch (unit.m_nType)
            {
                // These five hierarchy and user-level types share one fixed size of 721 bytes and
                // carry no variable part.
                case UNIT_TYPE.NIV_AREAL:
                case UNIT_TYPE.NIV_USER:
                case UNIT_TYPE.NIV_USER_GROUP:
                case UNIT_TYPE.NIV_ROOT:
                case UNIT_TYPE.NIV_ALARM_CENTER_MONITORING_SERVER:
                    // 649 + 72 = 721.
                    nLen = 649 + 72;			// user 단위 객체
                    break;

                case UNIT_TYPE.NIV_MASTER_SERVER:
                    nLen = 324 + 72;			// master server 객체
                    // Only a WXML_MINI request keeps the fixed 396 bytes without evaluating
                    // anything further; the else path recomputes nLen from the linked alarm list,
                    // which is only read when the unit object is a Units.Camera and otherwise
                    // counts as 0, giving 396 again.
                    if (
                        mode == BASE_OBJ_TYPE.REQUEST &&
                        reqType == REQ_TYPE.WXML_MINI
                        )
                    {
                    }
                    else
                    {
                        // A CAMERA_ALARM_IN_UPDATE event also keeps the fixed size. Every other
                        // case adds the alarm list of a camera; a master server has none.
                        if (
                            mode == BASE_OBJ_TYPE.EVENT &&
                            evtType == EVENT_TYPE.CAMERA_ALARM_IN_UPDATE
                            )
                        {
                        }
                        else
                        {
                            // 요청하고 있는 명령이 WXML_MINI가 아니면서 event 전송메시지가 카메라의 알람인경우에 맥스카메라사이즈에 해당하는 값을 추가한다. 
                            nLen = (uint)((unit is Units.Camera ? ((Units.Camera)unit).m_lstLinkedAlarmInUID.Count : 0) * 139 + (324 + 72));
                        }
                    }
                    break;

                // A camera's size depends on its current codec: GetVideoInfoSize returns 33 plus
                // 32 per resolution of that codec, and 157 is added on top.
                case UNIT_TYPE.NIV_CAMERA:
                    // The unit is cast to Units.Video, so a camera unit must be that class or
                    // derive from it, or the cast throws InvalidCastException. Example: a current
                    // codec with 4 resolutions gives 4 * 32 + 33 = 161, and 161 + 157 = 318.
                    nLen = (uint)(GetVideoInfoSize(((Units.Video)unit).m_VideoGetInfo, ((Units.Video)unit).m_nUnitCap) + 157);
                    break;

                case UNIT_TYPE.NIV_ALARM_IN:
                    nLen = 61 + 156;				// alarm in 객체 
                    break;

                case UNIT_TYPE.NIV_ALARM_OUT:
                    nLen = 61 + 78;					// alarm out객체
                    break;

                case UNIT_TYPE.NIV_RECORD:
                    nLen = 43 + 112;				// schedule객체
                    if (
                       mode == BASE_OBJ_TYPE.REQUEST &&
                       reqType == REQ_TYPE.WXML_MINI
                     )
                    {
                    }
                    else
                    {
                        // 57개의 쓰인 라인 갯수를 알수 없으므로 모두 계산해준다.
                        int nCount = 0;
                        // Walks schedule lists 0 through 7 and sums their entry counts, because
                        // lines can sit under any of the eight lists and each line adds 148 bytes.
                        // m_aScheduleLineList must therefore hold at least eight lists or the
                        // indexer throws.
                        int nPos = 0;
                        // A do-while always reads index 0 before testing nPos, which is harmless
                        // here since the bound of 8 is fixed.
                        do
                        {
                            nCount += ((Units.ScheduleRecord)unit).m_aScheduleLineList[nPos].Count;
                            nPos++;
                        }
                        while (nPos < 8);

                        // Example: 3 lines in one list and 2 in another give nCount = 5, so 5 *
                        // 148 + 155 = 895. A WXML_MINI request skips this and stays at 155.
                        nLen = (uint)((nCount * 148) + (43 + 112));
                    }
                    break;

                case UNIT_TYPE.NIV_IMAGE:
                    nLen = 54;					// image객체				
                    break;

                case UNIT_TYPE.NIV_DEVICE:
                    nLen = 54 + 101;				// device객체				
                    break;

                case UNIT_TYPE.NIV_VIDEO:
                    nLen = 54 + 103;				// video객체				
                    break;

                case UNIT_TYPE.NIV_STORAGE_SERVER:

                    // The cast requires the unit to be a Units.StorageServer instance; it is
                    // needed for server mode, registration lists and disk list below.
                    Units.StorageServer storage = (Units.StorageServer)unit;						// storage server객체
                    // Non-AP base of 5297 bytes; in AP mode this value is overwritten below by a
                    // figure built on 5233 instead.
                    nLen = 5232 + 65;

                    // Only AP mode counts the registered device SP entries and vendors, matching
                    // MakeStorageWXML, which writes DEVICE_SP and VENDOR nodes only in that mode.
                    if (storage.m_nServerMode == SERVER_MODE.AP)
                    {
                        //여기서지원되는 camera 갯수 + 서버 디바이스 객체
                        nLen = (uint)(storage.m_regInfo.m_lstDeviceID.Count * (36 + 670 + 4 + 2) + 5233);

                        // Each vendor adds 763 bytes (36 + 663 + 8 + 4 + 52), and 338 (65 + 273)
                        // is added once. Example: 2 device IDs and 1 vendor give 2 * 712 + 5233 =
                        // 6657 from the previous line, then 763 + 6657 + 338 = 7758.
                        nLen = (uint)(storage.m_regInfo.m_lstVendor.Count * (36 + 663 + 8 + 4 + 52) + nLen + 65 + 273);
                    }

                    // 디스크 객체갯수
                    for (int i = 0; i < storage.m_lstDiskInfo.Count; i++)
                    {
                        // The disk filter, local or iSCSI drives that are formatted, is the same
                        // one MakeDiskListWXML and ConvertStorageDiskRecordToWXMLPacket use, so
                        // the estimate counts exactly the disks those methods write.
                        if (storage.m_lstDiskInfo[i].m_nDriveType == DRIVE_TYPE.LOCAL ||
                            storage.m_lstDiskInfo[i].m_nDriveType == DRIVE_TYPE.ISCSI)
                        {
                            if (storage.m_lstDiskInfo[i].m_nFormatStatus == FORMAT_STATUS.YES)
                            {
                                // Each qualifying disk adds 226 bytes; network drives and
                                // unformatted disks add nothing.
                                nLen += 226;				// disk객체
                            }
                        }
                    }

                    // A fixed 5703 bytes is always added last. Example in non-AP mode with two
                    // qualifying disks: 5297 + 2 * 226 + 5703 = 11452.
                    nLen += 5640 + 63;
                    break;

                case UNIT_TYPE.NIV_SYSTEM_SETTING:
                    nLen = 161;				// system setting 객체	
                    break;

                case UNIT_TYPE.NIV_VIDEO_SETTING:
                    nLen = 57;					// video setting객체	
                    break;

                case UNIT_TYPE.NIV_DEVICE_SP:
                case UNIT_TYPE.NIV_VENDOR:
                    nLen = 161;
                    break;

                case UNIT_TYPE.NIV_ALARM_CENTER_MONITORING:
                    nLen = 57;
                    break;

                case UNIT_TYPE.NIV_EMAIL:
                    nLen = 601 + 52;				// email 객체	
                    if (
                        mode == BASE_OBJ_TYPE.REQUEST &&
                        reqType == REQ_TYPE.WXML_MINI
                        )
                    {
                    }
                    else
                    {
                        //카메라수 갯수 * 알람갯수 알수는 없으나 이벤트형식에 따 라 정확한 갯수를 계산해낸다 156 이 최대 크기이다.
                        Units.Email email = (Units.Email)unit;
                        // Starts from the 653-byte base and adds 204 per receiver. Example: 2
                        // receivers give 408 + 653 = 1061.
                        nLen = (uint)(email.m_lstReceiver.Count * 204 + 601 + 52);
                        // CC addresses add 204 each on top of the receivers; continuing the
                        // example, one CC gives 1265.
                        nLen = (uint)(email.m_lstCC.Count * 204) + nLen;

                        // Every camera linked to the email contributes 156 plus 143 per alarm-in
                        // UID in its email alarm list. The loop variable is typed Units.Camera, so
                        // each list entry must be one.
                        foreach (Units.Camera cam in email.m_lstCamera)
                        {
                            // Continuing the example: one camera with 3 email alarm UIDs adds 3 *
                            // 143 + 156 = 585, giving 1850 in total.
                            nLen = (uint)(cam.m_lstEmailAlarmInUID.Count * 143 + 156) + nLen;
                        }
                    }
                    break;

                case UNIT_TYPE.NIV_USER_GROUP_CAMERA:

                    nLen = 3550 + 64;
                    break;

                case UNIT_TYPE.NIV_ALARM_CENTER_RESPONDER:
                    nLen = 204 + 52;	// alarm camera 객체
                    break;

                case UNIT_TYPE.NIV_PIS_CONFIG:
                    nLen = 3035 + 62;
                    break;

                case UNIT_TYPE.NIV_ARCHIVING_SCHEDULE:
                    nLen = 98 + 68;
                    if (
                     mode == BASE_OBJ_TYPE.REQUEST &&
                     reqType == REQ_TYPE.WXML_MINI
                     )
                    {
                    }
                    else
                    {
                        // Anything other than a WXML_MINI request adds 8, so the size is 166 for
                        // mini and 174 otherwise.
                        nLen += 8;
                    }
                    break;

                case UNIT_TYPE.NIV_ARCHIVING_TASK:
                    nLen = 63 + 72;
                    break;

                // Types not listed, for example NIV_HOLIDAY or NIV_BACKUP_SCHEDULE, leave nLen at
                // 0.
                default:
                    break;
            }

            return nLen;
        }

        /// <summary>
        /// Translates a request type into the one-byte command code placed in the packet. Several
        /// request types can map to the same code, and any request type without a case returns 0
        /// after the switch.
        /// </summary>
        byte GetCommand(REQ_TYPE reqType)
        {
            switch (reqType)
            {
                case REQ_TYPE.WXML_ADD:
                    {
                        return 0x06;
                    }
                case REQ_TYPE.WXML_DEL:
                    {
                        return 0x07;
                    }
                case REQ_TYPE.WXML_MOD:
                    {
                        return 0x08;
                    }
                case REQ_TYPE.WXML_GET:
                    {
                        return 0x05;
                    }
                case REQ_TYPE.WXML_DEL_BYCLIENT:
                case REQ_TYPE.WXML_DEL_BYSERVER:
                    {
                        return 0x1F;
                    }
                case REQ_TYPE.WXML_MOD_BYCLIENT:
                    {
                        return 0x2f;
                    }
                case REQ_TYPE.WXML_ADD_BYCLIENT:
                    {
                        return 0x53;
                    }
                case REQ_TYPE.WXML_GET_DISKLIST:
                    {
                        return 0x23;
                    }
                case REQ_TYPE.WXML_GET_CAMERRECLIST:
                    {
                        return 0x21;
                    }
                case REQ_TYPE.WXML_GET_BASIC:
                    {
                        return 0x01;
                    }
                case REQ_TYPE.WXML_GET_DISKALLOC:
                    {
                        return 0x02;
                    }
                case REQ_TYPE.WXML_GET_NETWORK:
                    {
                        return 0x22;
                    }
                case REQ_TYPE.WXML_GET_RECORD:
                    {
                        return 0x08;
                    }
                case REQ_TYPE.WXML_GET_SYSTEMSETTING:
                    {
                        return 0x29;
                    }
                case REQ_TYPE.WXML_SET_BASIC:
                    {
                        return 0x24;
                    }
                case REQ_TYPE.WXML_SET_DISKALLOC:
                    {
                        return 0x25;
                    }
                case REQ_TYPE.WXML_SET_NETWORK:
                    {
                        return 0x26;
                    }
                case REQ_TYPE.WXML_SET_RECORD:
                    {
                        return 0x27;
                    }
                case REQ_TYPE.WXML_GET_VIDEO_INFO:
                    {
                        return 0x2A;
                    }
                case REQ_TYPE.WXML_SET_VIDEO_INFO:
                    {
                        return 0x2B;
                    }
                case REQ_TYPE.WXML_SET_SYSTEMSETTING:
                    {
                        return 0x2C;
                    }
                case REQ_TYPE.WXML_SET_NTP:
                    {
                        return 0x2D;
                    }
                case REQ_TYPE.WXML_SET_NAS:
                    {
                        return 0x2E;
                    }
                case REQ_TYPE.WXML_GET_NTP:
                    {
                        return 0x20;
                    }
                case REQ_TYPE.WXML_GET_SSL_CONFIG:
                    {
                        return 0x31;
                    }
                case REQ_TYPE.WXML_SET_SSL_CONFIG:
                    {
                        return 0x33;
                    }
                case REQ_TYPE.WXML_GET_NAS:
                    {
                        return 56;
                    }
                case REQ_TYPE.WXML_GET_RAID_INFO:
                    {
                        return 62;
                    }
                case REQ_TYPE.WXML_SET_CFG_EXPORT:
                    {
                        return 65;
                    }
                case REQ_TYPE.WXML_GET_CFG_EXPORT_FILE:
                    {
                        return 66;
                    }
                case REQ_TYPE.WXML_SET_CFG_IMPORT:
                    {
                        return 67;
                    }
                case REQ_TYPE.WXML_GET_CFG_IMPORT_PROGRESS:
                    {
                        return 68;
                    }
                case REQ_TYPE.WXML_UNLOCK_TRUNCATED_RESOLUTION:
                    {
                        return 52; // Common.UNLOCK_TRUCATED
                    }
                case REQ_TYPE.WXML_GET_TIMEZONE_INFO:
                    {
                        return 69;
                    }
                case REQ_TYPE.WXML_SET_TIMEZONE_INFO:
                    {
                        return 75;
                    }
                case REQ_TYPE.WXML_GET_MONITORING_SERVERINFO:
                    {
                        return 85;
                    }
                case REQ_TYPE.WXML_GET_CAMERA_REC_HOUR:
                    {
                        return 110;
                    }
                case REQ_TYPE.WXML_GET_CAMERA_RECV_BITRATE:
                    {
                        return 118;
                    }
                default:
                    break;
            }
            // Reached only for request types with no case above; 0 is returned as the command
            // byte.
            return 0;
        }

        /// <summary>
        /// Maps a unit type to its one-byte object type code. Listed types get a fixed code; any
        /// other type falls through and is cast straight to byte, so its enum value must fit in 0
        /// to 255 to survive unchanged.
        /// </summary>
        byte GetVNPObjType(UNIT_TYPE unitType)
        {
            switch (unitType)
            {
                case UNIT_TYPE.NIV_ROOT:
                    return 0x01;
                case UNIT_TYPE.NIV_AREAL:
                    return 0x02;
                case UNIT_TYPE.NIV_USER_GROUP:
                    return 0x03;
                case UNIT_TYPE.NIV_USER:
                    return 0x04;
                case UNIT_TYPE.NIV_MASTER_SERVER:
                    return 0x06;
                case UNIT_TYPE.NIV_STORAGE_SERVER:
                    return 0x08;
                case UNIT_TYPE.NIV_RECORD:
                    return 0x09;
                case UNIT_TYPE.NIV_IMAGE:
                    return 0x11;
                case UNIT_TYPE.NIV_ARCHIVING_SCHEDULE:
                    return 0x2C;
                case UNIT_TYPE.NIV_CAMERA:
                    return 0x05;
                case UNIT_TYPE.NIV_VIDEO:
                    return 0x12;
                case UNIT_TYPE.NIV_DEVICE:
                    return 0x26;
                case UNIT_TYPE.NIV_ALARM_IN:
                    return 0x20;
                case UNIT_TYPE.NIV_ALARM_OUT:
                    return 0x21;
                case UNIT_TYPE.NIV_EMAIL:
                    return 0x2D;
                case UNIT_TYPE.NIV_USER_GROUP_CAMERA:
                    return 0x31;
                case UNIT_TYPE.NIV_ALARM_CENTER_MONITORING:
                    return 0x35;
                case UNIT_TYPE.NIV_ALARM_CENTER_RESPONDER:
                    return 0x37;
                case UNIT_TYPE.NIV_ALARM_CENTER_MONITORING_SERVER:
                    return 0x38;
                case UNIT_TYPE.NIV_SYSTEM_SETTING:
                    return 0x36; // client A -> 54( 36H )
                case UNIT_TYPE.NIV_HOLIDAY:
                    return 0x3D;
                case UNIT_TYPE.NIV_DEVICE_SP:
                    return 0x3E;
                case UNIT_TYPE.NIV_VIDEO_SETTING:
                    return 0x42;
                case UNIT_TYPE.NIV_VENDOR:
                    return 0x3B;
                case UNIT_TYPE.NIV_PIS_CONFIG:
                    return 0x47;
                case UNIT_TYPE.NIV_BACKUP_SCHEDULE:
                    return 0x48;
                case UNIT_TYPE.NIV_ARCHIVING_TASK:
                    return 0x49;
                default:
                    break;

            }

            // Unlisted types use their own enum value; values above 255 keep only the low 8 bits
            // under C#'s default unchecked conversion.
            return (byte)unitType;
        }

        /// <summary>
        /// Three event types get fixed codes; every other event type is cast to byte, so its
        /// numeric enum value becomes the code.
        /// </summary>
        byte GetEventType(EVENT_TYPE evtType)
        {
            switch (evtType)
            {
                case EVENT_TYPE.CAMERA_DISK_INFO_UPDATE:
                    return 0x07;
                case EVENT_TYPE.CAMERA_ALARM_IN_UPDATE:
                    return 0x08;
                case EVENT_TYPE.DISK_LIST_UPDATE:
                    return 0x09;
                default:
                    break;
            }
            return (byte)evtType;
        }

        /// <summary>
        /// Maps the protocol enum to 0, 1 or 2. Any value other than the three listed returns 0,
        /// the same code as TCP, so an unknown protocol cannot be told apart from TCP by the
        /// receiver.
        /// </summary>
        byte GetProtocolType(NIW_PROTOCOL_TYPE protocol)
        {
            switch (protocol)
            {
                case NIW_PROTOCOL_TYPE.TCP:
                    {
                        return 0x00;
                    }
                case NIW_PROTOCOL_TYPE.UDP:
                    {
                        return 0x01;
                    }
                case NIW_PROTOCOL_TYPE.TCP_UDP:
                    {
                        return 0x02;
                    }
                default:
                    break;
            }
            return 0x00;
        }

        uint GetVideoInfoSize(Control.VideoGetInfo videoGetInfo, UNIT_CAP unitCap)
        {
            // 33 is the size with no codec detail, returned whenever the codec list is empty or
            // the current codec ID does not name an entry.
            uint nLen = 33;

            // Only the current codec counts toward the size, mirroring MakeVideoInfoListWXML,
            // which writes CODEC_INFO for that one codec alone.
            uint nCurCodecId;
            // An empty codec list skips the lookup entirely, which also avoids reading
            // m_nCurrentCodecID against a list with nothing in it.
            if (
                videoGetInfo.m_lstCodecInfo.Count > 0
                )
            {
                // The codec ID is copied into a uint, so the comparison below treats it as
                // unsigned.
                nCurCodecId = videoGetInfo.m_nCurrentCodecID;

                // A codec ID of 0 means no current codec, and an ID past the list has no codec
                // entry, so the size stays at 33. IDs are 1-based, so ID n reads list index n-1.
                if (nCurCodecId > 0 && nCurCodecId <= videoGetInfo.m_lstCodecInfo.Count)
                {
                    // Each resolution of the current codec adds 32 bytes. Example: ID 2 with three
                    // codecs reads index 1; if that codec has 5 resolutions the size is 5 * 32 +
                    // 33 = 193.
                    nLen = (uint)((videoGetInfo.m_lstCodecInfo[(int)(nCurCodecId - 1)].m_nResolutionCount * 32) +   // resolution 객체 수
                        33);        // video_get_info 객체
                }
            }

            return nLen;
        }
        /// <summary>
        /// Converts the record encryption target to 0 or 1; any value other than CAMERA or VOD also
        /// yields 0, the same as CAMERA.
        /// </summary>
        int GetRecEncryptType(RECORD_ENCRYPT_TYPE type)
        {
            switch (type)
            {
                case RECORD_ENCRYPT_TYPE.CAMERA: return 0;
                case RECORD_ENCRYPT_TYPE.VOD: return 1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Converts the encryption algorithm to 0 or 1; any value other than AES or LEA also yields
        /// 0, the same as AES.
        /// </summary>
        int GetRecEncryptAlgorithm(RECORD_ENCRYPT_ALGORITHM algorithm)
        {
            switch (algorithm)
            {
                case RECORD_ENCRYPT_ALGORITHM.AES: return 0;
                case RECORD_ENCRYPT_ALGORITHM.LEA: return 1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Builds the login reply from m_lstData: index 0 decides the shape, index 1 may hold a
        /// NIWTimeZoneInfo and index 2 a ModelCap. A ClientLoginInfo produces a full RES_LOGIN
        /// document, a plain User produces a USER_UID document with just the UID, and any other
        /// type returns null. The list must have at least one entry, since index 0 is read without
        /// a count check. Marked unsafe because it dereferences the int pointers returned by the
        /// native timezone calls.
        /// </summary>
        unsafe byte[] ConvertLoginObjToWXMLPacket(RequestObj reqObj)
        {
            // Compares exact runtime types, so a subclass of ClientLoginInfo or User does not
            // match either branch and the method returns null.
            if (
                reqObj.m_lstData[0].GetType() == typeof(Units.ClientLoginInfo)
                )
            {
                //로그인일경우
                XMLHelper xmlHelper;
                // The user inside the login info supplies id, permissions, camera limit, UID and
                // the MAC list.
                Units.User user = ((Units.ClientLoginInfo)reqObj.m_lstData[0]).m_User;
                xmlHelper = new XMLHelper("RES_LOGIN");
                xmlHelper.SetAttribute("id", user.m_strName);				// user id
                xmlHelper.SetAttribute("func_permission", (int)user.m_nFuncPermission);		// 현재 계정이 가지고 있는 NetClientBg 상에서 의 권한들(장비제어, 출력, 메일전송,검색, 디바이스 드라이버 기능 등등)
                // _tzset refreshes the C runtime's timezone globals from the current environment,
                // so the __timezone and __daylight values read below reflect the current setting
                // and not a value cached earlier in the process.
                DLLMethods._tzset();
                long lCurTime = DLLMethods._time64(null);
                // The 64-bit time value is cast to int, so only its low 32 bits are sent.
                xmlHelper.SetAttribute("cur_time", (int)lCurTime);
                // __timezone returns a pointer to the runtime's timezone offset, which is
                // dereferenced and written as-is.
                int* timezone = DLLMethods.__timezone();
                xmlHelper.SetAttribute("timezone", (*timezone));
                // Clears .NET's cached zone data so that TimeZoneInfo.Local is re-read and agrees
                // with the refreshed C runtime values.
                System.TimeZoneInfo.ClearCachedData();
                bool isTimeZone = System.TimeZoneInfo.Local.IsDaylightSavingTime(System.DateTime.Now);

                // is_daylight is 1 only when both sources agree: .NET reports daylight saving now
                // in effect and the C runtime's daylight flag equals 1. Either one alone gives 0.
                if (isTimeZone == true && *DLLMethods.__daylight() == 1)
                {
                    xmlHelper.SetAttribute("is_daylight", 1);
                }
                else
                {
                    xmlHelper.SetAttribute("is_daylight", 0);
                }

                xmlHelper.SetAttribute("max_camera_count", user.m_nMaxCamera);
                xmlHelper.SetAttribute("uid", user.m_nUID);

                //포르투칼어 NetCameraClient 체크를 위한 ModelCap Data

                Control.ModelCap modelCap;

                // The ModelCap is optional; with fewer than three entries a default ModelCap is
                // used, so model_cap_count is then the size of its freshly constructed dictionary.
                if (
                    reqObj.m_lstData.Count > 2
                    )
                {
                    // The cast requires index 2 to be a Control.ModelCap, otherwise
                    // InvalidCastException is thrown.
                    modelCap = (Control.ModelCap)reqObj.m_lstData[2];
                }
                else
                {
                    modelCap = new Control.ModelCap();
                }

                // The count is taken from the same ModelCap object that MakeModelCapWXML writes
                // below, so the two stay consistent.
                xmlHelper.SetAttribute("model_cap_count", modelCap.m_dicModelCap.Count);
                // Child nodes are added in a fixed order: MAC list, then TIMEZONE, then model
                // capabilities, then user groups.
                MakeUserMACAddrWXML(xmlHelper, user);
                MakeTimeZoneWXML(xmlHelper, reqObj);

                MakeModelCapWXML(xmlHelper, modelCap);//포르투칼어 NetCameraClient 체크를 위한 ModelCap Data
                MakeLoginUserGroupListWXML(xmlHelper, reqObj);

                // Serializes the finished RES_LOGIN document; nothing is sent for the login until
                // this array is returned.
                return xmlHelper.XmlToArray();
            }
            else if (reqObj.m_lstData[0].GetType() == typeof(Units.User))
            {
                XMLHelper xmlHelper;
                // The plain User branch sends only the UID, without any of the time or capability
                // data of the login branch.
                Units.User user = (Units.User)reqObj.m_lstData[0];
                xmlHelper = new XMLHelper("USER_UID");
                xmlHelper.SetAttribute("uid", user.m_nUID);	    // user uid
                return xmlHelper.XmlToArray();
            }
            // Reached when index 0 is neither a ClientLoginInfo nor a User; callers get null, not
            // an empty packet.
            return null;
        }

        /// <summary>
        /// Adds one MAC child node per stored address under the currently open node; an empty list
        /// adds nothing.
        /// </summary>
        void MakeUserMACAddrWXML(XMLHelper xmlhelper, Units.User user)
        {
            for (int i = 0; i < user.m_lstMACAddress.Count; i++)
            {
                //MAC
                xmlhelper.BeginNode("MAC");						//사용자가 기기에서 사용한 mac 주소 리스트 
                xmlhelper.SetAttribute("mac_addr", user.m_lstMACAddress[i]);
                xmlhelper.EndNode();
            }
        }

        /// <summary>
        /// Writes a TIMEZONE child node from m_lstData[1]; with fewer than two data entries a
        /// default-constructed NIWTimeZoneInfo supplies every field, so the node is always present.
        /// </summary>
        void MakeTimeZoneWXML(XMLHelper xmlhelper, RequestObj reqObj)
        {
            Control.NIWTimeZoneInfo timezone;
            // Index 1 must be a Control.NIWTimeZoneInfo when present, since it is cast directly.
            if (reqObj.m_lstData.Count > 1)
            {
                timezone = (Control.NIWTimeZoneInfo)reqObj.m_lstData[1];
            }
            else
            {
                timezone = new Control.NIWTimeZoneInfo();
            }
            xmlhelper.BeginNode("TIMEZONE");
            xmlhelper.SetAttribute("bias", timezone.m_Bias);
            xmlhelper.SetAttribute("standard_month", timezone.m_StandardMonth);
            xmlhelper.SetAttribute("standard_dayOfweek", timezone.m_StandardDayOfweek);
            xmlhelper.SetAttribute("standard_day", timezone.m_StandardDay);
            xmlhelper.SetAttribute("standard_hour", timezone.m_StandardHour);
            xmlhelper.SetAttribute("standard_bias", timezone.m_StandardBias);
            xmlhelper.SetAttribute("daylight_month", timezone.m_DaylightMonth);
            xmlhelper.SetAttribute("daylight_dayOfweek", timezone.m_DaylightDayOfweek);
            xmlhelper.SetAttribute("daylight_day", timezone.m_DaylightDay);
            xmlhelper.SetAttribute("daylight_hour", timezone.m_DaylightHour);
            xmlhelper.SetAttribute("daylight_bias", timezone.m_DaylightBias);
            xmlhelper.EndNode();
        }

        //WXML Process
        byte[] ConvertDiskListToWXMLPacket(RequestObj reqObj)
        {
            XMLHelper xmlHelper;
            Units.StorageServer storage = (Units.StorageServer)reqObj.m_lstData[0];
            xmlHelper = new XMLHelper("DISK_INFO_LIST");

            // The DISK_INFO_LIST document holds the formatted local and iSCSI disks first, then
            // one CAMERA_RECV_BITRATE_INFO per camera slot with a nonzero bitrate.
            MakeDiskListWXML(xmlHelper, storage);
            MakeCameraRecvBitrateListWXML(xmlHelper, storage);

            return xmlHelper.XmlToArray();
        }

        /// <summary>
        /// Produces CAMERA_REC_EXP_HOUR_INFO_LIST; only slots whose camera UID and expiration hour
        /// are both nonzero appear in it.
        /// </summary>
        byte[] ConvertCameraRecHourListToWXMLPacket(RequestObj reqObj)
        {
            XMLHelper xmlHelper;
            Units.StorageServer storage = (Units.StorageServer)reqObj.m_lstData[0];
            xmlHelper = new XMLHelper("CAMERA_REC_EXP_HOUR_INFO_LIST");
            MakeCameraRecHourListWXML(xmlHelper, storage);
            return xmlHelper.XmlToArray();
        }

        /// <summary>
        /// Unlike MakeStorageWXML, this writes only base attributes, basic storage fields, peer
        /// addresses and activated cameras, with no disks, record, network, system or NTP nodes.
        /// </summary>
        byte[] ConvertStorageBasicToWXMLPacket(RequestObj reqObj)
        {
            XMLHelper xmlHelper;
            Units.StorageServer storage = (Units.StorageServer)reqObj.m_lstData[0];
            xmlHelper = new XMLHelper("NVR");
            AddBaseUnitAttribute(xmlHelper, storage);
            MakeStorageBasicWXML(xmlHelper, storage);
            return xmlHelper.XmlToArray();
        }

        /// <summary>
        /// Expects a Control.DiskInfo at index 0 and writes one DISK_INFO node under an NVR root.
        /// </summary>
        byte[] ConvertStorageDiskAllocToWXMLPacket(RequestObj reqObj)
        {
            XMLHelper xmlHelper;
            Control.DiskInfo disk = (Control.DiskInfo)(reqObj.m_lstData[0]);
            xmlHelper = new XMLHelper("NVR");
            MakeDiskInfoWXML(xmlHelper, disk);
            return xmlHelper.XmlToArray();
        }

        /// <summary>
        /// Expects a Control.NetworkDiskInfo at index 0 and writes its NAS settings, including both
        /// stored passwords, as attributes on the NAS root itself.
        /// </summary>
        byte[] ConvertNetworkDiskInfoToWXMLPacket(RequestObj reqObj)
        {
            XMLHelper xmlHelper;
            Control.NetworkDiskInfo disk = (Control.NetworkDiskInfo)(reqObj.m_lstData[0]);
            xmlHelper = new XMLHelper("NAS");
            // The type attribute is the NIV_DISKINFO enum value cast to byte.
            xmlHelper.SetAttribute("type", (byte)CommonLib.UNIT_TYPE.NIV_DISKINFO);
            xmlHelper.SetAttribute("nas_path", disk.nas_path);
            xmlHelper.SetAttribute("nas_id", disk.nas_id);
            xmlHelper.SetAttribute("nas_pw", disk.nas_pw);
            xmlHelper.SetAttribute("windows_id", disk.windows_id);
            xmlHelper.SetAttribute("windows_pw", disk.windows_pw);
            xmlHelper.SetAttribute("retry_time", disk.retry_time);
            xmlHelper.SetAttribute("retry_count", disk.retry_count);
            return xmlHelper.XmlToArray();
        }
        /// <summary>
        /// The storage UID comes from the request, not from the record object, because RecordInfo
        /// is sent without its owning server.
        /// </summary>
        byte[] ConvertStorageRecordToWXMLPacket(RequestObj reqObj)
        {
            XMLHelper xmlHelper;
            Control.RecordInfo record = (Control.RecordInfo)(reqObj.m_lstData[0]);
            xmlHelper = new XMLHelper("NVR");
            MakeRecordInfoWXML(xmlHelper, record, (int)reqObj.m_nStorageUID);
            return xmlHelper.XmlToArray();
        }

        /// <summary>
        /// Uses the storage server's own UID for the NETWORK_INFO node; MakeNetworkInfoWXML reads
        /// NIC entries 0 and 1 directly, so the server's NIC list must hold at least two.
        /// </summary>
        byte[] ConvertStorageNetworkToWXMLPacket(RequestObj reqObj)
        {
            XMLHelper xmlHelper;
            Units.StorageServer storage = (Units.StorageServer)reqObj.m_lstData[0];
            xmlHelper = new XMLHelper("NVR");

            MakeNetworkInfoWXML(xmlHelper, storage.m_NetworkInfo, (int)storage.m_nUID);
            return xmlHelper.XmlToArray();
        }

        /// <summary>
        /// Sends the record settings followed by the same set of formatted local and iSCSI disks
        /// that GetBodyLength counts for a storage server.
        /// </summary>
        byte[] ConvertStorageDiskRecordToWXMLPacket(RequestObj reqObj)
        {
            XMLHelper xmlHelper;
            Units.StorageServer storage = (Units.StorageServer)reqObj.m_lstData[0];
            xmlHelper = new XMLHelper("NVR");

            MakeRecordInfoWXML(xmlHelper, storage.m_RecordInfo, (int)storage.m_nUID);

            for (int i = 0; i < storage.m_lstDiskInfo.Count; i++)
            {
                if (storage.m_lstDiskInfo[i].m_nDriveType == DRIVE_TYPE.LOCAL ||
                    storage.m_lstDiskInfo[i].m_nDriveType == DRIVE_TYPE.ISCSI)
                {
                    if (storage.m_lstDiskInfo[i].m_nFormatStatus == FORMAT_STATUS.YES)
                    {
                        MakeDiskInfoWXML(xmlHelper, storage.m_lstDiskInfo[i]);
                    }
                }
            }
            return xmlHelper.XmlToArray();
        }

        /// <summary>
        /// Wraps the server's SYSTEM_SETTING node in an NVR root; the system-setting writer also
        /// strips NUL characters from the Windows logon fields of the configuration object it is
        /// given.
        /// </summary>
        byte[] ConvertSystemSettingToWXMLPacket(RequestObj reqObj)
        {
            XMLHelper xmlHelper;
            Units.StorageServer storage = (Units.StorageServer)reqObj.m_lstData[0];
            xmlHelper = new XMLHelper("NVR");
            MakeSystemSettingInfoWXML(xmlHelper, storage.m_SystemCfg, (int)storage.m_nUID);
            return xmlHelper.XmlToArray();
        }

        /// <summary>
        /// Every entry in m_lstData must be a Control.CameraVideoInfo; each one becomes a
        /// VIDEO_SETTING node, and an empty list yields a VIDEO_INFO root with no children.
        /// </summary>
        byte[] ConvertVideoInfoToWXMLPacket(RequestObj reqObj)
        {
            XMLHelper xmlHelper = new XMLHelper("VIDEO_INFO");

            foreach (object obj in reqObj.m_lstData)
            {
                Control.CameraVideoInfo videoInfo = (Control.CameraVideoInfo)obj;
                xmlHelper.BeginNode("VIDEO_SETTING");
                xmlHelper.SetAttribute("uid", videoInfo.m_nUID);
                xmlHelper.SetAttribute("changed_type", (uint)videoInfo.m_ChangedType);
                xmlHelper.SetAttribute("codec_type", GetCodecType(videoInfo.m_CodecType));
                xmlHelper.SetAttribute("quality", (byte)videoInfo.m_Quality);
                xmlHelper.SetAttribute("compression", (byte)videoInfo.m_Compression);
                xmlHelper.SetAttribute("frame_rate", (uint)videoInfo.m_FrameRate);
                xmlHelper.SetAttribute("resolution_width", videoInfo.m_Resolution.m_nWidth);
                xmlHelper.SetAttribute("resolution_height", videoInfo.m_Resolution.m_nHeight);
                xmlHelper.EndNode();
            }

            return xmlHelper.XmlToArray();
        }

        /// <summary>
        /// Builds an NVR root holding one NTP node for the storage server at index 0.
        /// </summary>
        byte[] ConvertNTPToWXMLPacket(RequestObj reqObj)			//base 단위 객체를 뽑는다.
        {
            XMLHelper xmlHelper;

            Units.StorageServer storage = (Units.StorageServer)reqObj.m_lstData[0];
            xmlHelper = new XMLHelper("NVR");							//storage server이므로 NVR
            MakeNTPInfoWXML(xmlHelper, storage);
            return xmlHelper.XmlToArray();
        }

        /// <summary>
        /// SSL settings are written as attributes of the SSL_CONFIG root, including a host name
        /// read from configuration at build time.
        /// </summary>
        byte[] ConvertSSLConfigToWXMLPacket(RequestObj reqObj)			//base 단위 객체를 뽑는다.
        {
            XMLHelper xmlHelper;
            Units.SSLConfig sslConfig = (Units.SSLConfig)reqObj.m_lstData[0];
            xmlHelper = new XMLHelper("SSL_CONFIG");
            MakeSSLConfigInfoWXML(xmlHelper, sslConfig);
            return xmlHelper.XmlToArray();
        }

        /// <summary>
        /// Describes an export file by OID, name and size; the file content itself is sent by
        /// ConvertCfgExportFileToPacket.
        /// </summary>
        byte[] ConvertCfgExportToWXMLPacket(RequestObj reqObj)			//base 단위 객체를 뽑는다.
        {
            XMLHelper xmlHelper;
            Control.CfgExport cfgExport = (Control.CfgExport)reqObj.m_lstData[0];
            xmlHelper = new XMLHelper("CONFIG_EXPORT");
            MakeCfgExportWXML(xmlHelper, cfgExport);
            return xmlHelper.XmlToArray();
        }

        /// <summary>
        /// Returns the exported configuration file as raw bytes, not XML. The buffer is sized from
        /// m_nFileSize before the file is checked, so a missing file still returns a zero-filled
        /// array of that size, with the request's result code set to FILE_NOT_FOUND.
        /// </summary>
        byte[] ConvertCfgExportFileToPacket(RequestObj reqObj)
        {
            byte[] buf;
            Control.CfgExport cfgExport = (Control.CfgExport)reqObj.m_lstData[0];
            // A negative m_nFileSize makes the array allocation throw OverflowException.
            buf = new byte[cfgExport.m_nFileSize];
            // A missing file gives no stream, so the else branch sets FILE_NOT_FOUND.
            FileStream fs = File.Exists(cfgExport.m_strFilePath) ? File.OpenRead(cfgExport.m_strFilePath) : null;

            if (fs != null)
            {
                // A single Read call fills the buffer up to m_nFileSize bytes.
                fs.Read(buf, 0, (int)cfgExport.m_nFileSize);
                fs.Close();
                // The file is deleted once read, so a second call for the same export finds no
                // file and reports FILE_NOT_FOUND.
                File.Delete(cfgExport.m_strFilePath);
            }
            else
            {
                reqObj.m_nResCode = RES_CODE.FILE_NOT_FOUND;
            }
            return buf;
        }


        /// <summary>
        /// Import progress comes from reqObj.m_nParam; with no data entries the CONFIG_IMPORT root
        /// is sent without any attributes.
        /// </summary>
        byte[] ConvertCfgImportToWXMLPacket(RequestObj reqObj)
        {
            XMLHelper xmlHelper;

            xmlHelper = new XMLHelper("CONFIG_IMPORT");

            if (reqObj.m_lstData.Count > 0)
            {
                Control.ConfgImport cfgImport = (Control.ConfgImport)reqObj.m_lstData[0];
                MakeCfgImportWXML(xmlHelper, cfgImport, (int)reqObj.m_nParam);
            }

            return xmlHelper.XmlToArray();
        }

        /// <summary>
        /// Writes the timezone fields as attributes on the TIMEZONE_INFO root, with the same names
        /// MakeTimeZoneWXML uses for its child node.
        /// </summary>
        byte[] ConvertTimeZoneInfoToWXMLPacket(RequestObj reqObj)
        {
            XMLHelper xmlHelper;
            Control.NIWTimeZoneInfo TZInfo = (Control.NIWTimeZoneInfo)reqObj.m_lstData[0];
            xmlHelper = new XMLHelper("TIMEZONE_INFO");
            MakeTimeZoneInfoWXML(xmlHelper, TZInfo);
            return xmlHelper.XmlToArray();
        }

        /// <summary>
        /// Returns null when there is no data entry, so callers must handle a missing payload
        /// rather than an empty document.
        /// </summary>
        byte[] ConvertMonitoringSeverInfoToWXMLPacket(RequestObj reqObj)
        {
            if (reqObj.m_lstData.Count == 0)
            {
                return null;
            }

            XMLHelper xmlHelper;
            Control.MonitoringServerInfo serverInfo = (Control.MonitoringServerInfo)reqObj.m_lstData[0];

            xmlHelper = new XMLHelper("MONITORING_SERVER_INFO");
            MakeMonitoringServerInfoWXML(xmlHelper, serverInfo);
            xmlHelper.EndNode();   //<monitoring_server_info>

            return xmlHelper.XmlToArray();
        }

        /// <summary>
        /// Each ConvertXxxToWXML wrapper opens a named node, lets the matching Make method write
        /// into it, and closes it, keeping BeginNode and EndNode paired for the shared helper.
        /// </summary>
        void ConvertRootToWXML(XMLHelper xmlhelper, Units.Unit unit)
        {
            xmlhelper.BeginNode("UNIT");
            AddBaseUnitAttribute(xmlhelper, unit);
            xmlhelper.EndNode();
        }

        /// <summary>
        /// MakeStorageWXML writes the complete server description, including nested disk, record,
        /// network, system and NTP nodes, inside this NVR node.
        /// </summary>
        void ConvertStorageToWXML(XMLHelper xmlhelper, Units.StorageServer storage)
        {
            xmlhelper.BeginNode("NVR");
            MakeStorageWXML(xmlhelper, storage);
            xmlhelper.EndNode();
        }

        void ConvertDeviceToWXML(XMLHelper xmlhelper, Units.Device device)
        {
            xmlhelper.BeginNode("DEVICE");
            MakeDeviceWXML(xmlhelper, device);
            xmlhelper.EndNode();
        }

        /// <summary>
        /// The request type is passed on so a WXML_MINI request leaves out the camera's alarm list.
        /// </summary>
        void ConvertCameraToWXML(XMLHelper xmlhelper, Units.Camera camera, CommonLib.REQ_TYPE reqType)
        {
            xmlhelper.BeginNode("CAMERA");
            MakeCameraWXML(xmlhelper, camera, reqType);
            xmlhelper.EndNode();
        }

        void ConvertAlarmInToWXML(XMLHelper xmlhelper, Units.AlarmIn alarmIn)
        {
            xmlhelper.BeginNode("ALARM_IN");
            MakeAlarmInWXML(xmlhelper, alarmIn);
            xmlhelper.EndNode();
        }

        void ConvertAlarmOutToWXML(XMLHelper xmlhelper, Units.AlarmOut alarmOut)
        {
            xmlhelper.BeginNode("ALARM_OUT");
            MakeAlarmOutWXML(xmlhelper, alarmOut);
            xmlhelper.EndNode();
        }

        void ConvertVideoToWXML(XMLHelper xmlhelper, Units.Video video)
        {
            xmlhelper.BeginNode("VIDEO");
            MakeVideoWXML(xmlhelper, video);
            xmlhelper.EndNode();
        }
        /// <summary>
        /// With WXML_MINI the schedule keeps its eight line counts but omits the SCHEDULE_LINE
        /// children.
        /// </summary>
        void ConvertScheduleToWXML(XMLHelper xmlhelper, Units.ScheduleRecord schedule, CommonLib.REQ_TYPE reqType)
        {
            xmlhelper.BeginNode("SCHEDULE");
            MakeScheduleWXML(xmlhelper, schedule, reqType);
            xmlhelper.EndNode();
        }

        void ConvertHolidayToWXML(XMLHelper xmlhelper, Units.Holiday holiday)
        {
            xmlhelper.BeginNode("HOLIDAY");
            MakeHolidayWXML(xmlhelper, holiday);
            xmlhelper.EndNode();
        }

        void ConvertUserGroupToWXML(XMLHelper xmlhelper, Units.User ug, CommonLib.REQ_TYPE reqType)
        {
            xmlhelper.BeginNode("USER_GROUP");
            MakeUserGroupWXML(xmlhelper, ug, reqType);
            xmlhelper.EndNode();
        }


        void ConvertArchivingScheduleToWXML(XMLHelper xmlhelper, Units.ArchivingSchedule arcSchedule, CommonLib.REQ_TYPE reqType)
        {
            xmlhelper.BeginNode("ARCHIVING_SCHEDULE");
            MakeArchivingScheduleWXML(xmlhelper, arcSchedule, reqType);
            xmlhelper.EndNode();
        }

        /// <summary>
        /// A standalone ARCHIVING_TASK node; tasks inside a schedule get identical content through
        /// MakeArchivingScheduleWXML.
        /// </summary>
        void ConvertArchivingTaskToWXML(XMLHelper xmlhelper, Units.ArchivingTask arcTask, CommonLib.REQ_TYPE reqType)
        {
            xmlhelper.BeginNode("ARCHIVING_TASK");
            MakeArchivingTaskWXML(xmlhelper, arcTask, reqType);
            xmlhelper.EndNode();
        }
        void MakeStorageBasicWXML(XMLHelper xmlhelper, Units.StorageServer storage)
        {
            // storage basic information
            xmlhelper.SetAttribute("oid", storage.m_byteOID);
            // The server mode is passed to SetAttribute as the enum itself rather than a number,
            // unlike most other enum fields here, which are cast first.
            xmlhelper.SetAttribute("server_mode", storage.m_nServerMode);
            xmlhelper.SetAttribute("user_id", storage.m_strUserID);
            xmlhelper.SetAttribute("password", storage.m_strPassword);
            xmlhelper.SetAttribute("storage_remote_port", storage.m_NetworkInfo.m_nStorageRemotePort);
            xmlhelper.SetAttribute("storage_control_port", storage.m_NetworkInfo.m_nStorageControlPort);
            xmlhelper.SetAttribute("storage_media_port", storage.m_NetworkInfo.m_nStorageMediaPort);
            xmlhelper.SetAttribute("master_control_ssl_port", storage.m_NetworkInfo.m_SSLControlMasterPort);
            xmlhelper.SetAttribute("storage_control_ssl_port", storage.m_NetworkInfo.m_SSLControlStoragePort);
            xmlhelper.SetAttribute("storage_media_ssl_port", storage.m_NetworkInfo.m_SSLMediaStoragePort);
            xmlhelper.SetAttribute("version", storage.m_strVersion);
            xmlhelper.SetAttribute("model", storage.m_strModel);
            xmlhelper.SetAttribute("unit_cap", (long)storage.m_nUnitCap);
            xmlhelper.SetAttribute("product_key", storage.m_strLicenseKeyInfo);
            MakeStorageAddrWXML(xmlhelper, storage);
            MakeStorageActivatedCameraListWXML(xmlhelper, storage);
        }
        /// <summary>
        /// Order of output: base attributes, basic fields, then in AP mode the device SP and vendor
        /// nodes, then disks, record, network, system settings and NTP. It writes onto the node
        /// already opened by the caller.
        /// </summary>
        void MakeStorageWXML(XMLHelper xmlhelper, Units.StorageServer storage)
        {
            AddBaseUnitAttribute(xmlhelper, storage);
            MakeStorageBasicWXML(xmlhelper, storage);

            // Device SP and vendor registration nodes are emitted only in AP mode, which
            // GetBodyLength mirrors when it sizes the storage body.
            if (storage.m_nServerMode == CommonLib.SERVER_MODE.AP)
            {
                MakeStorageDeviceSPWXML(xmlhelper, storage);
                MakeStorageVendorWXML(xmlhelper, storage);
            }
            // Only formatted local or iSCSI disks are written by this call.
            MakeDiskListWXML(xmlhelper, storage);
            MakeRecordInfoWXML(xmlhelper, storage.m_RecordInfo, (int)storage.m_nUID);
            MakeNetworkInfoWXML(xmlhelper, storage.m_NetworkInfo, (int)storage.m_nUID);
            MakeSystemSettingInfoWXML(xmlhelper, storage.m_SystemCfg, (int)storage.m_nUID);
            MakeNTPInfoWXML(xmlhelper, storage);
        }

        /// <summary>
        /// One ADDRESS node per peer address, in list order; an empty list writes nothing.
        /// </summary>
        void MakeStorageAddrWXML(XMLHelper xmlhelper, Units.StorageServer storage)
        {
            // address list WXML
            for (int i = 0; i < storage.m_lstPeerAddress.Count; i++)
            {
                xmlhelper.BeginNode("ADDRESS");
                xmlhelper.SetAttribute("address", storage.m_lstPeerAddress[i]);
                xmlhelper.EndNode();
            }
        }

        /// <summary>
        /// Always writes Defines.MAX_CAMERA_TOTAL ACTIVATE_CAMERA nodes, including slots whose UID
        /// is 0, so m_arrActivatedCamUID must be at least that long.
        /// </summary>
        void MakeStorageActivatedCameraListWXML(XMLHelper xmlhelper, Units.StorageServer storage)
        {
            // activated camera list WXML
            for (int i = 0; i < Defines.MAX_CAMERA_TOTAL; i++)
            {
                xmlhelper.BeginNode("ACTIVATE_CAMERA");
                xmlhelper.SetAttribute("camera_activate", storage.m_arrActivatedCamUID[i]);
                xmlhelper.EndNode();

                // Only slots holding a UID above 0 are logged, at the more-info level, so empty
                // slots produce no log lines.
                uint uid = storage.m_arrActivatedCamUID[i];

                if (uid > 0)
                {
                    string debug = string.Format("^^^^^ ResponseManager::MakeStorageActivatedCameraListWXML index[{0}] uid[{1}]", i, uid);
                    Control.NVRUtil.OutputDebugString((int)Control.LOG_LEVEL.LOGLV_MORE_INFO, this, debug);
                }
            }
        }

        /// <summary>
        /// One DEVICE_SP node per registered device ID; each carries the storage UID as its parent.
        /// </summary>
        void MakeStorageDeviceSPWXML(XMLHelper xmlhelper, Units.StorageServer storage)
        {
            // add DeviceSP WXML

            foreach (Control.DeviceID device_id in storage.m_regInfo.m_lstDeviceID)
            {
                xmlhelper.BeginNode("DEVICE_SP");
                xmlhelper.SetAttribute("type", NIW_MSG_TYPE_ID.NIW_WXML_ID_DEVICE_SP);
                // sub_type and device_sp_id carry the same device ID value.
                xmlhelper.SetAttribute("sub_type", device_id.m_nDeviceID);
                xmlhelper.SetAttribute("parent_p_uid", storage.m_nUID);
                xmlhelper.SetAttribute("device_sp_id", device_id.m_nDeviceID);
                xmlhelper.SetAttribute("device_sp_path", device_id.m_strSPPath);
                xmlhelper.EndNode();
            }
        }

        /// <summary>
        /// One VENDOR node per registered vendor, in list order.
        /// </summary>
        void MakeStorageVendorWXML(XMLHelper xmlhelper, Units.StorageServer storage)
        {
            uint nSubCounting = 0;

            foreach (Control.Vendor vendor in storage.m_regInfo.m_lstVendor)
            {
                xmlhelper.BeginNode("VENDOR");
                xmlhelper.SetAttribute("type", NIW_MSG_TYPE_ID.NIW_WXML_ID_VENDOR);
                // sub_type is a running index starting at 0, so the first vendor gets 0, the
                // second 1, and so on, independent of any vendor field.
                xmlhelper.SetAttribute("sub_type", nSubCounting++);
                xmlhelper.SetAttribute("parent_p_uid", storage.m_nUID);
                xmlhelper.SetAttribute("vendor_name", vendor.m_strVendorName);
                xmlhelper.SetAttribute("device_name", vendor.m_strDeviceName);
                xmlhelper.SetAttribute("device_sp_id", vendor.m_nDeviceID);
                xmlhelper.SetAttribute("exist_mac", vendor.m_nExistMAC);
                xmlhelper.SetAttribute("update", vendor.m_nUpdate);
                xmlhelper.SetAttribute("address_type", vendor.m_strAddressType);
                xmlhelper.SetAttribute("ip", vendor.m_strIP);
                xmlhelper.SetAttribute("url", vendor.m_strURL);
                xmlhelper.SetAttribute("quavilor_ddns", vendor.m_strQuavilorDDNS);
                xmlhelper.SetAttribute("ipolis_ddns", vendor.m_striPOLiSDDNS);
                xmlhelper.SetAttribute("support_sunapi", vendor.m_nSupportSUNAPI);
                xmlhelper.EndNode();
            }
        }

        void MakeDiskListWXML(XMLHelper xmlhelper, Units.StorageServer storage)
        {
            // disk list WXML
            for (int i = 0; i < storage.m_lstDiskInfo.Count; i++)
            {
                // Only disks that are both local or iSCSI and formatted are written; every other
                // disk is skipped.
                if (storage.m_lstDiskInfo[i].m_nDriveType == DRIVE_TYPE.LOCAL ||
                    storage.m_lstDiskInfo[i].m_nDriveType == DRIVE_TYPE.ISCSI)
                {
                    if (storage.m_lstDiskInfo[i].m_nFormatStatus == FORMAT_STATUS.YES)
                    {
                        // uid and parent_p_uid are both the disk's storage UID.
                        Control.DiskInfo disk = storage.m_lstDiskInfo[i];
                        xmlhelper.BeginNode("DISK_INFO");
                        xmlhelper.SetAttribute("uid", disk.m_nStorageUID);
                        xmlhelper.SetAttribute("type", NIW_MSG_TYPE_ID.NIW_WXML_ID_DISKINFO);
                        xmlhelper.SetAttribute("parent_p_uid", disk.m_nStorageUID);
                        xmlhelper.SetAttribute("event_type", EVENT_TYPE.NONE);
                        // sub_type is the first character of the disk name, so the name must be
                        // non-empty or Substring throws ArgumentOutOfRangeException.
                        xmlhelper.SetAttribute("sub_type", disk.m_strName.Substring(0, 1));
                        xmlhelper.SetAttribute("disk_type", (byte)disk.m_nDriveType);
                        xmlhelper.SetAttribute("disk_name", disk.m_strName);
                        // Shifting right by 20 divides by 1,048,576, then the result is cast to
                        // uint. Example: 3,221,225,472 becomes 3072.
                        xmlhelper.SetAttribute("free_space", (uint)(disk.m_nFreeSpace >> 20));
                        xmlhelper.SetAttribute("used_space", (uint)(disk.m_nUsedSpace >> 20));
                        xmlhelper.SetAttribute("total_space", (uint)(disk.m_nTotalSpace >> 20));
                        xmlhelper.SetAttribute("disk_status", (byte)disk.m_nDiskStatus);
                        xmlhelper.SetAttribute("write_bandwidth", disk.m_nWriteBandwidth);
                        xmlhelper.SetAttribute("display_option", (uint)disk.m_nDisplayOption);
                        if (disk.m_nDriveType == CommonLib.DRIVE_TYPE.NETWORK)
                        {                            
                            Control.NetworkDiskInfo ndi = (Control.NetworkDiskInfo)disk;
                            xmlhelper.SetAttribute("nas_path", ndi.nas_path);
                            xmlhelper.SetAttribute("nas_id", ndi.nas_id);
                            xmlhelper.SetAttribute("nas_pw", ndi.nas_pw);
                            xmlhelper.SetAttribute("windows_id", ndi.windows_id);
                            xmlhelper.SetAttribute("windows_pw",ndi.windows_pw);
                            xmlhelper.SetAttribute("retry_time", ndi.retry_time);
                            xmlhelper.SetAttribute("retry_count", ndi.retry_count);
                        }
                        xmlhelper.EndNode();
                    }
                }
            }
        }


        void MakeCameraRecvBitrateListWXML(XMLHelper xmlhelper, Units.StorageServer storage)
        {
            //m_arrActivatedCamRecHour Array Count is CommonLib.Defines.MAX_CAMERA_TOTAL = 512
            for (int i = 0; i < storage.m_arrActivatedCamBitrate.Length; i++)
            {
                // Walks the bitrate array and reads the UID array at the same index, so the UID
                // array must be at least as long as the bitrate array.
                uint bitrate = storage.m_arrActivatedCamBitrate[i];

                // Only slots with a bitrate above 0 produce a node; the UID is not checked, so a
                // slot with a bitrate and UID 0 is still written.
                if (bitrate > 0)
                {
                    uint uid = storage.m_arrActivatedCamUID[i];

                    xmlhelper.BeginNode("CAMERA_RECV_BITRATE_INFO");
                    xmlhelper.SetAttribute("uid", uid);
                    xmlhelper.SetAttribute("type", (UNIT_TYPE)NIW_MSG_TYPE_ID.NIW_WXML_ID_CAMERA_RECV_BITRATE_INFO);
                    xmlhelper.SetAttribute("bitrate", bitrate);
                    xmlhelper.EndNode();
                }
            }
        }

        void MakeCameraRecHourListWXML(XMLHelper xmlhelper, Units.StorageServer storage)
        {
            //m_arrActivatedCamRecHour Array Count is CommonLib.Defines.MAX_CAMERA_TOTAL = 512
            for (int i = 0; i < storage.m_arrActivatedCamRecHour.Length; i++)
            {
                // Unlike the bitrate list, both the camera UID and the hour must be nonzero for a
                // slot to be written.
                uint camUID = storage.m_arrActivatedCamUID[i];

                if (camUID > 0)
                {
                    uint hour = storage.m_arrActivatedCamRecHour[i];

                    if (hour > 0)
                    {
                        xmlhelper.BeginNode("CAMERA_REC_EXP_HOUR_INFO");
                        xmlhelper.SetAttribute("uid", camUID);
                        xmlhelper.SetAttribute("type", (UNIT_TYPE)NIW_MSG_TYPE_ID.NIW_WXML_ID_CAMERA_REC_EXPIRATION_HOUR_INFO);
                        xmlhelper.SetAttribute("hour", hour);
                        xmlhelper.EndNode();
                    }
                }
            }
        }

        /// <summary>
        /// Writes device attributes onto the node opened by the caller; version goes through
        /// SetAttributeEx while the other fields use SetAttribute.
        /// </summary>
        void MakeDeviceWXML(XMLHelper xmlhelper, Units.Device device)
        {
            // device
            AddBaseUnitAttribute(xmlhelper, device);
            xmlhelper.SetAttribute("oid", device.m_byteOID);
            xmlhelper.SetAttribute("unit_cap", (long)device.m_nUnitCap);
            xmlhelper.SetAttribute("vendor_name", device.m_strVendorName);
            xmlhelper.SetAttribute("model_name", device.m_strModelName);
            xmlhelper.SetAttributeEx("version", device.m_strVersion);
            xmlhelper.SetAttribute("addr_type", (byte)device.m_nAddressType);
            xmlhelper.SetAttribute("mac_addr", device.m_strMACAddress);
            xmlhelper.SetAttribute("address", device.m_strAddress);
            xmlhelper.SetAttribute("device_port", device.m_nDevicePort);
            xmlhelper.SetAttribute("http_port", device.m_nHttpPort);
            xmlhelper.SetAttribute("user_id", device.m_strUserID);
            xmlhelper.SetAttribute("password", device.m_strPassword);
            xmlhelper.SetAttribute("ddns_id", device.m_strDDNSID);
            xmlhelper.SetAttribute("enc", (byte)device.m_nEnc);
            xmlhelper.SetAttribute("priority", (byte)device.m_nPriority);
            xmlhelper.SetAttribute("display_name", device.m_strDisplayName);
            xmlhelper.SetAttribute("protocol_type", device.m_nProtocolType);
            xmlhelper.SetAttribute("remote_name", device.m_strRemoteName);
            xmlhelper.SetAttribute("device_protocol_type", device.m_nDeviceProtocolType);
            xmlhelper.SetAttribute("ip_address", device.m_strIPAddress);
            xmlhelper.SetAttribute("setup_uri", device.m_strSetupUri);
        }

        void MakeCameraWXML(XMLHelper xmlhelper, Units.Camera camera, CommonLib.REQ_TYPE reqType)
        {
            // camera
            AddBaseUnitAttribute(xmlhelper, camera);
            // Writes the camera's attributes onto the open CAMERA node. Boolean and enum fields
            // are cast to byte or sbyte before writing; the alarm list is appended at the end
            // unless the request is WXML_MINI.
            xmlhelper.SetAttribute("status", camera.m_nStatus);
            xmlhelper.SetAttribute("oid", camera.m_byteOID);
            xmlhelper.SetAttribute("noid", camera.m_byteRemoteOID);
            xmlhelper.SetAttribute("unit_cap", (long)camera.m_nUnitCap);
            xmlhelper.SetAttribute("ptz_cap", (byte)camera.m_nPtzCap);
            xmlhelper.SetAttribute("play_cap", (byte)camera.m_nPlayCap);
            xmlhelper.SetAttribute("speed_cap", (byte)camera.m_nSpeedCap);
            xmlhelper.SetAttribute("speedslow_cap", (byte)camera.m_nSpeedSlowCap);
            xmlhelper.SetAttribute("video_on", (byte)camera.m_bVideoOn);
            xmlhelper.SetAttribute("audio_on", (byte)camera.m_bAudioOn);
            xmlhelper.SetAttribute("covert_on", (byte)camera.m_bCovert);
            xmlhelper.SetAttribute("audio_rec_on", (byte)camera.m_bAudioRecOn);
            xmlhelper.SetAttribute("schedule_uid", camera.m_Record.m_nScheduleUID);
            xmlhelper.SetAttribute("rec_type", (byte)camera.m_Record.m_nRecType);
            xmlhelper.SetAttribute("is_start_manual", (sbyte)(camera.m_Record.m_isStartManual == true ? 1 : 0));
            xmlhelper.SetAttribute("motion_pre", camera.m_Record.m_nMotionPreRecTime);
            xmlhelper.SetAttribute("motion_post", camera.m_Record.m_nMotionPostRecTime);
            xmlhelper.SetAttribute("alarm_pre", camera.m_Record.m_nAlarmPreRecTime);
            xmlhelper.SetAttribute("alarm_post", camera.m_Record.m_nAlarmPostRecTime);
            xmlhelper.SetAttribute("vloss_pre", camera.m_Record.m_nVlossPreRecTime);
            xmlhelper.SetAttribute("iv_pre", camera.m_Record.m_nIVPreRecTime);
            xmlhelper.SetAttribute("iv_post", camera.m_Record.m_nIVPostRecTime);
            xmlhelper.SetAttribute("audio_pre", camera.m_Record.m_nAudioPreRecTime);
            xmlhelper.SetAttribute("audio_post", camera.m_Record.m_nAudioPostRecTime);
            xmlhelper.SetAttribute("usable_alarm_in_count", camera.m_lstLinkedAlarmInUID.Count);
            xmlhelper.SetAttribute("event_duration", camera.m_nEventDuration);
            xmlhelper.SetAttribute("video_source_count", camera.m_nVideoSourceCount);
            xmlhelper.SetAttribute("live_video_source", (int)camera.m_LiveVideoSource);
            xmlhelper.SetAttribute("live_video_source2", (int)camera.m_LiveVideoSource2);
            xmlhelper.SetAttribute("record_video_source", (int)camera.m_RecordVideoSource);
            xmlhelper.SetAttribute("record_video_source2", (int)camera.m_RecordVideoSource2);
            xmlhelper.SetAttribute("event_recording_profile_on", (int)camera.m_nEventRecordingProfileOn);
            xmlhelper.SetAttribute("mobile_video_source", (int)camera.m_MobileVideoSource);

            // CodecId 1 정보
            xmlhelper.SetAttribute("normal_resolution", (byte)camera.m_NormalCamResolution);
            // Normal resolution, quality and frame rate are cast to byte.
            xmlhelper.SetAttribute("normal_quality", (byte)camera.m_NormalCamQuality);
            xmlhelper.SetAttribute("normal_framerate", (byte)camera.m_NormalCamFrameRate);
            xmlhelper.SetAttribute("resolution_cap", camera.m_nResolutionCap);
            xmlhelper.SetAttribute("framerate_cap", camera.m_nFrameRateCap);
            xmlhelper.SetAttribute("quality_cap", camera.m_nQualityCap);
            xmlhelper.SetAttribute("normal_rec_frame_type", (byte)camera.m_Record.m_NormalRecFrameType);
            xmlhelper.SetAttribute("normal_rec_fps", camera.m_Record.m_NormalRecFPS);
            xmlhelper.SetAttribute("event_rec_frame_type", (byte)camera.m_Record.m_EventRecFrameType);     // 이벤트 녹화 표시
            xmlhelper.SetAttribute("event_rec_fps", camera.m_Record.m_EventRecFPS);
            xmlhelper.SetAttribute("normal_rec_max_frame_type", (byte)camera.m_Record.m_NormalMaxRecFrameType);
            xmlhelper.SetAttribute("normal_rec_max_fps", camera.m_Record.m_NormalMaxRecFPS);
            xmlhelper.SetAttribute("event_rec_max_frame_type", (byte)camera.m_Record.m_EventMaxRecFrameType);     // 이벤트 녹화 표시
            xmlhelper.SetAttribute("event_rec_max_fps", camera.m_Record.m_EventMaxRecFPS);
            xmlhelper.SetAttribute("disk", (int)camera.m_Record.m_RecDisk);
            xmlhelper.SetAttribute("is_activated", (sbyte)camera.m_bActivated);
            xmlhelper.SetAttribute("activate_index", camera.m_nActivationIndex);
            xmlhelper.SetAttribute("video_codec", GetCodecType(camera.m_nVideoCodec));
            xmlhelper.SetAttribute("audio_codec", GetCodecType(camera.m_nAudioDecoder));
            xmlhelper.SetAttribute("audio_encoder", GetCodecType(camera.m_nAudioEncoder));
            xmlhelper.SetAttribute("talk_sample_rate", camera.m_nTalkSampleRate);
            xmlhelper.SetAttribute("talk_bits_per_sample", (int)camera.m_nTalkBitsPerSample);
            xmlhelper.SetAttribute("talk_channel", (int)camera.m_nTalkChannel);
            xmlhelper.SetAttribute("talk_frame_size", camera.m_nTalkFrameSize);
            xmlhelper.SetAttribute("schedule_remote_backup_uid", camera.m_nScheduleRemoteBackupUID);
            xmlhelper.SetAttribute("rec_autodel_duration", camera.m_Record.m_nAutoRemoveDay);

            // remote_name is set from the camera's own name, and remote_model is always an empty
            // string.
            xmlhelper.SetAttributeEx("remote_name", camera.m_strName);
            xmlhelper.SetAttribute("remote_model", "");
            xmlhelper.SetAttribute("current_disk", camera.m_Record.m_CurrRecDisk);
            xmlhelper.SetAttribute("archive_disk", camera.m_Archive.m_ArchiveDisk);
            xmlhelper.SetAttribute("edge_storage_backup_on", (byte)camera.m_bAutoRecoveryBackupOn);
            xmlhelper.SetAttribute("current_disk_write_bandwidth", camera.m_Record.m_nCurrRecDiskWriteBandwidth);
            xmlhelper.SetAttribute("rec_encrypt_on", (byte)camera.m_bRecEncryptOn);

            // The alarm list is the only part omitted in WXML_MINI mode; all attributes above are
            // written in both modes.
            if (reqType != CommonLib.REQ_TYPE.WXML_MINI)
            {
                MakeCameraAlarmListWXML(xmlhelper, camera);
            }
        }

        void MakeAlarmInWXML(XMLHelper xmlhelper, Units.AlarmIn alarmIn)
        {
            // alarm in
            AddBaseUnitAttribute(xmlhelper, alarmIn);
            // The preset is written as a short.
            xmlhelper.SetAttribute("oid", alarmIn.m_byteOID);
            xmlhelper.SetAttribute("unit_cap", (long)alarmIn.m_nUnitCap);
            xmlhelper.SetAttribute("preset", (short)alarmIn.m_nPreset);
        }

        void MakeAlarmOutWXML(XMLHelper xmlhelper, Units.AlarmOut alarmOut)
        {
            // alarm out
            AddBaseUnitAttribute(xmlhelper, alarmOut);
            xmlhelper.SetAttribute("oid", alarmOut.m_byteOID);
            xmlhelper.SetAttribute("unit_cap", (long)alarmOut.m_nUnitCap);
            xmlhelper.SetAttribute("event_status", alarmOut.m_nEventStatus);
            xmlhelper.SetAttribute("is_activated", alarmOut.m_bActivated);
            xmlhelper.SetAttribute("activation_index", alarmOut.m_nActivationIndex);
        }

        void MakeVideoWXML(XMLHelper xmlhelper, Units.Video video)
        {
            // video
            AddBaseUnitAttribute(xmlhelper, video);
            // Video attributes are followed by one VIDEO_INFO child and then any fisheye submenu
            // nodes, in that order.
            xmlhelper.SetAttribute("oid", video.m_byteOID);
            xmlhelper.SetAttribute("unit_cap", (long)video.m_nUnitCap);
            // video_info_size uses the same rule as the CAMERA case in GetBodyLength before its
            // extra 157 bytes: 33 plus 32 per resolution of the current codec.
            xmlhelper.SetAttribute("video_info_size", GetVideoInfoSize(video.m_VideoGetInfo, video.m_nUnitCap));
            xmlhelper.SetAttribute("fisheye_lens_type", (int)video.m_nFisheyeLensType);
            xmlhelper.SetAttribute("fisheye_lens_location", (int)video.m_nFisheyeLensLocation);
            xmlhelper.SetAttribute("fisheye_view_mode", (int)video.m_nFisheyeViewMode);
            MakeVideoInfoListWXML(xmlhelper, video);
            MakeFisheyeSubmenuWXML(xmlhelper, video);
        }

        void MakeVideoInfoListWXML(XMLHelper xmlhelper, Units.Video video)
        {
            // Always opens one VIDEO_INFO node, even when there is no codec to describe;
            // codec_count and current_codec_id are cast to byte.
            Control.VideoGetInfo videoGetInfo = video.m_VideoGetInfo;
            xmlhelper.BeginNode("VIDEO_INFO");
            xmlhelper.SetAttribute("codec_count", (byte)videoGetInfo.m_nCodecCount);
            xmlhelper.SetAttribute("current_codec_id", (byte)videoGetInfo.m_nCurrentCodecID);

            if (videoGetInfo.m_lstCodecInfo.Count > 0)
            {
                // Codec IDs are 1-based, so ID n reads list index n - 1; ID 0 gives index -1 and
                // is rejected by the next check.
                int index = videoGetInfo.m_nCurrentCodecID - 1;
                // Out-of-range IDs leave VIDEO_INFO without a CODEC_INFO child, matching
                // GetVideoInfoSize, which then counts only 33 bytes.
                if (index > -1 && videoGetInfo.m_lstCodecInfo.Count > index)
                {
                    Control.CodecInfo codecInfo = videoGetInfo.m_lstCodecInfo[index];
                    MakeCodecInfoListWXML(xmlhelper, codecInfo, video.m_nUnitCap);
                }
            }

            xmlhelper.EndNode();
        }

        /// <summary>
        /// One FISHEYE_SUBMENU node per entry with index, type, pan, tilt and zoom; an empty list
        /// adds nothing.
        /// </summary>
        void MakeFisheyeSubmenuWXML(XMLHelper xmlhelper, Units.Video video)
        {
            if (video.m_lstFishEyeSubMemu.Count > 0)
            {
                for (int i = 0; i < video.m_lstFishEyeSubMemu.Count; i++)
                {
                    xmlhelper.BeginNode("FISHEYE_SUBMENU");
                    xmlhelper.SetAttribute("index", video.m_lstFishEyeSubMemu[i].m_nIndex);
                    xmlhelper.SetAttribute("type", (int)video.m_lstFishEyeSubMemu[i].m_nType);
                    xmlhelper.SetAttribute("pan", video.m_lstFishEyeSubMemu[i].m_fPan);
                    xmlhelper.SetAttribute("tilt", video.m_lstFishEyeSubMemu[i].m_fTilt);
                    xmlhelper.SetAttribute("zoom", video.m_lstFishEyeSubMemu[i].m_fZoom);
                    xmlhelper.EndNode();
                }
            }
        }

        void MakeCodecInfoListWXML(XMLHelper xmlhelper, Control.CodecInfo codecInfo, UNIT_CAP unitCap)
        {
            // Writes one CODEC_INFO node with its settings, then RESOLUTION, FRAMERATE and
            // SENSOR_RESOLUTION children in that order, and closes it.
            xmlhelper.BeginNode("CODEC_INFO");
            xmlhelper.SetAttribute("codec_id", (byte)codecInfo.m_nCodecID);
            xmlhelper.SetAttribute("changed_Item", (byte)codecInfo.m_ChangedType);
            xmlhelper.SetAttribute("codec_type", GetCodecType(codecInfo.m_CodecType));
            xmlhelper.SetAttribute("quality_count", (byte)codecInfo.m_nQualityCount);
            xmlhelper.SetAttribute("quality_value", (byte)codecInfo.m_nQualityValue);
            xmlhelper.SetAttribute("compression_count", (byte)codecInfo.m_nCompressionCount);
            xmlhelper.SetAttribute("compression_value", (byte)codecInfo.m_nCompressionValue);

            // When the unit capability has either the VMAX or the VMANAGER flag, the stored frame
            // rate value is sent directly. Otherwise the value is treated as a 1-based index into
            // the codec's frame rate list.
            if (((Int64)unitCap & Defines.UCAP_SUPPORT_VMAX)
                    == Defines.UCAP_SUPPORT_VMAX)
            {
                xmlhelper.SetAttribute("frame_rate_value", (uint)codecInfo.m_nFrameRateValue);                
            }
            else if (((Int64)unitCap & Defines.UCAP_SUPPORT_VMANAGER)
                     == Defines.UCAP_SUPPORT_VMANAGER)
            {
                xmlhelper.SetAttribute("frame_rate_value", (uint)codecInfo.m_nFrameRateValue);
            }
            else
            {
                // Example: value 3 with list [30, 25, 15, 10] gives index 2, and frame_rate_value
                // becomes 15.
                int index = codecInfo.m_nFrameRateValue - 1;

                // A value of 0 or one past the list end counts as invalid and triggers the lookup
                // of the 15 fps entry.
                if (index < 0 || (codecInfo.m_lstFrameRateInfo.Count < (index + 1)))
                {
                    // The replacement index comes from GetDevRefreshRateIndex for FPS_15 over the
                    // same list.
                    index = CommonUtil.Utility.GetDevRefreshRateIndex(CommonLib.FRAMERATE_TYPE.FPS_15, codecInfo.m_lstFrameRateInfo);
                }

                // Whenever the list is longer than the chosen index, the entry at that index is
                // sent; otherwise the general default frame rate is used.
                if (codecInfo.m_lstFrameRateInfo.Count > index)
                {
                    xmlhelper.SetAttribute("frame_rate_value", (uint)codecInfo.m_lstFrameRateInfo[index]);
                }
                else
                {
                    xmlhelper.SetAttribute("frame_rate_value", (uint)Defines.GENERAL_FRAMERATE);
                }
            }

            xmlhelper.SetAttribute("bitrate_control_count", (byte)codecInfo.m_nBitrateControlCount);
            xmlhelper.SetAttribute("bitrate_control_value", (byte)codecInfo.m_BitrateControlValue);
            xmlhelper.SetAttribute("bitrate_value", codecInfo.m_nBitrateValue);
            xmlhelper.SetAttribute("gop_size_min", (byte)codecInfo.m_nGOPSizeMin);
            xmlhelper.SetAttribute("gop_size_max", (byte)codecInfo.m_nGOPSizeMax);
            xmlhelper.SetAttribute("gop_size_value", (byte)codecInfo.m_nGOPSizeValue);
            xmlhelper.SetAttribute("resolution_info_count", (byte)codecInfo.m_nResolutionCount);
            xmlhelper.SetAttribute("resolution_info_value", (byte)codecInfo.m_nResolutionValue);
            xmlhelper.SetAttribute("profile_mode", (int)codecInfo.m_ProfileMode);
            // The three child lists follow the scalar attributes so that they nest inside
            // CODEC_INFO before it is closed.
            MakeResolutionListWXML(xmlhelper, codecInfo, unitCap);
            MakeFramerateListWXML(xmlhelper, codecInfo);
            MakeSensorResolutionWXML(xmlhelper, codecInfo, unitCap);
            xmlhelper.EndNode();
        }

        /// <summary>
        /// Writes m_nFrameRateCount FRAMERATE nodes from the list, so the list must hold at least
        /// that many entries; a count of 0 or less writes none.
        /// </summary>
        void MakeFramerateListWXML(XMLHelper xmlhelper, Control.CodecInfo codecInfo)
        {
            if (0 < codecInfo.m_nFrameRateCount)
            {
                for (int i = 0; i < codecInfo.m_nFrameRateCount; i++)
                {
                    xmlhelper.BeginNode("FRAMERATE");
                    xmlhelper.SetAttribute("framerate", codecInfo.m_lstFrameRateInfo[i]);
                    xmlhelper.EndNode();
                }
            }
        }

        /// <summary>
        /// One RESOLUTION node per counted resolution, so m_lstResolutionInfo must hold at least
        /// m_nResolutionCount entries.
        /// </summary>
        void MakeResolutionListWXML(XMLHelper xmlhelper, Control.CodecInfo codecInfo, UNIT_CAP unitCap)
        {
            if (0 < codecInfo.m_nResolutionCount)
            {
                for (int i = 0; i < codecInfo.m_nResolutionCount; i++)
                {
                    xmlhelper.BeginNode("RESOLUTION");
                    xmlhelper.SetAttribute("width", codecInfo.m_lstResolutionInfo[i].m_nWidth);
                    xmlhelper.SetAttribute("height", codecInfo.m_lstResolutionInfo[i].m_nHeight);

                    // [#30637] VMAX 연동되는 카메라의 최대 프레임 제한 수정
                    if (((Int64)unitCap & Defines.UCAP_SUPPORT_VMAX)
                    == Defines.UCAP_SUPPORT_VMAX)
                    {
                        // Under VMAX or VMANAGER capability, each resolution reports its own
                        // stored maximum frame rate.
                        xmlhelper.SetAttribute("framerate_max", codecInfo.m_lstResolutionInfo[i].m_nMaxFramerate);
                    }
                    else if (((Int64)unitCap & Defines.UCAP_SUPPORT_VMANAGER)
                        == Defines.UCAP_SUPPORT_VMANAGER)
                    {
                        xmlhelper.SetAttribute("framerate_max", codecInfo.m_lstResolutionInfo[i].m_nMaxFramerate);
                    }
                    else
                    {
                        // Without those flags, every resolution reports the same value: the
                        // largest entry in the codec's frame rate list.
                        if (codecInfo.m_lstFrameRateInfo.Count > 0)
                        {
                            int nMaxFPS = 0;

                            // Example: a frame rate list [30, 15, 60] gives framerate_max 60 for
                            // each resolution.
                            for (int nIndex = 0; nIndex < codecInfo.m_lstFrameRateInfo.Count; nIndex++)
                            {
                                if (codecInfo.m_lstFrameRateInfo[nIndex] > nMaxFPS)
                                {
                                    nMaxFPS = codecInfo.m_lstFrameRateInfo[nIndex];
                                }
                            }

                            xmlhelper.SetAttribute("framerate_max", nMaxFPS);
                        }
                        else
                        {
                            // An empty frame rate list is logged at error level and the general
                            // default frame rate is used.
                            string debug = string.Format("[ResponseManager.MakeResolutionListWXML][#2-1-Error!] fr_count[{0}] index[{1}]", codecInfo.m_lstFrameRateInfo.Count, 0);
                            Control.NVRUtil.OutputDebugString((int)Control.LOG_LEVEL.LOGLV_ERROR, this, debug);

                            xmlhelper.SetAttribute("framerate_max", Defines.GENERAL_FRAMERATE);
                        }
                    }

                    xmlhelper.SetAttribute("bitrate_CBR_min", codecInfo.m_lstResolutionInfo[i].m_nMinCBRBitrate);
                    xmlhelper.SetAttribute("bitrate_CBR_max", codecInfo.m_lstResolutionInfo[i].m_nMaxCBRBitrate);
                    xmlhelper.SetAttribute("bitrate_VBR_min", codecInfo.m_lstResolutionInfo[i].m_nMinVBRBitrate);
                    xmlhelper.SetAttribute("bitrate_VBR_max", codecInfo.m_lstResolutionInfo[i].m_nMaxVBRBitrate);
                    xmlhelper.SetAttribute("bitrate_CBR_default", codecInfo.m_lstResolutionInfo[i].m_nDefaultCBRBitrate);
                    xmlhelper.SetAttribute("bitrate_VBR_default", codecInfo.m_lstResolutionInfo[i].m_nDefaultVBRBitrate);
                    // The truncation flag is converted with Convert.ToBoolean, so any nonzero
                    // value is written as true.
                    xmlhelper.SetAttribute("is_truncated", Convert.ToBoolean(codecInfo.m_lstResolutionInfo[i].m_bTruncated));
                    xmlhelper.EndNode();
                }
            }
        }

        void MakeSensorResolutionWXML(XMLHelper xmlhelper, Control.CodecInfo codecInfo, UNIT_CAP unitCap)
        {
            // The sensor resolution's width and height are written in every capability case; each
            // of the three branches sets the same two attributes.
            xmlhelper.BeginNode("SENSOR_RESOLUTION");

            // VMAX Connection Resolution Restriction
            if (((Int64)unitCap & Defines.UCAP_SUPPORT_VMAX)
                    == Defines.UCAP_SUPPORT_VMAX)
            {
                xmlhelper.SetAttribute("width", codecInfo.m_SensorResolution.m_nWidth);
                xmlhelper.SetAttribute("height", codecInfo.m_SensorResolution.m_nHeight);
            }
            else if (((Int64)unitCap & Defines.UCAP_SUPPORT_VMANAGER)
                == Defines.UCAP_SUPPORT_VMANAGER)
            {
                xmlhelper.SetAttribute("width", codecInfo.m_SensorResolution.m_nWidth);
                xmlhelper.SetAttribute("height", codecInfo.m_SensorResolution.m_nHeight);
            }
            else
            {
                xmlhelper.SetAttribute("width", codecInfo.m_SensorResolution.m_nWidth);
                xmlhelper.SetAttribute("height", codecInfo.m_SensorResolution.m_nHeight);
            }

            xmlhelper.EndNode();
        }

        void MakeScheduleWXML(XMLHelper xmlhelper, Units.ScheduleRecord schedule, CommonLib.REQ_TYPE reqType)
        {
            // schedule
            AddBaseUnitAttribute(xmlhelper, schedule);
            // Line counts are read for lists 0 through 7, so every schedule must hold at least
            // eight line lists.
            xmlhelper.SetAttribute("line_count_1", schedule.m_aScheduleLineList[0].Count);
            xmlhelper.SetAttribute("line_count_2", schedule.m_aScheduleLineList[1].Count);
            xmlhelper.SetAttribute("line_count_3", schedule.m_aScheduleLineList[2].Count);
            xmlhelper.SetAttribute("line_count_4", schedule.m_aScheduleLineList[3].Count);
            xmlhelper.SetAttribute("line_count_5", schedule.m_aScheduleLineList[4].Count);
            xmlhelper.SetAttribute("line_count_6", schedule.m_aScheduleLineList[5].Count);
            xmlhelper.SetAttribute("line_count_7", schedule.m_aScheduleLineList[6].Count);
            xmlhelper.SetAttribute("line_count_8", schedule.m_aScheduleLineList[7].Count);
            xmlhelper.SetAttribute("guid", schedule.m_strGUID);
            xmlhelper.SetAttribute("revision_number", schedule.m_nRevisionNumber);

            // The SCHEDULE_LINE children are skipped only for WXML_MINI; the counts above are
            // written either way.
            if (reqType != CommonLib.REQ_TYPE.WXML_MINI)
            {
                MakeScheduleLineListWXML(xmlhelper, schedule);
            }
        }

        void MakeScheduleLineListWXML(XMLHelper xmlhelper, Units.ScheduleRecord schedule)
        {
            // Iterates every list in the array, not just the first eight, writing each line with
            // the schedule's UID as parent_l_uid.
            for (int i = 0; i < schedule.m_aScheduleLineList.Length; i++)
            {
                for (int j = 0; j < schedule.m_aScheduleLineList[i].Count; j++)
                {
                    xmlhelper.BeginNode("SCHEDULE_LINE");
                    xmlhelper.SetAttribute("type", NIW_MSG_TYPE_ID.NIW_WXML_SCHEDULE_LINE);
                    xmlhelper.SetAttribute("parent_l_uid", schedule.m_nUID);
                    xmlhelper.SetAttribute("dayofweek", (byte)schedule.m_aScheduleLineList[i][j].m_nDayOfWeek);
                    xmlhelper.SetAttribute("start_hour", schedule.m_aScheduleLineList[i][j].m_nStartHour);
                    xmlhelper.SetAttribute("start_minute", schedule.m_aScheduleLineList[i][j].m_nStartMin);
                    xmlhelper.SetAttribute("end_hour", schedule.m_aScheduleLineList[i][j].m_nEndHour);
                    xmlhelper.SetAttribute("end_minute", schedule.m_aScheduleLineList[i][j].m_nEndMin);
                    xmlhelper.SetAttribute("rec_type", (int)schedule.m_aScheduleLineList[i][j].m_ScheduleType);
                    xmlhelper.SetAttribute("use_holiday", schedule.m_aScheduleLineList[i][j].m_bUseHoliday);
                    xmlhelper.EndNode();
                }
            }
        }

        void MakeHolidayWXML(XMLHelper xmlhelper, Units.Holiday holiday)
        {
            // holiday
            AddBaseUnitAttribute(xmlhelper, holiday);
            // Dates are written as time_t values via ConvertDateTimeToTimeT.
            xmlhelper.SetAttribute("date", CommonLib.Control.NVRUtil.ConvertDateTimeToTimeT(holiday.m_tDate));
            xmlhelper.SetAttribute("cycle_type", (byte)holiday.m_nCycleType);
            xmlhelper.SetAttribute("cycle_count", holiday.m_nCycleCount);
            xmlhelper.SetAttribute("range_start", CommonLib.Control.NVRUtil.ConvertDateTimeToTimeT(holiday.m_tRangeStart));
            xmlhelper.SetAttribute("range_type", (byte)holiday.m_nRangeType);
            xmlhelper.SetAttribute("range_count", holiday.m_nRangeCount);
            xmlhelper.SetAttribute("range_end", CommonLib.Control.NVRUtil.ConvertDateTimeToTimeT(holiday.m_tRangeEnd));
            xmlhelper.SetAttribute("rule", holiday.m_strRule);
        }

        void MakeArchivingScheduleWXML(XMLHelper xmlhelper, Units.ArchivingSchedule arcSchedule, CommonLib.REQ_TYPE reqType)
        {
            // Writes the schedule's attributes, then one nested ARCHIVING_TASK node per task, then
            // one ARCHIVING_CAMERA_UID node per camera UID.
            AddBaseUnitAttribute(xmlhelper, arcSchedule);

            // The overwrite flag is written as 1 or 0 rather than as a boolean.
            if (arcSchedule.m_ArchivingOverWriteFlag)
            {
                xmlhelper.SetAttribute("overwrite_flag", 1);
            }
            else
            {
                xmlhelper.SetAttribute("overwrite_flag", 0);
            }


            foreach (Units.ArchivingTask task in arcSchedule.m_ArchivingTaskList)
            {
                xmlhelper.BeginNode("ARCHIVING_TASK");
                MakeArchivingTaskWXML(xmlhelper, task, reqType);
                xmlhelper.EndNode();
            }

            foreach (uint camUID in arcSchedule.m_ArchivingCameraUIDList)
            {
                xmlhelper.BeginNode("ARCHIVING_CAMERA_UID");
                xmlhelper.SetAttribute("camera_uid", camUID);
                xmlhelper.EndNode();
            }
        }

        void MakeArchivingTaskWXML(XMLHelper xmlhelper, Units.ArchivingTask arcTask, CommonLib.REQ_TYPE reqType)
        {
            AddBaseUnitAttribute(xmlhelper, arcTask);
            // Converts the drive index to a disk name and appends a colon only when a name came
            // back. Example: "D" becomes "D:", while an empty name stays empty.
            string targetDisk = CommonUtil.Utility.ConvertDriveIndexToDiskName(arcTask.m_ArchivingTargetDisk);
            if (targetDisk.Length > 0)
                targetDisk += ":";
            xmlhelper.SetAttribute("target_disk", targetDisk);
            xmlhelper.SetAttribute("archiving_type", (uint)arcTask.m_ArchivingType);
            if (arcTask.m_EncryptEnable == true)
            {
                xmlhelper.SetAttribute("encrypt_enable", 1);
            }
            else
            {
                xmlhelper.SetAttribute("encrypt_enable", 0);
            }

            // The type code comes from GetVNPObjType, so an archiving task unit gives the code
            // listed for NIV_ARCHIVING_TASK.
            xmlhelper.SetAttribute("type", GetVNPObjType(arcTask.m_nType));
            xmlhelper.SetAttribute("period", arcTask.m_ArchivingPeriod);
            xmlhelper.SetAttribute("priority", arcTask.m_Priority);
        }

        /// <summary>
        /// One CAMERA node per authorised camera UID of the user group; an empty list writes
        /// nothing.
        /// </summary>
        void MakeUserGroupCameraListWXML(XMLHelper xmlhelper, Units.User ug)
        {
            for (int i = 0; i < ug.m_lstAuthCameraUID.Count; i++)
            {
                xmlhelper.BeginNode("CAMERA");
                xmlhelper.SetAttribute("uid", ug.m_lstAuthCameraUID[i]);
                xmlhelper.EndNode();
            }
        }

        /// <summary>
        /// Unlike MakeDiskListWXML it applies no drive-type or format filter, so callers pick which
        /// disk to send. The name must be non-empty for sub_type.
        /// </summary>
        void MakeDiskInfoWXML(XMLHelper xmlhelper, Control.DiskInfo disk)
        {
            xmlhelper.BeginNode("DISK_INFO");
            xmlhelper.SetAttribute("uid", disk.m_nStorageUID);
            xmlhelper.SetAttribute("type", NIW_MSG_TYPE_ID.NIW_WXML_ID_DISKINFO);
            xmlhelper.SetAttribute("parent_p_uid", disk.m_nStorageUID);
            xmlhelper.SetAttribute("event_type", EVENT_TYPE.NONE);
            xmlhelper.SetAttribute("sub_type", disk.m_strName.Substring(0, 1));
            xmlhelper.SetAttribute("disk_type", (byte)disk.m_nDriveType);
            xmlhelper.SetAttribute("disk_name", disk.m_strName);
            xmlhelper.SetAttribute("free_space", (uint)(disk.m_nFreeSpace >> 20));
            xmlhelper.SetAttribute("used_space", (uint)(disk.m_nUsedSpace >> 20));
            xmlhelper.SetAttribute("total_space", (uint)(disk.m_nTotalSpace >> 20));
            xmlhelper.SetAttribute("disk_status", (byte)disk.m_nDiskStatus);
            xmlhelper.SetAttribute("write_bandwidth", disk.m_nWriteBandwidth);
            xmlhelper.SetAttribute("display_option", (uint)disk.m_nDisplayOption);
            // A network drive is cast to NetworkDiskInfo, so any DiskInfo marked NETWORK must
            // actually be that subclass, or the cast throws InvalidCastException.
            if (disk.m_nDriveType == CommonLib.DRIVE_TYPE.NETWORK)
            {                
                Control.NetworkDiskInfo ndi = (Control.NetworkDiskInfo)disk;
                xmlhelper.SetAttribute("nas_path", ndi.nas_path);
                xmlhelper.SetAttribute("nas_id", ndi.nas_id);
                xmlhelper.SetAttribute("nas_pw", ndi.nas_pw);
                xmlhelper.SetAttribute("windows_id", ndi.windows_id);
                xmlhelper.SetAttribute("windows_pw", ndi.windows_pw);
                xmlhelper.SetAttribute("retry_time", ndi.retry_time);
                xmlhelper.SetAttribute("retry_count", ndi.retry_count);                
            }
            xmlhelper.EndNode();
        }

        /// <summary>
        /// Single-camera form of the entries MakeCameraRecvBitrateListWXML writes, with the same
        /// node name and attributes.
        /// </summary>
        void MakeCameraRecvBitrateInfoWXML(XMLHelper xmlhelper, uint camUID, uint bitrate)
        {
            xmlhelper.BeginNode("CAMERA_RECV_BITRATE_INFO");
            xmlhelper.SetAttribute("uid", camUID);
            xmlhelper.SetAttribute("type", (UNIT_TYPE)NIW_MSG_TYPE_ID.NIW_WXML_ID_CAMERA_RECV_BITRATE_INFO);
            xmlhelper.SetAttribute("bitrate", bitrate);
            xmlhelper.EndNode();
        }

        /// <summary>
        /// Single-camera form of the entries MakeCameraRecHourListWXML writes.
        /// </summary>
        void MakeCameraRecHourInfoWXML(XMLHelper xmlhelper, uint camUID, uint hour)
        {
            xmlhelper.BeginNode("CAMERA_REC_EXP_HOUR_INFO");
            xmlhelper.SetAttribute("uid", camUID);
            xmlhelper.SetAttribute("type", (UNIT_TYPE)NIW_MSG_TYPE_ID.NIW_WXML_ID_CAMERA_REC_EXPIRATION_HOUR_INFO);
            xmlhelper.SetAttribute("hour", hour);
            xmlhelper.EndNode();
        }

        void MakeNetworkInfoWXML(XMLHelper xmlhelper, Control.NetworkInfo network, int storageUID)
        {
            // Reads NIC entries 0 and 1 without checking the count, unlike
            // ConvertStorageNetworkPIPE, which falls back to empty NicInfo objects.
            xmlhelper.BeginNode("NETWORK_INFO");
            xmlhelper.SetAttribute("uid", storageUID);
            xmlhelper.SetAttribute("type", NIW_MSG_TYPE_ID.NIW_WXML_ID_NETWORKINFO);
            xmlhelper.SetAttribute("parent_p_uid", storageUID);
            xmlhelper.SetAttribute("event_type", EVENT_TYPE.NONE);
            xmlhelper.SetAttribute("nic_use_count", network.m_nNicUseCount);
            xmlhelper.SetAttribute("mac1", network.m_lstNicInfo[0].m_strMACAddress);
            xmlhelper.SetAttribute("bandwidth1", (byte)network.m_lstNicInfo[0].m_nBandwidth);
            xmlhelper.SetAttribute("mac2", network.m_lstNicInfo[1].m_strMACAddress);
            xmlhelper.SetAttribute("bandwidth2", (byte)network.m_lstNicInfo[1].m_nBandwidth);
            xmlhelper.SetAttribute("storage_remote_port", network.m_nStorageRemotePort);
            xmlhelper.SetAttribute("master_control_port", network.m_nMasterControlPort);
            xmlhelper.SetAttribute("storage_control_port", network.m_nStorageControlPort);
            xmlhelper.SetAttribute("storage_media_port", network.m_nStorageMediaPort);
            // The reserved port is not read from the object but computed as the remote port plus
            // one. Example: remote port 5000 gives 5001.
            xmlhelper.SetAttribute("reserved_port", network.m_nStorageRemotePort + 1);
            xmlhelper.SetAttribute("http_port", network.m_nHTTPPort);
            xmlhelper.SetAttribute("rtsp_port", network.m_nRTSPPort);
            xmlhelper.SetAttribute("accept_user_count", network.m_nMaxUserCount);
            xmlhelper.SetAttribute("client_connection_type", (byte)network.m_nProtocolType);
            xmlhelper.SetAttribute("multicast_addr", network.m_strMulticastAddress);
            xmlhelper.SetAttribute("multicast_port", network.m_nMulticastPort);
            xmlhelper.SetAttribute("multicast_ttl", network.m_nMulticastTTL);
            xmlhelper.SetAttribute("master_control_ssl_port", network.m_SSLControlMasterPort);
            xmlhelper.SetAttribute("storage_control_ssl_port", network.m_SSLControlStoragePort);
            xmlhelper.SetAttribute("storage_media_ssl_port", network.m_SSLMediaStoragePort);
            xmlhelper.EndNode();
        }

        void MakeSystemSettingInfoWXML(XMLHelper xmlhelper, Control.SystemCfg sysCfg, int storageUID)
        {
            // Writes one SYSTEM_SETTING node with the configuration fields, followed by its NIC
            // and allowed-IP children.
            xmlhelper.BeginNode("SYSTEM_SETTING");
            xmlhelper.SetAttribute("uid", storageUID);
            xmlhelper.SetAttribute("type", NIW_MSG_TYPE_ID.NIW_WXML_ID_SYSTEM_SETTING);
            xmlhelper.SetAttribute("parent_p_uid", storageUID);
            xmlhelper.SetAttribute("event_type", EVENT_TYPE.NONE);
            xmlhelper.SetAttribute("language", (byte)sysCfg.m_nLanguage);
            xmlhelper.SetAttribute("date_format", (byte)sysCfg.m_nDateFormat);
            xmlhelper.SetAttribute("delimeter", (byte)sysCfg.m_nDelimeter);
            xmlhelper.SetAttribute("overwrite_option", (byte)sysCfg.m_nOverwriteOption);
            xmlhelper.SetAttribute("save_log_duration", (ushort)sysCfg.m_nLogDuration);
            xmlhelper.SetAttribute("save_log_type", (uint)sysCfg.m_nSaveLogType);
            xmlhelper.SetAttribute("use_restarting", (sbyte)sysCfg.m_bUseSysRestart);
            xmlhelper.SetAttribute("restart_duration_day", sysCfg.m_nSysRestartDuration);
            xmlhelper.SetAttribute("restart_duration_time", CommonLib.Control.NVRUtil.ConvertDateTimeToTimeT(sysCfg.m_tSysRestartTime));
            xmlhelper.SetAttribute("system_nic_count", sysCfg.m_lstNicInfo.Count);
            xmlhelper.SetAttribute("use_ipfilter", sysCfg.m_nUseIPFilter);
            xmlhelper.SetAttribute("event_discard_duration", sysCfg.m_nEventDiscardDuration);
            // NUL characters are removed from the Windows ID and password, and the cleaned strings
            // are assigned back to sysCfg before being written. Both strings must be non-null for
            // Replace to succeed.
            sysCfg.m_strWindowsID = sysCfg.m_strWindowsID.Replace("\0", ""); // null 값 없음
            sysCfg.m_strWindowsPassword = sysCfg.m_strWindowsPassword.Replace("\0", "");
            xmlhelper.SetAttribute("windows_logon_id", sysCfg.m_strWindowsID);
            xmlhelper.SetAttribute("windows_logon_pwd", sysCfg.m_strWindowsPassword);
            MakeSystemSettingNICListWXML(xmlhelper, sysCfg);
            MakeSystemSettingAllowedIPListWXML(xmlhelper, sysCfg);
            xmlhelper.EndNode();
        }

        /// <summary>
        /// One NIC node per entry with name, MAC and IP; system_nic_count above is taken from the
        /// same list.
        /// </summary>
        void MakeSystemSettingNICListWXML(XMLHelper xmlhelper, Control.SystemCfg sysCfg)
        {
            //nic list
            for (int i = 0; i < sysCfg.m_lstNicInfo.Count; i++)
            {
                xmlhelper.BeginNode("NIC");
                xmlhelper.SetAttribute("nic", sysCfg.m_lstNicInfo[i].m_strNIC);
                xmlhelper.SetAttribute("mac", sysCfg.m_lstNicInfo[i].m_strMACAddress);
                xmlhelper.SetAttribute("ip_addr", sysCfg.m_lstNicInfo[i].m_strIPAddress);
                xmlhelper.EndNode();
            }
        }

        /// <summary>
        /// One ALLOWED_IP node per entry, in list order.
        /// </summary>
        void MakeSystemSettingAllowedIPListWXML(XMLHelper xmlhelper, Control.SystemCfg sysCfg)
        {
            //allowed ip list
            for (int i = 0; i < sysCfg.m_lstAllowedIP.Count; i++)
            {
                xmlhelper.BeginNode("ALLOWED_IP");
                xmlhelper.SetAttribute("allowed_ip", sysCfg.m_lstAllowedIP[i]);
                xmlhelper.EndNode();
            }
        }

        void MakeNTPInfoWXML(XMLHelper xmlhelper, Units.StorageServer storage)
        {
            // The storage UID fills both uid and parent_p_uid; numeric fields are narrowed to
            // byte, ushort or uint.
            xmlhelper.BeginNode("NTP");
            xmlhelper.SetAttribute("uid", storage.m_nUID);
            xmlhelper.SetAttribute("type", NIW_MSG_TYPE_ID.NIW_WXML_ID_NTP);
            xmlhelper.SetAttribute("parent_p_uid", storage.m_nUID);
            xmlhelper.SetAttribute("event_type", EVENT_TYPE.NONE);
            xmlhelper.SetAttribute("server_status", (byte)storage.m_NTPInfo.m_nServerStatus);
            xmlhelper.SetAttribute("set_mode", (byte)storage.m_NTPInfo.m_nSetMode);
            xmlhelper.SetAttribute("address", storage.m_NTPInfo.m_strAddress);
            xmlhelper.SetAttribute("year", (ushort)storage.m_NTPInfo.m_nYear);
            xmlhelper.SetAttribute("month", (byte)storage.m_NTPInfo.m_nMonth);
            xmlhelper.SetAttribute("day", (byte)storage.m_NTPInfo.m_nDay);
            xmlhelper.SetAttribute("hour", (byte)storage.m_NTPInfo.m_nHour);
            xmlhelper.SetAttribute("minute", (byte)storage.m_NTPInfo.m_nMinute);
            xmlhelper.SetAttribute("second", (byte)storage.m_NTPInfo.m_nSecond);
            xmlhelper.SetAttribute("use_schedule", (byte)storage.m_NTPInfo.m_nUseSchedule);
            xmlhelper.SetAttribute("cycle_sec", (uint)storage.m_NTPInfo.m_nCycle);
            xmlhelper.EndNode();
        }

        void MakeSSLConfigInfoWXML(XMLHelper xmlhelper, Units.SSLConfig sslConfig)
        {
            // Writes directly on the SSL_CONFIG root rather than opening a child node.
            xmlhelper.SetAttribute("use_ssl", sslConfig.use_ssl);
            xmlhelper.SetAttribute("cert_file_size", sslConfig.cert_file_size);
            // The uid is the local storage UID constant, regardless of which server the config
            // came from.
            xmlhelper.SetAttribute("uid", (int)CommonLib.DEF_NETWORK.LOCAL_STORAGE_UID);
            xmlhelper.SetAttribute("type", NIW_MSG_TYPE_ID.NIW_WXML_ID_SSL_CONFIG);
            xmlhelper.SetAttribute("event_type", EVENT_TYPE.NONE);
            // The host name is read from the common INI section at the moment the packet is built,
            // not from the SSLConfig object.
            xmlhelper.SetAttribute("host_name", MSLib.MSInfo.MSInfoManager.IniReadValue(MSLib.MSInfo.MSInfoManager.CommonSession, "SSLHostName"));
        }

        /// <summary>
        /// Same VIDEO_SETTING layout as the loop body of ConvertVideoInfoToWXMLPacket, for a single
        /// camera.
        /// </summary>
        void MakeCameraVideoInfoWXML(XMLHelper xmlhelper, Control.CameraVideoInfo camVideoInfo)
        {
            xmlhelper.BeginNode("VIDEO_SETTING");
            xmlhelper.SetAttribute("uid", camVideoInfo.m_nUID);
            xmlhelper.SetAttribute("changed_type", (uint)camVideoInfo.m_ChangedType);
            xmlhelper.SetAttribute("codec_type", GetCodecType(camVideoInfo.m_CodecType));
            xmlhelper.SetAttribute("quality", (byte)camVideoInfo.m_Quality);
            xmlhelper.SetAttribute("compression", (byte)camVideoInfo.m_Compression);
            xmlhelper.SetAttribute("frame_rate", (uint)camVideoInfo.m_FrameRate);
            xmlhelper.SetAttribute("resolution_width", camVideoInfo.m_Resolution.m_nWidth);
            xmlhelper.SetAttribute("resolution_height", camVideoInfo.m_Resolution.m_nHeight);
            xmlhelper.EndNode();
        }

        void MakeCfgExportWXML(XMLHelper xmlhelper, Control.CfgExport cfgExport)
        {
            // Sets attributes on the node the caller has open, here the CONFIG_EXPORT root.
            xmlhelper.SetAttribute("oid", cfgExport.m_byteOID);
            xmlhelper.SetAttribute("file_name", cfgExport.m_strFileName);
            xmlhelper.SetAttribute("file_size", cfgExport.m_nFileSize);
        }

        /// <summary>
        /// Progress comes from the caller, not from the import object.
        /// </summary>
        void MakeCfgImportWXML(XMLHelper xmlhelper, Control.ConfgImport cfgImport, int progress)
        {
            xmlhelper.SetAttribute("oid", cfgImport.m_byteOID);
            xmlhelper.SetAttribute("file_name", cfgImport.m_strFileName);
            xmlhelper.SetAttribute("file_size", cfgImport.m_nFileSize);
            xmlhelper.SetAttribute("item", (uint)cfgImport.m_CfgImportType);
            xmlhelper.SetAttribute("progress", progress);
        }

        /// <summary>
        /// Writes the same fields MakeTimeZoneWXML writes, but onto the currently open node without
        /// creating one.
        /// </summary>
        void MakeTimeZoneInfoWXML(XMLHelper xmlhelper, Control.NIWTimeZoneInfo TZInfo)
        {
            xmlhelper.SetAttribute("bias", TZInfo.m_Bias);
            xmlhelper.SetAttribute("standard_month", TZInfo.m_StandardMonth);
            xmlhelper.SetAttribute("standard_dayOfweek", TZInfo.m_StandardDayOfweek);
            xmlhelper.SetAttribute("standard_day", TZInfo.m_StandardDay);
            xmlhelper.SetAttribute("standard_hour", TZInfo.m_StandardHour);
            xmlhelper.SetAttribute("standard_bias", TZInfo.m_StandardBias);
            xmlhelper.SetAttribute("daylight_month", TZInfo.m_DaylightMonth);
            xmlhelper.SetAttribute("daylight_dayOfweek", TZInfo.m_DaylightDayOfweek);
            xmlhelper.SetAttribute("daylight_day", TZInfo.m_DaylightDay);
            xmlhelper.SetAttribute("daylight_hour", TZInfo.m_DaylightHour);
            xmlhelper.SetAttribute("daylight_bias", TZInfo.m_DaylightBias);
        }

        /// <summary>
        /// One DISK_GROUP per RAID group, each holding its PHYSICAL_DISK nodes followed by its
        /// VIRTUAL_DISK nodes.
        /// </summary>
        void MakeRaidDriveGroupListWXML(XMLHelper xmlHelper, Units.StorageServer storage)
        {
            for (int i = 0; i < storage.m_lstRaidDriveGroupInfo.Count; i++)
            {
                Control.RaidDriveGroupInfo raidDriveGroupInfo = storage.m_lstRaidDriveGroupInfo[i];

                xmlHelper.BeginNode("DISK_GROUP");
                xmlHelper.SetAttribute("index", raidDriveGroupInfo.m_nIndex);
                xmlHelper.SetAttribute("status", (int)raidDriveGroupInfo.m_nDeviceVendor);

                MakePhysicalDiskListXWML(xmlHelper, raidDriveGroupInfo.m_lstPhysicalDisk);
                MakeVirtualDiskListXWML(xmlHelper, raidDriveGroupInfo.m_lstVirtualDisk);

                xmlHelper.EndNode();
            }
        }

        /// <summary>
        /// Single-group form of MakeRaidDriveGroupListWXML with identical attributes and children.
        /// </summary>
        void MakeRaidDriveGroupInfoWXML(XMLHelper xmlHelper, Control.RaidDriveGroupInfo RaidDriveGroupInfo)
        {
            xmlHelper.BeginNode("DISK_GROUP");
            xmlHelper.SetAttribute("index", RaidDriveGroupInfo.m_nIndex);
            xmlHelper.SetAttribute("status", (int)RaidDriveGroupInfo.m_nDeviceVendor);

            MakePhysicalDiskListXWML(xmlHelper, RaidDriveGroupInfo.m_lstPhysicalDisk);
            MakeVirtualDiskListXWML(xmlHelper, RaidDriveGroupInfo.m_lstVirtualDisk);

            xmlHelper.EndNode();
        }

        /// <summary>
        /// One PHYSICAL_DISK node per entry with slot number and status.
        /// </summary>
        void MakePhysicalDiskListXWML(XMLHelper xmlHelper, List<Control.PhysicalDiskInfo> physicalDiskList)
        {
            for (int i = 0; i < physicalDiskList.Count; i++)
            {   
                Control.PhysicalDiskInfo physicalDisk = physicalDiskList[i];

                xmlHelper.BeginNode("PHYSICAL_DISK");
                xmlHelper.SetAttribute("slot_number", physicalDisk.m_nSlotNumber);
                xmlHelper.SetAttribute("status", (int)physicalDisk.m_nStatus);
                xmlHelper.EndNode();
            }
        }

        void MakePhysicalDiskInfoXWML(XMLHelper xmlHelper, Control.PhysicalDiskInfo physicalDisk)
        {
            xmlHelper.BeginNode("PHYSICAL_DISK");
            xmlHelper.SetAttribute("slot_number", physicalDisk.m_nSlotNumber);
            xmlHelper.SetAttribute("status", (int)physicalDisk.m_nStatus);
            xmlHelper.EndNode();
        }

        /// <summary>
        /// One VIRTUAL_DISK node per entry; the three space values are shifted right by 20 like the
        /// other disk writers, while used_ratio is sent unchanged.
        /// </summary>
        void MakeVirtualDiskListXWML(XMLHelper xmlHelper, List<Control.VirtualDiskInfo> virtualDiskList)
        {
            for (int i = 0; i < virtualDiskList.Count; i++)
            {
                Control.VirtualDiskInfo virtualDisk = virtualDiskList[i];

                xmlHelper.BeginNode("VIRTUAL_DISK");
                xmlHelper.SetAttribute("name", virtualDisk.m_strName);
                xmlHelper.SetAttribute("target_id", virtualDisk.m_nTargetID);
                xmlHelper.SetAttribute("status", (int)virtualDisk.m_nStatus);
                xmlHelper.SetAttribute("total_space", (uint)(virtualDisk.m_nTotalSpace >> 20));
                xmlHelper.SetAttribute("used_space", (uint)(virtualDisk.m_nUsedSpace >> 20));
                xmlHelper.SetAttribute("free_space", (uint)(virtualDisk.m_nFreeSpace >> 20));
                xmlHelper.SetAttribute("used_ratio", virtualDisk.m_nUsedRatio);
                xmlHelper.EndNode();
            }
        }

        void MakeVirtualDiskInfoXWML(XMLHelper xmlHelper, Control.VirtualDiskInfo virtualDisk)
        {
            xmlHelper.BeginNode("VIRTUAL_DISK");
            xmlHelper.SetAttribute("name", virtualDisk.m_strName);
            xmlHelper.SetAttribute("target_id", virtualDisk.m_nTargetID);
            xmlHelper.SetAttribute("status", (int)virtualDisk.m_nStatus);
            xmlHelper.SetAttribute("total_space", (uint)(virtualDisk.m_nTotalSpace >> 20));
            xmlHelper.SetAttribute("used_space", (uint)(virtualDisk.m_nUsedSpace >> 20));
            xmlHelper.SetAttribute("free_space", (uint)(virtualDisk.m_nFreeSpace >> 20));
            xmlHelper.SetAttribute("used_ratio", virtualDisk.m_nUsedRatio);
            xmlHelper.EndNode();
        }

        /// <summary>
        /// Writes server-wide figures onto the open node, then appends app, disk and camera nodes
        /// in that order.
        /// </summary>
        void MakeMonitoringServerInfoWXML(XMLHelper xmlHelper, Control.MonitoringServerInfo serverInfo)
        {
            xmlHelper.SetAttribute("uid", serverInfo.m_nUID);
            xmlHelper.SetAttribute("cpu", serverInfo.m_nCPU);
            xmlHelper.SetAttribute("total_memory", serverInfo.m_nTotalMemory);
            xmlHelper.SetAttribute("memory", serverInfo.m_nMemory);
            xmlHelper.SetAttribute("network_bytes_sent", serverInfo.m_nNetworkBytesSent);
            xmlHelper.SetAttribute("network_bytes_received", serverInfo.m_nNetworkBytesReceived);
            xmlHelper.SetAttribute("network_usage", serverInfo.m_nNetworkUsage);

            // occurrence_time is the moment the packet is built, taken from DateTime.Now, not a
            // time stored in serverInfo.
            xmlHelper.SetAttribute("occurrence_time", CommonLib.Control.NVRUtil.ConvertDateTimeToTimeT(System.DateTime.Now));

            for (int i = 0; i < serverInfo.m_lstAppInfo.Count; i++)
            {
                MakeMonitoringAppInfoWXML(xmlHelper, serverInfo.m_lstAppInfo[i]);
            }

            for (int i = 0; i < serverInfo.m_lstDiskInfo.Count; i++)
            {
                MakeMonitoringDiskInfoWXML(xmlHelper, serverInfo.m_lstDiskInfo[i]);
            }

            for (int i = 0; i < serverInfo.m_lstCameraInfo.Count; i++)
            {
                MakeMonitoringCameraInfoWXML(xmlHelper, serverInfo.m_lstCameraInfo[i]);
            }
        }

        /// <summary>
        /// One node per monitored application with CPU and memory figures.
        /// </summary>
        void MakeMonitoringAppInfoWXML(XMLHelper xmlHelper, Control.MonitoringAppInfo appInfo)
        {
            xmlHelper.BeginNode("MONITORING_APP_INFO");
            xmlHelper.SetAttribute("name", appInfo.m_strName);
            xmlHelper.SetAttribute("cpu", appInfo.m_nCPU);
            xmlHelper.SetAttribute("virtual_bytes", appInfo.m_nVirtualBytes);
            xmlHelper.SetAttribute("working_set_private", appInfo.m_nWorkingSetPrivate);
            xmlHelper.EndNode();
        }

        /// <summary>
        /// Unlike the other disk writers, these space values are sent without shifting or casting.
        /// </summary>
        void MakeMonitoringDiskInfoWXML(XMLHelper xmlHelper, Control.MonitoringDiskInfo diskInfo)
        {
            xmlHelper.BeginNode("MONITORING_DISK_INFO");
            xmlHelper.SetAttribute("name", diskInfo.m_strName);
            xmlHelper.SetAttribute("total_space", diskInfo.m_nTotalSpace);
            xmlHelper.SetAttribute("free_space", diskInfo.m_nFreeSpace);
            xmlHelper.SetAttribute("rs_used_space", diskInfo.m_nRSUsedSpace);
            xmlHelper.SetAttribute("other_used_space", diskInfo.m_nOtherUsedSpace);
            xmlHelper.SetAttribute("avg_disk_bytes_read", diskInfo.m_nAvgDiskBytesRead);
            xmlHelper.SetAttribute("avg_disk_bytes_write", diskInfo.m_nAvgDiskBytesWrite);
            xmlHelper.SetAttribute("avg_disk_read_queue_length", diskInfo.m_nAvgDiskReadQueueLength);
            xmlHelper.SetAttribute("avg_disk_write_queue_length", diskInfo.m_nAvgDiskWriteQueueLength);
            xmlHelper.SetAttribute("avg_disk_sec_read", diskInfo.m_nAvgDiskSecRead);
            xmlHelper.SetAttribute("avg_disk_sec_write", diskInfo.m_nAvgDiskSecWrite);
            xmlHelper.EndNode();
        }

        void MakeMonitoringCameraInfoWXML(XMLHelper xmlHelper, Control.MonitoringCameraInfo cameraInfo)
        {
            xmlHelper.BeginNode("MONITORING_CAMERA_INFO");
            xmlHelper.SetAttribute("uid", cameraInfo.m_nUID);
            xmlHelper.SetAttribute("disk_status", cameraInfo.m_nStatus);
            xmlHelper.SetAttribute("record_height", cameraInfo.m_nRecordHeight);
            xmlHelper.SetAttribute("record_width", cameraInfo.m_nRecordWidth);
            xmlHelper.SetAttribute("record_framerate", cameraInfo.m_nRecordFramerate);
            xmlHelper.SetAttribute("record_bitrate", cameraInfo.m_nRecordBitrate);
            xmlHelper.SetAttribute("rec_autodel_duration", cameraInfo.m_nAutoRemoveDay);
            xmlHelper.EndNode();
        }

        /// <summary>
        /// Replaces whatever xmlHelper referenced with a new RESPONSE root, so anything built on
        /// the old helper is dropped. The command, subcommand and result code are taken from the
        /// request at this moment.
        /// </summary>
        void MakeBasicXmlPIPE(RequestObj reqObj, ref XMLHelper xmlHelper)
        {
            xmlHelper = new XMLHelper("RESPONSE");
            xmlHelper.SetAttribute("command", (int)reqObj.m_nCommand);
            xmlHelper.SetAttribute("subcommand", (int)reqObj.m_nSubCommand);
            xmlHelper.SetAttribute("res_code", (int)reqObj.m_nResCode);
        }

        /// <summary>
        /// Appends a STORAGENETWORK node and a NICINFOLIST node under the RESPONSE root; data at
        /// index 0 must be a Units.StorageServer.
        /// </summary>
        void ConvertStorageNetworkPIPE(RequestObj reqObj, ref XMLHelper xmlHelper)
        {
            Units.StorageServer storage = (Units.StorageServer)reqObj.m_lstData[0];
            Control.NetworkInfo network = storage.m_NetworkInfo;

            Control.NicInfo nicInfo1;
            Control.NicInfo nicInfo2;

            // Empty NicInfo objects stand in when the server has fewer than two NICs, so mac1,
            // mac2 and the IP attributes are still written.
            nicInfo1 = new Control.NicInfo();
            nicInfo2 = new Control.NicInfo();

            if (network.m_lstNicInfo.Count > 0)            
                nicInfo1 = network.m_lstNicInfo[0];

            if (network.m_lstNicInfo.Count > 1)            
                nicInfo2 = network.m_lstNicInfo[1];

            // Ports are written from the network info as stored, including the reserved port,
            // unlike MakeNetworkInfoWXML, which computes it.
            xmlHelper.BeginNode("STORAGENETWORK");
            xmlHelper.SetAttribute("storageserver_uid", storage.m_nUID);
            xmlHelper.SetAttribute("nic_use_count", network.m_nNicUseCount);
            xmlHelper.SetAttribute("mac1", nicInfo1.m_strMACAddress);
            xmlHelper.SetAttribute("ip_addr1", nicInfo1.m_strIPAddress);
            xmlHelper.SetAttribute("mac2", nicInfo2.m_strMACAddress);
            xmlHelper.SetAttribute("ip_addr2", nicInfo2.m_strIPAddress);
            xmlHelper.SetAttribute("master_control_port", network.m_nMasterControlPort);
            xmlHelper.SetAttribute("storage_control_port", network.m_nStorageControlPort);
            xmlHelper.SetAttribute("storage_media_port", network.m_nStorageMediaPort);
            xmlHelper.SetAttribute("storage_remote_port", network.m_nStorageRemotePort);
            xmlHelper.SetAttribute("reserved_port", network.m_nReservedPort);
            xmlHelper.EndNode();

            // NICINFOLIST comes from the system configuration's NIC list, not from the network
            // info used above, and is written even when empty.
            xmlHelper.BeginNode("NICINFOLIST");

            for (int i = 0; i < storage.m_SystemCfg.m_lstNicInfo.Count; i++)
            {
                xmlHelper.BeginNode("NICINFO");
                xmlHelper.SetAttribute("nic_name", storage.m_SystemCfg.m_lstNicInfo[i].m_strNIC);
                xmlHelper.SetAttribute("mac", storage.m_SystemCfg.m_lstNicInfo[i].m_strMACAddress);
                xmlHelper.SetAttribute("ip_addr", storage.m_SystemCfg.m_lstNicInfo[i].m_strIPAddress);
                xmlHelper.EndNode();
            }
            xmlHelper.EndNode();
        }

        /// <summary>
        /// Writes only address, schedule flag and cycle from the NTP settings, without the byte and
        /// uint casts MakeNTPInfoWXML applies.
        /// </summary>
        void ConvertNtpPIPE(RequestObj reqObj, ref XMLHelper xmlHelper)
        {
            Units.StorageServer storage = (Units.StorageServer)reqObj.m_lstData[0];
            Control.NTPInfo ntpInfo = storage.m_NTPInfo;

            xmlHelper.BeginNode("NTPINFO");
            xmlHelper.SetAttribute("storageserver_uid", storage.m_nUID);
            xmlHelper.SetAttribute("address", ntpInfo.m_strAddress);
            xmlHelper.SetAttribute("use_schedule", ntpInfo.m_nUseSchedule);
            xmlHelper.SetAttribute("cycle_sec", ntpInfo.m_nCycle);
            xmlHelper.EndNode();
        }

        /// <summary>
        /// Every data entry must be a Units.Unit for the cast; only entries whose exact runtime
        /// type is Units.User become USER nodes, and all others are skipped.
        /// </summary>
        void ConvertUserPIPE(RequestObj reqObj, ref XMLHelper xmlHelper)
        {
            Units.User user;
            for (int i = 0; i < reqObj.m_lstData.Count; i++)
            {
                Units.Unit unit = (Units.Unit)reqObj.m_lstData[i];

                // An exact type comparison is used, so a subclass of User is not written.
                if (unit.GetType() == typeof(Units.User))
                {
                    user = (Units.User)unit;
                    xmlHelper.BeginNode("USER");
                    xmlHelper.SetAttribute("user_uid", user.m_nUID);
                    xmlHelper.SetAttribute("name", user.m_strName);
                    xmlHelper.SetAttribute("description", user.m_strDescription);
                    xmlHelper.SetAttribute("depth_l", user.m_nDepthL);
                    xmlHelper.SetAttribute("parent_l_uid", user.m_nParentLID);
                    xmlHelper.SetAttribute("password", user.m_strPassword);
                    xmlHelper.SetAttribute("phone", user.m_strPhone);
                    xmlHelper.SetAttribute("email", user.m_strEmail);
                    xmlHelper.EndNode();
                }
            }
        }

        /// <summary>
        /// Accepts either a storage server, whose SystemCfg is used, or a bare SystemCfg at index
        /// 0; a null entry is only logged and no node is written.
        /// </summary>
        void ConvertSystemSettingPIPE(RequestObj reqObj, ref XMLHelper xmlHelper)
        {
            Units.StorageServer storage = null;

            Control.SystemCfg systemcfg = null;

            if (reqObj.m_lstData[0] == null)
            {
                string debug = string.Format("[ResponseManager::ConvertSystemSettingPIPE] request data is null!");
                Control.NVRUtil.OutputDebugString((int)Control.LOG_LEVEL.LOGLV_ERROR, this, debug);
            }
            else
            {
                // The attribute reads below dereference systemcfg, so index 0 must be one of these
                // two types.
                if (reqObj.m_lstData[0].GetType() == typeof(Units.StorageServer))
                {
                    storage = (Units.StorageServer)reqObj.m_lstData[0];
                    systemcfg = storage.m_SystemCfg;
                }
                else if (reqObj.m_lstData[0].GetType() == typeof(Control.SystemCfg))
                {
                    systemcfg = (Control.SystemCfg)reqObj.m_lstData[0];
                }
                
                xmlHelper.BeginNode("SYSTEMSETTING");

                // storageserver_uid is 0 when a bare SystemCfg was supplied.
                if (storage != null)
                {
                    xmlHelper.SetAttribute("storageserver_uid", storage.m_nUID);
                }
                else
                {
                    xmlHelper.SetAttribute("storageserver_uid", 0);
                }

                // The restart time is converted to time_t with ConvertDateTimeToTimeT.
                xmlHelper.SetAttribute("language", (int)systemcfg.m_nLanguage);
                xmlHelper.SetAttribute("use_system_restart", systemcfg.m_bUseSysRestart);
                xmlHelper.SetAttribute("system_restart_duration", systemcfg.m_nSysRestartDuration);
                xmlHelper.SetAttribute("system_restart_time", CommonLib.Control.NVRUtil.ConvertDateTimeToTimeT(systemcfg.m_tSysRestartTime));
            }
        }

        /// <summary>
        /// Writes one CLIENT_INFO node for a MasterServer at index 0; a null entry is only logged
        /// and nothing is written.
        /// </summary>
        void ConvertClientInfoPIPE(RequestObj reqObj, ref XMLHelper xmlHelper)
        {
            Units.MasterServer ms = null;

            if (reqObj.m_lstData[0] == null)
            {
                string debug = string.Format("[ResponseManager::ConvertClientInfoPIPE] request data is null!");
                Control.NVRUtil.OutputDebugString((int)Control.LOG_LEVEL.LOGLV_ERROR, this, debug);
            }
            else
            {
                // The attribute reads below dereference ms, so a non-null entry at index 0 must be
                // a Units.MasterServer.
                if (reqObj.m_lstData[0].GetType() == typeof(Units.MasterServer))
                {
                    ms = (Units.MasterServer)reqObj.m_lstData[0];
                }

                // is_connect is 1 when the client is connected and 0 otherwise.
                xmlHelper.BeginNode("CLIENT_INFO");
                xmlHelper.SetAttribute("client_oid", ms.m_strClientOID);
                int isConnect;

                if (ms.m_bClientConnect == false)
                {
                    isConnect = 0;
                }
                else
                {
                    isConnect = 1;
                }
                xmlHelper.SetAttribute("is_connect", isConnect);
                xmlHelper.EndNode();
            }
        }

        /// <summary>
        /// Passes this instance as the log source to NVRUtil.OutputDebugString at the given level.
        /// </summary>
        void OutputDebugString(int level, string debug)
        {
            Control.NVRUtil.OutputDebugString(level, this, debug);
        }

        /// <summary>
        /// Returns the string produced by Encrypt.EncryptString for the given password.
        /// </summary>
        string GetPassword(string password)
        {
            return MSLib.Utility.Encrypt.EncryptString(password);
        }        
    }
}
