/*
 * Static checks for registration input (a name, a mobile number and an e-mail address), each
 * returning true only when the string passes.
 */
using System.Text.RegularExpressions;

namespace DalnoVel
{
    public class RegisterValidate
    {
        /// <summary>
        /// 检查姓名是否合法
        /// </summary>
        public static bool ValidateName(string str)
        {
            // Null or empty input fails early, which also keeps Substring(0, 1) from throwing on
            // an empty string.
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }

            // Only the first character is tested against the letter pattern, plus a minimum length
            // of 4, so "a123" passes while "1abc" and "abc" fail.
            string pattern = @"[a-zA-Z]";
            string pattern2 = str.Substring(0, 1);

            Regex re = new Regex(pattern, RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (re.IsMatch(pattern2) && str.Length >= 4)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检查手机号码是否合法
        /// </summary>
        public static bool ValidatePhone(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }

            string pattern = @"[0-9]";
            string pattern2 = str.Substring(0, 1);

            Regex re = new Regex(pattern, RegexOptions.Compiled | RegexOptions.Singleline);
            // The string must be 11 characters long, start with "1" and match the digit pattern,
            // so "13800000000" passes and "23800000000" fails.
            if (re.IsMatch(str) && str.Length == 11 && (pattern2 == "1"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检查电子邮箱格式是否合法
        /// </summary>
        public static bool ValidateEmail(string str)
        {
            string pattern = @"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";

            Regex re = new Regex(pattern, RegexOptions.Compiled | RegexOptions.Singleline);

            // The pattern is anchored, so it must match the whole string.
            if (re.IsMatch(str))
            {
                return true;
            }
            return false;
        }
    }

}
