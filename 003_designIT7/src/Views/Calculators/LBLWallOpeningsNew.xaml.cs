/*
 * Popup that checks whether a floor joist can carry the concentrated loads from wall openings and,
 * where it cannot, finds a stronger member for each opening. The constructor builds one numeric
 * entry per wall load on the view model and records entered widths in mOpenings and wall
 * identifiers in mTags, both by row index. Calculating clones the joist scenario and runs each
 * opening's wall on its own through RunPointLoads. After each run CheckResults either accepts the
 * member or steps it up: single non-solid section, then two sections, then successively deeper
 * solid sizes, until it passes or no size remains. UpdateOutput then groups walls by the member
 * that passed, writes the summary text and builds m_AdditionalMembers, which Accept hands back
 * when the popup closes.
 */
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Maui.Views;
using designIT7.CustomControls;
using designIT7.Helpers;
using designIT7.Models;
using designIT7.ViewModels;
using designIT7.Views.Calculators;
using WinRT;
using solsaFen;
using solsaFen.calsavikLoads;
using solsaFen.Matrix;
using galriTia;
using Microsoft.Maui.Graphics.Platform;
using Microsoft.VisualBasic;
using SkiaSharp;
using solsaFen.Results;
using solsaFen.Members;
using System.Security.Cryptography.X509Certificates;
using DateTime = System.DateTime;

namespace designIT7.Views.Calculators;

public partial class LBLWallOpeningsNew : CommunityToolkit.Maui.Views.Popup
{
	/// <summary>
	/// Working state shared by TestOpenings and CheckResults during one opening's sizing loop;
	/// because mResultsStuff is a field, writes made by CheckResults are seen directly by the
	/// caller's do-while condition.
	/// </summary>
	private struct ResultsStuff
	{
		/// <summary>
		/// Outcome of the latest run for the opening under test; CheckResults may turn a passing
		/// run into a failure.
		/// </summary>
		public bool PointLoadPassed;
		/// <summary>
		/// Set by CheckResults to end the retry loop, either on a pass, when no deeper size is
		/// available, or after an exception.
		/// </summary>
		public bool ExitLoop;
		/// <summary>
		/// Copied from the double checkbox; when false, a two-section non-solid member is rejected
		/// even if its run passes.
		/// </summary>
		public bool IncreaseIBeam ;
		/// <summary>
		/// Results of the latest run; replaced with an empty result set when CheckResults switches
		/// to a solid product.
		/// </summary>
		public calsavikCS_MatrixCollatedScenarioResults SaveResults;
	}
	/// <summary>
	/// Per-wall record built by PopulateWallMembers in the same order as mOpenings; TestOpenings
	/// fills Scenario and EquivRLW for walls whose opening passed, and UpdateOutput reads them to
	/// group walls by member.
	/// </summary>
	private struct structWallMembers
	{
		public long Opening;
		public string Text;
		/// <summary>
		/// Copied from the calculator scenario's wall load; UpdateOutput adds an end-trimmer note
		/// when this is negative.
		/// </summary>
		public int SpanNo;
		/// <summary>
		/// Equivalent roof load width left by the passing run for this wall's opening.
		/// </summary>
		public decimal EquivRLW;
		public calsavikCS_ScenarioDesign Scenario;
	}
	/// <summary>
	/// Built by UpdateOutput: element 0 stands for the common joist and each later element for one
	/// distinct alternative member; returned to the caller by btnAccept_Clicked.
	/// </summary>
	private List<PostProcessAdditionalMember> m_AdditionalMembers ;
	ScreenViewModel mViewModel;
	private calsavikCS_MemberCalculator mMemberCalculator;
	/// <summary>
	/// Clone of the calculator's scenario carrying every entered opening; CheckResults clones it
	/// for the deflection comparison, and it collects the merged results of walls that pass on the
	/// common joist.
	/// </summary>
	private calsavikCS_ScenarioDesign CopyOfMemberScenario;
	private TwoDImageView mImage;
	private TwoDImageView.Wall_Concentrated Wall_;
	private calsavikAllLoads mAllloads;
	private ImageContentView ImagesView;
	/// <summary>
	/// Set to Cancel by the close button; not set on accept, where the result travels in the
	/// CloseAsync argument instead.
	/// </summary>
	public eCloseJob PopupResult;
	/// <summary>
	/// Opening width per entry row, 0 when the entry is empty or out of range; the index matches
	/// the entry's Tag and mTags.
	/// </summary>
	private List<int> mOpenings = new List<int>();
	/// <summary>
	/// Wall text plus ",RLW" or ",FLW" per entry row; only the part before the comma is used to
	/// match walls.
	/// </summary>
	private List<string> mTags = new List<string>();
	private bool mwallentry;
	/// <summary>
	/// True once any wall load carries roof load width; it decides whether the CALC_OPENINGS
	/// guidance is shown.
	/// </summary>
	private bool mForRoofs = false;
	public string ErrorMessage
	{
		get
		{
			return mErrorMessage;
		}
		set
		{
			mErrorMessage = value;
		}
	}
	private string mErrorMessage;  	
	/// <summary>
	/// Guards OnPropertyChanged so the initial guidance display happens only on the first Parent
	/// change.
	/// </summary>
	private bool mInit;
	private byte[] mSpansSupportImage;

