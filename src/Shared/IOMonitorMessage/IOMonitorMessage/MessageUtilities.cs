/*
 * Renders BinHex text, two hex digits per byte, as readable strings and as hex-dump rows.
 * BinHexToString decodes the bytes, writes each newline as a backslash followed by n, and replaces
 * other non-printing bytes with a placeholder. BinHexToStringArray cuts that text into one piece
 * per 8-byte row. BinHexToList pairs each piece with the row's offset and its spaced hex bytes.
 */
namespace Agilent.TMFramework.InstrumentIO.Tracing
{
    using System;
    using System.Text;

    internal static class MessageUtilities
    {
        internal static string BinHexToString(string binHex)
        {
            // Uses '.' as the placeholder for non-printing bytes and decodes at most 256 bytes.
            return BinHexToString(binHex, '.', 256);
        }

        internal static string BinHexToString(string binHex, char charNoPrint, int maxLength)
        {
            char backslash = '\\';
            char n = 'n';
            string returnStr = string.Empty;
            // The byte count is the smaller of half the digit count and maxLength, so an odd
            // trailing digit is ignored. For example, 7 digits give 3 bytes.
            int byteCount = binHex.Length / 2 > maxLength ? maxLength : binHex.Length / 2;
            if (byteCount > 0)
            {
                int expectedLength = 0;

                // this block checks for '\n', which occupies 2 byte, and records its count
                {
                    byte expandedValue;
                    for (int i = 0; i < byteCount; i++)
                    {
                        expandedValue = byte.Parse(binHex.Substring(i * 2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                        if (expandedValue == '\n')
                        {
                            expectedLength++;
                        }
                    }
                }
                // The first pass counted the newlines, so the buffer gets one extra byte per
                // newline to hold its two-character escape.
                Byte[] tempArray = new Byte[byteCount + expectedLength];
                int bytePosition = 0;
                for (int i = 0; i < byteCount; i++)
                {
                    // byte.Parse throws FormatException on non-hex digits. For example, "410A42"
                    // decodes to A, a newline written as backslash and n, then B, which is four
                    // characters in all.
                    tempArray[bytePosition] = byte.Parse(binHex.Substring(i * 2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                    char tempVal = (char)tempArray[bytePosition];
                    if (tempVal == '\n')
                    {
                        tempArray[bytePosition] = (Byte)backslash;
                        bytePosition++;
                        tempArray[bytePosition] = (Byte)n;
                    }
                    else if (Char.IsControl(tempVal) || (!(Char.IsLetterOrDigit(tempVal)
                         || Char.IsPunctuation(tempVal) || Char.IsSymbol(tempVal) || Char.IsSeparator(tempVal))))
                    {   // replace characters with no corresponding visual
                        tempArray[bytePosition] = (Byte)charNoPrint;
                    }
                    bytePosition++;
                }
                returnStr = System.Text.Encoding.UTF8.GetString(tempArray);
            }
            return returnStr;
        }

        internal static string[] BinHexToStringArray(string binHex)
        {
            int byteCount = binHex.Length / 2;
            // Sixteen hex digits make one 8-byte row, rounded up. For example, 20 digits give 2
            // rows.
            int lineCount = (binHex.Length + 15) / 16;
            int size = 0;

            string[] charStrings = new string[lineCount];
            // Passing byteCount as the limit decodes the whole input instead of stopping at the
            // 256-byte default.
            string strLine = BinHexToString(binHex, '.', byteCount);

            for (int i = 0; i < lineCount; i++)
            {
                size = strLine.Length < 9 ? strLine.Length : 9;
                // The two-character newline escape makes a row holding one newline byte nine
                // characters wide. For example, the bytes 41 0A 42 43 44 45 46 47 render as nine
                // characters, all kept on one row. Without an escape in the first nine characters,
                // eight are taken. Rows past the end of the text get empty strings.
                if (strLine.Substring(0, size).Contains("\\n"))
                {
                    charStrings[i] = strLine.Substring(0, size);
                    strLine = strLine.Remove(0, size);
                }
                else
                {
                    size = strLine.Length < 8 ? strLine.Length : 8;
                    charStrings[i] = strLine.Substring(0, size);
                    strLine = strLine.Remove(0, size);
                }
            }
            return charStrings;
        }

        internal static string[][] BinHexToList(string binHex)
        {
            string tempValues = "";
            int lineCount = (binHex.Length + 15) / 16;

            string[][] hexList = new string[lineCount][];
            string[] charStrings = BinHexToStringArray(binHex);

            int startIndex = 0;
            for (int i = 0; i < lineCount; i++)
            {
                // The offset is the row's starting byte position in decimal, zero-padded to eight
                // digits; the third row, for example, shows "00000016".
                int linePos = i * 8;
                for (int j = 0; j < 8; j++)
                {
                    // Past the end of the input, three spaces stand in for each missing byte so
                    // that every hex column stays 24 characters wide. For example, 10 bytes give a
                    // second row with 2 bytes followed by 6 blanks.
                    if (startIndex >= binHex.Length)
                    {
                        tempValues = tempValues + "   ";
                    }
                    else
                    {
                        string value = binHex.Substring(startIndex, 2);
                        startIndex = startIndex + 2;
                        tempValues = tempValues + " " + value;
                    }
                }
                hexList[i] = new string[] { linePos.ToString("d8"), tempValues, charStrings[i] };
                tempValues = "";
            }
            return hexList;
        }
    }
}
