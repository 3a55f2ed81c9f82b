/*
 * Requests database access from a remote HTTP endpoint, returning true or false and leaving any
 * exception message in a shared static property.
 */
using System;
using System.Net;

namespace BRIVABEX.NetUtils
{
    public class Request
    {
        public static string LastError { get; set; }

        public static bool EnableMysqlConnection()
        {
            // Cleared first so a message from an earlier call is not read as this call's failure.
            LastError=null;
            try
            {
                using (var wc = new WebClient())
                {
                    var strMysqlEnabled=wc.DownloadString("https://srv1.db-access.example/ipenable.php?securityToken=YOUR_SECURITY_TOKEN");

                    // Any non-empty body counts as success; its content is never checked.
                    if(!string.IsNullOrEmpty(strMysqlEnabled))
                    {
                        return true;
                    }
                }
            }
            catch(Exception ex)
            {
                LastError = ex.Message;
            }

            return false;
        }
    }
}
