/*
 * xUnit checks of CPublic's number filters, first on plain strings and then on a live TextBox,
 * asserting both the filtered text and the caret position. The assembly attribute runs every test
 * in the assembly one at a time, since CUpdateTests sets the static CUpdate.Server.
 */
using System.Windows.Forms;
using SELVARIA;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SELVARIA.Tests
{
    public class CPublicTests
    {
        [Fact]
        public void NumberFilters()
        {
            // Only the first separator survives, as a comma, and letters and later separators are
            // dropped; the UInt variant keeps digits only.
            Assert.Equal("1,23", CPublic.ChekNumber("a1.2,3"));
            Assert.Equal("123", CPublic.ChekNumberUInt("a1.2,3"));
            Assert.Equal("0", CPublic.ChekNumberStageII(""));
            Assert.Equal("0,5", CPublic.ChekNumberStageII(",5"));
            Assert.Equal("5,0", CPublic.ChekNumberStageII("5,"));
            Assert.Equal("0", CPublic.ChekNumberStageUIntII(""));
            Assert.Equal("12", CPublic.ChekNumberStageUIntII("12"));
        }

        [Fact]
        public void StringScreeningReplacesAndLimitsCharacters()
        {
            var cc = new[] { new CharCount(',', 1) };
            // Trace: 1 kept; the first dot is replaced by a comma; 5 kept; x dropped; the second
            // dot would be a second comma beyond the limit of 1, so it is dropped; 7 kept.
            Assert.Equal("1,57", CPublic.StringScreening("1.5x.7", "0123456789,", ".,", cc));
        }

        private delegate void Filter(ref TextBox _pTextBox);

        // The user has typed one character before the caret; the filter runs in TextChanged.
        private static void Typed(string _sTyped, int _iCaret, Filter _pFilter, string _sText, int _iCaretAfter)
        {
            var pTextBox = new TextBox { Text = _sTyped };
            pTextBox.SelectionStart = _iCaret;

            _pFilter(ref pTextBox);

            Assert.Equal(_sText, pTextBox.Text);
            Assert.Equal(_iCaretAfter, pTextBox.SelectionStart);
        }

        [Fact]
        public void TextBoxIsFilteredAsTyped()
        {
            // Removing one character before the caret moves it back by one: 1a2 with the caret at
            // 2 becomes 12 with the caret at 1.
            Typed("1a2", 2, (ref TextBox t) => CPublic.OnChangeTextBox(ref t), "12", 1);
            Typed("12-3x", 5, (ref TextBox t) => CPublic.OnChangeTextBox(ref t, "-"), "12-3", 4);
            Typed("1,23", 2, (ref TextBox t) => CPublic.OnChangeTextBoxUInt(ref t), "123", 1);
            // Text set by code leaves the caret at 0.
            Typed("x12", 0, (ref TextBox t) => CPublic.OnChangeTextBox(ref t), "12", 0);
        }
    }
}
