/*
 * Builds a single-section Word document that lists the current job's member quantities, saves it
 * as a temporary .docx, and renders the same in-memory document to a PDF. The constructor only
 * fixes the two file paths. WriteWordFile creates the shared mDocument, registers three named
 * paragraph styles, then calls PrintHeader, SupplyText1, ProjcDtl and SupplyTable1 in that order,
 * so body content appears in call order. All report data is read from Globals.CurrentJobElement.
 * Each builder catches its own exceptions so later parts still run, and success is judged by
 * whether the PDF file exists afterwards.
 */
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIORenderer;
using Syncfusion.Pdf;
using solsaFen.Members;
using designIT7.Helpers;

using Color = Syncfusion.Drawing.Color;
using HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment;
namespace designIT7.Views;

/// <summary>
/// The document under construction is instance state shared by every private builder, so those
/// builders only work after WriteWordFile has assigned mDocument; calling WriteWordFile again
/// replaces the document and overwrites both output files.
/// </summary>
public class SupplySchedule
{
  
    /// <summary>
    /// Null until WriteWordFile runs; every builder iterates its Sections and appends to them.
    /// </summary>
    private WordDocument mDocument;
    /// <summary>
    /// Reassigned for each style that is added, so it ends up holding only the last one; later code
    /// refers to the styles by their names instead.
    /// </summary>
    private IWParagraphStyle style;
    /// <summary>
    /// Full path of the intermediate .docx; the file name is fixed, so each run overwrites the
    /// previous temporary file.
    /// </summary>
    string tempFileWord;
    /// <summary>
    /// Destination PDF path, used both for writing and for the existence check that decides
    /// WriteWordFile's result.
    /// </summary>
    string pdfName;

   

    /// <summary>
    /// Only computes paths; no file or document is created until WriteWordFile is called, and
    /// mpdfName is stored exactly as given.
    /// </summary>
    public SupplySchedule(string mpdfName)
    {
        string mFilePath = "";

        // Because the file name joined to this folder is constant, two instances writing at the
        // same time would target the same .docx.
        mFilePath = Globals.GetTemporaryFolder().FullName;

        tempFileWord = Path.Combine(mFilePath, "tempSupply.docx");
        pdfName = mpdfName;
        
        

        
    }

