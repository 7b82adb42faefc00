/*
 * Backs a calculator screen where the user enters spans and supports, then loads, and can
 * post-process a chosen member. The constructor sets which load groups are visible and enabled
 * from the calculator type, the system and the post-process flag. EditSpanText holds the span
 * state: "Accept" means spans are still being edited, and "Edit" means they have been accepted.
 * EditSpansClicked switches between the two and raises EnableSpansSupport. AcceptSpans seeds or
 * adjusts the loads, and ValidateEntry recomputes ValidEntry after each change. The two async
 * post-process methods merge checked scenarios into the selected member and build transitory
 * sub-members, asking the user about web holes and brackets along the way.
 */
using solsaFen;
using solsaFen.Members;
using solsaFen.Parameters;
using solsaFen.Results;
using galriTia;
using CommunityToolkit.Maui.Views;
using designIT7.Models;
using designIT7.Views;
using designIT7.Views.Calculators;

namespace designIT7.ViewModels
{
    /// <summary>
    /// SpanSuppColl, AllLoads, WhichSystem, LiveLoadList, ScreenObj and SetProperty are not
    /// declared here, so they are inherited. Every bindable property below stores through
    /// SetProperty so that the screen is notified of each change.
    /// </summary>
    public class CalculatorViewModel : ScreenViewModel
    {
        /// <summary>
        /// Selects among three layouts: JbVal138_FLoad, LintelTable, and every other value, which
        /// is handled as a joist.
        /// </summary>
        public eCalculatorType CalculatorType;
        /// <summary>
        /// Raised with false when spans are accepted and with true when they return to editing. It
        /// is invoked directly, so a handler must be attached before EditSpansClicked runs.
        /// </summary>
        public EventHandler<bool> EnableSpansSupport;
        public DITMenuItem MenuItem;
        /// <summary>
        /// Chooses the "Add to common joist" caption. For joists it also starts ValidEntry as true
        /// and enables the perpendicular and floor groups.
        /// </summary>
        public bool IsPostProcess;
        calsavikEnumSystem mWhichSystem;
        calsavikCS_MemberCalculator mMemberToReplace = null;
        bool mValidEntry = false;
        /// <summary>
        /// Zero means no spans have been accepted since construction or since ClearEntryFields.
        /// AcceptSpans seeds default loads only in that state; otherwise it compares lengths
        /// against this value.
        /// </summary>
        public decimal mLastBeamLength = 0m;
        string mCommonTitle;
        string mMemberTitle;
        bool mIsSpecialLoadCase = false;

        /// <summary>
        /// Doubles as the span state flag that EditSpansClicked, ValidateEntry and ClearEntryFields
        /// compare against the literals "Accept" and "Edit".
        /// </summary>
        string mEditSpanText;
        bool mEditSpanEnabled = false;
        /// <summary>
        /// Starts true, unlike the other visibility flags, and nothing in this class changes it.
        /// </summary>
        bool mAddToCertVisible = true;
        string mAddText;
        bool mEntryVisible;
        bool mCalculateVisible;
        bool mPostProcessLabelVisible;
        bool mPostProcessVisible;
        bool mJoistSpacingVisible = false;
        bool mFLWVisible = false; 
        bool mFLWEnabled = false;
        bool mDLEnabled = false;
        bool mLLEnabled = false;
        bool mRestEnabled = false;
        bool mRestVisible = false;
        bool mPerpEnabled = false;
        bool mPerpVisible = false;
        bool mFloorEnabled = false;
        bool mFloorVisible = false;
        string mPerpWallEntryText;

