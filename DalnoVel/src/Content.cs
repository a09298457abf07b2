/*
 * Turns XML reply strings into entity objects such as channel lists, subscription items, content
 * pages, forms, options, login and notification results. Each public method loads its string into
 * a new XmlDocument with external resolution turned off and reads the status through
 * Basic.APIStatus. In most methods a successful status then leads to named child elements of the
 * root, and of each matching item element, being copied into a freshly created result object.
 * Status, paging, action item and select item parsing come from Basic, through a new Basic
 * instance for each call. No state is kept between calls, so the methods can be called in any
 * order. Most missing elements fall back to empty text, zero or false; most methods turn any
 * exception into null, while GetHtmlInfo and GetAutoRegStatus return their partly filled object.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DalnoVel;

namespace DalnoVel
{
    /// <summary>各种数据内容实体类  (如:栏目分类实体、动态实体、"我的订阅"的实体、广告实体等等)的摘要说明
    /// 
    /// </summary>
    public class Content
    {
        /// <summary>
        /// 从ziDList与Api传来的XML文件中取到正确格式的数据内容对象
        /// </summary>
        /// <param name="xmlStr"></param>
        /// <returns></returns>
        public ZIDListInfo GetZIDList(string xmlStr)
        {
            #region 读取栏目列表的相关内容

            // Any exception, including malformed XML, makes this method return null rather than a
            // partial result, unlike the APIForm methods.
            try
            {
                // The result object is created first so that status and page info can be attached
                // to it even when the item loop is skipped; channels are appended to zidLists as
                // the ZIDListInfo constructor provides it.
                ZIDListInfo zidListInfo = new ZIDListInfo();
                XmlDocument doc = new XmlDocument();
                // With the resolver cleared, LoadXml does not fetch any external DTD or entity
                // that the text refers to; every method in this class sets it the same way before
                // loading.
                doc.XmlResolver = null;
                doc.LoadXml(xmlStr);
                // Status and page info are both read from the whole document before the status
                // decides whether items are parsed, and each read goes through its own Basic
                // instance.
                zidListInfo.statusInfo = (new Basic()).APIStatus(doc);
                zidListInfo.pageInfo = (new Basic()).APIPageInfo(doc);
                // On a failed status the caller still gets a non-null object that carries status
                // and page info but no parsed channels.
                if (zidListInfo.statusInfo.Status)
                {
                    // Item is matched at any depth in the document, so Item elements nested inside
                    // other structures are read as channels too.
                    XmlNodeList xnlzid = doc.GetElementsByTagName("Item");
                    foreach (XmlNode xn in xnlzid)
                    {
                        // One ZIDList is built for each Item element and added in document order.
                        ZIDList zidItem = new ZIDList();
                        // A missing ZID becomes 0; a present one is converted by SFun.GetQueryInt.
                        zidItem.ZID = (xn["ZID"] == null) ? 0 : SFun.GetQueryInt(xn["ZID"].InnerText);
                        // Each field reads only a direct child element of the Item through the
                        // XmlNode indexer and takes its whole InnerText; for example,
                        // <ZName>News</ZName> gives News and an absent ZName gives an empty
                        // string.
                        zidItem.ZName = (xn["ZName"] == null) ? string.Empty : xn["ZName"].InnerText;
                        zidItem.ZIMG = (xn["ZIMG"] == null) ? string.Empty : xn["ZIMG"].InnerText;
                        zidItem.ImgVer = (xn["ImgVer"] == null) ? string.Empty : xn["ImgVer"].InnerText;
                        // The flag is true only when the element exists and Parse.ParseBool
                        // accepts its text as true; an absent element means false.
                        zidItem.IsSelected = (xn["IsSelected"] != null) && Parse.ParseBool(xn["IsSelected"].InnerText);
                        // When there is no ActionItems child a null list is passed on, and the
                        // action item list is left to APIActionItemList to build from it.
                        XmlNodeList actionlistList = (xn.SelectSingleNode("ActionItems") == null) ? null : xn.SelectSingleNode("ActionItems").ChildNodes;
                        zidItem.actionItemList = (new Basic()).APIActionItemList(actionlistList);
                        zidListInfo.zidLists.Add(zidItem);
                    }
                }
                // The object is returned whether or not the status was successful; null comes only
                // from the catch below.
                return zidListInfo;
            }
            catch (Exception)
            {
                return null;
            }

            #endregion
        }

        /// <summary>
        /// 从用户“我的订阅”里得到实体类里面的范型集合
        /// </summary>
        /// <param name="myDZStr">用户我的订阅收件夹XML文档</param>
        /// <returns>当读取成功时，返回所有"我的订阅"数据内容的实体类</returns>
        public MyDZNewInfo GetMyDZNewList(string myDZStr)
        {
            // Reads a subscription inbox reply into MyDZNewInfo, one MyDZNew for each Item under
            // the root. The shape follows GetZIDList, but numbers here go through Parse.ParseInt
            // rather than SFun.GetQueryInt.
            try
            {
                MyDZNewInfo myDZNewInfo = new MyDZNewInfo();
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(myDZStr);

                myDZNewInfo.statusInfo = (new Basic()).APIStatus(doc);
                myDZNewInfo.pageInfo = (new Basic()).APIPageInfo(doc);
                // When the status fails, MyDZNewList is left as the constructor made it and is
                // returned together with the status and page info.
                if (myDZNewInfo.statusInfo.Status)
                {
                    System.Xml.XmlElement Zendenex = doc.DocumentElement;
                    // Only descendants of the root are searched; the count check skips building
                    // the node list twice when there are no items.
                    if ((Zendenex != null) && (Zendenex.GetElementsByTagName("Item").Count > 0))
                    {
                        XmlNodeList MyDZNewxnl = Zendenex.GetElementsByTagName("Item");
                        foreach (XmlNode xn in MyDZNewxnl)
                        {
                            MyDZNew myDZNewItem = new MyDZNew();
                            // ID, ZID, ContentType and DZID fall back to 0 when their element is
                            // missing; text that is present is handed to Parse.ParseInt as it
                            // stands.
                            myDZNewItem.ID = (xn["ID"] == null) ? 0 : Parse.ParseInt(xn["ID"].InnerText);
                            myDZNewItem.ZID = (xn["ZID"] == null) ? 0 : Parse.ParseInt(xn["ZID"].InnerText);
                            myDZNewItem.Title = (xn["Title"] == null) ? string.Empty : xn["Title"].InnerText;
                            // A missing AddDate is filled with the local time at parse, so such
                            // items look freshly added.
                            myDZNewItem.AddDate = (xn["AddDate"] == null) ? System.DateTime.Now : Parse.ParseDateTime(xn["AddDate"].InnerText);
                            myDZNewItem.WebLink = (xn["WebLink"] == null) ? string.Empty : xn["WebLink"].InnerText;
                            myDZNewItem.SourceID = (xn["SourceID"] == null) ? "" : xn["SourceID"].InnerText;
                            myDZNewItem.ZName = (xn["ZName"] == null) ? string.Empty : xn["ZName"].InnerText;
                            myDZNewItem.ZendenexLink = (xn["ZendenexLink"] == null) ? string.Empty : xn["ZendenexLink"].InnerText;
                            myDZNewItem.ContentType = (xn["ContentType"] == null) ? 0 : Parse.ParseInt(xn["ContentType"].InnerText);
                            myDZNewItem.Summary = (xn["Summary"] == null) ? string.Empty : xn["Summary"].InnerText;
                            // IsSend, IsMail and IsRead are each false unless their element exists
                            // and parses as true.
                            myDZNewItem.IsSend = (xn["IsSend"] != null) && Parse.ParseBool(xn["IsSend"].InnerText);
                            myDZNewItem.SourceName = (xn["SourceName"] == null) ? string.Empty : xn["SourceName"].InnerText;
                            myDZNewItem.IsMail = (xn["IsMail"] != null) && Parse.ParseBool(xn["IsMail"].InnerText);
                            myDZNewItem.IsRead = (xn["IsRead"] != null) && Parse.ParseBool(xn["IsRead"].InnerText);
                            myDZNewItem.DZID = (xn["DZID"] == null) ? 0 : Parse.ParseInt(xn["DZID"].InnerText);
                            myDZNewItem.ImgURL = (xn["ImgURL"] == null) ? string.Empty : xn["ImgURL"].InnerText;
                            myDZNewItem.IMG = (xn["IMG"] == null) ? "" : xn["IMG"].InnerText;
                            // Items keep document order in MyDZNewList, so the first Item in the
                            // reply is the first entry.
                            myDZNewInfo.MyDZNewList.Add(myDZNewItem);
                        }
                    }
                }
                return myDZNewInfo;
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// 从file.Zhui文件中得到藏匿信息集合
        /// </summary>
        /// <param name="rssXMLStr">打开file.Zhui文件中获得的XML字符</param>
        /// <returns>当读取成功时，返回藏匿信息实体类的范型集合</returns>
        public ContentListInfo GetContentList(string rssXMLStr)
        {
            // Builds a channel page in four steps, all only on a successful status: root-level
            // title and back-navigation fields, then LItem sub-channels, then CItem content
            // entries, then the page-level action items.
            try
            {
                ContentListInfo contentInfo = new ContentListInfo();
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(rssXMLStr);
                contentInfo.statusInfo = (new Basic()).APIStatus(doc);
                contentInfo.pageInfo = (new Basic()).APIPageInfo(doc);
                if (contentInfo.statusInfo.Status)
                {
                    // The root element is not null-checked here; an empty root throws and the
                    // method returns null.
                    System.Xml.XmlElement Zendenex = doc.DocumentElement;

                    // Title, BackParam and Comment are read only as direct children of the root,
                    // because the indexer does not search deeper; a Title inside an item is not
                    // picked up here.
                    contentInfo.Title = Zendenex["Title"] == null ? string.Empty : Zendenex["Title"].InnerText;
                    // HasBack is false when it is absent, and BackParam is read whatever HasBack
                    // says.
                    contentInfo.HasBack = Zendenex["HasBack"] != null && Parse.ParseBool(Zendenex["HasBack"].InnerText);
                    contentInfo.BackParam = Zendenex["BackParam"] == null ? string.Empty : Zendenex["BackParam"].InnerText;
                    contentInfo.Comment = Zendenex["Comment"] == null ? string.Empty : Zendenex["Comment"].InnerText;


                    // LItem elements are found at any depth under the root, so LItems nested
                    // inside wrapper elements are all collected, in document order.
                    XmlNodeList lItemxnl = Zendenex.GetElementsByTagName("LItem");
                    if (lItemxnl != null && lItemxnl.Count > 0)
                    {
                        foreach (XmlNode xn in lItemxnl)
                        {
                            LItem litem = new LItem();
                            litem.CataName = (xn["CataName"] == null) ? string.Empty : xn["CataName"].InnerText;
                            litem.ActionParam = (xn["ActionParam"] == null) ? string.Empty : xn["ActionParam"].InnerText;
                            // ContentType is kept as text on LItem and CItem, while MyDZNew stores
                            // it as a number.
                            litem.ContentType = (xn["ContentType"] == null) ? "" : xn["ContentType"].InnerText;


                            // Convert.ToInt32 throws on empty or non-numeric text, which makes the
                            // whole page return null rather than just this item.
                            litem.CataID = (xn["CataID"] == null) ? 0 : Convert.ToInt32(xn["CataID"].InnerText);
                            // SelectSingleNode with a bare name looks only at direct children, so
                            // each LItem uses the first ActionItems element directly under it.
                            XmlNodeList actionList = (xn.SelectSingleNode("ActionItems") == null) ? null : xn.SelectSingleNode("ActionItems").ChildNodes;
                            litem.actionItems = (new Basic()).APIActionItemList(actionList);
                            contentInfo.lItems.Add(litem);
                        }
                    }

                    // CItem entries are gathered after all LItems, so both lists are complete
                    // before the page-level actions are read.
                    XmlNodeList cItemxnl = Zendenex.GetElementsByTagName("CItem");
                    if (cItemxnl != null && cItemxnl.Count > 0)
                    {
                        foreach (XmlNode xn in cItemxnl)
                        {
                            CItem citem = new CItem();
                            // ID and AddDate stay raw strings here; no date parsing is done for
                            // content entries, unlike MyDZNew.AddDate.
                            citem.ID = (xn["ID"] == null) ? string.Empty : xn["ID"].InnerText;
                            citem.Title = (xn["Title"] == null) ? "" : xn["Title"].InnerText;
                            citem.AddDate = (xn["AddDate"] == null) ? string.Empty : xn["AddDate"].InnerText;
                            citem.SourceName = (xn["SourceName"] == null) ? "" : xn["SourceName"].InnerText;
                            citem.WebLink = (xn["WebLink"] == null) ? "" : xn["WebLink"].InnerText;
                            citem.ContentType = (xn["ContentType"] == null) ? string.Empty : xn["ContentType"].InnerText;
                            citem.DownLink = (xn["DownLink"] == null) ? string.Empty : xn["DownLink"].InnerText;
                            citem.Summary = (xn["Summary"] == null) ? "" : xn["Summary"].InnerText;
                            citem.ImgURL = (xn["ImgURL"] == null) ? "" : xn["ImgURL"].InnerText;
                            citem.IMG = (xn["IMG"] == null) ? "" : xn["IMG"].InnerText;
                            // ZID is the only numeric CItem field and is 0 when missing.
                            citem.ZID = (xn["ZID"] == null) ? 0 : Parse.ParseInt(xn["ZID"].InnerText);
                            citem.ZName = (xn["ZName"] == null) ? "" : xn["ZName"].InnerText;
                            XmlNodeList actionList1 = (xn.SelectSingleNode("ActionItems") == null) ? null : xn.SelectSingleNode("ActionItems").ChildNodes;
                            // Each CItem gets its own action list, built separately from the
                            // page-level list below.
                            citem.actionItems = (new Basic()).APIActionItemList(actionList1);
                            contentInfo.cItems.Add(citem);
                        }
                    }

                    // The absolute path only matches a root element named Zendenex; under any other
                    // root name the page-level action list is built from null.
                    XmlNodeList actionlist = (Zendenex.SelectSingleNode("/Zendenex/ActionItems") == null) ? null : Zendenex.SelectSingleNode("/Zendenex/ActionItems").ChildNodes;

                    // The page-level list is set even when no ActionItems element exists, using
                    // whatever APIActionItemList makes of a null list.
                    contentInfo.actionItems = (new Basic()).APIActionItemList(actionlist);
                }
                return contentInfo;
            }
            catch (Exception)
            {
                return null;
            }

        }


        /// <summary>
        /// 得到该栏目中的子列表
        /// </summary>
        /// <param name="rssXMLStr">打开file.Zhui文件中获得的XML字符</param>
        /// <returns>当读取成功时，返回藏匿信息实体类的范型集合</returns>
        public List<LItem> GetChildCataInfo(string rssXMLStr)
        {
            // Returns only a flat list of sub-channel names and numeric IDs and keeps no status,
            // so a failed status and a reply with no LItem both give an empty list.
            try
            {
                List<LItem> childList = new List<LItem>();
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(rssXMLStr);
                StatusInfo statusInfo = ((new Basic()).APIStatus(doc));
                if (statusInfo.Status)
                {

                    System.Xml.XmlElement cataListChild = doc.DocumentElement;
                    // Only CataName and CataID are taken for each child channel; action items are
                    // not read here.
                    if ((cataListChild != null) && (cataListChild.GetElementsByTagName("LItem").Count > 0))
                    {
                        XmlNodeList cataxnlCataChild = cataListChild.GetElementsByTagName("LItem");
                        foreach (XmlNode xn in cataxnlCataChild)
                        {
                            LItem childItem = new LItem();
                            childItem.CataName = (xn["CataName"] == null) ? "" : xn["CataName"].InnerText;
                            // Convert.ToInt32 throws on non-numeric text such as abc, so one bad
                            // CataID makes the whole call return null; <CataID>12</CataID> gives
                            // 12.
                            childItem.CataID = (xn["CataID"] == null) ? 0 : Convert.ToInt32(xn["CataID"].InnerText);
                            childList.Add(childItem);
                        }
                    }

                }
                // The caller gets null only from the catch; otherwise it gets a list that may be
                // empty.
                return childList;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 读取图书相关栏目实体类
        /// </summary>
        public List<ApiSelectItem> GetCataLog(string strXML)
        {
            // Reads text and value pairs for a selection list; a failed status gives an empty
            // list, not null.
            try
            {
                List<ApiSelectItem> items = new List<ApiSelectItem>();
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(strXML);
                StatusInfo statusInfo = ((new Basic()).APIStatus(doc));
                if (statusInfo.Status)
                {
                    System.Xml.XmlElement Zendenex = doc.DocumentElement;
                    // The check is on an Items wrapper but the loop reads Item elements; replies
                    // without an Items element yield an empty list.
                    if ((Zendenex != null) && (Zendenex.GetElementsByTagName("Items").Count > 0))
                    {
                        // Every Item element under the root is read, including any that lie
                        // outside the Items wrapper the check above looked for.
                        XmlNodeList xnl = Zendenex.GetElementsByTagName("Item");
                        foreach (XmlNode xn in xnl)
                        {
                            ApiSelectItem item = new ApiSelectItem();
                            // Text and Value are required; a missing one throws and the whole list
                            // comes back null.
                            item.Text = xn["Text"].InnerText;
                            item.Value = xn["Value"].InnerText;
                            // Options follow document order, so the first Item becomes the first
                            // option.
                            items.Add(item);
                        }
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
        /// 得到表单类型
        /// </summary>
        public ApiFormInfo GetAPIForm(string strXML)
        {
            // Builds a form description: the root Title and action items, then one ApiFormShow for
            // each Item with its field settings and select options.
            try
            {
                ApiFormInfo apiFormInfo = new ApiFormInfo();
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(strXML);
                
                // Only the status is stored for forms; page info is not read.
                apiFormInfo.statusInfo = ((new Basic()).APIStatus(doc));
                if (apiFormInfo.statusInfo.Status)
                {

                    System.Xml.XmlElement Zendenex = doc.DocumentElement;

                    // Every field below falls back to a default when its element is missing, so
                    // only the root itself is checked here.
                    if (Zendenex != null)
                    {
                        apiFormInfo.Title = (Zendenex["Title"] == null) ? string.Empty : Zendenex["Title"].InnerText;
                        XmlNodeList actionlist = (Zendenex.SelectSingleNode("/Zendenex/ActionItems") == null) ? null : Zendenex.SelectSingleNode("/Zendenex/ActionItems").ChildNodes;
                        apiFormInfo.actionItems = (new Basic()).APIActionItemList(actionlist);
                        // Every Item element under the root becomes a form field, in document
                        // order.
                        XmlNodeList xnlgItem = Zendenex.GetElementsByTagName("Item");
                        if ((xnlgItem != null) && (xnlgItem.Count > 0))
                        {
                            foreach (XmlNode xn in xnlgItem)
                            {
                                ApiFormShow apiItem = new ApiFormShow();
                                apiItem.ID = (xn["ID"] == null) ? string.Empty : xn["ID"].InnerText;
                                apiItem.Description = (xn["Description"] == null) ? string.Empty : xn["Description"].InnerText;
                                apiItem.Hint = (xn["Hint"] == null) ? string.Empty : xn["Hint"].InnerText;
                                // The element read here is upper-case TYPE, and its value is kept
                                // as text in Type.
                                apiItem.Type = (xn["TYPE"] == null) ? string.Empty : xn["TYPE"].InnerText;
                                apiItem.DefaultValue = (xn["DefaultValue"] == null) ? string.Empty : xn["DefaultValue"].InnerText;
                                apiItem.CataLogID = (xn["CataLogID"] == null) ? string.Empty : xn["CataLogID"].InnerText;
                                apiItem.AttachCataID = (xn["AttachCataID"] == null) ? string.Empty : xn["AttachCataID"].InnerText;


                                // TextAllowEmpty is false unless the element is present and
                                // Parse.ParseBool accepts its text as true.
                                apiItem.TextAllowEmpty = (xn["TextAllowEmpty"] != null) && (Parse.ParseBool(xn["TextAllowEmpty"].InnerText));
                                // TextMaxLength and InputType default to 0 when absent, so 0 here
                                // must be read as no value given.
                                apiItem.TextMaxLength = (xn["TextMaxLength"] == null) ? 0 : SFun.GetQueryInt(xn["TextMaxLength"].InnerText);
                                // TextReg and TextRegHint are carried as plain text; no pattern is
                                // compiled or checked here.
                                apiItem.TextReg = (xn["TextReg"] == null) ? string.Empty : xn["TextReg"].InnerText;
                                apiItem.TextRegHint = (xn["TextRegHint"] == null) ? string.Empty : xn["TextRegHint"].InnerText;
                                apiItem.InputType = (xn["InputType"] == null) ? 0 : SFun.GetQueryInt(xn["InputType"].InnerText);

                                // Select options come from an SItems child; without one a null
                                // list goes to APISelectItem.
                                XmlNodeList selectItemList = (xn.SelectSingleNode("SItems") == null) ? null : xn.SelectSingleNode("SItems").ChildNodes;
                                // Each field gets its own option list, built from its SItems
                                // children.
                                apiItem.apiSelectItems = (new Basic()).APISelectItem(selectItemList);
                                apiFormInfo.ApiFormShowList.Add(apiItem);
                            }
                        }
                    }
                }
                return apiFormInfo;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 锁定藏匿内容显示的显示的实体类
        /// </summary>
        /// <param name="strXml">file.Zhui文件</param>
        /// <returns>锁定藏匿内容显示的显示的实体类</returns>
        public ContentInfo GetContentShow(string strXml)
        {
            // Reads a content page for display: root fields, a list of typed HTML blocks taken
            // from Item elements, and the page's action items.
            try
            {
                ContentInfo contentInfo = new ContentInfo();
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(strXml);
                contentInfo.statusInfo = (new Basic()).APIStatus(doc);
                contentInfo.pageInfo = (new Basic()).APIPageInfo(doc);
                // Unlike most readers here, the fields below are filled whatever the status says,
                // so a failed reply can still carry a title or redirect.
                System.Xml.XmlElement Zendenex = doc.DocumentElement;
                if (Zendenex != null)
                {
                    contentInfo.RedirectURL = (Zendenex["RedirectURL"] == null) ? string.Empty : Zendenex["RedirectURL"].InnerText;
                    contentInfo.Title = (Zendenex["Title"] == null) ? string.Empty : Zendenex["Title"].InnerText;
                    contentInfo.URL = (Zendenex["URL"] == null) ? string.Empty : Zendenex["URL"].InnerText;
                    // OptimizeMode and CanRefresh use Parse.ParseBool here, whereas GetHtmlInfo
                    // reads OptimizeMode with Convert.ToBoolean.
                    contentInfo.OptimizeMode = (Zendenex["OptimizeMode"] != null) && Parse.ParseBool(Zendenex["OptimizeMode"].InnerText);
                    contentInfo.CanRefresh = (Zendenex["CanRefresh"] != null) && Parse.ParseBool(Zendenex["CanRefresh"].InnerText);
                    // The Corp fields and OrgHTML are copied as InnerText, so any child elements
                    // inside OrgHTML lose their tags and only their text is kept; markup must be
                    // escaped or in CDATA to come through as text.
                    contentInfo.CorpTitle = (Zendenex["CorpTitle"] == null) ? string.Empty : Zendenex["CorpTitle"].InnerText;
                    contentInfo.CorpAddDate = (Zendenex["CorpAddDate"] == null) ? string.Empty : Zendenex["CorpAddDate"].InnerText;
                    contentInfo.CorpSource = (Zendenex["CorpSource"] == null) ? string.Empty : Zendenex["CorpSource"].InnerText;
                    contentInfo.OrgHTML = (Zendenex["OrgHTML"] == null) ? string.Empty : Zendenex["OrgHTML"].InnerText;

                    // Item matches at any depth, so each content block is read no matter how it is
                    // nested under the root.
                    XmlNodeList xnlHTML = Zendenex.GetElementsByTagName("Item");
                    if ((xnlHTML != null) && (xnlHTML.Count > 0))
                    {
                        foreach (XmlNode xn in xnlHTML)
                        {
                            HtmlContentInfo htmlContentInfo = new HtmlContentInfo();
                            // TYPE and NAVID go through Parse.ParseInt and fall back to 0 when
                            // missing, so a block without TYPE is read as type 0.
                            htmlContentInfo.TYPE = (xn["TYPE"] == null) ? 0 : Parse.ParseInt(xn["TYPE"].InnerText);
                            htmlContentInfo.TXT = (xn["TXT"] == null) ? string.Empty : xn["TXT"].InnerText;
                            htmlContentInfo.URL = (xn["URL"] == null) ? string.Empty : xn["URL"].InnerText;
                            htmlContentInfo.IMGURL = (xn["IMGURL"] == null) ? string.Empty : xn["IMGURL"].InnerText;
                            htmlContentInfo.NAVID = (xn["NAVID"] == null) ? 0 : Parse.ParseInt(xn["NAVID"].InnerText);
                            // Colours are stored exactly as given; no format is checked.
                            htmlContentInfo.FORECOLOR = (xn["FORECOLOR"] == null) ? string.Empty : xn["FORECOLOR"].InnerText;
                            htmlContentInfo.BGCOLOR = (xn["BGCOLOR"] == null) ? string.Empty : xn["BGCOLOR"].InnerText;
                            // STRONG and ISDIV are false unless present and parsed as true.
                            htmlContentInfo.STRONG = (xn["STRONG"] != null) && Parse.ParseBool(xn["STRONG"].InnerText);
                            htmlContentInfo.ISDIV = (xn["ISDIV"] != null) && Parse.ParseBool(xn["ISDIV"].InnerText);
                            contentInfo.HtmlContentInfos.Add(htmlContentInfo);
                        }
                    }
                    XmlNodeList actionlist = (Zendenex.SelectSingleNode("/Zendenex/ActionItems") == null) ? null : Zendenex.SelectSingleNode("/Zendenex/ActionItems").ChildNodes;

                    // The action items are read even when no Item was found.
                    contentInfo.actionItems = (new Basic()).APIActionItemList(actionlist);
                }
                // The object is returned for both a successful and a failed status, so callers
                // need to check statusInfo before using the fields.
                return contentInfo;
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// 从用户请求的XML文档中读取动作返回并中此结果
        /// </summary>
        /// <param name="DZStr">返回的ACTION结果</param>
        /// <returns>如果读取成功,则返回ActionResult实体类</returns>
        public ActionResult GetActionResult(string DZStr)
        {
            // Reads only the status and the root-level action items of a reply to a user action;
            // the status does not decide whether the action list is read.
            try
            {
                ActionResult actionResult = new ActionResult();
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(DZStr);
                // The root is taken before the status is read; both come from the same loaded
                // document.
                System.Xml.XmlElement Zendenex = doc.DocumentElement;

                actionResult.statusInfo = ((new Basic()).APIStatus(doc));
                // Unlike the other readers, the root is used before any null check, so a document
                // with no root element returns null through the catch.
                XmlNodeList actionlist = (Zendenex.SelectSingleNode("/Zendenex/ActionItems") == null) ? null : Zendenex.SelectSingleNode("/Zendenex/ActionItems").ChildNodes;

                actionResult.actionItems = (new Basic()).APIActionItemList(actionlist);

                return actionResult;
            }
            catch
            {
                // The bare catch turns any exception, not only XML errors, into null.
                return null;
            }
        }


        /// <summary>
        /// 从用户请求的XML文档中读取动作返回并中此结果
        /// </summary>
        /// <param name="DZStr">返回的ACTION结果</param>
        /// <returns>如果读取成功,则返回StatusInfo实体类</returns>
        public StatusInfo GetResult(string DZStr)
        {
            // Loads the XML and hands the whole document to Basic.APIStatus; nothing else is
            // parsed.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(DZStr);
                // The status is returned as read; null comes back only when the XML cannot be
                // loaded.
                return ((new Basic()).APIStatus(doc));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 读取选项API
        /// </summary>
        /// <param name="strXML"></param>
        /// <returns></returns>
        public ApiOptionListInfo GetOptionList(string strXML)
        {
            // Reads a paged list of options, each with an ID, a name and a description, and stores
            // the status under Status and the paging under CurrentPageInfo.
            try
            {
                ApiOptionListInfo apiOptionListInfo = new ApiOptionListInfo();
                // The option list is built locally and attached to the result only after the loop
                // finishes.
                List<ApiOptionList> apiOptionList = new List<ApiOptionList>();
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(strXML);
                StatusInfo statusInfo = ((new Basic()).APIStatus(doc));
                // The status is stored before the check, so a caller can see it even when nothing
                // else was filled.
                apiOptionListInfo.Status = statusInfo;
                if (statusInfo.Status)
                {
                    System.Xml.XmlElement Zendenex = doc.DocumentElement;
                    // Page info is read only after a successful status, so on failure
                    // CurrentPageInfo keeps its default.
                    apiOptionListInfo.CurrentPageInfo = (new Basic()).APIPageInfo(doc);
                    if ((Zendenex != null) && (Zendenex.GetElementsByTagName("Items").Count > 0))
                    {
                        XmlNodeList xnl = Zendenex.GetElementsByTagName("Item");
                        foreach (XmlNode xn in xnl)
                        {
                            ApiOptionList option = new ApiOptionList();
                            // All three fields are strings that fall back when missing; an Item
                            // with only <OptionName>Red</OptionName> gives an option named Red
                            // with empty ID and description.
                            option.optionID = xn["OptionID"] == null ? "" : xn["OptionID"].InnerText;
                            option.optionName = xn["OptionName"] == null ? "" : xn["OptionName"].InnerText;
                            option.optionDescription = xn["OptionDescription"] == null ? "" : xn["OptionDescription"].InnerText;
                            apiOptionList.Add(option);
                        }
                        // The list is assigned only when an Items element exists; otherwise
                        // ApiOptionLists keeps the constructor's value.
                        apiOptionListInfo.ApiOptionLists = apiOptionList;
                    }
                }
                return apiOptionListInfo;
            }
            catch (Exception)
            {
                return null;
            }
        }        
        
        /// <summary>
        /// 获得优化转码页面实体
        /// </summary>
        /// <param name="xmlStr"></param>
        /// <returns></returns>
        public HtmlPageInfo GetHtmlInfo(string xmlStr)
        {
            // Created before the try so the object exists whichever step fails.
            HtmlPageInfo htmlPageInfo = new HtmlPageInfo();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(xmlStr);
                // Page info is read only after the status succeeds, and is left unset otherwise.
                htmlPageInfo.statusInfo = ((new Basic()).APIStatus(doc));
                if (htmlPageInfo.statusInfo.Status)
                {
                    htmlPageInfo.pageInfo = ((new Basic()).APIPageInfo(doc));

                    //*********根目录元素
                    System.Xml.XmlElement Zendenex = doc.DocumentElement;
                    // Convert.ToBoolean accepts only "True" or "False" in any case; "1" throws and
                    // leaves the object partly filled.
                    htmlPageInfo.OptimizeMode = Zendenex["OptimizeMode"] != null && Convert.ToBoolean(Zendenex["OptimizeMode"].InnerText);
                    htmlPageInfo.Title = Zendenex["Title"] == null ? "" : Zendenex["Title"].InnerText;
                    // This reads a Redirect element, whereas GetContentShow reads RedirectURL.
                    htmlPageInfo.RedirectURL = Zendenex["Redirect"] == null ? "" : Zendenex["Redirect"].InnerText;
                    htmlPageInfo.URL = (Zendenex["URL"] == null) ? string.Empty : Zendenex["URL"].InnerText;


                    // Items are searched from the document node at any depth; only TYPE, TXT, URL,
                    // IMGURL and NAVID are read, so the colour and flag fields stay as a new
                    // HtmlContentInfo has them.
                    XmlNodeList xnl = doc.GetElementsByTagName("Item");
                    foreach (XmlNode xn in xnl)
                    {
                        HtmlContentInfo htmlContentInfo = new HtmlContentInfo();
                        // TYPE is required for each item; a missing one throws, and the items
                        // already added are kept in the returned object.
                        htmlContentInfo.TYPE = Convert.ToInt32(xn["TYPE"].InnerText);
                        htmlContentInfo.TXT = xn["TXT"] == null ? "" : xn["TXT"].InnerText;
                        htmlContentInfo.URL = xn["URL"] == null ? "" : xn["URL"].InnerText;
                        htmlContentInfo.IMGURL = xn["IMGURL"] == null ? "" : xn["IMGURL"].InnerText;
                        // NAVID is 0 when missing, but present text must be a valid integer;
                        // <NAVID>3</NAVID> gives 3, and non-numeric text stops the loop at that
                        // item.
                        htmlContentInfo.NAVID = xn["NAVID"] == null ? 0 : Convert.ToInt32(xn["NAVID"].InnerText);
                        htmlPageInfo.HtmlContentInfos.Add(htmlContentInfo);
                    }
                }  
            }
            catch (Exception)
            {
            }
            // Never null: errors return whatever was filled before the failure.
            return htmlPageInfo;
        }

        /// <summary>
        /// 返回相关检测更新实体类
        /// </summary>
        /// <param name="xmlStr"></param>
        /// <returns></returns>
        public NewCheck GetNewCheck(string xmlStr)
        {
            // Reads, from a check-for-updates reply, the newest item ID as a long and the number
            // of new items.
            try
            {
                NewCheck newCheck = new NewCheck();
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(xmlStr);
                // The status is kept only in a local and is not stored on NewCheck; it only
                // decides whether the two counters are read.
                StatusInfo statInfo = (new Basic()).APIStatus(doc);

                if (statInfo.Status)
                {
                    System.Xml.XmlElement Zendenex = doc.DocumentElement;
                    // Both NewLastID and NewCount are required on success; either missing throws
                    // and null is returned.
                    newCheck.NewLastID = SFun.GetQueryLong(Zendenex["NewLastID"].InnerText);
                    // Both counters are read from direct children of the root, NewLastID through
                    // SFun.GetQueryLong and NewCount through SFun.GetQueryInt.
                    newCheck.NewCount = SFun.GetQueryInt(Zendenex["NewCount"].InnerText);
                }
                // On a failed status an empty NewCheck is returned, not null.
                return newCheck;
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// 获得登陆是否成功
        /// </summary>
        /// <param name="xmlStr"></param>
        /// <returns></returns>
        public LoginStatusInfo GetLoginStatus(string xmlStr)
        {
            // Reads the login status and, on success, the login string from the root.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(xmlStr);
                
                LoginStatusInfo loginStatusInfo = new LoginStatusInfo();
                loginStatusInfo.Status = (new Basic()).APIStatus(doc);
                // On a failed status LoginStr is left as the LoginStatusInfo constructor set it.
                if (loginStatusInfo.Status.Status)
                {
                    System.Xml.XmlElement Zendenex = doc.DocumentElement;
                    // LoginStr is searched at any depth but read only as a direct child of the
                    // root; if it sits deeper the indexer gives null and the method returns null.
                    if ((Zendenex != null) && (Zendenex.GetElementsByTagName("LoginStr").Count > 0))
                    {
                        loginStatusInfo.LoginStr = Zendenex["LoginStr"].InnerText;
                    }

                }
                return loginStatusInfo;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// 获得自动注册信息
        /// </summary>
        /// <param name="xmlStr"></param>
        /// <returns></returns>
        public AutoRegStatusInfo GetAutoRegStatus(string xmlStr)
        {
            // Created before the try so a failure still returns an object; callers must check
            // Status rather than null.
            AutoRegStatusInfo autoRegStatusInfo = new AutoRegStatusInfo();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(xmlStr);
                // The status is stored first, so if a later read throws, the returned object still
                // carries it.
                autoRegStatusInfo.Status = (new Basic()).APIStatus(doc);
                if (autoRegStatusInfo.Status.Status)
                {
                    System.Xml.XmlElement Zendenex = doc.DocumentElement;
                    // UserName, PassWord and LoginStr are each checked on their own, so a reply
                    // may fill any subset of them. If one sits deeper than a direct child of the
                    // root, the indexer gives null, the read throws, and that field and those
                    // after it stay unset.
                    if ((Zendenex != null) && (Zendenex.GetElementsByTagName("UserName").Count > 0))
                    {
                        autoRegStatusInfo.UserName = Zendenex["UserName"].InnerText;
                    }
                    if ((Zendenex != null) && (Zendenex.GetElementsByTagName("PassWord").Count > 0))
                    {
                        autoRegStatusInfo.PassWord = Zendenex["PassWord"].InnerText;
                    }
                    if ((Zendenex != null) && (Zendenex.GetElementsByTagName("LoginStr").Count > 0))
                    {
                        autoRegStatusInfo.LoginStr = Zendenex["LoginStr"].InnerText;
                    }
                }
            }
            catch (Exception)
            {
            }
            return autoRegStatusInfo;
        }

        /// <summary>
        /// 获得通知信息
        /// </summary>
        /// <param name="rssXMLStr"></param>
        /// <returns></returns>
        public NotifyInfo GetNotifyInfo(string rssXMLStr)
        {
            // Reads notification messages: the root's NewLastID, then one NotifyItem for each Item
            // with its ID, text and download URL.
            try
            {

                NotifyInfo model = new NotifyInfo();
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(rssXMLStr);
                StatusInfo statusInfo = (new Basic()).APIStatus(doc);
                // On a failed status the model comes back with NewLastID and NotifyItems as the
                // NotifyInfo constructor set them.
                if (statusInfo.Status)
                {
                    System.Xml.XmlElement Zendenex = doc.DocumentElement;


                    // NewLastID is read as a 32-bit int here, whereas GetNewCheck reads it as a
                    // long; a value above int.MaxValue overflows and the method returns null.
                    model.NewLastID = Zendenex["NewLastID"] == null ? 0 : Convert.ToInt32(Zendenex["NewLastID"].InnerText);



                    // The null check on the root comes after the root has already been used, so it
                    // guards nothing for the line above.
                    if ((Zendenex != null) && (Zendenex.GetElementsByTagName("Item").Count > 0))
                    {

                        XmlNodeList cataxnlCataChild = Zendenex.GetElementsByTagName("Item");

                        foreach (XmlNode xn in cataxnlCataChild)
                        {
                            NotifyItem item = new NotifyItem();
                            // NotifyID is 0 when missing; present text goes through
                            // Convert.ToInt32, so <NotifyID>7</NotifyID> gives 7 and non-numeric
                            // text makes the whole call return null.
                            item.NotifyID = xn["NotifyID"] == null ? 0 : Convert.ToInt32(xn["NotifyID"].InnerText);
                            item.NotifyTxt = xn["NotifyTxt"] == null ? "" : xn["NotifyTxt"].InnerText;
                            item.DownURL = xn["DownURL"] == null ? "" : xn["DownURL"].InnerText;


                            // Items are appended in document order, including any Item nested at
                            // deeper levels.
                            model.NotifyItems.Add(item);
                        }

                    }

                }
                return model;
            }
            catch
            {
                return null;
            }
        }
    }

}
