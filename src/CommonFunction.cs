/*
 * Shared helpers of the library: Log appends one dated line to a log file.
 */
using System;
using System.IO;

namespace System.BOI.Common
{
    public static class CommonFunction
    {
        public static void Log(string file, string message)
        {
            File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
        }
    }
}