        /// <summary>
        /// Only sets initial flags and captions; no loads exist yet and ValidateEntry is not
        /// called. For example, a lintel in timber frame shows the FLW and floor groups, both
        /// disabled, and hides the restraint and perpendicular groups.
        /// </summary>
        public CalculatorViewModel(DITMenuItem inMenuItem, eCalculatorType Calctype, calsavikEnumSystem whichsystem, bool ispostprocess, calsavikCS_MemberCalculator MemberToReplace = null) : base(inMenuItem, whichsystem)
        {
            mMemberToReplace = MemberToReplace; //if !=null, then we are updating a member post a change in MemberSize
            mWhichSystem = whichsystem;
            IsPostProcess = ispostprocess;
            CalculatorType = Calctype;
            MenuItem = inMenuItem;
            // The FLoad and lintel branches differ only in the wall caption and
            // PostProcessLabelVisible. In both, every group starts disabled until spans are
            // accepted.
            if (CalculatorType == eCalculatorType.JbVal138_FLoad)
            {
                FLWVisible = true;
                FLWEnabled = false;
                JoistSpacingVisible = false;
                PostProcessLabelVisible = true;
                PerpWallEntryText = "Bearer supports perpendicular load bearing walls";
                // Timber frame hides the restraint and perpendicular groups. Other systems show
                // them but leave them disabled.
                if (whichsystem == calsavikEnumSystem.ESystemTimberFrame)
                {
                    RestVisible = false;
                    RestEnabled = false;
                    PerpVisible = false;
                    PerpEnabled = false;
                    FloorVisible = true;
                    FloorEnabled = false;
                }
                else
                {
                    RestVisible = true;
                    RestEnabled = false;
                    PerpVisible = true;
                    PerpEnabled = false;
                    FloorVisible = true;
                    FloorEnabled = false;
                }
            }
            else if (CalculatorType == eCalculatorType.LintelTable)
            {
                FLWVisible = true;
                FLWEnabled = false;
                JoistSpacingVisible = false;
                PostProcessLabelVisible = false;
                PerpWallEntryText = "Lintel supports perpendicular load bearing walls";
                if (whichsystem == calsavikEnumSystem.ESystemTimberFrame)
                {
                    RestVisible = false;
                    RestEnabled = false;
                    PerpVisible = false;
                    PerpEnabled = false;
                    FloorVisible = true;
                    FloorEnabled = false;
                }
                else
                {
                    RestVisible = true;
                    RestEnabled = false;
                    PerpVisible = true;
                    PerpEnabled = false;
                    FloorVisible = true;
                    FloorEnabled = false;
                }
            }
            else //joist
            {
                JoistSpacingVisible = true;
                PostProcessLabelVisible= true;
                if (whichsystem == calsavikEnumSystem.ESystemTimberFrame)
                {
                    // Post-process joists start with ValidEntry true and with the perpendicular
                    // and floor groups already enabled. Plain joists start with everything
                    // disabled, and floor is also hidden.
                    if (ispostprocess)
                    {
                        ValidEntry = true;
                        RestVisible = false;
                        RestEnabled = false;
                        PerpVisible = false;
                        PerpEnabled = true;
                        FloorVisible = true;
                        FloorEnabled = true;
                    }
                    else
                    {
                        RestVisible = false;
                        RestEnabled = false;
                        PerpVisible = false;
                        PerpEnabled = false;
                        FloorVisible = false;
                        FloorEnabled = false;
                    }
                }
                else
                {
                    if (ispostprocess)
                    {
                        ValidEntry = true;
                        RestVisible = true;
                        RestEnabled = false;
                        PerpVisible = true;
                        PerpEnabled = true;
                        FloorVisible = true;
                        FloorEnabled = true;
                    }
                    else
                    {
                        RestVisible = false;
                        RestEnabled = false;
                        PerpVisible = true;
                        PerpEnabled = false;
                        FloorVisible = false;
                        FloorEnabled = false;
                    }
                }
                FLWVisible = false;
                PerpWallEntryText = "Joists support perpendicular load bearing walls";
            }
            
            // Caption priority is: a replacement member wins, then post-process, then a new
            // member.
            if (mMemberToReplace != null)
            {
                AddText = "Update Member";
            }
            else
            {
                if (ispostprocess)
                    AddText = "Add to common joist";
                else
                    AddText = "Add to current project";
            }
            // Starting in the "Accept" state keeps the spans editable and makes ValidateEntry
            // return false until the user accepts.
            EditSpanText = "Accept";
            EditSpanEnabled = false;
            EntryVisible = true;
            CalculateVisible = false;
        }

        /// <summary>
        /// Every branch flips EditSpanText and raises EnableSpansSupport with the opposite sense,
        /// then revalidates. So ValidEntry can only become true right after spans are accepted.
        /// </summary>
        public void EditSpansClicked()
        {
            //if spans are accepted, change to edit and disable screen
            //else change to accept and enable screen
            if (CalculatorType == eCalculatorType.JbVal138_FLoad)
            {
                if (EditSpanText == "Accept")
                {
                    EditSpanText = "Edit";
                    // The text is changed before the event fires, so a handler that reads
                    // EditSpanText sees the new state.
                    EnableSpansSupport(this, false);
                    FLWEnabled = true;
                    // For FLW-based calculators, accepting only enables FLW entry. CheckFLW then
                    // enables the other groups only if a positive FLW load already exists.
                    CheckFLW();
                }
                else
                {
                    // Returning to editing disables FLW, floor and restraint. Perp, DL and LL keep
                    // whatever state they had.
                    EditSpanText = "Accept";
                    EnableSpansSupport(this, true);
                    FLWEnabled = false;
                    FloorEnabled = false; //grey out restraints when FLW spans are being edited
                    RestEnabled = false;
                }
            }
            else if (CalculatorType == eCalculatorType.LintelTable)
            {
                if (EditSpanText == "Accept")
                {
                    EditSpanText = "Edit";
                    EnableSpansSupport(this, false);
                    FLWEnabled = true;
                    CheckFLW();
                }
                else
                {
                    EditSpanText = "Accept";
                    EnableSpansSupport(this, true);
                    FLWEnabled = false;
                    FloorEnabled = false; 
                    RestEnabled = false;
                }
            }
            else
            {
                // Joists have no FLW gate. Accepting enables restraint, perpendicular and floor
                // directly, and returning to editing disables the same three.
                if (EditSpanText == "Accept")
                {
                    EditSpanText = "Edit";
                    EnableSpansSupport(this, false);
                    RestEnabled = true;
                    PerpEnabled = true;
                    FloorEnabled = true;
                }
                else
                {
                    EditSpanText = "Accept";
                    EnableSpansSupport(this, true);
                    RestEnabled = false;
                    PerpEnabled = false;
                    FloorEnabled = false;
                }
            }
            ValidateEntry();
        }

        /// <summary>
        /// Every condition must hold. For example, a joist with spans valid for drawing, one dead
        /// UDL, one live UDL and EditSpanText "Edit" is valid; a lintel also needs at least one FLW
        /// UDL. AllLoads is dereferenced, so it must already be set, which AcceptSpans does the
        /// first time.
        /// </summary>
        public void ValidateEntry()
        {
            bool Valid = true;
            if (!SpanSuppColl.IsValidFordrawing)
                Valid = false;
            if (AllLoads.DeadLoadUDLColl.Count == 0)
                Valid = false;
            if (AllLoads.LiveLoadUDLColl.Count == 0)
                Valid = false;
            if ((CalculatorType == eCalculatorType.JbVal138_FLoad || CalculatorType == eCalculatorType.LintelTable) && AllLoads.FLWLoadUDLColl.Count == 0)
                Valid = false;

            // An entry counts as invalid while the spans are still open for editing, even if all
            // loads are present.
            if (EditSpanText == "Accept")
                Valid = false;

            ValidEntry = Valid;
        }

        public bool ValidEntry
        {
            get
            {
                return mValidEntry;
            }
            set
            {
                SetProperty(ref mValidEntry, value);
            }
        }
        
