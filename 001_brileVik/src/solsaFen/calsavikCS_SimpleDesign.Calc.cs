/*
 * Sizes simple timber members by trying each candidate product, section and ply count against
 * loads built from a key/value input string, then keeps the passing and lightest options.
 * AnalyseMember is the entry point: it parses the inputs into mInputs, which Text, Num, Run,
 * Flooring, Notes and CreateMember all read afterwards, so CreateMember works from the inputs of
 * the latest analysis. Beam and joist screens go through Candidates and Run, which model each
 * candidate on its supports with dead, floor, roof, snow and wind actions. Floor sheet screens go
 * through Flooring instead, which models plywood over two joist spans. Each model is checked by
 * calsavikMemberCheck, and Result turns the check into a result with reactions, load cases and
 * installation notes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using solsaFen.Calc;
using solsaFen.Members;
using solsaFen.Parameters;
using solsaFen.Results;

namespace solsaFen.Engineering_Simple
{
    public partial class calsavikCS_SimpleDesign
    {
        /// <summary>Roof masses (kg/m², roofing with its battens and framing) of the roof types the screens offer.</summary>
        private const double SheetRoofMass = 40;
        private const double TileRoofMass = 90;
        /// <summary>Support lengths of the simple screens: the product's minimum bearings, or these when it has none.</summary>
        private const double DefaultEndBearing = 45;
        private const double DefaultIntBearing = 90;

        /// <summary>
        /// Keys match regardless of case. The dictionary is replaced on each AnalyseMember call.
        /// </summary>
        private Dictionary<string, string> mInputs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Runs every candidate (product, section and ply count) the inputs allow. AllResults holds
        /// every candidate in order, AllPassedResults those that pass; RefinedResults the lightest
        /// passing option per depth (per depth and product when Refine is false).
        /// Inputs are "KEYüvalueþ..." from a screen or "KEY=value|..." from the flooring page.
        /// </summary>
        public void AnalyseMember(string Inputs, out calsavikColl_CalcResults_AllSimple AllResults, bool Refine)
        {
            // These are reset before any early return, so a failed or empty run leaves empty lists
            // rather than those of an earlier call.
            AllResults = new calsavikColl_CalcResults_AllSimple();
            AllPassedResults = new List<calsavikCS_SimpleCalcResults>();
            RefinedResults = new List<calsavikCS_SimpleCalcResults>();
            // This must come first, because every Text and Num call below reads the parsed inputs.
            mInputs = Parse(Inputs);
            // Upper-cased because Use and Describe compare screen names case-sensitively.
            string screen = Text("SCREEN").ToUpperInvariant();
            // Sheet screens skip the span check, because their spans come from the joist spacing.
            if (screen == "PLYFLOOR" || screen == "FLOORINGCOMMERCIAL")
            {
                foreach (var r in Flooring())
                {
                    AllResults.Add(r);
                }
            }
            else
            {
                // SPAN_M is entered in metres and the model works in mm; for example, 3.6 becomes
                // 3600.
                double span = Num("SPAN_M") * 1000;
                // An absent or non-numeric span reads as 0 through Num, so it also stops here,
                // with AllResults empty.
                if (span <= 0)
                {
                    SendAnalysisMessage("Please enter a span greater than zero");
                    return;
                }
                var use = Use(screen);
                foreach (var ps in Candidates(screen, use))
                {
                    calsavikCS_SimpleCalcResults r;
                    // A calsavikCS_Exception from any candidate ends the whole analysis. Results
                    // already added stay in AllResults, but the passed and refined lists stay
                    // empty because the filtering below is skipped.
                    try
                    {
                        r = Run(ps, use, span);
                    }
                    catch (calsavikCS_Exception ex)
                    {
                        SendAnalysisMessage(ex.Message);
                        return;
                    }
                    AllResults.Add(r);
                }
            }
            AllPassedResults.AddRange(AllResults.Where(r => r.Passed));
            // With Refine, the key is the depth alone, so there is one result per depth across all
            // products. Without it, the key is depth and product id, for example "240|ABC", so
            // there is one result per depth per product.
            foreach (var grp in AllPassedResults.GroupBy(r => Refine ? r.ProductAndSection.Section.DepthDisplay.ToString() : r.ProductAndSection.Section.DepthDisplay + "|" + r.ProductAndSection.Product.ProductId))
            {
                // Lightest means the smallest total area, section area times ply count. One ply of
                // 4000 beats two plies of 2500 (5000). Ties go to the candidate with the larger of
                // its two smaller ratios.
                RefinedResults.Add(grp.OrderBy(r => r.ProductAndSection.Section.Area * r.ProductAndSection.NumSections).ThenByDescending(r => Math.Min(r.CapacityRatio, r.RigidityRatioRaw)).First());
            }
            // Sorted by depth, then by display name, for presentation.
            RefinedResults = RefinedResults.OrderBy(r => r.ProductAndSection.Section.DepthDisplay).ThenBy(r => r.ProductAndSection.ToStringPretty()).ToList();
            // The message appears only when candidates ran and none passed. No candidates at all
            // gives no message.
            if (AllResults.Count > 0 && AllPassedResults.Count == 0)
            {
                SendAnalysisMessage("No product and size meets the design criteria for these inputs");
            }
        }

        /// <summary>A member of the project from a result, with the calculator inputs as its design inputs.</summary>
        public calsavikCS_Member CreateMember(calsavikCS_SimpleCalcResults Results)
        {
            // Country and Region come from this design, not from the result.
            var m = new calsavikCS_Member(Country, Results.ProductAndSection) { Results = Results, Region = Region };
            m.MemberCode = Text("MEMBER");
            calsavikEnumScreenNames id;
            // Screen names that are not enum values give Undefined.
            m.ScreenId = Enum.TryParse(Text("SCREEN"), true, out id) ? id : calsavikEnumScreenNames.Undefined;
            m.MemberDescription = Describe(Text("SCREEN").ToUpperInvariant());
            // The MEMBER input is stored as SUFFIX. SCREEN and MEMBER are left out of the loop
            // below because the member already holds them, and empty values are dropped.
            m.DesignInputs.Add(new calsavikCS_DesignInput("SUFFIX", m.MemberCode));
            foreach (var kv in mInputs.Where(kv => kv.Key != "SCREEN" && kv.Key != "MEMBER" && kv.Value != ""))
            {
                m.DesignInputs.Add(new calsavikCS_DesignInput(kv.Key, kv.Value));
            }
            var ps = Results.ProductAndSection;
            if (Results.MemberLength > 0 && ps != null)
            {
                // The length is rounded up to a whole mm and then converted to metres: 7290.4
                // becomes 7291, then 7.291. The treatment is the product's first durability, or
                // empty.
                m.Quantities.Add(new calsavikCS_MemberQuantity { NumberOff = 1, Length = Math.Ceiling(Results.MemberLength) / 1000, Treatment = ps.Product.Durabilities.FirstOrDefault() ?? "" });
            }
            return m;
        }

        /// <summary>
        /// Inputs containing þ or ü are read as the saved screen format; anything else is read as
        /// '|' pairs with '='. For example, "SPAN_M=3.6|SPACING=450" gives two entries.
        /// </summary>
        internal static Dictionary<string, string> Parse(string inputs)
        {
            var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(inputs))
            {
                return d;
            }
            bool saved = inputs.IndexOf('þ') >= 0 || inputs.IndexOf('ü') >= 0;
            foreach (string e in inputs.Split(saved ? 'þ' : '|'))
            {
                int i = e.IndexOf(saved ? 'ü' : '=');
                // Entries with no separator, or with the separator first (an empty key), are
                // skipped.
                if (i > 0)
                {
                    // Only the first separator splits, so a value may contain another one. A
                    // repeated key keeps its last value.
                    d[e.Substring(0, i).Trim()] = e.Substring(i + 1).Trim();
                }
            }
            return d;
        }

        /// <summary>
        /// A missing key gives "", so callers never receive null.
        /// </summary>
        private string Text(string key)
        {
            string v;
            return mInputs.TryGetValue(key, out v) ? v : "";
        }

        /// <summary>The first number in the value (0 when none).</summary>
        private double Num(string key)
        {
            // The first signed decimal in the text is used: "3.6 m" gives 3.6, "1,200" gives 1
            // because the comma ends the match, and "abc" gives 0.
            var m = Regex.Match(Text(key), @"-?\d+(\.\d+)?");
            return m.Success ? double.Parse(m.Value, CultureInfo.InvariantCulture) : 0;
        }

        /// <summary>
        /// These are prefix tests, checked in order. Any screen not matched, including deck screens
        /// other than DECK_EDGE_JOISTS, is treated as a floor joist.
        /// </summary>
        private static calsavikMemberUse Use(string screen)
        {
            if (screen.StartsWith("LINTEL"))
            {
                return calsavikMemberUse.Lintel;
            }
            if (screen.StartsWith("RAFTER"))
            {
                return calsavikMemberUse.Rafter;
            }
            if (screen.StartsWith("BEARER") || screen == "DECK_EDGE_JOISTS")
            {
                return calsavikMemberUse.Bearer;
            }
            return calsavikMemberUse.FloorJoist;
        }

        private static string Describe(string screen)
        {
            switch (Use(screen))
            {
                case calsavikMemberUse.Lintel: return "Lintel" + (screen.Contains("LOADBEARING") ? " supporting floor and roof loads" : " supporting roof loads");
                case calsavikMemberUse.Rafter: return "Common rafter";
                case calsavikMemberUse.Bearer: return screen == "DECK_EDGE_JOISTS" ? "Deck edge joist" : "Bearer" + (screen.Contains("UPPER") ? " supporting a loadbearing wall" : " supporting floor loads only");
                default: return screen.StartsWith("DECK") ? "Deck joist" : "Floor joist" + (screen.Contains("PARALLEL") ? " supporting a parallel loadbearing wall" : " supporting floor loads only");
            }
        }

        /// <summary>
        /// Products the screen offers (PRODUCT = id or ALL; I-joists are not bearers or lintels),
        /// each size for calculation, one ply (up to three for solid beams).
        /// </summary>
        private IEnumerable<calsavikCS_ProductAndSection> Candidates(string screen, calsavikMemberUse use)
        {
            // An empty PRODUCT or "ALL" takes the menu products whose comma-separated UseIn lists
            // this screen, or whose UseIn is empty. Any other value takes the first product whose
            // id or description matches.
            string pid = Text("PRODUCT");
            var products = string.IsNullOrEmpty(pid) || pid.Equals("ALL", StringComparison.OrdinalIgnoreCase)
                ? Products.Where(p => p.Visible && p.DisplayInMenu && (string.IsNullOrEmpty(p.UseIn) || p.UseIn.Split(',').Any(u => u.Trim().Equals(screen, StringComparison.OrdinalIgnoreCase))))
                : Products.Where(p => p.ProductId.Equals(pid, StringComparison.OrdinalIgnoreCase) || (p.ProductDescription ?? "").Equals(pid, StringComparison.OrdinalIgnoreCase)).Take(1);
            bool beam = use == calsavikMemberUse.Bearer || use == calsavikMemberUse.Lintel;
            foreach (var p in products.Where(p => !(beam && p.CrossSection == calsavikEnumCrossSection.IBeam)))
            {
                // Solid beams are tried at one, two and three plies, and everything else at one.
                // For example, two solid products with five sizes each on a bearer give 30
                // candidates.
                int plies = beam && p.CrossSection == calsavikEnumCrossSection.Solid ? 3 : 1;
                foreach (var s in p.SizeList())
                {
                    for (int n = 1; n <= plies; n++)
                    {
                        yield return new calsavikCS_ProductAndSection(Country, Region, n, p, s);
                    }
                }
            }
        }

        /// <summary>
        /// Commercial loads come from the COMM_LIVE_LOAD text with fixed psi factors, and this path
        /// never returns null.
        /// </summary>
        private calsavikCS_LiveLoad LiveLoad(bool commercial)
        {
            if (commercial)
            {
                var c = new calsavikCS_LiveLoad(Text("COMM_LIVE_LOAD"));
                return new calsavikCS_LiveLoad(Country, c.UDL, c.PointLoad, 0.4, 0.7, 1, 0.6);
            }
            // A residential live load of zero or none returns null, which Run treats as no floor
            // live action.
            double udl = Num("LIVELOAD");
            if (udl <= 0)
            {
                return null;
            }
            // A listed live load within 1e-6 of the entered value is used. Otherwise one is built
            // with no point load.
            return designITLists.VARIOUSLISTS.GetLiveLoadList(Country).FirstOrDefault(l => Math.Abs(l.UDL - udl) < 1e-6) ?? new calsavikCS_LiveLoad(Country, udl, 0, 0.4, 0.7, 0, 0.4);
        }

        /// <summary>One candidate on the screen's geometry and loads: spans on supports of the product's minimum bearing.</summary>
        private calsavikCS_SimpleCalcResults Run(calsavikCS_ProductAndSection ps, calsavikMemberUse use, double span)
        {
            // Commercial depends on the key being present, even when its value is empty.
            bool commercial = mInputs.ContainsKey("COMM_DEAD_LOAD");
            // A CONT span type gives three supports with two equal spans; anything else gives two
            // supports and one span.
            bool cont = Text("SPANTYPE").StartsWith("CONT", StringComparison.OrdinalIgnoreCase);
            double spacing = Num("JOIST_SPACING");
            double pitch = Num("ROOF_PITCH") * Math.PI / 180;
            double over = Num("OVERHANG_M") * 1000;
            double endB = ps.Product.MinimumEndBearing > 0 ? ps.Product.MinimumEndBearing : DefaultEndBearing;
            double intB = ps.Product.MinimumIntBearing > 0 ? ps.Product.MinimumIntBearing : DefaultIntBearing;
            // Supports are the product's minimum bearings, or the defaults when it has none.
            var widths = cont ? new[] { endB, intB, endB } : new[] { endB, endB };
            var x = new List<double>();
            double pos = 0;
            // Span is the clear distance between support faces, and x holds support centres. With
            // end bearings of 45, interior 90 and span 3000: x is 22.5, 3090 and 6157.5, and pos
            // ends at 6180 before the overhang is added.
            for (int i = 0; i < widths.Length; i++)
            {
                x.Add(pos + widths[i] / 2);
                pos += widths[i] + (i < widths.Length - 1 ? span : 0);
            }
            // Beams (bearers and lintels) get a top restraint value of 600, and other uses 0.
            // Creep follows the GLTAA service class when that mode is on, and class 1 otherwise.
            var m = new calsavikMemberModel
            {
                NZ = calsavikDesignModel.IsNZ(Country),
                Use = use,
                Length = pos + over,
                SupportX = x.ToArray(),
                SupportWidth = widths,
                GLTAA = Settings != null && Settings.GLTAAMode,
                Creep = calsavikTimberCode.Creep(Settings != null && Settings.GLTAAMode ? Settings.GLTAAServiceClass : 1),
                TopRestraint = use == calsavikMemberUse.Bearer || use == calsavikMemberUse.Lintel ? 600 : 0
            };
            bool beam = use == calsavikMemberUse.Bearer || use == calsavikMemberUse.Lintel;
            m.Sections.Add(calsavikDesignModel.Section(ps, Settings, 0, m.Length, beam ? 1 : 10, spacing, span));
            calsavikDesignModel.Bearing(m, ps, Settings);
            var g = calsavikDesignModel.Get(m, calsavikActionKind.Dead);
            // Self-weight is applied over the full length, overhang included.
            calsavikDesignModel.Add(g, 0, m.Length, calsavikDesignModel.SelfWeight(ps));

            // Beams carry a floor load width (FLW, metres, converted to mm). Joists carry their
            // spacing.
            double width = beam ? Num("FLW") * 1000 : spacing;
            double floorMass = commercial ? Num("COMM_DEAD_LOAD") : Num("FLOORDL");
            var live = LiveLoad(commercial);
            // The floor mass per area times Gravity, times 1e-6, times the width in mm gives a
            // line load along the member.
            calsavikDesignModel.Add(g, 0, m.Length, floorMass * calsavikDesignModel.Gravity * 1e-6 * width);
            if (live != null)
            {
                calsavikDesignModel.Add(calsavikDesignModel.Get(m, calsavikActionKind.FloorLive), 0, m.Length, live.UDL * 1e-3 * width);
                m.PsiS = live.PsiS; m.PsiL = live.PsiL; m.PsiC = live.PsiC;
                // The concentrated floor load is checked on joists only, not on bearers or
                // lintels.
                if (!beam)
                {
                    m.FloorPointLoad = live.PointLoad * 1000;
                }
            }

            // Any roof type not starting with TILE is taken as sheet.
            double roofMass = Text("ROOF_TYPE").StartsWith("TILE", StringComparison.OrdinalIgnoreCase) ? TileRoofMass : SheetRoofMass;
            // A rafter's roof load width is its spacing in metres. Other members use the entered
            // RLW.
            double rlw = use == calsavikMemberUse.Rafter ? spacing / 1000 : Num("RLW");
            // On the slope, rafter dead load rises by 1/cos(pitch): 30° gives about 1.155. At
            // pitches where cos(pitch) is 0.1 or less, roughly 84° and above, the factor stays 1.
            double slope = use == calsavikMemberUse.Rafter && Math.Cos(pitch) > 0.1 ? 1 / Math.Cos(pitch) : 1;
            // With no roof load width, no roof dead, roof live, snow, uplift or wall load is
            // added.
            if (rlw > 0)
            {
                double sg = SnowLoad != null && SnowLoad.HasSnow ? calsavikTimberCode.RoofSnow(SnowLoad.Ground_SnowLoad_Strength) : 0;
                // Snow applies only when a snow load with snow is set, and uplift only for a
                // positive ultimate wind speed. Uplift is added as a negative load.
                double pu = WindClass != null && WindClass.UltimateSpeed > 0 ? calsavikTimberCode.RoofUplift(WindClass.UltimateSpeed) : 0;
                calsavikDesignModel.Add(g, 0, m.Length, rlw * roofMass * slope * calsavikDesignModel.Gravity * 1e-3);
                // Roof live load is worked out from the tributary area, load width times member
                // length in metres.
                calsavikDesignModel.Add(calsavikDesignModel.Get(m, calsavikActionKind.RoofLive), 0, m.Length, rlw * calsavikTimberCode.RoofLive(rlw * m.Length / 1000));
                calsavikDesignModel.Add(calsavikDesignModel.Get(m, calsavikActionKind.Snow), 0, m.Length, rlw * sg);
                calsavikDesignModel.Add(calsavikDesignModel.Get(m, calsavikActionKind.WindUplift), 0, m.Length, -rlw * pu);
                // Only joists and bearers that carry roof load also take the wall load.
                if (use == calsavikMemberUse.FloorJoist || use == calsavikMemberUse.Bearer)
                {
                    calsavikDesignModel.Add(g, 0, m.Length, new calsavikCS_WallParameters(Country).WallLoad);
                }
            }
            return Result(ps, calsavikMemberCheck.Run(m), use);
        }

        /// <summary>The floor sheets of the chosen plywood (all thicknesses, or PLYTHICK) on two spans of the joist spacing, a metre wide.</summary>
        private IEnumerable<calsavikCS_SimpleCalcResults> Flooring()
        {
            // SPACING is used when positive; otherwise JOIST_SPACING.
            double spacing = Num("SPACING") > 0 ? Num("SPACING") : Num("JOIST_SPACING");
            if (spacing <= 0)
            {
                SendAnalysisMessage("Please enter the joist spacing");
                // Nothing is yielded, so AllResults stays empty and no "no product" message
                // follows.
                yield break;
            }
            string ply = Text("PLYPRODUCT");
            double thick = Num("PLYTHICK");
            var live = LiveLoad(true);
            double dead = Num("COMM_DEAD_LOAD");
            // An empty PLYPRODUCT allows every plywood, and a PLYTHICK of zero allows every
            // thickness. Otherwise the thickness must match within 0.01.
            foreach (var sheet in designITLists.VARIOUSLISTS.GetPlyWoodSections(Country, Region).OfType<calsavikCS_PlywoodSection>()
                         .Where(p => (ply == "" || p.PlyName == ply) && (thick <= 0 || Math.Abs(p.Thickness - thick) < 0.01)))
            {
                // Sheets whose product is not in Products are skipped.
                var prod = Products.Item(sheet.ProductId, true);
                if (prod == null)
                {
                    continue;
                }
                var ps = new calsavikCS_ProductAndSection(Country, Region, 1, prod, sheet);
                // A 1000 mm wide strip over two equal spans, with supports of zero width at 0,
                // spacing and twice the spacing.
                var m = new calsavikMemberModel
                {
                    NZ = calsavikDesignModel.IsNZ(Country),
                    Use = calsavikMemberUse.FloorSheet,
                    Length = 2 * spacing,
                    SupportX = new[] { 0.0, spacing, 2 * spacing },
                    SupportWidth = new[] { 0.0, 0.0, 0.0 },
                    Creep = calsavikTimberCode.Creep(1)
                };
                double phi = calsavikDesignModel.Phi(prod, m.NZ);
                // Moment capacity is phi·Fb·Z. Shear capacity uses 2/3 of the area times phi·Fs,
                // and stiffness is E times I.
                m.Sections.Add(new calsavikSegmentSection
                {
                    X0 = 0, X1 = m.Length, EI = prod.E.X * sheet.IX, MCap = phi * prod.Fb * sheet.Zxx, VCap = phi * prod.Fs * 2.0 / 3.0 * sheet.Area,
                    Depth = sheet.Thickness, Breadth = 1000, E = prod.E.X, Fb = prod.Fb
                });
                // Bearing strength is given per 1000 mm of strip width.
                m.BearingStrength = phi * prod.Fp * 1000;
                // Dead load is the entered mass plus the sheet's own mass (density times thickness
                // in metres), both times Gravity and scaled by 1e-3.
                calsavikDesignModel.Add(calsavikDesignModel.Get(m, calsavikActionKind.Dead), 0, m.Length, (dead * calsavikDesignModel.Gravity + prod.Density * sheet.Thickness / 1000 * calsavikDesignModel.Gravity) * 1e-3);
                calsavikDesignModel.Add(calsavikDesignModel.Get(m, calsavikActionKind.FloorLive), 0, m.Length, live.UDL);
                m.PsiS = live.PsiS; m.PsiL = live.PsiL; m.PsiC = live.PsiC;
                m.FloorPointLoad = live.PointLoad * 1000;
                yield return Result(ps, calsavikMemberCheck.Run(m), calsavikMemberUse.FloorSheet);
            }
        }

        private calsavikCS_SimpleCalcResults Result(calsavikCS_ProductAndSection ps, calsavikMemberCheckResult run, calsavikMemberUse use)
        {
            // Ratios are rounded to three decimals. Overhang rigidity ratios are kept only when
            // the run has a region with Span -1 or -2, and are 0 otherwise.
            var r = new calsavikCS_SimpleCalcResults
            {
                ProductAndSection = ps,
                MemberLength = run.Solver.Length,
                CapacityRatio = Math.Round(run.StrengthRatio, 3),
                RigidityRatioRaw = Math.Round(run.RigidityMain, 3),
                RigidityRatioOH1 = run.Regions.Any(g => g.Span == -1) ? Math.Round(run.RigidityOH1, 3) : 0,
                RigidityRatioOH2 = run.Regions.Any(g => g.Span == -2) ? Math.Round(run.RigidityOH2, 3) : 0,
                GoverningStrength = run.GoverningStrength,
                GoverningRigidity = run.GoverningRigidity,
                ServiceabilityRows = calsavikCS_ScenarioDesign.ServiceRows(run),
                ActionReactions = calsavikCS_ScenarioDesign.ActionRows(run)
            };
            // Sized to the solver's support count before FillCases writes each support's
            // reactions.
            r.SupportReactions = new calsavikCS_LoadCaseReactions(run.Solver.SupportX.Length);
            calsavikCS_ScenarioDesign.FillCases(run, r.LoadCaseCollection, r.SupportReactions);
            r.Notes.AddRange(Notes(ps, use, run));
            return r;
        }

        /// <summary>
        /// Installation notes of a result: the product's installation note, the bearing details
        /// where a support needs more than the minimum bearing, lamination for plies and
        /// blocking for deep narrow solid sections.
        /// </summary>
        private List<calsavikCS_InstallationNote> Notes(calsavikCS_ProductAndSection ps, calsavikMemberUse use, calsavikMemberCheckResult run)
        {
            var list = new List<calsavikCS_InstallationNote>();
            var all = designITLists.ALLINSTALLATIONNOTES(Country);
            // Looks up a note by id and substitutes value for "%1%". A missing note list or note
            // adds nothing.
            Action<string, string> add = (id, value) =>
            {
                var n = all?.GetNote(id);
                if (n == null)
                {
                    return;
                }
                var c = new calsavikCS_InstallationNote(n.NoteID) { Caption = n.Caption, ShortText = (n.ShortText ?? "").Replace("%1%", value ?? ""), ImageName = n.ImageName, Group = n.Group, Product = n.Product, SubNotes = n.SubNotes };
                list.Add(c);
            };
            if (use == calsavikMemberUse.FloorSheet || mInputs.ContainsKey("COMM_DEAD_LOAD"))
            {
                add("INSTALLATION_COMMERCIAL", null);
            }
            if (ps.Product.CrossSection == calsavikEnumCrossSection.IBeam && ps.Product.IsCALSAVIKProduct)
            {
                add(Country == calsavikEnumCountry.NewZealand ? "HYJOIST_INSTALLATIONNZ" : "HYJOIST_INSTALLATION", null);
            }
            int ns = run.Solver.SupportX.Length;
            // Floor sheets skip the bearing notes. For others, the bearing needed without a
            // stiffener at each support is compared with the product's minimum end or interior
            // bearing.
            for (int s = 0; s < ns && use != calsavikMemberUse.FloorSheet; s++)
            {
                bool end = s == 0 || s == ns - 1;
                double need = run.BearingNoStiffener[s];
                double have = end ? ps.Product.MinimumEndBearing : ps.Product.MinimumIntBearing;
                if (need > have)
                {
                    // The needed bearing is rounded up for the note: 97.2 becomes "98".
                    add(end ? "DETAILF6_END" : "DETAILF6_INT", Math.Ceiling(need).ToString(CultureInfo.InvariantCulture));
                }
            }
            // Two plies give lamination detail H1, and three or more give H2.
            if (ps.NumSections == 2)
            {
                add("DETAILH1", null);
            }
            else if (ps.NumSections >= 3)
            {
                add("DETAILH2", null);
            }
            // The depth is compared with the total breadth of all plies. A 240 × 45 single ply
            // gives 5.33 and adds the note, while two plies give 2.67 and add none.
            if (ps.Product.CrossSection == calsavikEnumCrossSection.Solid && use != calsavikMemberUse.FloorSheet && ps.Section.DepthDisplay / (ps.Section.BreadthDisplay * ps.NumSections) > 4)
            {
                list.Add(new calsavikCS_InstallationNote { ShortText = "Provide intermittent blocking along lines of support" });
            }
            return list;
        }
    }
}
