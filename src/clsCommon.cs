using System;
using System.IO;

namespace torvaBex
{
    public static class clsCommon
    {
        public static void LogException(string szText)
        {
            LogException(szText, null, "");
        }

        public static void LogException(string szText, Exception ex)
        {
            LogException(szText, ex, "");
        }

        /// <summary>Appends the time, the text and the exception to today's log file beside the
        /// program.</summary>
        public static void LogException(string szText, Exception ex, string szExtra)
        {
            string szFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
            File.AppendAllText(szFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + szText + (szExtra == "" ? "" : " " + szExtra) + (ex == null ? "" : Environment.NewLine + ex) + Environment.NewLine);
        }

        /// <summary>Rounds half away from zero, as money is rounded on the receipt.</summary>
        public static decimal Round(decimal decValue, int nDigits)
        {
            return Math.Round(decValue, nDigits, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// The member-point licence: true only when the stored key matches the key of this
        /// machine's hardware. The hardware-key scheme is not part of this code and no key ships
        /// with it, so here the check always fails.
        /// </summary>
        public static bool IsMPointActive()
        {
            return false;
        }
    }
}
