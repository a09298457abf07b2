/*
 * Helper functions that read numbers and dates leniently, cut and wrap text for drawing, and read
 * the phone's IMSI and IMEI through TAPI. Each one returns a fixed fallback rather than throwing
 * on null or unparsable input. The two text-layout methods measure independently and may not
 * agree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using TapiLib;

namespace DalnoVel
{
    /// <summary>
    /// 公共函数：宽松的取值、文字排版和手机信息
    /// </summary>
    public class SFun
    {
        /// <summary>
        /// int型取值：null、空串或不是数字时为0
        /// </summary>
        public static int GetQueryInt(object s)
        {
            // Any object is accepted and read through its trimmed ToString. Examples: " 12 " gives
            // 12, "abc" gives 0, and a value beyond int's range also gives 0 because TryParse
            // fails.
            int i;
            if (s == null || !int.TryParse(s.ToString().Trim(), out i))
                return 0;
            return i;
        }

        /// <summary>
        /// 长整型取值：null、空串或不是数字时为0
        /// </summary>
        public static long GetQueryLong(string s)
        {
            long l;
            if (s == null || !long.TryParse(s.Trim(), out l))
                return 0;
            return l;
        }

        /// <summary>
        /// 时间取值：不能解析时为DateTime.MinValue
        /// </summary>
        public static DateTime GetQueryDateTime(string s)
        {
            DateTime d;
            // Parsing uses the current culture, so the same string can give different dates on
            // differently configured phones.
            if (s == null || !DateTime.TryParse(s.Trim(), out d))
                return DateTime.MinValue;
            return d;
        }

        /// <summary>
        /// 取左边len个字符，不足时返回全部
        /// </summary>
        public static string Left(string s, int len)
        {
            if (s == null)
                return string.Empty;
            return s.Length > len ? s.Substring(0, len) : s;
        }

        /// <summary>
        /// 按宽度把文字分成多行；"\n"另起一行。至少返回一行
        /// </summary>
        public static List<string> GetStringLine(Graphics g, Font font, int width, string text)
        {
            List<string> lines = new List<string>();
            string line = string.Empty;
            foreach (char c in text ?? string.Empty)
            {
                if (c == '\n')
                {
                    lines.Add(line);
                    line = string.Empty;
                }
                else if (c != '\r')
                {
                    // The empty-line check means every line gets at least one character. A single
                    // character wider than width still goes on its own line instead of looping
                    // forever.
                    if (line != string.Empty && g.MeasureString(line + c, font).Width > width)
                    {
                        lines.Add(line);
                        line = string.Empty;
                    }
                    line += c;
                }
            }
            // The last line is always added. An empty or null text gives one empty line, and "a\n"
            // gives "a" and an empty line.
            lines.Add(line);
            return lines;
        }

        /// <summary>
        /// 文字在给定宽度内排版后的高度
        /// </summary>
        public static int GetStringHeight(int width, string text, Font font)
        {
            // A 1×1 bitmap supplies a Graphics for measuring. The height comes from
            // MeasureString's own wrapping, not from GetStringLine.
            using (Bitmap bmp = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                return (int)Math.Ceiling(g.MeasureString(text, font, width).Height);
            }
        }

        /// <summary>
        /// 读取SIM卡的IMSI，imei返回手机的IMEI；读不到时都为空串
        /// </summary>
        public static string GetIMSINumber(out string imei)
        {
            GeneralInfo info = new GeneralInfo();
            imei = string.Empty;
            // When GetGeneralInfo returns false, both results stay empty. Otherwise SerialNumber
            // is returned as the IMEI and SubscriberNumber as the IMSI.
            if (!new Tapi().GetGeneralInfo(out info.Manufacturer, out info.Model, out info.Revision, out info.SerialNumber, out info.SubscriberNumber))
                return string.Empty;
            imei = info.SerialNumber;
            return info.SubscriberNumber;
        }
    }
}
