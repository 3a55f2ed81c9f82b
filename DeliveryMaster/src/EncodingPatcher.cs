using System;
using System.Linq;
using System.Text;

namespace DeliveryMaster
{
    class EncodingPatcher
    {
        /// <summary>
        /// Converts text from windows-1255 to human text
        /// </summary>
        /// <param name="input">Object values representing windows-1255 text</param>
        /// <returns>Converted to text</returns>
        public static string ConvertEncoding(object input)
        {
            return ConvertEncoding(input.ToString());
        }

        /// <summary>
        /// Converts text from windows-1255 to human text
        /// </summary>
        /// <param name="input">String values representing windows-1255 text</param>
        /// <returns>Converted to text</returns>
        public static string ConvertEncoding(string input)
        {
            string converted = Encoding.GetEncoding("windows-1255").GetString(Encoding.GetEncoding("iso-8859-1").GetBytes(input));
            if (string.IsNullOrEmpty(converted.Trim())) // result string is empty, patch not required
                return input;
            // check for hebrew signs
            bool foundIt = false;
            for (int i = 0; i < converted.Length; i++)
            {
                if (converted[i] > 127)
                {
                    foundIt = true;
                    break;
                }
            }
            if (foundIt)
                // text are encoded, and decoded successful, return decoded string
                return converted; 
            else
                // text are not encoded, return original string
                return input; // do nothing
        }
    }
}
