/*
 * Builds the response packets sent to control clients and the RESPONSE documents sent to the
 * service manager. MakeResponsePacket frames the header and an optional body through MakePacket.
 * ConvertObjToWXMLPacket chooses the body writer by command, and for some commands by sub-command
 * or by the first data item. ConvertObjtoXMLPacketPIPE fills the caller's XMLHelper by the type of
 * the first item. The remaining helpers write pieces of unit nodes and of the login answer.
 */
using System;
using CommonLib;
using DataXmlHelper;
using NetServerLib;
using Units = CommonLib.Units;
using Control = CommonLib.Control;

namespace DllMstrClientMan
{
    partial class ResponseManager : WxmlConverter
    {
        /// <summary>
        /// The response packet for a control client: the request's command, seq id, result and
        /// param in the header, the converted data as the body. A command with no converter, a
        /// failed request or one with no data sends the header alone.
        /// </summary>
        public void MakeResponsePacket(ref byte[] aBuffer, RequestObj reqObj, uint nSessID)
        {
            byte[] aBody = null;
            // A body is built only for a successful request that has data. This check is also why
            // the converters below can read m_lstData[0] or the last item without a count check.
            if (reqObj.m_nResCode == RES_CODE.NO_ERROR && reqObj.m_lstData.Count > 0)
            {
                aBody = ConvertObjToWXMLPacket(reqObj);
            }

            // The result code goes into the header as an int. Any null body, whether from this
            // check or from a command without a converter, gives a header-only packet.
            aBuffer = MakePacket(vnp_header_tag.TYPE_RESPONSE, (ushort)reqObj.m_nCommand, (ushort)reqObj.m_nSubCommand, nSessID,
                reqObj.m_nSeqID, (int)reqObj.m_nResCode, reqObj.m_nParam, aBody);
        }

