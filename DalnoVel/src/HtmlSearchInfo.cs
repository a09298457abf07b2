/*
 * Holds a search text and a count; both are stored as strings and start empty.
 */
namespace DalnoVel
{
    public class HtmlSearchInfo
    {
        private string  stxt=string.Empty;
        private string scount=string.Empty ;
      

        public string STxt
        {
            get { return stxt; }
            set { stxt = value; }
        }
        public string SCount
        {
            get { return scount; }
            set { scount = value; }
        }
       
    }
}
