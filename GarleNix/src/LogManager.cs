/*
 * Appends timestamped lines to two files in the folder Utils.getLogFolderPath returns. writeToLog
 * writes to the CRM log when enabelLog is set. writeToDebug writes to the debug log when the
 * current user has debug logging turned on.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using GarleNix.Models;

namespace GarleNix
{
    class LogManager
    {
        public static bool enabelLog = true;
        public static String logFileName = "norvivoCRM.log";
        public static String debugLogFileName = "Debug.log";

        public static void writeToLog(String message)
        {
            if (!enabelLog)
                return;
            message = appendCurrentDateToMessage(message);
            String filePath = getCRMLogFilePath();
            writeToFile(filePath, message);
        }

        public static void writeToDebug(String message)
        {
            // The user's setting is read again on every call, so a change takes effect on the next
            // message.
            if(!UserModel.getcurrentUserInfo().EnableDebugLog)
                return;
            message = appendCurrentDateToMessage(message);
            String filePath = getDebugLogFilePath();
            writeToFile(filePath, message);
        }

        public static String getCRMLogFilePath()
        {
            return getLogFilePath(logFileName);
        }

        public static String getDebugLogFilePath()
        {
            return getLogFilePath(debugLogFileName);
        }

        /// <summary>
        /// Calls createFolder on the log folder at every path lookup before combining, so callers
        /// of writeToFile get a path inside that folder.
        /// </summary>
        public static String getLogFilePath(String fileName)
        {

            Utils utils = new Utils();
            String directoryPath = utils.getLogFolderPath();
            utils.createFolder(directoryPath);

            String logFullPath = Path.Combine(directoryPath, fileName);
            return logFullPath;
        }

        public static String appendCurrentDateToMessage(String message)
        {
            // A message 'x' becomes 'yyyy/MM/dd HH:mm:ss - x' in local time, using a 24-hour
            // clock.
            message = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " - " + message;
            return message;
        }

        public static void writeToFile(String filePath, String message)
        {
            // FileMode.Append creates the file if it is missing and writes at its end. Each call
            // opens and closes the file.
            using (FileStream fileStream = new FileStream(filePath, FileMode.Append))
            {
                // Non-ASCII chars are written as '?'; a surrogate pair can become a single one, so
                // the byte count can be less than message.Length.
                byte[] bytes = Encoding.ASCII.GetBytes(message);
                fileStream.Write(bytes, 0, bytes.Length);
                // Environment.NewLine is ASCII, so its character length equals its byte count.
                fileStream.Write(Encoding.ASCII.GetBytes(Environment.NewLine), 0, Environment.NewLine.Length);
            }
        }

    }
}
