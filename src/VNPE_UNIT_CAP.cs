/// <summary>
/// Each member is one bit of a 64-bit mask, so a device's capabilities combine with OR and are
/// tested with AND. For example, LIVE | PTZ = 0x21. The underlying type must stay long because
/// members reach bit 53.
/// </summary>
public enum UNIT_CAP : long
{
    /// <summary>
    /// Zero has no bits set, so (mask &amp; CAP_UNIT_NONE) is always zero. Compare the whole mask
    /// for equality to detect "no capabilities".
    /// </summary>
    CAP_UNIT_NONE = 0x00000000,                // 결과가 없을 경우
    CAP_UNIT_LIVE = 0x00000001,                // Live               0 bit
    CAP_UNIT_SEARCH = 0x00000002,                // Search             1 bit
    CAP_UNIT_SEARCH_DEVICE = 0x00000004,                // Search Device      2 bit
    CAP_UNIT_LISTEN = 0x00000008,                // Listen             3 bit
    CAP_UNIT_TALK = 0x00000010,                // Talk               4 bit
    CAP_UNIT_PTZ = 0x00000020,                // PTZ                5 bit
    CAP_UNIT_REPLAY = 0x00000040,                // Replay             6 bit
    CAP_UNIT_SW_UPLOAD = 0x00000080,                // SW Update          7 bit
    CAP_UNIT_CFG_IMPORT = 0x00000100,                // Config import      8 bit
    CAP_UNIT_CFG_EXPORT = 0x00000200,                // Config export      9 bit
    CAP_UNIT_ALARM_OUT_CONTROL = 0x00000400,                // Alarm out control  10 bit
    CAP_UNIT_TIMEZONE = 0x00000800,                // 11 bit
    CAP_UNIT_BACKUP = 0x00001000,                // 12 bit
    CAP_UNIT_BACKUP_DEVICE = 0x00002000,                // 13 bit
    CAP_UNIT_VIDEO_SETTING = 0x00004000,                // 14 bit
    CAP_UNIT_IV = 0x00008000,                // Intelligent video        15 bit
    CAP_UNIT_REC_STATUS = 0x00010000,                // recording info             16 bit
    CAP_UNIT_REC_CONTROL = 0x00020000,                // 17 bit
    CAP_UNIT_PEOPLE_COUNT = 0x00040000,                // 18 bit
    CAP_UNIT_PANORAMA = 0x00080000,                   // 19 bit
    CAP_UNIT_FACE_DETECION = 0x00100000,                // 20 bit
    CAP_UNIT_TRACKING = 0x00200000,                // 21 bit

    CAP_EXTERNAL_AUX = 0x00400000,                // 22 bit : Support external switch control.
    CAP_UNIT_POWER_RESTART = 0x00800000,                // 23 bit  : Support power restart
    CAP_OVERLAP_TRACK_SEARCH = 0x01000000,                // 24 bit : Overlap search 지원하는지 알려줌.
    CAP_UNIT_IV_RULE = 0x02000000,                // 25 bit      : IV rule 개수 가변 지원
    CAP_UNIT_GET_VIDEO_INFO_EX = 0x04000000,                // 26 bit      : Camera detail configuratin

    CAP_UNIT_SET_VIDEO_INFO_EX = 0x08000000,                // 27 bit
    CAP_UNIT_ATC = 0x10000000,                // 28 bit       : Auto tracking for ptz camera
    /// <summary>
    /// 29 bit
    /// </summary>
    CAP_UNIT_AUDIO_DETECTION = 0x20000000,               
    /// <summary>
    /// 30 bit
    /// </summary>
    CAP_UNIT_DAY_NIGHT = 0x40000000,               
    /// <summary>
    /// This value does not fit in int. It is only valid because the enum is long, where it stays
    /// positive.
    /// </summary>
    CAP_UNIT_FISHEYE = 0x80000000,               // 31 bit       : Support fisheye camera mounting type

    /// <summary>
    /// From here on, the values need more than 32 bits. Storing a mask in an int or uint drops
    /// these capabilities.
    /// </summary>
    CAP_UNIT_CAMERA_DEWARPED = 0x100000000,             // 32 bit
    CAP_UNIT_GET_VIDEO_INFO_EX2 = 0x200000000,             // 33 bit       : Video detail config EX
    CAP_UNIT_FORENSIC_SEARCH = 0x400000000,               // 34 bit       : Forensic search
    CAP_UNIT_VIDEO_SUMMARY = 0x800000000,             // 35 bit       : Video summary (synop search)
    CAP_UNIT_AUTO_RECOVERY_BACKUP = 0x1000000000,            // 36 bit

    CAP_UNIT_MULTI_TALK = 0x2000000000,            // 37 bit       : Multi-Talk
    CAP_UNIT_IMAGE_ENHANCEMENT = 0x4000000000,            // 38 bit       : Video image enhancement
    CAP_UNIT_IMAGE_CAMERA = 0x8000000000,            // 39 bit      : Configurable camera image (gamma, backlight, ...)
    CAP_UNIT_AUTOTRACKING = 0x10000000000,           // 40 bit      : ptz auto track
    CAP_UNIT_IMAGE_FOCUS = 0x20000000000,

    CAP_UNIT_DEFOG = 0x40000000000,
    CAP_UNIT_BOOKMARK = 0x80000000000,
    CAP_UNIT_CFG_IMPORT_EXCLUDE_NETWORK = 0x100000000000,
    CAP_UNIT_CFG_IMPORT_EXCLUDE_NETWORK_SELECTABLE = 0x200000000000,
    CAP_UNIT_VIEDO_SUMMARY_BUG_FIX = 0x400000000000,
    CAP_UNIT_DEFOCUSED = 0x800000000000,
    /// <summary>
    /// 49 bit. No member uses bit 48. The values are fixed bit positions, so renumbering would
    /// change the meaning of the masks devices report.
    /// </summary>
    CAP_DIGITAL_PTZ = 0x2000000000000,
    CAP_MOTION_ROI = 0x4000000000000,
    CAP_DIGITAL_PTZ_PROFILE = 0x8000000000000,
    CAP_AUDIO_ANALYTICS = 0x10000000000000,
    /// <summary>
    /// 53 bit
    /// </summary>
    CAP_FOG_DETECTION = 0x20000000000000
}
