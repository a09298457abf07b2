/*
 * Describes a rendered page: its action items and HtmlContentInfo pieces, its paging and status,
 * and header fields for title, redirect, URL and corporate title, date and source. It has the same
 * members as ContentInfo, and every property is a plain get/set over a private field.
 */
using System.Collections.Generic;

namespace DalnoVel
{
    public class HtmlPageInfo
    {
        /// <summary>
        /// The two lists, pageInfo and statusInfo are public fields created at construction, so
        /// they start empty or at their defaults rather than null.
        /// </summary>
        public List<ActionItem> actionItems = new List<ActionItem>();
        public List<HtmlContentInfo> HtmlContentInfos = new List<HtmlContentInfo>();

        public PageInfo pageInfo = new PageInfo();
        public StatusInfo statusInfo = new StatusInfo();

        private string title = string.Empty;
        private string redirectURL = string.Empty;
        private string url = string.Empty;
        private bool optimizeMode = false;
        private bool canRefresh = false;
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
    }
}
