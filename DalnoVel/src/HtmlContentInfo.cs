/*
 * Describes one piece of rendered page content: its kind as an integer TYPE, its text, link and
 * image addresses, a navigation number, and colour and emphasis settings. Every property is a
 * plain get/set over a private field; numbers start at 0, flags at false and strings at
 * string.Empty.
 */
namespace DalnoVel
{
    public class HtmlContentInfo
    {
        private int type = 0;
        private string txt = string.Empty;
        private string url=string.Empty;
        private string imgURL=string.Empty;
        private int navID=0;
        private string foreCOLOR = string.Empty;
        private string bgCOLOR = string.Empty;
        private bool strong=false;
        private bool isDiv=false;

        /// <summary>
        /// HtmlShow.GetHtmlStr selects its output by this value, from -3 to 7. For example, 0
        /// writes plain text, 2 writes an image and -1 writes a link built from NAVID; any other
        /// value produces nothing.
        /// </summary>
        public int TYPE
        {
            get { return type; }
            set { type = value; }
        }
        public string TXT
        {
            get { return txt; }
            set { txt = value; }
        }
        public string URL
        {
            get { return url; }
            set { url = value; }
        }
        public string IMGURL
        {
            get { return imgURL; }
            set { imgURL = value; }
        }
        public int NAVID
        {
            get { return navID; }
            set { navID = value; }
        }
        public string FORECOLOR
        {
            get { return foreCOLOR; }
            set { foreCOLOR = value; }
        }
        public string BGCOLOR
        {
            get { return bgCOLOR; }
            set { bgCOLOR = value; }
        }
        public bool STRONG
        {
            get { return strong; }
            set { strong = value; }
        }
        public bool ISDIV
        {
            get { return isDiv; }
            set { isDiv = value; }
        }
    }
}
