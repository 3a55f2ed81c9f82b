// Stand-in for the QR code library used by DeliveryMaster.Tools.QrCodeHelper: only the members it
// calls. Draws a BitMatrix with System.Drawing.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Gma.QrCodeNet.Encoding.Windows.Render
{
    /// <summary>
    /// Renders a BitMatrix to a stream: a square bitmap is filled with the light brush, each dark
    /// module is painted as a ModuleSize-pixel square offset by the quiet zone, and the bitmap is
    /// then saved in the given format.
    /// </summary>
    public enum QuietZoneModules { Zero = 0, Two = 2, Four = 4 }

    public interface ISizeCalculation
    {
        int ModuleSize { get; }
        int QuietZone { get; }
    }

    public class FixedModuleSize : ISizeCalculation
    {
        public FixedModuleSize(int moduleSize, QuietZoneModules quietZoneModules)
        {
            ModuleSize = moduleSize;
            QuietZone = (int)quietZoneModules;
        }

        public int ModuleSize { get; private set; }

        public int QuietZone { get; private set; }
    }

    public class GraphicsRenderer
    {
        private readonly ISizeCalculation size;
        private readonly Brush darkBrush;
        private readonly Brush lightBrush;

        public GraphicsRenderer(ISizeCalculation sizeCalculation, Brush darkBrush, Brush lightBrush)
        {
            size = sizeCalculation;
            this.darkBrush = darkBrush;
            this.lightBrush = lightBrush;
        }

        public void WriteToStream(BitMatrix matrix, ImageFormat imageFormat, Stream stream)
        {
            int side = (matrix.Width + 2 * size.QuietZone) * size.ModuleSize;
            using (Bitmap bitmap = new Bitmap(side, side))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.FillRectangle(lightBrush, 0, 0, side, side);
                    for (int y = 0; y < matrix.Width; y++)
                    {
                        for (int x = 0; x < matrix.Width; x++)
                        {
                            if (matrix[x, y])
                            {
                                g.FillRectangle(darkBrush, (x + size.QuietZone) * size.ModuleSize, (y + size.QuietZone) * size.ModuleSize, size.ModuleSize, size.ModuleSize);
                            }
                        }
                    }
                }
                bitmap.Save(stream, imageFormat);
            }
        }
    }
}
