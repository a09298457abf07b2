/*
 * Turns a ContentInfo into an HTML page string. Links use about: addresses whose prefix (nav,
 * action, link, image, linkorimg or down) tells what each item is. Both page builders read the
 * ZoomLevel value through Registry.ReadValue and add an x-large body font only when it equals "4".
 * Text and URLs written into markup pass through the private HtmlEncode first. GetHtmlStr empties
 * the list it renders, so the ContentInfo passed in loses its HtmlContentInfos.
 */
using System;
using System.Collections.Generic;
using System.Text;


namespace DalnoVel
{
    public class HtmlShow
    {
        /// <summary>
        /// Builds the page in this order: head, a header from CorpTitle or Title, a rule, a status
        /// or empty-content notice, and then one fragment per item chosen by TYPE. ShowImg affects
        /// only TYPE 2 and 3, which show a placeholder link instead of an img when it is false.
        /// </summary>
        public string GetHtmlStr(DalnoVel.ContentInfo contentInfo, bool ShowImg)
        {
            // cItems refers to the same list as contentInfo.HtmlContentInfos, not a copy. That is
            // why the Clear at the end empties the caller's list.
            List<DalnoVel.HtmlContentInfo> cItems = contentInfo.HtmlContentInfos;
            StringBuilder sb = new StringBuilder();
            // api supplies APIURL, the base address for images, which are loaded through
            // /utility/ImageShow.ashx.
            DalnoVel.API api = new DalnoVel.API();

            string zoomLevel = DalnoVel.Registry.ReadValue("ZoomLevel");

            sb.Append("<html><head>");
            // Any value other than "4", including the "" that ReadValue returns when the key or
            // value is missing, leaves the default font size.
            if (zoomLevel == "4")
            {
                sb.Append("<style>body{font-size:x-large;}</style>");
            }
            sb.Append("</head><body>");

            // A CorpTitle equal to string.Empty selects the bold Title header instead. The date
            // and source lines appear only under a corporate title.
            if (contentInfo.CorpTitle != string.Empty)
            {
                sb.Append("<center style=\"color:blue;text-align:center\">" + HtmlEncode(contentInfo.CorpTitle) + "</center>");
                if (contentInfo.CorpAddDate != string.Empty)
                {
                    sb.Append("<center><br/>日期：" + HtmlEncode(contentInfo.CorpAddDate) + "</center>");
                }
                if (contentInfo.CorpSource != string.Empty)
                {
                    sb.Append("<center><br/>来源：" + HtmlEncode(contentInfo.CorpSource) + "</center>");
                }
            }
            else
            {
                sb.Append("<strong>" + HtmlEncode(contentInfo.Title) + "</strong>");
            }
            sb.Append("<hr />");

            // The status check comes first, so a failed read shows ReturnCode and skips the
            // empty-content notice. The items are still rendered after either message.
            if(!contentInfo.statusInfo.Status){
                sb.Append("网页读取错误，错误信息：" + HtmlEncode(contentInfo.statusInfo.ReturnCode));
            }
            else if (cItems.Count == 0)
            {
                sb.Append("网页内容为空，可能是对方网站故障");
            }

            foreach (DalnoVel.HtmlContentInfo cItem in cItems)
            {
                int nType = cItem.TYPE;
                // TYPE values with no case here, such as 8 or -4, add nothing to the page.
                switch (nType)
                {
                    case -1://跳转到某页的ContentList
                        // NAVID is an int, so it is written without encoding. For example, NAVID
                        // 12 gives the href about:nav:12.
                        sb.Append("<a href=\"about:nav:" + cItem.NAVID + "\">" + HtmlEncode(cItem.TXT) + "</a>\t");
                        break;
                    //TYPE=-2为水平线
                    case -2://水平线
                        sb.Append("<hr/>");
                        break;
                    //TYPE=-3为带超链接的文本
                    case -3:
                        // TYPE -3 takes one of three shapes. With a URL it is an action link
                        // around an image or text; with no URL but an IMGURL it is a bare image;
                        // otherwise it is plain text.
                        if (!string.IsNullOrEmpty(cItem.URL))
                        {
                            sb.Append("<a href=\"about:action:" + HtmlEncode(cItem.URL) + "\">");
                            if (!string.IsNullOrEmpty(cItem.IMGURL))
                            {
                                // Images load through the server's ImageShow.ashx. For example,
                                // IMGURL "a&b" is written as u=a&amp;b, which the browser reads
                                // back as a&b.
                                sb.Append("<img src=\"" + api.APIURL + "/utility/ImageShow.ashx?u=" + HtmlEncode(cItem.IMGURL) + "\" alt=\"" + HtmlEncode(cItem.TXT) + "\" />");
                            }

                            else
                            {
                                // Encoding comes before the replacements, so the inserted <br />
                                // is not escaped. For example, "a  b\r\nc" becomes
                                // "a&nbsp;&nbsp;b<br />c".
                                sb.Append(HtmlEncode(cItem.TXT).Replace(" ", "&nbsp;").Replace("\r\n", "<br />"));
                            }
                            sb.Append("</a>");
                        }
                        else if (!string.IsNullOrEmpty(cItem.IMGURL))
                        {
                            sb.Append("<img src=\"" + api.APIURL + "/utility/ImageShow.ashx?u=" + HtmlEncode(cItem.IMGURL) + "\" alt=\"" + HtmlEncode(cItem.TXT) + "\" />");
                        }
                        else
                        {
                            sb.Append(HtmlEncode(cItem.TXT).Replace(" ", "&nbsp;").Replace("\r\n", "<br />"));
                        }
                        break;
                    case 0://文本
                        // Plain text keeps its spacing and line breaks: each space becomes &nbsp;
                        // and each CRLF becomes <br />. A lone LF is left unchanged.
                        sb.Append(HtmlEncode(cItem.TXT).Replace(" ", "&nbsp;").Replace("\r\n", "<br />"));
                        break;
                    case 1://超链接
                        // Link text turns CRLF into <br /> but keeps spaces as ordinary spaces,
                        // unlike plain text.
                        sb.Append("<a href=\"about:link:" + HtmlEncode(cItem.URL) + "\">" + HtmlEncode(cItem.TXT).Replace("\r\n", "<br />") + "</a>");
                        break;
                    case 2://图片
                        // When ShowImg is false, no image is requested. A placeholder link with
                        // the same about:image: address is written instead.
                        if (ShowImg)
                            sb.Append("<a href=\"about:image:" + HtmlEncode(cItem.IMGURL) + "\"><img src=\"" + api.APIURL + "/utility/ImageShow.ashx?u=" + HtmlEncode(cItem.IMGURL) + "\" alt=\"" + HtmlEncode(cItem.TXT) + "\" /></a><br/>");
                        else
                            sb.Append("<a href=\"about:image:" + HtmlEncode(cItem.IMGURL) + "\">【图片】</a>");
                        break;
                    case 3://紧接图片的超链接
                        // The href joins URL and IMGURL with a colon. For example, URL "p" and
                        // IMGURL "q" give about:linkorimg:p:q.
                        if (ShowImg)
                            sb.Append("<a href=\"about:linkorimg:" + HtmlEncode(cItem.URL) + ":" + HtmlEncode(cItem.IMGURL) + "\"><img src=\"" + api.APIURL + "/utility/ImageShow.ashx?u=" + HtmlEncode(cItem.IMGURL) + "\" alt=\"" + HtmlEncode(cItem.TXT) + "\" /></a><br/>");
                        else
                            sb.Append("<a href=\"about:linkorimg:" + HtmlEncode(cItem.URL) + ":" + HtmlEncode(cItem.IMGURL) + "\">【图片】" + HtmlEncode(cItem.TXT) + "</a>");
                        break;
                    case 4: //嵌入运行器的超链接
                        // TYPE 4 to 7 ignore TXT and show fixed labels. Types 5, 6 and 7 share the
                        // about:down: prefix and differ only in their label.
                        sb.Append("<a href=\"about:link:" + HtmlEncode(cItem.URL) + "\">【内嵌页】</a>\t");
                        break;
                    case 5://下载音乐
                        sb.Append("<a href=\"about:down:" + HtmlEncode(cItem.URL) + "\">音乐文件</a>\t");
                        break;
                    case 6://下载视频
                        sb.Append("<a href=\"about:down:" + HtmlEncode(cItem.URL) + "\">视频文件</a>\t");
                        break;
                    case 7://下载文件
                        sb.Append("<a href=\"about:down:" + HtmlEncode(cItem.URL) + "\">文件下载</a>\t");
                        break;

                }
            }

            sb.Append("</body></html>");
            // Clearing here empties contentInfo.HtmlContentInfos. Calling again with the same
            // object, with Status true, renders the empty-content notice instead of the items.
            // Setting cItems to null affects only the local variable.
            cItems.Clear();
            cItems = null;

            return sb.ToString();
        }

