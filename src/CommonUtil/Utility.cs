using System;
using System.Collections.Generic;
using CommonLib;

namespace CommonUtil
{
    public class Utility
    {
        /// <summary>
        /// Drive index 0 is "A", 25 is "Z"; any other index has no drive name.
        /// </summary>
        public static string ConvertDriveIndexToDiskName(int nIndex)
        {
            if (nIndex < 0 || nIndex > 25)
                return "";
            return ((char)('A' + nIndex)).ToString();
        }

        /// <summary>
        /// Position of the frame rate in the device's list; the list's count when it is not there.
        /// </summary>
        public static int GetDevRefreshRateIndex(FRAMERATE_TYPE nFrameRate, List<int> lstFrameRate)
        {
            int nIndex = lstFrameRate.IndexOf((int)nFrameRate);
            return nIndex < 0 ? lstFrameRate.Count : nIndex;
        }
    }
}
