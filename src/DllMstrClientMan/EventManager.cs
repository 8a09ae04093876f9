/*
 * Serializes event objects and the units they carry into XML through XMLHelper, and returns each
 * finished document as a byte array. The carried units include storage servers, cameras, videos,
 * schedules, users, disks and RAID groups. MakeEventPacketPIPE builds an EVENT root holding
 * command and subcommand attributes. It adds a body only for SET_CONNECT_STG_NOTIFY, and chooses
 * that body by the exact runtime type of the first data item. Each Convert*ToWXML helper opens a
 * named node and hands it to a Make*WXML method, which writes attributes and nested children in a
 * fixed order; each Convert*ToWXMLPacket method instead starts a document of its own from the
 * first data item. GetBodyLength adds up fixed per-type byte counts, and the Get* switch methods
 * translate internal enum values into the _VNP numbering.
 */
using System;
using System.Collections.Generic;
using DataXmlHelper;
using CommonLib.Units;
using CommonLib;
using CommonLib.Control;
using MSLib.Utility;
using CommonLib.SensorNeedLibrary;
using CommonLib.CoordinateInfo;

namespace DllMstrClientMan
{
	partial class EventManager
	{
		public EventManager()
		{
		}

		/// <summary>
		/// Replaces aBuffer with a new array rather than filling the one passed in. The header is
		/// built first, and the body is then added into the same helper, so the two calls must stay
		/// in this order. The result can be null when the first data item's type has no body
		/// converter.
		/// </summary>
		public void MakeEventPacketPIPE(ref byte[] aBuffer, EventObj evtObj)
		{
			// Starts as null on purpose: MakeBasicXmlPIPE assigns the real helper through the ref
			// parameter.
			XMLHelper xmlHelper = null;

            MakeBasicXmlPIPE(evtObj, ref xmlHelper);
            
            // ConvertObjtoXMLPacketPIPE may set xmlHelper back to null and return null, so callers
            // must be ready for aBuffer to be null.
            aBuffer = ConvertObjtoXMLPacketPIPE(evtObj, ref xmlHelper);
		}



        /// <summary>
        /// Adds up byte counts by unit type, using fixed per-record sizes plus per-item multiples.
        /// Every type not handled below (AUDIO_OUT, IO_DEVICE, ALARM_IN/OUT, ARCHIVING_* and the
        /// RAID types among them) falls through with 0. The reqType and evtType arguments only
        /// matter for cameras and schedules.
        /// </summary>
        private uint GetBodyLength(Unit unit, BASE_OBJ_TYPE mode, REQ_TYPE reqType, EVENT_TYPE evtType)
        {
            uint nSize = 0;
            int i;

            // Cases that only break leave nSize at 0. A switch value with no matching case also
            // returns 0.
            switch (unit.m_nType)
            {
                case UNIT_TYPE.USER:
                case UNIT_TYPE.GROUP:
                case UNIT_TYPE.ROOT:
                case UNIT_TYPE.USER_GROUP_OWNER:

                    nSize = 721; // PD_SetUserGroupRoot
                    break;

                case UNIT_TYPE.CAMERA:
                    nSize = 396; // PD_SetCamera

                    // On a host, an ADD keeps the bare 396. Any other host request, or any local
                    // event other than SET_CAMERA_PTZ, adds 139 per linked alarm input. For
                    // example, 2 linked alarms give 2*139+396 = 674. A local PTZ event stays at
                    // 396 because MakeCameraWXML skips the alarm list for PTZ.
                    if (mode == BASE_OBJ_TYPE.HOST)
                    {
                        if (reqType == REQ_TYPE.ADD)
                        {
                            break;
                        }
                        else
                        {
                            // Event Settings
                            nSize = (uint)(((Camera)unit).m_lstLinkedAlarmInUID.Count * 139 + 396);
                        }
                    }
                    else if ((mode == BASE_OBJ_TYPE.LOCAL) && (evtType != EVENT_TYPE.SET_CAMERA_PTZ))
                    {
                        // Event Settings
                        nSize = (uint)(((Camera)unit).m_lstLinkedAlarmInUID.Count * 139 + 396);
                    }

                    break;

                // The video size depends on the current codec's resolution count. With 4
                // resolutions, GetVideoInfoSize returns 4*32+33 = 161, so this case gives 161+157
                // = 318.
                case UNIT_TYPE.VIDEO:
                    nSize = GetVideoInfoSize(((Video)unit).m_VideoGetInfo, ((Video)unit).m_nUnitCap) + 157; // PD_SetVideo (NVR - VIDEO_INFO)

                    break;

                case UNIT_TYPE.AUDIO_OUT:
                case UNIT_TYPE.IO_DEVICE:
                    break;

                case UNIT_TYPE.SCHEDULE:
                    nSize = 155; // PD_SetScheduleRoot

                    // Follows the same host/local rules as the camera case: host ADD and local PTZ
                    // keep the base 155, and every other case adds 148 per schedule line across
                    // all eight day lists.
                    if (mode == BASE_OBJ_TYPE.HOST)
                    {
                        if (reqType == REQ_TYPE.ADD)
                        {
                            break;
                        }
                        else
                        {
                            int nCount = 0;
                            int nScheduleLineCount = 0;
                            ScheduleRecord schedule = (ScheduleRecord)unit;
                            // Assumes m_aScheduleLineList has at least 8 lists, and indexes 0
                            // through 7 unconditionally. With 3 lines in total, nSize becomes
                            // 3*148+155 = 599.
                            do
                            {
                                nScheduleLineCount = nScheduleLineCount + schedule.m_aScheduleLineList[nCount].Count;
                                nCount = nCount + 1;
                            } while (nCount < 8);

                            nSize = (uint)(nScheduleLineCount * 148 + 155); // PD_SetScheduleLine size of rules
                        }
                    }
                    else if ((mode == BASE_OBJ_TYPE.LOCAL) && (evtType != EVENT_TYPE.SET_CAMERA_PTZ))
                    {
                        // Same eight-list count as the host branch above. The two branches must be
                        // kept in step if either changes.
                        int nCount = 0;
                        int nScheduleLineCount = 0;
                        ScheduleRecord schedule = (ScheduleRecord)unit;
                        do
                        {
                            nScheduleLineCount = nScheduleLineCount + schedule.m_aScheduleLineList[nCount].Count;
                            nCount = nCount + 1;
                        } while (nCount < 8);

                        nSize = (uint)(nScheduleLineCount * 148 + 155); // PD_SetScheduleLine size of rules
                    }

                    break;

                case UNIT_TYPE.ARCHIVING_SCHEDULE:
                    break;
                case UNIT_TYPE.ARCHIVING_TASK:
                    break;

                case UNIT_TYPE.HOLIDAY:
                    nSize = 155; // PD_SetHoliday
                    break;

                case UNIT_TYPE.NAVI:
                case UNIT_TYPE.PRESET:
                    nSize = 157;
                    break;

                // Built in layers: 3113 as a base, then 780 per device ID and 723 per vendor plus
                // 338 for a master, then 226 per formatted local or network disk, then a fixed
                // 5703.
                case UNIT_TYPE.STORAGE:
                    StorageServer storage = (StorageServer)unit;

                    nSize = 3113; // before DeviceSP & Vendor

                    // Only a master server carries DEVICE_SP and VENDOR entries, matching
                    // MakeStorageWXML. For example, 2 device IDs and 1 vendor give 2*780+3113 =
                    // 4673, then 1*723+4673+338 = 5734.
                    if (storage.m_nServerMode == SERVER_MODE.MASTER)
                    {
                        nSize = (uint)((storage.m_regInfo.m_lstDeviceID.Count) * 780 + 3113); // DeviceSP
                        nSize = (uint)((storage.m_regInfo.m_lstVendor.Count) * 723) + nSize + 338; // Vendor size
                    }

                    // DiskInfo
                    for (i = 0; i < storage.m_lstDiskInfo.Count; i++)
                    {
                        // Uses the same filter as MakeDiskListWXML, which counts only LOCAL or
                        // NETWORK drives whose format status is DONE. Continuing the example, 3
                        // such disks add 678, giving 6412.
                        if (storage.m_lstDiskInfo[i].m_nDriveType == DRIVE_TYPE.LOCAL || storage.m_lstDiskInfo[i].m_nDriveType == DRIVE_TYPE.NETWORK)
                        {
                            if (storage.m_lstDiskInfo[i].m_nFormatStatus == FORMAT_STATUS.DONE)
                            {
								nSize += 226;
                            }
                        }
                    }

					// Added for every storage server whatever its mode, so the master example ends
					// at 6412+5703 = 12115. A non-master with no qualifying disks gives 3113+5703
					// = 8816.
					nSize += 5703;
                    
                    break;

                case UNIT_TYPE.NAS:
                case UNIT_TYPE.IO_BOARD:
                    // NAS and IO_BOARD share one fixed size, as do NIC, HDD and FLASH_RESOURCE
                    // below. No per-item lists are counted for them.
                    nSize = 278; // PD_SetStorageChild
                    break;
                
                case UNIT_TYPE.NIC:
                case UNIT_TYPE.HDD:
                case UNIT_TYPE.FLASH_RESOURCE:
                    nSize = 139; // PD_SetStorageGrandChild
                    break;

                case UNIT_TYPE.IO_PORT:
                    break;
                
                case UNIT_TYPE.ALARM_OUT:
                case UNIT_TYPE.ALARM_IN:
                    break;

                case UNIT_TYPE.COMM_RESOURCE:
                    break;


                case UNIT_TYPE.STORAGE_NETWORK:
                case UNIT_TYPE.NTP:
                case UNIT_TYPE.SYSTEM_SETTING:
                    break;

                case UNIT_TYPE.RAID_DRIVE_GROUP:
                case UNIT_TYPE.RAID_PHYSICAL_DISK:
                case UNIT_TYPE.RAID_VIRTUAL_DISK:
                    break;
            }

            // A zero result means either a type with no fixed size or a type not listed in the
            // switch; the two cannot be told apart from the return value.
            return nSize;
        }

        /// <summary>
        /// Maps a SET_ event to another EVENT_TYPE value, cast to ushort. Camera, schedule and user
        /// map to their ADD_ values. SET_STORAGE maps to SET_STORAGE_SERVER_ID, and
        /// SET_STORAGE_VENDOR and SET_STORAGE_DEVICESP map to DEL_VENDOR and DEL_DEVICESP. The
        /// other listed SET_ types map to the matching DEL_ value.
        /// </summary>
        private ushort GetEventID(EVENT_TYPE evtType)
        {
            switch (evtType)
            {
                case EVENT_TYPE.SET_CAMERA:
                	return (ushort)EVENT_TYPE.ADD_CAMERA;
                case EVENT_TYPE.SET_SCHEDULE:
                	return (ushort)EVENT_TYPE.ADD_SCHEDULE;
                case EVENT_TYPE.SET_USER:
			        return (ushort)EVENT_TYPE.ADD_USER;

                case EVENT_TYPE.SET_GROUP:
			        return (ushort)EVENT_TYPE.DEL_GROUP;

                case EVENT_TYPE.SET_EVENT:
			        return (ushort)EVENT_TYPE.DEL_EVENT;

                case EVENT_TYPE.SET_VIDEO:
			        return (ushort)EVENT_TYPE.DEL_VIDEO;

                case EVENT_TYPE.SET_OUTPUT:
			        return (ushort)EVENT_TYPE.DEL_OUTPUT;

                case EVENT_TYPE.SET_AUDIO:
			        return (ushort)EVENT_TYPE.DEL_AUDIO;

                case EVENT_TYPE.SET_IO_PORT:
			        return (ushort)EVENT_TYPE.DEL_IO_PORT;

			    case EVENT_TYPE.SET_NAVI:
			        return (ushort)EVENT_TYPE.DEL_NAVI;

                case EVENT_TYPE.SET_STREAMING:
			        return (ushort)EVENT_TYPE.DEL_STREAMING;

                case EVENT_TYPE.SET_COMMON:
			        return (ushort)EVENT_TYPE.DEL_COMMON;

                case EVENT_TYPE.SET_HOLIDAY:
			        return (ushort)EVENT_TYPE.DEL_HOLIDAY;

			    case EVENT_TYPE.SET_STORAGE:
			        return (ushort)EVENT_TYPE.SET_STORAGE_SERVER_ID;

                case EVENT_TYPE.SET_NAS:
			        return (ushort)EVENT_TYPE.DEL_NAS;

                case EVENT_TYPE.SET_DISK_INFO:
			        return (ushort)EVENT_TYPE.DEL_DISK_INFO;

                case EVENT_TYPE.SET_NETWORK_INFO:
			        return (ushort)EVENT_TYPE.DEL_NETWORK_INFO;

			    case EVENT_TYPE.SET_STORAGE_CHILD:
			        return (ushort)EVENT_TYPE.DEL_STORAGE_CHILD;
				case EVENT_TYPE.SET_STORAGE_GRAND_CHILD:
			        return (ushort)EVENT_TYPE.DEL_STORAGE_GRAND_CHILD;
                case EVENT_TYPE.SET_ARCHIVING_SCHEDULE:
			        return (ushort)EVENT_TYPE.DEL_ARCHIVING_SCHEDULE;
                case EVENT_TYPE.SET_ARCHIVING_TASK:
			        return (ushort)EVENT_TYPE.DEL_ARCHIVING_TASK;
                case EVENT_TYPE.SET_ARCHIVING_CAMERA_UID:
			        return (ushort)EVENT_TYPE.DEL_ARCHIVING_CAMERA_UID;
				case EVENT_TYPE.SET_STORAGE_VENDOR:
			        return (ushort)EVENT_TYPE.DEL_VENDOR;
            case EVENT_TYPE.SET_STORAGE_DEVICESP:
			        return (ushort)EVENT_TYPE.DEL_DEVICESP;

                // Any event type not listed passes through with its own numeric value, so new
                // types need no case unless they must be remapped.
                default:
			        return (ushort)evtType;
            }
        }

