/*
 * Helpers for trace output and Unix-time conversion, beside two log-level enums and camera
 * capability strings. Each OutputDebugString overload writes one line through Trace.WriteLine.
 */
using System;
using System.Diagnostics;

namespace CommonLib.Control
{
    public enum LOG_LEVEL
    {
        LOGLV_ERROR = 1,
        LOGLV_MORE_INFO = 5,
    }

    /// <summary>
    /// Camera capability bits, as hex strings.
    /// </summary>
    public class CAM_UNIT_CAP
    {
        public const string FR_INT = "0x0100000000000000";
        public const string SECOND_MODEL = "0x0200000000000000";
    }

    public class NVRUtil
    {
        /// <summary>
        /// Nested, so NVRUtil.LOG_LEVEL is distinct from the namespace's LOG_LEVEL; L1 is 1 and
        /// each later name adds one.
        /// </summary>
        public enum LOG_LEVEL
        {
            L1 = 1,
            L2,
            L3,
            L4,
            L5,
        }

        public static void OutputDebugString(string strDebug)
        {
            Trace.WriteLine(strDebug);
        }

        public static void OutputDebugString(int nLevel, object sender, string strDebug)
        {
            // Example: level 5 with a ControlSession sender writes "[ControlSession][L5] text"; a
            // null sender gives "[][L5] text".
            Trace.WriteLine(string.Format("[{0}][L{1}] {2}", sender == null ? "" : sender.GetType().Name, nLevel, strDebug));
        }

        public static void OutputDebugString(LEVEL_TYPE nLevel, object sender, string strDebug)
        {
            Trace.WriteLine(string.Format("[{0}][{1}] {2}", sender == null ? "" : sender.GetType().Name, nLevel, strDebug));
        }

        public static void OutputDebugString(LEVEL_TYPE nLevel, object sender, string strFormat, string strDebug)
        {
            OutputDebugString(nLevel, sender, (strFormat ?? "") + strDebug);
        }

        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public static int ConvertDateTimeToTimeT(DateTime tTime)
        {
            // Example: 1970-01-01 00:01:40 UTC gives 100. Local times are turned into UTC first,
            // and the cast drops fractions of a second.
            return (int)(tTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }
    }
}
