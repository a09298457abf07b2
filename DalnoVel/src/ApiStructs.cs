/*
 * Holds the data returned by API calls: paging, status, action items, subscription lists, content
 * lists and pages, forms and option lists. Most result types pair a payload list with a PageInfo
 * and a StatusInfo, and all of these are created when the object is constructed, so callers can
 * read them without null checks. Every property is a bare get/set over a private field with no
 * validation, and most string fields start as string.Empty. HtmlShow.GetHtmlStr reads
 * ContentInfo's status, header fields and HtmlContentInfos list to build a page.
 */
using System;
using System.Collections.Generic;

namespace DalnoVel
{
    /// <summary>
    /// Paging state that defaults to page 1 of 1, 20 per page and 0 items. The setters store any
    /// value, so zero or negative numbers are kept as given. Nothing here recomputes TotalPages
    /// from TotalCounts and PageSize; whoever fills the object must keep them consistent.
    /// </summary>
    public class PageInfo
    {
        private int currentPage = 1;
        private int totalPages = 1;
        private int pageSize = 20;

        private int totalCounts = 0;
        public PageInfo()
        {
        }

        public int CurrentPage
        {
            get { return currentPage; }
            set { currentPage = value; }
        }
        public int TotalPages
        {
            get { return totalPages; }
            set { totalPages = value; }
        }
        public int PageSize
        {
            get { return pageSize; }
            set { pageSize = value; }
        }

        public int TotalCounts
        {
            get { return totalCounts; }
            set { totalCounts = value; }
        }
    }

    /// <summary>
    /// Status starts false, so a fresh StatusInfo reads as a failure until something sets it to
    /// true. GetHtmlStr treats false as an error and prints ReturnCode. SuggestActionItems starts
    /// as an empty list, not null.
    /// </summary>
    public class StatusInfo
    {
        public bool Status = false;
        public int Version = 0;
        public string ReturnCode = "";
        public string ErrorDetailCode = "";
        public List<ActionItem> SuggestActionItems = new List<ActionItem>();

        public StatusInfo()
        {
        }
    }

    /// <summary>
    /// Pairs a list of action items with a status. Both are created at construction, so neither is
    /// null unless a caller assigns null.
    /// </summary>
    public class ActionResult
    {
        public List<ActionItem> actionItems = new List<ActionItem>();
        public StatusInfo statusInfo = new StatusInfo();
        public ActionResult() { }
    }

    //可订阅ZID列表
    public class ZIDList
    {
        public ZIDList()
        {
        }

        /// <summary>
        /// actionItemList is a public field that starts as an empty list for each instance. The
        /// other members are private fields behind properties: ZID defaults to 0, IsSelected to
        /// false and the strings to string.Empty.
        /// </summary>
        public List<ActionItem> actionItemList = new List<ActionItem>();
        private int zid;
        private string zimg = string.Empty;
        private string imgVer=string.Empty;
        private string zname=string.Empty;
        private bool isSelected;

        public int ZID
        {
            get { return zid; }
            set { zid = value; }
        }
        public string ZIMG
        {
            get { return zimg; }
            set { zimg = value; }
        }

        public string ImgVer
        {
            get { return imgVer; }
            set { imgVer = value; }
        }

