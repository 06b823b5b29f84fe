/*
 * Drives a CStepLabel through printing, replacing, deleting and timed clearing, polling its text
 * while pumping the message queue.
 */
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using SELVARIA;
using Xunit;

namespace SELVARIA.Tests
{
    public class CStepLabelTests
    {
        /// <summary>
        /// Pumps messages and sleeps 5 ms between checks so queued UI work can change the text;
        /// gives up after 5000 ms and returns whether the text matched.
        /// </summary>
        private static bool Shows(Label _pLabel, string _sText)
        {
            var pWatch = Stopwatch.StartNew();

            while (_pLabel.Text != _sText && pWatch.ElapsedMilliseconds < 5000)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }

            return _pLabel.Text == _sText;
        }

        [Fact]
        public void PrintsDeletesAndExpires()
        {
            var pLabel = new CStepLabel();
            pLabel.Init();

            // Deleting before anything was printed must not hinder the next Print.
            pLabel.Delete();
            Thread.Sleep(100);
            Application.DoEvents();

            pLabel.Print("abc");
            // Text appears one character at a time, so the first letter is seen before the whole
            // word.
            Assert.True(Shows(pLabel, "a"));
            Assert.True(Shows(pLabel, "abc"));

            pLabel.Print("de");
            Assert.True(Shows(pLabel, "d"));
            Assert.True(Shows(pLabel, "de"));

            pLabel.Delete();
            Assert.True(Shows(pLabel, ""));

            pLabel.MustDeleted = true;
            pLabel.TimeLife = 300;
            pLabel.Print("xy");
            Assert.True(Shows(pLabel, "xy"));
            Assert.True(Shows(pLabel, ""));
        }
    }
}
