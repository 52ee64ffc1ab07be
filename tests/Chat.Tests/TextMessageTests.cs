using System.Globalization;
using System.Linq;
using Galrarix.Unitly;
using Xunit;

namespace Chat.Tests
{
    public class TextMessageTests
    {
        private static string Pieces(TextMessage msg)
        {
            return string.Join(" ", msg.ContentCollection.Select(c => c.Type + ":" + c.Value));
        }

        [Fact]
        public void AMessageGivesItsFontColourAndPiecesInOrder()
        {
            // as RichTextBoxMethod.GetTextMessage writes it: the font settings, then text, face icons and pictures
            TextMessage msg = new TextMessage("[宋体_14_1_0_0_1,255_255_0_5]hi[101]\n[0123456789abcdef0123456789abcdef]x[12]\n");

            Assert.Equal("宋体 14 True False False True #ff0005", string.Join(" ", msg.FontFamily, msg.FontSize, msg.FontWeight,
                msg.FontItalic, msg.FontStrikeout, msg.FontUnderline, msg.Color));
            Assert.Equal("Text:hi FaceIcon:101 BR: Image:0123456789abcdef0123456789abcdef Text:x[12] BR:", Pieces(msg));
        }

        [Fact]
        public void AFractionalFontSizeReadsTheSameWhereTheCultureWritesDecimalCommas()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(10.5f, new TextMessage("[宋体_10.5_0_0_0_0,255_0_0_0]hi").FontSize);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AHeaderWithoutItsColourFallsBackToTheDefaultFontAndKeepsNoText()
        {
            TextMessage msg = new TextMessage("[宋体_14_0_0_0_0]hi");

            Assert.Equal("微软雅黑 12 #000000", string.Join(" ", msg.FontFamily, msg.FontSize, msg.Color));
            Assert.Empty(msg.ContentCollection);
        }
    }
}
