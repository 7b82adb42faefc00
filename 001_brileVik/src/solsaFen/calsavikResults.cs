using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using solsaFen.Matrix;
using solsaFen.Members;
using solsaFen.Results;

namespace solsaFen
{
    /// <summary>What every kind of result holds: the installation notes of the design.</summary>
    public abstract partial class calsavikCS_ResultsBase
    {
        protected calsavikCS_ResultsBase()
        {
            Notes = new List<calsavikCS_InstallationNote>();
        }

        public List<calsavikCS_InstallationNote> Notes { get; set; }

        /// <summary>The notes with their sub-notes, depth first.</summary>
        public List<calsavikCS_InstallationNote> NotesRecursive()
        {
            var list = new List<calsavikCS_InstallationNote>();
            foreach (calsavikCS_InstallationNote n in Notes)
            {
                n.AddRecursive(list);
            }
            return list;
        }

        public bool InstallationNotesHasAnImage()
        {
            return NotesRecursive().Any(n => !string.IsNullOrEmpty(n.ImageName));
        }

        /// <summary>Caption (or text) of each note with its image name; the first of equal captions is kept.</summary>
        public Dictionary<string, string> NoteCaptionsAndImages()
        {
            var d = new Dictionary<string, string>();
            foreach (calsavikCS_InstallationNote n in NotesRecursive())
            {
                string caption = n.ToString() ?? "";
                if (caption != "" && !d.ContainsKey(caption))
                {
                    d.Add(caption, n.ImageName ?? "");
                }
            }
            return d;
        }
    }

    /// <summary>
    /// Results of a matrix design: lowest capacity ratios (strength) and rigidity ratios
    /// (serviceability) of the spans and of each cantilever, reactions, load cases and the
    /// action effects at point loads. A ratio of 1 or more passes.
    /// </summary>
    public partial class calsavikCS_Results : calsavikCS_ResultsBase
    {
        public calsavikCS_Results()
        {
            LoadCaseCollection = new calsavikColl_LoadCases();
            Reactions = new calsavikCS_LoadCaseReactions(0);
            PointLoadResults = new List<calsavikCS_PointLoadResults>();
        }

        public double LowestStrengthRatio { get; set; }
        public double LowestOH1StrengthRatio { get; set; }
        public double LowestOH2StrengthRatio { get; set; }
        public decimal LowestRigidityRatio { get; set; }
        public decimal LowestOH1RigRatio { get; set; }
        public decimal LowestOH2RigRatio { get; set; }
        public calsavikCS_ProductAndSection ProductAndSection { get; set; }
        public calsavikColl_LoadCases LoadCaseCollection { get; set; }
        public calsavikCS_LoadCaseReactions Reactions { get; set; }
        public List<calsavikCS_PointLoadResults> PointLoadResults { get; set; }

        public calsavikCS_Results Clone()
        {
            var c = new calsavikCS_Results();
            c.CopyFrom(this);
            return c;
        }

        protected void CopyFrom(calsavikCS_Results r)
        {
            LowestStrengthRatio = r.LowestStrengthRatio;
            LowestOH1StrengthRatio = r.LowestOH1StrengthRatio;
            LowestOH2StrengthRatio = r.LowestOH2StrengthRatio;
            LowestRigidityRatio = r.LowestRigidityRatio;
            LowestOH1RigRatio = r.LowestOH1RigRatio;
            LowestOH2RigRatio = r.LowestOH2RigRatio;
            ProductAndSection = r.ProductAndSection;
            Notes = new List<calsavikCS_InstallationNote>(r.Notes);
            LoadCaseCollection = new calsavikColl_LoadCases();
            LoadCaseCollection.AddRange(r.LoadCaseCollection);
            Reactions = r.Reactions.Clone();
            PointLoadResults = new List<calsavikCS_PointLoadResults>(r.PointLoadResults);
            ActionReactions = new List<calsavikCS_ReactionRow>(r.ActionReactions);
            ServiceabilityRows = new List<calsavikCS_ServiceabilityRow>(r.ServiceabilityRows);
            GoverningStrength = r.GoverningStrength;
            GoverningRigidity = r.GoverningRigidity;
        }
    }

    /// <summary>All installation notes of a country, read from InstallNotes.xml.</summary>
    public class calsavikColl_InstallNotes : List<calsavikCS_InstallationNote>
    {
        public calsavikColl_InstallNotes()
        {
        }

        public calsavikColl_InstallNotes(bool CommercialOnly, calsavikEnumCountry Country)
        {
            var c = calsavikCS_Data.Country("InstallNotes.xml", Country);
            foreach (var n in c.Elements("NOTE"))
            {
                var note = calsavikCS_InstallationNote.FromData(n);
                if (!CommercialOnly || note.Commercial)
                {
                    this.Add(note);
                }
            }
        }

        /// <summary>The note with the id (compared without case), or null.</summary>
        public calsavikCS_InstallationNote GetNote(string NoteID)
        {
            return this.FirstOrDefault(n => string.Equals(n.NoteID, NoteID, StringComparison.OrdinalIgnoreCase));
        }