        //callback from CalculatorScreenView, from CalculatorMainView when calcEntry exits 
        public async void AcceptSpans(calsavikCS_SpanSupportCollection SpanSuppControlColl)
        {
            // Because the method is async void, callers cannot await it. When the length has
            // changed, mLastBeamLength and ValidEntry are updated only after the user dismisses
            // the warning.
            string warnmeg = "";
            //need to create new support controls as the entry screen has undergone some change
            SpanSuppColl = SpanSuppControlColl.Clone();

            // This branch runs on the first accept or after ClearEntryFields. Accepting again with
            // the same length skips both branches and leaves the loads untouched.
            if (mLastBeamLength == 0)
            {
                #region "Dead, Live and other loadings setup"
                //need to use a clone of the spansuppcontrols reason 
                //some entries may have been removed as not valid.
                if (AllLoads == null)
                {
                    //will happen the first time the screen is loaded
                    AllLoads = new solsaFen.calsavikLoads.calsavikAllLoads();
                }
                //final check on the dead loads so that the width and live loads are 100% accurate - must be done, or the checksum potentially fails at final
                AllLoads.DeadLoadUDLColl = new List<solsaFen.calsavikLoads.calsavikDeadLoadUDL>();
                // There is exactly one dead UDL over the whole length including overhangs: 40.0
                // for steel and 50.0 for any other system.
                if (WhichSystem == calsavikEnumSystem.ESystemSteel)
                    AllLoads.DeadLoadUDLColl.Add(new solsaFen.calsavikLoads.calsavikDeadLoadUDL(new calsavikCS_Position(0, SpanSuppColl.TotalLengthSpansAndSupports), 40.0));
                else
                    AllLoads.DeadLoadUDLColl.Add(new solsaFen.calsavikLoads.calsavikDeadLoadUDL(new calsavikCS_Position(0, SpanSuppColl.TotalLengthSpansAndSupports), 50.0));

                AllLoads.LiveLoadUDLColl = new List<solsaFen.calsavikLoads.calsavikLiveLoadUDL>();
                calsavikCS_LiveLoad liveload;
                // Timber frame gets a single live UDL using LiveLoadList[0] over the whole length,
                // so overhangs carry the same live load as the spans.
                if (WhichSystem == calsavikEnumSystem.ESystemTimberFrame)
                {
                    //need 185/125? for ofh - but this concept of using a live load for ofh
                    //does not work on a member with little ofh and a long span
                    //so instead for timber framing - the calculator model creates a point load 
                    //at supported lvl by ofh area * 1500 pascals.
                    liveload = LiveLoadList[0];
                    AllLoads.LiveLoadUDLColl.Add(new solsaFen.calsavikLoads.calsavikLiveLoadUDL(new calsavikCS_Position(0, SpanSuppColl.TotalLengthSpansAndSupports), liveload));
                }
                else
                {
                    // Here a position is read as a start and a length, as the B-side UDL shows.
                    // For example, A=600, a no-overhang length of 4000 and B=300 give [0,600] from
                    // LiveLoadCollection[1], [600,4000] from LiveLoadList[0] and [4600,300] from
                    // LiveLoadCollection[1]. The A-side UDL is added only for steel; the B-side
                    // UDL is added for any non-timber system.
                    if (SpanSuppColl.CantileverALength > 0 && WhichSystem == calsavikEnumSystem.ESystemSteel)
                    {
                        //need 185/125? for ofh
                        liveload = Globals.CurrentJobElement.CurrentAnalysis.LiveLoadCollection[1];
                        AllLoads.LiveLoadUDLColl.Add(new solsaFen.calsavikLoads.calsavikLiveLoadUDL(new calsavikCS_Position(0, SpanSuppColl.CantileverALength), liveload));
                    }

                    liveload = LiveLoadList[0];
                    
                    AllLoads.LiveLoadUDLColl.Add(new solsaFen.calsavikLoads.calsavikLiveLoadUDL(new calsavikCS_Position(SpanSuppColl.CantileverALength, SpanSuppColl.TotalLengthSpansAndSupportsNoOH), liveload));

                    if (SpanSuppColl.CantileverBLength > 0)
                    {
                        //need 185/125? for ofh
                        liveload = Globals.CurrentJobElement.CurrentAnalysis.LiveLoadCollection[1];
                        AllLoads.LiveLoadUDLColl.Add(new solsaFen.calsavikLoads.calsavikLiveLoadUDL(new calsavikCS_Position(SpanSuppColl.CantileverALength + SpanSuppColl.TotalLengthSpansAndSupportsNoOH, SpanSuppColl.CantileverBLength), liveload));
                    }
                }
                #endregion

                #region "FLW, RM, RLW and Walls"
                // FLW-based calculators also get RLW and RM UDLs with value 0.0 and a wall UDL
                // with default wall parameters, each spanning the full length. These are added
                // through AllLoads rather than assigned, unlike the dead and live collections
                // above.
                if (CalculatorType == eCalculatorType.JbVal138_FLoad || CalculatorType == eCalculatorType.LintelTable)
                {
                    solsaFen.calsavikLoads.calsavikRLWLoadUDL newrlw = new solsaFen.calsavikLoads.calsavikRLWLoadUDL(new calsavikCS_Position(0, SpanSuppColl.TotalLengthSpansAndSupports), 0.0);
                    AllLoads.AddRLWLoadUDL(newrlw);
                    solsaFen.calsavikLoads.calsavikRMLoadUDL newrmload = new solsaFen.calsavikLoads.calsavikRMLoadUDL(new calsavikCS_Position(0, SpanSuppColl.TotalLengthSpansAndSupports), 0.0);
                    AllLoads.AddRMLoadUDL(newrmload);
                    calsavikCS_WallParameters wpar = new calsavikCS_WallParameters();
                    solsaFen.calsavikLoads.calsavikWallLoadUDL newwall = new solsaFen.calsavikLoads.calsavikWallLoadUDL(new calsavikCS_Position(0, SpanSuppColl.TotalLengthSpansAndSupports), wpar);
                    AllLoads.AddWallLoadUDL(newwall);
                }
                #endregion
            }
            else if (SpanSuppControlColl.TotalLengthSpansAndSupports != mLastBeamLength)
            {
                //the Point Loads can no longer be filled in on every new member - as this routine may change
                //the spansuppcontrols mid way - and then we load the wrong data
                //do this at the end of a calculator session, created in 
                //CalculatorModel.FillFrameNonLoadInfo
                List<string> loadsRemoved = AllLoads.ChangeBeamLength(SpanSuppControlColl, Globals.CurrentJobElement.CurrentCountry, Globals.CurrentJobElement.CurrentSystem);
                // ChangeBeamLength returns descriptions of the loads it dropped, and each one
                // becomes a CRLF-terminated line. For example, ["A","B"] yields "A\r\nB\r\nPlease
                // confirm loading before designing.". When nothing was dropped, a generic
                // length-change note takes the place of the list.
                if (loadsRemoved != null && loadsRemoved.Count > 0)
                {
                    string notUsed = "";
                    foreach (string s in loadsRemoved)
                    {
                        notUsed += s + "\r\n";
                    }
                    warnmeg = notUsed;
                }

                if (String.IsNullOrEmpty(warnmeg))
                {
                    warnmeg = "Note when the beam length has been altered, span conditions have been changed.";
                    warnmeg += "\r\n";
                }

                warnmeg += "Please confirm loading before designing.";
                // The dialog is awaited, so the user must dismiss it before the new length is
                // recorded.
                await Globals.MessageBox(warnmeg, "Length has changed ...");
            }
            // The length is read from the passed collection, not the clone. It is recorded even on
            // the first accept, so the next accept compares against it.
            mLastBeamLength = SpanSuppControlColl.TotalLengthSpansAndSupports;
            ValidateEntry();
        }

