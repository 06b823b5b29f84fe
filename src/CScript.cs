/*
 * Reads and writes plain-text settings files in which each line holds a key, a space or tab, and a
 * value, and "//" starts a comment that runs to the end of the line. StartRead or StartReadIfExist
 * loads the whole file into sBuffer and strips comments; the Read methods then look up keys in
 * that buffer, which stays null until one of those two has run. Writing is separate: StartWrite
 * truncates the file, WrireData and the Write methods add text, and Close flushes the text and
 * releases the streams. Static helpers do the same line scanning on any string and also provide
 * JSON indentation and zero padding.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SELVARIA
{

    public class CScript
    {

        private string sFileName;

        private FileStream pFile;
        private StreamReader pReader;
        private StreamWriter pWriter;

        /// <summary>
        /// Whole file text after comment removal; every lookup searches it from the beginning.
        /// </summary>
        private string sBuffer;
        //============================================================================
        public CScript(string sFileName)
        {
            this.sFileName = sFileName;
            pFile = null;
            pReader = null;
        }
        //============================================================================
        public void StartRead()
        {
            try
            {
                pFile = new FileStream(sFileName, FileMode.Open, FileAccess.Read);
                pReader = new StreamReader(pFile);

                // The file is read in full and closed at once, so no handle stays open while keys
                // are looked up.
                sBuffer = pReader.ReadToEnd();
                ExcludeCommens();

                Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        //============================================================================
        public bool StartReadIfExist()
        {
            if (File.Exists(sFileName))
            {
                StartRead();
                return true;
            }

            // A missing file leaves an empty rather than null buffer, so IsEmpty returns true and
            // ReadString throws its key-not-found exception.
            sBuffer = "";
            return false;
        }
        //============================================================================
        public bool IsExist()
            => File.Exists(sFileName);
        //============================================================================
        public bool IsEmpty()
            => sBuffer.Trim().Length == 0;
        //============================================================================
        public static void ExcludeCommens(ref string str)
        {
            int iIndex = 0;

            while ((iIndex = str.IndexOf("//", iIndex)) != -1)
                str = str.Remove(iIndex, GetEndString(ref str, iIndex) - iIndex);
        }
        //============================================================================
        public void ExcludeCommens()
            => ExcludeCommens(ref sBuffer);
        //============================================================================
        public static int GetEndString(ref string str, int start)
        {
            // Returns the index of the next '\n' or '\r' at or after start. If the last line has
            // no break it returns the string length, so a Substring ending there stays in range.
            int END = str.IndexOfAny(ENDS_STRING, start);

            if (END == -1)
                return str.Length;
            else
                return END;
        }
        //============================================================================
        public int GetEndString(int start)
            => GetEndString(ref sBuffer, start);
        //============================================================================
        public static int GetBeginString(ref string str, int start)
        {
            // Start of the line containing position start: one past the nearest line break at or
            // before it, or 0 on the first line.
            int END = IndexOfRevers(ref str, ENDS_STRING, start);

            if (END == -1)
                return 0;
            else
                return (++END);
        }
        //============================================================================
        public static int IndexOfRevers(ref string str, char[] anyOf, int start)
        {
            // Scans backward from start inclusive, so start must be a valid index of str or the
            // indexing throws.
            for (int i = start; i >= 0; i--)
                for (int j = 0; j < anyOf.Length; j++)
                    if (str[i] == anyOf[j])
                        return i;

            return -1;
        }
        //============================================================================
        public void StartWrite()
        {
            try
            {
                // FileMode.Create empties an existing file, so the whole file is rewritten from
                // scratch.
                pFile = new FileStream(sFileName, FileMode.Create);
                pWriter = new StreamWriter(pFile);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        //============================================================================
        public string ReadString(string sKeyName)
        {
            int beginIndex;
            int spaceIndex;
            int iIndex = 0;

            // A key may also occur inside another key or inside a value, so a match is accepted
            // only if the text from the start of its line to the next space or tab, trimmed,
            // equals the key exactly. With the lines "maxwidth 5" and "width 10" and key "width",
            // the match inside "maxwidth" is skipped and the second match yields " 10", trimmed to
            // "10". A line "width2 5" is likewise rejected for key "width".
            while ((iIndex = sBuffer.IndexOf(sKeyName, iIndex)) != -1)
            {
                beginIndex = GetBeginString(ref sBuffer, iIndex);

                iIndex += sKeyName.Length;
                spaceIndex = sBuffer.IndexOfAny(SPACE_STRING, iIndex);
                if (spaceIndex == -1)
                    spaceIndex = sBuffer.Length;

                if (sKeyName == sBuffer.Substring(beginIndex, spaceIndex - beginIndex).Trim())
                    break;
            }

            // iIndex is -1 only when the search ran out of matches; an accepted key leaves it just
            // past the key name.
            if (iIndex == -1)
                throw new Exception("Заданный ключ \"" + sKeyName + "\" не найден!");

            int endIndex = GetEndString(iIndex);

            // The value is the rest of that line, trimmed, so a key with nothing after it yields
            // an empty string.
            return sBuffer.Substring(iIndex, endIndex - iIndex).Trim();
        }
        //============================================================================
        public static string ReadString(
            ref string _sBuffer,
            string _sKeyName)
        {
            // Same lookup as the instance ReadString, but on a buffer supplied by the caller. No
            // comment removal happens here, so the caller must strip comments first if they
            // matter.
            int beginIndex;
            int spaceIndex;
            int iIndex = 0;

            while ((iIndex = _sBuffer.IndexOf(_sKeyName, iIndex)) != -1)
            {
                beginIndex = GetBeginString(ref _sBuffer, iIndex);

                iIndex += _sKeyName.Length;
                spaceIndex = _sBuffer.IndexOfAny(SPACE_STRING, iIndex);
                if (spaceIndex == -1)
                    spaceIndex = _sBuffer.Length;

                if (_sKeyName == _sBuffer.Substring(beginIndex, spaceIndex - beginIndex).Trim())
                    break;
            }

            if (iIndex == -1)
                throw new Exception("Заданный ключ \"" + _sKeyName + "\" не найден!");

            int endIndex = GetEndString(ref _sBuffer, iIndex);

            return _sBuffer.Substring(iIndex, endIndex - iIndex).Trim();
        }
        //============================================================================
        public int ReadInt32(string sKeyName)
        {
            try
            {
                return Convert.ToInt32(ReadString(sKeyName));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        //============================================================================
        public byte ReadByte(string sKeyName)
        {
            try
            {
                // Values outside 0 to 255 make Convert.ToByte throw OverflowException.
                return Convert.ToByte(ReadString(sKeyName));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        //============================================================================
        public double ReadDouble(string sKeyName)
        {
            try
            {
                // Both '.' and ',' are first mapped to ',' and then to the current culture's
                // decimal separator, so "1.5" and "1,5" read the same under any culture.
                return Convert.ToDouble(ReadString(sKeyName).Replace(".", ",").Replace(",", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        //============================================================================
        public bool ReadBool(string sKeyName)
        {
            try
            {
                string sValue = ReadString(sKeyName);

                // "1" is accepted as true. Any other text must be "True" or "False" in any letter
                // case, so "0" throws FormatException.
                if (sValue == "1")
                    sValue = "true";

                return Convert.ToBoolean(sValue);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        //============================================================================
        public void WrireData(string sKeyName, string sValue)
        {
            // StartWrite must come first. After Close the writer is null again, so this check
            // throws once more.
            if (pWriter == null)
                throw new Exception("Перед чтением данных необходимо использовать \"StartWrite()\"");

            // Writes one line per call, in the key-space-value shape that ReadString expects; a
            // double written through the overload uses the current culture's separator, which
            // ReadDouble accepts.
            pWriter.WriteLine(sKeyName + " " + sValue);
        }
        //============================================================================
        public void WrireData(string sKeyName, int iValue)
            => WrireData(sKeyName, iValue.ToString());
        //============================================================================
        public void WrireData(string sKeyName, double dValue)
            => WrireData(sKeyName, dValue.ToString());
        //============================================================================
        public void WrireData(string sKeyName, bool bValue)
            => WrireData(sKeyName, bValue.ToString());
        //============================================================================
        public void WriteText(string sText)
            => pWriter.Write(sText);
        //============================================================================
        public void WriteTextL(string sText)
            => pWriter.WriteLine(sText);
        //============================================================================
        public void WriteComment(string sComment)
            => pWriter.WriteLine("//" + sComment);
        //============================================================================
        public void WriteLine()
            => pWriter.WriteLine();
        //============================================================================
        public void Close()
        {
            // Closing the writer flushes buffered lines. The fields are then reset so the same
            // object can start another read or write.
            if (pReader != null)
                pReader.Close();

            if (pWriter != null)
                pWriter.Close();

            if (pFile != null)
                pFile.Close();

            pFile = null;
            pReader = null;
            pWriter = null;

            GC.Collect();
        }
        //============================================================================
        public static string JsonFormating(string sJson)
        {
            // Pretty-prints compact JSON. Each opening bracket starts a line and adds one tab of
            // indent, each closer removes one, ':' becomes " : ", and ',' breaks the line.
            // {"a":1,"b":[2]} gives the lines "{", "\t\"a\" : 1,", "\t\"b\" : ", "\t[", "\t\t2",
            // "\t]" and "}".
            string sIndent = "";
            StringBuilder sb = new StringBuilder();

            bool bInLine = false;

            for (int i = 0; i < sJson.Length; i++)
            {
                if (sJson[i] == '"')
                {
                    // A quote toggles whether the scan is inside a string; characters inside one
                    // are copied without formatting.
                    bInLine = !bInLine;
                    sb.Append('\"');
                }
                else if (bInLine) //Экранируем текст в ковычках
                {
                    // A backslash and the character after it are copied together, so an escaped
                    // quote does not end the string.
                    if (sJson[i] == '\\' && i + 1 < sJson.Length)
                        sb.Append(sJson[i++]);
                    sb.Append(sJson[i]);
                }

                else if (sJson[i] == '{' || sJson[i] == '[')
                {
                    // An opener gets its own line unless it is first or directly follows another
                    // opener, which has already broken the line.
                    if (i != 0 && sJson[i - 1] != '{' && sJson[i - 1] != '[')
                    {
                        sb.Append("\r\n");
                        sb.Append(sIndent);
                    }

                    sb.Append(sJson[i]);
                    sb.Append("\r\n");
                    sb.Append(sIndent);
                    sb.Append('\t');
                    sIndent += "\t";
                }
                else if (sJson[i] == '}' || sJson[i] == ']')
                {
                    // A closer with no matching opener finds the indent empty, and Substring
                    // throws ArgumentOutOfRangeException.
                    sIndent = sIndent.Substring(0, sIndent.Length - 1);

                    sb.Append("\r\n");
                    sb.Append(sIndent);
                    sb.Append(sJson[i]);
                }
                else if (sJson[i] == ':')
                    sb.Append(" : ");

                else if (sJson[i] == ',')
                {
                    sb.Append(',');

                    // No break is added before an opener, because the opener starts its own line.
                    if (i + 1 != sJson.Length && sJson[i + 1] != '{' && sJson[i + 1] != '[')
                    {
                        sb.Append("\r\n");
                        sb.Append(sIndent);
                    }
                }
                else
                    sb.Append(sJson[i]);
            }
            return sb.ToString();
        }
        //============================================================================
        public static string SetNull(int _iNumber, byte _bCountNulls = 3)
        {
            // Pads a number with leading zeros to _bCountNulls digits. iPower starts at 10 to the
            // power (count - 1), and each place the number does not reach adds a zero. With count
            // 3, the number 7 passes 100 and then 10, getting two zeros ("007"); 42 gives "042"
            // and 1234 gives "1234".
            string sNulls = "";
            int iPower = 1;

            for (byte b = 1; b < _bCountNulls; b++)
                iPower *= 10;

            for (byte b = 1; b < _bCountNulls; b++)
            {
                if (_iNumber >= iPower)
                    break;

                iPower /= 10;
                sNulls += "0";
            }

            return sNulls + _iNumber.ToString();
        }
        //============================================================================
        public static string SetNull(string _sString, byte _bCountNulls = 3)
        {
            // Pads a string with '0' up to _bCountNulls characters. A string of that length or
            // longer is returned unchanged, because the loop bound is then zero or negative.
            string sNulls = "";

            for (byte b = 0; b < (_bCountNulls - _sString.Length); b++)
                sNulls += "0";

            return sNulls + _sString;
        }

        /// <summary>
        /// Line-break characters; they end a value and delimit lines for comment removal and key
        /// lookup.
        /// </summary>
        private static char[] ENDS_STRING = new char[2] { '\n', '\r' };
        /// <summary>
        /// Characters that end a key name in ReadString.
        /// </summary>
        private static char[] SPACE_STRING = new char[2] { ' ', '\t' };
        //============================================================================
        // END CLASS
    }

}