        public List<calsavikCS_InstallationNote> GetCommercialNotes()
        {
            return this.Where(n => n.Commercial).ToList();
        }

        /// <summary>Adds the image names of the note and its sub-notes (each image once).</summary>
        public void GetImageNames(string NoteID, ref Dictionary<string, string> ImageNames)
        {
            calsavikCS_InstallationNote note = GetNote(NoteID);
            if (note == null)
            {
                return;
            }
            var list = new List<calsavikCS_InstallationNote>();
            note.AddRecursive(list);
            foreach (calsavikCS_InstallationNote n in list)
            {
                if (!string.IsNullOrEmpty(n.ImageName) && !ImageNames.ContainsKey(n.ImageName))
                {
                    ImageNames.Add(n.ImageName, n.ImageName);
                }
            }
        }
    }
}

namespace solsaFen.Results
{
    /// <summary>
    /// An installation note or construction detail: caption, text, image, the product it is for
    /// and the comma-separated groups it belongs to.
    /// </summary>
    public class calsavikCS_InstallationNote
    {
        private string mUniqueID;

        public calsavikCS_InstallationNote()
        {
            SubNotes = new List<calsavikCS_InstallationNote>();
            NoteID = "";
        }

        public calsavikCS_InstallationNote(string NoteID) : this()
        {
            this.NoteID = NoteID;
        }

        internal static calsavikCS_InstallationNote FromData(System.Xml.Linq.XElement n)
        {
            var note = new calsavikCS_InstallationNote(calsavikCS_Data.Str(n, "ID"))
            {
                Caption = calsavikCS_Data.Str(n, "CAPTION"),
                ShortText = calsavikCS_Data.Str(n, "TEXT"),
                ImageName = calsavikCS_Data.Str(n, "IMAGE"),
                Group = calsavikCS_Data.Str(n, "GROUP"),
                Product = calsavikCS_Data.Str(n, "PRODUCT"),
                InMenu = calsavikCS_Data.Bool(n, "INMENU", true),
                Commercial = calsavikCS_Data.Bool(n, "COMMERCIAL")
            };
            foreach (var s in n.Elements("NOTE"))
            {
                note.SubNotes.Add(FromData(s));
            }
            return note;
        }

        public string NoteID { get; set; }
        /// <summary>The id that tells apart notes made from one note (e.g. "Bracket_1"); the note id when not set.</summary>
        public string UniqueID
        {
            get { return mUniqueID ?? NoteID ?? ""; }
            set { mUniqueID = value; }
        }
        public string Caption { get; set; }
        public string ShortText { get; set; }
        public string ImageName { get; set; }
        public string Group { get; set; }
        [JsonIgnore]
        public List<string> GroupList { get { return (Group ?? "").Split(',').Select(g => g.Trim()).Where(g => g != "").ToList(); } }
        public string Product { get; set; }
        public bool InMenu { get; set; }
        public bool Commercial { get; set; }
        public bool CheckDetail { get; set; }
        public bool CheckDetailVisible { get; set; }
        public List<calsavikCS_InstallationNote> SubNotes { get; set; }

        internal void AddRecursive(List<calsavikCS_InstallationNote> List)
        {
            List.Add(this);
            if (SubNotes != null)
            {
                foreach (calsavikCS_InstallationNote s in SubNotes)
                {
                    s.AddRecursive(List);
                }
            }
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Caption) ? ShortText : Caption;
        }
    }

    /// <summary>A load case kept with the results: its id, description and factored loads.</summary>
    public class calsavikCS_LoadCase
    {
        public calsavikEnumLoadCases LoadCaseId { get; set; }
        public string Description { get; set; }
        public bool IsStrength { get; set; }
        /// <summary>Load duration factor k1 of the case.</summary>
        public double K1 { get; set; }
        public double MaxMoment { get; set; }
        public double MaxShear { get; set; }
        public double MaxDeflection { get; set; }
    }

    public class calsavikColl_LoadCases : List<calsavikCS_LoadCase>
    {
    }

    /// <summary>
    /// The reaction at one support in one load case, kN, with the bearing lengths (mm) the two
    /// halves of the support need: Br without and WB with a web stiffener.
    /// </summary>
    public class calsavikCS_LoadCaseReaction
    {
        public int SuNo { get; set; }
        public calsavikEnumLoadCases LoadCaseId { get; set; }
        public string Description { get; set; }
        public double Reaction { get; set; }
        /// <summary>Reaction from the member on the left (A) and on the right (B) of the support, kN.</summary>
        public double ReactionA { get; set; }
        public double ReactionB { get; set; }
        public short Br { get; set; }
        public short WB { get; set; }
        public int BearingA { get; set; }
        public int BearingB { get; set; }
    }

    /// <summary>Reactions of one support in every load case.</summary>
    public class calsavikCS_LoadCaseSupportReactions : List<calsavikCS_LoadCaseReaction>
    {
    }

    /// <summary>Reactions per support; support n is item n - 1.</summary>
    public partial class calsavikCS_LoadCaseReactions : List<calsavikCS_LoadCaseSupportReactions>
    {
        public calsavikCS_LoadCaseReactions()
        {
        }

        public calsavikCS_LoadCaseReactions(int SupportCount)
        {
            for (int i = 0; i < SupportCount; i++)
            {
                this.Add(new calsavikCS_LoadCaseSupportReactions());
            }
        }

        public void AddReaction(int SupportNo, calsavikCS_LoadCaseReaction Reaction)
        {
            while (this.Count < SupportNo)
            {
                this.Add(new calsavikCS_LoadCaseSupportReactions());
            }
            Reaction.SuNo = SupportNo;
            this[SupportNo - 1].Add(Reaction);
        }

        public calsavikCS_LoadCaseSupportReactions GetLoadCaseSupportReactions(short SupportNo)
        {
            return SupportNo >= 1 && SupportNo <= this.Count ? this[SupportNo - 1] : new calsavikCS_LoadCaseSupportReactions();
        }

        public calsavikCS_LoadCaseSupportReactions GetLoadCaseSupportReactions(int SupportNo)
        {
            return GetLoadCaseSupportReactions((short)SupportNo);
        }

        public calsavikCS_LoadCaseReactions Clone()
        {
            var c = new calsavikCS_LoadCaseReactions();
            foreach (var s in this)
            {
                var n = new calsavikCS_LoadCaseSupportReactions();
                n.AddRange(s);
                c.Add(n);
            }
            return c;
        }
    }
}

