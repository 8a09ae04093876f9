// Stand-in: the C runtime (msvcrt) time calls, computed in managed code from this machine's
// clock and time zone, for hosts without msvcrt.
using System;
using System.Runtime.InteropServices;

namespace DllMstrClientMan
{
    public static unsafe class DLLMethods
    {
        // The C runtime's globals: seconds west of UTC, and 1 when the zone has daylight saving.
        private static int* s_pTimezone = (int*)Marshal.AllocHGlobal(sizeof(int));
        private static int* s_pDaylight = (int*)Marshal.AllocHGlobal(sizeof(int));

        /// <summary>
        /// Reads the machine's time zone into the globals.
        /// </summary>
        public static void _tzset()
        {
            TimeZoneInfo.ClearCachedData();
            TimeZoneInfo zone = TimeZoneInfo.Local;
            *s_pTimezone = -(int)zone.BaseUtcOffset.TotalSeconds;
            *s_pDaylight = zone.SupportsDaylightSavingTime ? 1 : 0;
        }

        /// <summary>
        /// Seconds since 1970-01-01 UTC, also stored at pTime when it is not null.
        /// </summary>
        public static long _time64(long* pTime)
        {
            long lTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            if (pTime != null)
                *pTime = lTime;
            return lTime;
        }

        public static int* __timezone()
        {
            return s_pTimezone;
        }

        public static int* __daylight()
        {
            return s_pDaylight;
        }
    }
}
