/*
 * Plain data types that views bind to: schedule rows, literature groups, menu entries, download
 * records, feature and install-note texts, deflection check results and gallery images. Most only
 * hold values set by their constructors or by callers. Two carry logic.
 * LiteratureItemSubGroup.AllGroups builds a fixed catalogue whose files point at the downloads
 * folder, and it creates that folder through Globals. DITMenuItem.TopMenu falls back to the screen
 * data held in Globals.AllHousesScreens when no top menu was set.
 */
using designIT7.Helpers;
using solsaFen.Members;

namespace designIT7.Models
{
    /// <summary>
    /// A row of the carbon and supply schedules: a designed member, a non-designed member or a
    /// bracket with its count.
    /// </summary>
    public class MemberDetail
    {
        /// <summary>
        /// A designed member row keeps the member in ReferenceMember and copies its code and
        /// description; Number stays 0.
        /// </summary>
        public MemberDetail(calsavikCS_MemberBase m)
        {
            ReferenceMember = m;
            MemberCode = m.MemberCode;
            Description = m.MemberDescription;
        }

        /// <summary>
        /// A non-designed member row keeps the member in RefForNonMem instead, so a row carries at
        /// most one of the two references.
        /// </summary>
        public MemberDetail(calsavikCS_Member m)
        {
            RefForNonMem = m;
            MemberCode = m.MemberCode;
            Description = m.MemberDescription;
        }

        /// <summary>
        /// A bracket row has no member reference or code, only a description and a count, which
        /// widens into the double Number.
        /// </summary>
        public MemberDetail(string description, int number)
        {
            Description = description;
            Number = number;
        }

        public calsavikCS_MemberBase ReferenceMember { get; set; }
        public calsavikCS_Member RefForNonMem { get; set; }
        public double Number { get; set; }
        public string MemberCode { get; set; }
        public string Description { get; set; }
    }

    public class LiteratureItem
    {
        public string Title { get; set; }
        public string PDF { get; set; }
        public string PDFPath { get; set; }

        /// <summary>
        /// Lists that show the item directly display its Title.
        /// </summary>
        public override string ToString() => Title;
    }

    /// <summary>
    /// A group of the literature library; the files are downloaded into the downloads folder.
    /// </summary>
    public class LiteratureItemSubGroup : List<LiteratureItem>
    {
        public string SubGrouptext { get; set; }

        /// <summary>
        /// Returns the group itself, so bindings to Items see the same elements added with Add.
        /// </summary>
        public List<LiteratureItem> Items => this;

        public static List<LiteratureItemSubGroup> AllGroups()
        {
            // Getting the downloads folder creates it if it is missing, so building the catalogue
            // has that side effect.
            string folder = Globals.GetDownloadsFolder().FullName;
            LiteratureItemSubGroup brochures = new LiteratureItemSubGroup() { SubGrouptext = "Product brochures" };
            // Each item stores the folder and the file name apart, in PDFPath and PDF.
            brochures.Add(new LiteratureItem() { Title = "I-joist floor guide", PDF = "ijoist_floor_guide.pdf", PDFPath = folder });
            brochures.Add(new LiteratureItem() { Title = "LVL beams and lintels", PDF = "lvl_beams_lintels.pdf", PDFPath = folder });
            LiteratureItemSubGroup guides = new LiteratureItemSubGroup() { SubGrouptext = "Installation guides" };
            guides.Add(new LiteratureItem() { Title = "Web holes in I-joists", PDF = "ijoist_web_holes.pdf", PDFPath = folder });
            return new List<LiteratureItemSubGroup>() { brochures, guides };
        }
    }

    public class DITMenuItem
    {
        private string mTopMenu;

        public string Screen { get; set; }

        /// <summary>The top menu the item was given, else the one its screen's data names.</summary>
        public string TopMenu
        {
            // Uses the first screen whose ScreenId equals Screen. No match, or a screen without a
            // TopMenu, gives "". Setting null brings back the lookup, while setting "" keeps "".
            get { return mTopMenu ?? Globals.AllHousesScreens.ScreenData.ScreensData.FirstOrDefault(s => s.ScreenId == Screen)?.TopMenu ?? ""; }
            set { mTopMenu = value; }
        }
        public string Text { get; set; }
    }

    public class DITMenuGroup : List<DITMenuItem>
    {
        public string Title { get; set; }
    }

    public class DownLoadFileStatus
    {
        public DownLoadFileStatus(string fileName, bool downLoaded)
        {
            FileName = fileName;
            DownLoaded = downLoaded;
        }

        public string FileName { get; set; }
        public bool DownLoaded { get; set; }
    }

    public class FeatureItem
    {
        public string Title { get; set; }
        public string Description { get; set; }
    }

    public class InstallNote
    {
        public InstallNote(string line)
        {
            InstallNoteText = line;
        }

        public string InstallNoteText { get; set; }
    }

    /// <summary>
    /// Outcome of the differential deflection check of a member and its cantilevers.
    /// </summary>
    public class clsMemberStatus
    {
        public bool MemberPassed { get; set; }
        public bool MainSpanOk { get; set; }
        public bool OH1Ok { get; set; }
        public bool OH2Ok { get; set; }
    }

    /// <summary>
    /// A file to fetch: its address, the folder and the name it is saved under.
    /// </summary>
    public class DownLoadItem
    {
        /// <summary>
        /// All three values are fixed at construction; the properties are get-only.
        /// </summary>
        public DownLoadItem(string url, string targetFolder, string fileName)
        {
            Url = url;
            TargetFolder = targetFolder;
            FileName = fileName;
        }

        public string Url { get; }
        public string TargetFolder { get; }
        public string FileName { get; }
    }

    public class GalleryImage
    {
        /// <summary>
        /// Index is fixed at construction; the image, raw bytes and title are set later by callers.
        /// </summary>
        public GalleryImage(int index)
        {
            Index = index;
        }

        public int Index { get; }
        public ImageSource Source { get; set; }
        public byte[] OrgImage { get; set; }
        public string Title { get; set; }
    }
}
