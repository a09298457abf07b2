/*
 * Two forms reuse MainMyNew as it is and differ only in the ActionID they set on the inherited
 * actionItem and in their title. The settings title is the configured ZendenexName value followed
 * by a fixed suffix.
 */
namespace CalraRel
{
    /// <summary>
    /// 设置：同MainMyNew，列表为ActionID "Option"
    /// </summary>
    public class MainOption : MainMyNew
    {
        public MainOption()
        {
            actionItem.ActionID = "Option";
            this.Text = DalnoVel.ConfigurationSettings.AppSettings["ZendenexName"].ToString() + "设置";
        }
    }

    /// <summary>
    /// 通知设置：同MainMyNew，列表为ActionID "Notify"
    /// </summary>
    public class Notify : MainMyNew
    {
        public Notify()
        {
            actionItem.ActionID = "Notify";
            this.Text = "通知设置";
        }
    }
}
