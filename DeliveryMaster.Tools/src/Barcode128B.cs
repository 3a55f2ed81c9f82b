/*
 * Renders a Code 128 barcode for a string into a JPEG file in the temporary folder and returns
 * that file's path. The input is either looked up character by character as set B, or first packed
 * into digit pairs by BarcodeHelper.Code128CEx and encoded as set C. A new HashCode128 supplies
 * the tables for each call. The symbols are joined into a string of '1' (dark) and '0' (light)
 * modules, drawn as black rectangles on a white DrawingVisual with the input text below, then
 * rasterised and saved.
 */
using System.Linq;
using System.IO;
using System.Security;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DeliveryMaster.Tools
{
    public class Barcode128B
    {
        public Barcode128B() { }

        /// <summary>
        /// Encodes input as set B characters, without digit packing.
        /// </summary>
        public string CreateCode(string input, int size, int height)
        {
            return CreateCode(input, size, height, false);
        }

        /// <summary>
        /// size is pixels per module and height the bar height in pixels; compress needs an
        /// all-digit input, since Code128CEx parses it in pairs with int.Parse.
        /// </summary>
        public string CreateCode(string input, int size, int height, bool compress)
        {
            //variables
            var print = "";

            //create transform
            var hash = new HashCode128();

            //calculate true data
            string data = compress ? BarcodeHelper.Code128CEx(input) : input;
            // Counts symbols, not input characters: in compress mode each entry is one digit pair,
            // and the width formula below gives 11 modules to each of inputLength + 3 symbols
            // (start, data, checksum, stop) plus the 2-module terminating bar.
            var inputLength = data.Length;
            // Left and right margin in pixels; for size 2 it is 19.
            var startX = 10 * size - 1;
            var beginY = 5;
            var beginText = 5; //space for text under barcode
            var b = 5;
            var h = 5;
            var pixPosX = startX + 155;
            var pixPosY = beginText + height;

            //create width
            var width = (startX * 2) + (size * (inputLength + 3) * 11) + 2;
            // Bars run from y 5 to y height + 5 and the text starts there, so 20 pixels are added
            // to the bar height.
            var height2 = beginText + b + h + 5 + height;

            //create the barcode   
            var check = compress ? 105 : 104;
            // The start value seeds the checksum and picks the start pattern: 104 for set B, 105
            // for set C.
            print += compress ? hash.Encodings["105"] : hash.Encodings["104"];

            var code = "";
            for (var i = 0; i < inputLength; i++)
            {
                // A compressed char already holds a pair value 0–99, padded to two digits to match
                // the table keys; otherwise CharCodes is searched by character, and First throws
                // InvalidOperationException for a character that table lacks.
                code = compress ?
                          string.Format("{0:D2}", (int)data[i])
                        :  hash.CharCodes.Where(cc => cc.Value == data[i].ToString()).First().Key;
                print += hash.Encodings[code];
                // Each value is weighted by its 1-based position; "AB" uncompressed gives 104 +
                // 1×33 + 2×34 = 205, and 205 % 103 = 102.
                check += (i + 1) * int.Parse(code);
            }
            var checksum = check % 103;
            // D2 turns 7 into "07" but leaves 102 as "102", matching both key forms.
            print += hash.Encodings[string.Format("{0:D2}", checksum)] + hash.Stop + hash.TermBar;
       

            var dv = new DrawingVisual();

            using (var dc = dv.RenderOpen())
            {
                // x is where the current bar starts and cuenta counts its modules; before starts
                // as '0' so a leading '1' opens a bar.
                var x = 0;
                var cuenta = 1;
                var before = '0';
                var length = print.Length;

                dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, width, height2));

                for (var i = 0; i < length; i++)
                {
                    if (print[i] == '1' && print[i] != before)
                    {
                        x = startX + (i * size);
                    }

                    if (print[i] == '1' && print[i] == before)
                    {
                        cuenta++;
                    }

                    // A bar closes on the first '0' after it; the last index also closes one,
                    // which draws the final bar because the pattern ends in '1'. Each rectangle is
                    // one pixel narrower than its run.
                    if ((print[i] == '0' && print[i] != before) || (i == length - 1))
                    {
                        dc.DrawRectangle(Brushes.Black, null, new Rect(x, beginY, (cuenta * size) - 1, height));
                        cuenta = 1;
                    }
                    before = print[i];
                }

                // The caption is the original input, placed at a fixed 155 past the margin, so its
                // position does not follow the barcode width.
                dc.DrawText(new FormattedText(input, 
                                              System.Globalization.CultureInfo.InvariantCulture, 
                                              FlowDirection.RightToLeft, 
                                              new Typeface(new FontFamily("Arial"), 
                                                           FontStyles.Normal, 
                                                           FontWeights.Normal, 
                                                           FontStretches.Expanded), 
                                              15, 
                                              Brushes.Black), 
                            new Point(pixPosX, pixPosY));
                  
                // The drawing must be committed before rtb.Render reads the visual.
                dc.Close();
            }

            // At 96 dpi one unit is one pixel, so width and height2 are the bitmap's pixel size.
            RenderTargetBitmap rtb = new RenderTargetBitmap(width, height2, 96d, 96d, PixelFormats.Default);
            rtb.Render(dv);

            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(rtb));
            encoder.QualityLevel = 100;

            // The file is named after the input; File.Create replaces an earlier file of the same
            // name.
            var codeFilePath = BarcodeHelper.TempFilePath(input, ".jpg");
            
            using (Stream s = File.Create(codeFilePath))
            {
                encoder.Save(s);
            }

            return codeFilePath;
        }
    }
}
