// Stand-in for the phone's telephony API (TAPI line device information). This is a device:
// there is no phone and no SIM here, so no line is found and nothing is reported.
namespace TapiLib
{
    public class Tapi
    {
        /// <summary>
        /// Reads the line device's general information: maker, model, revision, serial number
        /// (the IMEI) and subscriber number (the IMSI). Returns false when no line answers.
        /// </summary>
        public bool GetGeneralInfo(out string manufacturer, out string model, out string revision, out string serialNumber, out string subscriberNumber)
        {
            manufacturer = model = revision = serialNumber = subscriberNumber = string.Empty;
            return false;
        }
    }
}
