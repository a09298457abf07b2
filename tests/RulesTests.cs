/*
 * Checks the static helpers Encrypt, RegisterValidate, Parse and SFun directly against ordinary,
 * empty, null and malformed input. The four facts share no state. Only the wrapping fact needs
 * setup: a Graphics taken from a small bitmap, plus a font, to measure text with.
 */
using System;
using System.Drawing;
using DalnoVel;
using Xunit;

namespace Tests
{
    /// <summary>L4: Encrypt, RegisterValidate and Parse do what their comments say; SFun's lenient reads.</summary>
    public class RulesTests
    {
        [Fact]
        public void EncryptHashesAndBase64()
        {
            // The expected value is built from the lower-cased "userpass". So EncryptUserPassword
            // must lower-case both name and password, join them with nothing between, hash the
            // UTF-8 bytes with MD5 and Base64-encode the digest.
            string expected = Convert.ToBase64String(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes("userpass")));
            Assert.Equal(expected, Encrypt.EncryptUserPassword("User", "PASS"));
            Assert.Equal("5Lit5paH", Encrypt.EncodeBase64("中文"));
            Assert.Equal("中文", Encrypt.DecodeBase64("5Lit5paH"));
            // Text that is not valid Base64 comes back unchanged rather than throwing.
            Assert.Equal("not base64!", Encrypt.DecodeBase64("not base64!"));
            // The byte overload encodes raw bytes, so two bytes give three characters plus one
            // padding sign.
            Assert.Equal("AQI=", Encrypt.EncodeBase64(new byte[] { 1, 2 }));
        }

        [Fact]
        public void RegisterValidateChecksNamePhoneEmail()
        {
            // Accepted and rejected names bound the rule from both sides; a null name returns
            // false instead of throwing.
            Assert.True(RegisterValidate.ValidateName("Ab12"));
            Assert.False(RegisterValidate.ValidateName("Abc"));
            Assert.False(RegisterValidate.ValidateName("1abc"));
            Assert.False(RegisterValidate.ValidateName(null));
            // The phone check needs a leading 1 and eleven characters in all; "1abcdefghi0"
            // passes, so the middle characters need not be digits.
            Assert.True(RegisterValidate.ValidatePhone("13000000000"));
            Assert.True(RegisterValidate.ValidatePhone("1abcdefghi0"));
            Assert.False(RegisterValidate.ValidatePhone("23000000000"));
            Assert.False(RegisterValidate.ValidatePhone("1300000000"));
            Assert.True(RegisterValidate.ValidateEmail("a.b@c.com"));
            // The address must make up the whole string: text around it fails, as does a domain
            // with no dot.
            Assert.False(RegisterValidate.ValidateEmail("x a@b.cn y"));
            Assert.False(RegisterValidate.ValidateEmail("a@b"));
        }

        [Fact]
        public void ParseFallsBackAsDocumented()
        {
            // The fallbacks differ: ParseInt maps null to 0 but lets malformed text throw, while
            // ParseLong returns 0 for the same text.
            Assert.Equal(0, Parse.ParseInt(null));
            Assert.Throws<FormatException>(() => Parse.ParseInt("x"));
            Assert.Equal(0L, Parse.ParseLong("x"));
            Assert.True(Parse.ParseBool("TRUE"));
            // Only "true", in any case, counts; "1" and null both read as false.
            Assert.False(Parse.ParseBool("1"));
            Assert.False(Parse.ParseBool(null));
            // The sync parser falls back to DateTime.MinValue, but ParseDateTime falls back to the
            // current time, hence the five-second window.
            Assert.Equal(DateTime.MinValue, Parse.ParseDateTimeSync("x"));
            Assert.True((DateTime.Now - Parse.ParseDateTime("x")).TotalSeconds < 5);
            // 3665 seconds is 3600 + 60 + 5, printed zero-padded as hours, minutes and seconds;
            // unparsable input gives all zeros.
            Assert.Equal("01:01:05", Parse.SecondToDuration(3665));
            Assert.Equal("00:00:00", Parse.SecondToDuration("x"));
            Assert.Equal(0m, Parse.ParseDecimal("x"));
            Assert.Equal(1.5f, Parse.ParseFloat("1.5"));
            Assert.Equal("1", Parse.ParseBoolToIntString(true));
            Assert.Equal("否", Parse.ParseBoolToString(false));
        }

        [Fact]
        public void SFunReadsLenientlyAndWrapsToWidth()
        {
            // GetQueryInt takes any object: it trims strings, passes ints through and returns 0
            // for null or non-numeric input.
            Assert.Equal(12, SFun.GetQueryInt(" 12 "));
            Assert.Equal(3, SFun.GetQueryInt(3));
            Assert.Equal(0, SFun.GetQueryInt(null));
            Assert.Equal(0, SFun.GetQueryInt("x"));
            // 5000000000 is beyond Int32 range, so the long reader must keep the full value.
            Assert.Equal(5000000000L, SFun.GetQueryLong("5000000000"));
            Assert.Equal(DateTime.MinValue, SFun.GetQueryDateTime(""));
            DateTime now = new DateTime(2026, 12, 14, 10, 30, 0);
            // The time has no fractional seconds, so the round trip through its ToString text can
            // compare equal.
            Assert.Equal(now, SFun.GetQueryDateTime(now.ToString()));
            Assert.Equal("abc", SFun.Left("abcdef", 3));
            Assert.Equal("ab", SFun.Left("ab", 8));

            // The bitmap only supplies a Graphics for measuring; nothing is drawn.
            using (Bitmap b = new Bitmap(10, 10))
            using (Graphics g = Graphics.FromImage(b))
            using (Font f = new Font(FontFamily.GenericSansSerif, 9))
            {
                string text = "one two three four five six seven eight nine ten";
                var lines = SFun.GetStringLine(g, f, 60, text);
                Assert.True(lines.Count > 2);
                // Joining the lines gives back the exact text, so wrapping keeps every space
                // instead of dropping it at breaks.
                Assert.Equal(text, string.Concat(lines));
                // Each line must fit the 60-pixel width, except a single character, which is
                // tolerated when it alone is wider.
                foreach (string l in lines) Assert.True(g.MeasureString(l, f).Width <= 60 || l.Length == 1);
                // A CRLF forces a break and is not kept in either line; empty text gives one empty
                // line, not none.
                Assert.Equal(new[] { "a", "b" }, SFun.GetStringLine(g, f, 200, "a\r\nb"));
                Assert.Equal(new[] { "" }, SFun.GetStringLine(g, f, 200, ""));
                // A narrower width wraps into more lines, so the computed height grows.
                Assert.True(SFun.GetStringHeight(60, text, f) > SFun.GetStringHeight(1000, text, f));
            }
        }
    }
}
