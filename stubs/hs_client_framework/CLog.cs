// Stand-in for the host client's framework, which can't be had here: its error log, written
// to standard error.
using System;

namespace hs_client_framework
{
    public static class CLog
    {
        public static void logError(string _msg)
        {
            Console.Error.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + _msg);
        }
    }
}
