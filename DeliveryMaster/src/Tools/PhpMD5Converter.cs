using System;

namespace DeliveryMaster.Tools
{
    public class PhpMD5Converter
    {
        /// <summary>
        /// Perform MD5 coding
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string MD5(string input)
        {
            // Convert string to byte array
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();

            // Create instance of MD5CryptoServiceProvider class
            // and create Md5 encryption
            System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] fromData = md5.ComputeHash(encoding.GetBytes(input.ToCharArray()));

            // Convert the hash to a human-readable string.
            string returnvalue = "";
            foreach (byte b in fromData)
            {
                returnvalue += String.Format("{0:x2}", b);
            }

            return returnvalue;
        }
    }
}
