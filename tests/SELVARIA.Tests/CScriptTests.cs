/*
 * Round-trips a settings file through CScript. It covers mixed value types, a comment, a line
 * built in two pieces, a rewrite that replaces the old contents, and doubles under both comma and
 * dot decimal cultures. Smaller tests cover a missing file, JSON layout and zero padding.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using SELVARIA;
using Xunit;

namespace SELVARIA.Tests
{
    public class CScriptTests
    {
        [Fact]
        public void WritesAndReadsBackSettings()
        {
            // ru-RU uses a comma as decimal separator, so 1.5 is written and read back under it.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            string sFile = Path.GetTempFileName();

            var pScript = new CScript(sFile);
            pScript.StartWrite();
            // The comment holds the word Name, yet ReadString("Name") below still returns the data
            // line, not the comment.
            pScript.WriteComment(" Name Old");
            pScript.WrireData("Name", "Main window");
            pScript.WrireData("Width", 640);
            // The string 8 reads back as a byte, and the number 1 under Fast reads back as true.
            pScript.WrireData("Depth", "8");
            pScript.WrireData("Scale", 1.5);
            pScript.WrireData("Visible", true);
            pScript.WrireData("Fast", 1);
            // The two pieces form one line that reads back as key Title with value Settings.
            pScript.WriteText("Title ");
            pScript.WriteTextL("Settings");
            pScript.WriteLine();
            pScript.Close();

            pScript.StartRead();
            Assert.True(pScript.IsExist());
            Assert.False(pScript.IsEmpty());
            Assert.Equal("Main window", pScript.ReadString("Name"));
            Assert.Equal(640, pScript.ReadInt32("Width"));
            Assert.Equal((byte)8, pScript.ReadByte("Depth"));
            Assert.Equal(1.5, pScript.ReadDouble("Scale"));
            Assert.True(pScript.ReadBool("Visible"));
            Assert.True(pScript.ReadBool("Fast"));
            Assert.Equal("Settings", pScript.ReadString("Title"));

            string sBuffer = File.ReadAllText(sFile);
            Assert.Equal("640", CScript.ReadString(ref sBuffer, "Width"));

            pScript.StartWrite();
            pScript.WrireData("Width", 800);
            pScript.Close();

            pScript.StartRead();
            Assert.Equal(800, pScript.ReadInt32("Width"));
            // Name is gone after the rewrite, and the miss surfaces as a plain Exception, the
            // exact type Assert.Throws requires.
            Assert.Throws<Exception>(() => pScript.ReadString("Name"));

            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            pScript.StartWrite();
            pScript.WrireData("Scale", 2.5);
            pScript.Close();

            pScript.StartRead();
            Assert.Equal(2.5, pScript.ReadDouble("Scale"));
            File.Delete(sFile);
        }

        [Fact]
        public void StartReadIfExistOnMissingFile()
        {
            var pScript = new CScript(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cfg"));

            Assert.False(pScript.StartReadIfExist());
            Assert.False(pScript.IsExist());
            Assert.True(pScript.IsEmpty());
        }

        [Fact]
        public void JsonFormating()
        {
            Assert.Equal("{\r\n\t\"a\" : \"x,y\",\r\n\t\"b\" : \r\n\t[\r\n\t\t1,\r\n\t\t2\r\n\t]\r\n}",
                         CScript.JsonFormating("{\"a\":\"x,y\",\"b\":[1,2]}"));
            // The escaped quote does not end the string, so the comma after it is not treated as a
            // separator.
            Assert.Equal("{\r\n\t\"a\" : \"x\\\"y,z\",\r\n\t\"b\" : 1\r\n}",
                         CScript.JsonFormating("{\"a\":\"x\\\"y,z\",\"b\":1}"));
        }

        [Fact]
        public void SetNull()
        {
            // 42 gets one leading zero to reach three digits, and 12345 stays unchanged, for both
            // the int and string overloads.
            Assert.Equal("042", CScript.SetNull(42));
            Assert.Equal("12345", CScript.SetNull(12345));
            Assert.Equal("042", CScript.SetNull("42"));
            Assert.Equal("12345", CScript.SetNull("12345"));
        }
    }
}