namespace solsaFen.Matrix
{
    /// <summary>Largest deflection (mm) of each span (1-based) and of each cantilever.</summary>
    public class calsavikCS_MaxDDPerSpan
    {
        public calsavikCS_MaxDDPerSpan()
        {
            SpanDD = new List<double>();
        }

        public List<double> SpanDD { get; set; }
        public double OH1DD { get; set; }
        public double OH2DD { get; set; }

        public double get_SpanDD(int SpanNo)
        {
            return SpanNo >= 1 && SpanNo <= SpanDD.Count ? SpanDD[SpanNo - 1] : 0;
        }

        public void set_SpanDD(int SpanNo, double Value)
        {
            while (SpanDD.Count < SpanNo)
            {
                SpanDD.Add(0);
            }
            SpanDD[SpanNo - 1] = Value;
        }
    }

    /// <summary>Output of the stiffness analysis of one load case.</summary>
    public class calsavikCS_MatrixResults
    {
        public calsavikCS_MatrixResults()
        {
            MaxDDPerSpan = new calsavikCS_MaxDDPerSpan();
            Positions = new List<double>();
            Moments = new List<double>();
            Shears = new List<double>();
            Deflections = new List<double>();
            Reactions = new List<double>();
        }

        public calsavikCS_MaxDDPerSpan MaxDDPerSpan { get; set; }
        /// <summary>Stations along the member (mm) with moment (kN·m), shear (kN) and deflection (mm).</summary>
        public List<double> Positions { get; set; }
        public List<double> Moments { get; set; }
        public List<double> Shears { get; set; }
        public List<double> Deflections { get; set; }
        /// <summary>Reaction at each support, kN.</summary>
        public List<double> Reactions { get; set; }
    }

    /// <summary>One load case of a matrix design with its analysis output.</summary>
    public partial class calsavikLoadCaseBase
    {
        public calsavikLoadCaseBase()
        {
            MatrixResults = new calsavikCS_MatrixResults();
        }

        public calsavikLoadCaseBase(calsavikEnumLoadCases LoadCaseId) : this()
        {
            this.LoadCaseId = LoadCaseId;
        }

        public calsavikEnumLoadCases LoadCaseId { get; set; }
        public string Description { get; set; }
        public calsavikCS_MatrixResults MatrixResults { get; set; }
    }

    /// <summary>Action effects at a point load: the moment at the support and the factor k1 of the case.</summary>
    public class calsavikCS_PointLoadResults
    {
        public decimal Position { get; set; }
        public double SupportM { get; set; }
        public double kOne { get; set; }
    }

    /// <summary>Results gathered over the load cases and trial runs of a scenario.</summary>
    public partial class calsavikCS_MatrixCollatedScenarioResults : calsavikCS_Results
    {
        public calsavikCS_MatrixCollatedScenarioResults()
        {
        }

        public calsavikCS_MatrixCollatedScenarioResults(calsavikCS_MemberCalculator Member) : this()
        {
            if (Member?.ScenarioDesign?.Results != null)
            {
                calsavikCS_Results r = Member.ScenarioDesign.Results;
                ProductAndSection = r.ProductAndSection;
                Notes.AddRange(r.Notes);
                Reactions = r.Reactions.Clone();
            }
        }

        public new calsavikCS_MatrixCollatedScenarioResults Clone()
        {
            var c = new calsavikCS_MatrixCollatedScenarioResults();
            c.CopyFrom(this);
            return c;
        }
    }
}