        /// <summary>
        /// Translates the internal sub-command into the _VNP numbering, one case per supported
        /// value. Any sub-command with no case returns 0, so an unmapped value cannot be told apart
        /// from whichever _VNP entry is 0.
        /// </summary>
        private byte GetSubEventType(EventObj evtObj)
        {
            switch (evtObj.m_nSubCommand)
            {
                // User/Group
                case SUB_EVENT_TYPE.SET_USER_GROUP_NOTIFY_ADDED: return (byte)SUB_EVENT_TYPE_VNP.SET_USER_GROUP_NOTIFY_ADDED;
                case SUB_EVENT_TYPE.SET_USER_GROUP_NOTIFY_DELETED: return (byte)SUB_EVENT_TYPE_VNP.SET_USER_GROUP_NOTIFY_DELETED;
                // Camera
                case SUB_EVENT_TYPE.SET_CAMERA_NOTIFY_ADDED: return (byte)SUB_EVENT_TYPE_VNP.SET_CAMERA_NOTIFY_ADDED;
                case SUB_EVENT_TYPE.SET_CAMERA_NOTIFY_DELETED: return (byte)SUB_EVENT_TYPE_VNP.SET_CAMERA_NOTIFY_DELETED;
                case SUB_EVENT_TYPE.SET_VIDEO_DEVICE_NOTIFY_ADDED: return (byte)SUB_EVENT_TYPE_VNP.SET_VIDEO_DEVICE_NOTIFY_ADDED;
                case SUB_EVENT_TYPE.SET_VIDEO_DEVICE_NOTIFY_DELETED: return (byte)SUB_EVENT_TYPE_VNP.SET_VIDEO_DEVICE_NOTIFY_DELETED;
                case SUB_EVENT_TYPE.SET_AUDIO_DEVICE_NOTIFY_ADDED: return (byte)SUB_EVENT_TYPE_VNP.SET_AUDIO_DEVICE_NOTIFY_ADDED;
                case SUB_EVENT_TYPE.SET_AUDIO_DEVICE_NOTIFY_DELETED: return (byte)SUB_EVENT_TYPE_VNP.SET_AUDIO_DEVICE_NOTIFY_DELETED;
                case SUB_EVENT_TYPE.SET_ALARM_NOTIFY_ADDED: return (byte)SUB_EVENT_TYPE_VNP.SET_ALARM_NOTIFY_ADDED;
                case SUB_EVENT_TYPE.SET_ALARM_NOTIFY_DELETED: return (byte)SUB_EVENT_TYPE_VNP.SET_ALARM_NOTIFY_DELETED;
                case SUB_EVENT_TYPE.SET_CAMERA_PTZ: return (byte)SUB_EVENT_TYPE_VNP.SET_CAMERA_PTZ;
                case SUB_EVENT_TYPE.SET_CAMERA_DIO: return (byte)SUB_EVENT_TYPE_VNP.SET_CAMERA_DIO;
                case SUB_EVENT_TYPE.SET_CAMERA_REC: return (byte)SUB_EVENT_TYPE_VNP.SET_CAMERA_REC;
                case SUB_EVENT_TYPE.SET_CAMERA_ISP: return (byte)SUB_EVENT_TYPE_VNP.SET_CAMERA_ISP;
                case SUB_EVENT_TYPE.SET_CAMERA_POS: return (byte)SUB_EVENT_TYPE_VNP.SET_CAMERA_POS;
                case SUB_EVENT_TYPE.SET_CAMERA_PRIVACY_ZONE: return (byte)SUB_EVENT_TYPE_VNP.SET_CAMERA_PRIVACY_ZONE;
                case SUB_EVENT_TYPE.SET_CAMERA_MOTION: return (byte)SUB_EVENT_TYPE_VNP.SET_CAMERA_MOTION;
                case SUB_EVENT_TYPE.SET_CAMERA_FISHEYE: return (byte)SUB_EVENT_TYPE_VNP.SET_CAMERA_FISHEYE;
                // Storage
                case SUB_EVENT_TYPE.SET_STORAGE_NET: return (byte)SUB_EVENT_TYPE_VNP.SET_STORAGE_NET;

                case SUB_EVENT_TYPE.SET_STORAGE_PORT: return (byte)SUB_EVENT_TYPE_VNP.SET_STORAGE_PORT;
				case SUB_EVENT_TYPE.SET_STORAGE_SYSTEM: return (byte)SUB_EVENT_TYPE_VNP.SET_STORAGE_SYSTEM;
                case SUB_EVENT_TYPE.SET_STORAGE_SERVERMODE: return (byte)SUB_EVENT_TYPE_VNP.SET_STORAGE_SERVERMODE;

                case SUB_EVENT_TYPE.SET_STORAGE_DEVICESP_NOTIFY_ADD: return (byte)SUB_EVENT_TYPE_VNP.SET_STORAGE_DEVICESP_NOTIFY_ADDED;
                case SUB_EVENT_TYPE.SET_STORAGE_DEVICESP_NOTIFY_DEL: return (byte)SUB_EVENT_TYPE_VNP.SET_STORAGE_DEVICESP_NOTIFY_DELETED;

                // SchedulePreset
                case SUB_EVENT_TYPE.SET_SCHEDULE_PRESET_NOTIFY_ADDED: return (byte)SUB_EVENT_TYPE_VNP.SET_SCHEDULE_PRESET_NOTIFY_ADDED;
                case SUB_EVENT_TYPE.SET_SCHEDULE_PRESET_NOTIFY_DELETED: return (byte)SUB_EVENT_TYPE_VNP.SET_SCHEDULE_PRESET_NOTIFY_DELETED;
                case SUB_EVENT_TYPE.SET_SCHEDULE_ENABLED: return (byte)SUB_EVENT_TYPE_VNP.SET_SCHEDULE_ENABLED;
                case SUB_EVENT_TYPE.SET_SCHEDULE_VALUE: return (byte)SUB_EVENT_TYPE_VNP.SET_SCHEDULE_VALUE;

                case SUB_EVENT_TYPE.SET_SCHEDULE_NAME: return (byte)SUB_EVENT_TYPE_VNP.SET_SCHEDULE_NAME;

                // schedule line
                case SUB_EVENT_TYPE.SET_SCHEDULE_LINE_NOTIFY_ADDED: return (byte)SUB_EVENT_TYPE_VNP.SET_SCHEDULE_LINE_NOTIFY_ADDED;
                case SUB_EVENT_TYPE.SET_SCHEDULE_LINE_NOTIFY_DELETED: return (byte)SUB_EVENT_TYPE_VNP.SET_SCHEDULE_LINE_NOTIFY_DELETED;
                case SUB_EVENT_TYPE.SET_SCHEDULE_LINE_VALUE: return (byte)SUB_EVENT_TYPE_VNP.SET_SCHEDULE_LINE_VALUE;

                // Group
                case SUB_EVENT_TYPE.SET_GROUP_NOTIFY_ADDED: return (byte)SUB_EVENT_TYPE_VNP.SET_USER_GROUP_NOTIFY_ADDED;
                case SUB_EVENT_TYPE.SET_GROUP_NOTIFY_DELETED: return (byte)SUB_EVENT_TYPE_VNP.SET_GROUP_NOTIFY_DELETED;
                case SUB_EVENT_TYPE.SET_GROUP_NAME: return (byte)SUB_EVENT_TYPE_VNP.SET_GROUP_NAME;
                case SUB_EVENT_TYPE.SET_GROUP_DESCRIPTION: return (byte)SUB_EVENT_TYPE_VNP.SET_GROUP_DESCRIPTION;
                case SUB_EVENT_TYPE.SET_GROUP_PRIVILEGE: return (byte)SUB_EVENT_TYPE_VNP.SET_GROUP_PRIVILEGE;

                // User
                case SUB_EVENT_TYPE.SET_USER_NOTIFY_ADDED: return (byte)SUB_EVENT_TYPE_VNP.SET_USER_GROUP_NOTIFY_ADDED;
                case SUB_EVENT_TYPE.SET_USER_NOTIFY_DELETED: return (byte)SUB_EVENT_TYPE_VNP.SET_USER_NOTIFY_DELETED;
                case SUB_EVENT_TYPE.SET_USER_NAME: return (byte)SUB_EVENT_TYPE_VNP.SET_USER_NAME;
                case SUB_EVENT_TYPE.SET_USER_DESCRIPTION: return (byte)SUB_EVENT_TYPE_VNP.SET_USER_DESCRIPTION;
                case SUB_EVENT_TYPE.SET_USER_ID: return (byte)SUB_EVENT_TYPE_VNP.SET_USER_ID;
                case SUB_EVENT_TYPE.SET_USER_PASSWD: return (byte)SUB_EVENT_TYPE_VNP.SET_USER_PASSWD;
                case SUB_EVENT_TYPE.SET_USER_PERMISSIONS: return (byte)SUB_EVENT_TYPE_VNP.SET_USER_PERMISSIONS;
                case SUB_EVENT_TYPE.SET_USER_LANGUAGE: return (byte)SUB_EVENT_TYPE_VNP.SET_USER_LANGUAGE;
                case SUB_EVENT_TYPE.SET_USER_WINDOW_STATE: return (byte)SUB_EVENT_TYPE_VNP.SET_USER_WINDOW_STATE;
                case SUB_EVENT_TYPE.SET_USER_TIMELINE_TIMEUNIT: return (byte)SUB_EVENT_TYPE_VNP.SET_USER_TIMELINE_TIMEUNIT;
                case SUB_EVENT_TYPE.SET_USER_PHONE: return (byte)SUB_EVENT_TYPE_VNP.SET_USER_PHONE;
                case SUB_EVENT_TYPE.SET_USER_EMAIL: return (byte)SUB_EVENT_TYPE_VNP.SET_USER_EMAIL;

                case SUB_EVENT_TYPE.SET_USER_MAPVIEW_MAP_UID: return (byte)SUB_EVENT_TYPE_VNP.SET_USER_MAPVIEW_MAP_UID;
                case SUB_EVENT_TYPE.SET_USER_MAPVIEW_MAP_POINT_X: return (byte)SUB_EVENT_TYPE_VNP.SET_USER_MAPVIEW_MAP_POINT_X;
                case SUB_EVENT_TYPE.SET_USER_MAPVIEW_MAP_POINT_Y: return (byte)SUB_EVENT_TYPE_VNP.SET_USER_MAPVIEW_MAP_POINT_Y;
                case SUB_EVENT_TYPE.SET_USER_MAPVIEW_MAP_ZOOM_RATE: return (byte)SUB_EVENT_TYPE_VNP.SET_USER_MAPVIEW_MAP_ZOOM_RATE;
                case SUB_EVENT_TYPE.SET_USER_MAPVIEW_MAP_PAN: return (byte)SUB_EVENT_TYPE_VNP.SET_USER_MAPVIEW_MAP_PAN;
                case SUB_EVENT_TYPE.SET_USER_MAPVIEW_MAP_TILT: return (byte)SUB_EVENT_TYPE_VNP.SET_USER_MAPVIEW_MAP_TILT;
                case SUB_EVENT_TYPE.SET_USER_MAPVIEW_MAP_SWITCH_NAVIGATION_CAM_UID: return (byte)SUB_EVENT_TYPE_VNP.SET_USER_MAPVIEW_MAP_SWITCH_NAVIGATION_CAM_UID;

				// License
                case SUB_EVENT_TYPE.SET_DELETED_CONNECTION_QUOTA: return (byte)SUB_EVENT_TYPE_VNP.SET_DELETED_CONNECTION_QUOTA;

                // Region
                case SUB_EVENT_TYPE.SET_REGION: return (byte)SUB_EVENT_TYPE_VNP.SET_REGION;

                case SUB_EVENT_TYPE.SET_CONFIG_IMPORT: return (byte)SUB_EVENT_TYPE_VNP.SET_CONFIG_IMPORT;

                // archiving schedule
                case SUB_EVENT_TYPE.SET_ARCHIVING_SCHEDULE_NOTIFY_ADDED: return (byte)SUB_EVENT_TYPE_VNP.SET_ARCHIVING_SCHEDULE_NOTIFY_ADDED;
                case SUB_EVENT_TYPE.SET_ARCHIVING_SCHEDULE_NOTIFY_DELETED: return (byte)SUB_EVENT_TYPE_VNP.SET_ARCHIVING_SCHEDULE_NOTIFY_DELETED;

                // archiving task
                case SUB_EVENT_TYPE.SET_ARCHIVING_TASK_NOTIFY_ADDED: return (byte)SUB_EVENT_TYPE_VNP.SET_ARCHIVING_TASK_NOTIFY_ADDED;
                case SUB_EVENT_TYPE.SET_ARCHIVING_TASK_NOTIFY_DELETED: return (byte)SUB_EVENT_TYPE_VNP.SET_ARCHIVING_TASK_NOTIFY_DELETED;

                // holiday
                case SUB_EVENT_TYPE.SET_HOLIDAY_NOTIFY_ADDED: return (byte)SUB_EVENT_TYPE_VNP.SET_HOLIDAY_NOTIFY_ADDED;
                case SUB_EVENT_TYPE.SET_HOLIDAY_NOTIFY_DELETED: return (byte)SUB_EVENT_TYPE_VNP.SET_HOLIDAY_NOTIFY_DELETED;
                case SUB_EVENT_TYPE.SET_HOLIDAY_DATE: return (byte)SUB_EVENT_TYPE_VNP.SET_HOLIDAY_DATE;
                case SUB_EVENT_TYPE.SET_HOLIDAY_CYCLE_TYPE: return (byte)SUB_EVENT_TYPE_VNP.SET_HOLIDAY_CYCLE_TYPE;
                case SUB_EVENT_TYPE.SET_HOLIDAY_CYCLE_COUNT: return (byte)SUB_EVENT_TYPE_VNP.SET_HOLIDAY_CYCLE_COUNT;
                case SUB_EVENT_TYPE.SET_HOLIDAY_RANGE_START: return (byte)SUB_EVENT_TYPE_VNP.SET_HOLIDAY_RANGE_START;
                case SUB_EVENT_TYPE.SET_HOLIDAY_RANGE_TYPE: return (byte)SUB_EVENT_TYPE_VNP.SET_HOLIDAY_RANGE_TYPE;
                case SUB_EVENT_TYPE.SET_HOLIDAY_RANGE_COUNT: return (byte)SUB_EVENT_TYPE_VNP.SET_HOLIDAY_RANGE_COUNT;
                case SUB_EVENT_TYPE.SET_HOLIDAY_RANGE_END: return (byte)SUB_EVENT_TYPE_VNP.SET_HOLIDAY_RANGE_END;
                case SUB_EVENT_TYPE.SET_HOLIDAY_RULE: return (byte)SUB_EVENT_TYPE_VNP.SET_HOLIDAY_RULE;

                // 0 is the fallback for every sub-command not listed above.
                default: return 0;
            }
        }

