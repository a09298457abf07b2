/*
 * Holds a page item's redirect address, title, URL and optimize flag as plain get/set properties,
 * together with a private list of action items. Every string starts as string.Empty and
 * OptimizeMode starts as false.
 */
using System.Collections.Generic;

namespace DalnoVel
{
    public class HtmlItemInfo
    {
        private string redirect = string.Empty;
        private string title = string.Empty;
        private string url = string.Empty;
        private List<ActionItem> actionItems = new List<ActionItem>();
        private bool optimizeMode = false;

        public string Redirect
        {
            get { return redirect; }
            set { redirect = value; }
        }
        public string Title
        {
            get { return title; }
            set { title = value; }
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
    }
}
