using System;

namespace CommonUtil
{
    public class Win32API
    {
        /// <summary>
        /// Milliseconds since the system started, wrapping around after 49.7 days.
        /// </summary>
        public static uint GetTickCount()
        {
            return (uint)Environment.TickCount;
        }

        /// <summary>
        /// Milliseconds from nStart to nEnd, correct across one wrap-around.
        /// </summary>
        public static uint GetTickDiff(uint nStart, uint nEnd)
        {
            return unchecked(nEnd - nStart);
        }
    }
}
