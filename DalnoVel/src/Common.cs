/*
 * Reads key/value settings from a config.xml beside the calling assembly, turns a setting holding
 * a comma-separated hex triple into a Color, and parses XML responses into form-field and
 * select-option lists. AppSettings reloads the file on every access, and GetColor reads through
 * it, falling back to black on any error. Both APIForm methods parse with no resolver, check
 * status through Basic.APIStatus, and read "Item" elements only when that status is true,
 * swallowing exceptions.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip; 
using DalnoVel;
using TapiLib;

namespace DalnoVel
{
    /// <summary>设置类（操作App.config）的类
    /// 
    /// </summary>
    public class ConfigurationSettings
    {
        /// <summary>
        /// Every element with this tag anywhere in the document is scanned, not only a top-level
        /// one.
        /// </summary>
        private const string sectionTag = "appSettings";
        /// <summary>获取App.config中所有配置内容
        /// 
        /// </summary>
        public static Hashtable AppSettings
        {
            get
            {
                Hashtable htable = new Hashtable();
                // CodeBase is a URI of the assembly that called the getter, so the next line turns
                // it into a local path through Uri.LocalPath.
                string asmPath = Assembly.GetCallingAssembly().GetName().CodeBase;
                FileInfo asmFileInfo = new System.IO.FileInfo(new Uri(asmPath).LocalPath);
                string asmFolderPath = asmFileInfo.DirectoryName;
                // If this file is missing, the FileStream throws and the getter does not catch it.
                string xmlFileName = asmFolderPath + @"\config.xml";
                XmlDocument xmldoc = new XmlDocument();
                using (FileStream fs = new FileStream(xmlFileName, FileMode.Open, FileAccess.Read))
                {
                    xmldoc.Load(new XmlTextReader(fs));
                    fs.Close();
                }
                XmlNodeList xmlNodeList = xmldoc.GetElementsByTagName(sectionTag);
                foreach (XmlNode xmlNode in xmlNodeList)
                {
                    foreach (XmlNode xmlNodeItem in xmlNode.ChildNodes)
                    {
                        XmlAttributeCollection xmlAttributeCollection = xmlNodeItem.Attributes;
                        // Hashtable.Add throws on a duplicate key, and a child lacking either
                        // attribute, or a comment or text node whose Attributes is null, throws
                        // NullReferenceException.
                        htable.Add(xmlAttributeCollection["key"].Value, xmlAttributeCollection["value"].Value);
                    }
                }
                return htable;
            }
        }
        /// <summary>
        /// 根据key得到COLOR
        /// </summary>
        /// <param name="KeyName"></param>
        /// <returns></returns>
        public static Color GetColor(string KeyName)
        {
            Color color = new Color();
            try
            {
                // A missing key gives null here, and the resulting exception is caught below,
                // producing black.
                string color_switch=ConfigurationSettings.AppSettings[KeyName].ToString();
                string[] colors = color_switch.Split(',');//{ "000000", "000000", "007600" }
                // Each part is parsed as base 16, so "FF, 80, 00" gives R=255, G=128, B=0. Fewer
                // than three parts, or a part above FF, throws and falls to black, while extra
                // parts are ignored.
                color = Color.FromArgb(Convert.ToInt32(colors[0].Trim(), 16), Convert.ToInt32(colors[1].Trim(), 16), Convert.ToInt32(colors[2].Trim(), 16));
            }
            catch (Exception)
            {
                color = Color.FromArgb(0, 0, 0);
            }
            return color;
        }
    }


    /// <summary>APIForm 的摘要说明
    /// 
    /// </summary>
    public class APIForm
    {
        /// <summary>
        /// 用户发送表单请求，这里返回ApiFormInfo此类中对应的值
        /// </summary>
        public ApiFormInfo GetApiFormShowList(string xmlStr)
        {
            ApiFormInfo apiFormInfo = new ApiFormInfo();
            List<ApiFormShow> apiList = new List<ApiFormShow>();
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched while parsing.
                doc.XmlResolver = null;
                doc.LoadXml(xmlStr);
                StatusInfo statusInfo = (new Basic()).APIStatus(doc);
                apiFormInfo.statusInfo = statusInfo;
                // When status is false, ApiFormShowList is never assigned here, but statusInfo is
                // still returned.
                if (statusInfo.Status)
                {
                    XmlNodeList xnl = doc.GetElementsByTagName("Item");
                    foreach (XmlNode xn in xnl)
                    {
                        ApiFormShow apim = new ApiFormShow();
                        // A missing child element makes the indexer return null and throws, and
                        // the catch then drops the whole list, keeping only statusInfo.
                        apim.ID = xn["ID"].InnerText;//用于区分多个输入项的ID
                        apim.Description = xn["Description"].InnerText;//输入框的提示信息要显示给用户看的描述信息
                        apim.Hint = xn["Hint"].InnerText;//如果该输入框为空时的描述信息
                        // The element name is upper-case TYPE, and its text is stored as a string,
                        // not converted to ApiFormShowType.
                        apim.Type = xn["TYPE"].InnerText;//表单类型
                        apim.DefaultValue = xn["DefaultValue"].InnerText;//输入框中默认文本
                        apim.AttachCataID = xn["AttachCataID"].InnerText;//提交表单之后返回的栏目ID,如果为空就返回会首页
                        apiList.Add(apim);
                    }
                    apiFormInfo.ApiFormShowList = apiList;
                }

            }
            catch (Exception)
            {
            }
            return apiFormInfo;
        }
        /// <summary>
        /// Select 单选项的索引
        /// </summary>
        /// <param name="xmlStr"></param>
        /// <returns></returns>
        public List<ApiSelectItem> GetApiSelectItem(string xmlStr)
        {
            List<ApiSelectItem> apiSelectInfo = new List<ApiSelectItem>();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(xmlStr);
                StatusInfo statusInfo = ((new Basic()).APIStatus(doc));
                // Unlike GetApiFormShowList, the status is not returned, so a failed status and a
                // parse error both give the caller an empty list.
                if (statusInfo.Status)
                {
                    XmlNodeList xnl = doc.GetElementsByTagName("Item");
                    foreach (XmlNode xn in xnl)
                    {
                        ApiSelectItem apim = new ApiSelectItem();
                        apim.Text = xn["Text"].InnerText;//Select 单选项的名称
                        apim.Value = xn["Value"].InnerText;//Select 单选项的索引
                        apiSelectInfo.Add(apim);
                    }
                }
            }
            catch (Exception)
            {
            }
            // After an exception mid-loop, the items added before it are still returned.
            return apiSelectInfo;
        }
    }
}
