/*
 * Declares the Log class, whose LogToFile method takes the text to log and returns nothing.
 */
namespace DalnoVel
{
    public class Log
    {
        public void LogToFile(string LogTxt)
        {
        }
    }
}
