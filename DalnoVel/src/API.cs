/*
 * Builds request URLs against a configured API host, fetches each one through WebIF and turns the
 * response text into typed results with Content. The constructor reads the app settings, the
 * stored login string and the device IMSI/IMEI, and joins them into AddParam, a query suffix
 * appended to every request. The overload of ReturnZIDList that takes a ZID keeps a file cache,
 * controlled by CacheFile and CacheTime, and ResetCache restores both. Most methods swallow
 * exceptions and return null. ReturnDZStatus lets exceptions reach the caller, and
 * ReturnActionResult returns the ActionResult it creates up front instead.
 */
using System;
using System.IO;
using System.Configuration;
using System.Collections.Generic;
using System.Text;

namespace DalnoVel
{
    /// <summary>
    /// API接口类
    /// </summary>
    public class API
    {
        private string loginStr = "";
        private string UID = "100000";
        private string SoftID = "1";
        private string corpID = "0";
        private string bzID = "0";
        private string MarketID = "1";
        private string DevName = "";
        private string AddParam = "";
        /// <summary>
        /// Sent unchanged in AddParam as the ability parameter.
        /// </summary>
        private string ability = "10110011";
        /// <summary>
        /// Only the value "0" makes the constructor add a Gzip parameter, so with "1" no Gzip
        /// parameter is sent.
        /// </summary>
        private string gzip = "1";
        /// <summary>
        /// Holds the apiHeadURL setting and is the prefix of every request URL. It can be written
        /// directly, unlike the read-only APIURL property.
        /// </summary>
        public string apiURL = "";
        private string Version = "2";
        private string SoftVersion = string.Empty;
        private string RtyCorpID = string.Empty;
        private string PlusStr = string.Empty;
        private string imsi = string.Empty;
        private string imei = string.Empty;

