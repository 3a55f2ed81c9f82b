// Example of BRIVABEX.NetUtils: asks the database host to allow this workstation's MySQL connections.
using System;
using BRIVABEX.NetUtils;

namespace EnableMysql
{
    public static class Program
    {
        public static void Main()
        {
            if (Request.EnableMysqlConnection())
            {
                Console.WriteLine("MySQL access enabled for this workstation.");
            }
            else
            {
                Console.WriteLine("MySQL access not enabled: " + Request.LastError);
            }
        }
    }
}