	private structWallMembers[] m_WallMembers;
	private ResultsStuff mResultsStuff ;
	/// <summary>
	/// Sizes the popup to 80% of the parent's width and 95% of its height, then adds one entry row
	/// per wall load; Calculate and Accept both start disabled until a valid width is entered and a
	/// calculation passes.
	/// </summary>
	public LBLWallOpeningsNew(ScreenViewModel aViewModel, calsavikCS_MemberCalculator aMember, byte[] SpansSupportImage, double parentwidth, double parentheight)
	{
		Size = new Microsoft.Maui.Graphics.Size(parentwidth * 0.8, parentheight * 0.95);
		InitializeComponent();

		mSpansSupportImage = SpansSupportImage;
        mViewModel = aViewModel;
        mMemberCalculator = aMember;
        BindingContext = mViewModel;
        // The cast requires the calculator's scenario to be a calsavikCS_MatrixDesign; any other
        // type throws an InvalidCastException here.
        stckTitle.Text = ((calsavikCS_MatrixDesign)aMember.ScenarioDesign).ProductAndSection.ToStringPretty() + " as the common floor joist ";
		string text = "Walls supporting floor loads only";
        int row = 0;
        mAllloads = aViewModel.AllLoads;
        string tag = "";
        foreach (calsavikPointLoad_Wall pl  in mAllloads.PointLoadWallColl)
        {
            // A single wall with roof load width switches the heading and mForRoofs for the whole
            // popup; later floor-only walls do not switch them back.
            if (pl.RLW > 0d)
            {
                text = "Walls supporting roof loads only";
                mForRoofs = true;
                tag = pl.Text + ",RLW";
            }
            else {
                tag = pl.Text + ",FLW";
            }

                grdWall.RowDefinitions.Add(new RowDefinition { Height = 50d });
            // The entry limits match the 600 to 10000 mm range EntryWall_TextChanged enforces; Tag
            // holds the row index that maps the entry back to mOpenings and mTags.
            var entry = new calsavikLabelNumericEntry { LabelText = "Wall " + pl.Text, MaximumValue = 10000, MinimumValue = 600, NumDecimalPlaces = 0, Margin = new Thickness(10), Tag = row.ToString(), HeightRequest = 40d, Col1Length = 1, Col2Length = 1, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            // A placeholder 0 keeps mOpenings the same length as the entries, so every wall starts
            // with no opening.
            mOpenings.Add(0);
            mTags.Add(tag);                

                entry.Focused += numtext_focused;
                entry.TextChanged += EntryWall_TextChanged;
                // Entries sit two grid rows below their index and span both columns.
                grdWall.Add(entry, 0, row + 2);
                grdWall.SetColumnSpan(entry, 2);
                row += 1;
            
        }
		ParentResized();  
		lblWallsSupp.Text = text;
		btnCalc.IsEnabled = false;
		btnAccept.IsEnabled = false;

    }
    /// <summary>
    /// Focusing any width entry hides the previous results and brings back the guidance images, so
    /// stale output is not shown while a value is edited.
    /// </summary>
    private void numtext_focused(object sender,FocusEventArgs e) {
		stckOutput.IsVisible = false;
		stackOpenImage.IsVisible = true;	
		if (mForRoofs)
		{
			DisplayAction("CALC_OPENINGS", null);
		}else
		{
			DisplayAction("", null);
        }
		
    }
    /// <summary>
    /// Replaces the diagram with a fresh TwoDImageView in the perpendicular-walls context; each
    /// call discards the previous view.
    /// </summary>
    public void ParentResized()
    {
		mImage = new TwoDImageView(mViewModel, 180) {HorizontalOptions =LayoutOptions.FillAndExpand,VerticalOptions =LayoutOptions.FillAndExpand};
		mImage.Context = TwoDImageView.eContext.PerpWalls;
		stckImage.Children.Clear();
		stckImage.Children.Add(mImage);
        mImage.Rebuild(-1, mImage.Context);
		mImage.canvasView.InvalidateSurface();
        mImage.Rebuild();        
		mImage.canvasView.InvalidateSurface();
    }
    /// <summary>
    /// Keeps mOpenings and the Calculate button in step with the entry text; any edit disables
    /// Accept because earlier results no longer match the inputs.
    /// </summary>
    private void EntryWall_TextChanged(object sender, TextChangedEventArgs e)
    {
        calsavikLabelNumericEntry _Entry = (calsavikLabelNumericEntry)sender;
        int i;
        // A Tag that does not parse leaves i at 0, so the first row's opening would be updated.
        Int32.TryParse(_Entry.Tag, out i);	
		btnAccept.IsEnabled = false;
        int _v;
        if (int.TryParse(_Entry.Text, out _v))
        {
            // Example: 450 is below 600, so the opening is stored as 0 and Calculate is disabled;
            // 1200 is stored and enables it.
            if (_v < 600 | _v > 10000)
            {
                btnCalc.IsEnabled = false;
                mOpenings[i] = 0;
            }
            else
            {
                btnCalc.IsEnabled = true;
                mOpenings[i] = _v;
            }
        }
        else
        {
            mOpenings[i] = 0;
            // Non-numeric text disables Calculate, while clearing the entry leaves the button as
            // it was.
            if(!String.IsNullOrEmpty(_Entry.Text) )
            {
                btnCalc.IsEnabled = false;
            } 
         
        }
        // When the entry reports no error, the button is recomputed over all rows: it is enabled
        // if any wall has a positive opening, e.g. [0, 1800, 0] enables it and [0, 0, 0] disables
        // it.
        if (_Entry.HasError() == false)
        {
            btnCalc.IsEnabled = false;
            foreach (int _o in mOpenings)
            {
                if(_o > 0)
                {
                    btnCalc.IsEnabled = true;
                }
            }
        }
    }
    /// <summary>
    /// Shows the initial guidance once, when the popup gets a Parent; DisplayAction sizes its
    /// images from stackOpenImage's Width and Height.
    /// </summary>
    protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if ((propertyName.ToLower() == "parent") & !mInit)
        {
            mInit = true;
			if(mForRoofs)
			{
				DisplayAction("CALC_OPENINGS", null);
			}
			else
			{
				DisplayAction("", null);
			}
           
        }
    }
  
