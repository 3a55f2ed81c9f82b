/*
 * Holds the Code 128 lookup tables that Barcode128B.CreateCode uses to turn symbol values into bar
 * patterns. Both dictionaries are keyed by the value as text, zero-padded below 100 ("00"–"99",
 * then "100"–"105"). This is the same form CreateCode builds with {0:D2}; a key like "7" is absent
 * and the indexer throws KeyNotFoundException. CharCodes is searched by value to find a
 * character's key, Encodings turns that key into modules, and Stop and TermBar are appended once
 * after the checksum.
 */
using System.Collections.Generic;

namespace DeliveryMaster.Tools
{
    /// <summary>
    /// Each CreateCode call builds its own instance, so no table state carries between barcodes.
    /// </summary>
    class HashCode128
    {
        #region Public Properties

        /// <summary>
        /// Entries 00–94 hold single characters from space to '~', so a one-character search can
        /// match only those. Entries 95–105 hold multi-character names that such a search never
        /// finds. Values are unique, so CreateCode's First match is the only match.
        /// </summary>
        public Dictionary<string, string> CharCodes { get; private set; }
        /// <summary>
        /// Each value 00–105 maps to 11 characters, '1' dark and '0' light; every pattern starts
        /// with '1' and ends with '0', so a drawn bar never spans two symbols.
        /// </summary>
        public Dictionary<string, string> Encodings { get; private set; }
        /// <summary>
        /// Appended after the checksum; CreateCode's width formula counts it as one 11-module
        /// symbol.
        /// </summary>
        public string Stop { get; private set; }
        /// <summary>
        /// Two dark modules ending the whole sequence; the drawing loop's last-index branch draws
        /// this bar.
        /// </summary>
        public string TermBar { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Fills both tables on each construction; the properties' setters are private, but the
        /// dictionaries they return can still be changed through those references.
        /// </summary>
        public HashCode128()
        {

            CharCodes = new Dictionary<string, string>();
            Encodings = new Dictionary<string, string>();

            Stop = "11000111010";
            TermBar = "11";

            // Values 00–94 follow ASCII order from space, so a value is the character code minus
            // 32: 'A' (65) sits under "33".
            CharCodes["00"] = " ";
            CharCodes["01"] = "!";
            CharCodes["02"] = "\"";
            CharCodes["03"] = "#";
            CharCodes["04"] = "$";
            CharCodes["05"] = "%";
            CharCodes["06"] = "&";
            CharCodes["07"] = "'";
            CharCodes["08"] = "(";
            CharCodes["09"] = ")";
            CharCodes["10"] = "*";
            CharCodes["11"] = "+";
            CharCodes["12"] = ",";
            CharCodes["13"] = "-";
            CharCodes["14"] = ".";
            CharCodes["15"] = "/";
            // Digits take values 16–25, so uncompressed "12" becomes two symbols, 17 and 18, while
            // compress mode packs it into the single value 12.
            CharCodes["16"] = "0";
            CharCodes["17"] = "1";
            CharCodes["18"] = "2";
            CharCodes["19"] = "3";
            CharCodes["20"] = "4";
            CharCodes["21"] = "5";
            CharCodes["22"] = "6";
            CharCodes["23"] = "7";
            CharCodes["24"] = "8";
            CharCodes["25"] = "9";
            CharCodes["26"] = ":";
            CharCodes["27"] = ";";
            CharCodes["28"] = "<";
            CharCodes["29"] = "=";
            CharCodes["30"] = ">";
            CharCodes["31"] = "?";
            CharCodes["32"] = "@";
            CharCodes["33"] = "A";
            CharCodes["34"] = "B";
            CharCodes["35"] = "C";
            CharCodes["36"] = "D";
            CharCodes["37"] = "E";
            CharCodes["38"] = "F";
            CharCodes["39"] = "G";
            CharCodes["40"] = "H";
            CharCodes["41"] = "I";
            CharCodes["42"] = "J";
            CharCodes["43"] = "K";
            CharCodes["44"] = "L";
            CharCodes["45"] = "M";
            CharCodes["46"] = "N";
            CharCodes["47"] = "O";
            CharCodes["48"] = "P";
            CharCodes["49"] = "Q";
            CharCodes["50"] = "R";
            CharCodes["51"] = "S";
            CharCodes["52"] = "T";
            CharCodes["53"] = "U";
            CharCodes["54"] = "V";
            CharCodes["55"] = "W";
            CharCodes["56"] = "X";
            CharCodes["57"] = "Y";
            CharCodes["58"] = "Z";
            CharCodes["59"] = "[";
            CharCodes["60"] = "\\";
            CharCodes["61"] = "]";
            CharCodes["62"] = "^";
            CharCodes["63"] = "_";
            CharCodes["64"] = "`";
            CharCodes["65"] = "a";
            CharCodes["66"] = "b";
            CharCodes["67"] = "c";
            CharCodes["68"] = "d";
            CharCodes["69"] = "e";
            CharCodes["70"] = "f";
            CharCodes["71"] = "g";
            CharCodes["72"] = "h";
            CharCodes["73"] = "i";
            CharCodes["74"] = "j";
            CharCodes["75"] = "k";
            CharCodes["76"] = "l";
            CharCodes["77"] = "m";
            CharCodes["78"] = "n";
            CharCodes["79"] = "o";
            CharCodes["80"] = "p";
            CharCodes["81"] = "q";
            CharCodes["82"] = "r";
            CharCodes["83"] = "s";
            CharCodes["84"] = "t";
            CharCodes["85"] = "u";
            CharCodes["86"] = "v";
            CharCodes["87"] = "w";
            CharCodes["88"] = "x";
            CharCodes["89"] = "y";
            CharCodes["90"] = "z";
            CharCodes["91"] = "{";
            CharCodes["92"] = "|";
            CharCodes["93"] = "}";
            CharCodes["94"] = "~";
            // These name control and start codes; CreateCode uses only "104" and "105", and only
            // by key.
            CharCodes["95"] = "DEL";
            CharCodes["96"] = "FNC3";
            CharCodes["97"] = "FNC2";
            CharCodes["98"] = "SHIFT";
            CharCodes["99"] = "Code C";
            CharCodes["100"] = "FNC4";
            CharCodes["101"] = "Code A";
            CharCodes["102"] = "FNC1";
            CharCodes["103"] = "START A";
            CharCodes["104"] = "START B";
            CharCodes["105"] = "START C";

            // Data symbols need keys 00–99 and checksums 0–102, so each of these must be present.
            Encodings["00"] = "11011001100";
            Encodings["01"] = "11001101100";
            Encodings["02"] = "11001100110";
            Encodings["03"] = "10010011000";
            Encodings["04"] = "10010001100";
            Encodings["05"] = "10001001100";
            Encodings["06"] = "10011001000";
            Encodings["07"] = "10011000100";
            Encodings["08"] = "10001100100";
            Encodings["09"] = "11001001000";
            Encodings["10"] = "11001000100";
            Encodings["11"] = "11000100100";
            Encodings["12"] = "10110011100";
            Encodings["13"] = "10011011100";
            Encodings["14"] = "10011001110";
            Encodings["15"] = "10111001100";
            Encodings["16"] = "10011101100";
            Encodings["17"] = "10011100110";
            Encodings["18"] = "11001110010";
            Encodings["19"] = "11001011100";
            Encodings["20"] = "11001001110";
            Encodings["21"] = "11011100100";
            Encodings["22"] = "11001110100";
            Encodings["23"] = "11101101110";
            Encodings["24"] = "11101001100";
            Encodings["25"] = "11100101100";
            Encodings["26"] = "11100100110";
            Encodings["27"] = "11101100100";
            Encodings["28"] = "11100110100";
            Encodings["29"] = "11100110010";
            Encodings["30"] = "11011011000";
            Encodings["31"] = "11011000110";
            Encodings["32"] = "11000110110";
            Encodings["33"] = "10100011000";
            Encodings["34"] = "10001011000";
            Encodings["35"] = "10001000110";
            Encodings["36"] = "10110001000";
            Encodings["37"] = "10001101000";
            Encodings["38"] = "10001100010";
            Encodings["39"] = "11010001000";
            Encodings["40"] = "11000101000";
            Encodings["41"] = "11000100010";
            Encodings["42"] = "10110111000";
            Encodings["43"] = "10110001110";
            Encodings["44"] = "10001101110";
            Encodings["45"] = "10111011000";
            Encodings["46"] = "10111000110";
            Encodings["47"] = "10001110110";
            Encodings["48"] = "11101110110";
            Encodings["49"] = "11010001110";
            Encodings["50"] = "11000101110";
            Encodings["51"] = "11011101000";
            Encodings["52"] = "11011100010";
            Encodings["53"] = "11011101110";
            Encodings["54"] = "11101011000";
            Encodings["55"] = "11101000110";
            Encodings["56"] = "11100010110";
            Encodings["57"] = "11101101000";
            Encodings["58"] = "11101100010";
            Encodings["59"] = "11100011010";
            Encodings["60"] = "11101111010";
            Encodings["61"] = "11001000010";
            Encodings["62"] = "11110001010";
            Encodings["63"] = "10100110000";
            Encodings["64"] = "10100001100";
            Encodings["65"] = "10010110000";
            Encodings["66"] = "10010000110";
            Encodings["67"] = "10000101100";
            Encodings["68"] = "10000100110";
            Encodings["69"] = "10110010000";
            Encodings["70"] = "10110000100";
            Encodings["71"] = "10011010000";
            Encodings["72"] = "10011000010";
            Encodings["73"] = "10000110100";
            Encodings["74"] = "10000110010";
            Encodings["75"] = "11000010010";
            Encodings["76"] = "11001010000";
            Encodings["77"] = "11110111010";
            Encodings["78"] = "11000010100";
            Encodings["79"] = "10001111010";
            Encodings["80"] = "10100111100";
            Encodings["81"] = "10010111100";
            Encodings["82"] = "10010011110";
            Encodings["83"] = "10111100100";
            Encodings["84"] = "10011110100";
            Encodings["85"] = "10011110010";
            Encodings["86"] = "11110100100";
            Encodings["87"] = "11110010100";
            Encodings["88"] = "11110010010";
            Encodings["89"] = "11011011110";
            Encodings["90"] = "11011110110";
            Encodings["91"] = "11110110110";
            Encodings["92"] = "10101111000";
            Encodings["93"] = "10100011110";
            Encodings["94"] = "10001011110";
            Encodings["95"] = "10111101000";
            Encodings["96"] = "10111100010";
            Encodings["97"] = "11110101000";
            Encodings["98"] = "11110100010";
            Encodings["99"] = "10111011110";
            Encodings["100"] = "10111101110";
            Encodings["101"] = "11101011110";
            Encodings["102"] = "11110101110";
            Encodings["103"] = "11010000100";
            // Start pattern for uncompressed input; "105" below serves compressed input.
            Encodings["104"] = "11010010000";
            Encodings["105"] = "11010011100";
        }

        #endregion
    }
}
