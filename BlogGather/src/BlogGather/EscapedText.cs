/*
 * Holds a piece of text and converts between backslash escape sequences and plain characters.
 * ToString walks the stored text once and turns each backslash sequence into one character, using
 * UnescapeChar or, after a u or U, ParseUnicodeEscape and HexToChar. The static FromString goes
 * the other way and rewrites characters as a prefix plus a four-character code.
 */
using System;
using System.Runtime.CompilerServices;
using StringTable = HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC;
using ModuleInit = KKBIPOAJBENCMGMGAPMIOICKGILENKAACHLA.AJDBCNELHNHDEBHPBMPOEAKEJLGFHKOOKAIP;

namespace BlogGather
{
    internal class EscapedText
    {
        private string m_strText;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EscapedText(string strText)
        {
            ModuleInit.FDHMIMOPJIOPEHOKOJHDJHCBOJPACIAENONI();
            // The empty default is overwritten at once, so a null argument is stored as null.
            this.m_strText =  "";
            this.m_strText = strText;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetText()
        {
            return this.m_strText;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            string strResult;
            char[] chars;
            // strResult starts as null, so text with no characters gives null, not an empty
            // string. Appending to null otherwise acts like appending to an empty string.
            strResult =  null;
            chars = this.m_strText.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                // A backslash at the very end has nothing to escape and is copied as it is.
                if (chars[i] == '\\' && i + 1 < chars.Length)
                {
                    switch (chars[i + 1])
                    {
                        // For an escaped quote or slash only the backslash is dropped: continue
                        // appends nothing, and the next pass copies the character itself.
                        case '"':
                            continue;
                        case '/':
                            continue;
                        // An escaped backslash gives one backslash, and i++ skips the second so
                        // it does not start another sequence.
                        case '\\':
                            strResult = strResult + '\\';
                            i++;
                            continue;
                        case 'U':
                        case 'u':
                            strResult = strResult + this.ParseUnicodeEscape(chars, i + 2);
                            i += 5;
                            continue;
                        default:
                            // i++ skips the letter, so a backslash followed by t becomes one tab
                            // character.
                            strResult = strResult + this.UnescapeChar(chars[i + 1]);
                            i++;
                            continue;
                    }
                }
                strResult = strResult + chars[i];
            }
            return strResult;
        }

        /// <summary>
        /// Copies exactly four characters from iStart; the caller must ensure they exist.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private char ParseUnicodeEscape(char[] chars, int iStart)
        {
            char[] hexChars;
            int i;
            string strHex;
            hexChars = new char[4];
            for (i = 0; i < 4; i++)
            {
                hexChars[i] = chars[iStart + i];
            }
            strHex = new string(hexChars);
            return HexToChar(strHex);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private char UnescapeChar(char c)
        {
            // Only t, n, r and 0 map to control characters. s, the apostrophe and any other letter
            // come back unchanged, so only the backslash is removed.
            switch (c)
            {
                case 't':
                    c = '\t';
                    break;
                case 'n':
                    c = '\n';
                    break;
                case 'r':
                    c = '\r';
                    break;
                case 's':
                    break;
                case '0':
                    c = '\0';
                    break;
                case '\'':
                    c = '\'';
                    break;
                default:
                    break;
            }
            return c;
        }
        /// <summary>
        /// Convert.ToInt32 reads base 16 and throws FormatException on a non-hex digit. Four digits
        /// stay within 0xFFFF, so the cast to char loses nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static char HexToChar(string strHex)
        {
            int iCode;
            iCode = Convert.ToInt32(strHex, 16);
            return (char)iCode;
        }
        /// <summary>
        /// A character is replaced by a table prefix plus its code only when the table format gives
        /// exactly four characters; all others are kept. Empty input yields an instance holding
        /// null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EscapedText FromString(string strText)
        {
            string strResult;
            char[] chars;
            int iCode;
            string strHex;
            strResult =  null;
            chars = strText.ToCharArray();
            foreach (char c in chars)
            {
                iCode = (int)c;
                strHex = iCode.ToString(StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(28932));
                if (strHex.Length == 4)
                {
                    strResult = strResult + StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(11006) + strHex;
                }
                else
                {
                    strResult = strResult + c;
                }
            }
            return new EscapedText(strResult);
        }
    }
}