        /// <summary>
        /// Converts a unit type to its _VNP byte. Unlisted types, such as STORAGE or DISK-related
        /// types, are cast directly and keep their internal numeric value.
        /// </summary>
        private byte GetVNPObjType(UNIT_TYPE unitType)
        {
            switch (unitType)
            {
                case UNIT_TYPE.GROUP: return (byte)UNIT_TYPE_VNP.GROUP;
                case UNIT_TYPE.ROOT: return (byte)UNIT_TYPE_VNP.ROOT;
                case UNIT_TYPE.USER: return (byte)UNIT_TYPE_VNP.USER;
                case UNIT_TYPE.CAMERA: return (byte)UNIT_TYPE_VNP.CAMERA;
                case UNIT_TYPE.VIDEO: return (byte)UNIT_TYPE_VNP.VIDEO;
                case UNIT_TYPE.ALARM_OUT: return (byte)UNIT_TYPE_VNP.ALARM_OUT;
                case UNIT_TYPE.ALARM_IN: return (byte)UNIT_TYPE_VNP.ALARM_IN;
                case UNIT_TYPE.AUDIO_OUT: return (byte)UNIT_TYPE_VNP.AUDIO_OUT;
                case UNIT_TYPE.IO_DEVICE: return (byte)UNIT_TYPE_VNP.IO_DEVICE;
                case UNIT_TYPE.SCHEDULE: return (byte)UNIT_TYPE_VNP.SCHEDULE;
                case UNIT_TYPE.USER_GROUP_OWNER: return (byte)UNIT_TYPE_VNP.USER_GROUP_OWNER;
                case UNIT_TYPE.LICENSE: return (byte)UNIT_TYPE_VNP.LICENSE;

                case UNIT_TYPE.NAVI: return (byte)UNIT_TYPE_VNP.NAVI;
                case UNIT_TYPE.PRESET: return (byte)UNIT_TYPE_VNP.PRESET;

                case UNIT_TYPE.MAP_VIEW: return (byte)UNIT_TYPE_VNP.MAP_VIEW;
                case UNIT_TYPE.MAP_VIEW_CAM_INFO: return (byte)UNIT_TYPE_VNP.MAP_VIEW_CAM_INFO;
                case UNIT_TYPE.MAP_VIEW_ALARM_INFO: return (byte)UNIT_TYPE_VNP.MAP_VIEW_ALARM_INFO;

                case UNIT_TYPE.REGION: return (byte)UNIT_TYPE_VNP.REGION;

                case UNIT_TYPE.ARCHIVING_SCHEDULE: return (byte)UNIT_TYPE_VNP.ARCHIVING_SCHEDULE;
                case UNIT_TYPE.ARCHIVING_TASK: return (byte)UNIT_TYPE_VNP.ARCHIVING_TASK;

                case UNIT_TYPE.HOLIDAY: return (byte)UNIT_TYPE_VNP.HOLIDAY;

                default: return (byte)unitType;
            }
        }

        /// <summary>
        /// Collapses the three storage-server event types into one SET_STORAGE_SERVER code and
        /// remaps disk and network info. Every other event type is returned as its own numeric
        /// value cast to byte.
        /// </summary>
        private byte GetEventType(EVENT_TYPE evtType)
        {
            if (evtType == EVENT_TYPE.SET_STORAGE || evtType == EVENT_TYPE.SET_STORAGE_SERVER_ID || evtType == EVENT_TYPE.SET_STORAGE_NAME)
                return (byte)NET_EVENT_TYPE_VNP.SET_STORAGE_SERVER;

            if (evtType == EVENT_TYPE.SET_DISK_INFO)
                return (byte)NET_EVENT_TYPE_VNP.SET_DISK_INFO;

            if (evtType == EVENT_TYPE.SET_NETWORK_INFO)
                return (byte)NET_EVENT_TYPE_VNP.SET_NETWORK_INFO;

            return (byte)evtType;
        }

        /// <summary>
        /// Takes the parameter as an int so that it can be compared against OBJECT_TYPE values.
        /// Only UNIT, SCHEDULE_PRESET and STORAGE are remapped; any other value is cast to byte as
        /// is.
        /// </summary>
        private byte GetEventParam(int evtParam)
        {
            switch (evtParam)
            {
                case (int)OBJECT_TYPE.UNIT: return (byte)OBJECT_TYPE_VNP.UNIT;
                case (int)OBJECT_TYPE.SCHEDULE_PRESET: return (byte)OBJECT_TYPE_VNP.SCHEDULE_PRESET;
                case (int)OBJECT_TYPE.STORAGE: return (byte)OBJECT_TYPE_VNP.STORAGE;

                default: return (byte)evtParam;
            }
        }

        /// <summary>
        /// Shared by GetBodyLength and MakeVideoWXML, so the size added to a video body and the
        /// video_info_size attribute come from one calculation.
        /// </summary>
        private uint GetVideoInfoSize(VideoGetInfo videoGetInfo, UNIT_CAP unitCap)
        {
            uint nVideoInfoSize = 33;

            // An empty codec list keeps the 33 base, whatever the current codec ID is.
            if (videoGetInfo.m_lstCodecInfo.Count > 0)
            {
                ushort nCodecIndex = videoGetInfo.m_nCurrentCodecID;
                if (nCodecIndex > 0 && nCodecIndex <= videoGetInfo.m_lstCodecInfo.Count)
                {
                    // m_nCurrentCodecID is 1-based, and 0 or an ID past the list leaves the 33
                    // base, as MakeVideoInfoListWXML writes no CODEC_INFO then. For example,
                    // codec 1 with 4 resolutions gives 4*32+33 = 161.
                    nVideoInfoSize = (uint)videoGetInfo.m_lstCodecInfo[nCodecIndex - 1].m_nResolutionCount * 32 + 33;
                }
            }
    
            return nVideoInfoSize;
        }

        /// <summary>
        /// MUXING and any unknown value both give 0; only ENC_RECORD gives 1.
        /// </summary>
        private int GetRecEncryptType(RECORD_ENCRYPT_TYPE type)
        {
            switch (type)
            {
                case RECORD_ENCRYPT_TYPE.MUXING: return 0;
                case RECORD_ENCRYPT_TYPE.ENC_RECORD: return 1;
                default: return 0;
            }
        }

        /// <summary>
        /// AES128 and any unknown value both give 0; only AES256 gives 1.
        /// </summary>
        private int GetRecEncryptAlgorithm(RECORD_ENCRYPT_ALGORITHM algorithm)
        {
            switch (algorithm)
            {
                case RECORD_ENCRYPT_ALGORITHM.AES128: return 0;
                case RECORD_ENCRYPT_ALGORITHM.AES256: return 1;
                default: return 0;
            }
        }

        /// <summary>
        /// Expects the first data item to be a StorageServer. It builds a standalone NVR document
        /// containing only the record info, tagged with that server's UID.
        /// </summary>
        private byte[] ConvertStorageRecordToWXMLPacket(EventObj evtObj)
        {
            XMLHelper xmlhelper;

            StorageServer stgRecordObj = (StorageServer)evtObj.m_lstData[0];

            xmlhelper = new XMLHelper("NVR");

            MakeRecordInfoWXML(xmlhelper, stgRecordObj.m_RecordInfo, (int)stgRecordObj.m_nUID);

            return xmlhelper.XmlToArray();
        }

        /// <summary>
        /// Writes the video info attributes straight onto a VIDEO_INFO root. This differs from
        /// MakeVideoWXML, which nests a VIDEO_INFO child under VIDEO.
        /// </summary>
        private byte[] ConvertVideoInfoToWXMLPacket(EventObj evtObj)
        {
            XMLHelper xmlhelper;

            Video video = (Video)evtObj.m_lstData[0];

            xmlhelper = new XMLHelper("VIDEO_INFO");

            MakeVideoInfoListWXML(xmlhelper, video);

            return xmlhelper.XmlToArray();
        }

        /// <summary>
        /// Writes only the formatted LOCAL and NETWORK disks of the first item's storage server
        /// under a DISK_LIST root. Any other disk is left out.
        /// </summary>
        private byte[] ConvertDiskListToWXMLPacket(EventObj evtObj)
        {
            XMLHelper xmlhelper;

            StorageServer stgObj = (StorageServer)evtObj.m_lstData[0];

            xmlhelper = new XMLHelper("DISK_LIST");

            MakeDiskListWXML(xmlhelper, stgObj);

            return xmlhelper.XmlToArray();
        }

        /// <summary>
        /// Wraps one LOG node, built from the first data item, in a LOG_LIST root.
        /// </summary>
        private byte[] ConvertLogToWXMLPacket(EventObj evtObj)
        {
            XMLHelper xmlhelper;

            Log log = (Log)evtObj.m_lstData[0];

            xmlhelper = new XMLHelper("LOG_LIST");

            MakeLogItemWXML(xmlhelper, log);

            return xmlhelper.XmlToArray();
        }

        /// <summary>
        /// Carries no data item, only the event's own timestamp, converted by
        /// NVRUtil.ConvertDateTimeToTimeT.
        /// </summary>
        private byte[] ConvertEventTimeInfoToWXMLPacket(EventObj evtObj)
        {
            XMLHelper xmlhelper;

            xmlhelper = new XMLHelper("EVENT");

            xmlhelper.SetAttribute("event_datetime", NVRUtil.ConvertDateTimeToTimeT(evtObj.m_tEvent));
            xmlhelper.EndNode();

            return xmlhelper.XmlToArray();
        }

		/// <summary>
		/// Unlike the other packet builders, this one walks every data item, and each item must be
		/// a RaidDriveGroupInfo. The output is one DISK_GROUP per item, in list order, with the
		/// same layout as MakeRaidDriveGroupListWXML.
		/// </summary>
		private byte[] ConvertRaidDriveGroupListToWXMLPacket(EventObj evtObj)
		{
			XMLHelper xmlHelper;

			RaidDriveGroupInfo RaidDriveGroup;
			xmlHelper = new XMLHelper("DISK_GROUP_LIST");

			foreach (BaseObj base_obj in evtObj.m_lstData)
			{
				RaidDriveGroup = (RaidDriveGroupInfo)base_obj;

				xmlHelper.BeginNode("DISK_GROUP");
				{
					xmlHelper.SetAttribute("index", RaidDriveGroup.m_nIndex);
					xmlHelper.SetAttribute("device_vendor", (int)RaidDriveGroup.m_nDeviceVendor);

					MakePhysicalDiskListXWML(xmlHelper, RaidDriveGroup.m_lstPhysicalDisk);
					MakeVirtualDiskListXWML(xmlHelper, RaidDriveGroup.m_lstVirtualDisk);
                }
				xmlHelper.EndNode();
			}

			return xmlHelper.XmlToArray();
		}

        /// <summary>
        /// Uses only the name of the first item, read as a Unit. Returns null when there is no item
        /// or when that item is null.
        /// </summary>
        private byte[] ConvertDiskNameToWXMLPacket(EventObj evtObj)
        {
            XMLHelper xmlhelper;

            // Checked before indexing, so an empty data list yields null rather than an exception.
            if (evtObj.m_lstData.Count == 0)
                return null;

            Unit dummyUnit = (Unit)evtObj.m_lstData[0];
            // A null list entry survives the cast to Unit, so this check is what catches it.
            if (null == dummyUnit)
                return null;

            xmlhelper = new XMLHelper("DISK_NAME");

            xmlhelper.SetAttribute("name", dummyUnit.m_strName);

            return xmlhelper.XmlToArray();
        }

        /// <summary>
        /// Same empty and null guards as ConvertDiskNameToWXMLPacket. The one attribute holds the
        /// first item's date, converted by NVRUtil.ConvertDateTimeToTimeT.
        /// </summary>
        private byte[] ConvertSystemTimeInfoToWXMLPacket(EventObj evtObj)
        {
            XMLHelper xmlhelper;

            if (evtObj.m_lstData.Count == 0)
                return null;

            SystemTimeInfo timeInfo = (SystemTimeInfo)evtObj.m_lstData[0];
            if (null == timeInfo)
                return null;

            xmlhelper = new XMLHelper("TIME_INFO");

            xmlhelper.SetAttribute("time", NVRUtil.ConvertDateTimeToTimeT(timeInfo.m_tDate));

            return xmlhelper.XmlToArray();
        }

        /// <summary>
        /// The reason attribute is the event's m_nParam, copied as is; no data item is read.
        /// </summary>
        private byte[] ConvertRecordFailToWXMLPacket(EventObj evtObj)
        {
            XMLHelper xmlhelper;

            xmlhelper = new XMLHelper("RECORD_FAIL");

            xmlhelper.SetAttribute("reason", evtObj.m_nParam);

            return xmlhelper.XmlToArray();
        }

        /// <summary>
        /// Each Convert*ToWXML wrapper below follows one pattern: open a node named for the type,
        /// let a Make* method write its attributes and children, and close the node. The Make*
        /// methods therefore never open or close their own outer node.
        /// </summary>
        private void ConvertRootToWXML(XMLHelper xmlhelper, Unit unit)
        {
            xmlhelper.BeginNode("UNIT");

            AddBaseUnitAttribute(xmlhelper, unit);

            xmlhelper.EndNode();
        }

        private void ConvertStorageToWXML(XMLHelper xmlhelper, StorageServer storage)
        {
            xmlhelper.BeginNode("NVR");

            MakeStorageWXML(xmlhelper, storage);

            xmlhelper.EndNode();
        }

        private void ConvertDeviceToWXML(XMLHelper xmlhelper, Device device)
        {
            xmlhelper.BeginNode("DEVICE");

            MakeDeviceWXML(xmlhelper, device);

            xmlhelper.EndNode();
        }

        /// <summary>
        /// The camera is passed on with the event type because MakeCameraWXML leaves out the alarm
        /// list for SET_CAMERA_PTZ.
        /// </summary>
        private void ConvertCameraToWXML(XMLHelper xmlhelper, Camera camera, EVENT_TYPE evtType)
        {
            xmlhelper.BeginNode("CAMERA");

            MakeCameraWXML(xmlhelper, camera, evtType, 0);

            xmlhelper.EndNode();
        }

        private void ConvertAlarmInToWXML(XMLHelper xmlhelper, AlarmIn alarmIn)
        {
            xmlhelper.BeginNode("ALARM_IN");

            MakeAlarmInWXML(xmlhelper, alarmIn);

            xmlhelper.EndNode();
        }

        private void ConvertAlarmOutToWXML(XMLHelper xmlhelper, AlarmOut alarmOut)
        {
            xmlhelper.BeginNode("ALARM_OUT");

            MakeAlarmOutWXML(xmlhelper, alarmOut);

            xmlhelper.EndNode();
        }

        private void ConvertVideoToWXML(XMLHelper xmlhelper, Video video)
        {
            xmlhelper.BeginNode("VIDEO");

            MakeVideoWXML(xmlhelper, video);

            xmlhelper.EndNode();
        }

        private void ConvertScheduleToWXML(XMLHelper xmlhelper, ScheduleRecord schedule, EVENT_TYPE evtType)
        {
            xmlhelper.BeginNode("SCHEDULE");

            MakeScheduleWXML(xmlhelper, schedule, evtType);

            xmlhelper.EndNode();
        }