        #region boolean plumbing
        //plumbing
        public string CommonTitle
        {
            get
            {
                return mCommonTitle;
            }
            set
            {
                SetProperty(ref mCommonTitle, value);
            }
        }
        public string MemberTitle
        {
            get
            {
                return mMemberTitle;
            }
            set
            {
                SetProperty(ref mMemberTitle, value);
            }
        }
        public bool IsSpecialLoadCase
        {
            get
            {
                return mIsSpecialLoadCase;
            }
            set
            {
                SetProperty(ref mIsSpecialLoadCase, value);
            }
        }
        /// <summary>
        /// Setting this directly does not raise EnableSpansSupport or change the enabled groups;
        /// EditSpansClicked performs the full switch.
        /// </summary>
        public string EditSpanText
        {
            get
            {
                return mEditSpanText;
            }
            set
            {
                SetProperty(ref mEditSpanText, value);
            }
        }
        /// <summary>
        /// Changed from outside through EnableSpanEditButton, and forced false by ClearEntryFields.
        /// </summary>
        public bool EditSpanEnabled
        {
            get
            {
                return mEditSpanEnabled;
            }
            set
            {
                SetProperty(ref mEditSpanEnabled, value);
            }
        }
        public string AddText
        {
            get
            {
                return mAddText;
            }
            set
            {
                SetProperty(ref mAddText, value);
            }
        }
        public bool EntryVisible
        {
            get
            {
                return mEntryVisible;
            }
            set
            {
                SetProperty(ref mEntryVisible, value);
            }
        }

        public bool CalculateVisible
        {
            get
            {
                return mCalculateVisible;
            }
            set
            {
                SetProperty(ref mCalculateVisible, value);
            }
        }

        public bool PostProcessLabelVisible
        {
            get
            {
                return mPostProcessLabelVisible;
            }
            set
            {
                SetProperty(ref mPostProcessLabelVisible, value);
            }
        }

        public bool PostProcessVisible
        {
            get
            {
                return mPostProcessVisible;
            }
            set
            {
                SetProperty(ref mPostProcessVisible, value);
            }
        }

        public bool JoistSpacingVisible
        {
            get
            {
                return mJoistSpacingVisible;
            }
            set
            {
                SetProperty(ref mJoistSpacingVisible, value);
            }
        }

        public bool FLWVisible
        {
            get
            {
                return mFLWVisible;
            }
            set
            {
                SetProperty(ref mFLWVisible, value);
            }
        }
        
        public bool FLWEnabled
        {
            get
            {
                return mFLWEnabled;
            }
            set
            {
                SetProperty(ref mFLWEnabled, value);
            }
        }

        public bool DLEnabled
        {
            get
            {
                return mDLEnabled;
            }
            set
            {
                SetProperty(ref mDLEnabled, value);
            }
        }
        public bool LLEnabled
        {
            get
            {
                return mLLEnabled;
            }
            set
            {
                SetProperty(ref mLLEnabled, value);
            }
        }
        public bool RestEnabled
        {
            get
            {
                return mRestEnabled;
            }
            set
            {
                SetProperty(ref mRestEnabled, value);
            }
        }
        public bool RestVisible
        {
            get
            {
                return mRestVisible;
            }
            set
            {
                SetProperty(ref mRestVisible, value);
            }
        }
        
        public bool PerpEnabled
        {
            get
            {
                return mPerpEnabled;
            }
            set
            {
                SetProperty(ref mPerpEnabled, value);
            }
        }
        public bool PerpVisible
        {
            get
            {
                return mPerpVisible;
            }
            set
            {
                SetProperty(ref mPerpVisible, value);
            }
        }
        public bool FloorEnabled
        {
            get
            {
                return mFloorEnabled;
            }
            set
            {
                SetProperty(ref mFloorEnabled, value);
            }
        }
        public bool FloorVisible
        {
            get
            {
                return mFloorVisible;
            }
            set
            {
                SetProperty(ref mFloorVisible, value);
            }
        }

