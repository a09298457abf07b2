/*
 * Carries a batch of notifications: the newest ID, the list of items and a status. The list and
 * the status are created at construction, and NewLastID starts at 0.
 */
using System.Collections.Generic;

namespace DalnoVel
{
    public class NotifyInfo
    {
        public int NewLastID = 0;
        public List<NotifyItem> NotifyItems = new List<NotifyItem>();
        public StatusInfo Status = new StatusInfo();
    }

    /// <summary>
    /// One notification with its ID, text and download address. The ID starts at 0 and both strings
    /// start empty.
    /// </summary>
    public class NotifyItem
    {
        private int notifyID = 0;
        private string notifyText = string.Empty;
        private string downURL=string.Empty ;

        public int NotifyID
        {
            get { return notifyID; }
            set { notifyID = value; }
        }
        public string NotifyTxt
        {
            get { return notifyText; }
            set { notifyText = value; }
        }
        public string DownURL
        {
            get { return downURL; }
            set { downURL = value; }
        }
    }
}
