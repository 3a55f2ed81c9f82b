/*
 * Converts between the PHP serialize() text format and Hashtables, for arrays with integer or
 * string keys and nested array, integer, string or null values. Unserialize walks the text with
 * one position index that ParseArrayNode advances by reference, recursing into nested arrays.
 * String values can optionally be base64-decoded. Serialize builds the text recursively through
 * ParseHashtable, giving string lengths as byte counts in the chosen encoding and optionally
 * base64-encoding string values. The base64 flag for decoding sits in a field that each
 * Unserialize call sets first.
 */
using System;
using System.Text;
using System.Collections;

namespace DeliveryMaster.Tools
{
public class PhpSerializer
{
    #region PRIVATE
    /// <summary>
    /// Holds the table from the latest Unserialize call; that same object is returned to the caller
    /// and replaced on the next call.
    /// </summary>
    private Hashtable storage;
    private bool base64Encoded;
    /// <summary>
    /// startPosition points at an array's 'a' and endPosition at its '{'. The count comes from the
    /// header, then that many key/value pairs are read. For a:1:{s:1:"k";i:5;} the header gives 1,
    /// the key becomes "k", the value becomes 5, and startPosition ends just past the '}'.
    /// </summary>
    private void ParseArrayNode(string serializedData, ref int startPosition, int endPosition, Hashtable storage, Encoding enc)
    {
        string arrayData = serializedData.Substring(startPosition, endPosition - startPosition);
        int arrayLen = GetArrayLength(arrayData);
        // Moves past the '{' to the first key.
        startPosition = endPosition+1;

        for (int i = 0; i < arrayLen; i++)
        {
            object key = null;
            // Each scalar key or value token is cut at the next ';'.
            int temp = serializedData.IndexOf(';', startPosition);
            if (serializedData[startPosition] == 'i')
            {
                key = GetIntegerValue(serializedData.Substring(startPosition, temp - startPosition));
            }
            else if (serializedData[startPosition] == 's')
            {
                key = GetStringValue(serializedData.Substring(startPosition, temp - startPosition), false, enc);
            }
            startPosition = temp + 1;
            temp = serializedData.IndexOf(';', startPosition);
            if (serializedData[startPosition] == 'a')
            {
                storage[key] = new Hashtable();
                // The recursion starts at the nested 'a' and its '{' and returns positioned past
                // its '}'. PHP writes no ';' after an array, so no skip follows.
                ParseArrayNode(serializedData, ref startPosition, serializedData.IndexOf('{', startPosition), (storage[key] as Hashtable), enc);
            }
            else if (serializedData[startPosition] == 'i')
            {
                storage[key] = GetIntegerValue(serializedData.Substring(startPosition, temp - startPosition));
                startPosition = temp + 1;
            }
            else if (serializedData[startPosition] == 's')
            {
                storage[key] = GetStringValue(serializedData.Substring(startPosition, temp - startPosition), true, enc);
                startPosition = temp + 1;
            }
            else
            {
                // Any other type tag, such as N; for null, is stored as an empty string, and
                // parsing moves past its ';'.
                storage[key] = "";
                startPosition = temp + 1;
            }
        }
        // Skips this array's closing '}'.
        startPosition = startPosition + 1;
    }

    private int GetArrayLength(string parseString)
    {
        // For "a:3:{..." the second ':'-separated part is "3".
        return Convert.ToInt32(parseString.Split(':')[1]);
    }

    private int GetIntegerValue(string parseString)
    {
        // For "i:-42" the part after ':' is "-42", giving -42.
        return Convert.ToInt32(parseString.Split(':')[1]);
    }

    private string ConvertToProperEncoding(byte[] bytes)
    {
        string realString = "";
        // The second argument makes this decoder throw on invalid UTF-8 bytes instead of
        // substituting characters, which is what triggers the windows-1255 fallback.
        Encoding realEncoding = new UTF8Encoding(false, true);
        try
        {
            realString = realEncoding.GetString(bytes);
        }
        catch
        {
            realEncoding = Encoding.GetEncoding("windows-1255");
            realString = realEncoding.GetString(bytes);
        }
        return realString;
    }

