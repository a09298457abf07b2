/*
 * Reads the status block, paging block, action items and select items out of an XML API response.
 * APIStatus and APIPageInfo each read the first element of their tag found under the root, and
 * APIStatus passes the children of SuggestActionItems to APIActionItemList. Every method catches
 * all exceptions: APIStatus turns a failure into a false status, APIPageInfo keeps whatever fields
 * it had already set, and the two list methods return null.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace DalnoVel
{
    /// <summary>
    /// 网络API基础类
    /// </summary>
    public class Basic
    {
        /// <summary>
        /// 解析网络API中的状态值
        /// </summary>
        public StatusInfo APIStatus(XmlDocument xd)
        {
            // A response with no StatusInfo element counts as success, while any exception while
            // reading one, such as a missing child element or a non-numeric Version, yields Status
            // false with a parse-error ReturnCode.
            StatusInfo status = new StatusInfo();
            try
            {
                XmlElement xme = xd.DocumentElement;
                
                XmlNodeList xnl = null;

                // GetElementsByTagName searches all descendants of the root, so the block may sit
                // at any depth, and only the first match is read.
                if (xme != null && xme.GetElementsByTagName("StatusInfo").Count > 0)
                {
                    xnl = xme.GetElementsByTagName("StatusInfo");

                    // Only the exact text "1" means success, so "true" or " 1" give false.
                    status.Status = xnl[0]["Status"].InnerText == "1";
                    status.ReturnCode = xnl[0]["ReturnCode"].InnerText;
                    status.ErrorDetailCode = xnl[0]["ErrorDetailCode"].InnerText;
                    status.Version = Convert.ToInt32(xnl[0]["Version"].InnerText);

                    // The action list is read only when that element exists and has children,
                    // otherwise SuggestActionItems is left unassigned here.
                    if (xnl[0]["SuggestActionItems"] != null && xnl[0]["SuggestActionItems"].ChildNodes.Count > 0)
                    {
                        status.SuggestActionItems = APIActionItemList(xnl[0]["SuggestActionItems"].ChildNodes);
                    }
                }
                else
                {
                    status.Status = true;
                }
            }
            catch (Exception)
            {
                status.Status = false;
                status.ReturnCode = "解析数据错误";
            }
            return status;
        }

        /// <summary>
        /// 解析网络API中的分页信息
        /// </summary>
        public PageInfo APIPageInfo(XmlDocument xd)
        {
            // Without a PageInfo element every field keeps its default. If one conversion throws,
            // the fields assigned before it keep their values: a bad TotalPages leaves CurrentPage
            // and PageSize set and TotalCounts unset.
            PageInfo pageInfo = new PageInfo();
            try
            {
                XmlElement xme = xd.DocumentElement;
                
                if (xme != null && xme.GetElementsByTagName("PageInfo").Count > 0)
                {
                    XmlNodeList xnl = xme.GetElementsByTagName("PageInfo");

                    pageInfo.CurrentPage = Convert.ToInt32(xnl[0]["CurrentPage"].InnerText);
                    pageInfo.PageSize = Convert.ToInt32(xnl[0]["PageSize"].InnerText);
                    pageInfo.TotalPages = Convert.ToInt32(xnl[0]["TotalPages"].InnerText);
                    pageInfo.TotalCounts = Convert.ToInt32(xnl[0]["TotalCounts"].InnerText);
                }
            }
            catch (Exception)
            {
            }
            return pageInfo;
        }

        /// <summary>
        /// 解析行动选项
        /// </summary>
        public List<ActionItem> APIActionItemList(XmlNodeList xnlActionItem)
        {
            try
            {
                // A null or empty node list gives an empty list, while an exception gives null, so
                // callers must handle both.
                List<ActionItem> items = new List<ActionItem>();
                ActionItem item = null;

                if (xnlActionItem != null && xnlActionItem.Count > 0)
                {
                    foreach(XmlNode xn in xnlActionItem)
                    {
                        // Each node becomes one item, in node order, and a missing child element
                        // falls back to 0, an empty string or false instead of throwing.
                        item = new ActionItem();

                        item.ZID = xn["ZID"] == null ? 0 : SFun.GetQueryInt(xn["ZID"].InnerText);
                        item.ActionID = xn["ActionID"] == null ? string.Empty : xn["ActionID"].InnerText;
                        item.ActionName = xn["ActionName"] == null ? string.Empty: xn["ActionName"].InnerText;
                        item.ActionType = xn["ActionType"] == null ? string.Empty: xn["ActionType"].InnerText;
                        item.SourceID = xn["SourceID"] == null ? string.Empty: xn["SourceID"].InnerText;
                        item.IMG = xn["IMG"] == null ? string.Empty: xn["IMG"].InnerText;
                        item.Description = xn["Description"] == null ? string.Empty : xn["Description"].InnerText;
                        item.ActionParam = xn["ActionParam"] == null ? string.Empty : xn["ActionParam"].InnerText;
                        item.DefaultAction = xn["DefaultAction"] == null ? false : Parse.ParseBool(xn["DefaultAction"].InnerText);

                        items.Add(item);
                    }
                }
                return items;   
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 解析通用下拉筛选器
        /// </summary>
        public List<ApiSelectItem> APISelectItem(XmlNodeList xnlSelectItem)
        {
            try
            {
                // The contract matches APIActionItemList: an empty list for no nodes, null on an
                // exception, and an empty string for a missing Text or Value child.
                List<ApiSelectItem> items = new List<ApiSelectItem>();
                ApiSelectItem item = null;

                if (xnlSelectItem != null && xnlSelectItem.Count > 0)
                {
                    foreach (XmlNode xn in xnlSelectItem)
                    {
                        item = new ApiSelectItem();

                        item.Text = xn["Text"] == null ? string.Empty : xn["Text"].InnerText;
                        item.Value = xn["Value"] == null ? string.Empty : xn["Value"].InnerText;                      

                        items.Add(item);
                    }
                }
                
                return items;
            }
            catch (Exception)
            {
                return null;
            }          
        }
    }
}
