/*
 * Derives a login credential string by lowercasing a user name and password, joining them, hashing
 * the UTF-8 bytes with MD5 and returning the digest as Base64. The Base64 helpers never throw, and
 * on failure fall back to the input or an empty string.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace DalnoVel
{
    public class Encrypt
    {
        /// <summary>
        /// 连接参数/用户名/密码，组合加密
        /// </summary>
        /// <param name="UserName">用户名称</param>
        /// <param name="PSW">用户密码</param>
        public static string EncryptUserPassword(string UserName, string PSW)
        {
            // Both parts are lowercased, so "Bob"+"Pw" and "bob"+"pw" give the same hash. A null
            // argument throws here.
            return EncryptMD5(UserName.ToLower() + PSW.ToLower());
        }
        /// <summary>
        /// MD5校验，并且Base64校验
        /// </summary>
        public static string EncryptMD5(String source)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] sor = System.Text.Encoding.UTF8.GetBytes(source);
            byte[] result = md5.ComputeHash(sor, 0, sor.Length);
            md5.Clear();
            // The provider is released before encoding. An MD5 digest is always 16 bytes, so the
            // result is always 24 Base64 characters ending in "==".
            md5.Dispose();
            return EncodeBase64(result);
        }
        /// <summary>
        /// 将字符串改成Base64
        /// </summary>
        public static string EncodeBase64(string code)
        {
            try
            {
                string en = "";
                Byte[] bytes = Encoding.UTF8.GetBytes(code);
                try
                {
                    en = Convert.ToBase64String(bytes);
                }
                catch
                {
                    en = code;
                }
                return en;
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// 将字符串改成Base64，字节型
        /// </summary>
        public static string EncodeBase64(byte[] code)
        {
            try
            {
                string en = "";
                try
                {
                    en = Convert.ToBase64String(code);
                }
                catch
                {
                    // A null array makes ToBase64String throw, which lands here and yields an
                    // empty string.
                    en = string.Empty;
                }
                return en;
            }
            catch
            {
                return "";
            }
        }

        public static String DecodeBase64(String code)
        {
            String decode = "";
            try
            {
                byte[] bytes = Convert.FromBase64String(code);
                decode = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            }
            catch
            {
                // Input that is not valid Base64, such as "abc" (length not a multiple of four),
                // is returned unchanged. Callers cannot tell it apart from a successful decode.
                decode = code;
            }

            return decode;
        }
    }
}
