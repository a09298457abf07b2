/*
 * Interprets a login-related API response: Basic checks the status, its return code is copied into
 * errorStr, and on success the LoginStr element's text is copied into the result. On failure or
 * exception the LoginStatusInfo is still returned, with LoginStr left unset.
 */
using System;
using System.Windows.Forms;
using System.Xml;
namespace DalnoVel
{
    public class LoginBasic
    {
        public LoginStatusInfo APIStatus(XmlDocument xd, ref String errorStr)
        {
            LoginStatusInfo statusInfo = new LoginStatusInfo();
            try
            {
                var sta = new Basic().APIStatus(xd);
                errorStr = sta.ReturnCode;
                if (sta.Status == true)
                {
                    XmlElement xn = xd.DocumentElement;
                    if (xn != null)
                    {
                        // The count check stops the indexer from returning null when LoginStr is
                        // absent.
                        if (xn.GetElementsByTagName("LoginStr").Count > 0)
                        {
                          
                          statusInfo.LoginStr = xn["LoginStr"].InnerText.ToString();
                        }
                    }
                }
                else
                {
                    //覆盖状态
                    sta.Status = true;
                }
            }
            catch (Exception)
            {
            }
            return statusInfo;
        }
    }

        
}
