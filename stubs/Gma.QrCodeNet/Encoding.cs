// Stand-in for the QR code library used by DeliveryMaster.Tools.QrCodeHelper: only the members it
// calls. The symbols are computed by the QRCoder package.
using System;
using QRCoder;

namespace Gma.QrCodeNet.Encoding
{
    public enum ErrorCorrectionLevel { L, M, Q, H }

    /// <summary>Square matrix of modules, true for a dark module, without a quiet zone.</summary>
    public class BitMatrix
    {
        private readonly bool[,] modules;

        public BitMatrix(int width)
        {
            modules = new bool[width, width];
        }

        public int Width { get { return modules.GetLength(0); } }

        public bool this[int x, int y]
        {
            get { return modules[x, y]; }
            set { modules[x, y] = value; }
        }
    }

    public class QrCode
    {
        public QrCode(BitMatrix matrix)
        {
            Matrix = matrix;
        }

        public BitMatrix Matrix { get; private set; }
    }

    public class QrEncoder
    {
        /// <summary>Quiet zone that QRCoder puts around every symbol.</summary>
        private const int QrCoderQuietZone = 4;

        private readonly ErrorCorrectionLevel level;

        public QrEncoder(ErrorCorrectionLevel errorCorrectionLevel)
        {
            level = errorCorrectionLevel;
        }

        public QrCode Encode(string content)
        {
            QRCodeGenerator.ECCLevel ecc = (QRCodeGenerator.ECCLevel)Enum.Parse(typeof(QRCodeGenerator.ECCLevel), level.ToString());
            QRCodeData data = new QRCodeGenerator().CreateQrCode(content, ecc);
            int width = data.ModuleMatrix.Count - 2 * QrCoderQuietZone;
            BitMatrix matrix = new BitMatrix(width);
            for (int y = 0; y < width; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    matrix[x, y] = data.ModuleMatrix[y + QrCoderQuietZone][x + QrCoderQuietZone];
                }
            }
            return new QrCode(matrix);
        }
    }
}