    /// <summary>
    /// Creates the document, fills it through the builders, saves the .docx, converts the in-memory
    /// document to PDF and writes it to pdfName. Any exception in this method is passed to
    /// Globals.HandleException rather than rethrown, so the caller learns the outcome only from the
    /// returned flag.
    /// </summary>
    public async Task<bool> WriteWordFile()
    {

        
        try
        {
            //A new document is created.
            mDocument = new WordDocument();

            // FileMode.Create truncates an existing file or creates a new one; the stream is
            // opened before any content is built, so an unwritable path fails here and jumps
            // straight to the catch.
            FileStream mSaveFileStream = new FileStream(tempFileWord, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);

            // Only one section is ever added, so each builder's foreach over Sections runs exactly
            // once.
            WSection section = mDocument.AddSection() as WSection;
            // DocIO margins are in points; top and left get 20, bottom and right get 10.
            section.PageSetup.Margins.Top = 20;
            section.PageSetup.Margins.Bottom = 10;
            section.PageSetup.Margins.Left = 20;
            section.PageSetup.Margins.Right = 10;

            //Add Paragraph style 

            style = mDocument.AddParagraphStyle("Custom_Style");
            // Custom_Style is applied to the page-number paragraph in the header, so it must exist
            // before PrintHeader runs.
            style.CharacterFormat.FontName = "Arial";
            style.CharacterFormat.FontSize = 10f;
            style.CharacterFormat.FontNameBidi = "Arial";
            style.CharacterFormat.FontSizeBidi = 10f;

            // Table_Hed is applied to the three right-hand column headings of the quantities
            // table, which are added as HTML.
            style = mDocument.AddParagraphStyle("Table_Hed");
            style.CharacterFormat.FontName = "Arial";
            style.CharacterFormat.FontSize = 10f;
            style.CharacterFormat.FontNameBidi = "Arial";
            style.CharacterFormat.FontSizeBidi = 10f;
            style.CharacterFormat.TextColor = Color.Black;
            style.CharacterFormat.Bold = true;

            // Table_Hed2 is applied to the components heading above the quantities table.
            style = mDocument.AddParagraphStyle("Table_Hed2");
            style.CharacterFormat.FontName = "Arial";
            style.CharacterFormat.FontSize = 11f;
            style.CharacterFormat.FontNameBidi = "Arial";
            style.CharacterFormat.FontSizeBidi = 11f;
            style.CharacterFormat.TextColor = Color.Black;
            style.CharacterFormat.Bold = true;



            // The header lives in the section's header area, so its position in this sequence does
            // not move body content; the three body builders append in order: title, project
            // details, then quantities.
            PrintHeader();

            SupplyText1();

            ProjcDtl();

            SupplyTable1();         


            

            // The .docx is written from the same object that is then converted, so the PDF does
            // not depend on reading the saved file back.
            mDocument.Save(mSaveFileStream, FormatType.Docx);
            DocIORenderer renderer = new DocIORenderer();
            PdfDocument pdfDocument = renderer.ConvertToPDF(mDocument);
            // The PdfDocument returned by the conversion is kept and saved after the renderer and
            // Word document are disposed.
            renderer.Dispose();
            mDocument.Dispose();

            // Created or truncated like the .docx stream; the PDF bytes are written only after the
            // whole conversion has finished.
            FileStream mPDFFileStream = new FileStream(pdfName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
            pdfDocument.Save(mPDFFileStream);
            pdfDocument.Close();

            mPDFFileStream.Close();

            //close the document
            mDocument.Close();

            mSaveFileStream.Close();

            
        }
        catch (Exception e)
        {
             // The message always names the temporary .docx path, even when the failure happened
             // while converting or writing the PDF.
             Globals.HandleException(e, "There was an error processing file '" + tempFileWord + "' \r\n");
        }

        // The result depends only on whether a file exists at pdfName at this point, not on
        // whether every step of the try block completed.
        if (File.Exists(pdfName)) return true;

        return false;



    }

    /// <summary>
    /// Fills the section header with a borderless two-cell image row, a horizontal rule, the print
    /// date, and a "Page X of Y" line, followed by blank spacing paragraphs. Its catch block is
    /// empty, so any failure leaves a partly built header with no report, and WriteWordFile
    /// continues with the body.
    /// </summary>
    private void PrintHeader()
    {
        try
        {
            foreach (IWSection section in mDocument.Sections)
            {
                // The analysis country is cast to int because GetImageBytes takes it as a number
                // alongside the image key.
                int iCountry = (int)Globals.CurrentJobElement.CurrentAnalysis.Country;
                // Both image keys are read from the current analysis via GetString, and the
                // resulting byte arrays are appended as pictures in the two header cells.
                byte[] imageStream = CALSAVIKImagery.GetImageBytes(Globals.CurrentJobElement.CurrentAnalysis.GetString("LOGO", solsaFen.calsavikEnumUserContext.IUSED), iCountry, false);
                byte[] chhimageStream = CALSAVIKImagery.GetImageBytes(Globals.CurrentJobElement.CurrentAnalysis.GetString("CHHIMAGE", solsaFen.calsavikEnumUserContext.IUSED), iCountry, false);

                IWTable HeaderTable = section.HeadersFooters.Header.AddTable();
                HeaderTable.TableFormat.Borders.BorderType = BorderStyle.None;


                // One row with two columns: the first image goes in the left cell and the second
                // image in the right cell.
                HeaderTable.ResetCells(1, 2);

                //Write logo image
                WTableCell cell = HeaderTable.Rows[0].Cells[0];
                IWParagraph paragraph = cell.AddParagraph();

                IWPicture picture = paragraph.AppendPicture(imageStream);
                // DocIO scale values are percentages, so both pictures are drawn at 160 per cent
                // of their natural size.
                picture.HeightScale = 160;
                picture.WidthScale = 160;
                paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
                picture.VerticalAlignment = ShapeVerticalAlignment.Bottom;
                cell.Paragraphs.Add(paragraph);
                
               //write calsavik image
                cell = HeaderTable.Rows[0].Cells[1];
                paragraph = cell.AddParagraph();

                IWPicture picture1 = paragraph.AppendPicture(chhimageStream);
                picture1.HeightScale = 160;
                picture1.WidthScale = 160;
                paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Right;
                picture1.VerticalAlignment = ShapeVerticalAlignment.Bottom;
                cell.Paragraphs.Add(paragraph);



                //Adding empty paragraph
                paragraph = section.HeadersFooters.Header.AddParagraph();

                

               
                paragraph = section.HeadersFooters.Header.AddParagraph();
                // The line is as wide as the page's client width (page width minus left and right
                // margins) and 2 points high, so it spans exactly between the margins.
                paragraph.AppendShape(AutoShapeType.HorizontalLine, section.PageSetup.ClientWidth, 2);

                //Printing date  
                paragraph = section.HeadersFooters.Header.AddParagraph();
                paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Right;

                // DateTime.Now is local time at generation, formatted as two-digit day, two-digit
                // month and four-digit year separated by slashes.
                IWTextRange Text1 = paragraph.AppendText("Date Printed: " + DateTime.Now.ToString("dd/MM/yyyy"));
                Text1.CharacterFormat.FontSize = 10f;
                Text1.CharacterFormat.FontName = "Arial";

                paragraph = section.HeadersFooters.Header.AddParagraph();
                paragraph.BreakCharacterFormat.FontName = "Arial";
                paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Right;

                paragraph.AppendText("Page ");
                // PAGE and NUMPAGES are fields evaluated at render time, so each PDF page shows
                // its own number and the total count.
                paragraph.AppendField("Page ", FieldType.FieldPage);
                paragraph.AppendText("of ");
                paragraph.AppendField("NumPages", FieldType.FieldNumPages);
                // Applied after the text and fields have been appended; the explicit Arial break
                // format set above stays on the paragraph mark.
                paragraph.ApplyStyle("Custom_Style");
                // These trailing paragraphs add vertical space between the header block and the
                // body on every page.
                paragraph = section.HeadersFooters.Header.AddParagraph();

                //Adding empty paragraph
                paragraph = section.HeadersFooters.Header.AddParagraph();

                
                

            }
        }
        catch (Exception)
        {


        }

    }

    /// <summary>
    /// Adds a bold "Project details:" heading and a four-row, two-column table of label and value
    /// pairs taken from the current job. The outer table border is single, inner cell borders are
    /// removed, and row backgrounds alternate. Exceptions go to Globals.HandleException and leave
    /// whatever was already appended in place.
    /// </summary>
    private void ProjcDtl()
    {
        try
        {
            foreach (IWSection section in mDocument.Sections)
            {
                //Add Paragraph 
                IWParagraph paragraph = section.AddParagraph();
                var range = paragraph.AppendText("  Project details:");
                range.CharacterFormat.Bold = true;
                range.CharacterFormat.FontSize = 10f;
                range.CharacterFormat.FontName = "Arial";
                paragraph.BreakCharacterFormat.FontNameBidi = "Arial";
                paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
                paragraph.ParagraphFormat.AfterSpacing = 5;
                paragraph.ParagraphFormat.BeforeSpacing = 15;

                
                //Add a table.

                IWTable table = section.AddTable();

                //specify row count and column count
                table.ResetCells(4, 2);
                // With IsBreakAcrossPages false, a row is not split over a page boundary.
                table.TableFormat.IsBreakAcrossPages = false;

                

                //set the border style of cells
                table.TableFormat.Borders.BorderType = BorderStyle.Cleared;

                // AtLeast makes 20 points a minimum, so rows grow when a value such as a long
                // address wraps.
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    table.Rows[i].Height = 20;
                    table.Rows[i].HeightType = TableRowHeightType.AtLeast;

                    for (int j = 0; j < 2; j++)
                    {

                        //Fill the table cells

                        WTableCell cell = table.Rows[i].Cells[j];

                        // Cell borders are first cleared and then set to None, so no inner grid
                        // lines are drawn; only the outer table border set further down remains
                        // visible.
                        cell.CellFormat.Borders.BorderType = BorderStyle.Cleared;

                        cell.CellFormat.VerticalAlignment = Syncfusion.DocIO.DLS.VerticalAlignment.Top;



                        cell.CellFormat.Borders.BorderType = BorderStyle.None;



                    }
                }

                //Project Details section

                 

                WTableCell left1 = table.Rows[0].Cells[0];
                paragraph = left1.AddParagraph();
                var text1 = paragraph.AppendText("Site Address:");
                text1.CharacterFormat.FontSize = 10f;
                text1.CharacterFormat.FontName = "Arial";
                text1.CharacterFormat.Bold = true;
                // Labels take 45 per cent and values 55 per cent of the table width; for example,
                // a 500-point table gives 225 and 275.
                left1.Width = 0.45f * table.Width;



                paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;

                WTableCell right1 = table.Rows[0].Cells[1];
                right1.Width = 0.55f * table.Width;
                paragraph = right1.AddParagraph();
                // The site address is the only value written at 12 points; every other cell in
                // this table uses 10.
                var rtext1 = paragraph.AppendText(Globals.CurrentJobElement.CurrentJob.FullProjectAddress());
                rtext1.CharacterFormat.FontSize = 12f;
                rtext1.CharacterFormat.FontName = "Arial";
                rtext1.CharacterFormat.Bold = false;
                paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;




                //Row 2

                WTableCell left2 = table.Rows[1].Cells[0];
                left2.Width = 0.45f * table.Width;
                paragraph = left2.AddParagraph();
                var text2 = paragraph.AppendText("Project Reference:");
                text2.CharacterFormat.FontSize = 10f;
                text2.CharacterFormat.FontName = "Arial";
                text2.CharacterFormat.Bold = true;
                paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;


                WTableCell right2 = table.Rows[1].Cells[1];
                right2.Width = 0.55f * table.Width;
                paragraph = right2.AddParagraph();
                var rtext2 = paragraph.AppendText(Globals.CurrentJobElement.CurrentJob.ProjectReference);
                rtext2.CharacterFormat.FontSize = 10f;
                rtext2.CharacterFormat.FontName = "Arial";
                rtext2.CharacterFormat.Bold = false;
                paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;



                //Row 3

                WTableCell left3 = table.Rows[2].Cells[0];
                left3.Width = 0.45f * table.Width;
                paragraph = left3.AddParagraph();
                var text3 = paragraph.AppendText("Merchant Reference No:");
                text3.CharacterFormat.FontSize = 10f;
                text3.CharacterFormat.FontName = "Arial";
                text3.CharacterFormat.Bold = true;
                paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;


                WTableCell right3 = table.Rows[2].Cells[1];
                right3.Width = 0.55f * table.Width;
                paragraph = right3.AddParagraph();
                // The label reads "Merchant Reference No:", while the value comes from the job's
                // SpecifierBusiness property.
                var rtext3 = paragraph.AppendText(Globals.CurrentJobElement.CurrentJob.SpecifierBusiness);
                rtext3.CharacterFormat.FontSize = 10f;
                rtext3.CharacterFormat.FontName = "Arial";
                rtext3.CharacterFormat.Bold = false;



                paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;



                //Row 4

                WTableCell left4 = table.Rows[3].Cells[0];
                left4.Width = 0.45f * table.Width;
                paragraph = left4.AddParagraph();
                var text4 = paragraph.AppendText("Project");
                text4.CharacterFormat.FontSize = 10f;
                text4.CharacterFormat.FontName = "Arial";
                text4.CharacterFormat.Bold = true;
                paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;


                WTableCell right4 = table.Rows[3].Cells[1];
                right4.Width = 0.55f * table.Width;
                paragraph = right4.AddParagraph();
                var rtext4 = paragraph.AppendText(Globals.CurrentJobElement.CurrentJob.ProjectName);
                rtext4.CharacterFormat.FontSize = 10f;
                rtext4.CharacterFormat.FontName = "Arial";
                rtext4.CharacterFormat.Bold = false;
                paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;


                

                // The outer border is set after the cell loop, so only the four outside edges get
                // a single line and the interior stays borderless.
                table.TableFormat.Borders.Left.BorderType = BorderStyle.Single;
                table.TableFormat.Borders.Right.BorderType = BorderStyle.Single;
                table.TableFormat.Borders.Top.BorderType = BorderStyle.Single;
                table.TableFormat.Borders.Bottom.BorderType = BorderStyle.Single;

                // Even row indices are white and odd ones are light grey, so rows 0 and 2 are
                // white and rows 1 and 3 are grey.
                for (int row = 0; row < table.Rows.Count; row++)
                {
                    //Gets the table row.
                    WTableRow tableRow = table.Rows[row];

                    //Design alternative row format in a table.
                    //Add alternate row Color 
                    if (row % 2 == 0)
                    {
                        tableRow.RowFormat.BackColor = Color.White;
                    }
                    else
                    {
                        tableRow.RowFormat.BackColor = Color.LightGray;
                    }
                }

            }
        }
        catch (Exception e)
        {
            Globals.HandleException(e, "Error");
        }

    }