        private void ConvertHolidayToWXML(XMLHelper xmlhelper, Holiday holiday)
        {
            xmlhelper.BeginNode("HOLIDAY");

            MakeHolidayWXML(xmlhelper, holiday);

            xmlhelper.EndNode();
        }

        /// <summary>
        /// The same USER_GROUP node serves users and groups. MakeUserGroupWXML decides from the
        /// unit's own m_nType whether to write camera children.
        /// </summary>
        private void ConvertUserGroupToWXML(XMLHelper xmlhelper, User ug, EVENT_TYPE evtType)
        {
            xmlhelper.BeginNode("USER_GROUP");

            MakeUserGroupWXML(xmlhelper, ug, evtType);

            xmlhelper.EndNode();
        }

        private void ConvertArchivingScheduleToWXML(XMLHelper xmlhelper, ArchivingSchedule arcSchedule, EVENT_TYPE evtType)
        {
            xmlhelper.BeginNode("ARCHIVING_SCHEDULE");

            MakeArchivingScheduleWXML(xmlhelper, arcSchedule, evtType);

            xmlhelper.EndNode();
        }

        private void ConvertArchivingTaskToWXML(XMLHelper xmlhelper, ArchivingTask arcTask, EVENT_TYPE evtType)
        {
            xmlhelper.BeginNode("ARCHIVING_TASK");

            MakeArchivingTaskWXML(xmlhelper, arcTask, evtType);

            xmlhelper.EndNode();
        }

        /// <summary>
        /// Writes the base unit attributes first, then the storage fields, then the child nodes.
        /// DEVICE_SP and VENDOR are written only for a master, which mirrors the master-only sizes
        /// in GetBodyLength.
        /// </summary>
        private void MakeStorageWXML(XMLHelper xmlhelper, StorageServer storage)
        {
            AddBaseUnitAttribute(xmlhelper, storage);

            MakeStorageBasicWXML(xmlhelper, storage);

            if (storage.m_nServerMode == SERVER_MODE.MASTER)
            {
                MakeStorageDeviceSPWXML(xmlhelper, storage);
                MakeStorageVendorWXML(xmlhelper, storage);
            }

            // The sections after this point are written for every server mode. Several of them
            // receive the server UID so that each child node can name its parent.
            MakeDiskListWXML(xmlhelper, storage);
            MakeRecordInfoWXML(xmlhelper, storage.m_RecordInfo, (int)storage.m_nUID);
            MakeNetworkInfoWXML(xmlhelper, storage.m_NetworkInfo, (int)storage.m_nUID);
            MakeSystemSettingInfoWXML(xmlhelper, storage.m_SystemCfg, (int)storage.m_nUID);
            MakeNTPInfoWXML(xmlhelper, storage);
			MakeRaidDriveGroupListWXML(xmlhelper, storage);
        }

        /// <summary>
        /// All scalar attributes are set before the ADDRESS and ACTIVATE_CAMERA children are added.
        /// Port values come from the network info object, not from the storage object itself.
        /// </summary>
        private void MakeStorageBasicWXML(XMLHelper xmlhelper, StorageServer storage)
        {
            xmlhelper.SetAttribute("oid", storage.m_byteOID);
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

            xmlhelper.SetAttribute("unit_cap", storage.m_nUnitCap);

            xmlhelper.SetAttribute("product_key", storage.m_strLicenseKeyInfo);

            // Only a debug trace at MORE_INFO level; it does not change the document.
            string strDebugInfo = String.Format("^^^^^ EventManager::MakeStorageBasicWXML version[{0}] model[{1}] unitCap[{2}]",
                         storage.m_strVersion, storage.m_strModel, storage.m_nUnitCap);
            NVRUtil.OutputDebugString((int)LOG_LEVEL.LOGLV_MORE_INFO, this, strDebugInfo);            

            MakeStorageAddrWXML(xmlhelper, storage);
            MakeStorageActivatedCameraListWXML(xmlhelper, storage);
        }

        /// <summary>
        /// Writes one ADDRESS node per peer address, in list order. The count check in front of the
        /// do-while keeps an empty list from writing anything or indexing element 0.
        /// </summary>
        private void MakeStorageAddrWXML(XMLHelper xmlhelper, StorageServer storage)
        {
            int i = 0;
        
            if (0 < storage.m_lstPeerAddress.Count)
            {
                i = 0;
                do 
                {
                    xmlhelper.BeginNode("ADDRESS");
                    xmlhelper.SetAttribute("address", storage.m_lstPeerAddress[i]);
                    xmlhelper.EndNode();
                    ++i;
                } while (i < storage.m_lstPeerAddress.Count);
            }
        }

        /// <summary>
        /// Writes one ACTIVATE_CAMERA node per camera slot, holding the slot's camera UID value as
        /// stored.
        /// </summary>
        private void MakeStorageActivatedCameraListWXML(XMLHelper xmlhelper, StorageServer storage)
        {
            int i = 0;
            // Exactly MAX_CAMERA_TOTAL ACTIVATE_CAMERA nodes are always written, one per slot, so
            // m_arrActivatedCamUID must have at least that many elements.
            do 
            {
                xmlhelper.BeginNode("ACTIVATE_CAMERA");
                xmlhelper.SetAttribute("camera_activate", storage.m_arrActivatedCamUID[i]);
                xmlhelper.EndNode();
                ++i;
             } while (i < Defines.MAX_CAMERA_TOTAL);

        }

        /// <summary>
        /// Writes one DEVICE_SP node per registered device ID. The ID serves as both sub_type and
        /// device_sp_id, and parent_p_uid ties each node to the storage server.
        /// </summary>
        private void MakeStorageDeviceSPWXML(XMLHelper xmlhelper, StorageServer storage)
        {
            foreach (DeviceID deviceSP in storage.m_regInfo.m_lstDeviceID)
            {
                xmlhelper.BeginNode("DEVICE_SP");

                xmlhelper.SetAttribute("type", (int)OBJECT_TYPE_VNP.DEVICE_SP);
                xmlhelper.SetAttribute("sub_type", deviceSP.m_nDeviceID);
                xmlhelper.SetAttribute("parent_p_uid", storage.m_nUID);
                xmlhelper.SetAttribute("device_sp_id", deviceSP.m_nDeviceID);
                xmlhelper.SetAttribute("device_sp_path", deviceSP.m_strSPPath);

                xmlhelper.EndNode();
            }
        }

        /// <summary>
        /// Writes one VENDOR node per registered vendor. Unlike DEVICE_SP, the sub_type here is the
        /// position in the list.
        /// </summary>
        private void MakeStorageVendorWXML(XMLHelper xmlhelper, StorageServer storage)
        {
            int nIdx = 0;
            foreach (Vendor info in storage.m_regInfo.m_lstVendor)
            {
                xmlhelper.BeginNode("VENDOR");
                xmlhelper.SetAttribute("type", (int)OBJECT_TYPE_VNP.VENDOR);
                // The index is taken before it is incremented, so the first vendor gets sub_type 0
                // and the third gets 2.
                xmlhelper.SetAttribute("sub_type", nIdx++);
                xmlhelper.SetAttribute("parent_p_uid", storage.m_nUID);

                xmlhelper.SetAttribute("vendor_name", info.m_strVendorName);
                xmlhelper.SetAttribute("device_name", info.m_strDeviceName);
                xmlhelper.SetAttribute("device_sp_id", info.m_nDeviceID);
                xmlhelper.SetAttribute("exist_mac", info.m_nExistMAC);
                xmlhelper.SetAttribute("update", info.m_nUpdate);
                xmlhelper.SetAttribute("address_type", info.m_strAddressType);
                xmlhelper.SetAttribute("ip", info.m_strIP);
                xmlhelper.SetAttribute("url", info.m_strURL);
                xmlhelper.SetAttribute("quavilor_ddns", info.m_strQuavilorDDNS);
                xmlhelper.SetAttribute("ipolis_ddns", info.m_striPOLiSDDNS);
                xmlhelper.SetAttribute("support_sunapi", info.m_nSupportSUNAPI);

                xmlhelper.EndNode();
            }
        }

        /// <summary>
        /// Emits a DISK_INFO node for each disk that is LOCAL or NETWORK and formatted (DONE). The
        /// disk count therefore matches the 226-per-disk term in GetBodyLength.
        /// </summary>
        private void MakeDiskListWXML(XMLHelper xmlhelper, StorageServer storage)
        {
            for (int i = 0; i < storage.m_lstDiskInfo.Count; i++)
			{
                if (storage.m_lstDiskInfo[i].m_nDriveType == DRIVE_TYPE.LOCAL || storage.m_lstDiskInfo[i].m_nDriveType == DRIVE_TYPE.NETWORK)
				{
					if (storage.m_lstDiskInfo[i].m_nFormatStatus == FORMAT_STATUS.DONE)
					{
						DiskInfo diskObj = storage.m_lstDiskInfo[i];

						// A NETWORK drive must really be a NetworkDiskInfo, or the cast below
						// throws. Only those drives carry the NAS, Windows credential and retry
						// attributes.
						if (diskObj.m_nDriveType == DRIVE_TYPE.NETWORK)
						{
							NetworkDiskInfo nDisk = (NetworkDiskInfo)diskObj;
							{
								xmlhelper.BeginNode("DISK_INFO");
								xmlhelper.SetAttribute("uid", nDisk.m_nStorageUID);
								xmlhelper.SetAttribute("type", (int)OBJECT_TYPE_VNP.DISK_INFO);
								xmlhelper.SetAttribute("parent_p_uid", nDisk.m_nStorageUID);
								xmlhelper.SetAttribute("event_type", (int)NET_EVENT_TYPE_VNP.SET_DISK_INFO);
								// sub_type is the first character of the disk name, so every
								// written disk needs a non-empty name; an empty one makes
								// Substring throw.
								xmlhelper.SetAttribute("sub_type", nDisk.m_strName.Substring(0, 1));
								xmlhelper.SetAttribute("disk_type", (byte)nDisk.m_nDriveType);
								xmlhelper.SetAttribute("disk_name", nDisk.m_strName);
								// Shifting right by 20 divides by 1,048,576 and drops the
								// remainder; for example, 2,147,483,648 becomes 2048. The result
								// is then cast to uint.
								xmlhelper.SetAttribute("free_space", (uint)(nDisk.m_nFreeSpace >> 20));
								xmlhelper.SetAttribute("used_space", (uint)(nDisk.m_nUsedSpace >> 20));

								xmlhelper.SetAttribute("total_space", (uint)(nDisk.m_nTotalSpace >> 20));

								xmlhelper.SetAttribute("disk_status", (byte)nDisk.m_nDiskStatus);

								xmlhelper.SetAttribute("write_bandwidth", nDisk.m_nWriteBandwidth);

								xmlhelper.SetAttribute("display_option", (uint)nDisk.m_nDisplayOption);

								xmlhelper.SetAttribute("nas_path", nDisk.nas_path);
								xmlhelper.SetAttribute("nas_id", nDisk.nas_id);
								xmlhelper.SetAttribute("nas_pw", nDisk.nas_pw);
								xmlhelper.SetAttribute("windows_id", nDisk.windows_id);
								xmlhelper.SetAttribute("windows_pw", nDisk.windows_pw);
								xmlhelper.SetAttribute("retry_time", nDisk.retry_time);
								xmlhelper.SetAttribute("retry_count", nDisk.retry_count);

								xmlhelper.EndNode();
							}

						}
						else
						{
							// The branch for local disks writes the same attributes as the network
							// branch, minus the NAS, Windows and retry fields.
							xmlhelper.BeginNode("DISK_INFO");
							xmlhelper.SetAttribute("uid", diskObj.m_nStorageUID);
							xmlhelper.SetAttribute("type", (int)OBJECT_TYPE_VNP.DISK_INFO);
							xmlhelper.SetAttribute("parent_p_uid", diskObj.m_nStorageUID);
							xmlhelper.SetAttribute("event_type", (int)NET_EVENT_TYPE_VNP.SET_DISK_INFO);
							xmlhelper.SetAttribute("sub_type", diskObj.m_strName.Substring(0, 1));
							xmlhelper.SetAttribute("disk_type", (byte)diskObj.m_nDriveType);
							xmlhelper.SetAttribute("disk_name", diskObj.m_strName);
							xmlhelper.SetAttribute("free_space", (uint)(diskObj.m_nFreeSpace >> 20));
							xmlhelper.SetAttribute("used_space", (uint)(diskObj.m_nUsedSpace >> 20));
							xmlhelper.SetAttribute("total_space", (uint)(diskObj.m_nTotalSpace >> 20));
							xmlhelper.SetAttribute("disk_status", (byte)diskObj.m_nDiskStatus);


							xmlhelper.SetAttribute("write_bandwidth", diskObj.m_nWriteBandwidth);

							xmlhelper.SetAttribute("display_option", (uint)diskObj.m_nDisplayOption);


							xmlhelper.EndNode();
						}
					}
				}
			}
        }