        byte[] ConvertObjToWXMLPacket(RequestObj reqObj)
        {
            switch (reqObj.m_nCommand)
            {
                // Under CONTROL_AUTH, LOGIN gets the full login answer and PROV_SIGN_UP gets only
                // the SSL setting. Every other sub-command gets no body.
                case REQ_TYPE.CONTROL_AUTH:
                    if (reqObj.m_nSubCommand == SUB_REQ_TYPE.LOGIN)
                        return ConvertLoginObjToWXMLPacket(reqObj);
                    if (reqObj.m_nSubCommand == SUB_REQ_TYPE.PROV_SIGN_UP)
                    {
                        // The SSL setting is appended after the units.
                        XMLHelper xmlHelper = new XMLHelper("SSL_CONFIG");
                        // The list must end with an SSLConfig, or the cast throws
                        // InvalidCastException.
                        MakeSSLConfigInfoWXML(xmlHelper, (Units.SSLConfig)reqObj.m_lstData[reqObj.m_lstData.Count - 1]);
                        return xmlHelper.XmlToArray();
                    }
                    return null;
                // GET and MINI share the writer for a list of units.
                case REQ_TYPE.WXML_GET:
                case REQ_TYPE.WXML_MINI:
                    return ConvertUnitListToWXMLPacket(reqObj);
                case REQ_TYPE.WXML_GET_DISKLIST:
                // The receive-bitrate request uses the same writer as the disk list.
                case REQ_TYPE.WXML_GET_CAMERA_RECV_BITRATE:
                    return ConvertDiskListToWXMLPacket(reqObj);
                case REQ_TYPE.WXML_GET_CAMERA_REC_HOUR:
                    return ConvertCameraRecHourListToWXMLPacket(reqObj);
                case REQ_TYPE.WXML_GET_BASIC:
                    return ConvertStorageBasicToWXMLPacket(reqObj);
                case REQ_TYPE.WXML_GET_DISKALLOC:
                    return ConvertStorageDiskAllocToWXMLPacket(reqObj);
                case REQ_TYPE.WXML_GET_NAS:
                    return ConvertNetworkDiskInfoToWXMLPacket(reqObj);
                case REQ_TYPE.WXML_GET_RECORD:
                    // The type of the first item picks between the plain record info and the
                    // per-disk record info.
                    if (reqObj.m_lstData[0] is Control.RecordInfo)
                        return ConvertStorageRecordToWXMLPacket(reqObj);
                    return ConvertStorageDiskRecordToWXMLPacket(reqObj);
                case REQ_TYPE.WXML_GET_NETWORK:
                    return ConvertStorageNetworkToWXMLPacket(reqObj);
                case REQ_TYPE.WXML_GET_SYSTEMSETTING:
                    return ConvertSystemSettingToWXMLPacket(reqObj);
                case REQ_TYPE.WXML_GET_VIDEO_INFO:
                    return ConvertVideoInfoToWXMLPacket(reqObj);
                case REQ_TYPE.WXML_GET_NTP:
                    return ConvertNTPToWXMLPacket(reqObj);
                case REQ_TYPE.WXML_GET_SSL_CONFIG:
                    return ConvertSSLConfigToWXMLPacket(reqObj);
                case REQ_TYPE.WXML_GET_RAID_INFO:
                    {
                        XMLHelper xmlHelper = new XMLHelper("DISK_GROUP_LIST");
                        // The first item must be a StorageServer, or the cast throws.
                        MakeRaidDriveGroupListWXML(xmlHelper, (Units.StorageServer)reqObj.m_lstData[0]);
                        return xmlHelper.XmlToArray();
                    }
                case REQ_TYPE.WXML_SET_CFG_EXPORT:
                    return ConvertCfgExportToWXMLPacket(reqObj);
                case REQ_TYPE.WXML_GET_CFG_EXPORT_FILE:
                    return ConvertCfgExportFileToPacket(reqObj);
                case REQ_TYPE.WXML_SET_CFG_IMPORT:
                // Starting an import and polling its progress share one writer.
                case REQ_TYPE.WXML_GET_CFG_IMPORT_PROGRESS:
                    return ConvertCfgImportToWXMLPacket(reqObj);
                case REQ_TYPE.WXML_GET_TIMEZONE_INFO:
                    return ConvertTimeZoneInfoToWXMLPacket(reqObj);
                case REQ_TYPE.WXML_GET_MONITORING_SERVERINFO:
                    return ConvertMonitoringSeverInfoToWXMLPacket(reqObj);
                // Any other command returns null and gets a header-only response.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Each unit as its own node, by its type.
        /// </summary>
        byte[] ConvertUnitListToWXMLPacket(RequestObj reqObj)
        {
            // Unlike the event version, the root here is WXML and carries no attributes of its
            // own.
            XMLHelper xmlHelper = new XMLHelper("WXML");
            foreach (object obj in reqObj.m_lstData)
            {
                // The type tests run in the same order as the event writer. An item that matches
                // no type is skipped.
                if (obj is Units.StorageServer)
                    ConvertStorageToWXML(xmlHelper, (Units.StorageServer)obj);
                else if (obj is Units.Device)
                    ConvertDeviceToWXML(xmlHelper, (Units.Device)obj);
                else if (obj is Units.Camera)
                    ConvertCameraToWXML(xmlHelper, (Units.Camera)obj, reqObj.m_nCommand);
                else if (obj is Units.Video)
                    ConvertVideoToWXML(xmlHelper, (Units.Video)obj);
                else if (obj is Units.AlarmIn)
                    ConvertAlarmInToWXML(xmlHelper, (Units.AlarmIn)obj);
                else if (obj is Units.AlarmOut)
                    ConvertAlarmOutToWXML(xmlHelper, (Units.AlarmOut)obj);
                else if (obj is Units.ScheduleRecord)
                    ConvertScheduleToWXML(xmlHelper, (Units.ScheduleRecord)obj, reqObj.m_nCommand);
                else if (obj is Units.Holiday)
                    ConvertHolidayToWXML(xmlHelper, (Units.Holiday)obj);
                else if (obj is Units.User)
                    ConvertUserGroupToWXML(xmlHelper, (Units.User)obj, reqObj.m_nCommand);
                else if (obj is Units.ArchivingSchedule)
                    ConvertArchivingScheduleToWXML(xmlHelper, (Units.ArchivingSchedule)obj, reqObj.m_nCommand);
                else if (obj is Units.ArchivingTask)
                    ConvertArchivingTaskToWXML(xmlHelper, (Units.ArchivingTask)obj, reqObj.m_nCommand);
                else if (obj is Units.Unit)
                    ConvertRootToWXML(xmlHelper, (Units.Unit)obj);
            }
            return xmlHelper.XmlToArray();
        }

        /// <summary>
        /// The RESPONSE document for the service manager: the body is picked by the first data
        /// item, and for a storage server by the command.
        /// </summary>
        byte[] ConvertObjtoXMLPacketPIPE(RequestObj reqObj, ref XMLHelper xmlHelper)
        {
            // With no data, the helper is serialized as the caller passed it in.
            if (reqObj.m_lstData.Count > 0)
            {
                object obj = reqObj.m_lstData[0];
                // The tests run in order. NTP commands come first, then system-setting commands,
                // and any other command with a StorageServer is written as network settings. For
                // example, a StorageServer item with WXML_GET_BASIC goes to
                // ConvertStorageNetworkPIPE.
                if (obj is Units.StorageServer && (reqObj.m_nCommand == REQ_TYPE.WXML_GET_NTP || reqObj.m_nCommand == REQ_TYPE.WXML_SET_NTP))
                    ConvertNtpPIPE(reqObj, ref xmlHelper);
                else if (obj is Units.StorageServer && (reqObj.m_nCommand == REQ_TYPE.WXML_GET_SYSTEMSETTING || reqObj.m_nCommand == REQ_TYPE.WXML_SET_SYSTEMSETTING))
                    ConvertSystemSettingPIPE(reqObj, ref xmlHelper);
                else if (obj is Units.StorageServer)
                    ConvertStorageNetworkPIPE(reqObj, ref xmlHelper);
                else if (obj is Control.SystemCfg)
                    ConvertSystemSettingPIPE(reqObj, ref xmlHelper);
                else if (obj is Units.MasterServer)
                    ConvertClientInfoPIPE(reqObj, ref xmlHelper);
                else if (obj is Units.User)
                    ConvertUserPIPE(reqObj, ref xmlHelper);
            }
            // The helper is passed by ref, so the one serialized is whatever the converters left
            // in the caller's variable.
            return xmlHelper.XmlToArray();
        }

        void MakeModelCapWXML(XMLHelper xmlhelper, Control.ModelCap modelCap)
        {
            // Writes one MODEL_CAP node per dictionary entry, in the dictionary's enumeration
            // order. An empty dictionary writes nothing.
            foreach (var modelCapPair in modelCap.m_dicModelCap)
            {
                xmlhelper.BeginNode("MODEL_CAP");
                xmlhelper.SetAttribute("model", modelCapPair.Key);
                xmlhelper.SetAttribute("unit_cap", modelCapPair.Value);
                xmlhelper.EndNode();
            }
        }

        /// <summary>
        /// The user's groups follow the user, time zone and model caps in the login answer.
        /// </summary>
        void MakeLoginUserGroupListWXML(XMLHelper xmlhelper, RequestObj reqObj)
        {
            // Items 0 to 2 are the user, the time zone and the model caps, so the groups start at
            // index 3. With three or fewer items, no group is written. Every item from index 3 on
            // must be a User, or the cast throws.
            for (int i = 3; i < reqObj.m_lstData.Count; i++)
            {
                ConvertUserGroupToWXML(xmlhelper, (Units.User)reqObj.m_lstData[i], reqObj.m_nCommand);
            }
        }

        void MakeUserGroupWXML(XMLHelper xmlhelper, Units.User ug, CommonLib.REQ_TYPE reqType)
        {
            AddBaseUnitAttribute(xmlhelper, ug);
            xmlhelper.SetAttribute("description", ug.m_strDescription);
            xmlhelper.SetAttribute("func_permission", (int)ug.m_nFuncPermission);
            // auth_cam_count is the length of m_lstAuthCameraUID, and MakeUserGroupCameraListWXML
            // then writes the camera list from the same user.
            xmlhelper.SetAttribute("auth_cam_count", ug.m_lstAuthCameraUID.Count);
            MakeUserGroupCameraListWXML(xmlhelper, ug);
        }
    }
}