    /// <summary>
    /// Rebuilds the guidance panel on each call: a new ImageContentView replaces the old one and is
    /// sized to half the panel height, full width on phones and two thirds of the width otherwise.
    /// An empty actionId leaves the new view blank; otherwise backActionId is passed to
    /// ProcessAction with the action.
    /// </summary>
    private void DisplayAction(string actionId,List<string> backActionId)
    {
        stackOpenImage.Children.Clear();
        stackOpenImage.IsVisible = true;
        
        ImagesView = new ImageContentView(null);
        ImagesView.ImageClicked += ImageClicked;
        ImagesView.HorizontalOptions = LayoutOptions.FillAndExpand;
        ImagesView.VerticalOptions = LayoutOptions.FillAndExpand;
        Size parentSize;
		if (Globals.DeviceDisplayType == eDeviceType.Phone)
		{
			ImagesView.VerticalOptions = LayoutOptions.FillAndExpand;
			parentSize = new Microsoft.Maui.Graphics.Size(stackOpenImage.Width, stackOpenImage.Height/2);	
            stackOpenImage.Children.Add(ImagesView);
        }
		else{
			ImagesView.VerticalOptions = LayoutOptions.FillAndExpand;
			parentSize = new Microsoft.Maui.Graphics.Size(stackOpenImage.Width *2/3, stackOpenImage.Height/2);
            stackOpenImage.Children.Add(ImagesView);
        }
        if (!string.IsNullOrEmpty(actionId))
        {
            ImagesView.ProcessAction(actionId, parentSize, backActionId, false);
            ImagesView.DisplayAction(parentSize,  true);
        }
    }
    /// <summary>
    /// Drilling into a sub-image redraws the panel for its action and passes the parent action on.
    /// </summary>
    private void ImageClicked(object sender,SubImageClickedEventArgs e)
    {
		DisplayAction(e.ActionId, e.ParentActionId);
    }
    /// <summary>
    /// Takes the step from the alternative display action when present, else from the field's focus
    /// action; for the CALC_OPENINGS field the step renders inline, any other field opens a full
    /// ImagesPage on the main navigation stack.
    /// </summary>
    private async void ImageButtonClicked(object sender, ImageClickedEventArgs e)
    {
        string aStepId;
        if(e.AltDisplyActn != null)
        {
            aStepId = e.AltDisplyActn.ID;
        } else
        {
            aStepId = e.InptField.FocusAction;
        }
        if(!string.IsNullOrEmpty(aStepId))
        {
            if (e.InptField.ID == "CALC_OPENINGS")
            {
                DisplayAction(aStepId, null);
            }
            else
            {
                await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PushAsync(new ImagesPage(aStepId));
            }
			
		}

	}
  
    private void btnClose_Clicked(object sender, EventArgs e)
    {

		PopupResult = eCloseJob.Cancel;
        Close();
         
    }
    /// <summary>
    /// Accept is enabled only after a passing calculation, by which time UpdateOutput has built
    /// m_AdditionalMembers; the token cancels CloseAsync after 5 seconds.
    /// </summary>
    private async void btnAccept_Clicked(object sender, EventArgs e)
    {
		var token2 = new CancellationTokenSource(TimeSpan.FromSeconds(5));
		await CloseAsync(new CalculatorPostProcessEventArgs(m_AdditionalMembers, mMemberCalculator, mSpansSupportImage), token2.Token);
	}

