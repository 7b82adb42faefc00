/*
 * Renders an ordered list of report elements into an A4 PDF with Syncfusion and writes it to a
 * file path. WritePDF sets up the fonts, margins, logos and a repeating page header, then walks
 * the elements once and hands each recognised element type to a drawing helper. The helpers share
 * a running vertical position passed by reference, plus the current page, its graphics, the usable
 * page size and the fonts held in fields. Whenever content will not fit, AddPage swaps in a fresh
 * page and the position restarts at zero. Light HTML-style markup in element text is stripped or
 * mapped to Unicode before drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using solsaFen;
using solsaFen.Members;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Grid;
using Color = Syncfusion.Drawing.Color;

namespace designIT7.Services
{
    public class PrintReport
    {
        #region Variables
        /// <summary>
        /// Left offset used only inside PrintTitleValuePair's height estimate for long values.
        /// </summary>
        float mIndent = 50;
        /// <summary>
        /// Height of the repeating header template, and also the starting vertical position of
        /// content on the first page.
        /// </summary>
        float mHeaderHgt = 75;
        /// <summary>
        /// Graphics of the current page; replaced together with mPage by AddPage and by PrintTable,
        /// so every draw goes to the latest page.
        /// </summary>
        private PdfGraphics mGraphics = null;
        private PdfDocument mDocument = null;
        /// <summary>
        /// Usable width and height inside the margins, in points; first set in WritePDF and
        /// refreshed from the client size on each new page.
        /// </summary>
        private float pageWidth = 0;
        private float pageHeight = 0;
        private PdfPage mPage = null;
        private PdfAlignmentStyle mCenter = PdfAlignmentStyle.MiddleCenter;
        /// <summary>
        /// Fonts are created in WritePDF, so no drawing helper works before WritePDF has run.
        /// </summary>
        PdfStandardFont header1Font = null;
        PdfStandardFont header2Font = null;
        PdfTrueTypeFont regularFont = null;
        PdfStandardFont smallFont = null;
        PdfTrueTypeFont boldFont = null;
        string mPDFFilename;
        /// <summary>
        /// Elements drawn in list order, top to bottom.
        /// </summary>
        private List<calsavikCS_DCElement> ReportElements;
        #endregion

        #region Constructors
        /// <summary>
        /// Only stores the inputs; no PDF work happens until WritePDF is called.
        /// </summary>
        public PrintReport(List<calsavikCS_DCElement> reportelements, string temppdfname)
        {
            mPDFFilename = temppdfname;
            ReportElements = reportelements;
        }
        #endregion

        /// <summary>
        /// Builds the whole document and saves it to mPDFFilename, returning whether the file
        /// exists afterwards.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> WritePDF()
        {
            // fonts
            System.IO.Stream mstream = Globals.GetResourceStream(this, "CountryResources.verdana.ttf");
            // Headings use built-in Helvetica fonts, while body text and table text use the
            // embedded TrueType font loaded from the resource stream.
            header1Font = new PdfStandardFont(PdfFontFamily.Helvetica, 14, PdfFontStyle.Bold);
            header2Font = new PdfStandardFont(PdfFontFamily.Helvetica, 12, PdfFontStyle.Bold);
            smallFont = new PdfStandardFont(PdfFontFamily.Helvetica, 6);
            //Set default font
#pragma warning disable
            mstream.Seek(0, System.IO.SeekOrigin.Begin);
            // Both TrueType fonts are read from the same stream, so it is rewound before each
            // construction; otherwise the second font would start reading where the first stopped.
            regularFont = new PdfTrueTypeFont(mstream, new Syncfusion.Pdf.Graphics.Fonts.PdfFontSettings(8f, PdfFontStyle.Regular, true, true, true));
            mstream.Seek(0, System.IO.SeekOrigin.Begin);
            boldFont = new PdfTrueTypeFont(mstream, new Syncfusion.Pdf.Graphics.Fonts.PdfFontSettings(8f, PdfFontStyle.Bold, true, true, true));

            //Create a new PDF document
            mDocument = new PdfDocument();
            //Set page margin
            mDocument.PageSettings.Margins.Top = 20;
            mDocument.PageSettings.Margins.Bottom = 20;
            mDocument.PageSettings.Margins.Left = 40;
            mDocument.PageSettings.Margins.Right = 20;
            // Margins are set before the first page is added, so that page and its size reflect
            // them.
            mDocument.PageSettings.Size = PdfPageSize.A4;
            string reporttext = "";
            // Country number selects country-specific images for the logos and for inline images.
            int ncountry = (int)Globals.CurrentJobElement.CurrentAnalysis.Country;
            byte[] chhlogo = null;
            byte[] ditlogo = null;
            // Logo names come from the analysis settings; these bytes feed the header and must
            // decode as images.
            ditlogo = CALSAVIKImagery.GetImageBytes(Globals.CurrentJobElement.CurrentAnalysis.GetString("LOGO", Helpers.DITSettings.SupplierPreferenceEnum), ncountry, false);
            chhlogo = CALSAVIKImagery.GetImageBytes(Globals.CurrentJobElement.CurrentAnalysis.GetString("CHHIMAGE", Helpers.DITSettings.SupplierPreferenceEnum), ncountry, false);
            // first page
            mPage = mDocument.Pages.Add();
            // The usable width is the page width minus the left and right margins. For A4 the
            // width is about 595 points, so 595 - 40 - 20 gives roughly 535.
            pageWidth = mPage.Size.Width - mDocument.PageSettings.Margins.Left - mDocument.PageSettings.Margins.Right;
            pageHeight = mPage.Size.Height - mDocument.PageSettings.Margins.Top - mDocument.PageSettings.Margins.Bottom;
            mGraphics = mPage.Graphics;
            PdfPen mpen = new PdfPen(Color.Black, 1);
            // Content on the first page starts below the 75-point header band; AddPage later
            // restarts at 0.
            float ypos = mHeaderHgt;
            // Must run after pageWidth and regularFont are set, because the header positions the
            // right logo, the rule and the date from pageWidth and measures text with regularFont.
            AddHeader(chhlogo, ditlogo);

            // Each branch advances ypos through its helper. Element types without a branch are
            // skipped, and the Header type draws nothing.
            foreach (calsavikCS_DCElement element in ReportElements)
            {

                if (element.ElementType == CALSAVIKEnumDCElementType.Header)
                {
                    reporttext += ((calsavikCS_DCElementHeader)element).Header(ditlogo, chhlogo) + Globals.CRLF;
                }

                else if (element.ElementType == CALSAVIKEnumDCElementType.Header1)
                {
                    // Heading, paragraph, pair, text, table and image helpers may add pages, so
                    // ypos on return can be smaller than before.
                    PrintHeading1(((calsavikCS_DCElementHeader1)element).Text, ref ypos);
                }
                else if (element.ElementType == CALSAVIKEnumDCElementType.Header2)
                {
                    PrintHeading2(((calsavikCS_DCElementHeader2)element).Text, ref ypos);
                }
                else if (element.ElementType == CALSAVIKEnumDCElementType.Paragraph)
                {
                    PrintParagraph((calsavikCS_DCElementParagraph)element, ref ypos);
                }
                else if (element.ElementType == CALSAVIKEnumDCElementType.TitleValuePair)
                {
                    PrintTitleValuePair((calsavikCS_DCElementTitleValuePair)element, ref ypos);
                }
                else if (element.ElementType == CALSAVIKEnumDCElementType.Text)
                {
                    PrintText(((calsavikCS_DCElementText)element).PDFText, ref ypos);
                }
                else if (element.ElementType == CALSAVIKEnumDCElementType.Table)
                {
                    string tblstr = ((calsavikCS_DCElementTable)element).TableString() + Globals.CRLF;
                    PrintTable((calsavikCS_DCElementTable)element, ref ypos);
                }
                else if (element.ElementType == CALSAVIKEnumDCElementType.Image)
                {
                    byte[] imgbts = null;
                    // Inline images are requested with pageWidth as an extra argument; PrintImage
                    // still scales down anything wider than the page.
                    imgbts = CALSAVIKImagery.GetImageBytes(((calsavikCS_DCElementImage)element).ImageName, ncountry, false, pageWidth);
                    PrintImage(imgbts, ref ypos);
                }
                else if (element.ElementType == CALSAVIKEnumDCElementType.Line)
                {
                    reporttext += ((calsavikCS_DCElementLine)element).Line + Globals.CRLF;//horizontal line
                    // Drawing an empty string still advances ypos by one line height, so the rule
                    // gets one blank line above it and another below.
                    PrintText("", ref ypos);
                    // The rule spans the full usable width at the current position, and the extra
                    // point keeps the following text off the line.
                    mGraphics.DrawLine(mpen, 0, ypos, pageWidth, ypos);
                    ypos = ypos + 1;
                    PrintText("", ref ypos);
                }
                else if (element.ElementType == CALSAVIKEnumDCElementType.Base64Image)
                {
                    //print a base64Image
                    PrintImageBase64((calsavikCS_DCElementBase64Image)element, ref ypos);
                    reporttext += ((calsavikCS_DCElementBase64Image)element).Base64Image((int)(pageHeight)) + Globals.CRLF;//html image

                }
            }
            //store document in to memory stream
            using (System.IO.MemoryStream mstr = new System.IO.MemoryStream())
            {
                // The document is saved to memory first and then closed, releasing its resources
                // before anything touches the target file.
                mDocument.Save(mstr);
                //close pdf document
                mDocument.Close(true);
                mstr.Position = 0;
#pragma warning disable CA1806
                // Any existing file is deleted so OpenWrite starts from an empty file; a failed
                // delete is ignored and writing is still attempted.
                try
                {
                    System.IO.File.Delete(mPDFFilename);
                }
                catch { }
                // save the pdf
                System.IO.FileStream fs = System.IO.File.OpenWrite(mPDFFilename);

                // The whole PDF buffer is copied out and written in one call, then flushed and
                // closed before the existence check.
                byte[] bs = mstr.ToArray();
                fs.Write(bs, 0, bs.Length);
                fs.Flush();
                fs.Close();

                // The result reports only that a file is present at the path after writing.
                if (System.IO.File.Exists(mPDFFilename))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }


        #region Heading,Text and Table

        /// <summary>
        /// Builds a top page template applied to every page: the supplier logo at the left, a
        /// second logo at the right, a rule, the print date, and a live "Page X of Y" line.
        /// </summary>
        private void AddHeader(byte[] chhlogo,byte[] ditlogo)
        {            
            // The template is the full client width of the first page and mHeaderHgt (75) points
            // tall.
            PdfPageTemplateElement header = new PdfPageTemplateElement(new RectangleF(0, 0, mDocument.Pages[0].GetClientSize().Width, mHeaderHgt));
            PdfImage ditlogoimg = new PdfBitmap(new System.IO.MemoryStream(ditlogo));
            // The left logo is forced to 100 by 50 points whatever its source size.
            header.Graphics.DrawImage(ditlogoimg, new PointF(0, 0), new SizeF(100, 50));
            PdfBitmap chhlogoimg = new PdfBitmap(new System.IO.MemoryStream(chhlogo));
            // The right logo keeps its natural size and is right-aligned by starting it at
            // pageWidth minus its width.
            header.Graphics.DrawImage(chhlogoimg, new PointF(pageWidth - chhlogoimg.Width, 0), new SizeF(chhlogoimg.Width, chhlogoimg.Height));
            // The rule sits at y 53, just below the 50-point left logo; the date and page lines
            // are placed under it.
            int hdrline = 53;
            header.Graphics.DrawLine(new PdfPen(Color.Black, 1), new PointF(0,  hdrline), new PointF(pageWidth, hdrline));
            PdfBrush solidBrush = new PdfSolidBrush(Color.Black);
            // The page number and page count fields are resolved per page when the document is
            // rendered, so every page gets its own numbers.
            PdfPageNumberField pageNumber = new PdfPageNumberField(regularFont, solidBrush);
            PdfPageCountField count = new PdfPageCountField(regularFont, solidBrush);
            //print date
            string text = "Date printed: " + DateTime.Now.ToString("dd MMMM yyyy");
            // The text width is measured so the date can be right-aligned: its x position is
            // pageWidth minus that width.
            SizeF textSize = regularFont.MeasureString(text);
            PdfCompositeField dateString = new PdfCompositeField(regularFont, solidBrush, text);
            dateString.Bounds = header.Bounds;
            dateString.Draw(header.Graphics, new PointF(pageWidth - textSize.Width, hdrline + 3));
            //end date
            text = "Page 88 of 88";
            textSize = regularFont.MeasureString(text);
            PdfCompositeField compositeField1 = new PdfCompositeField(regularFont, solidBrush, "Page {0} of {1}", pageNumber, count);
            compositeField1.Bounds = header.Bounds;
#pragma warning disable CS0618 // Type or member is obsolete
            // The composite field's bounds span the header, so right alignment puts the page text
            // at the right edge.
            compositeField1.StringFormat = new PdfStringFormat(PdfTextAlignment.Right);
#pragma warning restore
            compositeField1.Draw(header.Graphics, new PointF(0, hdrline + 3 + textSize.Height ));
            // Setting Template.Top makes the header appear on every page of the document.
            mDocument.Template.Top = header;

        }

        /// <summary>
        /// Pints a Heading 1
        /// </summary>
        /// <param name="text"></param>
        /// <param name="ypos"></param>
        private void PrintHeading1(string text, ref float ypos)
        {
            // Both lowercase and uppercase h1 tags are removed, but only lowercase center tags are
            // removed.
            text = text.Replace("<h1>", "");
            text = text.Replace("</h1>", "");
            text = text.Replace("<H1>", "");
            text = text.Replace("</H1>", "");
            bool iscentered = false;
            // Centering is chosen whenever the lowercased text contains "center" anywhere.
            if (text.ToLower().Contains("center"))
            {
                iscentered = true;
                text = text.Replace("<center>", "");
                text = text.Replace("</center>", "");
            }
            float strwidth = header1Font.MeasureString(text).Width;
            float strheight = header1Font.MeasureString("X").Height;
            // The heading moves to a new page unless four line heights remain, so it is not left
            // at the bottom without following content. For example, with a line height of 16 and
            // pageHeight 800, ypos 740 gives 740 + 64 = 804, which breaks.
            if (ypos + strheight * 4 > pageHeight)
            {
                ypos = AddPage();
            }
            PointF pos = new PointF(0, ypos);
            if (iscentered)
            {
                // Centered x is half the page minus half the measured width; with pageWidth 535
                // and width 200 that is 267.5 - 100 = 167.5.
                pos = new PointF((pageWidth / 2) - (strwidth / 2), ypos);
            }
            text = ConvertHexToUniCode(text);
            mGraphics.DrawString(text, header1Font, PdfBrushes.Black, pos);
            // Heading 1 advances 1.5 line heights, and heading 2 below advances 2.
            ypos = (float)(ypos + (strheight * 1.5));
        }

        /// <summary>
        /// Same flow as PrintHeading1 but with h2 tags, the 12-point font and a larger gap after
        /// the heading.
        /// </summary>
        private void PrintHeading2(string text, ref float ypos)
        {
            text = text.Replace("<h2>", "");
            text = text.Replace("</h2>", "");
            text = text.Replace("<H2>", "");
            text = text.Replace("</H2>", "");
            bool iscentered = false;
            if (text.ToLower().Contains("center"))
            {
                iscentered = true;
                text = text.Replace("<center>", "");
                text = text.Replace("</center>", "");
            }
            float strwidth = header2Font.MeasureString(text).Width;
            float strheight = header2Font.MeasureString("X").Height;
            if (ypos + strheight * 4 > pageHeight)
            {
                ypos = AddPage();
            }
            PointF pos = new PointF(0, ypos);
            if (iscentered)
            {
                pos = new PointF((pageWidth / 2) - (strwidth / 2), ypos);
            }
            text = ConvertHexToUniCode(text);
            mGraphics.DrawString(text, header2Font, PdfBrushes.Black, pos);
            ypos = ypos + (strheight * 2);
        }

        /// <summary>
        /// Prints a table
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ypos"></param>
        private void PrintTable(calsavikCS_DCElementTable element, ref float ypos)
        {
            SizeF size = regularFont.MeasureString("X");
            float rowheight = size.Height;
            // This rough height (rows times line height plus 4) only decides whether to start the
            // table on a fresh page; the grid still splits across pages when it is longer.
            if (ypos + (element.Rows.Count) * (rowheight + 4) > pageHeight)
            {
                ypos = AddPage();
            }
            PdfGrid grid = new PdfGrid();
            grid.Columns.Add(element.ColumnCount);
            //set widths
            int cx = 0;
            float cwidth;
            // Column widths are percentages of the table width, which is itself a percentage of
            // the page. With TableWidth 80 and pageWidth 500, twidth is 400, and a class "w25"
            // keeps the digits 25, giving 100.
            float twidth = (element.TableWidth / 100f) * (float)pageWidth;
            foreach (string colname in element.ColumnClasses)
            {
                // Only the digits of each class name are kept; if none remain, the parse fails and
                // the width becomes 0.
                float.TryParse(System.Text.RegularExpressions.Regex.Replace(colname, "[^0-9]", ""), out cwidth);
                grid.Columns[cx].Width = (int)((cwidth / 100) * twidth);
                cx++;
            }
            grid.AllowRowBreakAcrossPages = true;
            int rstart = 0;
            string ctxt = "";
            PdfGridCellStyle cellstyle = new PdfGridCellStyle();
            int colspan = 1;
            for (int r = rstart; r < element.Rows.Count; r++)
            {
                calsavikCS_DCElementTableRow row = element.Rows[r];
                PdfGridRow pdfrow = grid.Rows.Add();

                for (int i = 0; i < element.ColumnCount; i++)
                {
                    // The span resets to 1 for each cell and changes only when that column's
                    // alternate definition holds a colspan entry.
                    colspan = 1;//default
                    //merge cells if specified
                    if (row.AlternateColumnDef != null && i <= row.AlternateColumnDef.Length - 1 
                        && !string.IsNullOrEmpty(row.AlternateColumnDef[i]))//check for colspan
                    {                        
                        //check for colspan
                        string[] alttdstr = row.AlternateColumnDef[i].Split(' ');
                        // The definition is split on spaces into attribute=value parts, for
                        // example colspan="2", from which the digits 2 are taken.
                        foreach (string colalt in alttdstr)
                        {
                            if (colalt.Contains('='))
                            {
                                string[] colalts = colalt.Split('=');
                                if (colalts[0] == "colspan")
                                {
                                    int cs;
                                    int.TryParse(System.Text.RegularExpressions.Regex.Replace(colalts[1], "[^0-9]", ""), out cs);
                                    // cx is the count of column classes from the width loop, so a
                                    // colspan is applied only when the table declared column
                                    // classes.
                                    if (cx > 0)
                                    {
                                        colspan = cs;
                                    }
                                }
                            }
                        }
                    }

                    if (row.Cell(i)!=null)
                    {
                        //print image 
                        if (row.Cell(i).ElementType == CALSAVIKEnumDCElementType.Image)
                        {
                            // Cell images are fetched with the settings' country number rather
                            // than the analysis country used elsewhere.
                            byte[] imgbts = CALSAVIKImagery.GetImageBytes(((calsavikCS_DCElementImage)row.Cell(i)).ImageName, Helpers.DITSettings.CountryNumber, false,-1,-1,2);
                            System.IO.MemoryStream ms = new System.IO.MemoryStream(imgbts);
                            PdfBitmap img = new PdfBitmap(ms);
                            pdfrow.Cells[i].Value = img;
                            cellstyle = new PdfGridCellStyle();
                            ProcessTableCell(r, i, cellstyle, element);
                            pdfrow.Cells[i].Style = cellstyle;
                        }
                        else
                        {
                            //just print text
                            if (row.Cell(i).ElementType == CALSAVIKEnumDCElementType.Text)
                            {
                                // Only Text and Paragraph cells set ctxt; for any other type the
                                // value left from an earlier cell is used.
                                ctxt = ((calsavikCS_DCElementText)row.Cell(i)).PDFText;
                            }
                            else if (row.Cell(i).ElementType == CALSAVIKEnumDCElementType.Paragraph)
                            {
                                ctxt = ((calsavikCS_DCElementParagraph)row.Cell(i)).PDFText;
                            }
                            ctxt = ConvertHexToUniCode(ctxt);
                            cellstyle = new PdfGridCellStyle();
                            cellstyle.TextBrush = PdfBrushes.Black;
                            PdfStringFormat pformat = new PdfStringFormat();
                            // Horizontal alignment comes from the column's alignment entry, and
                            // anything other than center or right aligns left.
                            if (element.ColumnAlignment[i] == calsavikEnumAlignment.center)
                            {
                                pformat.Alignment = PdfTextAlignment.Center;
                            }
                            else if (element.ColumnAlignment[i] == calsavikEnumAlignment.right)
                            {
                                pformat.Alignment = PdfTextAlignment.Right;
                            }
                            else { pformat.Alignment = PdfTextAlignment.Left; }
                            cellstyle.StringFormat = pformat;
                            // A bold cell gets the bold font, and its tags are already stripped
                            // from ctxt.
                            if (ConvertBold(ref ctxt))
                            {
                                cellstyle.Font = boldFont;
                            }
                            else
                            {
                                cellstyle.Font = regularFont;
                            }
                            pdfrow.Cells[i].Value = ctxt;
                            // Borders and backgrounds are applied after the font and alignment, so
                            // header cells end up with white text.
                            ProcessTableCell(r, i, cellstyle, element);
                            pdfrow.Cells[i].Style = cellstyle;
                            pdfrow.Cells[i].ColumnSpan = colspan;
                            // The body does not use j. The AliceBlue row background is set only
                            // when i is below the number of rows added so far and that number is
                            // even.
                            for (int j = i; j < grid.Rows.Count; j++)
                            {
                                if (grid.Rows.Count % 2 == 0)
                                {
                                    pdfrow.Style.BackgroundBrush = PdfBrushes.AliceBlue;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Empty cells still get borders and shading, so the table frame stays
                        // continuous.
                        cellstyle = new PdfGridCellStyle();
                        ProcessTableCell(r, i, cellstyle, element);
                        pdfrow.Cells[i].Style = cellstyle;
                    }
                }
            }
            
            PdfGridLayoutFormat layoutFormat = new PdfGridLayoutFormat();
            // Paginate lets a long grid continue onto new pages created by the grid itself.
            layoutFormat.Layout = PdfLayoutType.Paginate;
            //Draw grid to the page of PDF document//
            PdfGridLayoutResult gridResult = grid.Draw(mPage, new PointF(0, ypos), layoutFormat);
            //Update current page and vertical position
            mPage = gridResult.Page;
            mGraphics = mPage.Graphics;
            ypos = gridResult.Bounds.Bottom;
        }
        /// <summary>
        /// Setup border for grid
        /// </summary>
        /// <param name="r"></param>
        /// <param name="i"></param>
        /// <param name="cellstyle"></param>
        /// <param name="element"></param>
        private void ProcessTableCell(int r, int i, PdfGridCellStyle cellstyle, calsavikCS_DCElementTable element)
        {
            //Set borders for vertical lines
            PdfBorders bdr = new PdfBorders();
            // Hidden borders make every edge transparent and skip all shading.
            if (element.Borders == CALSAVIKEnumDCBorders.Hidden)
            {
                bdr.All = PdfPens.Transparent;
            }
            else
            {
                // For three columns, column 0 gets a black left and white right edge, column 1 a
                // transparent left and white right, and column 2 a transparent left and black
                // right. A single column takes only the first-column branch.
                if (i==0) //first column
                {
                    bdr.Left = PdfPens.Black; 
                    bdr.Right = PdfPens.White;
                }
                else if (i == element.ColumnCount -1 ) //last column
                {
                    bdr.Left = PdfPens.Transparent;
                    bdr.Right = PdfPens.Black;
                }
                else
                {
                    bdr.Right = PdfPens.White;
                    bdr.Left = PdfPens.Transparent;
                }
                // The first row always has a black top; when a table has one row, the first-row
                // branch wins and the bottom is black only for a header row.
                if (r == 0)
                {
                    bdr.Top = PdfPens.Black;
                    if (element.Rows[r].IsHeader)
                    {
                        bdr.Bottom = PdfPens.Black;
                    }
                    else
                    {
                        bdr.Bottom = PdfPens.Transparent;
                    }
                }
                else if (r == element.Rows.Count -1) //last row
                {
                    bdr.Top = PdfPens.Transparent;
                    bdr.Bottom = PdfPens.Black;
                }
                else
                {
                    bdr.Top = PdfPens.Transparent;
                    if (element.Rows[r].IsHeader)
                    {
                        bdr.Bottom = PdfPens.Black;
                    }
                    else
                    {
                        bdr.Bottom = PdfPens.Transparent;
                    }
                }
                // The non-short-circuit | evaluates the td/th entry even for header rows; both
                // header rows and th cells get a dark fill with white text.
                if (element.Rows[r].IsHeader | element.Rows[r].Alternate_td_or_th[i]?.Trim() == "th")
                {
                    cellstyle.BackgroundBrush = new PdfSolidBrush(new PdfColor(68, 105, 123));
                    cellstyle.TextBrush = PdfBrushes.White;
                }
                else if(r%2==1) //alternate row colour
                {
                    cellstyle.BackgroundBrush = new PdfSolidBrush(new PdfColor(230, 230, 230));
                }
            }
            cellstyle.Borders = bdr;
            
        }

        /// <summary>
        /// Print a 2 column row aligded left
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ypos"></param>
        private void PrintTitleValuePair(calsavikCS_DCElementTitleValuePair element, ref float ypos)
        {
            float strheight = regularFont.MeasureString("X").Height;
            bool prstr = true;
            // Only one line of room is checked here; PrintText checks again once the value's
            // wrapped height is known.
            if (ypos + strheight > pageHeight)
            {
                ypos = AddPage();
            }
            //title
            float ix = 0;
            // Indent styles map to fixed x offsets in points, and any other style leaves the title
            // at 0.
            switch (element.Indent)
            {
                case calsavikCS_DCElementTitleValuePair.calsavikEnumIndent.center:
                    ix = 0;
                    break;
                case calsavikCS_DCElementTitleValuePair.calsavikEnumIndent.left_moreleft:
                    ix = 30;
                    break;
                case calsavikCS_DCElementTitleValuePair.calsavikEnumIndent.right:
                    ix = 60;
                    break;
                case calsavikCS_DCElementTitleValuePair.calsavikEnumIndent.bulleted:
                    ix = 15;
                    break;

            }
            PointF pos = new PointF(ix, ypos);
            string txt = element.Title;
            PdfFont tfont = regularFont;
            float titlewidth = regularFont.MeasureString(txt).Width;
            if (ConvertBold(ref txt))
            {
                tfont = boldFont;
            }
            // For bulleted pairs a middle dot replaces the title, drawn at x 15.
            if (element.Indent == calsavikCS_DCElementTitleValuePair.calsavikEnumIndent.bulleted)
            {
                txt = "·";
            }
            mGraphics.DrawString(txt, tfont, PdfBrushes.Black, pos);
            //value
            if (element.Indent != calsavikCS_DCElementTitleValuePair.calsavikEnumIndent.bulleted)
            {
                pos = new PointF((float)(pageWidth * 0.3f), ypos);
            }
            else
            {
                pos = new PointF((ix * 2), ypos);
            }
            txt = element.Value;
            titlewidth = regularFont.MeasureString(txt).Width;
            PdfFont rfont = regularFont;
            
            if (ConvertBold(ref txt))
            {
                rfont = boldFont;
            }
            if (prstr)
            {
                if (titlewidth > pageWidth * 0.67)
                {
                    strheight = (titlewidth / (float)(pageWidth*0.67 - mIndent)) * regularFont.MeasureString("X").Height;
                }
                // For bulleted pairs the value starts at twice the indent, x 30.
                float vleft = ix * 2;

                txt = ConvertHexToUniCode(txt);
                if (element.Indent == calsavikCS_DCElementTitleValuePair.calsavikEnumIndent.bulleted)
                {
                    PrintText(txt, ref ypos, vleft);
                }
                else
                {
                    // Other values start at a third of the width; with pageWidth 500 that is x
                    // 165.
                    PrintText(txt, ref ypos, (float)(pageWidth * 0.33));
                }
            }
        }

        private void PrintImageBase64(calsavikCS_DCElementBase64Image element, ref float ypos)
        {
            // The element supplies decoded image bytes, which then follow the normal image path.
            byte[] imgbts = element.ImageBytes();
            PrintImage(imgbts, ref ypos);
        }
        /// <summary>
        /// Draws an image at the left margin, moving to a new page first if the image plus a 10
        /// percent allowance will not fit.
        /// </summary>
        private void PrintImage(byte[] imgbts, ref float ypos)
        {

            PdfBitmap bitmap = new PdfBitmap(new System.IO.MemoryStream(imgbts));
            if (ypos + bitmap.Height *1.1 > pageHeight)
            {
                ypos = AddPage();
            }
            // Wide images are scaled to page width with the aspect kept. For a 1000 by 600 image
            // on a 500-wide page, the scale is 0.5, the height is 300, and ypos advances by 310.
            if (bitmap.Width > pageWidth)
            {
                float pscale = (float)pageWidth / (float)bitmap.Width;
                int newheight = (int)(bitmap.Height * (pscale));
                mGraphics.DrawImage(bitmap, 0, ypos, pageWidth, newheight);
                ypos = ypos + (newheight + 10);
            }
            else
            {
#pragma warning disable CA1806 // Do not ignore method results
                // Images that fit are drawn at natural size and advance ypos by their height with
                // no gap.
                mGraphics.DrawImage(bitmap, 0, ypos, bitmap.Width, bitmap.Height);
#pragma warning restore CA1806 
                ypos = ypos + bitmap.Height;
            }
        }

        /// <summary>
        /// Print long text lugnith>width - break it into parts.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ypos"></param>
        private void PrintParagraph(calsavikCS_DCElementParagraph element, ref float ypos)
        {
            // Carriage returns are dropped and the text is split on line feeds, so "a\r\nb" prints
            // "a" and "b" as separate lines.
            foreach (string part in element.PDFText.Replace("\r", "").Split("\n"))
            {
                PrintText(part, ref ypos);
            }
        }
        /// <summary>
        /// Text with formatting symbols may not appear as needed - this function replaces them with unicodes
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private string ConvertHexToUniCode(string str)
        {
            //&#x00B5; : mu &#x03a8 : psi
            str = str.Replace("<i>&#x00B5;</i>", "μ");
            str = str.Replace("&#x03A8;", ("Ψ"));
            str = str.Replace("&#x03A8;", "~psi~");
            str = str.Replace("<sup>1</sup>", ("¹"));
            str = str.Replace("<sup>2</sup>", ("²"));
            str = str.Replace("<sup>3</sup>", ("³"));
            str = str.Replace("<sup>4</sup>", ("⁴"));
            str = str.Replace("<sub>i</sub>", ("ᵢ"));
            str = str.Replace("<sub>e</sub>", ("ₑ"));
            str = str.Replace("<sub>g</sub>", ("g"));
            str = str.Replace("<sub>u</sub>", ("ᵤ"));
            str = str.Replace("<sub>c</sub>", ("c"));
            str = str.Replace("<sub>s</sub>", ("s"));
            str = str.Replace("<sub>1</sub>", ("1"));
            str = str.Replace("<sub>L</sub>", ("L"));
            str = str.Replace("<sup>*</sup>", ("*"));
            str = str.Replace("<sup>2,3</sup>", ("²·³"));
            str = str.Replace("<sup>1,2</sup>", ("¹·²"));
            return str;
        }
        /// <summary>
        /// Work with bold markup <B>
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ypos"></param>

        private void PrintText(string text, ref float ypos, float xpos = 0)
        {
            PdfFont tfont = regularFont;
            bool printstr = true;
            // A leading bold tag switches to the bold font and strips the tags before measuring.
            if (ConvertBold(ref text))
            {
                tfont = boldFont;
            }

            // The width is measured before markup is removed or mapped, so it includes those
            // characters.
            float strwidth = tfont.MeasureString(text).Width;
            float strheight = tfont.MeasureString("X").Height;
            // A bare break tag adds a blank line height without drawing.
            if (text == "<br />")
            {
                ypos += strheight;
                printstr = false;
            }
            // Div, closing body and the html-to-body opener lines are layout markup, so they are
            // skipped.
            if (text.StartsWith("<div") | text == "</div>")
            {
                printstr = false;
            }
            if (text.StartsWith("</body"))
            {
                printstr = false;
            }
            if (text.StartsWith("<html>") & text.EndsWith("<body>"))
            {
                printstr = false;
            }
            // The smallfont paragraph prefix selects the 6-point font; marginsmall paragraphs keep
            // the current font and lose only their tags.
            if (text.StartsWith("<p id=\"smallfont\""))
            {
                text = text.Replace("<p id=\"smallfont\"", "");
                text = text.Replace("</p>", "");
                tfont = smallFont;
            }
            else if (text.StartsWith("<p class=\"marginsmall\""))
            {
                text = text.Replace("<p class=\"marginsmall\">", "");
                text = text.Replace("</p>", "");
            }

            if (printstr)
            {
                int endmargin = 50;
                // Text that would pass the 50-point end margin gets a multi-line height. With
                // pageWidth 500, xpos 0 and width 900, (900 + 50) / 500 = 1.9 truncates to 1, plus
                // 1 gives 2 lines.
                if (strwidth + xpos + endmargin > pageWidth)
                {
                    strheight = (((int)((strwidth + endmargin) / (pageWidth - xpos)) + 1) * tfont.MeasureString(text).Height);
                    strwidth = pageWidth - xpos;
                }
            
            
                // The page break uses the wrapped height, so a wrapped block moves to the next
                // page as a whole.
                if (ypos + strheight > pageHeight)
                {
                    ypos = AddPage();
                }
                text = ConvertHexToUniCode(text);
                // Drawing into a rectangle lets the library wrap text within the clamped width.
                RectangleF pos = new RectangleF(xpos, ypos, strwidth, strheight);
                mGraphics.DrawString(text, tfont, PdfBrushes.Black, pos);
                ypos += strheight;
            }
        }
        /// <summary>
        /// Text with <B>bold markup</B> should be printed with font.bold
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private bool ConvertBold(ref string text)
        {
            if (text.ToLower().StartsWith("<b>"))
            {
                text = text.Replace("<b>", "");
                text = text.Replace("</b>", "");
                text = text.Replace("<B>", "");
                text = text.Replace("</B>", "");
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Adds a page, refreshes the usable size from its client area, and switches drawing to it.
        /// It returns 0 so callers reset ypos to the top.
        /// </summary>
        private float AddPage()
        {
            mPage = mDocument.Pages.Add();
            pageWidth = (float)mPage.GetClientSize().Width;
            pageHeight = (float)mPage.GetClientSize().Height;
            mGraphics = mPage.Graphics;
            return 0;
        }
        #endregion
    }
}
