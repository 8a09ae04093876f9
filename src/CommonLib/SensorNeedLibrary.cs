using System;

namespace CommonLib.SensorNeedLibrary
{
    public enum CAMERA_AUTH_INFO
    {
        NONE,
    }
}

namespace CommonLib.CoordinateInfo
{
    /// <summary>
    /// The system time that a time-change event carries.
    /// </summary>
    public class SystemTimeInfo
    {
        public DateTime m_tDate;
    }
}
