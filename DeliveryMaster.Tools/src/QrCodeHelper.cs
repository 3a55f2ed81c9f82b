/*
 * Encodes encodeLink as a QR code with error correction level H and writes it as a PNG in the
 * temporary folder, in a file named after input rather than the encoded text, returning its path.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;

namespace DeliveryMaster.Tools
{
    public class QrCodeHelper
    {
        #region Public Method

        public static string CreateCode(string input, string encodeLink)
        {
            const int moduleSize = 5;
            var qrEncoder = new QrEncoder(ErrorCorrectionLevel.H);
            var qrCode = qrEncoder.Encode(encodeLink);

            // Each module is 5 pixels square, with a two-module quiet border.
            var sizeCalculation = new FixedModuleSize(moduleSize, QuietZoneModules.Two);

            var render = new GraphicsRenderer(sizeCalculation, Brushes.Black, Brushes.White);

            var qrFilePath = BarcodeHelper.TempFilePath(input, ".png");

            // FileMode.Create replaces any earlier file at that path.
            using (var stream = new FileStream(qrFilePath, FileMode.Create))
            {
                render.WriteToStream(qrCode.Matrix, ImageFormat.Png, stream);
            }

            return qrFilePath;
        }

        #endregion
    }
}