        public string PerpWallEntryText
        {
            get
            {
                return mPerpWallEntryText;
            }
            set
            {
                SetProperty(ref mPerpWallEntryText, value);
            }
        }
       
        public bool AddToCertVisible
        {
            get
            {
                return mAddToCertVisible;
            }
            set
            {
                SetProperty(ref mAddToCertVisible, value);
            }
        }

        /// <summary>
        /// The scan stops at the first FLW UDL with a value above zero. An empty collection, or one
        /// where every value is zero or less, disables all five groups.
        /// </summary>
        public void CheckFLW()
        {
            bool HasFLW = false;
            foreach (solsaFen.calsavikLoads.calsavikFLWLoadUDL flwload in AllLoads.FLWLoadUDLColl)
            {
                if (flwload.Value > 0)
                {
                    HasFLW = true;
                    break;
                }
            }
            DLEnabled = HasFLW;
            LLEnabled = HasFLW;
            RestEnabled = HasFLW;
            PerpEnabled = HasFLW;
            FloorEnabled = HasFLW;
        }

        #region ExternalCallsfromScreen
        /// <summary>
        /// Thin entry points that the screen calls to change flags without knowing the calculator
        /// type.
        /// </summary>
        public void EnableSpanEditButton(bool toggle)
        {
            EditSpanEnabled = toggle;
        }
        /// <summary>
        /// For FLW-based calculators, switching on defers to CheckFLW for the dependent groups,
        /// while switching off only disables FLW and leaves the rest as they were. For joists, DL,
        /// LL and restraint follow the toggle; perpendicular and floor are not touched.
        /// </summary>
        public void EnableLoadEntry(bool toggle)
        {
            
            if (CalculatorType == eCalculatorType.JbVal138_FLoad || CalculatorType == eCalculatorType.LintelTable)
            {
                FLWEnabled = toggle;
                if (toggle)
                    CheckFLW();

            }
            else
            {
                DLEnabled = toggle;
                LLEnabled = toggle;
                RestEnabled = toggle;
            }
        }
        /// <summary>
        /// Resetting mLastBeamLength to zero makes the next AcceptSpans seed default loads again.
        /// Accepted spans are returned to editing through EditSpansClicked; spans already being
        /// edited stay editable. Either way the entry is revalidated.
        /// </summary>
        public void ClearEntryFields()
        {
            // The new span collection is empty. AllLoads is cleared in place, so it must already
            // exist, meaning AcceptSpans has run at least once.
            SpanSuppColl = new calsavikCS_SpanSupportCollection();
            AllLoads.ClearPointLoads();
            AllLoads.ClearUDLs();
            AllLoads.ClearWallPointLoads();
            mLastBeamLength = 0;
            // The button is disabled before any toggle, so the user cannot accept the empty spans
            // that just replaced the old ones.
            EnableSpanEditButton(false);
            if (EditSpanText == "Edit")
                EditSpansClicked();
            else
                ValidateEntry();
            // These are forced off after the toggle, which may have just enabled none of them or
            // (for the "Accept" path) left earlier values. FloorEnabled is not in this list.
            RestEnabled = false;
            DLEnabled = false;
            LLEnabled = false;
            FLWEnabled = false;
            PerpEnabled = false;
        }
        /// <summary>
        /// Builds a marker string and writes it into the "VALUE_ONLY_CALCULATOR" input field. For
        /// example, A=600 only gives "OHA=600|"; B=300 only gives "OHB=300"; both with a load on an
        /// overhang give "OHA=600|OHB=300|OHLOAD".
        /// </summary>
        public void ShowOutriggerField()
        {
            string FieldName = "";
            if (SpanSuppColl.CantileverALength > 0)
                FieldName = "OHA=" + SpanSuppColl.CantileverALength.ToString() + "|";
            if (SpanSuppColl.CantileverBLength > 0)
                FieldName += "OHB=" + SpanSuppColl.CantileverBLength.ToString();

            bool HasPoint = false;
            // A-side tests: any wall point load with SpanNo -1 or -2, any floor or roof
            // concentrated load starting before A, or any positive RLW UDL whose running start is
            // still below A. For example, with A=600 and RLW lengths 400 (value 0) then 500 (value
            // 2), the second starts at 400, which is below 600, so it is flagged.
            if (SpanSuppColl.CantileverALength > 0)
            {
                foreach (solsaFen.calsavikLoads.calsavikPointLoad_Wall point in AllLoads.PointLoadWallColl)
                    if (point.SpanNo == -1 || point.SpanNo == -2)
                        HasPoint = true;
                foreach (solsaFen.calsavikLoads.calsavikPointLoad_FloorConcentrated point in AllLoads.PointLoadFloorConcentratedColl)
                    if (point.Position.StartPos < SpanSuppColl.CantileverALength)
                        HasPoint = true;
                foreach (solsaFen.calsavikLoads.calsavikPointLoad_RoofConcentrated point in AllLoads.PointLoadRoofConcentratedColl)
                    if (point.Position.StartPos < SpanSuppColl.CantileverALength)
                        HasPoint = true;
                // The RLW walk assumes the UDLs are contiguous segments from 0 in list order. It
                // sums each Length, truncated to int, and ignores each StartPos.
                int startcnt = 0;
                foreach (solsaFen.calsavikLoads.calsavikRLWLoadUDL udl in AllLoads.RLWLoadUDLColl)
                {
                    if (startcnt >= SpanSuppColl.CantileverALength)
                        break;
                    if (udl.Value > 0)
                    {
                        HasPoint = true;
                        break;
                    }
                    startcnt += (int)udl.Position.Length;
                }
            }

            // B-side tests: wall SpanNo -2, concentrated loads starting past total minus B, or a
            // positive RLW UDL whose running end passes that point. For example, with a total of
            // 5000 and B=300 the threshold is 4700, so a positive UDL running from 4000 with
            // length 1000 ends at 5000 and is flagged.
            if (SpanSuppColl.CantileverBLength > 0)
            {
                foreach (solsaFen.calsavikLoads.calsavikPointLoad_Wall point in AllLoads.PointLoadWallColl)
                {
                    if (point.SpanNo == -2)
                        HasPoint = true;
                }
                foreach (solsaFen.calsavikLoads.calsavikPointLoad_FloorConcentrated point in AllLoads.PointLoadFloorConcentratedColl)
                    if (point.Position.StartPos > (SpanSuppColl.TotalLengthSpansAndSupports - SpanSuppColl.CantileverBLength))
                        HasPoint = true;
                foreach (solsaFen.calsavikLoads.calsavikPointLoad_RoofConcentrated point in AllLoads.PointLoadRoofConcentratedColl)
                    if (point.Position.StartPos > (SpanSuppColl.TotalLengthSpansAndSupports-SpanSuppColl.CantileverBLength))
                        HasPoint = true;
                int startcnt = 0;
                foreach (solsaFen.calsavikLoads.calsavikRLWLoadUDL udl in AllLoads.RLWLoadUDLColl)
                {
                    if (startcnt+udl.Position.Length > (SpanSuppColl.TotalLengthSpansAndSupports - SpanSuppColl.CantileverBLength))
                        if (udl.Value > 0)
                        {
                            HasPoint = true;
                            break;
                        }
                    startcnt += (int)udl.Position.Length;
                }
            }

            //get and set the messageField
            galriTia.calsavikSCR_InputField field = ScreenObj.FindInputField("VALUE_ONLY_CALCULATOR", false);
            // If no such field exists on the screen, the computed string is discarded.
            if (field != null)
            {
                if (HasPoint)
                {
                    //append the FieldName
                    FieldName += "|" + "OHLOAD"; ;
                }
                field.Value = FieldName;
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// The alert's task is not awaited, so this handler returns before the user dismisses the
        /// alert.
        /// </summary>
        private void HandleScenarioMessage(object sender, solsaFen.ScreenMesageEventArgs e)
        {
            Application.Current.MainPage.DisplayAlert("Calculator", e.Message, "Ok");
        }

        /// <summary>
        /// The first post-process entry is merged into the selected member itself: load cases,
        /// reactions, opening data and notes. Every later entry becomes a transitory sub-member.
        /// Calculator members are refreshed only after all dialogs have finished, since each one is
        /// awaited in turn.
        /// </summary>
        public async void ProcessOpeningsMembers(CalculatorPostProcessEventArgs e)
        {
            //indicates that a member with brackets has already been selected.
            bool OrigMemberHasBracket = false;
            calsavikColl_Brackets.enumDesignBracketsFor typ = calsavikColl_Brackets.enumDesignBracketsFor.Undefined;
            int id = 0;

            // A note whose UniqueID contains "Bracket" marks a bracket, and the text after the
            // first '_' picks its type. 1 gives Web, 2 gives WebParallel, and anything else,
            // including a failed parse that leaves 0, gives Bottom. For example, "Bracket_2" gives
            // WebParallel. The last matching note wins, and an ID without '_' throws on [1].
            foreach (calsavikCS_InstallationNote note in e.SelectedMember.ResultsBase().Notes)
            {
                if (note.UniqueID.IndexOf("Bracket") >= 0)
                {
                    OrigMemberHasBracket = true;
                    int.TryParse(note.UniqueID.Split(new char[] { '_' })[1], out id);
                    if (id == 1)
                        typ = calsavikColl_Brackets.enumDesignBracketsFor.Web;
                    else if (id == 2)
                        typ = calsavikColl_Brackets.enumDesignBracketsFor.WebParallel;
                    else
                        typ = calsavikColl_Brackets.enumDesignBracketsFor.Bottom;
                }
            }

            // Makes sure the list exists, since sub-members are appended to it below.
            if (e.SelectedMember.TransitorySubMembers == null)
                e.SelectedMember.TransitorySubMembers = new List<calsavikCS_MemberCalculator>();
            // Index 0 is read unconditionally, so PostProcessMember must contain at least one
            // entry.
            calsavikCS_ScenarioDesign CheckMember = e.PostProcessMember[0].Scenario;
            List<calsavikCS_InstallationNote> InstNotes = e.PostProcessMember[0].InstallNotes;
            if (CheckMember != null)
            {
                #region Special Case check for Walls supporting walls with openings
                if (e.SelectedMember.WebPenetrationCases.Count > 0)
                {
                    string question = "You have previously designed this member to cater for web holes. The current web hole does not include an allowance for this opening. Would you like to clear the current web hole locations?";
                    var notUsed = new YesNoPopup(question, "Yes", "No");
                    // Only the exact answer "Yes" clears the cases. Any other answer relabels the
                    // heading of every existing web penetration case.
                    string res = await Globals.AskQuestion(question, "Yes", "No");
                    if (res == "Yes")
                    {
                        e.SelectedMember.WebPenetrationCases.Clear();
                    }
                    else
                    {
                        int s = 1;
                        foreach (calsavikCS_MemberCalculator.calsavikColl_WebPenetrationCase wpc in e.SelectedMember.WebPenetrationCases)
                        {
                            wpc.Heading = "Common joists only - not supporting concentrated loads from jamb studs";
                            s += 1;
                        }
                    }
                }
                #endregion

                // The check scenario's load cases and reactions are appended to the selected
                // member's results rather than replacing them, and reactions keep their support
                // number.
                e.SelectedMember.PerpendicularWalls = true;
                foreach (calsavikCS_LoadCase lc in ((calsavikCS_Results)CheckMember.Results).LoadCaseCollection)
                    ((calsavikCS_Results)e.SelectedMember.ScenarioDesign.Results).LoadCaseCollection.Add(lc);
                foreach (calsavikCS_LoadCaseSupportReactions suppreacts in ((calsavikCS_Results)CheckMember.Results).Reactions)
                    foreach (calsavikCS_LoadCaseReaction react in suppreacts)
                        ((calsavikCS_Results)e.SelectedMember.ScenarioDesign.Results).Reactions.AddReaction(react.SuNo, react);

                // Walls are paired by list position, so both collections must list the same walls
                // in the same order. Only walls with a positive Opening copy their opening values
                // across.
                int wallIndex;
                wallIndex = 0;
                //processing for openings
                foreach (solsaFen.calsavikLoads.calsavikPointLoad_Wall point in CheckMember.AllLoads.PointLoadWallColl)
                {
                    if (point.Opening > 0)
                    {
                        e.SelectedMember.ScenarioDesign.AllLoads.PointLoadWallColl[wallIndex].Opening = point.Opening;
                        e.SelectedMember.ScenarioDesign.AllLoads.PointLoadWallColl[wallIndex].Opening_Equiv_RLW = point.Opening_Equiv_RLW;
                    }
                    wallIndex++;
                }

                // Notes are skipped when the selected member already has one with the same
                // ShortText, ignoring case.
                foreach (calsavikCS_InstallationNote inote in InstNotes)
                {
                    if (!NoteInMember(e.SelectedMember, inote))
                        ((calsavikCS_Results)e.SelectedMember.ScenarioDesign.Results).Notes.Add(inote);
                }

                //advise the user that the bracket of the common joist must be re-designed
                if (OrigMemberHasBracket)
                {
                    // After the warning, the user is shown the bracket selection for the selected
                    // member. Any non-null popup result is echoed back in a message.
                    await Globals.MessageBox("The bracket selected for the common joist may no longer be suitable.  Please re-design the connection for the new loading condition.", "designIT");
                    var bracketPopup = new BracketSelectionPage(this, e.SelectedMember, typ, Application.Current.MainPage.Width, Application.Current.MainPage.Height);
                    object popupResult = await Application.Current.MainPage.ShowPopupAsync(bracketPopup);
                    if (popupResult != null)
                    {
                        await Globals.MessageBox(popupResult.ToString(), "Bracket design");
                    }
                }
            }
            // When extra entries exist, the selected member is relabelled. Each extra entry
            // produces one sub-member, starting from index 1.
            if (e.PostProcessMember.Count > 1)
            {
                e.SelectedMember.MemberCode = "Floor joist supporting offset load bearing wall/s";

                for (int i = 1; i < e.PostProcessMember.Count; i++)
                {
                    CheckMember = e.PostProcessMember[i].Scenario;
                    InstNotes = e.PostProcessMember[i].InstallNotes;
                    // The sub-member starts from the selected member's scenario without results.
                    // It then takes a clone of the check scenario's loads, plus the check
                    // scenario's results and product, with that product also set on the results.
                    calsavikCS_ScenarioDesign AddMemberScenario = e.SelectedMember.ScenarioDesign.CloneWithoutResults();
                    AddMemberScenario.AllLoads = CheckMember.AllLoads.Clone();

                    AddMemberScenario.Results = CheckMember.Results;
                    AddMemberScenario.ProductAndSection = CheckMember.ProductAndSection;
                    AddMemberScenario.Results.ProductAndSection = CheckMember.ProductAndSection;
                    // A fresh CalculatorModel is created for each sub-member. The member is added
                    // to TransitorySubMembers before FinishJoistMember receives it by ref.
                    designIT7.Models.CalculatorModel fp = new designIT7.Models.CalculatorModel(this, null);
                    solsaFen.Members.calsavikCS_MemberCalculator AddMember = fp.CreateJoistMember(AddMemberScenario, e.SpansSupportImage, null, false);
                    e.SelectedMember.TransitorySubMembers.Add(AddMember);
                    fp.FinishJoistMember(ref AddMember, AddMemberScenario, "", "");
                    AddMember.MemberCode = "Floor joist supporting jamb studs in offset load bearing wall/s";


                    // Notes from each extra scenario go onto the selected member's results, not
                    // the sub-member's.
                    foreach (calsavikCS_InstallationNote inote in InstNotes)
                    {
                        if (!NoteInMember(e.SelectedMember, inote))
                            ((calsavikCS_Results)e.SelectedMember.ScenarioDesign.Results).Notes.Add(inote);
                    }

                    // The question is asked only when the selected member had a bracket and a
                    // bracket exists for the sub-member's size. The bracket page opens only if the
                    // popup returns the bool true.
                    if (OrigMemberHasBracket && MemberHasBrackets(AddMember.ProductAndSection()))
                    {
                        string question = "An alternate size to the common joist is required." + "Do you wish to assign a bracket to this member ? ";
                        var yesNoPopup = new YesNoPopup(question, "Yes", "No");
                        object popupResult = await Application.Current.MainPage.ShowPopupAsync(yesNoPopup);
                        if (popupResult is bool)
                        {
                            bool b = (bool)popupResult;
                            if (b)
                            {
                                var bracketPopup = new BracketSelectionPage(this, AddMember, typ, Application.Current.MainPage.Width, Application.Current.MainPage.Height);
                                popupResult = await Application.Current.MainPage.ShowPopupAsync(bracketPopup);
                                if (popupResult != null)
                                {
                                    await Globals.MessageBox(popupResult.ToString(), "Bracket design");
                                }
                            }
                        }
                    }
                }

            }
            RefreshCalculatorMembers();
        }

        /// <summary>
        /// Unlike ProcessOpeningsMembers, every entry, including the first, becomes a sub-member,
        /// and the selected member's own results are not changed. Its description is overwritten
        /// before the loop. Each sub-member is added to TransitorySubMembers only after its bracket
        /// dialogs finish.
        /// </summary>
        public async void ProcessConcentratedMembers(CalculatorPostProcessEventArgs e)
        {
            //indicates that a member with brackets has already been selected.
            bool OrigMemberHasBracket = false;
            calsavikColl_Brackets.enumDesignBracketsFor typ = calsavikColl_Brackets.enumDesignBracketsFor.Undefined;
            int id = 0;

            foreach (calsavikCS_InstallationNote note in e.SelectedMember.ResultsBase().Notes)
            {
                if (note.UniqueID.IndexOf("Bracket") >= 0)
                {
                    OrigMemberHasBracket = true;
                    int.TryParse(note.UniqueID.Split(new char[] { '_' })[1], out id);
                    if (id == 1)
                        typ = calsavikColl_Brackets.enumDesignBracketsFor.Web;
                    else if (id == 2)
                        typ = calsavikColl_Brackets.enumDesignBracketsFor.WebParallel;
                    else
                        typ = calsavikColl_Brackets.enumDesignBracketsFor.Bottom;
                }
            }

            if (e.SelectedMember.TransitorySubMembers == null)
                e.SelectedMember.TransitorySubMembers = new List<calsavikCS_MemberCalculator>();
            e.SelectedMember.MemberDescription = " Floor joists supporting offset load bearing wall/s";
            foreach (designIT7.Models.PostProcessAdditionalMember PostAddMember in e.PostProcessMember)
            {
                switch (e.CalcType)
                {
                    case CalculatorPostProcessEventArgs.eCalcType.WallsSupportingTG:
                        break;
                    case CalculatorPostProcessEventArgs.eCalcType.LintelSupportingTG:
                        break;
                    case CalculatorPostProcessEventArgs.eCalcType.WallsSupportingGT:
                        break;
                    case CalculatorPostProcessEventArgs.eCalcType.LintelSupportingGT:
                        break;
                    default:
                        break;
                }
                // The check scenario is passed to CreateJoistMember and FinishJoistMember as it
                // is, without cloning.
                calsavikCS_ScenarioDesign CheckMember = PostAddMember.Scenario;
                designIT7.Models.CalculatorModel fp = new designIT7.Models.CalculatorModel(this, null);
                calsavikCS_MemberCalculator AddMember = fp.CreateJoistMember(CheckMember, e.SpansSupportImage, null, false);
                fp.FinishJoistMember(ref AddMember, CheckMember, "", "");
                if (OrigMemberHasBracket && MemberHasBrackets(AddMember.ProductAndSection()))
                {
                    
                    string question = "An alternate size to the common joist is required." + "Do you wish to assign a bracket to this member ? ";
                    // The action sheet returns the chosen button text, so only "Yes" opens the
                    // bracket selection.
                    string res = await Application.Current.MainPage.DisplayActionSheet(question,"Yes","No");
                    if (res=="Yes")
                    {
                        var bracketPopup = new BracketSelectionPage(this, AddMember, typ, Application.Current.MainPage.Width, Application.Current.MainPage.Height);
                        object popupResult = await Application.Current.MainPage.ShowPopupAsync(bracketPopup);
                        if (popupResult != null)
                        {
                            await Globals.MessageBox(popupResult.ToString(), "Bracket design");
                        }
                    }
                }
                // Walls cases (TG and GT) are labelled as concentrated loads. The lintel cases and
                // any other type are labelled as jamb studs.
                if (e.CalcType == CalculatorPostProcessEventArgs.eCalcType.WallsSupportingTG || e.CalcType == CalculatorPostProcessEventArgs.eCalcType.WallsSupportingGT)
                {
                    AddMember.MemberDescription = " Floor joists supporting concentrated loads in offset load bearing wall/s";
                }
                else
                {
                    AddMember.MemberDescription = " Floor joists supporting jamb studs in offset load bearing wall/s";
                }
                // Duplicates are checked against the selected member, but notes that pass are
                // added to the sub-member's results.
                foreach (calsavikCS_InstallationNote note in PostAddMember.InstallNotes)
                {
                    if (!NoteInMember(e.SelectedMember, note))
                        ((calsavikCS_Results)AddMember.ScenarioDesign.Results).Notes.Add(note);
                }

                e.SelectedMember.TransitorySubMembers.Add(AddMember);
            }
        }


        /// <summary>
        /// The match is on ShortText compared in lower case. For example, "Fix A" and "fix a"
        /// match. Only the notes in ScenarioDesign.Results are searched.
        /// </summary>
        public bool NoteInMember(calsavikCS_MemberCalculator member, calsavikCS_InstallationNote note)
        {
            foreach (calsavikCS_InstallationNote innote in ((calsavikCS_Results)member.ScenarioDesign.Results).Notes)
            {
                if (innote.ShortText.ToLower()==note.ShortText.ToLower())
                    return true;
            }
            return false;
        }
        //indicates whether the member passed as ps has a bracket allocated to it.
        public bool MemberHasBrackets(calsavikCS_ProductAndSection ps)
        {
            // Looks up the current analysis's bracket collection by section count and section,
            // using DesignationOrbetter coverage. Returns true when at least one bracket comes
            // back.
            return Globals.CurrentJobElement.CurrentAnalysis.BracketCollection.GetBracketForSize(ps.NumSections, ps.Section, calsavikCS_Bracket.calsavikEnumBracketCoverage.DesignationOrbetter).Count > 0;
        }
        

    }
}
