/*
 * Builds an environmental impact report for the current job as a Word document with Syncfusion
 * DocIO, then converts it to a PDF at a path the caller supplies. WriteWordFile is the single
 * entry point: it creates the document and its named paragraph styles, then runs the section
 * builders in a fixed order (timber check, header, project details, introductory text, GWP table,
 * notes). It saves a .docx copy to a temporary file and renders the PDF from the in-memory
 * document. The builders share the mDocument and mTimberExists fields, and each reads job data
 * from Globals.CurrentJobElement. The GWP table groups member quantities by section text and
 * treatment, converts lineal metres to cubic metres and multiplies by per-product factors to fill
 * the rows and the project totals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Syncfusion.DocIO.DLS;
using Microsoft.Maui.Graphics;
using Syncfusion.DocIO;
using Syncfusion.Pdf.Grid;
using Syncfusion.DocIORenderer;
using Syncfusion.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;
using solsaFen;
using System.Web;
using solsaFen.Interfaces;
using solsaFen.Members;
using designIT7.Models;
using Microsoft.Maui.Controls;
using HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment;

namespace designIT7.Views;

/// <summary>
/// Holds per-report state in fields, so an instance serves one report run at a time. mTimberExists
/// is only ever set to true, never cleared, so reusing an instance after a job with timber keeps
/// the timber wording for later jobs.
/// </summary>
public class Environmental_PDF {

    /// <summary>
    /// One row of the GWP table: the lineal metres summed for every quantity that shares the same
    /// product-and-section text and treatment.
    /// </summary>
    private class SummaryObject {

        /// <summary>
        /// Taken from the first member that creates the group; later members with the same key only
        /// add metres and never replace it.
        /// </summary>
        public calsavikCS_ProductAndSection pds;
        /// <summary>
        /// Reassigned on every merge, but the treatment is part of the dictionary key, so the value
        /// stays the same.
        /// </summary>
        public string Treatment;
        /// <summary>
        /// Running total in metres. For designed members each quantity is first multiplied by the
        /// section count; non-designed quantities are added as they are.
        /// </summary>
        public double linealMetres;
    }

    /// <summary>
    /// Set by CheckForTimber. EISText1 reads it to add a supply-site sentence, and EISText2 reads
    /// it to add a second reference line.
    /// </summary>
    private bool mTimberExists;
    /// <summary>
    /// Created in WriteWordFile. Every builder method dereferences it without a check, so they only
    /// work when called from there.
    /// </summary>
    private WordDocument mDocument;
    /// <summary>
    /// Holds whichever paragraph style was added last, and is only used while the styles are being
    /// set up. The rest of the code looks styles up by their string names, so those names must
    /// match the ones added here.
    /// </summary>
    private IWParagraphStyle style;
    /// <summary>
    /// Path of the intermediate .docx in the application's temporary folder.
    /// </summary>
    private string tempFileWord;
    /// <summary>
    /// Full path of the PDF to write. Its existence after the run decides WriteWordFile's result.
    /// </summary>
    private string pdfName;

    /// <summary>
    /// Only resolves paths; nothing is written until WriteWordFile runs.
    /// </summary>
    public Environmental_PDF(string pdfN) {

        string sTempFolder = "";
        sTempFolder = Globals.GetTemporaryFolder().FullName;
        // The file name is fixed, so every report run reuses and overwrites this same temp.docx.
        tempFileWord = Path.Combine(sTempFolder, "temp.docx");
        pdfName = pdfN;
    }

    /// <summary>
    /// Runs synchronously and wraps its result in a completed Task. Exceptions are passed to
    /// Globals.HandleException instead of being thrown to the caller. The returned flag is true
    /// when a file is present at pdfName after the attempt.
    /// </summary>
    public Task<bool> WriteWordFile() {

        try {

            mDocument = new WordDocument();

            // FileMode.Create truncates any earlier temp.docx. The stream stays open until after
            // the PDF is saved.
            FileStream fs = new FileStream(tempFileWord, FileMode.Create, FileAccess.ReadWrite);

            // The document has exactly one section. Each builder loops over Sections, so each
            // builder's content is added once. Margins are in points.
            WSection section = mDocument.AddSection() as WSection;
            section.PageSetup.Margins.Top = 20;
            section.PageSetup.Margins.Bottom = 10;
            section.PageSetup.Margins.Left = 20;
            section.PageSetup.Margins.Right = 10;


            // Body-text style: 10 pt Arial for both normal and bidirectional text. Paragraphs and
            // the page-number line apply it by name.
            style = mDocument.AddParagraphStyle("Custom_Style");
            style.CharacterFormat.FontName = "Arial";
            style.CharacterFormat.FontSize = 10f;
            style.CharacterFormat.FontNameBidi = "Arial";
            style.CharacterFormat.FontSizeBidi = 10f;

            //Add a paragraph style
            style = mDocument.AddParagraphStyle("Table_Hed");
            // Table_Hed gives white bold text for the HTML-built header cells of the GWP table. It
            // is readable only because EISTable1 later shades row 0 light steel blue.
            style.CharacterFormat.FontName = "Arial";
            style.CharacterFormat.FontSize = 10f;
            style.CharacterFormat.FontNameBidi = "Arial";
            style.CharacterFormat.FontSizeBidi = 10f;
            style.CharacterFormat.TextColor = Syncfusion.Drawing.Color.White;
            style.CharacterFormat.Bold = true;

            //Add a paragraph style
            style = mDocument.AddParagraphStyle("Table_Hed2");
            // Table_Hed2 is black bold text, used for the caption paragraph above the GWP table.
            style.CharacterFormat.FontName = "Arial";
            style.CharacterFormat.FontSize = 10f;
            style.CharacterFormat.FontNameBidi = "Arial";
            style.CharacterFormat.FontSizeBidi = 10f;
            style.CharacterFormat.TextColor = Syncfusion.Drawing.Color.Black;
            style.CharacterFormat.Bold = true;

            // The order is required: CheckForTimber must run before EISText1 and EISText2 read
            // mTimberExists, and the header and title go in before the body so they come first.
            CheckForTimber();
            PrintHeader();
            EISProjcDtl();
            EISText1();
            EISTable1();
            EISText2();
            // Saves the Word copy to temp.docx. The PDF below is rendered from the in-memory
            // document, not from this file.
            mDocument.Save(fs, FormatType.Word2010);

            // The renderer lays out the DocIO document, including the header's page fields, and
            // produces a Syncfusion PdfDocument.
            DocIORenderer render = new DocIORenderer();

            PdfDocument pdfDocument = render.ConvertToPDF(mDocument);

            render.Dispose();
            mDocument.Dispose();

            // FileMode.Create replaces any existing file at pdfName.
            FileStream pdfFileStream = new FileStream(pdfName, FileMode.Create, FileAccess.ReadWrite);
            pdfDocument.Save(pdfFileStream);
            pdfDocument.Close();
            pdfFileStream.Close();

            mDocument.Close();
            fs.Close();

        } catch (Exception err) {
            // The message names the temp .docx path, even when the failure happens in the PDF
            // stage or in the output stream.
            Globals.HandleException(err, "There was an error processing file '" + tempFileWord + "' " + "\r\n");
        }

        // Only checks whether a file exists at pdfName, so a PDF left by an earlier run at the
        // same path also yields true.
        if (File.Exists(pdfName)) {
            return Task.FromResult<Boolean>(true);
        } else {
            return Task.FromResult<Boolean>(false);
        }
    }

    /// <summary>
    /// Sets mTimberExists when any designed or non-designed member's product has the Timber
    /// material category. A null list is skipped, and the loop keeps scanning after a match.
    /// </summary>
    private void CheckForTimber() {

        if (Globals.CurrentJobElement.CurrentJob.Members != null) {

            foreach (calsavikCS_MemberBase mem in Globals.CurrentJobElement.CurrentJob.Members) {

                if (mem.ProductAndSection().Product.MaterialCategory == calsavikEnumMaterialCategory.Timber) {
                    this.mTimberExists = true;
                }
            }
        }

        if (Globals.CurrentJobElement.CurrentJob.NonDesignedMembers != null) {

            foreach (calsavikCS_Member mem in Globals.CurrentJobElement.CurrentJob.NonDesignedMembers) {

                if (mem.ProductAndSection().Product.MaterialCategory == calsavikEnumMaterialCategory.Timber) {
                    this.mTimberExists = true;
                }
            }
        }
    }

    /// <summary>
    /// Fills the page header of each section: a two-cell image row, a horizontal rule, the print
    /// date and a "Page X of Y" line. Because it lives in the section header, the renderer repeats
    /// it on every PDF page.
    /// </summary>
    private void PrintHeader() {

        // Unlike the other builders, any exception here is swallowed without a report. The header
        // may then be partly built, and the rest of the document is still produced.
        try {

            foreach (WSection section in mDocument.Sections) {
                
                // The analysis country enum is passed as its integer value to the image lookup.
                int intCountry = (int)Globals.CurrentJobElement.CurrentAnalysis.Country;
                
                // The image names are read from the analysis settings under the supplier
                // preference key. They are then resolved to bytes together with the country.
                byte[] imageData = CALSAVIKImagery.GetImageBytes(Globals.CurrentJobElement.CurrentAnalysis.GetString("LOGO", designIT7.Helpers.DITSettings.SupplierPreferenceEnum), intCountry, false);
                byte[] imageData2 = CALSAVIKImagery.GetImageBytes(Globals.CurrentJobElement.CurrentAnalysis.GetString("CHHIMAGE", designIT7.Helpers.DITSettings.SupplierPreferenceEnum), intCountry, false);

                // add Header Image
                IWTable table = section.HeadersFooters.Header.AddTable();
                // A borderless one-row table holds the two images side by side.
                table.TableFormat.Borders.BorderType = Syncfusion.DocIO.DLS.BorderStyle.None;
                // ResetCells(1, 2) creates one row with two cells: the left one for the first
                // image, the right one for the second.
                table.ResetCells(1, 2);

                //Header Logo - Left
                WTableCell cell = table.Rows[0].Cells[0];
                IWParagraph p = cell.AddParagraph();
                IWPicture pic = p.AppendPicture(imageData);
                // A scale of 100 percent keeps the image at its natural size.
                pic.HeightScale = 100.0f;
                pic.WidthScale = 100.0f;

                // set header details
                p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
                pic.VerticalAlignment = ShapeVerticalAlignment.Bottom;
                cell.Paragraphs.Add(p);

                //Header Image - Right
                cell = table.Rows[0].Cells[1];
                p = cell.AddParagraph();
                IWPicture pic2 = p.AppendPicture(imageData2);
                // The second image is drawn at 150 percent of its natural size in both directions.
                pic2.HeightScale = 150.0f;
                pic2.WidthScale = 150.0f;

                // set header details
                p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Right;
                pic2.VerticalAlignment = ShapeVerticalAlignment.Bottom;
                cell.Paragraphs.Add(p);



                // The first paragraph is an empty spacer, and the second carries the rule.
                p = section.HeadersFooters.Header.AddParagraph();
                p = section.HeadersFooters.Header.AddParagraph();
                // The line spans ClientWidth, the page width minus the left and right margins, and
                // is 2 points tall.
                p.AppendShape(Syncfusion.DocIO.DLS.AutoShapeType.Line, section.PageSetup.ClientWidth, 2);

                //header date
                p = section.HeadersFooters.Header.AddParagraph();
                p.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Right;
                // Uses the local clock with a day/month/year pattern. For example, day 5 of month
                // 3 prints as "05/03/" followed by the four-digit year.
                IWTextRange tr = p.AppendText("Date Printed: " + DateTime.Now.ToString("dd/MM/yyyy"));
                tr.CharacterFormat.FontSize = 10f;
                tr.CharacterFormat.FontName = "Arial";

                //Header Page Number
                p = section.HeadersFooters.Header.AddParagraph();
                p.BreakCharacterFormat.FontName = "Arial";
                p.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Right;
                p.AppendText("Page ");
                // FieldPage and FieldNumPages are computed during rendering, so each page shows
                // its own number and the total page count.
                p.AppendField("Page ", Syncfusion.DocIO.FieldType.FieldPage);
                p.AppendText("of ");
                p.AppendField("NumPages", Syncfusion.DocIO.FieldType.FieldNumPages);
                // Applying Custom_Style sets the fields and text to 10 pt Arial.
                p.ApplyStyle("Custom_Style");

                // header additional spacing
                p = section.HeadersFooters.Header.AddParagraph();
                // Two empty paragraphs leave a gap between the header and the body content.
                p = section.HeadersFooters.Header.AddParagraph();

            }


        } catch (Exception) {
        }

    }

    /// <summary>
    /// Writes the report title, then two bordered two-column tables: the first holds the
    /// specifier's name and business, the second the project owner, reference, site address and
    /// name. All values come from CurrentJob. Errors go to HandleException, so a partly built block
    /// can remain in the document.
    /// </summary>
    private void EISProjcDtl() {

        try {

            foreach (WSection section in mDocument.Sections) {


                // Add title
                IWParagraph p = section.AddParagraph();
                p.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Center;

                // Title paragraph: 14 pt bold Arial, centred, with 15 points of spacing above and
                // below.
                IWTextRange tr = p.AppendText("Environmental Impact Statement – Cradle to Gate");

                tr.CharacterFormat.FontSize = 14f;
                tr.CharacterFormat.FontName = "Arial";
                tr.CharacterFormat.Bold = true;
                tr.CharacterFormat.BoldBidi = true;
                tr.CharacterFormat.FontNameBidi = "Arial";
                p.ParagraphFormat.AfterSpacing = 15;
                p.ParagraphFormat.BeforeSpacing = 15;

                // Add a blank paragraph
                p = section.AddParagraph();

                // Add a table
                IWTable table = section.AddTable();
                // Two rows by two columns: label cells on the left, job values on the right.
                table.ResetCells(2, 2);
                // Keeps each row whole instead of splitting it across a page break.
                table.TableFormat.IsBreakAcrossPages = false;
                // Clears all table borders first. The outer four edges are set to single lines
                // after the cells are filled.
                table.TableFormat.Borders.BorderType = BorderStyle.Cleared;

                // set row heights and cell properties
                for (int r = 0; r < table.Rows.Count; r++) {
                    // Set height for each row
                    table.Rows[r].Height = 20; // Set the desired height as needed
                    // AtLeast treats 20 points as a minimum, so rows grow when the text wraps.
                    table.Rows[r].HeightType = TableRowHeightType.AtLeast;

                    for (int c = 0; c < 2; c++) {
                        // Set cell properties
                        WTableCell tcell = table.Rows[r].Cells[c];
                        tcell.CellFormat.Borders.BorderType = BorderStyle.Cleared;
                        tcell.CellFormat.VerticalAlignment = Syncfusion.DocIO.DLS.VerticalAlignment.Middle;
                        // The cell borders end up as None; the earlier Cleared assignment is
                        // overwritten.
                        tcell.CellFormat.Borders.BorderType = BorderStyle.None;
                    }
                }


                //Header Specifier Details
                WTableCell cell = table.Rows[0].Cells[0];
                p = cell.AddParagraph();
                IWTextRange ti = p.AppendText("Specifier preparing this take-off:");
                ti.CharacterFormat.FontSize = 10f;
                ti.CharacterFormat.FontName = "Arial";
                ti.CharacterFormat.Bold = true;
                // Splits the table 45/55 between label and value. For example, a 500-point table
                // gives 225 and 275 points. Each cell of every row is set, so the columns line up.
                cell.Width = 0.45f * table.Width;
                p.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Left;

                cell = table.Rows[0].Cells[1];
                cell.Width = 0.55f * table.Width;
                p = cell.AddParagraph();
                IWTextRange ti2 = p.AppendText(Globals.CurrentJobElement.CurrentJob.SpecifierName);
                ti2.CharacterFormat.FontSize = 10f;
                ti2.CharacterFormat.FontName = "Arial";
                ti2.CharacterFormat.Bold = false;
                p.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Left;

                // 2nd row
                cell = table.Rows[1].Cells[0];
                cell.Width = 0.45f * table.Width;
                p = cell.AddParagraph();
                IWTextRange ti3 = p.AppendText("Business Name:");
                ti3.CharacterFormat.FontSize = 10f;
                ti3.CharacterFormat.FontName = "Arial";
                ti3.CharacterFormat.Bold = true;
                p.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Left;

                cell = table.Rows[1].Cells[1];
                cell.Width = 0.55f * table.Width;
                p = cell.AddParagraph();
                IWTextRange ti4 = p.AppendText(Globals.CurrentJobElement.CurrentJob.SpecifierBusiness);
                ti4.CharacterFormat.FontSize = 10f;
                ti4.CharacterFormat.FontName = "Arial";
                ti4.CharacterFormat.Bold = true;
                p.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Left;

                // Only the outer frame gets single borders; the cell borders stay off.
                table.TableFormat.Borders.Left.BorderType = Syncfusion.DocIO.DLS.BorderStyle.Single;
                table.TableFormat.Borders.Right.BorderType = Syncfusion.DocIO.DLS.BorderStyle.Single;
                table.TableFormat.Borders.Top.BorderType = Syncfusion.DocIO.DLS.BorderStyle.Single;
                table.TableFormat.Borders.Bottom.BorderType = Syncfusion.DocIO.DLS.BorderStyle.Single;

                for (int i = 0; i < table.Rows.Count; i++) {

                    WTableRow row = table.Rows[i];
                    // Even-indexed rows are white and odd rows light gray, so row 0 is white and
                    // row 1 is gray.
                    if (i % 2 == 0) {
                        row.RowFormat.BackColor = Syncfusion.Drawing.Color.White; ;
                    } else {
                        row.RowFormat.BackColor = Syncfusion.Drawing.Color.LightGray;
                    }
                }

                // Add Project details value
                p = section.AddParagraph();
                // The leading spaces indent the label slightly from the margin.
                IWTextRange tr2 = p.AppendText("  Project details:");
                tr2.CharacterFormat.Bold = true;
                tr2.CharacterFormat.FontSize = 10f;
                tr2.CharacterFormat.FontName = "Arial";
                p.BreakCharacterFormat.FontNameBidi = "Arial";
                p.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Left;
                p.ParagraphFormat.AfterSpacing = 5;
                p.ParagraphFormat.BeforeSpacing = 15;

                // add 2nd table
                IWTable table2 = section.AddTable();
                // Four rows for owner, reference, site address and project name.
                table2.ResetCells(4, 2);
                table2.TableFormat.IsBreakAcrossPages = false;
                table2.TableFormat.Borders.BorderType = BorderStyle.Cleared;

                // set row heights and cell properties
                for (int r = 0; r < table2.Rows.Count; r++) {

                    // Set height for each row
                    table2.Rows[r].Height = 20; // Set the desired height as needed
                    table2.Rows[r].HeightType = TableRowHeightType.AtLeast;

                    for (int c = 0; c < 2; c++) {

                        // Set cell properties
                        WTableCell tcell = table2.Rows[r].Cells[c];
                        tcell.CellFormat.Borders.BorderType = BorderStyle.Cleared;
                        // Cells are top-aligned here, unlike the middle alignment in the first
                        // table, so a wrapped address lines up with its label.
                        tcell.CellFormat.VerticalAlignment = Syncfusion.DocIO.DLS.VerticalAlignment.Top;
                        tcell.CellFormat.Borders.BorderType = BorderStyle.None;
                    }
                }

                //Header Project Details
                cell = table2.Rows[0].Cells[0];
                p = cell.AddParagraph();
                IWTextRange ti5 = p.AppendText("For (Owners):");
                ti5.CharacterFormat.FontSize = 10f;
                ti5.CharacterFormat.FontName = "Arial";
                ti5.CharacterFormat.Bold = true;
                cell.Width = 0.45f * table2.Width;
                p.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Left;

                cell = table2.Rows[0].Cells[1];
                cell.Width = 0.55f * table2.Width;
                p = cell.AddParagraph();
                IWTextRange ti6 = p.AppendText(Globals.CurrentJobElement.CurrentJob.ProjectFor);
                // The owner value is set at 12 pt, while the other values are 10 pt.
                ti6.CharacterFormat.FontSize = 12f;
                ti6.CharacterFormat.FontName = "Arial";
                ti6.CharacterFormat.Bold = false;
                p.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Left;

                // 2nd row
                cell = table2.Rows[1].Cells[0];
                cell.Width = 0.45f * table2.Width;
                p = cell.AddParagraph();
                IWTextRange ti7 = p.AppendText("Project Reference:");
                ti7.CharacterFormat.FontSize = 10f;
                ti7.CharacterFormat.FontName = "Arial";
                ti7.CharacterFormat.Bold = true;
                p.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Left;

                cell = table2.Rows[1].Cells[1];
                cell.Width = 0.55f * table2.Width;
                p = cell.AddParagraph();
                IWTextRange ti8 = p.AppendText(Globals.CurrentJobElement.CurrentJob.ProjectReference);
                ti8.CharacterFormat.FontSize = 10f;
                ti8.CharacterFormat.FontName = "Arial";
                ti8.CharacterFormat.Bold = false;
                p.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Left;

                // 3rd row
                cell = table2.Rows[2].Cells[0];
                cell.Width = 0.45f * table2.Width;
                p = cell.AddParagraph();
                IWTextRange ti9 = p.AppendText("Site Address:");
                ti9.CharacterFormat.FontSize = 10f;
                ti9.CharacterFormat.FontName = "Arial";
                ti9.CharacterFormat.Bold = true;
                p.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Left;

                cell = table2.Rows[2].Cells[1];
                cell.Width = 0.55f * table2.Width;
                p = cell.AddParagraph();
                // The site address comes from FullProjectAddress() rather than from a single
                // stored field.
                IWTextRange ti10 = p.AppendText(Globals.CurrentJobElement.CurrentJob.FullProjectAddress());
                ti10.CharacterFormat.FontSize = 10f;
                ti10.CharacterFormat.FontName = "Arial";
                ti10.CharacterFormat.Bold = false;
                p.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Left;

                // fourth row
                cell = table2.Rows[3].Cells[0];
                cell.Width = 0.45f * table2.Width;
                p = cell.AddParagraph();
                IWTextRange ti11 = p.AppendText("Project: ");
                ti11.CharacterFormat.FontSize = 10f;
                ti11.CharacterFormat.FontName = "Arial";
                ti11.CharacterFormat.Bold = true;
                p.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Left;

                cell = table2.Rows[3].Cells[1];
                cell.Width = 0.55f * table2.Width;
                p = cell.AddParagraph();
                IWTextRange ti12 = p.AppendText(Globals.CurrentJobElement.CurrentJob.ProjectName);
                ti12.CharacterFormat.FontSize = 10f;
                ti12.CharacterFormat.FontName = "Arial";
                ti12.CharacterFormat.Bold = true;
                p.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Left;

                // Same outer-frame-only borders as the first table.
                table2.TableFormat.Borders.Left.BorderType = Syncfusion.DocIO.DLS.BorderStyle.Single;
                table2.TableFormat.Borders.Right.BorderType = Syncfusion.DocIO.DLS.BorderStyle.Single;
                table2.TableFormat.Borders.Top.BorderType = Syncfusion.DocIO.DLS.BorderStyle.Single;
                table2.TableFormat.Borders.Bottom.BorderType = Syncfusion.DocIO.DLS.BorderStyle.Single;

                // Same white and light-gray alternation as the first table, starting with white.
                for (int i = 0; i < table2.Rows.Count; i++) {

                    WTableRow row = table2.Rows[i];
                    if (i % 2 == 0) {
                        row.RowFormat.BackColor = Syncfusion.Drawing.Color.White; ;
                    } else {
                        row.RowFormat.BackColor = Syncfusion.Drawing.Color.LightGray;
                    }
                }


            }
        } catch (Exception err) {
            // Errors go to the shared handler, and the document keeps whatever was added before
            // the failure.
            Globals.HandleException(err, "Error");
        }
    }

    /// <summary>
    /// Adds the explanatory paragraphs that come before the GWP table. Two of them carry HTML
    /// subscripts, and the delivery note gains an extra clause when the job has timber members.
    /// </summary>
    private void EISText1() {

        try {

            foreach (WSection section in mDocument.Sections) {
                // An empty paragraph separates this text from the project tables.
                section.AddParagraph();

                // A verbatim string passed to AppendHTML, which parses it as HTML rather than
                // plain text.
                string strT = @"This Environmental Impact Statement – Cradle to Gate provides Global Warming Potential (GWP) data relating to the Futurebuild LVL products listed below for LCA Production modules only (A1-A3) in accordance with ISO 14025 and EN15804+A2. The determination of GWP data presented in this Environmental Impact Statement is based on the Futurebuild LVL, Laminated Veneer Lumber Environmental Product Declarations (EPD) completed by Think-Step-anz Ltd and third party verified by Life Cycle Logic Pty Ltd.";
                IWParagraph p = section.AddParagraph();

                // The style is applied before the HTML is appended. The BreakCharacterFormat
                // settings then format the paragraph mark at 10 pt Arial so it matches the text.
                p.ApplyStyle("Custom_Style");
                p.AppendHTML(strT);

                p.BreakCharacterFormat.FontName = "Arial";
                p.BreakCharacterFormat.FontNameBidi = "Arial";
                p.BreakCharacterFormat.FontSize = 10f;
                p.BreakCharacterFormat.FontSizeBidi = 10f;
                p.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Left;
                p.ParagraphFormat.AfterSpacing = 15f;

                // Second paragraph
                IWParagraph p2 = section.AddParagraph();
                // The <sub> tags render the t and f suffixes as subscripts because AppendHTML
                // parses them as markup.
                string strT2 = @"This statement includes calculations for two commonly applied Environmental Impact Indicators, GWP Total (GWP<sub>t</sub>) and GWP Fossil (GWP<sub>f</sub>). GWP<sub>t</sub> represents the total carbon footprint of the product (including GWP<sub>f</sub>), whilst for timber products, the most common values used for carbon footprint in ratings tools like Green Star and eTool is the fossil carbon footprint, GWP<sub>f</sub>. Consideration of other life cycle stages including construction process, use and end of life stages have been excluded as they are dependent on particular scenarios and have not been declared. CALSAVIK developed EPD’s are referenced below for further information and/or calculation.";

                p2.ApplyStyle("Custom_Style");
                p2.AppendHTML(strT2);

                p2.BreakCharacterFormat.FontSize = 10f;
                p2.BreakCharacterFormat.FontSizeBidi = 10f;
                p2.BreakCharacterFormat.FontName = "Arial";
                p2.BreakCharacterFormat.FontNameBidi = "Arial";
                p2.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Left;
                p2.ParagraphFormat.AfterSpacing = 15f;


                IWParagraph p3 = section.AddParagraph();
                // Stays empty unless CheckForTimber found a timber member, so the note then ends
                // after its first clause.
                string strSite = "";

                if (mTimberExists) {
                    strSite = " and Kawerau/Nelson for Laserframe sawn timber. For timber products GWP values are taken as the most conservative for the Kawerau/Nelson sites. For alternate supply contact manufacturer/producer as appropriate";
                }

                // AppendText is enough here because the text has no markup.
                p3.AppendText("Note: “Gate” is taken as the Mill Gate, Marsden Point for Futurebuild LVL products" + strSite);
                p3.ApplyStyle("Custom_Style");
                p3.ParagraphFormat.AfterSpacing = 10f;

                IWParagraph p4 = section.AddParagraph();
                // A fixed paragraph styled with Custom_Style, with 10 points of space after it.
                p4.AppendText("The inclusion of Environmental Impact Statements is an extension of LorlaZo’s continual focus and commitment to sustainability through a science driven, verifiable process with a standard methodology applied across all products.");
                p4.ApplyStyle("Custom_Style");
                p4.ParagraphFormat.AfterSpacing = 10f;

                IWParagraph p5 = section.AddParagraph();
                // Last introductory paragraph; the GWP table caption follows directly.
                p5.AppendText("This Environmental Impact Statement includes an allowance for the products entered into the designIT worksheet by the above mentioned specifier.");
                p5.ApplyStyle("Custom_Style");
                p5.ParagraphFormat.AfterSpacing = 10f;
            }

        } catch (Exception err) {
            Globals.HandleException(err, "Error");
        }
    }

    /// <summary>
    /// Builds the GWP table. It groups designed and non-designed member quantities into separate
    /// dictionaries keyed by product-and-section text plus treatment. For each group it computes
    /// volume and GWP values. It adds one row per group, designed first, then a totals row. Any
    /// exception drops the rest of the table through the catch.
    /// </summary>
    private void EISTable1() {

        try {

            calsavikCS_Product prod;

            // These values are reused for each row and are overwritten before they are read.
            double m3 = 0.0;
            double calc1 = 0.0, calc2 = 0.0;
            // fmtwgt prints at least one integer digit and one decimal digit, so 12.34 becomes
            // "12.3". It is used for lineal metres and GWP values, and fmtm3 is used only for
            // volume.
            string fmtm3 = "##0.##0";
            string fmtwgt = "##0.0";

            // Accumulated from the unrounded row products. The printed totals can therefore differ
            // slightly from the sum of the rounded row values.
            double GWPt_Tot = 0.0;
            double GWPf_Tot = 0.0;

            List<MemberDetail> members = new List<MemberDetail>();

            // Designed and non-designed groups are kept apart, so the same section and treatment
            // can appear in both halves of the table.
            Dictionary<string, SummaryObject> summariesD = new Dictionary<string, SummaryObject>();
            string strWork;
            // Placeholder instance; each new group replaces it before it is stored.
            SummaryObject sum = new SummaryObject();
            Dictionary<string, SummaryObject> summariesN = new Dictionary<string, SummaryObject>();

            // Members is iterated without a null guard. If it is null, control goes to the catch
            // and no table is added.
            foreach (calsavikCS_MemberBase mem in Globals.CurrentJobElement.CurrentJob.Members) {

                // Members without quantities add nothing.
                if (mem.Quantities != null) {

                    foreach (calsavikCS_MemberQuantity mq in mem.Quantities) {

                        strWork = mq.Treatment;

                        // The key is the concatenation of the section text and the treatment. Two
                        // quantities merge only when both parts match exactly.
                        if (summariesD.ContainsKey(mem.ProductAndSection().ToStringPretty() + strWork)) {

                            SummaryObject s = summariesD[mem.ProductAndSection().ToStringPretty() + strWork];

                            // Each quantity counts once per section. For example, 6.0 m with
                            // NumSections 2 adds 12.0 m.
                            s.linealMetres = s.linealMetres + mq.LinealMeters * mem.ProductAndSection().NumSections;
                            s.Treatment = mq.Treatment;

                        } else {

                            sum = new SummaryObject();
                            sum.pds = mem.ProductAndSection();
                            sum.linealMetres = mq.LinealMeters * mem.ProductAndSection().NumSections;
                            sum.Treatment = mq.Treatment;
                            // mq.Treatment is the same value as strWork, so the add uses the same
                            // key that the lookup tested.
                            summariesD.Add(mem.ProductAndSection().ToStringPretty() + mq.Treatment, sum);
                        }
                    }
                }
            }

            // Non-designed members are optional, but each one's Quantities list is read without a
            // null check.
            if (Globals.CurrentJobElement.CurrentJob.NonDesignedMembers != null) {

                foreach (calsavikCS_Member mem in Globals.CurrentJobElement.CurrentJob.NonDesignedMembers) {

                    foreach (calsavikCS_MemberQuantity mq in mem.Quantities) {

                        strWork = mq.Treatment;

                        if (summariesN.ContainsKey(mem.ProductAndSection().ToStringPretty() + strWork)) {

                            SummaryObject s = summariesN[mem.ProductAndSection().ToStringPretty() + strWork];

                            // No NumSections multiplier is applied here: the quantity's metres are
                            // added unchanged.
                            s.linealMetres = s.linealMetres + mq.LinealMeters;
                            s.Treatment = mq.Treatment;

                        } else {

                            sum = new SummaryObject();
                            sum.pds = mem.ProductAndSection();
                            sum.linealMetres = mq.LinealMeters;
                            sum.Treatment = mq.Treatment;
                            summariesN.Add(mem.ProductAndSection().ToStringPretty() + mq.Treatment, sum);
                        }
                    }
                }
            }

            // quick get the members assigned
            foreach (calsavikCS_MemberBase mb in Globals.CurrentJobElement.CurrentJob.Members) {
                members.Add(new MemberDetail(mb));
            }

            int intCnt = 2;

            // One header row plus one totals row plus one row per group. For example, three
            // designed groups and one non-designed group give 6 rows.
            intCnt = intCnt + summariesD.Count() + summariesN.Count();

            // first table
            foreach (WSection section in mDocument.Sections) {

                // Caption above the table, using Table_Hed2, with HTML subscripts.
                IWParagraph p = section.AddParagraph();
                p.ApplyStyle("Table_Hed2");
                p.AppendHTML("  Table 1. GWP<sub>t</sub> and GWP<sub>f</sub> calculations for wood based products. ");
                p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
                p.ParagraphFormat.BeforeSpacing = 5;

                IWTable table = section.AddTable();

                table.Title = "THIS IS A TITLE";

                // Six columns: size, specification, lineal metres, volume, GWPt and GWPf.
                table.ResetCells(intCnt, 6);
                // As in the project tables, rows are not split across pages.
                table.TableFormat.IsBreakAcrossPages = false;

                // set row height
                for (int i = 0; i < table.Rows.Count; i++) {

                    for (int j = 0; j < 6; j++) {

                        table.Rows[i].Height = 30;

                        // Each row is at least 30 points tall and grows with wrapped text.
                        table.Rows[i].HeightType = TableRowHeightType.AtLeast;

                    }
                }

                // Column widths in points
                float[] ColumnWidths = new float[6];

                // Column widths as percentages of the table width
                float[] ColumnWidthsP = { 20, 20, 15, 15, 15, 15 };

                // work out points
                int ind = 0;

                // Turns percentages into points. For example, a 500-point table gives 100, 100,
                // 75, 75, 75 and 75. The percentages add up to 100, so the columns fill the table
                // width.
                foreach (double val in ColumnWidthsP) {

                    float pts = (float)val / 100 * table.Width;

                    ColumnWidths[ind++] = pts;
                }

                // add header
                WTableCell cs2 = table.Rows[0].Cells[0];
                // DocIO sizes columns per cell, so every row below sets the same widths again for
                // its cells.
                cs2.Width = ColumnWidths[0];
                p = cs2.AddParagraph();
                // The first three headers are plain text runs formatted directly in white bold.
                // They rely on row 0's blue shading to be readable.
                IWTextRange tr2 = p.AppendText("Member size");
                tr2.CharacterFormat.FontSize = 10f;
                tr2.CharacterFormat.FontName = "Arial";
                tr2.CharacterFormat.Bold = true;
                tr2.CharacterFormat.TextColor = Syncfusion.Drawing.Color.White;
                p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;


                WTableCell cs3 = table.Rows[0].Cells[1];
                cs3.Width = ColumnWidths[1];
                p = cs3.AddParagraph();
                IWTextRange tr3 = p.AppendText(" Member specification");
                tr3.CharacterFormat.FontSize = 10f;
                tr3.CharacterFormat.FontName = "Arial";
                tr3.CharacterFormat.Bold = true;
                tr3.CharacterFormat.TextColor = Syncfusion.Drawing.Color.White;
                p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;


                WTableCell cs4 = table.Rows[0].Cells[2];
                cs4.Width = ColumnWidths[2];
                p = cs4.AddParagraph();
                // The units are written on a second line of the header cell.
                IWTextRange tr4 = p.AppendText("Lineal Metres \r\n (m)");
                tr4.CharacterFormat.FontSize = 10f;
                tr4.CharacterFormat.FontName = "Arial";
                tr4.CharacterFormat.Bold = true;
                tr4.CharacterFormat.TextColor = Syncfusion.Drawing.Color.White;
                p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                WTableCell cs5 = table.Rows[0].Cells[3];
                cs5.Width = ColumnWidths[3];
                p = cs5.AddParagraph();
                p.BreakCharacterFormat.FontName = "Arial";
                p.BreakCharacterFormat.Bold = true;
                p.BreakCharacterFormat.FontSize = 10f;
                p.ApplyStyle("Table_Hed");
                // The last three headers use AppendHTML for the <br/> line break and the
                // superscript or subscript. Table_Hed is applied first so the parsed text comes
                // out white and bold.
                p.AppendHTML("Volume <br/> (m<sup>3</sup>) ");
                p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                WTableCell cs6 = table.Rows[0].Cells[4];
                cs6.Width = ColumnWidths[4];
                p = cs6.AddParagraph();
                p.BreakCharacterFormat.FontName = "Arial";
                p.BreakCharacterFormat.Bold = true;
                p.BreakCharacterFormat.FontSize = 10f;
                p.ApplyStyle("Table_Hed");
                p.AppendHTML("GWP<sub>t</sub> <br/> (kg CO<sub>2</sub> eq)");
                p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;


                WTableCell cs7 = table.Rows[0].Cells[5];
                cs7.Width = ColumnWidths[5];
                p = cs7.AddParagraph();
                p.BreakCharacterFormat.FontName = "Arial";
                p.BreakCharacterFormat.Bold = true;
                p.BreakCharacterFormat.FontSize = 10f;
                p.ApplyStyle("Table_Hed");
                p.AppendHTML("GWP<sub>f</sub> <br/>  (kg CO<sub>2</sub> eq)");
                p.BreakCharacterFormat.FontName = "Arial";
                p.BreakCharacterFormat.Bold = true;
                p.BreakCharacterFormat.FontSize = 10f;
                p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                // Add values to the table
                int intRow = 1;

                // intRow starts at 1, below the header. Designed groups fill the rows first, then
                // non-designed groups continue from where they stop.
                foreach (var item in summariesD) {


                    prod = item.Value.pds.Product;

                    // A group with no product gets no row and intRow does not advance. The totals
                    // row then follows the last filled row, and the leftover rows at the end stay
                    // blank.
                    if (prod != null) {

                        if (prod.CrossSection == calsavikEnumCrossSection.IBeam) {
                            // I-beam products are looked up in the I-beam size list and all others
                            // in the solid size list, by section id. The section's TotalM3() is
                            // multiplied by the group's metres, which are cast to float first. For
                            // example, 0.01 × 120 m gives 1.2.
                            m3 = ((calsavikCS_Section)prod.FullSizeList.IBeamItem(item.Value.pds.SectionId, true)).TotalM3() * (float)item.Value.linealMetres;
                        } else {
                            m3 = ((calsavikCS_Section)prod.FullSizeList.SolidItem(item.Value.pds.SectionId, true)).TotalM3() * (float)item.Value.linealMetres;
                        }

                        // Returns two factors for this product and treatment. calc1 feeds the GWPt
                        // column and calc2 the GWPf column, and each is multiplied by the row's
                        // volume.
                        calsavikCS_Product.GetProductGWP(prod, item.Value.Treatment, out calc1, out calc2);

                        WTableCell col1 = table.Rows[intRow].Cells[0];
                        col1.Width = ColumnWidths[0];
                        p = col1.AddParagraph();
                        IWTextRange tr5 = p.AppendText(item.Value.pds.SectionId ?? "");
                        tr5.CharacterFormat.FontSize = 10f;
                        tr5.CharacterFormat.FontName = "Arial";
                        col1.CellFormat.Borders.BorderType = BorderStyle.None;
                        p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                        WTableCell col2 = table.Rows[intRow].Cells[1];
                        col2.Width = ColumnWidths[1];
                        p = col2.AddParagraph();
                        string strT = "";

                        // The test ignores case, so "None" or "NONE" displays as "UT". Any other
                        // treatment is shown as stored. A null treatment makes this call throw,
                        // which ends the table through the catch.
                        if (item.Value.Treatment.ToLower().Contains("none")) {
                            strT = "UT";
                        } else {
                            strT = item.Value.Treatment;
                        }

                        // Specification text is the product's ToString() followed by the treatment
                        // label, with leading spaces.
                        IWTextRange tr6 = p.AppendText(" " + prod.ToString() + " " + strT);
                        tr6.CharacterFormat.FontSize = 10f;
                        tr6.CharacterFormat.FontName = "Arial";
                        col2.CellFormat.Borders.BorderType = BorderStyle.None;
                        p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                        WTableCell col3 = table.Rows[intRow].Cells[2];
                        col3.Width = ColumnWidths[2];
                        p = col3.AddParagraph();
                        // Lineal metres with one decimal place. For example, 12.0 m prints as
                        // "12.0".
                        IWTextRange tr7 = p.AppendText(((float)item.Value.linealMetres).ToString(fmtwgt) ?? "");
                        tr7.CharacterFormat.FontSize = 10f;
                        tr7.CharacterFormat.FontName = "Arial";
                        col3.CellFormat.Borders.BorderType = BorderStyle.None;
                        p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;


                        WTableCell col4 = table.Rows[intRow].Cells[3];
                        col4.CellFormat.Borders.BorderType = BorderStyle.None;
                        col4.Width = ColumnWidths[3];
                        p = col4.AddParagraph();
                        // Volume for the group, printed with the fmtm3 format.
                        IWTextRange tr8 = p.AppendText(m3.ToString(fmtm3));
                        tr8.CharacterFormat.FontSize = 10f;
                        tr8.CharacterFormat.FontName = "Arial";
                        p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                        WTableCell col5 = table.Rows[intRow].Cells[4];
                        col5.CellFormat.Borders.BorderType = BorderStyle.None;
                        col5.Width = ColumnWidths[4];
                        p = col5.AddParagraph();
                        // Factor times volume. For example, calc1 of -700 with 1.2 m³ prints
                        // "-840.0". Negative values are expected and are explained in the notes.
                        IWTextRange tr9 = p.AppendText((calc1 * m3).ToString(fmtwgt));
                        tr9.CharacterFormat.FontSize = 10f;
                        tr9.CharacterFormat.FontName = "Arial";
                        p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                        WTableCell col6 = table.Rows[intRow].Cells[5];
                        col6.CellFormat.Borders.BorderType = BorderStyle.None;
                        col6.Width = ColumnWidths[5];
                        p = col6.AddParagraph();
                        IWTextRange tr10 = p.AppendText((calc2 * m3).ToString(fmtwgt));
                        tr10.CharacterFormat.FontSize = 10f;
                        tr10.CharacterFormat.FontName = "Arial";
                        p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                        // Totals are added only for rows that were written, so groups skipped for
                        // a null product count toward nothing.
                        GWPf_Tot += calc2 * m3;
                        GWPt_Tot += calc1 * m3;
                        intRow += 1;
                    }
                }

                // Fills the non-designed groups in the same layout, continuing from the row after
                // the last designed row.
                foreach (var item in summariesN) {

                    prod = item.Value.pds.Product;

                    if (prod != null) {

                        if (prod.CrossSection == calsavikEnumCrossSection.IBeam) {
                            // Same size-list choice and volume calculation as for designed groups.
                            m3 = ((calsavikCS_Section)prod.FullSizeList.IBeamItem(item.Value.pds.SectionId, true)).TotalM3() * (float)item.Value.linealMetres;
                        } else {
                            m3 = ((calsavikCS_Section)prod.FullSizeList.SolidItem(item.Value.pds.SectionId, true)).TotalM3() * (float)item.Value.linealMetres; 
                        }

                        // The same factor lookup, by product and treatment, as the designed rows.
                        calsavikCS_Product.GetProductGWP(prod, item.Value.Treatment, out calc1, out calc2);

                        WTableCell col1 = table.Rows[intRow].Cells[0];
                        col1.Width = ColumnWidths[0];
                        p = col1.AddParagraph();
                        IWTextRange tr11 = p.AppendText(item.Value.pds.SectionId ?? "");
                        tr11.CharacterFormat.FontSize = 10f;
                        tr11.CharacterFormat.FontName = "Arial";
                        p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                        WTableCell col2 = table.Rows[intRow].Cells[1];
                        col2.Width = ColumnWidths[1];
                        p = col2.AddParagraph();
                        string strT = "";

                        // Same "UT" substitution as in the designed rows.
                        if (item.Value.Treatment.ToLower().Contains("none")) {
                            strT = "UT";
                        } else {
                            strT = item.Value.Treatment;
                        }

                        IWTextRange tr12 = p.AppendText(" " + prod.ToString() + " " + strT);
                        tr12.CharacterFormat.FontSize = 10f;
                        tr12.CharacterFormat.FontName = "Arial";
                        p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                        WTableCell col3 = table.Rows[intRow].Cells[2];
                        col3.Width = ColumnWidths[2];
                        p = col3.AddParagraph();
                        // Lineal metres with one decimal, as in the designed rows.
                        IWTextRange tr13 = p.AppendText(((float)item.Value.linealMetres).ToString(fmtwgt) ?? "");
                        tr13.CharacterFormat.FontSize = 10f;
                        tr13.CharacterFormat.FontName = "Arial";
                        p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;


                        WTableCell col4 = table.Rows[intRow].Cells[3];
                        col4.Width = ColumnWidths[3];
                        p = col4.AddParagraph();
                        IWTextRange tr14 = p.AppendText(m3.ToString(fmtm3));
                        tr14.CharacterFormat.FontSize = 10f;
                        tr14.CharacterFormat.FontName = "Arial";
                        p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                        WTableCell col5 = table.Rows[intRow].Cells[4];
                        col5.Width = ColumnWidths[4];
                        p = col5.AddParagraph();
                        // GWPt value for the row: calc1 times volume.
                        IWTextRange tr15 = p.AppendText((calc1 * m3).ToString(fmtwgt));

                        tr15.CharacterFormat.FontSize = 10f;
                        tr15.CharacterFormat.FontName = "Arial";
                        p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                        WTableCell col6 = table.Rows[intRow].Cells[5];
                        col6.Width = ColumnWidths[5];
                        p = col6.AddParagraph();
                        // GWPf value for the row: calc2 times volume.
                        IWTextRange tr16 = p.AppendText((calc2 * m3).ToString(fmtwgt));
                        tr16.CharacterFormat.FontSize = 10f;
                        tr16.CharacterFormat.FontName = "Arial";
                        p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                        // Non-designed rows add to the same running totals as the designed rows.
                        GWPf_Tot += calc2 * m3;
                        GWPt_Tot += calc1 * m3;
                        intRow += 1;
                    }
                }

                // Totals go in the row right after the last written row. The middle three cells
                // stay empty, but their widths are still set so the columns stay aligned.
                WTableCell col21 = table.Rows[intRow].Cells[0];
                col21.Width = ColumnWidths[0];
                p = col21.AddParagraph();
                IWTextRange tr17 = p.AppendText("Project Totals ");
                tr17.CharacterFormat.FontSize = 10f;
                tr17.CharacterFormat.FontName = "Arial";
                p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
                table.Rows[intRow].Cells[1].Width = ColumnWidths[1];
                table.Rows[intRow].Cells[2].Width = ColumnWidths[2];
                table.Rows[intRow].Cells[3].Width = ColumnWidths[3];

                WTableCell col24 = table.Rows[intRow].Cells[4];
                col24.Width = ColumnWidths[4];
                p = col24.AddParagraph();
                // Total GWPt across all written rows, with one decimal.
                IWTextRange tr18 = p.AppendText(GWPt_Tot.ToString(fmtwgt));
                tr18.CharacterFormat.FontSize = 10f;
                tr18.CharacterFormat.FontName = "Arial";
                p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                WTableCell col25 = table.Rows[intRow].Cells[5];
                col25.Width = ColumnWidths[5];
                p = col25.AddParagraph();
                // Total GWPf across all written rows, with one decimal.
                IWTextRange tr19 = p.AppendText(GWPf_Tot.ToString(fmtwgt));
                tr19.CharacterFormat.FontSize = 10f;
                tr19.CharacterFormat.FontName = "Arial";
                p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                // Resets every border to none with a white colour, then gives the four outer edges
                // single black lines. The reset must come first, or it would clear the frame.
                table.TableFormat.Borders.BorderType = Syncfusion.DocIO.DLS.BorderStyle.None;

                table.TableFormat.Borders.Color = Syncfusion.Drawing.Color.White;

                table.TableFormat.Borders.Left.BorderType = Syncfusion.DocIO.DLS.BorderStyle.Single;
                table.TableFormat.Borders.Left.Color = Syncfusion.Drawing.Color.Black;
                table.TableFormat.Borders.Right.BorderType = Syncfusion.DocIO.DLS.BorderStyle.Single;
                table.TableFormat.Borders.Right.Color = Syncfusion.Drawing.Color.Black;
                table.TableFormat.Borders.Top.Color = Syncfusion.Drawing.Color.Black;
                table.TableFormat.Borders.Top.BorderType = Syncfusion.DocIO.DLS.BorderStyle.Single;
                table.TableFormat.Borders.Bottom.BorderType = Syncfusion.DocIO.DLS.BorderStyle.Single;
                table.TableFormat.Borders.Bottom.Color = Syncfusion.Drawing.Color.Black;

                // Row 0 is shaded light steel blue behind the white header text. After that, even
                // rows are white and odd rows light gray, including the totals row and any blank
                // trailing rows.
                for (int i = 0; i < table.Rows.Count; i++) {

                    WTableRow row = table.Rows[i];
                    if (i == 0) {
                        row.RowFormat.BackColor = Syncfusion.Drawing.Color.LightSteelBlue;
                    } else if (i % 2 == 0) {
                        row.RowFormat.BackColor = Syncfusion.Drawing.Color.White;
                    } else {
                        row.RowFormat.BackColor = Syncfusion.Drawing.Color.LightGray;
                    }
                }
            }

        } catch (Exception err) {
            // A failure anywhere in grouping or layout is reported here, and the table built so
            // far stays in the document.
            Globals.HandleException(err, "Error");
        }
    }

    /// <summary>
    /// Adds the closing blocks: Notes, Limitations, Exclusions and References. Each is a plain
    /// heading followed by items in one shared numbered list style. Numbering restarts at 1 under
    /// each heading, and continues only where stated.
    /// </summary>
    private void EISText2() {

        try {

            foreach (WSection section in mDocument.Sections) {
                // An empty paragraph separates the notes from the GWP table.
                section.AddParagraph();

                // Paragraph : notes
                IWParagraph p1 = section.AddParagraph();
                p1.ApplyStyle("Custom_Style");
                p1.AppendText("Notes:");

                //Create a default list style and get first list level.
                WListLevel level = mDocument.AddListStyle(ListType.Numbered, "UserDefinedList").Levels[0];

                // The number is followed by a space and starts at 1. The item text is indented 40
                // points.
                level.FollowCharacter = FollowCharacterType.Space;
                level.StartAt = 1;
                level.TabSpaceAfter = 20;
                level.NumberAlignment = ListNumberAlignment.Left;
                level.TextPosition = 40f;
                level.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Center;

                IWParagraph p = section.AddParagraph();
                p.ApplyStyle("Custom_Style");
                p.AppendHTML("GWP<sub>t</sub> and GWP<sub>f</sub> data accounts for Life Cycle Assessment Production modules only (A1-A3).");
                // Applies the default numbered style and then the named style over it, so the
                // named style's level settings are the ones used.
                p.ListFormat.ApplyDefNumberedStyle();
                p.ListFormat.ApplyStyle("UserDefinedList");
                p.ParagraphFormat.AfterSpacing = 8f;
                p.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Left;

                IWParagraph p2 = section.AddParagraph();
                p2.ApplyStyle("Custom_Style");
                p2.AppendText("Negative values represent a long-term carbon store");
                // ContinueListNumbering makes this item number 2, following the previous
                // paragraph.
                p2.ListFormat.ContinueListNumbering();
                p2.ParagraphFormat.AfterSpacing = 8;
                p2.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Left;


                // limitations
                IWParagraph p4 = section.AddParagraph();

                p4.ApplyStyle("Custom_Style");
                // Plain heading paragraph, with no list formatting.
                p4.AppendText("Limitations:");

                IWParagraph p5 = section.AddParagraph();
                p5.ApplyStyle("Custom_Style");
                p5.AppendHTML("GWP<sub>t</sub> and GWP<sub>f</sub> values are calculated are based data entered by the specifier at the time of printing.");
                p5.ParagraphFormat.AfterSpacing = 8f;
                // RestartNumbering sets this item back to 1 instead of continuing from the Notes
                // list.
                p5.ListFormat.RestartNumbering = true;
                p5.ListFormat.ApplyDefNumberedStyle();
                p5.ListFormat.ApplyStyle("UserDefinedList");
                p5.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Left;

                IWParagraph p6 = section.AddParagraph();
                p6.ApplyStyle("Custom_Style");
                p6.AppendText("Exclusions:");

                IWParagraph p7 = section.AddParagraph();
                p7.ApplyStyle("Custom_Style");
                p7.AppendHTML("No allowance has been made for the GWP contribution of fasteners and or bracketry used in the assembly of the LVL solution.");
                // Again restarted, so the single exclusion item is numbered 1.
                p7.ListFormat.RestartNumbering = true;
                p7.ListFormat.ApplyDefNumberedStyle();
                p7.ListFormat.ApplyStyle("UserDefinedList");
                p7.ParagraphFormat.AfterSpacing = 8f;
                p7.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Left;

                // references
                IWParagraph p8 = section.AddParagraph();
                p8.ApplyStyle("Custom_Style");
                p8.AppendText("References:");

                IWParagraph p9 = section.AddParagraph();
                p9.ApplyStyle("Custom_Style");
                p9.AppendHTML("LorlaZo LVL Limited (2023), EPD Registration Number S-P-05514, Futurebuild LVL Laminated Veneer Lumber Environmental Product Declaration, v1.0.");
                // The references list restarts at 1 as well.
                p9.ListFormat.RestartNumbering = true;
                p9.ListFormat.ApplyDefNumberedStyle();
                p9.ListFormat.ApplyStyle("UserDefinedList");
                p9.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Left;
                p9.ParagraphFormat.AfterSpacing = 8f;

                // The second reference is added only when the job has timber members. It continues
                // the numbering, so it appears as item 2.
                if (mTimberExists) {
                    IWParagraph p10 = section.AddParagraph();
                    p10.ApplyStyle("Custom_Style");
                    p10.AppendHTML("LorlaZo Building Products (2023), EPD Registration Number S-P-05512, CALSAVIK Timber Sawn Timber Environmental Product Declaration, v1.0.");
                    p10.ListFormat.ApplyDefNumberedStyle();
                    p10.ListFormat.ApplyStyle("UserDefinedList");
                    p10.ListFormat.ContinueListNumbering();
                    p10.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Left;
                    p10.ParagraphFormat.AfterSpacing = 8f;
                }
            }
        } catch (Exception err) {
            Globals.HandleException(err, "Error");
        }
    }

}
