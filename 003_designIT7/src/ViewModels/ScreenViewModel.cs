/*
 * Holds the state behind a member design screen: span and support data, the dead and live load
 * choices, and the web holes a user enters against a member. Load edits go into
 * TempLoadsForDLLLEntry and reach AllLoads only when AcceptTempDeadAndLiveLoads is called, while
 * ResetLoads copies AllLoads back over the working copy. Hole entry runs from three text entries
 * through ValidateHoleEntry, which picks a solid or web check from the member's cross-section, and
 * then AddWebHole, which builds a HoleModel, adds it to HoleItems and calls SortHoles to reorder
 * and relabel. The hole location choices come from GetSupportList and ValidateLeftRight, which
 * read the member's span and support list, and design results are applied with UpdateHoleMessages
 * and copied into a member by AddWebHoleCase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using designIT7.Helpers;
using designIT7.Models;
using solsaFen;
using solsaFen.Members;
using solsaFen.Matrix;
using solsaFen.Parameters;
using galriTia;
using solsaFen.Engineering_Simple;
using solsaFen.calsavikLoads;

using Syncfusion;


namespace designIT7.ViewModels
{
    /// <summary>
    /// Most bindable values here go through BaseViewModel's SetProperty, but SolidVisible and
    /// JoistVisible assign their fields directly.
    /// </summary>
    public class ScreenViewModel : BaseViewModel
    {
        #region Constructors

        /// <summary>
        /// Screen ViewModel
        /// </summary>
        public ScreenViewModel(DITMenuItem inMenuItem, calsavikEnumSystem whichsystem)
        {
            // Setup runs inside a try, so an exception is handed to Globals.HandleException
            // instead of leaving the constructor, and any list after the failing step stays
            // unassigned.
            try
            {
                WhichSystem = whichsystem;
                MenuItemSelected = inMenuItem;
                SpanSuppColl = new calsavikCS_SpanSupportCollection();
                TempLoadsForDLLLEntry = new calsavikAllLoads();
                this.LiveLoadList = new ObservableRangeCollection<calsavikCS_LiveLoad>();

                // Commercial systems get one live load built for the current country, while every
                // other system copies the current analysis's live load collection.
                if (whichsystem == calsavikEnumSystem.Commercial)
                {
                    this.LiveLoadList.Add(new calsavikCS_LiveLoad(Globals.CurrentJobElement.CurrentCountry, 3, 2.7, 0.4, 0.7, 1, 0.6));
                }
                else
                {
                    this.LiveLoadList.AddRange(Globals.CurrentJobElement.CurrentAnalysis.LiveLoadCollection, System.Collections.Specialized.NotifyCollectionChangedAction.Add);
                }

                // Dead load choices are held as text, ending with Constants.EnterAValue.
                this.DeadLoadList = new ObservableRangeCollection<string> { "40", "100", Constants.EnterAValue };
                this.HoleItems = new ObservableRangeCollection<HoleModel>();
                this.WebHoleGeometryList = new ObservableRangeCollection<string> { "Circular", "Square", "Rectangular" };
                this.LeftOrRig = new ObservableRangeCollection<string>();

                this.CalculatorMembers = new ObservableRangeCollection<calsavikCS_MemberCalculator>();
                mDeadLoadLoadCases = new List<calsavikLoadCaseBase>();

                // Screens whose key starts with ENG_ label the back button for the spans and loads
                // page, and any other screen, or a null menu item, returns to the project.
                if ((MenuItemSelected != null) && MenuItemSelected.Screen.StartsWith("ENG_"))
                {
                    BackText = "Spans and Loads";
                }
                else
                {
                    BackText = "Back to Project";
                }

            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "ScreenViewModel");
            }
        }

        #endregion

        #region Public Properties

        public DITMenuItem MenuItemSelected { get; set; }
        public calsavikCS_SpanSupportCollection SpanSuppColl { get; set; }
        public calsavikAllLoads TempLoadsForDLLLEntry { get; set; }
        public calsavikAllLoads AllLoads { get; set; }
        public ObservableRangeCollection<calsavikCS_MemberCalculator> CalculatorMembers { get; set; }
        public ObservableRangeCollection<string> DeadLoadList { get; set; }
        public ObservableRangeCollection<calsavikCS_LiveLoad> LiveLoadList { get; set; }    
        public ObservableRangeCollection<HoleModel> HoleItems { get; set; }
        public ObservableRangeCollection<string> WebHoleGeometryList { get; set; }
        public ObservableRangeCollection<string> LocateFrm { get; set; }
        public ObservableRangeCollection<string> LeftOrRig { get; set; }                                                   

        public bool OutriggerSelected = false;
        public event EventHandler<calsavikCS_MemberCalculator> PostProcessRequested;
        public event EventHandler RefreshMembers;
        public calsavikEnumSystem WhichSystem;
        public CommercialFlooringEventArgs mCommercialFlooring;

        #endregion

        #region Private fields

        private calsavikSCR_Screen mScreenObj;
        public List<calsavikLoadCaseBase> mDeadLoadLoadCases;
        private string mStartLoadEntry;
        private string mEndLoadEntry;
        /// <summary>
        /// Starts at 2 and is replaced with SpanSuppColl.SupportCount by ResetSpans.
        /// </summary>
        private int mNumSupports = 2;
        private string mHolePositionEntry;
        private string mHoleHeightDiamEntry;
        private string mHoleLengthEntry;
        private string mAddMemberText;
        private bool mNoHolesVisible = false;
        private HoleModel mNewHole;
        private bool mSettingsVisible = false;
        /// <summary>
        /// These strings match the WebHoleGeometryList entries, because AddWebHole switches on the
        /// selected text against them.
        /// </summary>
        public const string CIRCULAR_HOLE = "Circular";
        public const string SQUARE_HOLE = "Square";
        public const string RECT_HOLE = "Rectangular";

        #endregion

        #region Methods

        /// <summary>
        /// Get a list of spans or supports for localising a web hole
        /// </summary>
        public void GetSupportList(calsavikCS_MemberCalculator member)
        {
            // Skips index 0 and labels every later support with its SpanOrSupport text, a space
            // and its index, so four supports give labels ending in 1, 2 and 3. ValidateLeftRight
            // and CalculateLeftPos split these labels on the space and parse the number after it,
            // so the label format has to stay text, space, index.
            ObservableRangeCollection<string> TempSupports = new ObservableRangeCollection<string>();
            this.LocateFrm = new ObservableRangeCollection<string>();

            for (int i = 0; i < ((calsavikCS_MatrixDesign)member.ScenarioDesign).SpanSupportList.Supports.Count; i++)
            {
                var s = ((calsavikCS_MatrixDesign)member.ScenarioDesign).SpanSupportList.Supports[i];
                if (i != 0)
                {
                    TempSupports.Add(s.SpanOrSupport.ToString() + " " + i.ToString());
                }
            }
            this.LocateFrm.ReplaceRange(TempSupports);
        }

        public bool ForCommercialFloors
        {
            get
            {
                return WhichSystem == calsavikEnumSystem.Commercial;
            }
        }
        public void ClearCalculatorResults()
        {
            CalculatorMembers.Clear();
        }

        #endregion

        #region Screen Object

        public calsavikSCR_Screen ScreenObj
        {
            get
            {
                return mScreenObj;
            }
            set
            {
                mScreenObj = value;

                // Settings are hidden on desktop and whenever a current job exists, and only on
                // other devices with no job does visibility follow whether the screen enables snow
                // or wind load.
                if (Globals.DeviceDisplayType == DITDeviceDisplayType.Desktop)
                {
                    this.SettingsVisible = false;
                }
                else if (Globals.CurrentJobElement.CurrentJob != null)
                {
                    this.SettingsVisible = false;
                }
                else
                {
                    this.SettingsVisible = mScreenObj.EnableSnowload || mScreenObj.EnableWindload;
                }
            }
        }

        #endregion

        #region Spans

        public void ResetSpans()
        {
            // Clears the hole entry fields and the hole list, refreshes NoHolesVisible, then takes
            // the support count from SpanSuppColl.
            this.HoleHeightDiamEntry = string.Empty;
            this.HolePositionEntry = string.Empty;

            this.HoleItems.Clear();
            this.ResetNumWebHoles();
            this.NumSupports = this.SpanSuppColl.SupportCount;
        }

        #endregion

        #region Holes

        public void ResetHoles()
        {
            this.HoleItems.Clear();
            this.ResetNumWebHoles();
            this.HoleItems.Clear();
            // Clears the holes held on SpanSuppColl as well as the displayed list.
            this.SpanSuppColl.Member_Holes.Clear();
        }

        #endregion

        #region Loadings

        public void ResetLoads()
        {
            // Drops unsaved load entry by replacing the working copy with AllLoads.Clone(), so
            // AllLoads has to be assigned before this is called, as the constructor leaves it
            // unset.
            this.StartLoadEntry = "";
            this.EndLoadEntry = "";
            this.TempLoadsForDLLLEntry = this.AllLoads.Clone();
        }

        /// <summary>
        /// Both UDL properties read and write through TempLoadsForDLLLEntry, so edits made through
        /// them stay in the working copy until AcceptTempDeadAndLiveLoads.
        /// </summary>
        public List<calsavikDeadLoadUDL> DeadLoadUDLColl
        {
            get
            {
                return this.TempLoadsForDLLLEntry.DeadLoadUDLColl;
            }
            set
            {
                this.TempLoadsForDLLLEntry.DeadLoadUDLColl = value;
            }
        }

        public List<calsavikLiveLoadUDL> LiveLoadUDLColl
        {
            get
            {
                return this.TempLoadsForDLLLEntry.LiveLoadUDLColl;
            }
            set
            {
                this.TempLoadsForDLLLEntry.LiveLoadUDLColl = value;
            }
        }

        public calsavikAllLoads AllLoadsImageColl
        {
            get
            {
                return this.TempLoadsForDLLLEntry;
            }
        }

        public void AcceptTempDeadAndLiveLoads()
        {
            // Assigns the working object itself, so AllLoads and TempLoadsForDLLLEntry refer to
            // the same object until ResetLoads replaces the working copy again.
            AllLoads = TempLoadsForDLLLEntry;
        }

        #endregion

        #region Reporting

        public void RefreshCalculatorMembers()
        {
            // Raises RefreshMembers only when a handler is attached.
            if (RefreshMembers != null)
            {
                RefreshMembers(this, new EventArgs());
            }
        }

        #endregion

        #region Bindings

        #region Visibility

        public bool NoHolesVisible
        {
            get { return mNoHolesVisible; }
            set { SetProperty(ref mNoHolesVisible, value); }
        }
        public bool SettingsVisible
        {
            get
            {
                return mSettingsVisible;
            }
            set
            {
                SetProperty(ref mSettingsVisible, value);
            }
        }

        public string AddMemberText
        {
            get { return mAddMemberText; }
            set { SetProperty(ref mAddMemberText, value); }
        }
        public string StartLoadEntry
        {
            get { return mStartLoadEntry; }
            set { SetProperty(ref mStartLoadEntry, value); }
        }

        public string EndLoadEntry
        {
            get { return mEndLoadEntry; }
            set { SetProperty(ref mEndLoadEntry, value); }
        }
        public int NumSupports
        {
            get { return mNumSupports; }
            set { this.SetProperty(ref mNumSupports, value); }
        }

        public string HoleHeightDiamEntry
        {
            get { return mHoleHeightDiamEntry; }
            set { this.SetProperty(ref mHoleHeightDiamEntry, value); }
        }

        public string HoleLengthEntry
        {
            get { return mHoleLengthEntry; }
            set { this.SetProperty(ref mHoleLengthEntry, value); }
        }
        public HoleModel NewHole
        {
            get { return mNewHole; }
            set { this.SetProperty(ref mNewHole, value); }
        }

        public string HolePositionEntry
        {
            get { return mHolePositionEntry; }
            set { this.SetProperty(ref mHolePositionEntry, value); }
        }

        #endregion

        #endregion
 
        #region Web Hole Locations

        /// <summary>
        /// make sure the number of web holes visible is correct
        /// </summary>
        void ResetNumWebHoles()
        {
            // NoHolesVisible is true exactly when HoleItems is empty.
            if (this.HoleItems.Count == 0)
            {
                NoHolesVisible = true;
            }
            else
            {
                NoHolesVisible = false;
            }
        }

        /// <summary>
        /// Adds a hole built by the caller, marked Not designed, then starts a fresh NewHole,
        /// re-sorts and relabels, and clears the three text entries.
        /// </summary>
        public void AddWebHole(HoleModel HoleToadd)
        {
            ResetNumWebHoles();
            int id;
            int idt;
            int iP = 0;

            int.TryParse(HolePositionEntry, out iP);
            int.TryParse(HoleHeightDiamEntry, out idt);
            int.TryParse(HoleLengthEntry, out id);

            HoleToadd.HoleErrorMessage = "Not designed";

            this.HoleItems.Add(HoleToadd);

            this.NewHole = new HoleModel();
            this.SortHoles();

            HoleLengthEntry = "";
            HoleHeightDiamEntry = "";
            HolePositionEntry = "";

        }

        /// <summary>
        /// Builds the hole from the text entries, where text that does not parse reads as zero.
        /// Circular uses the height/diameter for both dimensions; Square does too and moves the
        /// position on by half the height; Rectangular keeps the typed length and moves on by half
        /// of it. Example: Rectangular, position 300, length 200 gives 300 + 200 / 2 = 400, while
        /// iEntered keeps 300. Any other text keeps the Ellipse default and the typed length.
        /// </summary>
        public void AddWebHole(string inWebHoleGeometry, calsavikCS_MemberCalculator member)
        {
            ResetNumWebHoles();
            int ID = 0;
            int IDT;
            int iP = 0;
            calsavikEnumHoleShape LVHoleShape = calsavikEnumHoleShape.Ellipse;

            int.TryParse(HolePositionEntry, out iP);
            int.TryParse(HoleHeightDiamEntry, out IDT);
            int.TryParse(HoleLengthEntry, out ID);
            int iEntered = iP;

            switch (inWebHoleGeometry)
            {
                case CIRCULAR_HOLE: // circular
                    LVHoleShape = calsavikEnumHoleShape.Ellipse;
                    ID = IDT;
                    break;
                case SQUARE_HOLE: // Square
                    iP = iP + (IDT / 2);
                    LVHoleShape = calsavikEnumHoleShape.Rectangle;
                    ID = IDT;
                    break;
                case RECT_HOLE: // 'Rectangular'
                    iP = iP + (ID / 2);
                    LVHoleShape = calsavikEnumHoleShape.Square;
                    break;
            }

            // The adjusted position is passed as the centre and the position as typed as the entered dimension.
            HoleModel TempHole = new HoleModel(iP, LVHoleShape, IDT, ID, NewHole.LocateFrom, NewHole.LeftOrRight, iEntered);
            TempHole.HoleErrorMessage = "Not designed";

            NewHole = TempHole;

            this.HoleItems.Add(TempHole);

            // A blank NewHole readies the form for the next hole, and LocateFrom and LeftOrRight
            // were already taken from the previous NewHole when the hole was built.
            this.NewHole = new HoleModel();
            this.SortHoles();

            HoleLengthEntry = "";
            HoleHeightDiamEntry = "";
            HolePositionEntry = "";

        }

        /// <summary>
        /// Sorts the holes in ascending order of position of bottom left corner.  This indirectly sorts the letters that
        /// appear in the Grid view
        /// </summary>
        public void SortHoles()
        {
            // Sort the list of holes in ascending order of position.
            HoleModel HoleA = null;
            HoleModel HoleB = null;

            // Swap sort in ascending order of CentrePosition. HoleA is read again at index i after
            // a swap, so later comparisons in the inner loop use the item now at that index.
            for (var i = 0; i < this.HoleItems.Count - 1; i++)
            {
                // Example: positions 500, 200, 300. With i = 0, 200 swaps with 500 to give 200,
                // 500, 300; with i = 1, 300 swaps with 500 to give 200, 300, 500.
                HoleA = HoleItems[i];
                // j starts at i, so the first comparison is an item with itself and never swaps.
                for (var j = i; j < this.HoleItems.Count; j++)
                {
                    HoleB = HoleItems[j];
                    if (HoleA.CentrePosition > HoleB.CentrePosition)
                    {
                        ShuffleHoles(i, j);
                        HoleA = HoleItems[i];
                    }
                }
            }

            // Make sure the index numbers sort with the positions.
            for (int i = 0; i <= this.HoleItems.Count - 1; i++)
            {
                HoleA = HoleItems[i];
                // Labels follow list order from character 65, so index 0 gets A and index 2 gets
                // C.
                char myChar = (char)(i + 65);
                HoleA.HoleLabel = myChar.ToString();
            }
        }

        private void ShuffleHoles(int From, int To)
        {
            // Swaps the items at the two indices, and equal indices leave the list as it was.
            HoleModel TempHole = HoleItems[From];
            HoleItems[From] = HoleItems[To];
            HoleItems[To] = TempHole;
        }


        /// <summary>
        /// Adds a joist to the current project
        /// </summary>
        /// <param name="Title"></param>
        /// <param name="SpanImage"></param>
        /// <param name="WebHoleImage"></param>
        /// <returns></returns>
        public async Task<calsavikCS_MemberCalculator> AddJoistToProject(calsavikCS_MemberCalculator Member, string Title, byte[] SpanImage, byte[] WebHoleImage = null)
        {
            // Creates a project first when none is open, then adds the member, returning it on
            // success and null when the add is refused or any step throws, after passing the
            // exception to Globals.HandleException.
            try
            {
                //Create a new project
                if (Globals.CurrentJobElement.CurrentJob == null)
                {
                    Globals.CurrentJobElement.CurrentJob = await Globals.CreateNewProject();
                }

                if (await Globals.AddMemberToProject(Member, null))
                {
                    this.AddMemberText = Constants.Add_Member_CurrentProject;
                    return Member;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "AddJoistToProject");
                return null;
            }
        }

        public void AddWebHoleCase(ref calsavikCS_MemberCalculator memb, byte[] WebHoleImage, bool CalcWithOpenings = false)
        {
            // The heading stays empty unless the member has perpendicular walls, and then
            // CalcWithOpenings chooses between the jamb stud heading and the common joists
            // heading.
            var HeadingStr = "";

            if (memb.PerpendicularWalls)
            {
                if (CalcWithOpenings)
                {
                    HeadingStr = "Supporting concentrated loads from jamb studs";
                }
                else
                {
                    HeadingStr = "Common joists only - not supporting concentrated loads from jamb studs";
                }
            }

            calsavikCS_MemberCalculator.calsavikColl_WebPenetrationCase TempCase = new calsavikCS_MemberCalculator.calsavikColl_WebPenetrationCase();

            TempCase.Heading = HeadingStr;
            TempCase.Image = new calsavikCS_Image();
            TempCase.Image.ImageBytes = WebHoleImage;
            // Each hole in HoleItems at call time is wrapped as a calsavikMemberHole in the new
            // case.
            foreach (var Hole in HoleItems)
            {
                TempCase.Holes.Add(new calsavikMemberHole(Hole));
            }
            memb.WebPenetrationCases.Add(TempCase);
        }
        #endregion

        #region Design Certificate
        /// <summary>
        /// Internal Use  here to rebuild members as required from member inputs for design certificates
        /// </summary>
        void AddDesignCertWalls(ref calsavikCS_MemberCalculator member, calsavikCS_DesignInput[] AdditionalWallSection = null, string sAdditionalSectionTitle = "")
        {

            if (AdditionalWallSection != null)
            {
                int AdditionalWallSectionLength = AdditionalWallSection.Length;
                for (int i = 0; i < AdditionalWallSectionLength; i++)
                {
                    if (AdditionalWallSection[i].FieldName.StartsWith("CWALL "))
                    {
                        string temp = AdditionalWallSection[i].FieldValue;
                    }
                }
            }

            // Appends every supplied input to member.DesignInputs in array order, and a null array
            // adds nothing.
            if (AdditionalWallSection != null)
            {
                int temp_AdditionalWallSection = AdditionalWallSection.Length;
                for (int i = 0; i < temp_AdditionalWallSection; i++)
                {
                    member.DesignInputs.Add(AdditionalWallSection[i]);
                }
            }
        }
        #endregion

        #region Main Screen Visibility
        private bool mSolidVisible;
        public bool SolidVisible
        {
            get
            {
                return mSolidVisible;
            }
            set
            {
                mSolidVisible = value;
            }
        }
        private bool mJoistVisible;
        public bool JoistVisible
        {
            get
            {
                return mJoistVisible;
            }
            set
            {
                mJoistVisible = value;
            }
        }
        private bool mshowTopMount;
        public bool showTopMount
        {
            get
            {
                return this.mshowTopMount;
            }
            set
            {
                this.SetProperty(ref mshowTopMount, value);
            }
        }
        private bool mBackVisible;
        public bool BackVisible
        {
            get
            {
                return this.mBackVisible;
            }
            set
            {
                this.SetProperty(ref mBackVisible, value);
            }
        }
        private string mBackText;
        /// <summary>
        /// Set in the constructor from the menu item's screen key.
        /// </summary>
        public string BackText
        {
            get
            {
                return this.mBackText;
            }
            set
            {
                this.SetProperty(ref mBackText, value);
            }
        }
        #endregion

        #region Joist solid section design

        //=========================================================================================
        public bool ValidateHoleEntry(calsavikCS_MemberCalculator member)
        {

            // Dispatches on the product's cross-section: web members get the I-beam hole checks,
            // solid sections the solid checks, and any other section returns false without
            // checking.
            switch (member.ProductAndSection().Product.CrossSection)
            {
                case calsavikEnumCrossSection.WebMember:
                    {
                        return ValidateWebHoleEntry(member);
                    }
                case calsavikEnumCrossSection.Solid:
                    {
                        return ValidateSolidHoleEntry(member.ProductAndSection());
                    }

                default:
                    return false;
            }

        }
        //=========================================================================================
        bool ValidateSolidHoleEntry(calsavikCS_ProductAndSection PandS)
        {

            ResetNumWebHoles();

            bool Res = false;
            //=== common
            int ID;
            int IDT;
            int iP = 0;
            //================= common

            int.TryParse(HolePositionEntry, out iP);
            int.TryParse(HoleHeightDiamEntry, out IDT);
            int.TryParse(HoleLengthEntry, out ID);

            NewHole.HoleErrorMessage = "";


            // With no height/diameter, or a Square hole without a length, the entry is incomplete
            // and true is returned before any check runs.
            if ((IDT == 0) || ((NewHole.HoleShape == calsavikEnumHoleShape.Square) && (ID == 0)))
            {
                return true;
            }

            // Clears earlier results on every listed hole, so only messages set by this check mark
            // holes Failed below.
            foreach (var s in this.HoleItems)
            {
                s.HoleStatus = HoleModel.eHoleStatus.notDesigned;
                s.HoleErrorMessage = "";
            }


            // The new hole takes the letter after the listed ones: with two holes, 64 + 2 + 1 =
            // 67, which is C.
            char myChar = (char)(64 + HoleItems.Count + 1);
            NewHole.HoleLabel = myChar.ToString();

            // The list is new but holds the same hole objects, so messages the check writes onto
            // them show on HoleItems afterwards. The solid check uses SpanSuppColl and the working
            // point loads.
            var Thelist = new List<calsavikMemberHole>(HoleItems);

            calsavikCS_SpanSupportCollection.ValidateSolidHoles((calsavikCS_SolidSection)PandS.Section, this.SpanSuppColl, Thelist, NewHole, this.TempLoadsForDLLLEntry.PointLoadColl);

            // A non-empty message marks that hole Failed, and holes left without one keep
            // notDesigned.
            if (!string.IsNullOrEmpty(NewHole.HoleErrorMessage))
            {
                NewHole.HoleStatus = HoleModel.eHoleStatus.Failed;
            }

            foreach (var s in this.HoleItems)
            {
                if (!string.IsNullOrEmpty(s.HoleErrorMessage))
                {
                    s.HoleStatus = HoleModel.eHoleStatus.Failed;
                }
            }

            return Res;
        }
        public void ValidateLeftRight(string LocateFrom, calsavikCS_MemberCalculator member)
        {
            // LocateFrom has to be a label from GetSupportList; the number after the space is the
            // support index, and a label without it throws.
            var Supindex = int.Parse((LocateFrom.Split(' '))[1]);
            ObservableRangeCollection<string> validLR = new ObservableRangeCollection<string>();

            // don"t let the user chose left enters like U15, L0
            calsavikSpanItem Supp = ((calsavikCS_MatrixDesign)member.ScenarioDesign).SpanSupportList.Supports[Supindex];
            // Index 1 is the first listed support and offers Left only when overhang A has length.
            // The index equal to SupportsZeroBased.Count mirrors this with overhang B and Right,
            // and every other support allows both sides.
            if (Supindex == 1)
            {
                if (((calsavikCS_MatrixDesign)member.ScenarioDesign).SpanSupportList.OHA.Length > 0m)
                {
                    validLR = new ObservableRangeCollection<string> { "Left", "Right" };
                }
                else
                {
                    validLR = new ObservableRangeCollection<string> { "Right" };
                }
            }
            else if (Supindex == ((calsavikCS_MatrixDesign)member.ScenarioDesign).SpanSupportList.SupportsZeroBased.Count)
            {
                if (((calsavikCS_MatrixDesign)member.ScenarioDesign).SpanSupportList.OHB.Length > 0m)
                {
                    validLR = new ObservableRangeCollection<string> { "Left", "Right" };
                }
                else
                {
                    validLR = new ObservableRangeCollection<string> { "Left" };
                }
            }
            else
            {
                validLR = new ObservableRangeCollection<string> { "Left", "Right" };
            }


            // ReplaceRange is called on the existing LeftOrRig instance, so the collection object
            // bound to the view stays the same.
            this.LeftOrRig.ReplaceRange(validLR);

        }
        #endregion

        #region Joist holes section design

        //=========================================================================================
        bool ValidateWebHoleEntry(calsavikCS_MemberCalculator member)
        {
            calsavikCS_ProductAndSection PandS = member.ProductAndSection();

            ResetNumWebHoles();

            bool Res = false;
            //=== common
            int ID;
            int IDT;
            int iP = 0;
            //================= common

            int.TryParse(HolePositionEntry, out iP);
            int.TryParse(HoleHeightDiamEntry, out IDT);
            int.TryParse(HoleLengthEntry, out ID);

            NewHole.HoleErrorMessage = "";

            // The size limit is checked first, against the I-beam section's MaximumHoleHeight, and
            // fails at once with a message even before a position is typed.
            if (NewHole.HeightDiameter > (decimal)((calsavikCS_IbeamSection)PandS.Section).MaximumHoleHeight)
            {
                NewHole.HoleErrorMessage = "The height/diameter is too large for this section size";
                return false;
            }

            // With no position typed yet there is nothing more to check, so true is returned.
            if (string.IsNullOrEmpty(HolePositionEntry))
                return true;

            if ((IDT == 0) || ((NewHole.HoleShape == calsavikEnumHoleShape.Square) && (ID == 0)))
            {
                return true;
            }

            foreach (var s in this.HoleItems)
            {
                s.HoleStatus = HoleModel.eHoleStatus.notDesigned;
                s.HoleErrorMessage = "";
            }


            char myChar = (char)(64 + HoleItems.Count + 1);
            NewHole.HoleLabel = myChar.ToString();

            var Thelist = new List<calsavikMemberHole>(HoleItems);
            // Web holes are checked against the member's own span and support list and the wall
            // point loads in AllLoads, not against SpanSuppColl and the working point loads used
            // by the solid check.
            calsavikCS_SpanSupportCollection.ValidateHoles(((calsavikCS_MatrixDesign)member.ScenarioDesign).SpanSupportList, Thelist, NewHole, AllLoads.PointLoadWallColl);

            if (!string.IsNullOrEmpty(NewHole.HoleErrorMessage))
            {
                NewHole.HoleStatus = HoleModel.eHoleStatus.Failed;
            }

            foreach (var s in this.HoleItems)
            {
                if (!string.IsNullOrEmpty(s.HoleErrorMessage))
                {
                    s.HoleStatus = HoleModel.eHoleStatus.Failed;
                }
            }
            return Res;
        }



        //=========================================================================================
        public void CalculateLeftPos(calsavikCS_MemberCalculator member)
        {
            // Reads the support index from NewHole.LocateFrom in the same label format that
            // ValidateLeftRight reads.
            var Supindex = int.Parse((NewHole.LocateFrom.Split(' '))[1]);
            bool Circ = false;
            if (NewHole.HoleShape == calsavikEnumHoleShape.Ellipse)
            {
                Circ = true;
            }
            else
            {
                Circ = false;
            }

            //=========================================================================================
            if (!string.IsNullOrEmpty(HolePositionEntry))
            {
                // Reads as zero if the position text is not a number.
                decimal.TryParse(HolePositionEntry, out var ent);
                var Supp = ((calsavikCS_MatrixDesign)member.ScenarioDesign).SpanSupportList.Supports[Supindex];

                // Left measures back from the support's StartPosition and right forward from its
                // RightPosition, and non-elliptical holes move a further half width so the stored
                // value is the centre. Any value other than left, in any letter case, counts as
                // right. Example: right of a support at 2400 with entry 300 and width 200 gives
                // 2400 + 300 + 100 = 2800. An empty position text changes nothing.
                if (NewHole.LeftOrRight.ToLower() == "left")
                {
                    if (Circ)
                    {
                        NewHole.CentrePosition = Supp.Pos.StartPosition - ent;
                    }
                    else
                    {
                        NewHole.CentrePosition = Supp.Pos.StartPosition - ent - (NewHole.Width / 2);
                    }
                }
                else
                {
                    if (Circ)
                    {
                        NewHole.CentrePosition = Supp.Pos.RightPosition + ent;
                    }
                    else
                    {
                        NewHole.CentrePosition = Supp.Pos.RightPosition + ent + (NewHole.Width / 2);
                    }

                }
            }
        }

        public void RedesignHole(HoleModel Orighole)
        {
            //------------------------------------------------------
            HoleHeightDiamEntry = Orighole.HeightDiameter.ToString();
          
            if (Orighole.HoleShape == calsavikEnumHoleShape.Square || Orighole.HoleShape == calsavikEnumHoleShape.Rectangle)
            {
                HoleLengthEntry = Orighole.Width.ToString();
                HolePositionEntry = Orighole.EnteredDimension.ToString();
            }
            else
            {
                HolePositionEntry = Orighole.EnteredDimension.ToString();
            }

            ResetNumWebHoles();
        }
        #endregion

        #region Commands
        //=========================================================================================
        public Command<HoleModel> RemoveHoleCommand
        {
            get
            {
                // A new Command is built on each read, and it removes the given hole and refreshes
                // NoHolesVisible.
                return new Command<HoleModel>((HoleModel MemberHole) =>
                {
                    HoleItems.Remove(MemberHole);
                    ResetNumWebHoles();
                });
            }
        }

        #endregion
        #region StateTesting


        //=========================================================================================
        public bool HasHoleErrors()
        {
            // Returns true as soon as one hole is Failed, and notDesigned holes do not count.
            foreach (var s in this.HoleItems)
            {
                if (s.HoleStatus == HoleModel.eHoleStatus.Failed)
                    return true;
            }
            return false;
        }

        public void UpdateHoleMessages(int[] HoleFailNo)
        {
            ResetNumWebHoles();
            // Every hole is first marked Ok, and then those named in HoleFailNo are marked Failed.
            foreach (var s in this.HoleItems)
            {
                s.HoleStatus = HoleModel.eHoleStatus.Ok;
                s.HoleErrorMessage = "Hole meets design criteria";
            }

            // The loop starts at index 1, so the first element is not read as a hole, and each
            // later entry is a 1-based hole number: {n, 2} fails HoleItems[1]. A number outside 1
            // to Count throws.
            for (int i = 1; i < HoleFailNo.Length; i++)
            {
                this.HoleItems[HoleFailNo[i] - 1].HoleErrorMessage = "Hole does not meet design criteria";
                this.HoleItems[HoleFailNo[i] - 1].HoleStatus = HoleModel.eHoleStatus.Failed;
            }

            // Recreate item source to fix issue where list shows the wrong info.
            var newItemSource = new ObservableRangeCollection<HoleModel>(this.HoleItems);
            // Each hole is rebuilt through the HoleModel copy constructor into a fresh collection
            // assigned to HoleItems, so any reference to the old collection or the old hole
            // objects keeps the previous items.
            this.HoleItems = new ObservableRangeCollection<HoleModel>();
            foreach (var s in newItemSource)
                this.HoleItems.Add(new HoleModel(s));

        }
        public void ResetHolesStatus()
        {
            foreach (var s in this.HoleItems)
            {
                s.ResetStatus();
            }
        }

        #endregion
    }
}
