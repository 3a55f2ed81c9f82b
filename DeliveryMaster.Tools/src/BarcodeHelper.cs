using System;
using System.IO;
using System.Linq;

namespace DeliveryMaster.Tools
{
    internal class BarcodeHelper
    {
        /// <summary>
        /// The path of an image file in the temporary folder, named by the given text with the
        /// characters that can't stand in a file name replaced.
        /// </summary>
        public static string TempFilePath(string name, string extension)
        {
            return Path.GetTempPath() + string.Join("_", name.Split(Path.GetInvalidFileNameChars())) + extension;
        }

        /// <summary>
        /// Returns the entry string after code-128 conversion.
        /// </summary>
        /// <param name="dataToEncode">entry string</param>
        /// <returns></returns>
        public static string Code128CEx(string dataToEncode)
        {
            var data = "";

            // Code C takes digits in pairs: an odd count gets a leading zero, as in Code128c.
            if (dataToEncode.Length % 2 == 1)
            {
                dataToEncode = '0' + dataToEncode;
            }

            for (var i = 0; i < dataToEncode.Length / 2; i++)
            {
                char character = (char)int.Parse(dataToEncode.Substring(i * 2, 2));
                data += character.ToString();
            }

            return data;
        }

        /// <summary>
        /// Generates a barcode.
        /// </summary>
        /// <param name="dataToEncode">Data for bar code generation.</param>
        /// <param name="returnType">The type of data to return.</param>
        /// <returns></returns>
        public static string Code128c(string dataToEncode, int returnType)
        {
            //variables
            int i;
            string CTemp1, CTemp2;
            int val, count;
            string outString = "";

            string returnValue = "";

            //Variables to generarte check
            string bar_code = "";
            string strCheck = "";
            var chck = "";

            //Trim the spaces from the data to encode
            dataToEncode = dataToEncode.Trim();

            //Keep only the digits of the entered string.
            var codeValues = "";
            count = dataToEncode.Length;
            for (i = 0; i < count; i++)
            {
                int n;
                if (int.TryParse(dataToEncode.Substring(i, 1), out n))
                    codeValues = codeValues + n;
            }

            dataToEncode = codeValues;
            if (dataToEncode.Length % 2 == 1)
            {
                dataToEncode = '0' + dataToEncode;
            }
            CTemp1 = "Í";
            CTemp2 = "Î";
            long check = 105;// checksum
            val = 1;
            count = dataToEncode.Length;
            for (i = 0; i < count; i = i + 2)
            {
                outString = Convert.ToInt32(dataToEncode.Substring(i, 2)).ToString();
                if (int.Parse(outString) < 95 && int.Parse(outString) > 0)
                {
                    bar_code = bar_code + (char)(int.Parse(outString) + 32);
                }
                if (int.Parse(outString) > 94)
                {
                    bar_code = bar_code + (char)(int.Parse(outString) + 100);
                }
                if (int.Parse(outString) == 0)
                {
                    bar_code = bar_code + "Â";
                }
                var outIntString = int.Parse(outString) * val;
                check = check + outIntString;
                val = val + 1;
            }
            chck = (check % 103).ToString();


            var checksum = Convert.ToInt32(chck);
            if (checksum < 95 && checksum > 0)
            {
                strCheck = ((char)(checksum + 32)).ToString();
            }
            if (checksum > 94)
            {
                strCheck = ((char)(checksum + 100)).ToString();
            }
            if (checksum == 0)
            {
                strCheck = "Â";
            }
            //Build full string for font.
            if (returnType == 0)
            {
                returnValue = CTemp1 + bar_code + strCheck + CTemp2 + " ";
            }
            //Return the value fo the bar code
            if (returnType == 1)
            {
                returnValue = dataToEncode + chck;
            }
            //Return the Check digit for the bar code.
            if (returnType == 2)
                returnValue = chck;

            return returnValue;
        }
    }

}
