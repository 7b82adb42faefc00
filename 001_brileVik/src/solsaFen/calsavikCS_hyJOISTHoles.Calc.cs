/*
 * Builds a single-span I-joist model on two bearings, loads it with the floor mass and the
 * country's first live-load entry, and runs the member check. It then asks the hole rules for the
 * nearest hole position and writes a report. The three public entry points only differ in how they
 * map the size onto height, width and the round flag before calling Distance. A successful
 * Distance call replaces both MinimumDistance and mReport. A call that throws during its input
 * checks leaves the previous result and report in place.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using solsaFen.Calc;
using solsaFen.Members;

namespace solsaFen.Engineering_Simple
{
    /// <summary>
    /// Where a web hole may go in a single-span I-joist carrying the country's first (residential)
    /// floor live load and a 40 kg/m² floor at 600 mm centres: the nearest distance from each
    /// support face at which the opening keeps the shear and Vierendeel capacity of every strength
    /// case, and at least twice its size.
    /// </summary>
    public partial class calsavikCS_hyJOISTHoles
    {
        /// <summary>
        /// Joist centres in mm. Both floor loads are spread over this width to give a line load
        /// along the joist, and the report quotes it.
        /// </summary>
        private const double Spacing = 600;
        private const double FloorMass = 40;
        /// <summary>
        /// Refilled by each Distance call only after every input check and the analysis have
        /// passed.
        /// </summary>
        private readonly List<calsavikCS_DCElement> mReport = new List<calsavikCS_DCElement>();

        /// <summary>
        /// A round hole is as high as it is wide, so the diameter goes in as both height and width.
        /// </summary>
        public void Distance_RoundHole(double SpanM, calsavikCS_Product Product, string ProductName, calsavikEnum_HoleShape Shape, int HoleDiameter)
        {
            Distance(SpanM, Product, ProductName, Shape, HoleDiameter, HoleDiameter, true);
        }

        public void Distance_SquareHole(double SpanM, calsavikCS_Product Product, string ProductName, calsavikEnum_HoleShape Shape, int HoleSize)
        {
            // Shape only chooses the report wording: the text says "square" only when Shape is
            // SquareHole, otherwise it says "rectangular".
            Distance(SpanM, Product, ProductName, Shape, HoleSize, HoleSize, false);
        }

        public void Distance_RectangularHole(double SpanM, calsavikCS_Product Product, string ProductName, calsavikEnum_HoleShape Shape, int HoleHeight, int HoleWidth)
        {
            // Height is the vertical size and is checked against the section's maximum. Width is
            // the size along the member.
            Distance(SpanM, Product, ProductName, Shape, HoleHeight, HoleWidth, false);
        }

        /// <summary>
        /// Returns a new list, so adding or removing items leaves mReport unchanged. The element
        /// objects are shared.
        /// </summary>
        public List<calsavikCS_DCElement> hyJOISTHoleReport()
        {
            return new List<calsavikCS_DCElement>(mReport);
        }

        /// <summary>Nearest clear distance (mm) from a support face, or -1 when the span has no place for the hole.</summary>
        public double MinimumDistance { get; private set; }

        /// <summary>ProductName names the section (display name or id) of the product, as the hole screen sends it.</summary>
        private void Distance(double spanM, calsavikCS_Product product, string productName, calsavikEnum_HoleShape shape, int height, int width, bool round)
        {
            // The checks run in a fixed order, and the first failure throws before any state
            // changes.
            if (product == null)
            {
                throw new calsavikCS_Exception("Select an I-joist product", "hyJOISTHoles");
            }
            // GetSection is used first when it yields an I-beam section; a section of another type
            // falls through the `as` to an Id match in SizeList.
            var section = product.GetSection(productName) as calsavikCS_IbeamSection ?? product.SizeList().OfType<calsavikCS_IbeamSection>().FirstOrDefault(s => s.Id == productName);
            if (section == null)
            {
                throw new calsavikCS_Exception("Select an I-joist section", "hyJOISTHoles");
            }
            if (spanM <= 0)
            {
                throw new calsavikCS_Exception("Please enter a span greater than zero", "hyJOISTHoles");
            }
            if (height <= 0 || width <= 0)
            {
                throw new calsavikCS_Exception("Please enter the hole size", "hyJOISTHoles");
            }
            // Only the height is limited here; the width is not checked against the section.
            if (height > section.MaximumHoleHeight)
            {
                throw new calsavikCS_Exception("The hole is higher than the maximum of " + section.MaximumHoleHeight.ToString("0", CultureInfo.InvariantCulture) + " mm for " + section.DisplayName, "hyJOISTHoles");
            }

            // Converts metres to mm: 4.2 m gives 4200.
            double span = spanM * 1000;
            // The bearing length falls back to 45 mm when the product gives none.
            double b = product.MinimumEndBearing > 0 ? product.MinimumEndBearing : 45;
            var ps = new calsavikCS_ProductAndSection(Country, Region, 1, product, section);
            // Supports b wide are centred at b/2 and span + 1.5b, so the faces are exactly span
            // apart. With b = 45 and span = 4200: length 4290, bearings 0–45 and 4245–4290, giving
            // a clear span of 4200.
            var m = new calsavikMemberModel
            {
                NZ = calsavikDesignModel.IsNZ(Country),
                Use = calsavikMemberUse.FloorJoist,
                Length = span + 2 * b,
                SupportX = new[] { b / 2, span + 1.5 * b },
                SupportWidth = new[] { b, b },
                Creep = calsavikTimberCode.Creep(1)
            };
            m.Sections.Add(calsavikDesignModel.Section(ps, Settings, 0, m.Length, 10, Spacing, span));
            calsavikDesignModel.Bearing(m, ps, Settings);
            var g = calsavikDesignModel.Get(m, calsavikActionKind.Dead);
            // The dead line load is self-weight plus floor mass × Gravity. The 1e-6 factor turns
            // it from per m² into per mm², and × Spacing turns that into a load along the joist.
            calsavikDesignModel.Add(g, 0, m.Length, calsavikDesignModel.SelfWeight(ps) + FloorMass * calsavikDesignModel.Gravity * 1e-6 * Spacing);
            // Takes only the first entry of the country's list. If the list is empty, no live load
            // is applied and the report omits it.
            var live = designITLists.VARIOUSLISTS.GetLiveLoadList(Country).FirstOrDefault();
            if (live != null)
            {
                // For example, a UDL of 1.5 gives 1.5 × 1e-3 × 600 = 0.9 along the joist.
                calsavikDesignModel.Add(calsavikDesignModel.Get(m, calsavikActionKind.FloorLive), 0, m.Length, live.UDL * 1e-3 * Spacing);
                m.FloorPointLoad = live.PointLoad * 1000;
            }
            // The member check must run first because the hole rules search its results.
            var run = calsavikMemberCheck.Run(m);
            var hole = new calsavikHole(0, height, width, round);
            // The model is symmetric about its midpoint, so searching up to half the length gives
            // one distance that serves both supports, as the report states.
            MinimumDistance = calsavikHoleRules.MinimumDistance(run, hole, h => calsavikCS_ScenarioDesign.HoleCapacity(ps, Settings, h), b, 1, m.Length / 2, calsavikHoleRules.WebClearance(hole));

            // Round is tested first, so a round hole is never labelled square whatever Shape
            // holds.
            string size = round ? height + " mm diameter round hole" : shape == calsavikEnum_HoleShape.SquareHole ? height + " mm square hole" : height + " mm high x " + width + " mm long rectangular hole";
            mReport.Clear();
            mReport.Add(new calsavikCS_DCElementHeader1("Web hole location"));
            mReport.Add(new calsavikCS_DCElementTitleValuePair("Product:", product.ProductDescription + " " + section.DisplayName));
            mReport.Add(new calsavikCS_DCElementTitleValuePair("Span:", spanM.ToString("0.00", CultureInfo.InvariantCulture) + " m single span"));
            mReport.Add(new calsavikCS_DCElementTitleValuePair("Hole:", size));
            mReport.Add(new calsavikCS_DCElementTitleValuePair("Loads:", FloorMass + " kg/m² floor" + (live == null ? "" : ", " + live.ToStringPretty) + " at " + Spacing + " mm centres"));
            mReport.Add(new calsavikCS_DCElementLine());
            // A negative distance is the no-fit result, so the report gives advice in place of a
            // number.
            if (MinimumDistance < 0)
            {
                mReport.Add(new calsavikCS_DCElementParagraph("No position in this span suits the hole; choose a smaller hole or a deeper joist."));
            }
            else
            {
                mReport.Add(new calsavikCS_DCElementTitleValuePair("Minimum distance:", MinimumDistance.ToString("0", CultureInfo.InvariantCulture) + " mm from the face of each support to the edge of the hole"));
            }
            // The shared hole notes are added only when the string table returns text.
            string notes = calsavikCS_GlobalProcedures.GetDCertString("HOLENOTES");
            if (!string.IsNullOrEmpty(notes))
            {
                mReport.Add(new calsavikCS_DCElementParagraph(notes));
            }
        }
    }
}