	/// <summary>
	/// Runs the opening check for every wall with an entered width. Each such wall is tested on a
	/// fresh clone of the calculator's scenario, together with zero-opening copies of the other
	/// walls on its span, and CheckResults is called after each run until it ends the loop. The
	/// first wall that never passes stops the whole check with a message and leaves Accept
	/// disabled; when all pass, UpdateOutput writes the results.
	/// </summary>
	private async void TestOpenings()
	{
        mResultsStuff = new ResultsStuff();
        mResultsStuff.IncreaseIBeam = chkDoubleIJ.IsChecked;
        calsavikPointLoad_Wall pl;
        calsavikPointLoad_Wall tpl;
        calsavikPointLoad_Wall spl;
        short spanNo;
        bool passed;
		calsavikCS_MaxDDPerSpan MaxDDForOpening = null;
		double[] EIEQ = new double[1];
		decimal EIEQOH1 = 0;
		decimal EIEQOH2 = 0;
		mResultsStuff.SaveResults = new calsavikCS_MatrixCollatedScenarioResults();
        calsavikCS_ScenarioDesign DuplicateOfMemberScenario;
        string mess = "";
		// The copy's results are reset here: one reaction slot per support and an empty load-case
		// list, which UpdateOutput later fills from walls that pass on the common joist.
		CopyOfMemberScenario = mMemberCalculator.ScenarioDesign.CloneWithoutResults();
		CopyOfMemberScenario.Results = new calsavikCS_MatrixCollatedScenarioResults();
        CopyOfMemberScenario.Results.Reactions = new calsavikCS_LoadCaseReactions(((calsavikCS_MatrixDesign)mMemberCalculator.ScenarioDesign).SpanSupportList.SupportCount);
        CopyOfMemberScenario.Results.LoadCaseCollection = new calsavikColl_LoadCases();
		lblOutput.Text = "";
        // Openings are cleared first so walls without an entry carry 0 rather than a value from
        // the cloned scenario.
        foreach (calsavikPointLoad_Wall p in ((calsavikCS_MatrixDesign)CopyOfMemberScenario).AllLoads.PointLoadWallColl)
        {
            pl = p;
            pl.Opening = 0;
        }
		// Matches each row to the first wall load whose text equals the tag before its comma; e.g.
		// tag "W3,RLW" sets the opening on wall "W3".
		for(int i = 0; i <= mOpenings.Count - 1; i++)
		{
			foreach (calsavikPointLoad_Wall p in ((calsavikCS_MatrixDesign)CopyOfMemberScenario).AllLoads.PointLoadWallColl)
			{
				pl = p;
				string tag = mTags[i] ;
                if ((pl.Text ?? "") == (tag.Split(',')[0] ?? ""))
                {
                    pl.Opening = mOpenings[i];
                    break;						
				}
			}
		}
		// The overhang values round-trip through double because PointLoadDynamicForOpenings takes
		// them by ref as doubles.
		double eieqOH1 = (double)EIEQOH1;
		double eieqOH2 = (double)EIEQOH2;
		// Fills EIEQ and the two overhang values from the copy with all openings applied; every
		// per-wall test below reuses them.
		CopyOfMemberScenario.PointLoadDynamicForOpenings(ref EIEQ, ref eieqOH1, ref eieqOH2, ref mess);
		EIEQOH1 = (decimal)eieqOH1;
		EIEQOH2 = (decimal)eieqOH2;
		// Rebuilt on each calculation, so scenarios and equivalent widths from an earlier
		// calculation are discarded.
		PopulateWallMembers();		
        try
        {
           passed = true;
            for (int i = 0, loopTo = ((calsavikCS_MatrixDesign)CopyOfMemberScenario).AllLoads.PointLoadWallColl.Count - 1; i <= loopTo; i++)
			{
                // Works on a Clone of the copy's wall load; it is this clone whose test flag and
                // equivalent width are changed during the test.
                pl = (calsavikPointLoad_Wall)((calsavikPointLoad)((calsavikCS_MatrixDesign)CopyOfMemberScenario).AllLoads.PointLoadWallColl[i]).Clone();
				if (pl.Opening > 0)
				{
                    // Each wall is sized starting from a new clone of the calculator's scenario.
                    DuplicateOfMemberScenario = mMemberCalculator.ScenarioDesign.CloneWithoutResults();
                    DuplicateOfMemberScenario.ScreenMessageEvent += HandleScenarioMessage;						
                  
                    // Each clone receives its own EIEQ array filled with the values computed
                    // above, plus the two overhang values.
                    DuplicateOfMemberScenario.EIEQ = new double[EIEQ.Length];
                    Array.Copy(EIEQ, DuplicateOfMemberScenario.EIEQ, EIEQ.Length);
                    DuplicateOfMemberScenario.EIEQOH1 = (double)EIEQOH1;
                    DuplicateOfMemberScenario.EIEQOH2 = (double)EIEQOH2;
                    calsavikCS_MatrixDesign matrixDesign = DuplicateOfMemberScenario;
                    // Only this wall, flagged as under test, and the other walls on the same span,
                    // with their openings zeroed, are loaded; walls on other spans are left out.
                    matrixDesign.AllLoads.PointLoadWallColl.Clear();                    
                    matrixDesign.AllLoads.PointLoadWallColl.Add(pl);				
					pl.TestThisOpening = true;
					spanNo = (short)pl.SpanNo;
					for(int j = 0,loopTo1 = ((calsavikCS_MatrixDesign)CopyOfMemberScenario).AllLoads.PointLoadWallColl.Count - 1; j <= loopTo1; j++)
					{
						tpl = ((calsavikCS_MatrixDesign)CopyOfMemberScenario).AllLoads.PointLoadWallColl[j];
						if(tpl.SpanNo == spanNo)
						{
							if(j != i)
							{
                                spl = (calsavikPointLoad_Wall)((calsavikPointLoad)tpl).Clone();
                                spl.Opening = 0;
                                matrixDesign.AllLoads.PointLoadWallColl.Add(spl);
                            }
							
                        }
                    }
                    matrixDesign.AllLoads.BubbleSortWallPointLoads();

		
					// The loop runs at least once. CheckResults has no await, so it runs to the
					// end before returning and ExitLoop and PointLoadPassed are final when the
					// condition is tested; each pass reruns the point loads on the member
					// CheckResults may have just enlarged.
					mResultsStuff.ExitLoop = false;
                    do
					{
                        // Cleared before each run so the value read after the loop is the one left
                        // by the last run.
                        pl.Opening_Equiv_RLW = 0;
                        mResultsStuff.PointLoadPassed = DuplicateOfMemberScenario.RunPointLoads(ref MaxDDForOpening);
						mResultsStuff.SaveResults = DuplicateOfMemberScenario.Results;						
                        CheckResults(pl, DuplicateOfMemberScenario, MaxDDForOpening);
                    }while (!(mResultsStuff.ExitLoop));
                    pl.TestThisOpening = false;
                  

					// Every wall record with matching text takes this scenario and its equivalent
					// roof load width for UpdateOutput.
					if(mResultsStuff.PointLoadPassed)
					{
                        for (int j = 0, loopTo1 = Information.UBound(m_WallMembers, 1); j <= loopTo1; j++)
						{
							if((pl.Text ?? "") == (m_WallMembers[j].Text ?? ""))
							{
								m_WallMembers[j].Scenario = DuplicateOfMemberScenario;
								m_WallMembers[j].EquivRLW = (decimal)pl.Opening_Equiv_RLW;									
							}
                        }
                   
                    }
					else
					{
						// Stops at the first wall that cannot be supported; later walls are not
						// tested.
						await Globals.MessageBox("designIT has tried all depth options for joists to support openings of " + pl.Opening.ToString() + " mm. Please select a deeper floor joist or use an alternate product to support jamb studs around openings.","Openings");
						passed = false;	
						break;
                    }
                }
				

            }
            // An exception skips this block, so Accept keeps the disabled state set when the
            // entries were edited.
            if (passed)
			{
				btnAccept.IsEnabled = true;
				UpdateOutput();
                stckOutput.IsVisible = true;
                stackOpenImage.IsVisible = false;				
            }
			else
			{
				btnAccept.IsEnabled = false;
            }
			
			
        }
        catch (Exception e2)
		{
			Globals.HandleException(e2, "TestOpenings");
		}
	}

