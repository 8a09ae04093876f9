namespace CommonLib
{
    public class Defines
    {
        public const int MAX_CAMERA_TOTAL = 512;
        public const int GENERAL_FRAMERATE = 30;
        /// <summary>
        /// Unit capability bits above the device's own UNIT_CAP bits.
        /// </summary>
        public const long UCAP_SUPPORT_VMAX = 0x1000000000000000;
        public const long UCAP_SUPPORT_VMANAGER = 0x2000000000000000;
    }

    public class DEF_NETWORK
    {
        /// <summary>
        /// One heartbeat period in ms.
        /// </summary>
        public const int HEARTBEAT_TIME = 10000;
        public const uint LOCAL_STORAGE_UID = 1;
        public const uint DEFAULT_ADMIN_UID = 1;
    }
}
