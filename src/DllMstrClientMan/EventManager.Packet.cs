/*
 * Builds the framed packet that carries an event to a control client. MakeEventPacket frames it
 * with MakePacket from WxmlConverter, and the body comes from ConvertObjToWXMLPacket. That method
 * picks a converter by the type of the first data item, and for a storage server by the command as
 * well. The unit-list converter writes the event's codes on an EVENT root and then one node per
 * item.
 */
using System;
using CommonLib;
using CommonLib.Control;
using CommonLib.CoordinateInfo;
using CommonLib.Units;
using DataXmlHelper;
using NetServerLib;

namespace DllMstrClientMan
{
    partial class EventManager : WxmlConverter
    {
        /// <summary>
        /// The event packet for a control client: the event's command and sub-command in the
        /// header, its data as the WXML body.
        /// </summary>
        public void MakeEventPacket(ref byte[] aBuffer, EventObj evtObj, uint nSessID)
        {
            // Every event carries a result code of 0, and nSessID is the receiving client's
            // session rather than a value from evtObj. MakePacket turns a null body into an empty
            // one, so an event with no matching converter still goes out as the header alone.
            aBuffer = MakePacket(vnp_header_tag.TYPE_EVENT, (ushort)evtObj.m_nCommand, (ushort)evtObj.m_nSubCommand, nSessID,
                evtObj.m_nSeqID, 0, evtObj.m_nParam, ConvertObjToWXMLPacket(evtObj));
        }

        private byte[] ConvertObjToWXMLPacket(EventObj evtObj)
        {
            // An event with no data items still gets a body, holding its time information.
            if (evtObj.m_lstData.Count == 0)
                return ConvertEventTimeInfoToWXMLPacket(evtObj);

            // Only the first item chooses the converter, and the converter then receives the whole
            // event with all of its items.
            object obj = evtObj.m_lstData[0];
            if (obj is Log)
                return ConvertLogToWXMLPacket(evtObj);
            if (obj is RaidDriveGroupInfo)
                return ConvertRaidDriveGroupListToWXMLPacket(evtObj);
            if (obj is SystemTimeInfo)
                return ConvertSystemTimeInfoToWXMLPacket(evtObj);
            // A StorageServer whose command is neither of these two goes on to the later checks.
            if (obj is StorageServer && evtObj.m_nCommand == EVENT_TYPE.DISK_LIST_UPDATE)
                return ConvertDiskListToWXMLPacket(evtObj);
            if (obj is StorageServer && evtObj.m_nCommand == EVENT_TYPE.CAMERA_DISK_INFO_UPDATE)
                return ConvertStorageRecordToWXMLPacket(evtObj);
            if (obj is Unit)
                return ConvertUnitListToWXMLPacket(evtObj);
            // A null here becomes an empty body in MakePacket.
            return null;
        }

        /// <summary>
        /// The event's codes on the EVENT root, then each unit as its own node, by its type.
        /// </summary>
        private byte[] ConvertUnitListToWXMLPacket(EventObj evtObj)
        {
            XMLHelper xmlhelper = new XMLHelper("EVENT");
            xmlhelper.SetAttribute("event_id", GetEventID(evtObj.m_nCommand));
            xmlhelper.SetAttribute("event_type", GetEventType(evtObj.m_nCommand));
            xmlhelper.SetAttribute("sub_type", GetSubEventType(evtObj));
            xmlhelper.SetAttribute("param", GetEventParam(evtObj.m_nParam));
            // The cast holds because ConvertObjToWXMLPacket reaches this method only when the
            // first item is a Unit. obj_type describes that first item, even when later items
            // differ.
            xmlhelper.SetAttribute("obj_type", GetVNPObjType(((Unit)evtObj.m_lstData[0]).m_nType));
            xmlhelper.SetAttribute("event_datetime", NVRUtil.ConvertDateTimeToTimeT(evtObj.m_tEvent));

            foreach (object obj in evtObj.m_lstData)
            {
                // The tests run in a fixed order, and the plain Unit test comes last as the
                // catch-all, which writes a root node. An item that matches none of the types is
                // skipped without a node.
                if (obj is StorageServer)
                    ConvertStorageToWXML(xmlhelper, (StorageServer)obj);
                else if (obj is Device)
                    ConvertDeviceToWXML(xmlhelper, (Device)obj);
                else if (obj is Camera)
                    ConvertCameraToWXML(xmlhelper, (Camera)obj, evtObj.m_nCommand);
                else if (obj is Video)
                    ConvertVideoToWXML(xmlhelper, (Video)obj);
                else if (obj is AlarmIn)
                    ConvertAlarmInToWXML(xmlhelper, (AlarmIn)obj);
                else if (obj is AlarmOut)
                    ConvertAlarmOutToWXML(xmlhelper, (AlarmOut)obj);
                else if (obj is ScheduleRecord)
                    ConvertScheduleToWXML(xmlhelper, (ScheduleRecord)obj, evtObj.m_nCommand);
                else if (obj is Holiday)
                    ConvertHolidayToWXML(xmlhelper, (Holiday)obj);
                else if (obj is User)
                    ConvertUserGroupToWXML(xmlhelper, (User)obj, evtObj.m_nCommand);
                else if (obj is ArchivingSchedule)
                    ConvertArchivingScheduleToWXML(xmlhelper, (ArchivingSchedule)obj, evtObj.m_nCommand);
                else if (obj is ArchivingTask)
                    ConvertArchivingTaskToWXML(xmlhelper, (ArchivingTask)obj, evtObj.m_nCommand);
                else if (obj is Unit)
                    ConvertRootToWXML(xmlhelper, (Unit)obj);
            }
            // The result is the whole EVENT document with its attributes and child nodes,
            // serialized as bytes.
            return xmlhelper.XmlToArray();
        }
    }
}
