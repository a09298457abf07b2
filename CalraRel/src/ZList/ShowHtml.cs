/*
 * Builds ShowWeb's URL from SourceID: "{0}" becomes the stored UserName, then the result is
 * unescaped and Base64-decoded.
 */
using System;
using DalnoVel;

namespace CalraRel.ZList
{
    /// <summary>
    /// html应用：SourceID是网址（"{0}"换成用户名，再反转义、Base64解码，同ZForm的单页浏览器），
    /// 经转码服务显示，链接的处理同ShowWeb。
    /// </summary>
    public class ShowHtml : ShowWeb
    {
        public ShowHtml(string sourceID)
            : base(Encrypt.DecodeBase64(Uri.UnescapeDataString(sourceID.Replace("{0}", Registry.ReadValue("UserName")))))
        {
        }
    }
}
