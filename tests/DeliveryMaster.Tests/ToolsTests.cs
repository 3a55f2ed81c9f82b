/*
 * Checks that QrCodeHelper.CreateCode writes a PNG into the temporary folder that matches, pixel
 * for pixel, the module matrix QRCoder builds for the same text at error-correction level H. It
 * also checks how BarcodeHelper.Code128CEx turns a digit string into pairs of Code 128 set C
 * values.
 */
using System.Drawing;
using System.IO;
using DeliveryMaster.Tools;
using QRCoder;
using Xunit;

namespace DeliveryMaster.Tests
{
    public class ToolsTests
    {
        [Fact]
        public void QrCodeHelperWritesThePngOfTheCode()
        {
            const string link = "http://site1.orders.example/order.php?id=10000123";
            // A name with a path character still gives a file in the temporary folder.
            string path = QrCodeHelper.CreateCode("qr/test-" + System.Guid.NewGuid().ToString("N"), link);
            // The added "/" lets the directory compare equal to the temp path, which ends in a
            // separator.
            Assert.Equal(Path.GetFullPath(Path.GetTempPath()), Path.GetFullPath(Path.GetDirectoryName(path) + "/"));

            var expected = new QRCodeGenerator().CreateQrCode(link, QRCodeGenerator.ECCLevel.H).ModuleMatrix;
            // The matrix carries four border modules on each side, so 8 is taken off; a 37-wide
            // matrix gives 29 modules.
            int modules = expected.Count - 8;
            using (var bitmap = new Bitmap(path))
            {
                // Module size 5, quiet zone of two modules on each side.
                Assert.Equal((modules + 4) * 5, bitmap.Width);
                Assert.Equal(bitmap.Width, bitmap.Height);
                for (int y = 0; y < modules; y++)
                {
                    for (int x = 0; x < modules; x++)
                    {
                        // The test samples the centre pixel of each module: 2 quiet-zone modules
                        // in, then 2 pixels into the 5-pixel square.
                        Color c = bitmap.GetPixel((x + 2) * 5 + 2, (y + 2) * 5 + 2);
                        // A dark pixel (brightness below 0.5) must match a set module; y + 4 and x
                        // + 4 skip the matrix border.
                        Assert.Equal(expected[y + 4][x + 4], c.GetBrightness() < 0.5f);
                    }
                }
                // Pixel (1,1) lies in the quiet zone and must be light.
                Assert.True(bitmap.GetPixel(1, 1).GetBrightness() > 0.5f);
            }
            File.Delete(path);
        }

        [Fact]
        public void Code128CExPairsTheDigitsOfAnOddNumber()
        {
            // 123 is encoded as the pairs 01 and 23.
            Assert.Equal("\u0001\u0017", BarcodeHelper.Code128CEx("123"));
            Assert.Equal("\u000c\u0022", BarcodeHelper.Code128CEx("1234"));
        }
    }
}
