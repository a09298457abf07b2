/*
 * Plain data holders with public fields and no methods. HotInfo and CataInfo have the same shape,
 * pairing LItem and CItem lists with a PageInfo. ContentList and DZRedirect start their strings
 * empty and SourceID at "0", and Ability names eight values.
 */
using System.Collections.Generic;
using System.Security;
using System.Security.Policy;
using System.Security.Permissions;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DalnoVel
{
	public class HotInfo
	{
		public List<LItem> LItems = new List<LItem>();
		public List<CItem> CItems = new List<CItem>();
		public PageInfo CurrentPageInfo = new PageInfo();
	}
	
	public class CataInfo
	{
		public List<LItem> LItems = new List<LItem>();
		public List<CItem> CItems = new List<CItem>();
		public PageInfo CurrentPageInfo = new PageInfo();
	}

	public class ContentList
	{
		public string Title=string.Empty;
		public string AddDate=string.Empty;
		public string WebLink=string.Empty;
		public string ZendenexLink=string.Empty;
		public string Summary=string.Empty;
		public bool CanDZ;
		public string DownLink=string.Empty;
		public string SourceID="0";
	}

	public class DZList
	{
		public int DZID;
		public int ZID;
		/// <summary>
		/// Unlike the ContentList strings, DZInfo and AddDate have no initializer and start as
		/// null.
		/// </summary>
		public string DZInfo;
		public string AddDate;
	}
	
	public class DZInfo
	{
		public List<DZList> DZList = new List<DZList>();
		public PageInfo CurrentPageInfo = new PageInfo();
	}

	public class DZRedirect
	{
		/// <summary>
		/// SourceID is text, not a number, so its "0" default is compared as a string.
		/// </summary>
		public string PARAM ="";
		public string SourceID="0";
	}

    /// <summary>
    /// No values are assigned, so they follow declaration order from New = 0 to Option = 7.
    /// </summary>
    public enum Ability
    {
        New,
        Hot,
        Cata,
        Search,
        DZ,
        Send,
        Bind,
        Option,
    }
}
