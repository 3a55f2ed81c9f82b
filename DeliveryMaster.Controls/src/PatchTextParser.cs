using System.Text;

namespace DeliveryMaster.Controls
{
    /// <summary>
    /// Makes a filled Zebra (ZPL) template printable as ASCII: every non-ASCII character becomes a
    /// "_XX" hex escape of its windows-1255 code (read by ^FH fields), and right-to-left text is put
    /// in the printer's left-to-right visual order.
    /// </summary>
    public static class PatchTextParser
    {
        public static string ParseText(string text)
        {
            Encoding hebrew = Encoding.GetEncoding(1255);
            StringBuilder result = new StringBuilder();
            int i = 0;
            while (i < text.Length)
            {
                if (!IsRightToLeft(text[i]))
                {
                    AppendEncoded(result, text[i].ToString(), hebrew);
                    i++;
                    continue;
                }

                // A right-to-left run: RTL letters and the spaces between them, reversed.
                int end = i;
                for (int j = i; j < text.Length && (IsRightToLeft(text[j]) || text[j] == ' '); j++)
                {
                    if (IsRightToLeft(text[j]))
                    {
                        end = j;
                    }
                }
                char[] run = text.Substring(i, end - i + 1).ToCharArray();
                System.Array.Reverse(run);
                AppendEncoded(result, new string(run), hebrew);
                i = end + 1;
            }
            return result.ToString();
        }

        private static bool IsRightToLeft(char c)
        {
            return c >= '\u0590' && c <= '\u05FF';
        }

        private static void AppendEncoded(StringBuilder result, string text, Encoding encoding)
        {
            foreach (char c in text)
            {
                if (c < 128)
                {
                    result.Append(c);
                }
                else
                {
                    foreach (byte b in encoding.GetBytes(c.ToString()))
                    {
                        result.Append('_').Append(b.ToString("X2"));
                    }
                }
            }
        }
    }
}