        /// <summary>
        /// Builds a page with the same head and zoom rule as GetHtmlStr, whose body holds the
        /// encoded Title between the opening markup and the closing rules.
        /// </summary>
        public string GetContentShowStr(DalnoVel.ContentInfo contentInfo, bool ShowImg)
        {
            string interHtml = "";

            StringBuilder sb = new StringBuilder();
            string zoomLevel = DalnoVel.Registry.ReadValue("ZoomLevel");

            sb.Append("<html><head>");
            if (zoomLevel == "4")
            {
                sb.Append("<style>body{font-size:x-large;}</style>");
            }
            sb.Append("</head><body>");

            if (interHtml != "")
            {
                sb.Append(interHtml + "<hr />");
            }

            sb.Append("<strong>" + HtmlEncode(contentInfo.Title) + "</strong>");

            sb.Append("<hr />");

            sb.Append("<hr />");
            if (interHtml != "")
            {
                sb.Append("<hr />" + interHtml);
            }
            sb.Append("</body></html>");

            return sb.ToString();



        }

        /// <summary>
        /// Null or empty input is returned unchanged. &amp; is replaced first so the entities added
        /// by the later replacements are not encoded twice: "&lt;a &amp; 'b'&gt;" becomes
        /// "&amp;lt;a &amp;amp; &amp;#39;b&amp;#39;&amp;gt;".
        /// </summary>
        private static string HtmlEncode(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&#39;");
        }
    }
}
