using System.Xml.Serialization;
using System.IO;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip; 
using DalnoVel;
using TapiLib;

namespace DalnoVel
{
    /// <summary>
    /// 表单输入项类型
    /// </summary>
    public enum ApiFormShowType
    {
        TEXTBOX = 0,
        SELECT = 1,
        RADIO = 2,
        TEXTAREA = 3,
        PASSWORD = 4,
        LinkLabel = 5,
        File = 6
    }

    #region  自定义结构
    /// <summary>手机基本信息XML
    /// 
    /// </summary>
    public struct GeneralInfo
    {
        /// <summary>
        /// 生产厂商
        /// </summary>
        public string Manufacturer;
        /// <summary>
        /// 模型(产品型号)
        /// </summary>
        public string Model;
        /// <summary>
        /// 修订版本
        /// </summary>
        public string Revision;
        /// <summary>
        /// 序列号
        /// </summary>
        public string SerialNumber;
        /// <summary>
        /// 手机号
        /// </summary>
        public string SubscriberNumber;
    }
    #endregion
}