	/// <summary>
	/// Decides whether the latest run for one opening passed and, if not, moves CheckMember to the
	/// next member size. A passing run is checked again against the common joist: two clones of the
	/// copy are run, one with and one without roof load width, and the run's deflection difference
	/// at overhang 1, overhang 2 and, for a positive span number, the span must lie within 2 ×
	/// Spacing / 275 of their average. A two-section non-solid member is then rejected unless the
	/// double option is checked.
	/// </summary>
	private async void CheckResults(calsavikPointLoad_Wall PointLoad, calsavikCS_ScenarioDesign CheckMember, calsavikCS_MaxDDPerSpan MaxDDForOpening)
	{
        try
        {
            short i;
            short count;
            calsavikCS_MaxDDPerSpan MaxDDForOpening1 = null;
            calsavikCS_MaxDDPerSpan MaxDDForOpening2 = null;
            calsavikPointLoad_Wall wallLoad;
            calsavikCS_ScenarioDesign testscenario;
            // Name of the country's default solid product, used once a two-section non-solid
            // member has failed.
            string defaultsolid = calsavikSCR_General.GetDefaultSolidProduct(mViewModel.ScreenObj.Country,mViewModel.ScreenObj);
            if (mResultsStuff.PointLoadPassed)
            {
                // In both test scenarios only walls at the tested wall's start position take its
                // adjacency values and test flag; every other wall is reset to 0 and false.
                testscenario = Globals.CurrentJobElement.CurrentAnalysis.CloneScenarioMember(CopyOfMemberScenario, CopyOfMemberScenario.ProductAndSection);
                count = (short)(testscenario.AllLoads.PointLoadWallColl.Count - 1);
                for (i = 0; i <= count; i++)
                {
                    wallLoad = testscenario.AllLoads.PointLoadWallColl[i];
                    wallLoad.G42Adjacent = 0d;
                    wallLoad.G45Adjacent = 0d;
                    wallLoad.TestThisOpening = false;
                    if (wallLoad.Position.StartPos == PointLoad.Position.StartPos)
                    {
                        wallLoad.G42Adjacent = PointLoad.G42Adjacent;
                        wallLoad.G45Adjacent = PointLoad.G45Adjacent;
                        wallLoad.TestThisOpening = PointLoad.TestThisOpening;
                    }
                }
                testscenario.PointLoad_DeflDiff_WithRLW(ref MaxDDForOpening1);
                testscenario = Globals.CurrentJobElement.CurrentAnalysis.CloneScenarioMember(CopyOfMemberScenario, CopyOfMemberScenario.ProductAndSection);
                count = (short)(testscenario.AllLoads.PointLoadWallColl.Count - 1);
                for (i = 0; i <= count; i++)
                {
                    wallLoad = testscenario.AllLoads.PointLoadWallColl[i];
                    wallLoad.G42Adjacent = 0d;
                    wallLoad.G45Adjacent = 0d;
                    wallLoad.TestThisOpening = false;
                    if (wallLoad.Position.StartPos == PointLoad.Position.StartPos)
                    {
                        wallLoad.G42Adjacent = PointLoad.G42Adjacent;
                        wallLoad.G45Adjacent = PointLoad.G45Adjacent;
                        wallLoad.TestThisOpening = PointLoad.TestThisOpening;
                    }
                }
                testscenario.PointLoad_DeflDiff_NoRLW(ref MaxDDForOpening2);
                // Worked example: Spacing 550 gives a tolerance of 2 × 550 / 275 = 4; with
                // differences 3 and 1 the average is 2, so a run difference of 7 fails (|7 − 2| =
                // 5 > 4) while 5 passes. The span check runs only when both overhang checks pass.
                if ((Math.Abs(MaxDDForOpening.OH1DD - (MaxDDForOpening1.OH1DD + MaxDDForOpening2.OH1DD) / 2d)) > 2d * (CopyOfMemberScenario.Spacing / 275d))
                {
                    mResultsStuff.PointLoadPassed = false;
                }
                else if ((Math.Abs(MaxDDForOpening.OH2DD - (MaxDDForOpening1.OH2DD + MaxDDForOpening2.OH2DD) / 2d)) > 2d * (CopyOfMemberScenario.Spacing / 275d))
                {
                    mResultsStuff.PointLoadPassed = false;
                }
                else if (PointLoad.SpanNo > 0 )
                {
                    if( Math.Abs(MaxDDForOpening.get_SpanDD(PointLoad.SpanNo) - (MaxDDForOpening1.get_SpanDD(PointLoad.SpanNo) + MaxDDForOpening2.get_SpanDD(PointLoad.SpanNo)) / 2d) > 2d * (CopyOfMemberScenario.Spacing / 275d))
                    {
                        mResultsStuff.PointLoadPassed = false;
                    }
                }
            }
            // With the option unchecked, a passing two-section non-solid member still counts as a
            // failure, which pushes the search on to a solid product.
            if (CheckMember.Product().CrossSection != calsavikEnumCrossSection.Solid && CheckMember.ProductAndSection.NumSections == 2 && mResultsStuff.PointLoadPassed)
            {
                if (mResultsStuff.IncreaseIBeam == false)
                {
                    mResultsStuff.PointLoadPassed = false;
                }
            }
            // A pass ends the loop with CheckMember left at the passing size.
            if (mResultsStuff.PointLoadPassed)
            {
                mResultsStuff.ExitLoop = true;
            }
            else
            {
                // Width is taken from the rounded DepthDisplay; GetNextDepthSize reads and updates
                // width, depth and section count by ref.
                int width = (int)Math.Round(CheckMember.Section().DepthDisplay);
                int depth = 0;
                int numSections;
                calsavikCS_Product solidProduct;

                calsavikCS_Product _Io_jProduct = null;
                if (CheckMember.Product().CrossSection == calsavikEnumCrossSection.Solid)
                {
                    _Io_jProduct = CheckMember.Product();
                }

                // Step order: a single non-solid section becomes two; two non-solid sections
                // become one section of the default solid product at the size GetNextDepthSize
                // returns from a depth of 0; a solid product moves to its next depth.
                if (CheckMember.Product().CrossSection != calsavikEnumCrossSection.Solid && CheckMember.ProductAndSection.NumSections == 1)
                {
                    CheckMember.ProductAndSection.NumSections = 2;
                }
                else if (CheckMember.Product().CrossSection != calsavikEnumCrossSection.Solid && CheckMember.ProductAndSection.NumSections == 2)
                {
                    // Saved results are cleared when the product changes to solid.
                    mResultsStuff.SaveResults = new calsavikCS_MatrixCollatedScenarioResults();
                    numSections = 1;
                    CheckMember.ProductAndSection.NumSections = 1;
                    solidProduct = Globals.CurrentJobElement.CurrentAnalysis.ProductCollection.Item(defaultsolid, true);
                    solidProduct.SizeList().GetNextDepthSize(ref numSections, ref width, ref depth);
                    CheckMember.ProductAndSection.Product = solidProduct;
                    CheckMember.ProductAndSection.Section = solidProduct.SizeList().SolidItem(width.ToString() + " x " + depth.ToString(), true);
                }
                else
                {
                    CheckMember.ProductAndSection.Product = _Io_jProduct;
                    // For solid sections the current depth comes from BreadthDisplay.
                    depth = (int)Math.Round(CheckMember.ProductAndSection.Section.BreadthDisplay);
                    numSections = (int)CheckMember.ProductAndSection.NumSections;
                    // When no deeper size exists the loop ends with PointLoadPassed still false,
                    // which TestOpenings reports as a failure.
                    if (_Io_jProduct.SizeList().GetNextDepthSize(ref numSections, ref width, ref depth))
                    {
                        CheckMember.ProductAndSection.NumSections = (int)numSections;
                        CheckMember.ProductAndSection.Section = _Io_jProduct.SizeList().SolidItem(width.ToString() + " x " + depth.ToString(), true);
                    }
                    else
                    {
                        mResultsStuff.ExitLoop = true;
                    }
                }
            }
        }
        catch (Exception e)
        {
            // An exception ends the loop as a failure.
            Globals.HandleException(e, "CheckResults");
            mResultsStuff.PointLoadPassed = false;
            mResultsStuff.ExitLoop = true;
        }
	}
    /// <summary>
    /// Asks whether to use two sections of the current member (Yes, true) or the default solid
    /// product (No, false); a dismissed popup or any non-bool result also gives false.
    /// </summary>
    private async System.Threading.Tasks.Task<bool> CheckForDouble(calsavikCS_ScenarioDesign CheckMember, string defaultsolid)
    {
        YesNoPopup popup = new YesNoPopup("Single " + CheckMember.ProductAndSection.Section.ToString() + " is not suitable beneath the studs supporting openings. To use 2/" + CheckMember.ProductAndSection.Section.ToString() + "beneath openings (where suitable) press 'Yes' or, to use " + defaultsolid + " beneath studs supporting openings, press 'No'.", "Yes", "No", "");
        object result = await Microsoft.Maui.Controls.Application.Current.MainPage.ShowPopupAsync(popup, new CancellationToken());
        if (result is bool)
        {
            bool ok = (bool)result;
            if (ok)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        return false;
    }
    /// <summary>
    /// Turns the wall records into output text and m_AdditionalMembers. Walls whose passing member
    /// equals the common joist are folded into element 0, which uses CopyOfMemberScenario with
    /// their openings, equivalent widths, load cases and reactions merged in. Walls needing another
    /// member are grouped so that each distinct member gets one entry listing every wall that uses
    /// it.
    /// </summary>
    private void UpdateOutput()
    {
		string text;
		short i;
		bool flag;
		short j;
		calsavikCS_InstallationNote installationNote;
        List<calsavikCS_InstallationNote> list = new List<calsavikCS_InstallationNote>();
        m_AdditionalMembers = new List<PostProcessAdditionalMember>();
        // Element 0 is reserved for the common joist even when no wall uses it.
        m_AdditionalMembers.Add(new PostProcessAdditionalMember());
        // Distinct alternative member names; slot 0 stays unused and searches start at 1.
        string[] array = new string[1];
        lblOutputHeader.Text = stckTitle.Text;
        // Openings are cleared on the copy and then set back only for walls that pass on the
        // common joist.
        foreach (calsavikPointLoad_Wall point_Wall in ((calsavikCS_MatrixDesign)CopyOfMemberScenario).AllLoads.PointLoadWallColl)
        {
            point_Wall.Opening = 0;
        }
        short num = (short)Information.UBound(m_WallMembers, 1);
        for (i = 0; i <= num; i++)
        {
            if (m_WallMembers[(int)i].Opening > 0L)
            {
                text = ((calsavikCS_MatrixDesign)m_WallMembers[(int)i].Scenario).ProductAndSection.ToString();
                // Members are compared by their ProductAndSection text, so two walls passing on
                // the same size share one entry.
                if ((text ?? "") == (((calsavikCS_MatrixDesign)CopyOfMemberScenario).ProductAndSection.ToString() ?? ""))
                {
                    PostProcessAdditionalMember postProcessAdditionalMember = m_AdditionalMembers[0];
                    if (!string.IsNullOrEmpty(lblOutput.Text))
                    {
                        lblOutput.Text += "\r\n";
                    }
                    designIT7.CustomControls.calsavikLabel calsavikLabel = lblOutput;
                    calsavikLabel.Text = ((calsavikLabel != null) ? calsavikLabel.Text : null) + "  - common floor joist suitable to support openings not greater than " + ((int)m_WallMembers[(int)i].Opening).ToString() + " mm in wall " + m_WallMembers[(int)i].Text;
                    postProcessAdditionalMember.InstallNotes = new List<calsavikCS_InstallationNote>();
                    // Load cases and support reactions from this wall's run are added into the
                    // copy's results, the reactions keyed by support number.
                    foreach (calsavikCS_LoadCase loadCase in (List<calsavikCS_LoadCase>)((calsavikCS_Results)m_WallMembers[(int)i].Scenario.Results).LoadCaseCollection)
                    {
                        ((calsavikCS_Results)CopyOfMemberScenario.Results).LoadCaseCollection.Add(loadCase);
                    }
                    foreach (calsavikCS_LoadCaseSupportReactions loadCaseSupportReactions in (List<calsavikCS_LoadCaseSupportReactions>)((calsavikCS_Results)m_WallMembers[(int)i].Scenario.Results).Reactions)
                    {
                        foreach (calsavikCS_LoadCaseReaction loadCaseReaction in (List<calsavikCS_LoadCaseReaction>)loadCaseSupportReactions)
                        {
                            ((calsavikCS_Results)CopyOfMemberScenario.Results).Reactions.AddReaction((int)loadCaseReaction.SuNo, loadCaseReaction);
                        }
                    }
                    list = CalculatorModel.BearingNotes(m_WallMembers[(int)i].Scenario);
                    short num2 = (short)(list.Count - 1);
                    for (j = 0; j <= num2; j++)
                    {
                        installationNote = list[(int)j];
                        postProcessAdditionalMember.InstallNotes.Add(installationNote);
                    }
                    // A negative span number adds the end-trimmer note.
                    if (m_WallMembers[(int)i].SpanNo < 0)
                    {
                        installationNote = new calsavikCS_InstallationNote();
                        installationNote.ShortText = "End trimmer should be continuous for two or more  joist spacings beyond the joist supporting the concentrated load";
                        postProcessAdditionalMember.InstallNotes.Add(installationNote);
                    }
                    foreach (calsavikPointLoad_Wall point_Wall2 in ((calsavikCS_MatrixDesign)CopyOfMemberScenario).AllLoads.PointLoadWallColl)
                    {
                        if ((point_Wall2.Text ?? "") == (m_WallMembers[(int)i].Text ?? ""))
                        {
                            point_Wall2.Opening = (int)m_WallMembers[(int)i].Opening;
                            point_Wall2.Opening_Equiv_RLW = (double)m_WallMembers[(int)i].EquivRLW;
                        }
                    }
                    postProcessAdditionalMember.Scenario = CopyOfMemberScenario;
                }
                else
                {
                    // Looks for the member text among the names already listed; a match means an
                    // earlier wall's grouping already covered this wall.
                    flag = false;
                    short num3 = (short)Information.UBound(array, 1);
                    for (j = 1; j <= num3; j++)
                    {
                        if ((text ?? "") == (array[(int)j] ?? ""))
                        {
                            flag = true;
                            break;
                        }
                    }
                    if (flag == false)
                    {
                        // Grows the array by one and stores the new name in the last slot.
                        Array.Resize<string>(ref array, Information.UBound(array, 1) + 1 + 1);
                        array[Information.UBound(array, 1)] = text;
                        PostProcessAdditionalMember postProcessAdditionalMember2 = new PostProcessAdditionalMember();
                        calsavikCS_ScenarioDesign calsavikCS_ScenarioDesign = new calsavikCS_ScenarioDesign();
                        calsavikCS_ScenarioDesign.ProductAndSection = m_WallMembers[(int)i].Scenario.ProductAndSection;
                        // The new entry's scenario takes clones of the original loads and
                        // supports, and the openings of the walls grouped into it are set on those
                        // clones.
                        calsavikCS_ScenarioDesign.AllLoads = mMemberCalculator.ScenarioDesign.AllLoads.Clone();
                        calsavikCS_ScenarioDesign.SpanSupportList = mMemberCalculator.ScenarioDesign.SpanSupportList.Clone();
                        foreach (calsavikPointLoad_Wall point_Wall3 in ((calsavikCS_MatrixDesign)calsavikCS_ScenarioDesign).AllLoads.PointLoadWallColl)
                        {
                            if ((point_Wall3.Text ?? "") == (m_WallMembers[(int)i].Text ?? ""))
                            {
                                point_Wall3.Opening = (int)m_WallMembers[(int)i].Opening;
                            }
                        }
                        calsavikCS_ScenarioDesign.Results = new calsavikCS_MatrixCollatedScenarioResults(mMemberCalculator);
                        // The results come from a clone of this wall's passing run, replacing the
                        // results constructed just before.
                        calsavikCS_ScenarioDesign.Results = m_WallMembers[(int)i].Scenario.Results.Clone();
                        postProcessAdditionalMember2.Scenario = calsavikCS_ScenarioDesign;
                        postProcessAdditionalMember2.InstallNotes = new List<calsavikCS_InstallationNote>();
                        list = CalculatorModel.BearingNotes(postProcessAdditionalMember2.Scenario);
                        short num4 = (short)(list.Count - 1);
                        for (j = 0; j <= num4; j++)
                        {
                            installationNote = list[(int)j];
                            postProcessAdditionalMember2.InstallNotes.Add(installationNote);
                        }
                        if (m_WallMembers[(int)i].SpanNo < 0)
                        {
                            installationNote = new calsavikCS_InstallationNote();
                            installationNote.ShortText = "End trimmer should be continuous for two or more  joist spacings beyond the joist supporting the concentrated load";
                            postProcessAdditionalMember2.InstallNotes.Add(installationNote);
                        }
                        designIT7.CustomControls.calsavikLabel chhLabel2 = lblOutput;
                        chhLabel2.Text = string.Concat(new string[]
                        {
                            ((chhLabel2 != null) ? chhLabel2.Text : null),
                            "\r\nFor opening widths of ",
                            ((int)m_WallMembers[(int)i].Opening).ToString(),
                            " mm in wall ",
                            m_WallMembers[(int)i].Text,
                            " use ",
                            ((object)((calsavikCS_MatrixDesign)m_WallMembers[(int)i].Scenario).ProductAndSection).ToString(),
                            " under each jamb stud"
                        });
                        short num5 = (short)Information.UBound(m_WallMembers, 1);
                        // Later walls with the same member are added to this entry's text and
                        // openings; e.g. walls B and C passing on the same solid size produce one
                        // entry holding both openings.
                        for (j = (short)(i + 1); j <= num5; j++)
                        {
                            if (m_WallMembers[(int)j].Opening > 0L && (((object)((calsavikCS_MatrixDesign)m_WallMembers[(int)j].Scenario).ProductAndSection).ToString() ?? "") == (text ?? ""))
                            {
                                designIT7.CustomControls.calsavikLabel chhLabel3 = lblOutput;
                                chhLabel3.Text = string.Concat(new string[]
                                {
                                    ((chhLabel3 != null) ? chhLabel3.Text : null),
                                    "\r\n - suitable for openings not greater than ",
                                    ((int)m_WallMembers[(int)j].Opening).ToString(),
                                    " in wall ",
                                    m_WallMembers[(int)j].Text
                                });
                                foreach (calsavikPointLoad_Wall point_Wall4 in ((calsavikCS_MatrixDesign)calsavikCS_ScenarioDesign).AllLoads.PointLoadWallColl)
                                {
                                    if ((point_Wall4.Text ?? "") == (m_WallMembers[(int)j].Text ?? ""))
                                    {
                                        point_Wall4.Opening = (int)m_WallMembers[(int)j].Opening;
                                    }
                                }
                            }
                        }
                        m_AdditionalMembers.Add(postProcessAdditionalMember2);
                    }
                }
            }
        }
    }
	/// <summary>
	/// Shows messages raised by a scenario clone during its runs.
	/// </summary>
	private async void HandleScenarioMessage(object sender, ScreenMesageEventArgs e)
	{
		await Globals.MessageBox(e.Message, "");
    }
	/// <summary>
	/// Rebuilds one record per entry row from mOpenings and mTags. SpanNo is taken by position, so
	/// the i-th wall load of the calculator's scenario must be the wall of the i-th entry.
	/// </summary>
	private void PopulateWallMembers()
    {
        m_WallMembers = new structWallMembers[mOpenings.Count];
        for (short i = 0; i < mOpenings.Count; i++)
        {
            string tag = mTags[i];
            m_WallMembers[i].Text = tag.Split(',')[0];
            m_WallMembers[i].Opening = mOpenings[i];
            m_WallMembers[i].SpanNo = ((calsavikCS_MatrixDesign)mMemberCalculator.ScenarioDesign).AllLoads.PointLoadWallColl[i].SpanNo;
        } 
    }

    /// <summary>
    /// TestOpenings is started without being awaited.
    /// </summary>
    private async void btnCalc_Clicked(object sender, EventArgs e)
    {
			
			TestOpenings();
           
	}

    /// <summary>
    /// Changing the double option hides the current results and shows the guidance images again,
    /// because those results were computed with the previous setting.
    /// </summary>
    private void chkDoubleIJ_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        stckOutput.IsVisible = false;
        stackOpenImage.IsVisible = true;
    }
}
