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
            Assert.Equal("1,57", CPublic.StringScreening("1.5x.7", "0123456789,", ".,", cc));
        }

        [Fact]
        public void TextBoxIsFilteredAsTyped()
        {
            var pTextBox = new TextBox();

            // "12" with the caret after '1', then the user types.
            Type(pTextBox, "1a2", 2);
            CPublic.OnChangeTextBox(ref pTextBox);
            Assert.Equal("12", pTextBox.Text);
            Assert.Equal(1, pTextBox.SelectionStart);

            Type(pTextBox, "1,2.", 4);
            CPublic.OnChangeTextBox(ref pTextBox);
            Assert.Equal("1,2", pTextBox.Text);
            Assert.Equal(3, pTextBox.SelectionStart);

            Type(pTextBox, "12-3x", 5);
            CPublic.OnChangeTextBox(ref pTextBox, "-");
            Assert.Equal("12-3", pTextBox.Text);
            Assert.Equal(4, pTextBox.SelectionStart);

            Type(pTextBox, "1,23", 2);
            CPublic.OnChangeTextBoxUInt(ref pTextBox);
            Assert.Equal("123", pTextBox.Text);
            Assert.Equal(1, pTextBox.SelectionStart);
        }

        private static void Type(TextBox _pTextBox, string _sText, int _iCaret)
        {
            _pTextBox.Text = _sText;
            _pTextBox.SelectionStart = _iCaret;
        }
    }
}