        public string ZName
        {
            get { return zname; }
            set { zname = value; }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; }
        }
    }

    /// <summary>
    /// One action entry. ZID defaults to 0, DefaultAction to false and every string member to
    /// string.Empty, so a fresh instance returns no null from any property unless a caller stores
    /// null.
    /// </summary>
    public class ActionItem
    {
        public ActionItem()
        { }

        private int zid;
        private string actionID = string.Empty;
        private string actionType= string.Empty;
        private string actionName = string.Empty;
        private string sourceID = string.Empty;
        private bool defaultAction = false;
        private string description = string.Empty;
        private string actionParam = string.Empty;
        private string img = string.Empty;

        public int ZID
        {
            get { return zid; }
            set { zid = value; }
        }
        public string ActionID
        {
            get { return actionID; }
            set { actionID = value; }
        }
        public string ActionType
        {
            get { return actionType; }
            set { actionType = value; }
        }
        public string ActionName
        {
            get { return actionName; }
            set { actionName = value; }
        }
        public string SourceID
        {
            get { return sourceID; }
            set { sourceID = value; }
        }
        public bool DefaultAction
        {
            get { return defaultAction; }
            set { defaultAction = value; }
        }
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        public string ActionParam
        {
            get { return actionParam; }
            set { actionParam = value; }
        }
        public string IMG
        {
            get { return img; }
            set { img = value; }
        }
    }

    /// <summary>
    /// LoginStr starts as "" and Status as a fresh StatusInfo, which reads as not successful until
    /// it is set.
    /// </summary>
    public class LoginStatusInfo
    {
        public StatusInfo Status = new StatusInfo();
        public string LoginStr = "";
        public LoginStatusInfo() { }
    }

    /// <summary>
    /// UserName and PassWord have no initializer, so they stay null until assigned. LoginStr, by
    /// contrast, starts as "".
    /// </summary>
    public class AutoRegStatusInfo
    {
        public string UserName;
        public string PassWord;
        public StatusInfo Status = new StatusInfo();
        public string LoginStr = "";
        public AutoRegStatusInfo() { }
    }

    /// <summary>
    /// userName, phone, email and LoginStr are null until set; only Status is created at
    /// construction.
    /// </summary>
    public class UserInfo
    {
        public string userName;
        public string phone;
        public string email;
        public string LoginStr;
        public StatusInfo Status = new StatusInfo();

        public UserInfo()
        {
        }
    }

    /// <summary>
    /// Bundles a page of ZIDList entries with its paging and status. All three members start
    /// non-null, with the list empty and the other two at their defaults.
    /// </summary>
    public class ZIDListInfo
    {
        public List<ZIDList> zidLists = new List<ZIDList>();
        public PageInfo pageInfo = new PageInfo();
        public StatusInfo statusInfo = new StatusInfo();
    }

    /// <summary>
    /// One category entry that carries its own action list. CataID defaults to 0 and the string
    /// members to string.Empty.
    /// </summary>
    public class LItem
    {
        public List<ActionItem> actionItems = new List<ActionItem>();
        private string actionParam = string.Empty;
        private string cataName = string.Empty;
        private int cataID;
        private string contentType = string.Empty;
        private string img=string.Empty;
        public string ActionParam
        {
            get { return actionParam; }
            set { actionParam = value; }
        }
        public string CataName
        {
            get { return cataName; }
            set { cataName = value; }
        }
        public int CataID
        {
            get { return cataID; }
            set { cataID = value; }
        }
        public string ContentType
        {
            get { return contentType; }
            set { contentType = value; }
        }
        public string IMG
        {
            get { return img; }
            set { img = value; }
        }
    }

    /// <summary>
    /// One content entry with its own action list. ZID defaults to 0 and every string member to
    /// string.Empty.
    /// </summary>
    public class CItem
    {
        public List<ActionItem> actionItems = new List<ActionItem>();
        private string id = string.Empty;
        private string title = string.Empty;
        private string addDate = string.Empty;
        private string sourceName = string.Empty;
        /// <summary>
        /// webLink is public and is also the field behind the WebLink property, so writing either
        /// one changes what the other returns.
        /// </summary>
        public string webLink = string.Empty;
        private string contentType = string.Empty;
        private string downLink = string.Empty;
        private string summary = string.Empty;
        private string imgURL = string.Empty;
        private string img = string.Empty;
        private int zid;
        private string zname = string.Empty;
 
        public string ID
        {
            get { return id; }
            set { id = value; }
        }
        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        public string AddDate
        {
            get { return addDate; }
            set { addDate = value; }
        }
        public string SourceName
        {
            get { return sourceName; }
            set { sourceName = value; }
        }
        public string WebLink
        {
            get { return webLink; }
            set { webLink = value; }
        }
        public string ContentType
        {
            get { return contentType; }
            set { contentType = value; }
        }
        public string DownLink
        {
            get { return downLink; }
            set { downLink = value; }
        }
        public string Summary
        {
            get { return summary; }
            set { summary = value; }
        }
        public string ImgURL
        {
            get { return imgURL; }
            set { imgURL = value; }
        }
        public string IMG
        {
            get { return img; }
            set { img = value; }
        }
        public int ZID
        {
            get { return zid; }
            set { zid = value; }
        }
        public string ZName
        {
            get { return zname; }
            set { zname = value; }
        }
    }

    /// <summary>
    /// Carries action items, category items (LItem) and content items (CItem) in separate lists,
    /// along with paging and status. HasBack starts false and BackParam starts empty.
    /// </summary>
    public class ContentListInfo
    {
        public List<ActionItem> actionItems = new List<ActionItem>();
        public List<LItem> lItems = new List<LItem>();
        public List<CItem> cItems = new List<CItem>();

        public PageInfo pageInfo = new PageInfo();
        public StatusInfo statusInfo = new StatusInfo();

        private string title = string.Empty;
        private bool hasBack = false;
        private string backParam = string.Empty;
        private string comment = string.Empty;
 
        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        public bool HasBack
        {
            get { return hasBack; }
            set { hasBack = value; }
        }
        public string BackParam
        {
            get { return backParam; }
            set { backParam = value; }
        }
        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }
    }

    /// <summary>
    /// Wraps a list of MyDZNew records with paging and status. All three members are created at
    /// construction.
    /// </summary>
    public class MyDZNewInfo
    {
        public StatusInfo statusInfo = new StatusInfo();
        public PageInfo pageInfo = new PageInfo();
        public List<MyDZNew> MyDZNewList = new List<MyDZNew>();

        public MyDZNewInfo()
        {
        }
    }

    /// <summary>
    /// One record whose numeric fields default to 0, flags to false and strings to empty, except
    /// AddDate, which is set at construction.
    /// </summary>
    public class MyDZNew
    {
        private int id = 0;
        private string title = string.Empty;
        /// <summary>
        /// Each instance takes the current time as AddDate when it is constructed. A record whose
        /// date is never assigned therefore shows when the object was created, not an empty value.
        /// </summary>
        private DateTime addDate = DateTime.Now;
        private string webLink = string.Empty;
        /// <summary>
        /// ContentType is an int here, while CItem and LItem store ContentType as a string.
        /// </summary>
        private int contentType = 0;
        private string sourceID = string.Empty;
        private int zid = 0;
        private string zname = string.Empty;
        private string zendenexLink = string.Empty;
        private string summary = string.Empty;
        private bool isSend=false;
        private string sourceName = string.Empty;
        private bool isMail=false;
        private bool isRead=false;
        private int dzID=0;
        private string imgURL = string.Empty;
        private string img=string.Empty;
        public string DZName = "";

        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        public DateTime AddDate
        {
            get { return addDate; }
            set { addDate = value; }
        }
        public string WebLink
        {
            get { return webLink; }
            set { webLink = value; }
        }
        public int ContentType
        {
            get { return contentType; }
            set { contentType = value; }
        }
        public string SourceID
        {
            get { return sourceID; }
            set { sourceID = value; }
        }
        public int ZID
        {
            get { return zid; }
            set { zid = value; }
        }
        public string ZName
        {
            get { return zname; }
            set { zname = value; }
        }
        public string ZendenexLink
        {
            get { return zendenexLink; }
            set { zendenexLink = value; }
        }
        public string Summary
        {
            get { return summary; }
            set { summary = value; }
        }
        public bool IsSend
        {
            get { return isSend; }
            set { isSend = value; }
        }
        public string SourceName
        {
            get { return sourceName; }
            set { sourceName = value; }
        }
        public bool IsMail
        {
            get { return isMail; }
            set { isMail = value; }
        }

        public bool IsRead
        {
            get { return isRead; }
            set { isRead = value; }
        }

        public int DZID
        {
            get { return dzID; }
            set { dzID = value; }
        }
        public string ImgURL
        {
            get { return imgURL; }
            set { imgURL = value; }
        }
        public string IMG
        {
            get { return img; }
            set { img = value; }
        }
    }

    /// <summary>
    /// Input to HtmlShow.GetHtmlStr. A non-empty CorpTitle switches the header to a centred title
    /// with optional date and source lines; otherwise Title is shown in bold. statusInfo.Status
    /// false makes the page show ReturnCode as an error. HtmlContentInfos is rendered item by item
    /// and then cleared by that method.
    /// </summary>
    public class ContentInfo
    {
        public List<ActionItem> actionItems = new List<ActionItem>();
        public List<HtmlContentInfo> HtmlContentInfos = new List<HtmlContentInfo>();

        public PageInfo pageInfo = new PageInfo();
        public StatusInfo statusInfo = new StatusInfo();

        private string title = string.Empty;
        private string redirectURL = string.Empty;
        private string url = string.Empty;
        private bool optimizeMode = false;
        private bool canRefresh = false;
        /// <summary>
        /// The Corp fields start as "", which equals string.Empty, so GetHtmlStr's != string.Empty
        /// checks treat unset values as absent.
        /// </summary>
        private string corpTitle = "";
        private string corpAddDate = "";
        private string corpSource = "";
        private string orgHTML = "";

        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        public string RedirectURL
        {
            get { return redirectURL; }
            set { redirectURL = value; }
        }
        public string URL
        {
            get { return url; }
            set { url = value; }
        }
        public bool OptimizeMode
        {
            get { return optimizeMode; }
            set { optimizeMode = value; }
        }
        public bool CanRefresh
        {
            get { return canRefresh; }
            set { canRefresh = value; }
        }
        public string CorpTitle
        {
            get { return corpTitle; }
            set { corpTitle = value; }
        }
        public string CorpAddDate
        {
            get { return corpAddDate; }
            set { corpAddDate = value; }
        }
        public string CorpSource
        {
            get { return corpSource; }
            set { corpSource = value; }
        }

        public string OrgHTML
        {
            get { return orgHTML; }
            set { orgHTML = value; }
        }

    }

    /// <summary>
    /// NewLastID is a long here, while NotifyInfo.NewLastID is an int. Status starts as a fresh
    /// StatusInfo.
    /// </summary>
    public class NewCheck
    {
        public long NewLastID = 0;
        public int NewCount = 0;
        public StatusInfo Status = new StatusInfo();
    }

    /// <summary>
    /// 表单信息
    /// </summary>
    public class ApiFormInfo
    {
        /// <summary>
        /// The title field is declared after the Title property. Field initializers run at
        /// construction whatever their order, so Title returns string.Empty on a new instance.
        /// </summary>
        public List<ActionItem> actionItems = new List<ActionItem>();
        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        public StatusInfo statusInfo = new StatusInfo();
        public List<ApiFormShow> ApiFormShowList = new List<ApiFormShow>();
        private string title=string.Empty;

    }

    /// <summary>
    /// 表单项
    /// </summary>
    public class ApiFormShow
    {
        /// <summary>
        /// apiSelectItems starts empty. TextAllowEmpty defaults to false, TextMaxLength and
        /// InputType default to 0, and the string members to string.Empty.
        /// </summary>
        public List<ApiSelectItem> apiSelectItems = new List<ApiSelectItem>();
        private string id=string.Empty;
        private string description=string.Empty;
        private string hint=string.Empty;
        private string type=string.Empty;
        private string defaultValue=string.Empty;
        private string cataLogID=string.Empty;
        /// <summary>
        /// attachCataID is public and is also the field behind AttachCataID, so the field and the
        /// property always read the same value.
        /// </summary>
        public string attachCataID=string.Empty;

        private bool textAllowEmpty = false;
        private int textMaxLength = 0;
        private string textReg = string.Empty;
        private string textRegHint = string.Empty;

        private int inputType = 0;

        public string ID
        {
            get { return id; }
            set { id = value; }
        }
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        public string Hint
        {
            get { return hint; }
            set { hint = value; }
        }
        public string Type
        {
            get { return type; }
            set { type = value; }
        }
        public string DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }
        public string CataLogID
        {
            get { return cataLogID; }
            set { cataLogID = value; }
        }
        public string AttachCataID
        {
            get { return attachCataID; }
            set { attachCataID = value; }
        }

        public bool TextAllowEmpty
        {
            get { return textAllowEmpty; }
            set { textAllowEmpty = value; }
        }
        public int TextMaxLength
        {
            get { return textMaxLength; }
            set { textMaxLength = value; }
        }
        public string TextReg
        {
            get { return textReg; }
            set { textReg = value; }
        }
        public string TextRegHint
        {
            get { return textRegHint; }
            set { textRegHint = value; }
        }

        public int InputType
        {
            get { return inputType; }
            set { inputType = value; }
        }
    }

    /// <summary>
    /// text and value have no initializer, so Text and Value return null until they are set.
    /// </summary>
    public class ApiSelectItem
    {
        private string text;
        private string value;

        public string Text
        {
            get { return text; }
            set { text = value; }
        }
        public string Value
        {
            get { return value; }
            // The setter's implicit parameter is also named value, so this.value is needed to
            // reach the field; a plain value = value would assign the parameter to itself. The
            // getter has no such parameter, so its value refers to the field.
            set { this.value = value; }
        }
    }

    /// <summary>
    /// All three members are public string fields with no initializer, so they read null until
    /// assigned.
    /// </summary>
    public class ApiOptionList
    {
        public string optionID;
        public string optionName;
        public string optionDescription;
    }

    /// <summary>
    /// Wraps a list of options with paging and status. All three members are created at
    /// construction.
    /// </summary>
    public class ApiOptionListInfo
    {
        public List<ApiOptionList> ApiOptionLists = new List<ApiOptionList>();
        public PageInfo CurrentPageInfo = new PageInfo();
        public StatusInfo Status = new StatusInfo();
    }
}