    /// <summary>
    /// For s:5:"hello", splitting on '"' leaves hello as element 1; the declared length is not
    /// used. Base64 decoding applies only to values, only when the flag is set, and only when the
    /// string is non-empty. A non-UTF8 encoding decodes directly; UTF-8 or null goes through the
    /// strict UTF-8 path with its fallback.
    /// </summary>
    private string GetStringValue(string parseString, bool isValue, Encoding enc)
    {
        string[] splited = parseString.Split('"');
        if (base64Encoded && isValue && splited[1] != "")
        {
            if (enc != null && !(enc is UTF8Encoding))
            {
                return enc.GetString(Convert.FromBase64String(splited[1]));
            }
            else
            {
                return ConvertToProperEncoding(Convert.FromBase64String(splited[1]));
            }
        }
        return splited[1];
    }
    #endregion Private

    public PhpSerializer()
    {
        this.storage = new Hashtable();
    }

    public Hashtable Unserialize(string serializedData, bool base64Encoded, Encoding innerEncoding)
    {
        this.base64Encoded = base64Encoded;
        this.storage = new Hashtable();
        int currPos = 0;
        // Empty text, or text that does not start with an array, gives null.
        if (serializedData.Length > 0 && serializedData[currPos] == 'a')
        {
            ParseArrayNode(serializedData, ref currPos, serializedData.IndexOf('{'), storage, innerEncoding);
            return storage;
        }
        else
        {
            return null;
        }
    }

    public Hashtable Unserialize(string serializedData, bool base64Encoded)
    {
        // Passing UTF-8 sends decoded strings through ConvertToProperEncoding.
        return Unserialize(serializedData, base64Encoded, new System.Text.UTF8Encoding());
    }

    /// <summary>
    /// encodeStringValues base64-encodes string values only; keys are always written as plain text.
    /// </summary>
    public string Serialize(Hashtable data, bool encodeStringValues, Encoding resultEncoding)
    {
        string content = "";
        ParseHashtable(data, ref content, encodeStringValues, resultEncoding);
        return content;
    }

    public string Serialize(Hashtable data, bool encodeStringValues)
    {
        return Serialize(data, encodeStringValues, new System.Text.UTF8Encoding());
    }

    /// <summary>
    /// Convert hashtable to serialized string.
    /// </summary>
    /// <param name="data">Hashtable instance.</param>
    /// <param name="content">Reference to the string to store result in.</param>
    private void ParseHashtable(Hashtable data, ref string content, bool encodeStringValues, Encoding enc)
    {
        content += "a:" + data.Count + ":{";
        foreach (DictionaryEntry de in data)
        {
            if (de.Key.GetType() == typeof(int))
            {
                content += "i:" + de.Key + ";";
            }
            else if (de.Key.GetType() == typeof(string))
            {
                // The length is the key's byte count in enc, as PHP counts bytes. For example, the
                // key "ab" is written as s:2:"ab";.
                content += "s:" + enc.GetByteCount(de.Key.ToString()) + ":\"" + de.Key.ToString() + "\";";
            }
            if (de.Value == null)
            {
                content += "N;";
            }
            else if (de.Value.GetType() == typeof(Hashtable))
            {
                // A nested array is written in place, with no ';' after its '}'.
                ParseHashtable(de.Value as Hashtable, ref content, encodeStringValues, enc);
            }
            else if(de.Value.GetType() == typeof(string))
            {
                // Base64 output is ASCII, so in ASCII-compatible encodings its byte count equals
                // its character count.
                string s = (!encodeStringValues ? de.Value.ToString() : Convert.ToBase64String(enc.GetBytes(de.Value.ToString().ToCharArray())));
                content += "s:" + enc.GetByteCount(s) + ":\"" + s + "\";";
            }
            else if (de.Value.GetType() == typeof(int))
            {
                content += "i:" + de.Value + ";";
            }
        }
        content += "}";
    }
}
}
