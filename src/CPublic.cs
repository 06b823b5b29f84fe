/*
 * Helpers for Windows Forms input and messages. The numeric filters reduce text to digits, keeping
 * at most one decimal comma, and the second-stage helpers turn a filtered result into a parsable
 * string. The OnChangeTextBox variants apply a filter to a TextBox in place and keep the caret
 * near where it was. StringScreening is the general filter: it maps characters, applies
 * per-character quotas held in caller-owned CharCount objects, and then checks each character
 * against a whitelist. The message helpers show modal boxes, one of them from a separate thread.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace SELVARIA
{

    public class CPublic
    {

        //============================================================================
        public static string ChekNumber(
              string sText)
        {

            // Keeps digits (char codes 48 to 57) and turns only the first '.' or ',' into a comma.
            // Later separators and all other characters are dropped, so "1a2.3,4" gives "12,34".
            bool bComma = false;
            string sValue = "";

            for (int i = 0; i < sText.Length; i++)
            {

                if (sText[i] > 47 && sText[i] < 58)
                    sValue += sText[i];


                else if (!bComma && (sText[i] == '.' || sText[i] == ','))
                {
                    sValue += ",";
                    bComma = true;
                }
            }
            return sValue;
        }
        //============================================================================
        public static string ChekNumberUInt(
              string sText)
        {

            // Keeps only digits, so signs and separators vanish: "-4.5" gives "45".
            string sValue = "";

            for (int i = 0; i < sText.Length; i++)
                if (sText[i] > 47 && sText[i] < 58)
                    sValue += sText[i];

            return sValue;
        }
        //============================================================================
        public static string ChekNumberStageII(
            string sText)
        {
            // Finishes a ChekNumber result. Empty text becomes "0", and a comma at either end gets
            // a zero beside it: ",5" gives "0,5", "3," gives "3,0", and a lone "," passes both
            // checks and gives "0,0".
            if (sText.Length == 0)
                sText = "0";
            else if (sText.IndexOf(',') != -1)
            {
                if (sText[0] == ',')
                    sText = "0" + sText;

                if (sText[sText.Length - 1] == ',')
                    sText += "0";
            }

            return sText;
        }
        //============================================================================
        public static string ChekNumberStageUIntII(
             string sText)
        {
            // Empty input becomes "0"; anything else passes through unchanged.
            if (sText.Length == 0)
                sText = "0";

            return sText;
        }
        //============================================================================
        public static void OnChangeTextBox(
              ref System.Windows.Forms.TextBox _pTextBox)
        {
            // Length and caret are captured before Text is replaced, because both are needed to
            // place the caret afterwards.
            int iLenge = _pTextBox.Text.Length;
            int iStart = _pTextBox.SelectionStart;

            _pTextBox.Text = ChekNumber(_pTextBox.Text);

            int iDifferenceLengthandStringIndex = iLenge - _pTextBox.Text.Length;
            // The caret moves left by the number of removed characters and is clamped at 0. For
            // example, "1a23" with the caret at 4 becomes "123" with the caret at 3. The result is
            // exact only when the removed characters lay before the caret.
            _pTextBox.SelectionStart = Math.Max(0, iStart - iDifferenceLengthandStringIndex);
        }
        //============================================================================
        public static void OnChangeTextBoxUInt(
              ref System.Windows.Forms.TextBox pTextBox)
        {
            // Same caret handling as OnChangeTextBox, but using ChekNumberUInt, so no decimal
            // comma survives.
            int iLenge = pTextBox.Text.Length;
            int iStart = pTextBox.SelectionStart;

            pTextBox.Text = ChekNumberUInt(pTextBox.Text);

            int iDifferenceLengthandStringIndex = iLenge - pTextBox.Text.Length;
            pTextBox.SelectionStart = Math.Max(0, iStart - iDifferenceLengthandStringIndex);
        }
        //============================================================================
        public static string StringScreening(
            string _sText,
            string _sCharacters,
            string _sReplaced = "",
            CharCount[] _cc = null)
        {

            // Each input character passes three steps in order (mapping, quota, whitelist) and is
            // appended only if it survives all of them.
            string sResult = "";
            char cChar = (char)0;

            for (int i = 0; i < _sText.Length; i++)
            {
                cChar = _sText[i];

                // _sReplaced is read as pairs: the character at an even index is replaced by the
                // one after it, and the first match wins, so "_-" turns every '_' into '-'. The
                // lookup uses the original character, so mappings do not chain.
                for (int i2 = 0; i2 < _sReplaced.Length; i2 += 2)
                    if (_sReplaced[i2] == _sText[i])
                    {
                        cChar = _sReplaced[i2 + 1];
                        break;
                    }

                // Each CharCount caps how many times a mapped character may pass, and its count is
                // decremented in the caller's object, so a shared array spends its quota across
                // calls. For example, with ('.', 1), "1.2.3" against "0123456789." keeps the first
                // '.' (count 1 to 0) and drops the second, giving "1.23".
                if (_cc != null)
                    for (int i2 = 0; i2 < _cc.Length; i2++)
                        if (cChar == _cc[i2].c)
                        {
                            if (_cc[i2].i == 0)
                            {
                                // Char 0 marks the character as dropped. The whitelist loop below
                                // stops on it, so a NUL already in the input is dropped as well.
                                cChar = (char)0;
                                break;
                            }
                            else
                                _cc[i2].i--;
                            break;
                        }

                for (int i2 = 0; i2 < _sCharacters.Length; i2++)
                {
                    if (cChar == 0)
                        break;

                    if (_sCharacters[i2] == cChar)
                    {
                        sResult += cChar.ToString();
                        break;
                    }
                }
            }
            return sResult;
        }
        //============================================================================
        public static void OnChangeTextBox(
            ref System.Windows.Forms.TextBox _pTextBox,
            string _sCharacters,
            string _sReplaced = "",
            CharCount[] _cc = null)
        {

            int iLengeTemp = _pTextBox.Text.Length;
            int iStartTemp = _pTextBox.SelectionStart;

            // Digits are always allowed; _sCharacters can only add to them.
            _pTextBox.Text = StringScreening(_pTextBox.Text, "0123456789" + _sCharacters, _sReplaced, _cc);

            int iDifferenceLengthandStringIndex = iLengeTemp - _pTextBox.Text.Length;
            _pTextBox.SelectionStart = Math.Max(0, iStartTemp - iDifferenceLengthandStringIndex);
        }
        //============================================================================
        public static void ErrorBox(string _sCaption, string _sText)
            => MessageBox.Show(_sText, _sCaption,
                MessageBoxButtons.OK, MessageBoxIcon.Hand);
        //============================================================================
        public static void MSGComp(string _sCaption, string _sText) => MessageBox.Show(_sText, _sCaption,
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        //============================================================================
        public static void MSGCompAsync(string _sCaption, string _sText)
        {
            // The box runs on its own thread, so the caller is not blocked. A new thread is a
            // foreground thread by default, so it keeps the process alive until the box is closed,
            // and the box has no owner window.
            Thread pThread = new Thread(() => MSGCompAsync_(_sCaption, _sText));
            pThread.Start();
        }
        //============================================================================
        private static void MSGCompAsync_(string _sCaption, string _sText)
            => MessageBox.Show(_sText, _sCaption,
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        //============================================================================
    }

    /// <summary>
    /// When no DisplayMember is set, a ComboBox shows each item's ToString, so Text is what the
    /// list displays while Value carries the associated data.
    /// </summary>
    public class ComboboxItem
    {
        public string Text { get; set; }
        public object Value { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// Pairs a character with how many more times StringScreening may let it through. i is
    /// decremented in place, and once it reaches 0 the character is blocked.
    /// </summary>
    public class CharCount
    {
        public char c;
        public int i;
        //============================================================================
        public CharCount(char c, int i)
        {
            this.c = c;
            this.i = i;
        }
    }
}
