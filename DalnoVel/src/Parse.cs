/*
 * Converts loosely typed values, such as objects read from data, into ints, longs, dates,
 * booleans, decimals, floats and clock-style strings. Each converter parses the value's ToString()
 * text with the standard Parse method. Most catch any failure and return a fixed default instead.
 * ParseInt is the exception: it maps only null to 0 and lets a bad string throw. All members are
 * static and share no state.
 */
using System;
namespace DalnoVel
{
    public class Parse
    {
        /// <summary>
        /// int型转换
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static int ParseInt(Object s)
        {
            if (s == null)
                return 0;
            // Text that is not a whole number, or is outside the int range, throws to the caller
            // here.
            return int.Parse(s.ToString());
        }
        /// <summary>
        /// 长整型转换
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static long ParseLong(Object s)
        {
            // A null argument throws inside the try when ToString is called, so it returns 0 just
            // like overflow or bad text.
            try
            {
                return long.Parse(s.ToString());
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// 时间转换
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static DateTime ParseDateTime(Object s)
        {
            try
            {
                return System.DateTime.Parse(s.ToString());
            }
            catch
            {
                // Unparseable input returns the current time; ParseDateTimeSync returns MinValue
                // instead, so callers can tell a failure apart.
                return DateTime.Now;
            }
        }
        /// <summary>
        /// Same parse as ParseDateTime, but a failure returns the MinValue sentinel rather than the
        /// current time.
        /// </summary>
        public static DateTime ParseDateTimeSync(Object s)
        {
            try
            {
                return System.DateTime.Parse(s.ToString());
            }
            catch
            {
                return DateTime.MinValue;
            }
        }
        /// <summary>
        /// bool型转换
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool ParseBool(Object s)
        {

            // Only "true"/"false" parse, ignoring case. "1" or null yields false.
            try
            {
                return bool.Parse(s.ToString());
            }
            catch
            {
                return false;
            }


        }
        public static int ParseBoolToInt(bool s)
        {
            if (s)
                return 1;
            return 0;
        }
        public static string ParseBoolToIntString(bool s)
        {
            if (s)
                return "1";
            return "0";
        }
        public static string ParseBoolToString(bool s)
        {
            if (s)
                return "是";
            return "否";
        }
        /// <summary>
        /// decimal型转换
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static decimal ParseDecimal(Object s)
        {
            try
            {
                // DateTime.Parse, decimal.Parse and float.Parse in these methods all read the text
                // with the current culture's rules.
                return decimal.Parse(s.ToString());
            }
            catch
            {
                return 0;
            }

        }
        /// <summary>
        /// 浮点型转换
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static float ParseFloat(Object s)
        {
            try
            {
                return float.Parse(s.ToString());
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// 秒到clockTime
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string SecondToDuration(Object s)
        {
            try
            {
                // Parsed as decimal so fractional seconds are accepted. The cast below truncates
                // them, and a value too large for int throws and falls to the default.
                decimal sec = decimal.Parse(s.ToString());
                // Example: 3725.9 becomes 3725, giving ss 5, mm 62 % 60 = 2, hh 1, so the result
                // is "01:02:05".
                int ss = (int)sec % 60;
                int mm = (int)sec / 60 % 60;
                // Hours are not wrapped at 24, so 90000 seconds gives "25:00:00". D2 pads to two
                // digits but allows more.
                int hh = (int)sec / 3600;
                return string.Format("{0:D2}", hh) + ":" + string.Format("{0:D2}", mm) + ":" + string.Format("{0:D2}", ss);
            }
            catch
            {
                return "00:00:00";
            }
        }
    }

}