    /// <summary>
    /// Appends the centred, bold, 14-point "Quantities Schedule" title with 10 points of space
    /// after it. It runs before ProjcDtl so the title sits above the project details.
    /// </summary>
    private void SupplyText1()
    {
        try
        {
            foreach (IWSection section in mDocument.Sections)
            {


                //Plain text: Initializing paragraph format


                
                IWParagraph paragraph = section.AddParagraph();
                paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
                //Appending Text

                IWTextRange range = paragraph.AppendText("Quantities Schedule");
                range.CharacterFormat.FontSize = 14f;
                range.CharacterFormat.FontName = "Arial";
                range.CharacterFormat.Bold = true;
                range.CharacterFormat.BoldBidi = true;
                range.CharacterFormat.FontNameBidi = "Arial";
                paragraph.ParagraphFormat.AfterSpacing = 10;


                
     
                
            }
        }
        catch (Exception ex)
        {
            Globals.HandleException(ex, "Error");
        }


    }


    /// <summary>
    /// Collects designed and non-designed members that have a non-null Quantities collection, sizes
    /// one six-column table to fit every quantity plus a header row, writes the headers, and then
    /// fills one row per quantity, designed members first. The row index rw runs continuously
    /// across both member lists.
    /// </summary>
    private void SupplyTable1()
    {
        try
        {
            // The custom format rounds lengths to one decimal and keeps at least one integer
            // digit, for example 12.36 becomes "12.4" and 0.5 becomes "0.5".
            string index0 = "##0.0";
            List<designIT7.Models.MemberDetail> memList = new List<designIT7.Models.MemberDetail>();
            List<designIT7.Models.MemberDetail> memList1 = new List<designIT7.Models.MemberDetail>();

            // Starts at 1 for the header row, then grows by each qualifying member's quantity
            // count; for example, designed members with 3 and 2 quantities plus one non-designed
            // member with 1 give 1+3+2+1 = 7 rows, header at index 0 and data at 1 to 6.
            int rows = 1;

            foreach (calsavikCS_MemberBase memberBase in Globals.CurrentJobElement.CurrentJob.Members)
            {
                designIT7.Models.MemberDetail mDet = new Models.MemberDetail(memberBase);

                // Members with null Quantities are left out of the list entirely, while a member
                // with an empty collection is kept but adds no rows.
                if (memberBase.Quantities != null)
                {
                    // The table is sized from memberBase.Quantities, while the fill loops read
                    // ReferenceMember or RefForNonMem; those counts must match, or Rows[rw] either
                    // goes out of range or leaves trailing rows empty.
                    rows += memberBase.Quantities.Count();
                    
                    memList.Add(mDet);
                }
            }

            // NonDesignedMembers is null-checked before use, while the Members collection above is
            // iterated without such a check.
            if (Globals.CurrentJobElement.CurrentJob.NonDesignedMembers != null)
            {
                foreach (var memberBase in Globals.CurrentJobElement.CurrentJob.NonDesignedMembers)
                {
                    designIT7.Models.MemberDetail mDet = new Models.MemberDetail(memberBase);

                    if (memberBase.Quantities != null)
                    {
                        rows += memberBase.Quantities.Count();
                        
                        memList1.Add(mDet);
                    }
                }
            }

            foreach (IWSection section in mDocument.Sections)
            {
                // An empty paragraph separates the project details table from the components
                // heading.
                section.AddParagraph();

                //Plain text: Initializing paragraph format

                IWParagraph paragraph1 = section.AddParagraph();
                paragraph1.ApplyStyle("Table_Hed2");
                // The heading is added as HTML after the Table_Hed2 style is applied, so it takes
                // that bold 11-point Arial style.
                paragraph1.AppendHTML("    LVL components ");
                paragraph1.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
                paragraph1.ParagraphFormat.BeforeSpacing = 5;
                paragraph1.ParagraphFormat.AfterSpacing = 5;

                //Adding Table

                //Add a table.
                IWTable table = section.AddTable();

                //specify row count and column count
                table.ResetCells(rows, 6);
                // The table was just sized to rows × 6 cells; rows are kept whole when the table
                // crosses a page.
                table.TableFormat.IsBreakAcrossPages = false;


                for (int i = 0; i < table.Rows.Count; i++)
                    for (int j = 0; j < 6; j++)
                    {

                        // Every row, including the header, gets a minimum height of 50 points that
                        // can grow with content, and every cell is vertically centred.
                        table.Rows[i].Height = 50;    

                        WTableCell cell = table.Rows[i].Cells[j];
                        table.Rows[i].HeightType = TableRowHeightType.AtLeast;

                        //Fill the table cells
                        cell.CellFormat.VerticalAlignment = Syncfusion.DocIO.DLS.VerticalAlignment.Middle;

                    }

                float[] tabSec = new float[6];
                // These are percentages of the table width; they total 95, so the six columns
                // together span 95 per cent of it.
                float[] colsWidths = new float[] { 10, 20, 15, 15, 15, 20 };
                int k = 0;
                foreach (var wtab in colsWidths)
                {
                    // For example, with a 500-point table the widths are 50, 100, 75, 75, 75 and
                    // 100 points.
                    float currWidth = (wtab / 100f) * table.Width;
                    tabSec[k++] = currWidth;
                }

                //Column headers

                WTableCell col00 = table.Rows[0].Cells[0];
                // The first three headings are plain text formatted directly, while the last three
                // use the Table_Hed style with HTML content.
                col00.Width = tabSec[0];
                IWParagraph paragraph = col00.AddParagraph();
                IWTextRange colRange = paragraph.AppendText("Label");
                colRange.CharacterFormat.FontSize = 10f;
                colRange.CharacterFormat.FontName = "Arial";
                colRange.CharacterFormat.Bold = true;
                colRange.CharacterFormat.TextColor = Color.Black;
                paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;


                //Column 1
                WTableCell col01 = table.Rows[0].Cells[1];
                col01.Width = tabSec[1];
                paragraph = col01.AddParagraph();
                colRange = paragraph.AppendText(" Member Size");
                colRange.CharacterFormat.FontSize = 10f;
                colRange.CharacterFormat.FontName = "Arial";
                colRange.CharacterFormat.Bold = true;
                colRange.CharacterFormat.TextColor = Color.Black;
                paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;


                //Column 2 

                WTableCell col02 = table.Rows[0].Cells[2];
                col02.Width = tabSec[2];
                paragraph = col02.AddParagraph();
                colRange = paragraph.AppendText("Product");
                colRange.CharacterFormat.FontSize = 10f;
                colRange.CharacterFormat.FontName = "Arial";
                colRange.CharacterFormat.Bold = true;
                colRange.CharacterFormat.TextColor = Color.Black;
                paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;


                //Column 3

                WTableCell col03 = table.Rows[0].Cells[3];
                col03.Width = tabSec[3];
                paragraph = col03.AddParagraph();

                paragraph.BreakCharacterFormat.FontName = "Arial";
                paragraph.BreakCharacterFormat.Bold = true;
                paragraph.BreakCharacterFormat.FontSize = 10f;

                // The style is applied before the HTML is appended so the inserted text picks up
                // its bold 10-point Arial format.
                paragraph.ApplyStyle("Table_Hed");
                paragraph.AppendHTML("Minimum Treatment");
                paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;


                //Column 4          
                WTableCell col04 = table.Rows[0].Cells[4];
                col04.Width = tabSec[4];
                paragraph = col04.AddParagraph();
                paragraph.BreakCharacterFormat.FontName = "Arial";
                paragraph.BreakCharacterFormat.Bold = true;
                paragraph.BreakCharacterFormat.FontSize = 10f;
                paragraph.ApplyStyle("Table_Hed");

                paragraph.AppendHTML("Number of");
                paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;


                //Column 5

                WTableCell col05 = table.Rows[0].Cells[5];
                col05.Width = tabSec[5];
                paragraph = col05.AddParagraph();
                paragraph.BreakCharacterFormat.FontName = "Arial";
                paragraph.BreakCharacterFormat.Bold = true;
                paragraph.BreakCharacterFormat.FontSize = 10f;

                paragraph.ApplyStyle("Table_Hed");

                paragraph.AppendHTML("Length (m)");

                paragraph.BreakCharacterFormat.FontName = "Arial";
                paragraph.BreakCharacterFormat.Bold = true;
                paragraph.BreakCharacterFormat.FontSize = 10f;

                

                paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;





                //Adding some values to the cell and formatting paragraph.

                int rw = 1;
                
                // Data starts at row 1, directly below the header; each quantity of a designed
                // member writes one complete row.
                foreach (designIT7.Models.MemberDetail mDet in memList)
                {
                    // This check repeats the filter used when building memList and guards the
                    // inner loop against a null collection.
                    if (mDet.ReferenceMember.Quantities != null)
                    {
                        foreach (calsavikCS_MemberQuantity q in mDet.ReferenceMember.Quantities)
                        {
                            // Each data cell gets the same width as its header cell so that column
                            // widths stay consistent down the table.
                            WTableCell tc1 = table.Rows[rw].Cells[0];
                            tc1.Width = tabSec[0];
                            paragraph = tc1.AddParagraph();
                            IWTextRange tr1 = paragraph.AppendText(mDet.MemberCode);
                            tr1.CharacterFormat.FontSize = 10f;
                            tr1.CharacterFormat.FontName = "Arial";
                            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                            //Column 1
                            WTableCell tc2 = table.Rows[rw].Cells[1];
                            tc2.Width = tabSec[1];
                            paragraph = tc2.AddParagraph();
                            // ProductAndSection() is called once for the section id and again for
                            // the product description on every quantity row.
                            IWTextRange tr2 = paragraph.AppendText(mDet.ReferenceMember.ProductAndSection().SectionId);
                            tr2.CharacterFormat.FontSize = 10f;
                            tr2.CharacterFormat.FontName = "Arial";
                            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                            //Column 2 

                            WTableCell tc3 = table.Rows[rw].Cells[2];
                            tc3.Width = tabSec[2];
                            paragraph = tc3.AddParagraph();
                            IWTextRange tr3 = paragraph.AppendText(mDet.ReferenceMember.ProductAndSection().Product.ProductDescription);
                            tr3.CharacterFormat.FontSize = 10f;
                            tr3.CharacterFormat.FontName = "Arial";
                            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                            //Column 3
                            WTableCell tc4 = table.Rows[rw].Cells[3];
                            tc4.Width = tabSec[3];
                            paragraph = tc4.AddParagraph();
                            // Treatment, count and length come from each individual quantity,
                            // while label, size and product repeat the member's values on every
                            // one of its rows.
                            IWTextRange tr4 = paragraph.AppendText(q.Treatment);
                            tr4.CharacterFormat.FontSize = 10f;
                            tr4.CharacterFormat.FontName = "Arial";
                            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                            //Column 4          
                            WTableCell tc5 = table.Rows[rw].Cells[4];
                            tc5.Width = tabSec[4];
                            paragraph = tc5.AddParagraph();
                            // NumberOff uses default formatting, unlike the length column, which
                            // uses the one-decimal format.
                            IWTextRange tr5 = paragraph.AppendText(q.NumberOff.ToString());
                            tr5.CharacterFormat.FontSize = 10f;
                            tr5.CharacterFormat.FontName = "Arial";
                            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                            //Column 5
                            WTableCell tc6 = table.Rows[rw].Cells[5];
                            tc6.Width = tabSec[5];
                            paragraph = tc6.AddParagraph();
                            // Formatted with the one-decimal pattern set at the start of the
                            // method.
                            IWTextRange tr6 = paragraph.AppendText(q.Length.ToString(index0));
                            tr6.CharacterFormat.FontSize = 10f;
                            tr6.CharacterFormat.FontName = "Arial";
                            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                            // Advances to the next free row; after this loop finishes, rw points
                            // at the first row available for the non-designed members.
                            rw++;


                        }
                    }


                    
                }



                //----------------------------------------------

                foreach (designIT7.Models.MemberDetail mDet in memList1)
                {
                    // Non-designed members read their quantities and product through RefForNonMem
                    // rather than ReferenceMember, but fill the same six columns.
                    if (mDet.RefForNonMem.Quantities != null)
                    {

                        foreach (calsavikCS_MemberQuantity q in mDet.RefForNonMem.Quantities)
                        {
                            WTableCell tc1 = table.Rows[rw].Cells[0];
                            tc1.Width = tabSec[0];
                            paragraph = tc1.AddParagraph();
                            IWTextRange tr1 = paragraph.AppendText(mDet.MemberCode);
                            tr1.CharacterFormat.FontSize = 10f;
                            tr1.CharacterFormat.FontName = "Arial";

                            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                            //Column 1
                            WTableCell tc2 = table.Rows[rw].Cells[1];
                            tc2.Width = tabSec[1];
                            paragraph = tc2.AddParagraph();
                            IWTextRange tr2 = paragraph.AppendText(mDet.RefForNonMem.ProductAndSection().SectionId);
                            tr2.CharacterFormat.FontSize = 10f;
                            tr2.CharacterFormat.FontName = "Arial";
                            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                            //Column 2 

                            WTableCell tc3 = table.Rows[rw].Cells[2];
                            tc3.Width = tabSec[2];
                            paragraph = tc3.AddParagraph();
                            IWTextRange tr3 = paragraph.AppendText(mDet.RefForNonMem.ProductAndSection().Product.ProductDescription);
                            tr3.CharacterFormat.FontSize = 10f;
                            tr3.CharacterFormat.FontName = "Arial";
                            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                            //Column 3
                            WTableCell tc4 = table.Rows[rw].Cells[3];
                            tc4.Width = tabSec[3];
                            paragraph = tc4.AddParagraph();
                            IWTextRange tr4 = paragraph.AppendText(q.Treatment);
                            tr4.CharacterFormat.FontSize = 10f;
                            tr4.CharacterFormat.FontName = "Arial";
                            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                            //Column 4          
                            WTableCell tc5 = table.Rows[rw].Cells[4];
                            tc5.Width = tabSec[4];
                            paragraph = tc5.AddParagraph();
                            IWTextRange tr5 = paragraph.AppendText(q.NumberOff.ToString());
                            tr5.CharacterFormat.FontSize = 10f;
                            tr5.CharacterFormat.FontName = "Arial";
                            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                            //Column 5
                            WTableCell tc6 = table.Rows[rw].Cells[5];
                            tc6.Width = tabSec[5];
                            paragraph = tc6.AddParagraph();
                            IWTextRange tr6 = paragraph.AppendText(q.Length.ToString(index0));
                            tr6.CharacterFormat.FontSize = 10f;
                            tr6.CharacterFormat.FontName = "Arial";
                            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                            // After the last non-designed quantity, rw should equal the rows total
                            // computed earlier if both sets of counts matched.
                            rw++;


                        }

                    }
                }

            }
        }
        catch (Exception e)
        {
            // A failure here is reported, but rows already written stay in the document and
            // WriteWordFile still saves and converts it.
            Globals.HandleException(e, "Error");
        }


    }
}