        public string BZID
        {
            get { return bzID; }
        }
        public string CorpID
        {
            get
            {
                return corpID;
            }
        }
        public string APIURL
        {
            get
            {
                return apiURL;
            }
        }
        /// <summary>
        /// Path of the ZID list cache. While it is empty, ReturnZIDList never reads a cache file.
        /// </summary>
        public string CacheFile = "";        //缓存文件
        /// <summary>
        /// Counted in minutes from the cache file's last write time.
        /// </summary>
        public int CacheTime = 5;        //5分钟缓存
        /// <summary>
        /// Only the ReturnZIDList(int getAll) overload reads this, when it builds its URL.
        /// </summary>
        public int CurrentPage = 1;      //ZIDList分页
        private string SCID = "";
        public API()
        {
            try
            {

                // AppSettings returns null for a missing key, so ToString throws and the empty
                // catch skips every later step. For example, with no "apiHeadURL" key, apiURL,
                // PlusStr, loginStr, imsi and AddParam all keep their field defaults.
                SCID = ConfigurationSettings.AppSettings["SCID"].ToString();
                SoftID = ConfigurationSettings.AppSettings["SoftID"].ToString();
                DevName = ConfigurationSettings.AppSettings["DevName"].ToString();
                UID = ConfigurationSettings.AppSettings["UID"].ToString();
                corpID = ConfigurationSettings.AppSettings["CorpID"].ToString();
                bzID = ConfigurationSettings.AppSettings["BZID"].ToString();
                MarketID = ConfigurationSettings.AppSettings["MarketID"].ToString();
                SoftVersion = ConfigurationSettings.AppSettings["SoftVersion"].ToString();
                apiURL = ConfigurationSettings.AppSettings["apiHeadURL"].ToString();
                PlusStr = ConfigurationSettings.AppSettings["PlusStr"].ToString();
                loginStr = Registry.ReadLoginStr();
                // Returns the IMSI and hands back the IMEI through the out parameter.
                imsi = SFun.GetIMSINumber(out imei);
                // Values are joined without URL encoding. PlusStr goes in raw right after the
                // ability value, so it must bring its own leading "&" to form a separate
                // parameter.
                AddParam = "&EncryptUserInfo=" + loginStr + "&UID=" + UID + "&SoftID=" + SoftID + "&MID=" + MarketID + "&ability=" + ability + PlusStr + "&Version=" + Version + "&SoftVersion=" + SoftVersion + "&IMSI=" + imsi + "&IMEI=" + imei;
                // SCID, BZID and CorpID are each added only when non-empty. BZID and CorpID
                // default to "0", so they are sent unless the config sets them to empty strings.
                if (SCID != "")
                {
                    AddParam += "&SCID=" + SCID;
                }
                if (BZID != "")
                {
                    AddParam += "&BZID=" + BZID;
                }
                if (CorpID != "")
                {
                    AddParam += "&CorpID=" + CorpID;
                }
                if (gzip == "0")
                {
                    AddParam += "&Gzip=" + gzip;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 清除缓存
        /// </summary>
        public void ResetCache()
        {
            // Clears the cache path, which turns off cache reads, and puts the lifetime back to 5
            // minutes.
            CacheFile = "";
            CacheTime = 5;
        }
        public ZIDListInfo ReturnZIDList(int ZID, int getAll)
        {
            try
            {
                // Built before the cache check, but only used when the cache gives no usable
                // content.
                string APIStr = apiURL + "/content/ZIDList.xml?ZID=" + ZID + "&OrgSort=1&GetAll=" + getAll + AddParam;
                // The corp ID stored in the registry is compared with the configured one. If
                // nothing is stored yet, the current ID is recorded. If they differ, the existing
                // cache file is deleted and CacheFile cleared, so a list saved under another corp
                // ID is not returned.
                RtyCorpID = Registry.ReadCorpIDStr();
                if (RtyCorpID == string.Empty)
                {
                    Registry.WriteCorpIDStr(corpID);
                }
                else if (RtyCorpID != corpID)
                {
                    if (CacheFile != "" && File.Exists(CacheFile) == true)
                    {
                        System.IO.File.Delete(CacheFile);
                        CacheFile = string.Empty;
                    }
                }
                // Cached text is used only while the file is younger than CacheTime minutes.
                // Example: last written 10:00 with CacheTime 5, it is read until 10:05, and after
                // that cacheContent stays empty.
                if (CacheFile != "" && File.Exists(CacheFile) == true)
                {
                    StreamReader sr = new StreamReader(CacheFile, System.Text.Encoding.UTF8);
                    string cacheContent = "";
                    try
                    {
                        FileInfo fi = new FileInfo(CacheFile);
                        if (fi.LastWriteTime.AddMinutes(CacheTime) > DateTime.Now)
                        {
                            cacheContent = sr.ReadToEnd();
                        }
                    }
                    catch (Exception)
                    {
                        // A read failure counts as a cache miss and does not fail the call.
                        cacheContent = string.Empty;
                    }
                    finally
                    {
                        sr.Close();
                    }
                    // Empty content, whether from an expired file or a failed read, falls through
                    // to the network request below.
                    if (string.IsNullOrEmpty(cacheContent) == false)
                    {
                        Content content = new Content();
                        return content.GetZIDList(cacheContent);
                    }
                }

                // Fetches the list from the server when there is no cache file or its content is
                // stale or empty.
                using (WebIF myClient = new WebIF(APIStr))
                {

                    Content content = new Content();
                    ZIDListInfo zidListInfo = content.GetZIDList(myClient.Webstring);

                    // The raw response is written to the cache only when it parsed into a list,
                    // and any earlier file is overwritten. A failed write, such as with an empty
                    // CacheFile path, is ignored and the parsed list is still returned.
                    if (zidListInfo != null)
                    {
                        try
                        {
                            StreamWriter fout = new StreamWriter(CacheFile, false);
                            fout.Write(myClient.Webstring);
                            fout.Flush();
                            fout.Close();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    return zidListInfo;
                }
            }
            catch (Exception)
            {
                // Any failure, including network or parse errors, gives null.
                return null;
            }
        }
        /// <summary>
        /// Uncached variant with no ZID filter; it asks for page CurrentPage.
        /// </summary>
        public ZIDListInfo ReturnZIDList(int getAll)
        {
            try
            {
                string APIStr = apiURL + "/content/ZIDList.xml?OrgSort=1&GetAll=" + getAll + "&CurrentPage=" + CurrentPage + AddParam;
                using (WebIF myClient = new WebIF(APIStr))
                {
                    Content content = new Content();
                    return content.GetZIDList(myClient.Webstring);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        public ContentListInfo ReturnContentList(int ZID, string actionID, string cataParam, int currPage)
        {
            try
            {
                // cataParam goes in raw between ActionID and CurrentPage, so it must start with
                // "&" if it holds parameters.
                string APIStr = apiURL + "/content/List.xml?ZID=" + ZID + "&ActionID=" + actionID + cataParam + "&CurrentPage=" + currPage + AddParam;
                using (WebIF myClient = new WebIF(APIStr))
                {
                    Content content = new Content();
                    return content.GetContentList(myClient.Webstring);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        public StatusInfo ReturnDZStatus(int zid, string actionID, string actionParam, string sourceID)
        {
            // Unlike its sibling methods this one has no try/catch, so exceptions from WebIF or
            // parsing reach the caller. actionParam goes in raw and must bring its own "&".
            string APIStr = apiURL + "/action/Result.xml?ZID=" + zid + "&ActionID=" + actionID + actionParam + "&SourceID=" + sourceID + AddParam;
            using (WebIF myClient = new WebIF(APIStr))
            {
                Content content = new Content();
                return content.GetResult(myClient.Webstring);
            }
        }
        /// <summary>
        /// With files null it sends one URL with a query string. Otherwise it gives WebIF the base
        /// URL, the parameter string and the file paths separately. An empty response or any
        /// exception leaves the ActionResult created here.
        /// </summary>
        public ActionResult ReturnActionResult(int ZID, string actionID, string sourceID, string actionParam, string[] files)
        {
            string Webstring = string.Empty;
            ActionResult myActionResult = new ActionResult();
            try
            {
                string APIStr = apiURL + "/action/Result.xml";
                // AddParam begins with "&", so it joins directly after the ActionID value.
                string param = "ZID=" + ZID + "&ActionID=" + actionID + AddParam;
                if (string.IsNullOrEmpty(sourceID) == false)
                {
                    param += "&SourceID=" + sourceID;
                }
                if (string.IsNullOrEmpty(actionParam) == false)
                {
                    param += "&ActionParam=" + actionParam;
                }
                // Here the parameters are joined onto the URL after "?".
                if (files == null)
                {
                    using (WebIF myClient = new WebIF(APIStr + "?" + param))
                    {
                        Webstring = myClient.Webstring;
                    }
                }
                else
                {

                    // This WebIF constructor takes the parameters apart from the URL, together
                    // with the file list.
                    using (WebIF myClient = new WebIF(APIStr, param, files))
                    {
                        Webstring = myClient.Webstring;
                    }

                }
                // Parsing is skipped for an empty response, so the caller gets a default
                // ActionResult rather than a parse of nothing.
                if (string.IsNullOrEmpty(Webstring) == false)
                {
                    Content content = new Content();
                    myActionResult = content.GetActionResult(Webstring);
                }

                return myActionResult;
            }
            catch (Exception)
            {
            }
            return myActionResult;
        }
        public ApiFormInfo ReturnFormList(int ZID, string actionID, string sourceID, string actionParam)
        {

            try
            {
                // actionParam goes in raw after SourceID and must start with "&" if it is not
                // empty.
                string APIStr = apiURL + "/Action/Show.xml?ZID=" + ZID + "&ActionID=" + actionID + "&SourceID=" + sourceID + actionParam + AddParam;
                using (WebIF myClient = new WebIF(APIStr))
                {
                    Content content = new Content();
                    return content.GetAPIForm(myClient.Webstring);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        public List<ApiSelectItem> ReturnCataLog(int zid, string actionID, string cataLogID, string cataValue, string sourceID)
        {
            try
            {
                // cataValue and the other arguments are joined unencoded, so values containing "&"
                // or "=" would split into extra parameters.
                string APIStr = apiURL + "/action/Catalog.xml?ZID=" + zid + "&ActionID=" + actionID + "&CataLogID=" + cataLogID + "&CataValue=" + cataValue + "&SourceID=" + sourceID + AddParam;
                using (WebIF myClient = new WebIF(APIStr))
                {
                    Content content = new Content();
                    return content.GetCataLog(myClient.Webstring);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        public ContentInfo ReturnContentInfo(int ZID, string actionID, string sourceID, bool refresh, int nav, int noOptimize, string actionParam, int PicWidth)
        {
            try
            {
                // PageSize is set very large so the whole content comes back as one page. refresh
                // is a bool joined straight in, so it appears as "True" or "False", unlike the 1/0
                // used by ReturnHtmlPageInfo.
                string APIStr = apiURL + "/content/Show.xml?ZID=" + ZID + "&ActionID=" + actionID + "&Refresh=" + refresh + "&PageSize=99999999&Nav=" + nav + "&NoOptimize=" + noOptimize + "&SourceID=" + sourceID + "&PicWidth=" + PicWidth + actionParam + AddParam;
                using (WebIF myClient = new WebIF(APIStr))
                {
                    Content content = new Content();
                    return content.GetContentShow(myClient.Webstring);
                }
            }
            catch (Exception)
            {
                return null;
            }

        }
        public ContentInfo ReturnHtmlPageInfo(string Url, int NavID, int NoOptimize, bool refresh, string stxt, string spos)
        {

            try
            {
                // refresh is turned into "1"/"0" here. The target page goes in the u parameter
                // without encoding, as the last value before AddParam.
                string APIStr = apiURL + "/utility/HtmlShow.xml?refresh=" + (refresh ? "1" : "0") + "&PageSize=99999999&Stxt=" + stxt + "&Spos=" + spos + "&NoOptimize=" + NoOptimize + "&HtmlEncode=1&NAV=" + NavID + "&ShowBR=1&u=" + Url + AddParam;
                using (WebIF myClient = new WebIF(APIStr))
                {

                    Content content = new Content();
                    return content.GetContentShow(myClient.Webstring);


                }
            }
            catch (Exception)
            {
                return null;
            }

        }
   
        public StatusInfo ReturnEditPswInfo(string param)
        {
            try
            {
                // param is the caller's query string, placed right after "?". AddParam then adds
                // the shared parameters with its leading "&".
                string APIStr = apiURL + "/passport/UserPswEdit.xml?" + param + AddParam;
                using (WebIF myClient = new WebIF(APIStr))
                {

                    Content content = new Content();
                    return content.GetResult(myClient.Webstring);

                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        public LoginStatusInfo ReturnUserNameEditInfo(string param)
        {
            try
            {
                string APIStr = apiURL + "/passport/UserNameEdit.xml?" + param + AddParam;
                using (WebIF myClient = new WebIF(APIStr))
                {
                    Content content = new Content();
                    return content.GetLoginStatus(myClient.Webstring);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        public LoginStatusInfo ReturnLoginInfo(string param)
        {
            try
            {
                // Same pattern as the other passport calls: the caller's parameters, then
                // AddParam, with the response parsed as a login status.
                string APIStr = apiURL + "/passport/userLogin.xml?" + param + AddParam;
                using (WebIF myClient = new WebIF(APIStr))
                {

                    Content content = new Content();
                    return content.GetLoginStatus(myClient.Webstring);

                }
            }
            catch (Exception)
            {
                return null;
            }

        }
        public LoginStatusInfo ReturnUserRegInfo(string param)
        {
            try
            {
                string APIStr = apiURL + "/passport/UserReg.xml?" + param + AddParam;
                using (WebIF myClient = new WebIF(APIStr))
                {
                    Content content = new Content();
                    return content.GetLoginStatus(myClient.Webstring);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        public AutoRegStatusInfo ReturnAutoLoginInfo()
        {
            try
            {
                // DevName comes from the DevName app setting read in the constructor.
                string APIStr = apiURL + "/passport/UserRegAuto.xml?DevName=" + DevName + AddParam;
                using (WebIF myClient = new WebIF(APIStr))
                {
                    Content content = new Content();
                    return content.GetAutoRegStatus(myClient.Webstring);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        public NotifyInfo ReturnNotifyInfo(string SoftVersion, int LastID)
        {
            try
            {
                // Asks for one notice at a time. LastID is passed so the server can decide which
                // notice comes after the last one seen.
                string APIStr = apiURL + "/utility/Notify.xml?PageSize=1&LastID=" + LastID + AddParam;
                using (WebIF myClient = new WebIF(APIStr))
                {
                    Content content = new Content();
                    return content.GetNotifyInfo(myClient.Webstring);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        public StatusInfo ReturnZIDDelete(int ZID)
        {
            try
            {
                string APIStr = apiURL + "/content/ZIDDEL.xml?ZID=" + ZID + AddParam;
                using (WebIF myClient = new WebIF(APIStr))
                {
                    Content content = new Content();
                    return content.GetResult(myClient.Webstring);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        public StatusInfo ReturnZIDAdd(int ZID, int beforeZID, int afterZID)
        {
            try
            {
                // BeforeZID and afterZID are passed as given, next to the ZID being added.
                string APIStr = apiURL + "/content/ZIDADD.xml?ZID=" + ZID + "&BeforeZID=" + beforeZID + "&afterZID=" + afterZID + AddParam;
                using (WebIF myClient = new WebIF(APIStr))
                {
                    Content content = new Content();
                    return content.GetResult(myClient.Webstring);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