        /// <summary>
        /// Writes one disk with the same layout as MakeDiskListWXML but without the drive-type or
        /// format filter. A disk the list method would skip is still written here.
        /// </summary>
        private void MakeDiskInfoWXML(XMLHelper xmlhelper, DiskInfo disk)
        {
            // PD_SetDiskInfo
            if (disk.m_nDriveType == DRIVE_TYPE.NETWORK)
            {
                NetworkDiskInfo nDisk = (NetworkDiskInfo)disk;

                {
                    xmlhelper.BeginNode("DISK_INFO");
                    xmlhelper.SetAttribute("uid", nDisk.m_nStorageUID);
                    xmlhelper.SetAttribute("type", (int)OBJECT_TYPE_VNP.DISK_INFO);
                    xmlhelper.SetAttribute("parent_p_uid", nDisk.m_nStorageUID);
                    xmlhelper.SetAttribute("event_type", (int)NET_EVENT_TYPE_VNP.SET_DISK_INFO);
                    xmlhelper.SetAttribute("sub_type", nDisk.m_strName.Substring(0, 1));
                    xmlhelper.SetAttribute("disk_type", (byte)nDisk.m_nDriveType);
                    xmlhelper.SetAttribute("disk_name", nDisk.m_strName);
                    xmlhelper.SetAttribute("free_space", (uint)(nDisk.m_nFreeSpace >> 20));
                    xmlhelper.SetAttribute("used_space", (uint)(nDisk.m_nUsedSpace >> 20));
                    xmlhelper.SetAttribute("total_space", (uint)(nDisk.m_nTotalSpace >> 20));
                    xmlhelper.SetAttribute("disk_status", (byte)nDisk.m_nDiskStatus);

                    xmlhelper.SetAttribute("write_bandwidth", nDisk.m_nWriteBandwidth);

                    xmlhelper.SetAttribute("display_option", (uint)nDisk.m_nDisplayOption);

                    xmlhelper.SetAttribute("nas_path", nDisk.nas_path);
                    xmlhelper.SetAttribute("nas_id", nDisk.nas_id);
                    xmlhelper.SetAttribute("nas_pw", nDisk.nas_pw);
                    xmlhelper.SetAttribute("windows_id", nDisk.windows_id);
                    xmlhelper.SetAttribute("windows_pw", nDisk.windows_pw);
                    xmlhelper.SetAttribute("retry_time", nDisk.retry_time);
                    xmlhelper.SetAttribute("retry_count", nDisk.retry_count);

                    xmlhelper.EndNode();
                }

            }
            else
            {
                xmlhelper.BeginNode("DISK_INFO");
                xmlhelper.SetAttribute("uid", disk.m_nStorageUID);
                xmlhelper.SetAttribute("type", (int)OBJECT_TYPE_VNP.DISK_INFO);
                xmlhelper.SetAttribute("parent_p_uid", disk.m_nStorageUID);
                xmlhelper.SetAttribute("event_type", (int)NET_EVENT_TYPE_VNP.SET_DISK_INFO);
                xmlhelper.SetAttribute("sub_type", disk.m_strName.Substring(0, 1));
                xmlhelper.SetAttribute("disk_type", (byte)disk.m_nDriveType);
                xmlhelper.SetAttribute("disk_name", disk.m_strName);
                xmlhelper.SetAttribute("free_space", (uint)(disk.m_nFreeSpace >> 20));
                xmlhelper.SetAttribute("used_space", (uint)(disk.m_nUsedSpace >> 20));
                xmlhelper.SetAttribute("total_space", (uint)(disk.m_nTotalSpace >> 20));
                xmlhelper.SetAttribute("disk_status", (byte)disk.m_nDiskStatus);


                xmlhelper.SetAttribute("write_bandwidth", disk.m_nWriteBandwidth);

                xmlhelper.SetAttribute("display_option", (uint)disk.m_nDisplayOption);

                xmlhelper.EndNode();
            }
        }

        /// <summary>
        /// Writes a short DISK_INFO for a removal. event_type is DEL_DISK_INFO and the node carries
        /// only identity fields, with no space or status values.
        /// </summary>
        private void MakeDeletedDiskInfoWXML(XMLHelper xmlhelper, DiskInfo disk)
        {
            // PD_SetDeletedDiskInfo
            xmlhelper.BeginNode("DISK_INFO");

            xmlhelper.SetAttribute("uid", disk.m_nStorageUID);
            xmlhelper.SetAttribute("type", (int)OBJECT_TYPE_VNP.DISK_INFO);
            xmlhelper.SetAttribute("parent_p_uid", disk.m_nStorageUID);
            xmlhelper.SetAttribute("event_type", (int)NET_EVENT_TYPE_VNP.DEL_DISK_INFO);
            xmlhelper.SetAttribute("sub_type", disk.m_strName.Substring(0, 1));
            xmlhelper.SetAttribute("disk_name", disk.m_strName);

            xmlhelper.EndNode();
        }

