/*
 * Prints a one-page sample to a named printer. PrintSamplePage sets up a PrintDocument and hooks
 * doc_PrintPage. That handler reads GDI device capabilities to get the drawable rectangle, draws a
 * two-part header, then draws eight rows. Each row has two bitmaps, several text lines and a
 * percentage taken from a fixed table, and the row's band is handed to
 * ISProxy.CExports.BlockSavingForSample. FindFitFont picks a pixel font size for each text box.
 * Positions are fractions of the page width or height, set by the constants below.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using ISSupport;

namespace ISMainUI
{
    class PrintDemo
    {
        /// <summary>
        /// Vertical layout ratios: the header takes LOG_HEADER_HEIGHT parts out of LOG_PAGE_HEIGHT
        /// parts of the drawable height.
        /// </summary>
        private const int LOG_PAGE_HEIGHT = 242;
        private const int LOG_HEADER_HEIGHT = 9;

        /// <summary>
        /// Horizontal layout ratios measured in 192nds of the drawable width (PAGE_LENGTH); for
        /// example, the title box is 76/192 of the width.
        /// </summary>
        private const int TITLE_PART_HEADER = 76;
        private const int PAGE_LENGTH = 192;
        private const int TEXT_PART_HEADER = 90;
        private const int BARS_PART = 29;
        private const int KIDS_PART = 48;

        /// <summary>
        /// Number of rows drawn by doc_PrintPage. It indexes the eight-entry savingSteps table, so
        /// it must not exceed eight.
        /// </summary>
        private const int HP_BLOCKS = 8;
        private const int LOG_LETTER_PAGE_HEIGHT = 5;
        private const int TEXT_PART = 75;
        private const int LOG_LETTER_TINY_PAGE_HEIGHT = 4;
        private const int LOG_LETTER_HUGE_PAGE_HEIGHT = 6;
        private const int LOG_PAGE_LENGTH = 192;
        private const int LOG_LETTER_HUGE_PAGE_LENGTH = 13;
        private const int START_TEXT = 113;
        private const int SAVINGS_PART = 15;

        /// <summary>
        /// Left edges of the bars and kids images, in 192nds of the drawable width measured from
        /// its left side.
        /// </summary>
        private const int START_BARS = 73;
        private const int START_KIDS = 19;

        /// <summary>
        /// Printing runs inside Print, so the using block disposes the document only after the page
        /// is drawn. Any printer error thrown by Print propagates; otherwise the method returns
        /// true.
        /// </summary>
        public static bool PrintSamplePage(string inPrinterName, bool inForceMonochrome)
        {
            using (PrintDocument doc = new PrintDocument())
            {
                doc.PrinterSettings.PrinterName = inPrinterName;
                if (inForceMonochrome)
                {
            		// Set on the default page settings so the page passed to each PrintPage event
            		// inherits monochrome.
            		doc.DefaultPageSettings.Color = false;
                }
                doc.DocumentName = Common.ReplaceAppMacro(ISSupport.Properties.Resources.IDS_STRING_PRINT_CALIBRATION_PAGE);
                // doc_PrintPage casts the sender back to PrintDocument to read the printer name,
                // so it must stay attached to a PrintDocument.
                doc.PrintPage += new PrintPageEventHandler(doc_PrintPage);

                doc.Print();
            }
            return true;
        }


        /// <summary>
        /// P/Invoke wrapper for gdi32 GetDeviceCaps, used to read raw device metrics from the
        /// printer DC in device pixels.
        /// </summary>
        private class Native
        {
            [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
            public static extern int GetDeviceCaps(
            IntPtr hdc, // handle to DC
            Native.DeviceCap nIndex // index of capability
            );

            /// <summary>
            /// Values are the GDI index codes passed as nIndex; only the offset, resolution, DPI
            /// and physical-size entries are queried here.
            /// </summary>
            public enum DeviceCap
            {
                DRIVERVERSION = 0,
                TECHNOLOGY = 2,
                HORZSIZE = 4,
                VERTSIZE = 6,
                HORZRES = 8,
                VERTRES = 10,
                BITSPIXEL = 12,
                PLANES = 14,
                NUMBRUSHES = 16,
                NUMPENS = 18,
                NUMMARKERS = 20,
                NUMFONTS = 22,
                NUMCOLORS = 24,
                PDEVICESIZE = 26,
                CURVECAPS = 28,
                LINECAPS = 30,
                POLYGONALCAPS = 32,
                TEXTCAPS = 34,
                CLIPCAPS = 36,
                RASTERCAPS = 38,
                ASPECTX = 40,
                ASPECTY = 42,
                ASPECTXY = 44,
                SHADEBLENDCAPS = 45,

                LOGPIXELSX = 88,
                LOGPIXELSY = 90,

                SIZEPALETTE = 104,
                NUMRESERVED = 106,
                COLORRES = 108,

                // Printing related DeviceCaps. These replace the appropriate Escapes
                PHYSICALWIDTH = 110,
                PHYSICALHEIGHT = 111,
                PHYSICALOFFSETX = 112,
                PHYSICALOFFSETY = 113,
                SCALINGFACTORX = 114,
                SCALINGFACTORY = 115,
                VREFRESH = 116,
                DESKTOPVERTRES = 117,
                DESKTOPHORZRES = 118,
                BLTALIGNMENT = 119
            }
        }


        /// <summary>
        /// Chooses a font size for inText inside inArea and returns a new font that the caller must
        /// dispose. First it bisects between 5 and the area height until the range is under 5
        /// pixels wide. A candidate whose measured height equals the area height is returned at
        /// once, without checking its width. If the area height is below 10, the loop never runs.
        /// </summary>
        private static Font FindFitFont(Graphics g, SizeF inArea, String inText, Font inBase)
        {
            float left = 5;
            float right = inArea.Height;

            // Example with a height of 40: the first candidate is 22.5; if it fits, left becomes
            // 22.5 and the next candidate is 31.25, and so on.
            while (right - left >= 5)
            {
                float heightCandidate = (left + right) / 2;
                Font fontCandidate = new Font(inBase.Name, heightCandidate, inBase.Style, GraphicsUnit.Pixel);
                SizeF candidateSize = g.MeasureString(inText, fontCandidate);
                if (candidateSize.Height == inArea.Height)
                {
                    return fontCandidate;
                }
                fontCandidate.Dispose();

                if ((candidateSize.Width <= inArea.Width) && (candidateSize.Height <= inArea.Height))
                {
                    left = heightCandidate;
                }
                else
                {
                    right = heightCandidate;
                }
            }

            // Scans downward in whole-pixel steps from the upper bound and accepts the first size
            // whose width fits. Height is not checked again here.
            for (float i = right; i >= left; --i)
            {
                Font fontCandidate = new Font(inBase.Name, i, inBase.Style, GraphicsUnit.Pixel);
                SizeF candidateSize = g.MeasureString(inText, fontCandidate);
                if (candidateSize.Width <= inArea.Width)
                {
                    return fontCandidate;
                }

                fontCandidate.Dispose();
            }


            // Fallback when no scanned size fits the width: the lower bound, which is at least 5
            // pixels.
            return new Font(inBase.Name, left, inBase.Style, GraphicsUnit.Pixel);
        }


        private static void doc_PrintPage(object sender, PrintPageEventArgs e)
        {
            // Pixel units make the device-pixel values from GetDeviceCaps usable directly as
            // drawing coordinates.
            e.Graphics.PageUnit = GraphicsUnit.Pixel;


            RectangleF marginBounds;
            


            // The HDC must be released before the Graphics is used for drawing again, so all
            // GetDeviceCaps calls sit inside this try block.
            IntPtr hdc = e.Graphics.GetHdc();
            try
            {

                // Printable region of the device: the physical offset of the printable area and
                // its size in pixels.
                marginBounds = new RectangleF
        (
                Native.GetDeviceCaps(hdc, Native.DeviceCap.PHYSICALOFFSETX),
                Native.GetDeviceCaps(hdc, Native.DeviceCap.PHYSICALOFFSETY),
                Native.GetDeviceCaps(hdc, Native.DeviceCap.HORZRES),
                Native.GetDeviceCaps(hdc, Native.DeviceCap.VERTRES)
        );


                // 0.39370078 inches per centimetre times the DPI gives a one-centimetre margin in
                // pixels. For example, 600 dpi gives about 236.2 pixels.
                float printableAreaLeft =  0.39370078f * Native.GetDeviceCaps(hdc, Native.DeviceCap.LOGPIXELSX);
                float printableAreaTop = 0.39370078f * Native.GetDeviceCaps(hdc, Native.DeviceCap.LOGPIXELSY);

                // Full paper size minus a one-centimetre margin on each side.
                float printableAreaWidth = (Native.GetDeviceCaps(hdc, Native.DeviceCap.PHYSICALWIDTH) - printableAreaLeft * 2);
                float printableAreaHeight = (Native.GetDeviceCaps(hdc, Native.DeviceCap.PHYSICALHEIGHT) - printableAreaTop * 2);



                RectangleF printableArea = new RectangleF(
                            printableAreaLeft,
                            printableAreaTop,
                            printableAreaWidth,
                            printableAreaHeight
                        );

                // Keeps only the part that is both printable and inside the one-centimetre
                // margins.
                marginBounds.Intersect(printableArea);
            }
            finally
            {
                e.Graphics.ReleaseHdc();
            }

            RectangleF area = marginBounds;


            RectangleF headerArea = area;
            // Header height is 9/242 of the area height. For example, an area 6000 pixels tall
            // gives a header of about 223.1 pixels.
            headerArea.Height = area.Height * LOG_HEADER_HEIGHT / LOG_PAGE_HEIGHT;

            // Every horizontal position below is scale * n / PAGE_LENGTH, which makes it a
            // fraction of the drawable width.
            float scale = headerArea.Width;
            string pagePath = ISSupport.Settings.PerMachine.PagePath;
            // When no page path is configured, nothing is drawn and the page prints blank.
            if (String.IsNullOrEmpty(pagePath) == false)
            {

                String text = Common.ReplaceAppMacro(ISSupport.Properties.Resources.IDS_STRING_DEMO_PAGE);

                RectangleF titleArea = headerArea;
                titleArea.Width = headerArea.Width * TITLE_PART_HEADER / PAGE_LENGTH;
                // Shrinks the title box by 5 pixels on each side.
                titleArea.Inflate(-5, 0);

                Font font = null;
                // The bold base font only supplies a name and style; FindFitFont returns a
                // separate font, so the base can be disposed here.
                using (Font baseFont = new Font(SystemFonts.MenuFont, FontStyle.Bold))
                {
                    font = FindFitFont(e.Graphics, titleArea.Size, text, baseFont);
                }
                using (font)
                {
                    StringFormat format = new StringFormat();
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Center;
                    e.Graphics.DrawString(text, font, Brushes.Black, titleArea, format);
                    format.Dispose();
                }


                text = ISSupport.Properties.Resources.IDS_STRING_DEMO_SMALL;
                RectangleF textArea = headerArea;
                textArea.Width = headerArea.Width * TEXT_PART_HEADER / PAGE_LENGTH;
                // The offset of 100 by 20 is in device pixels, so its physical size depends on
                // printer resolution.
                textArea.Offset(
                    headerArea.Width * TITLE_PART_HEADER / PAGE_LENGTH + 100, 20);

                font = FindFitFont(e.Graphics, textArea.Size, text, SystemFonts.MenuFont);
                using (font)
                {
                    StringFormat format = new StringFormat();
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Center;
                    e.Graphics.DrawString(text, font, Brushes.Black, textArea, format);
                    format.Dispose();
                }



                // Height below the header is split evenly into HP_BLOCKS row slots.
                float block_pitch = (area.Bottom - headerArea.Bottom) / HP_BLOCKS;
                int block_count = HP_BLOCKS;
                // Despite its name, this is a width: a quarter of the drawable width (48/192), the
                // drawn width of the kids image.
                float kidH = scale * KIDS_PART / PAGE_LENGTH;

                Image ch_bar = ISMainUI.Properties.Resources.bars;
                float barW = ch_bar.Width;
                float barH = ch_bar.Height;

                Image ch_kid = ISMainUI.Properties.Resources.kids;
                float kidW = ch_kid.Width;
                float kidH_real = ch_kid.Height;

                // Height-to-width ratio of the kids image, falling back to the bars image and then
                // to zero. It keeps the drawn images in proportion.
                float resizedF = kidW > 0 ? (kidH_real / kidW) : (barW > 0 ? (barH / barW) : 0);
                float inkLevelH = kidH * resizedF;

                // Zero means both bitmaps have no width, so the rows are skipped after the header
                // has been drawn.
                if (inkLevelH == 0)
                {
                    // Each resource read made a new bitmap, so they are released here too.
                    ch_bar.Dispose();
                    ch_kid.Dispose();
                    return;
                }

                // Caps the image height at 25/32 of a slot to leave a gap between rows. For
                // example, a 700-pixel slot caps the height at 546.875.
                inkLevelH = inkLevelH > block_pitch * 25 / 32 ? block_pitch * 25 / 32 : inkLevelH;

                float block_interval = (area.Bottom - area.Top) / (LOG_LETTER_HUGE_PAGE_HEIGHT * 8);
                float textArea_X = scale * 75 / PAGE_LENGTH;
                float percentTextArea_X = scale * 82 / PAGE_LENGTH;


                text = ISSupport.Properties.Resources.IDS_STRING_LINE_3;
                Font textFont3 = FindFitFont(e.Graphics, new SizeF(textArea_X, block_interval), text, SystemFonts.MenuFont);

                block_interval = (area.Bottom - area.Top) / 60;
                Font textFont1;
                using (Font baseFont = new Font(SystemFonts.MenuFont, FontStyle.Bold))
                {
                    text = String.Format("{0} 75% {1}", ISSupport.Properties.Resources.IDS_STRING_LINE_1_A, ISSupport.Properties.Resources.IDS_STRING_LINE_1_B);
                    // Sized using the 75% variant, so the other percentage values must not produce
                    // a wider line.
                    textFont1 = FindFitFont(e.Graphics, new SizeF(percentTextArea_X, block_interval), text, baseFont);
                }


                block_interval = (area.Bottom - area.Top) / 40;
                Font percentFont;
                float percentWid = scale * 13 / PAGE_LENGTH;
                using (Font baseFont = new Font(SystemFonts.MenuFont, FontStyle.Bold))
                {
                    text = "755";
                    // The percentage font is sized for a three-character sample within 13/192 of
                    // the width.
                    percentFont = FindFitFont(e.Graphics, new SizeF(percentWid, block_interval), text, baseFont);
                }

                RectangleF bounds = area;

                for (int i = 0; i < block_count; i++)
                {
                    // Images sit at the bottom of their slot. Casting to int snaps the top-left
                    // corner to whole pixels.
                    PointF barPos = new PointF(area.Left + scale * START_BARS / PAGE_LENGTH, headerArea.Bottom + block_pitch * i + (block_pitch - inkLevelH));
                    e.Graphics.DrawImage(ch_bar, new RectangleF((int)barPos.X, (int)barPos.Y, scale * BARS_PART / PAGE_LENGTH, inkLevelH));

                    PointF kidPos = new PointF(area.Left + scale * START_KIDS / PAGE_LENGTH, headerArea.Bottom + block_pitch * i + (block_pitch - inkLevelH));
                    e.Graphics.DrawImage(ch_kid, new RectangleF((int)kidPos.X, (int)kidPos.Y, scale * KIDS_PART / PAGE_LENGTH, inkLevelH));

                    // One percentage per row, indexed by the loop counter.
                    int[] savingSteps = { 0, 5, 10, 20, 30, 40, 50, 75 };
                    // The {2} placeholder puts the percentage between the two resource strings.
                    text = String.Format("{0} {2}% {1}", ISSupport.Properties.Resources.IDS_STRING_LINE_1_A, ISSupport.Properties.Resources.IDS_STRING_LINE_1_B, savingSteps[i]);
                    SizeF lineTextSize = e.Graphics.MeasureString(text, textFont1);
                    // Text lines are stacked upward from the bottom of the images by multiples of
                    // the measured line height: 4.8, 3.2, 2.1 and 1.
                    e.Graphics.DrawString(text, textFont1, Brushes.Black, new PointF(area.Left + scale * START_TEXT / PAGE_LENGTH, (kidPos.Y + inkLevelH) - lineTextSize.Height * 4.8f));

                    text = ISSupport.Common.ReplaceAppMacro(ISSupport.Properties.Resources.IDS_STRING_LINE_2);
                    lineTextSize = e.Graphics.MeasureString(text, textFont3);
                    e.Graphics.DrawString(text, textFont3, Brushes.Black, new PointF(area.Left + scale * START_TEXT / PAGE_LENGTH, (kidPos.Y + inkLevelH) - lineTextSize.Height * 3.2f));




                    text = ISSupport.Properties.Resources.IDS_STRING_LINE_3;
                    lineTextSize = e.Graphics.MeasureString(text, textFont3);
                    e.Graphics.DrawString(text, textFont3, Brushes.Black, new PointF(area.Left + scale * START_TEXT / PAGE_LENGTH, (kidPos.Y + inkLevelH) - lineTextSize.Height * 2.1f));

                    text = ISSupport.Properties.Resources.IDS_STRING_LINE_4;
                    lineTextSize = e.Graphics.MeasureString(text, textFont3);
                    e.Graphics.DrawString(text, textFont3, Brushes.Black, new PointF(area.Left + scale * START_TEXT / PAGE_LENGTH, (kidPos.Y + inkLevelH) - (lineTextSize.Height) * 1f));

                    text = String.Format("{0}%", savingSteps[i]);
                    SizeF percentTextSize = e.Graphics.MeasureString(text, percentFont);
                    // Centred on half of the 15/192 savings column. It uses the line-4 height
                    // measured just above and sits two percent-line heights above that point.
                    e.Graphics.DrawString(text, percentFont, Brushes.Black, new PointF(area.Left + scale * SAVINGS_PART / PAGE_LENGTH / 2 - (percentTextSize.Width / 2), (int)(kidPos.Y + inkLevelH - lineTextSize.Height) - percentTextSize.Height - percentTextSize.Height));

                    text = ISSupport.Properties.Resources.IDS_STRING_SAVINGS;
                    SizeF savingsTextSize = e.Graphics.MeasureString(text, textFont1);
                    // Placed directly below the percentage, centred on the same column.
                    e.Graphics.DrawString(text, textFont1, Brushes.Black, new PointF(area.Left + scale * SAVINGS_PART / PAGE_LENGTH / 2 - (savingsTextSize.Width / 2), (int)(kidPos.Y + inkLevelH - lineTextSize.Height) - percentTextSize.Height));

                    // Passes the printer name, the graphics and a full-width band covering this
                    // row's images, together with its percentage.
                    ISProxy.CExports.BlockSavingForSample(((sender as PrintDocument).PrinterSettings.PrinterName), e.Graphics, new RectangleF(bounds.Left, kidPos.Y, bounds.Width, inkLevelH), savingSteps[i]);
                }

                textFont3.Dispose();
                textFont1.Dispose();
                percentFont.Dispose();
                ch_bar.Dispose();
                ch_kid.Dispose();
            }
        }
    }
}