        /// <summary>
        /// Always writes two NIC slots. The node's uid and parent_p_uid are both the storage UID
        /// passed in.
        /// </summary>
        private void MakeNetworkInfoWXML(XMLHelper xmlhelper, NetworkInfo network, int storageUID)
        {
            // PD_SetNetworkInfo
            xmlhelper.BeginNode("NETWORK_INFO");

            xmlhelper.SetAttribute("uid", storageUID);
            xmlhelper.SetAttribute("type", (int)OBJECT_TYPE_VNP.NETWORK_INFO);
            xmlhelper.SetAttribute("parent_p_uid", storageUID);
            xmlhelper.SetAttribute("event_type", (int)NET_EVENT_TYPE_VNP.SET_NETWORK_INFO);

            xmlhelper.SetAttribute("nic_use_count", network.m_nNicUseCount);
            // Indexes NIC entries 0 and 1 without a count check, so m_lstNicInfo needs at least
            // two entries. ConvertStorageServerPIPE, by contrast, guards both indexes.
            xmlhelper.SetAttribute("mac1", network.m_lstNicInfo[0].m_strMACAddress);
            xmlhelper.SetAttribute("bandwidth1", (byte)network.m_lstNicInfo[0].m_nBandwidth);
            xmlhelper.SetAttribute("mac2", network.m_lstNicInfo[1].m_strMACAddress);
            xmlhelper.SetAttribute("bandwidth2", (byte)network.m_lstNicInfo[1].m_nBandwidth);

            xmlhelper.SetAttribute("storage_remote_port", network.m_nStorageRemotePort);
            xmlhelper.SetAttribute("master_control_port", network.m_nMasterControlPort);
            xmlhelper.SetAttribute("storage_control_port", network.m_nStorageControlPort);
            xmlhelper.SetAttribute("storage_media_port", network.m_nStorageMediaPort);
            // reserved_port is not read from a field here; it is the remote port plus one, so a
            // remote port of 5000 gives 5001. ConvertStorageServerPIPE writes m_nReservedPort
            // instead.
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

        /// <summary>
        /// Writes the system settings with narrowing casts to the widths shown, then NIC and
        /// allowed-IP children after all the attributes.
        /// </summary>
        private void MakeSystemSettingInfoWXML(XMLHelper xmlhelper, SystemCfg sysCfg, int storageUID)
        {
            // PD_SetSystemSettingInfo
            xmlhelper.BeginNode("SYSTEM_SETTING");

            xmlhelper.SetAttribute("uid", storageUID);
            xmlhelper.SetAttribute("type", (int)OBJECT_TYPE_VNP.SYSTEM_SETTING);
            xmlhelper.SetAttribute("parent_p_uid", storageUID);
            xmlhelper.SetAttribute("event_type", (int)NET_EVENT_TYPE_VNP.SET_SYSTEM_SETTING);

            xmlhelper.SetAttribute("language", (byte)sysCfg.m_nLanguage);
            xmlhelper.SetAttribute("date_format", (byte)sysCfg.m_nDateFormat);
            xmlhelper.SetAttribute("delimeter", (byte)sysCfg.m_nDelimeter);
            xmlhelper.SetAttribute("overwrite_option", (byte)sysCfg.m_nOverwriteOption);
            xmlhelper.SetAttribute("save_log_duration", (ushort)sysCfg.m_nLogDuration);
            xmlhelper.SetAttribute("save_log_type", (uint)sysCfg.m_nSaveLogType);
            xmlhelper.SetAttribute("windows_logon_id", sysCfg.m_strWindowsID);
            xmlhelper.SetAttribute("windows_logon_pwd", sysCfg.m_strWindowsPassword);
            xmlhelper.SetAttribute("use_restarting", sysCfg.m_bUseSysRestart);
            xmlhelper.SetAttribute("restart_duration_day", sysCfg.m_nSysRestartDuration);
            // The restart time is converted by NVRUtil.ConvertDateTimeToTimeT, like the other
            // dates in this class.
            xmlhelper.SetAttribute("restart_duration_time", NVRUtil.ConvertDateTimeToTimeT(sysCfg.m_tSysRestartTime));

            // This count is taken from the same list that MakeSystemSettingNICListWXML walks, so
            // it always equals the number of NIC children written.
            xmlhelper.SetAttribute("system_nic_count", sysCfg.m_lstNicInfo.Count);
            xmlhelper.SetAttribute("use_ipfilter", sysCfg.m_nUseIPFilter);
            xmlhelper.SetAttribute("event_discard_duration", sysCfg.m_nEventDiscardDuration);

            MakeSystemSettingNICListWXML(xmlhelper, sysCfg);
            MakeSystemSettingAllowedIPListWXML(xmlhelper, sysCfg);
            xmlhelper.EndNode();
        }

        /// <summary>
        /// Writes one NIC node per entry, each with the interface name, MAC address and IP address.
        /// The count guard stops an empty list from indexing element 0.
        /// </summary>
        private void MakeSystemSettingNICListWXML(XMLHelper xmlhelper, SystemCfg sysCfg)
        {
            // PD_SetSystemSettingNICList
            if (sysCfg.m_lstNicInfo.Count > 0)
            {
                int i = 0;
                do
                {
                    xmlhelper.BeginNode("NIC");
                    xmlhelper.SetAttribute("nic", sysCfg.m_lstNicInfo[i].m_strNIC);
                    xmlhelper.SetAttribute("mac", sysCfg.m_lstNicInfo[i].m_strMACAddress);
                    xmlhelper.SetAttribute("ip_addr", sysCfg.m_lstNicInfo[i].m_strIPAddress);
                    xmlhelper.EndNode();
                    ++i;
                }
                while (i < sysCfg.m_lstNicInfo.Count);
            }
        }

        /// <summary>
        /// Writes one ALLOWED_IP node per entry, and nothing when the list is empty.
        /// </summary>
        private void MakeSystemSettingAllowedIPListWXML(XMLHelper xmlhelper, SystemCfg sysCfg)
        {
            // PD_SetSystemSettingAllowedIPList
            if (sysCfg.m_lstAllowedIP.Count > 0)
            {
                int i = 0;
                do
                {
                    xmlhelper.BeginNode("ALLOWED_IP");
                    xmlhelper.SetAttribute("allowed_ip", sysCfg.m_lstAllowedIP[i]);
                    xmlhelper.EndNode();
                    ++i;
                } while (i < sysCfg.m_lstAllowedIP.Count);
            }
        }

        /// <summary>
        /// The date and time parts are written as separate narrowed fields, not as one timestamp,
        /// and cycle_sec is cast to uint.
        /// </summary>
        private void MakeNTPInfoWXML(XMLHelper xmlhelper, StorageServer storage)
        {
            // PD_SendStorageNtpInfo
            xmlhelper.BeginNode("NTP");
            xmlhelper.SetAttribute("uid", storage.m_nUID);
            xmlhelper.SetAttribute("type", (int)OBJECT_TYPE_VNP.NTP);
            xmlhelper.SetAttribute("parent_p_uid", storage.m_nUID);
            xmlhelper.SetAttribute("event_type", (int)NET_EVENT_TYPE_VNP.SET_NTP);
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

        /// <summary>
        /// Writes device attributes onto a node the caller has already opened. Unit capability is
        /// widened to long before it is written.
        /// </summary>
        private void MakeDeviceWXML(XMLHelper xmlhelper, Device device)
        {
            AddBaseUnitAttribute(xmlhelper, device);

            xmlhelper.SetAttribute("oid", device.m_byteOID);
            xmlhelper.SetAttribute("unit_cap", (long)device.m_nUnitCap);

            xmlhelper.SetAttribute("vendor_name", device.m_strVendorName);
            xmlhelper.SetAttribute("model_name", device.m_strModelName);
            // Only version uses SetAttributeEx here; the other attributes go through SetAttribute.
            xmlhelper.SetAttributeEx("version", device.m_strVersion);

            xmlhelper.SetAttribute("addr_type", device.m_nAddressType);
            xmlhelper.SetAttribute("mac_addr", device.m_strMACAddress);

            xmlhelper.SetAttribute("address", device.m_strAddress);
            xmlhelper.SetAttribute("device_port", device.m_nDevicePort);
            xmlhelper.SetAttribute("http_port", device.m_nHttpPort);

            xmlhelper.SetAttribute("user_id", device.m_strUserID);
            xmlhelper.SetAttribute("password", device.m_strPassword);
            xmlhelper.SetAttribute("ddns_id", device.m_strDDNSID);


            xmlhelper.SetAttribute("enc", device.m_nEnc);

            xmlhelper.SetAttribute("priority", device.m_nPriority); 
            xmlhelper.SetAttribute("display_name", device.m_strDisplayName);

            xmlhelper.SetAttribute("protocol_type", device.m_nProtocolType);

            xmlhelper.SetAttribute("remote_name", device.m_strRemoteName);

            xmlhelper.SetAttribute("device_protocol_type", device.m_nDeviceProtocolType);
            xmlhelper.SetAttribute("ip_address", device.m_strIPAddress);
            xmlhelper.SetAttribute("setup_uri", device.m_strSetupUri);
        }

        /// <summary>
        /// Writes the camera's attributes in a fixed order and then, unless the event is
        /// SET_CAMERA_PTZ, its alarm list. Boolean-like fields are cast to byte or sbyte, so they
        /// are written as numbers.
        /// </summary>
        private void MakeCameraWXML(XMLHelper xmlhelper, Camera camera, EVENT_TYPE evtType, CAMERA_AUTH_INFO auth)
        {
            AddBaseUnitAttribute(xmlhelper, camera);

            xmlhelper.SetAttribute("status", camera.m_nStatus);

            xmlhelper.SetAttribute("oid", camera.m_byteOID);
            xmlhelper.SetAttribute("noid", camera.m_byteRemoteOID);
            xmlhelper.SetAttribute("unit_cap", (long)camera.m_nUnitCap);
            xmlhelper.SetAttribute("ptz_cap", (int)camera.m_nPtzCap);
            xmlhelper.SetAttribute("play_cap", (int)camera.m_nPlayCap);
            xmlhelper.SetAttribute("speed_cap", (int)camera.m_nSpeedCap);
            xmlhelper.SetAttribute("speedslow_cap", (int)camera.m_nSpeedSlowCap);
            xmlhelper.SetAttribute("video_on", (byte)camera.m_bVideoOn);
            xmlhelper.SetAttribute("audio_on", (byte)camera.m_bAudioOn);
            xmlhelper.SetAttribute("covert_on", (byte)camera.m_bCovert);
            xmlhelper.SetAttribute("audio_rec_on", (byte)camera.m_bAudioRecOn);
            xmlhelper.SetAttribute("schedule_uid", camera.m_Record.m_nScheduleUID);
            xmlhelper.SetAttribute("rec_type", (byte)camera.m_Record.m_nRecType);
            // The bool is turned into 1 or 0 by hand before the sbyte cast.
            xmlhelper.SetAttribute("is_start_manual", (sbyte)(camera.m_Record.m_isStartManual ? 1 : 0));
            xmlhelper.SetAttribute("motion_pre", camera.m_Record.m_nMotionPreRecTime);
            xmlhelper.SetAttribute("motion_post", camera.m_Record.m_nMotionPostRecTime);
            xmlhelper.SetAttribute("alarm_pre", camera.m_Record.m_nAlarmPreRecTime);
            xmlhelper.SetAttribute("alarm_post", camera.m_Record.m_nAlarmPostRecTime);
            xmlhelper.SetAttribute("vloss_pre", camera.m_Record.m_nVlossPreRecTime);
            xmlhelper.SetAttribute("iv_pre", camera.m_Record.m_nIVPreRecTime);
            xmlhelper.SetAttribute("iv_post", camera.m_Record.m_nIVPostRecTime);
            xmlhelper.SetAttribute("audio_pre", camera.m_Record.m_nAudioPreRecTime);
            xmlhelper.SetAttribute("audio_post", camera.m_Record.m_nAudioPostRecTime);
            // This count is the same list size that GetBodyLength multiplies by 139, so the two
            // agree.
            xmlhelper.SetAttribute("usable_alarm_in_count", camera.m_lstLinkedAlarmInUID.Count);
            xmlhelper.SetAttribute("event_duration", camera.m_nEventDuration);
            xmlhelper.SetAttribute("video_source_count", camera.m_nVideoSourceCount);
            xmlhelper.SetAttribute("live_video_source", (int)camera.m_LiveVideoSource);
            xmlhelper.SetAttribute("live_video_source2", (int)camera.m_LiveVideoSource2);
            xmlhelper.SetAttribute("record_video_source", (int)camera.m_RecordVideoSource);
            xmlhelper.SetAttribute("record_video_source2", (int)camera.m_RecordVideoSource2);
			xmlhelper.SetAttribute("event_recording_profile_on", (int)camera.m_nEventRecordingProfileOn);	//event recording profile on
            xmlhelper.SetAttribute("mobile_video_source", (int)camera.m_MobileVideoSource);
            xmlhelper.SetAttribute("normal_resolution", (byte)camera.m_NormalCamResolution);
            xmlhelper.SetAttribute("normal_quality", (byte)camera.m_NormalCamQuality);
            xmlhelper.SetAttribute("normal_framerate", (byte)camera.m_NormalCamFrameRate);
            xmlhelper.SetAttribute("resolution_cap", camera.m_nResolutionCap);
            xmlhelper.SetAttribute("framerate_cap", camera.m_nFrameRateCap);	// default video profile
            xmlhelper.SetAttribute("quality_cap", camera.m_nQualityCap);	// default video profile
            xmlhelper.SetAttribute("normal_rec_frame_type", (byte)camera.m_Record.m_NormalRecFrameType);
            xmlhelper.SetAttribute("normal_rec_fps", camera.m_Record.m_NormalRecFPS);
            xmlhelper.SetAttribute("event_rec_frame_type", (byte)camera.m_Record.m_EventRecFrameType);
            xmlhelper.SetAttribute("event_rec_fps", camera.m_Record.m_EventRecFPS);
            xmlhelper.SetAttribute("normal_rec_max_frame_type", (byte)camera.m_Record.m_NormalMaxRecFrameType);
            xmlhelper.SetAttribute("normal_rec_max_fps", camera.m_Record.m_NormalMaxRecFPS);
            xmlhelper.SetAttribute("event_rec_max_frame_type", (byte)camera.m_Record.m_EventMaxRecFrameType);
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

            xmlhelper.SetAttributeEx("remote_name", camera.m_strName);
            // remote_model is written as an empty string every time, while remote_name carries the
            // camera name.
            xmlhelper.SetAttribute("remote_model", "");

            xmlhelper.SetAttribute("current_disk", (int)camera.m_Record.m_CurrRecDisk);
            xmlhelper.SetAttribute("archive_disk", (int)camera.m_Archive.m_ArchiveDisk);
            xmlhelper.SetAttribute("edge_storage_backup_on", (byte)camera.m_bAutoRecoveryBackupOn);

            xmlhelper.SetAttribute("current_disk_write_bandwidth", camera.m_Record.m_nCurrRecDiskWriteBandwidth);

            xmlhelper.SetAttribute("rec_encrypt_on", (byte)camera.m_bRecEncryptOn);

            // Must stay in step with GetBodyLength, which leaves out the per-alarm bytes for local
            // PTZ events.
            if (evtType != EVENT_TYPE.SET_CAMERA_PTZ)
            {
                MakeCameraAlarmListWXML(xmlhelper, camera);
            }
        }

        /// <summary>
        /// Writes the base unit, OID, capability and preset attributes of an alarm input, with the
        /// preset narrowed to short.
        /// </summary>
        private void MakeAlarmInWXML(XMLHelper xmlhelper, AlarmIn alarmIn)
        {
            // PD_GetAlarmInWXML
            AddBaseUnitAttribute(xmlhelper, alarmIn);

            xmlhelper.SetAttribute("oid", alarmIn.m_byteOID);
            xmlhelper.SetAttribute("unit_cap", (long)alarmIn.m_nUnitCap);
            xmlhelper.SetAttribute("preset", (short)alarmIn.m_nPreset);
        }

        /// <summary>
        /// Writes an alarm output's event status and activation fields after the base unit
        /// attributes.
        /// </summary>
        private void MakeAlarmOutWXML(XMLHelper xmlhelper, AlarmOut alarmOut)
        {
            // PD_GetAlarmOutWXML
            AddBaseUnitAttribute(xmlhelper, alarmOut);

            xmlhelper.SetAttribute("oid", alarmOut.m_byteOID);
            xmlhelper.SetAttribute("unit_cap", (long)alarmOut.m_nUnitCap);
            xmlhelper.SetAttribute("event_status", alarmOut.m_nEventStatus);
            xmlhelper.SetAttribute("is_activated", alarmOut.m_bActivated);
            xmlhelper.SetAttribute("activation_index", alarmOut.m_nActivationIndex);
        }

        /// <summary>
        /// Writes the video attributes first, then one VIDEO_INFO child holding the current codec,
        /// then the fisheye submenu nodes.
        /// </summary>
        private void MakeVideoWXML(XMLHelper xmlhelper, Video video)
        {
            // PD_GetVideoWXML
            AddBaseUnitAttribute(xmlhelper, video);

            xmlhelper.SetAttribute("oid", video.m_byteOID);
            xmlhelper.SetAttribute("unit_cap", (long)video.m_nUnitCap);
            // Comes from the same size calculation that GetBodyLength uses for video units.
            xmlhelper.SetAttribute("video_info_size", GetVideoInfoSize(video.m_VideoGetInfo, video.m_nUnitCap));
            xmlhelper.SetAttribute("fisheye_lens_type", (int)video.m_nFisheyeLensType);
            xmlhelper.SetAttribute("fisheye_lens_location", (int)video.m_nFisheyeLensLocation);
            xmlhelper.SetAttribute("fisheye_view_mode", (int)video.m_nFisheyeViewMode);

            // PD_SetVideoInfo
            xmlhelper.BeginNode("VIDEO_INFO");
            MakeVideoInfoListWXML(xmlhelper, video);
            xmlhelper.EndNode();

            // Fisheye submenu nodes are siblings of VIDEO_INFO, not its children, because
            // VIDEO_INFO is closed just before this call.
            MakeFisheyeSubmenuWXML(xmlhelper, video);
        }

        /// <summary>
        /// Writes attributes onto whatever node is open: the VIDEO_INFO child in MakeVideoWXML, or
        /// the VIDEO_INFO root in ConvertVideoInfoToWXMLPacket.
        /// </summary>
        private void MakeVideoInfoListWXML(XMLHelper xmlhelper, Video video)
        {
            // A null video is logged and the node is left without attributes rather than failing.
            if (null == video)
            {
                string strDebug = "!!!!! EventManager::MakeVideoInfoListWXML Video is null !!!!!";
                NVRUtil.OutputDebugString((int)LOG_LEVEL.LOGLV_ERROR, this, strDebug);
                return;
            }

            VideoGetInfo videoInfo = video.m_VideoGetInfo;

            xmlhelper.SetAttribute("uid", videoInfo.m_nUID);
            xmlhelper.SetAttribute("codec_count", (byte)videoInfo.m_nCodecCount);
            // Codec count and current codec ID are narrowed to byte. A value above 255 would be
            // written truncated.
            xmlhelper.SetAttribute("current_codec_id", (byte)videoInfo.m_nCurrentCodecID);

            if (videoInfo.m_lstCodecInfo.Count > 0)
            {
                // The current codec ID is 1-based. ID 2 with three codecs writes the codec at
                // index 1, while ID 0 gives -1 and writes no CODEC_INFO at all.
                int nIndex = videoInfo.m_nCurrentCodecID - 1;

                if ((nIndex > -1) && (videoInfo.m_lstCodecInfo.Count > nIndex))
                {
                    MakeCodecInfoListWXML(xmlhelper, videoInfo.m_lstCodecInfo[nIndex], video.m_nUnitCap);
                }
            }
        }

        private void MakeFisheyeSubmenuWXML(XMLHelper xmlhelper, Video video)
        {
            int i = 0;
            if (0 < video.m_lstFishEyeSubMemu.Count)
            {
                do
                {
                    xmlhelper.BeginNode("FISHEYE_SUBMENU");
                    xmlhelper.SetAttribute("index", video.m_lstFishEyeSubMemu[i].m_nIndex);
                    xmlhelper.SetAttribute("type", (int)video.m_lstFishEyeSubMemu[i].m_nType);
                    xmlhelper.SetAttribute("pan", video.m_lstFishEyeSubMemu[i].m_fPan);
                    xmlhelper.SetAttribute("tilt", video.m_lstFishEyeSubMemu[i].m_fTilt);
                    xmlhelper.SetAttribute("zoom", video.m_lstFishEyeSubMemu[i].m_fZoom);
                    xmlhelper.EndNode();
                    ++i;
                } while (i < video.m_lstFishEyeSubMemu.Count);
            }
        }

        /// <summary>
        /// Writes one CODEC_INFO node with the frame-rate value, then the resolution, frame-rate
        /// and sensor children, in that order.
        /// </summary>
        private void MakeCodecInfoListWXML(XMLHelper xmlhelper, CodecInfo codecInfo, UNIT_CAP unitCap)
        {
            xmlhelper.BeginNode("CODEC_INFO");

            xmlhelper.SetAttribute("codec_id", (byte)codecInfo.m_nCodecID);
            xmlhelper.SetAttribute("changed_Item", (byte)codecInfo.m_ChangedType);
            xmlhelper.SetAttribute("codec_type", GetCodecType(codecInfo.m_CodecType));
            xmlhelper.SetAttribute("quality_count", (byte)codecInfo.m_nQualityCount);
            xmlhelper.SetAttribute("quality_value", (byte)codecInfo.m_nQualityValue);
            xmlhelper.SetAttribute("compression_count", (byte)codecInfo.m_nCompressionCount);
            xmlhelper.SetAttribute("compression_value", (byte)codecInfo.m_nCompressionValue);

            // Convert.ToInt64 with base 16 parses the capability constants as hex strings. The
            // bitwise AND keeps only that flag's bits of the unit capability.
            long UnitCap_FrameRate_Int = (long)unitCap & Convert.ToInt64(CommonLib.Control.CAM_UNIT_CAP.FR_INT, 16);
            long UnitCap_SECOND_MODEL = (long)unitCap & Convert.ToInt64(CommonLib.Control.CAM_UNIT_CAP.SECOND_MODEL, 16);

            // The frame rate counts as direct when either flag's bits are all set. In that case
            // m_nFrameRateValue is written as the value itself, not as an index.
            if ((UnitCap_FrameRate_Int == Convert.ToInt64(CommonLib.Control.CAM_UNIT_CAP.FR_INT, 16)) ||
                (UnitCap_SECOND_MODEL == Convert.ToInt64(CommonLib.Control.CAM_UNIT_CAP.SECOND_MODEL, 16)))
            {
                xmlhelper.SetAttribute("frame_rate_value", (uint)codecInfo.m_nFrameRateValue);
            }
            else
            {
                // Otherwise m_nFrameRateValue is a 1-based index into m_lstFrameRateInfo. A value
                // of 3 with the list [1,5,10,15,30] writes 10.
                int nFrameRateValue = codecInfo.m_nFrameRateValue - 1;

                // A value of 0, or a value past the list (9 with five entries, say), is logged and
                // falls back to the first entry.
                if ((nFrameRateValue < 0) || (codecInfo.m_lstFrameRateInfo.Count < nFrameRateValue + 1 ))
                {
                    string strDebug = String.Format("#1-1-Error!!!!! EventManager::MakeCodecInfoListWXML fr_count[{0}] Index[{1}] !!!!!",
                                                codecInfo.m_lstFrameRateInfo.Count, codecInfo.m_nFrameRateValue - 1);
                    NVRUtil.OutputDebugString((int)LOG_LEVEL.LOGLV_ERROR, this, strDebug);
                    nFrameRateValue = 0;
                }

  
                // The fallback index 0 can still miss when the list is empty, so this second check
                // prevents an out-of-range access.
                if (codecInfo.m_lstFrameRateInfo.Count > nFrameRateValue)
                {
                    xmlhelper.SetAttribute("frame_rate_value", codecInfo.m_lstFrameRateInfo[nFrameRateValue]);
                }
                else
                {
                    // With no frame rates listed at all, the fixed value 20000 is written.
                    xmlhelper.SetAttribute("frame_rate_value", 20000);
                }
            }

            xmlhelper.SetAttribute("bitrate_control_count", (byte)codecInfo.m_nBitrateControlCount);
            xmlhelper.SetAttribute("bitrate_control_value", (byte)codecInfo.m_BitrateControlValue);
            xmlhelper.SetAttribute("bitrate_value", (int)codecInfo.m_nBitrateValue);
            xmlhelper.SetAttribute("gop_size_min", (byte)codecInfo.m_nGOPSizeMin);
            xmlhelper.SetAttribute("gop_size_max", (byte)codecInfo.m_nGOPSizeMax);
            xmlhelper.SetAttribute("gop_size_value", (byte)codecInfo.m_nGOPSizeValue);
            xmlhelper.SetAttribute("resolution_info_count", (byte)codecInfo.m_nResolutionCount);
            xmlhelper.SetAttribute("resolution_info_value", (byte)codecInfo.m_nResolutionValue);
            xmlhelper.SetAttribute("profile_mode", codecInfo.m_ProfileMode);

            // The children are written in this order, after all the codec attributes.
            MakeResolutionListWXML(xmlhelper, codecInfo, unitCap);
            MakeFramerateListWXML(xmlhelper, codecInfo);
            MakeSensorResolutionWXML(xmlhelper, codecInfo, unitCap);

            xmlhelper.EndNode();
        }

        /// <summary>
        /// The loop runs m_nFrameRateCount times, not m_lstFrameRateInfo.Count times, so the list
        /// must hold at least that many entries.
        /// </summary>
        private void MakeFramerateListWXML(XMLHelper xmlhelper, CodecInfo codecInfo)
        {
            int i = 0;
            if (0 < codecInfo.m_nFrameRateCount)
            {
                do
                {
                    xmlhelper.BeginNode("FRAMERATE");
                    xmlhelper.SetAttribute("framerate", codecInfo.m_lstFrameRateInfo[i]);
                    xmlhelper.EndNode();
                    ++i;
                } while (i < codecInfo.m_nFrameRateCount);
            }
        }

        /// <summary>
        /// The loop runs m_nResolutionCount times and indexes m_lstResolutionInfo, so that list
        /// must hold at least that many entries. This is the same count GetVideoInfoSize multiplies
        /// by 32.
        /// </summary>
        private void MakeResolutionListWXML(XMLHelper xmlhelper, CodecInfo codecInfo, UNIT_CAP unitCap)
        {
            int i = 0;

            if (0 < codecInfo.m_nResolutionCount)
            {
                // Uses the same two capability flags as MakeCodecInfoListWXML, so one rule picks
                // between list-based and per-resolution frame rates.
                long UnitCap_FrameRate_Int = (long)unitCap & Convert.ToInt64(CommonLib.Control.CAM_UNIT_CAP.FR_INT, 16);
                long UnitCap_SECOND_MODEL = (long)unitCap & Convert.ToInt64(CommonLib.Control.CAM_UNIT_CAP.SECOND_MODEL, 16);

                do
                {
                    xmlhelper.BeginNode("RESOLUTION");
                    xmlhelper.SetAttribute("width", codecInfo.m_lstResolutionInfo[i].m_nWidth);
                    xmlhelper.SetAttribute("height", codecInfo.m_lstResolutionInfo[i].m_nHeight);

                    // With neither flag set, every resolution gets the same framerate_max: the
                    // largest value in the whole frame-rate list.
                    if ((UnitCap_FrameRate_Int != Convert.ToInt64(CommonLib.Control.CAM_UNIT_CAP.FR_INT, 16)) &&
                        (UnitCap_SECOND_MODEL != Convert.ToInt64(CommonLib.Control.CAM_UNIT_CAP.SECOND_MODEL, 16)))
                    {
                        if (codecInfo.m_lstFrameRateInfo.Count > 0)
                        {
                            // Starts at 0, so for the list [5,15,30] the loop settles on 30. A
                            // list holding only values of 0 or less yields 0.
                            int nMaxFrame = 0;
                            int j = 0;

                            if (codecInfo.m_lstFrameRateInfo.Count > 0)
                            {
                                do
                                {
                                    if (codecInfo.m_lstFrameRateInfo[j] > nMaxFrame)
                                    {
                                        nMaxFrame = codecInfo.m_lstFrameRateInfo[j];
                                    }

                                    ++j;
                                } while (codecInfo.m_lstFrameRateInfo.Count > j);
                            }

                            xmlhelper.SetAttribute("framerate_max", nMaxFrame);
                        }
                        else
                        {
                            // An empty frame-rate list is logged and 20000 is written, matching
                            // the fallback in MakeCodecInfoListWXML.
                            string strDebug = String.Format("#5-1-Error!!!!! EventManager::MakeResolutionListWXML fr_count[{0}] Index[{1}] !!!!!",
                                                    codecInfo.m_lstFrameRateInfo.Count, 0);
                            NVRUtil.OutputDebugString((int)LOG_LEVEL.LOGLV_ERROR, this, strDebug);
                            xmlhelper.SetAttribute("framerate_max", 20000);
                        }
                        
                    }
                    else
                    {
                        // With either flag set, each resolution carries its own maximum frame
                        // rate.
                        xmlhelper.SetAttribute("framerate_max", codecInfo.m_lstResolutionInfo[i].m_nMaxFramerate);
                    }

                    xmlhelper.SetAttribute("bitrate_CBR_min", codecInfo.m_lstResolutionInfo[i].m_nMinCBRBitrate);
                    xmlhelper.SetAttribute("bitrate_CBR_max", codecInfo.m_lstResolutionInfo[i].m_nMaxCBRBitrate);
                    xmlhelper.SetAttribute("bitrate_VBR_min", codecInfo.m_lstResolutionInfo[i].m_nMinVBRBitrate);
                    xmlhelper.SetAttribute("bitrate_VBR_max", codecInfo.m_lstResolutionInfo[i].m_nMaxVBRBitrate);
                    xmlhelper.SetAttribute("bitrate_CBR_default", codecInfo.m_lstResolutionInfo[i].m_nDefaultCBRBitrate);
                    xmlhelper.SetAttribute("bitrate_VBR_default", codecInfo.m_lstResolutionInfo[i].m_nDefaultVBRBitrate);
                    xmlhelper.SetAttribute("is_truncated", codecInfo.m_lstResolutionInfo[i].m_bTruncated);
                    xmlhelper.EndNode();
                    ++i;
                } while (i < codecInfo.m_nResolutionCount);
            }
        }

        /// <summary>
        /// Writes the codec's single sensor resolution as one width and height child.
        /// </summary>
        private void MakeSensorResolutionWXML(XMLHelper xmlhelper, CodecInfo codecInfo, UNIT_CAP unitCap)
        {
            xmlhelper.BeginNode("SENSOR_RESOLUTION");
            xmlhelper.SetAttribute("width", codecInfo.m_SensorResolution.m_nWidth);
            xmlhelper.SetAttribute("height", codecInfo.m_SensorResolution.m_nHeight);
            xmlhelper.EndNode();
        }

        /// <summary>
        /// The eight line counts are written as attributes before any line nodes. SET_CAMERA_PTZ
        /// leaves out the lines, as in GetBodyLength's local branch.
        /// </summary>
        private void MakeScheduleWXML(XMLHelper xmlhelper, ScheduleRecord schedule, EVENT_TYPE evtType)
        {
            AddBaseUnitAttribute(xmlhelper, schedule);

            // Indexes lists 0 through 7 directly, so m_aScheduleLineList must hold at least eight
            // lists; an empty list gives a count of 0.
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

            if (evtType != EVENT_TYPE.SET_CAMERA_PTZ)
            {
                MakeScheduleLineListWXML(xmlhelper, schedule);
            }
        }

        /// <summary>
        /// Walks the eight lists in order and writes every line of each as a SCHEDULE_LINE node.
        /// The total written equals the line total used in GetBodyLength.
        /// </summary>
        private void MakeScheduleLineListWXML(XMLHelper xmlhelper, ScheduleRecord schedule)
        {
            int i = 0;
            do
            {
                int j = 0;
                // The guard skips empty lists, since the inner do-while would otherwise index
                // element 0.
                if (0 < schedule.m_aScheduleLineList[i].Count)
                {
                    do
                    {
                        xmlhelper.BeginNode("SCHEDULE_LINE");
                        xmlhelper.SetAttribute("type", (int)OBJECT_TYPE_VNP.SCHEDULE);
                        // Each line points back to its schedule through the schedule's UID.
                        xmlhelper.SetAttribute("parent_l_uid", schedule.m_nUID);
                        xmlhelper.SetAttribute("dayofweek", (byte)schedule.m_aScheduleLineList[i][j].m_nDayOfWeek);
                        xmlhelper.SetAttribute("start_hour", schedule.m_aScheduleLineList[i][j].m_nStartHour);
                        xmlhelper.SetAttribute("start_minute", schedule.m_aScheduleLineList[i][j].m_nStartMin);
                        xmlhelper.SetAttribute("end_hour", schedule.m_aScheduleLineList[i][j].m_nEndHour);
                        xmlhelper.SetAttribute("end_minute", schedule.m_aScheduleLineList[i][j].m_nEndMin);
                        xmlhelper.SetAttribute("rec_type", (int)schedule.m_aScheduleLineList[i][j].m_ScheduleType);
                        xmlhelper.SetAttribute("use_holiday", schedule.m_aScheduleLineList[i][j].m_bUseHoliday);
                        xmlhelper.EndNode();
                        ++j;
                    } while (j < schedule.m_aScheduleLineList[i].Count);
                }
                ++i;
            } while (i < 8);
        }

        /// <summary>
        /// All three dates are converted by NVRUtil.ConvertDateTimeToTimeT. Cycle and range type
        /// are narrowed to byte.
        /// </summary>
        private void MakeHolidayWXML(XMLHelper xmlhelper, Holiday holiday)
        {
            AddBaseUnitAttribute(xmlhelper, holiday);

            xmlhelper.SetAttribute("date", NVRUtil.ConvertDateTimeToTimeT(holiday.m_tDate));
            xmlhelper.SetAttribute("cycle_type", (byte)holiday.m_nCycleType);
            xmlhelper.SetAttribute("cycle_count", holiday.m_nCycleCount);
            xmlhelper.SetAttribute("range_start", NVRUtil.ConvertDateTimeToTimeT(holiday.m_tRangeStart));
            xmlhelper.SetAttribute("range_type", (byte)holiday.m_nRangeType);
            xmlhelper.SetAttribute("range_count", holiday.m_nRangeCount);
            xmlhelper.SetAttribute("range_end", NVRUtil.ConvertDateTimeToTimeT(holiday.m_tRangeEnd));
            xmlhelper.SetAttribute("rule", holiday.m_strRule);
        }

        /// <summary>
        /// Writes the schedule's own attributes, then one nested ARCHIVING_TASK node per task, then
        /// one ARCHIVING_CAMERA_UID node per camera. The event type is passed on unchanged to each
        /// task.
        /// </summary>
        private void MakeArchivingScheduleWXML(XMLHelper xmlhelper, ArchivingSchedule arcSchedule, EVENT_TYPE evtType)
        {
            AddBaseUnitAttribute(xmlhelper, arcSchedule);

            // The bool is written as 1 or 0.
            if (arcSchedule.m_ArchivingOverWriteFlag)
                xmlhelper.SetAttribute("overwrite_flag", 1);
            else
                xmlhelper.SetAttribute("overwrite_flag", 0);

            foreach (ArchivingTask arcTask in arcSchedule.m_ArchivingTaskList)
            {
                xmlhelper.BeginNode("ARCHIVING_TASK");
                MakeArchivingTaskWXML(xmlhelper, arcTask, evtType);
                xmlhelper.EndNode();
            }

            foreach (uint noid in arcSchedule.m_ArchivingCameraUIDList)
            {
                xmlhelper.BeginNode("ARCHIVING_CAMERA_UID");
                xmlhelper.SetAttribute("camera_uid", noid);
                xmlhelper.EndNode();
            }
        }

        /// <summary>
        /// Writes the task attributes onto the node the caller opened, either from
        /// ConvertArchivingTaskToWXML or from within a schedule.
        /// </summary>
        private void MakeArchivingTaskWXML(XMLHelper xmlhelper, ArchivingTask arcTask, EVENT_TYPE evtType)
        {
            AddBaseUnitAttribute(xmlhelper, arcTask);

            // A drive index is turned into a disk name with a colon appended, so a returned "D"
            // becomes "D:". An empty name stays empty with no colon.
            string strTargetDisk = CommonUtil.Utility.ConvertDriveIndexToDiskName(arcTask.m_ArchivingTargetDisk);

            if (strTargetDisk.Length != 0)
                strTargetDisk += ":";

            xmlhelper.SetAttribute("target_disk", strTargetDisk);
            xmlhelper.SetAttribute("archiving_type", (uint)arcTask.m_ArchivingType);

            if (arcTask.m_EncryptEnable)
                xmlhelper.SetAttribute("encrypt_enable", 1);
            else
                xmlhelper.SetAttribute("encrypt_enable", 0);

            // Writes the task's unit type through GetVNPObjType, so ARCHIVING_TASK is sent in _VNP
            // numbering.
            xmlhelper.SetAttribute("type", GetVNPObjType(arcTask.m_nType));

            xmlhelper.SetAttribute("period", arcTask.m_ArchivingPeriod);
            xmlhelper.SetAttribute("priority", arcTask.m_Priority);
        }

        /// <summary>
        /// Users and groups share this layout. auth_cam_count is written for both, but only a USER
        /// gets the matching CAMERA children.
        /// </summary>
        private void MakeUserGroupWXML(XMLHelper xmlhelper, User ug, EVENT_TYPE evtType)
        {
            AddBaseUnitAttribute(xmlhelper, ug);

            xmlhelper.SetAttribute("password", ug.m_strPassword);
            xmlhelper.SetAttribute("phone", ug.m_strPhone);
            xmlhelper.SetAttribute("email", ug.m_strEmail);
            xmlhelper.SetAttribute("func_permission", (int)ug.m_nFuncPermission);
            xmlhelper.SetAttribute("auth_cam_count", ug.m_lstAuthCameraUID.Count);

            if (ug.m_nType == UNIT_TYPE.USER)
            {
                MakeUserGroupCameraListWXML(xmlhelper, ug);
            }
        }

        /// <summary>
        /// Writes one CAMERA node per authorised camera UID, in list order, and nothing when the
        /// list is empty.
        /// </summary>
        private void MakeUserGroupCameraListWXML(XMLHelper xmlhelper, User ug)
        {
            int i = 0;
            if (0 < ug.m_lstAuthCameraUID.Count)
            {
                do
                {
                    xmlhelper.BeginNode("CAMERA");
                    xmlhelper.SetAttribute("uid", ug.m_lstAuthCameraUID[i]);
                    xmlhelper.EndNode();
                    ++i;
                } while (i < ug.m_lstAuthCameraUID.Count);
            }
        }

        /// <summary>
        /// The log time is converted by NVRUtil.ConvertDateTimeToTimeT, and the log type is written
        /// as uint.
        /// </summary>
        private void MakeLogItemWXML(XMLHelper xmlhelper, Log log)
        {
            // PD_SetLogItem
            xmlhelper.BeginNode("LOG");

            xmlhelper.SetAttribute("log_datetime", NVRUtil.ConvertDateTimeToTimeT(log.m_nTime));
            xmlhelper.SetAttribute("log_type", (uint)log.m_nType);
            xmlhelper.SetAttribute("description", log.m_strDescription);
            xmlhelper.SetAttribute("user", log.m_strUser);
            xmlhelper.SetAttribute("what", log.m_strWhat);
            xmlhelper.SetAttribute("before", log.m_strBefore);
            xmlhelper.SetAttribute("after", log.m_strAfter);

            xmlhelper.EndNode();
        }

        /// <summary>
        /// Writes one DISK_GROUP per RAID group on the storage server, each holding its physical
        /// and then its virtual disks. Nothing is written for an empty list.
        /// </summary>
        private void MakeRaidDriveGroupListWXML(XMLHelper xmlHelper, StorageServer storage)
		{
			if (0 < storage.m_lstRaidDriveGroupInfo.Count)
			{
				int i = 0;

				RaidDriveGroupInfo RaidDriveGroup;
				do
				{
					RaidDriveGroup = storage.m_lstRaidDriveGroupInfo[i];
					xmlHelper.BeginNode("DISK_GROUP");
					xmlHelper.SetAttribute("index", RaidDriveGroup.m_nIndex);
					xmlHelper.SetAttribute("device_vendor", (int)RaidDriveGroup.m_nDeviceVendor);

					MakePhysicalDiskListXWML(xmlHelper, RaidDriveGroup.m_lstPhysicalDisk);
					MakeVirtualDiskListXWML(xmlHelper, RaidDriveGroup.m_lstVirtualDisk);
					xmlHelper.EndNode();
					++i;
				} while (i < storage.m_lstRaidDriveGroupInfo.Count);
			}
		}

		/// <summary>
		/// Writes a single group with the same node layout as the list method.
		/// </summary>
		private void MakeRaidDriveGroupInfoWXML(XMLHelper xmlHelper, RaidDriveGroupInfo RaidDriveGroupInfo)
		{
			xmlHelper.BeginNode("DISK_GROUP");
			xmlHelper.SetAttribute("index", RaidDriveGroupInfo.m_nIndex);
			xmlHelper.SetAttribute("device_vendor", (int)RaidDriveGroupInfo.m_nDeviceVendor);

			MakePhysicalDiskListXWML(xmlHelper, RaidDriveGroupInfo.m_lstPhysicalDisk);
			MakeVirtualDiskListXWML(xmlHelper, RaidDriveGroupInfo.m_lstVirtualDisk);
			xmlHelper.EndNode();
		}

        /// <summary>
        /// Writes one PHYSICAL_DISK node per entry, giving its slot number and numeric status.
        /// </summary>
        private void MakePhysicalDiskListXWML(XMLHelper xmlHelper, List<PhysicalDiskInfo> physicalDiskList)
		{
			if(0 < physicalDiskList.Count)
			{
				int count = 0;

				do
				{
					PhysicalDiskInfo physicalDisk = physicalDiskList[count];
					xmlHelper.BeginNode("PHYSICAL_DISK");
					xmlHelper.SetAttribute("slot_number", physicalDisk.m_nSlotNumber);
					xmlHelper.SetAttribute("status", (int)physicalDisk.m_nStatus);
					xmlHelper.EndNode();
					++count;
				} while (count < physicalDiskList.Count);
			}
		}

        private void MakePhysicalDiskInfoXWML(XMLHelper xmlHelper, PhysicalDiskInfo physicalDisk)
		{
			xmlHelper.BeginNode("PHYSICAL_DISK");
			xmlHelper.SetAttribute("slot_number", physicalDisk.m_nSlotNumber);
			xmlHelper.SetAttribute("status", (int)physicalDisk.m_nStatus);
			xmlHelper.EndNode();
		}

        /// <summary>
        /// Writes one VIRTUAL_DISK node per entry. Space values use the same 20-bit right shift as
        /// the disk nodes, so 2,147,483,648 becomes 2048.
        /// </summary>
        private void MakeVirtualDiskListXWML(XMLHelper xmlHelper, List<VirtualDiskInfo> virtualDiskList)
		{
			if(0 <virtualDiskList.Count)
			{
				int count = 0;

				VirtualDiskInfo virtualDisk;
				do
				{
					virtualDisk = virtualDiskList[count];
					xmlHelper.BeginNode("VIRTUAL_DISK");
					xmlHelper.SetAttribute("name", virtualDisk.m_strName);
					xmlHelper.SetAttribute("target_id", virtualDisk.m_nTargetID);
					xmlHelper.SetAttribute("status", (int)virtualDisk.m_nStatus);
					xmlHelper.SetAttribute("total_space", (uint)(virtualDisk.m_nTotalSpace >> 20));
					xmlHelper.SetAttribute("used_space", (uint)(virtualDisk.m_nUsedSpace >> 20));
					xmlHelper.SetAttribute("free_space", (uint)(virtualDisk.m_nFreeSpace >> 20));
					xmlHelper.SetAttribute("used_ratio", virtualDisk.m_nUsedRatio);
					xmlHelper.EndNode();
					++count;
				} while (count < virtualDiskList.Count);
			}
		}

		private void MakeVirtualDiskInfoXWML(XMLHelper xmlHelper, VirtualDiskInfo virtualDisk)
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
        /// Creates the EVENT root and returns it to the caller through ref. command is always set;
        /// subcommand is added only when there is at least one data item.
        /// </summary>
        private void MakeBasicXmlPIPE(EventObj evtObj, ref XMLHelper xmlHelper)
		{
			xmlHelper = new XMLHelper("EVENT");
						
			// NVR
			xmlHelper.SetAttribute("command", (int)evtObj.m_nCommand);

			if (evtObj.m_lstData.Count > 0)
			{

				// Compares exact runtime types with GetType() == typeof, so a subclass of
				// StorageServer, User or MasterServer does not match. ConvertObjPIPE repeats the
				// same three checks to pick the body.
				if (evtObj.m_lstData[0].GetType() == typeof(StorageServer))
				{
					// STORAGESERVER
					xmlHelper.SetAttribute("subcommand", (int)SUB_EVENT_TYPE.STORAGE);
				}
				else if (evtObj.m_lstData[0].GetType() == typeof(User))
				{
					// MASTERSERVER USER
					xmlHelper.SetAttribute("subcommand", (int)SUB_EVENT_TYPE.MASTER_USER);
				}
				else if (evtObj.m_lstData[0].GetType() == typeof(MasterServer))
				{
					// CLIENT_INFO_PIPE_PROTOCOL
					xmlHelper.SetAttribute("subcommand", (int)SUB_EVENT_TYPE.MASTER_CLIENT_INFO_PIPE_PROTOCOL);
				}
				else
				{
					// Any other first-item type gets a subcommand only when the event's own
					// sub-command is MASTER_MAP_NAME; otherwise the attribute is left out.
					if (evtObj.m_nSubCommand == SUB_EVENT_TYPE.MASTER_MAP_NAME)
					{
						xmlHelper.SetAttribute("subcommand", (int)SUB_EVENT_TYPE.MASTER_MAP_NAME);
					}
				}
			}
		}

		/// <summary>
		/// Only SET_CONNECT_STG_NOTIFY gets a body. Every other command returns just the header
		/// made by MakeBasicXmlPIPE.
		/// </summary>
		private byte[] ConvertObjtoXMLPacketPIPE(EventObj evtObj, ref XMLHelper xmlHelper)
		{
			if (evtObj.m_nCommand == EVENT_TYPE.SET_CONNECT_STG_NOTIFY)
			{
				ConvertObjPIPE(evtObj, ref xmlHelper);
			}
			// ConvertObjPIPE sets the helper to null when the first item has no converter, and
			// that null propagates here as a null packet.
			if (xmlHelper == null)
			{
				return null;
			}
			xmlHelper.PrintDocument();

			return xmlHelper.XmlToArray();
		}

		/// <summary>
		/// Dispatches on the first data item's exact type. An empty list returns with the helper
		/// unchanged, so the header is still sent.
		/// </summary>
		private void ConvertObjPIPE(EventObj evtObj, ref XMLHelper xmlHelper)
		{
			if (evtObj.m_lstData.Count == 0)
				return;

			if (evtObj.m_lstData[0].GetType() == typeof(StorageServer))
			{
				this.ConvertStorageServerPIPE(evtObj, ref xmlHelper);

			}
			else if (evtObj.m_lstData[0].GetType() == typeof(User))
			{
				this.ConvertUserPIPE(evtObj, ref xmlHelper);

			}
			else if (evtObj.m_lstData[0].GetType() == typeof(MasterServer))
			{
				this.ConvertClientInfoPIPE(evtObj, ref xmlHelper);
			}
			else
			{
				// Dropping the helper throws away the header already built, so the caller returns
				// null instead of a header-only packet.
				xmlHelper = null;
			}
		}

		/// <summary>
		/// Writes four sibling nodes under the EVENT root in this order: STORAGENETWORK,
		/// NICINFOLIST, NTPINFO and SYSTEMSETTING. Each is tagged with the server UID where it has
		/// one.
		/// </summary>
		private void ConvertStorageServerPIPE(EventObj evtObj, ref XMLHelper xmlHelper)
		{
			StorageServer st = (StorageServer)evtObj.m_lstData[0];
			NetworkInfo network = st.m_NetworkInfo;
			NTPInfo ntp = st.m_NTPInfo;
			SystemCfg systemCfg = st.m_SystemCfg;
			int i;
			NicInfo nic2 ;
			NicInfo nic1;

			// Both NIC slots start as fresh NicInfo objects, so a server with fewer than two NICs
			// still writes mac and ip attributes, taken from those defaults.
			nic1 = new NicInfo();
			nic2 = new NicInfo();

			if (network.m_lstNicInfo.Count > 0)
			{
				nic1 = network.m_lstNicInfo[0];
			}

			if (network.m_lstNicInfo.Count > 1)
			{
				nic2 = network.m_lstNicInfo[1];
			}

			// STORAGENETWORK
			xmlHelper.BeginNode("STORAGENETWORK");
			xmlHelper.SetAttribute("storageserver_uid", st.m_nUID);
			xmlHelper.SetAttribute("nic_use_count", network.m_nNicUseCount);
			xmlHelper.SetAttribute("mac1", nic1.m_strMACAddress);
			xmlHelper.SetAttribute("ip_addr1", nic1.m_strIPAddress);
			xmlHelper.SetAttribute("mac2", nic2.m_strMACAddress);
			xmlHelper.SetAttribute("ip_addr2", nic2.m_strIPAddress);
			xmlHelper.SetAttribute("master_control_port", network.m_nMasterControlPort);
			xmlHelper.SetAttribute("storage_control_port", network.m_nStorageControlPort);
			xmlHelper.SetAttribute("storage_media_port", network.m_nStorageMediaPort);
			xmlHelper.SetAttribute("storage_remote_port", network.m_nStorageRemotePort);
			// Reads the stored m_nReservedPort field. MakeNetworkInfoWXML instead writes remote
			// port plus one.
			xmlHelper.SetAttribute("reserved_port", network.m_nReservedPort);
			xmlHelper.EndNode();

			// NICINFOLIST
			xmlHelper.BeginNode("NICINFOLIST");

			// These NIC entries come from the system config list, not from the network info list
			// used for mac1 and mac2.
			if (0 < st.m_SystemCfg.m_lstNicInfo.Count)
			{
				i = 0;
				do
				{
					// NICINFO
					xmlHelper.BeginNode("NICINFO");
					xmlHelper.SetAttribute("nic_name", st.m_SystemCfg.m_lstNicInfo[i].m_strNIC);
					xmlHelper.SetAttribute("mac", st.m_SystemCfg.m_lstNicInfo[i].m_strMACAddress);
					xmlHelper.SetAttribute("ip_addr", st.m_SystemCfg.m_lstNicInfo[i].m_strIPAddress);
					xmlHelper.EndNode();
					++i;
				} while (i < st.m_SystemCfg.m_lstNicInfo.Count);

			}

			// NICINFOLIST is closed even when it has no children, so the wrapper node is written
			// every time.
			xmlHelper.EndNode();	// NICINFOLIST

			// NTPINFO
			xmlHelper.BeginNode("NTPINFO");
			xmlHelper.SetAttribute("storageserver_uid", st.m_nUID);
			xmlHelper.SetAttribute("address", ntp.m_strAddress);
			xmlHelper.SetAttribute("use_schedule", ntp.m_nUseSchedule);
			xmlHelper.SetAttribute("cycle_sec", ntp.m_nCycle);
			xmlHelper.EndNode();

			// SYSTEMSETTING
			xmlHelper.BeginNode("SYSTEMSETTING");
			xmlHelper.SetAttribute("storageserver_uid", st.m_nUID);
			xmlHelper.SetAttribute("language", (int)systemCfg.m_nLanguage);
			xmlHelper.SetAttribute("use_system_restart", systemCfg.m_bUseSysRestart);
			xmlHelper.SetAttribute("system_restart_duration", systemCfg.m_nSysRestartDuration);
			xmlHelper.SetAttribute("system_restart_time", NVRUtil.ConvertDateTimeToTimeT(systemCfg.m_tSysRestartTime));
			xmlHelper.EndNode();


		}

		/// <summary>
		/// Searches the data items for the one whose UID is DEF_NETWORK.DEFAULT_ADMIN_UID and
		/// writes only that user. When no item matches, no USER node is added but the header is
		/// still returned.
		/// </summary>
		private void ConvertUserPIPE(EventObj evtObj, ref XMLHelper xmlHelper)
		{
			User us;
			int i = 0;

			if (0 < evtObj.m_lstData.Count)
			{

				do
				{
					// Each item is read as a Unit to compare its UID. The first match stops the
					// search, so later duplicates are ignored.
					if (((Unit)evtObj.m_lstData[i]).m_nUID == DEF_NETWORK.DEFAULT_ADMIN_UID)
					{
						break;
					}
					++i;
				} while (i < evtObj.m_lstData.Count);

				// The loop ends with i equal to the count when nothing matched, so this check
				// tells a found user from a finished search.
				if (i < evtObj.m_lstData.Count)
				{
					// USER
					us = (User)evtObj.m_lstData[i];
					xmlHelper.BeginNode("USER");
					xmlHelper.SetAttribute("user_uid", us.m_nUID);
					xmlHelper.SetAttribute("name", us.m_strName);
					xmlHelper.SetAttribute("description", us.m_strDescription);
					xmlHelper.SetAttribute("depth_l", us.m_nDepthL);
					xmlHelper.SetAttribute("parent_l_uid", us.m_nParentLID);
					xmlHelper.SetAttribute("password", us.m_strPassword);
					xmlHelper.SetAttribute("phone", us.m_strPhone);
					xmlHelper.SetAttribute("email", us.m_strEmail);
					xmlHelper.EndNode();
				}
			}
		}

		/// <summary>
		/// Reads only the first data item, which ConvertObjPIPE has already checked to be a
		/// MasterServer.
		/// </summary>
		private void ConvertClientInfoPIPE(EventObj evtObj, ref XMLHelper xmlHelper)
		{
			// CLIENT_INFO_PIPE_PROTOCOL
			MasterServer mserver = (MasterServer)evtObj.m_lstData[0];
			xmlHelper.BeginNode("CLIENT_INFO");
			xmlHelper.SetAttribute("client_oid", mserver.m_strClientOID);

			// The connection flag is written as 1 or 0, not as a bool.
			xmlHelper.SetAttribute("is_connect", mserver.m_bClientConnect ? 1 : 0);
			xmlHelper.EndNode();
		}

        /// <summary>
        /// Adds this instance as the source so that callers pass only a level and a message.
        /// </summary>
        private void OutputDebugString(int level, string debug)
        {
            NVRUtil.OutputDebugString(level, this, debug);
        }
        /// <summary>
        /// Hands the string to Encrypt.EncryptString and returns that call's result unchanged.
        /// </summary>
        private String GetPassword(String password)
        {
            return Encrypt.EncryptString(password);
        }

    }

}
