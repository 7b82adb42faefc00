/*
 * Shows a structural member's calculated results as HTML reports, chosen by a segmented button
 * group with member design, serviceability and reaction tabs, plus an installation-details tab
 * when details exist. Each constructor stores the parent width and either a result set or a
 * member, decides whether the details tab is offered, then calls DoCtor to build the buttons, load
 * the XAML and select the first tab. Selecting a tab turns report elements into HTML sized to the
 * parent width, or swaps the web view for the details stack. The back image button raises
 * BackClicked.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Buttons;

using solsaFen;
using solsaFen.Members;
using solsaFen.Engineering_Simple;
using designIT7.Views.ResultDetails;

namespace designIT7.Views;

public partial class ResultDetailsDesktopView : ContentView
{
	// -----------------------------------

	public ResultDetailsDesktopView(calsavikCS_SimpleCalcResults results, double ParentWidth)
	{
        mParentWidth = ParentWidth;

        mResults = results;
        foreach (KeyValuePair<string, string> NoteCaption in results.NoteCaptionsAndImages())
        {
            // The details view is built only when some caption key starts with "detail" (any
            // case); otherwise ShowDetails stays false and no fourth tab is offered.
            if (NoteCaption.Key.StartsWith("detail", StringComparison.OrdinalIgnoreCase))
            {
                mDetailsView = new ResultDetailsInstallationView(results);
                ShowDetails = true;
                break; // Found the caption and set the value, so no need to continue looping.
            }
        }

        // DoCtor must follow the ShowDetails decision, because it picks the tab list from that
        // flag, and must precede the label assignments, because InitializeComponent creates those
        // labels.
        DoCtor();

        lblMemberID.Text = results.ProductAndSectionPretty;
    }

	// -----------------------------------

	public ResultDetailsDesktopView(calsavikCS_MemberBase member, double ParentWidth)
	{
        mParentWidth = ParentWidth;

		mMember = member;

        // Here the details tab depends on the installation notes containing an image rather than
        // on caption names.
        if (member.ResultsBase().InstallationNotesHasAnImage())
        {
            mDetailsView = new ResultDetailsInstallationView(member)
            { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            ShowDetails = true;
        }

        DoCtor();

        lblMemberID.Text = member.MemberCode;
        lblMemberDesc.Text = member.MemberDescription + " -  " + member.ProductAndSection().ToStringPretty();
    }

	// -----------------------------------

	private void DoCtor()
    {
        btngrpOptions = Globals.CreateButtonGroup();

        // stckButtons and the other named controls exist only after this call, so the button group
        // is added to the layout afterwards.
        InitializeComponent();

        btngrpOptions.SelectionChanged += BtngrpOptions_SelectionChanged;

        stckButtons.Children.Add(btngrpOptions);

        if (ShowDetails)
			btngrpOptions.ItemsSource = new List<string> { "Member", "Serviceability", "Reactions", "Installation Details" };
        else
            btngrpOptions.ItemsSource = new List<string> { "Member", "Serviceability", "Reactions" };

        stckNotes.Children.Add(mDetailsView);

		mAfterLoad = true;

		// Selecting the first tab last, once the handler and tab list are set, makes the Member
		// report the initial page.
		btngrpOptions.SelectedIndex = 0;

	}

	// ==========================================================================================================================

	private void BtngrpOptions_SelectionChanged(object sender, Syncfusion.Maui.Buttons.SelectionChangedEventArgs e)
	{

		List<calsavikCS_DCElement> RepEles = null;
		bool UseDetails = false;
        solsaFen.calsavikEnumSystem System = Globals.CurrentJobElement.CurrentJob.WhichSystem;

        if (mMember != null)
		{

            // Member positions are 1-based: the third member in the job gives 3. IndexOf returns
            // -1 for a member not in the job, so +1 gives 0, and that is forced back to 1.
            int Index = 1;
            if ((Globals.CurrentJobElement != null) && (Globals.CurrentJobElement.CurrentJob != null))
                Index = Globals.CurrentJobElement.CurrentJob.Members.IndexOf(mMember) + 1;
            if (Index == 0)
                Index = 1;

            // Tabs 0 to 2 produce report elements, and any other index means the Installation
            // Details tab.
            if (btngrpOptions.SelectedIndex == 0)
			{
                RepEles = mMember.GenerateMemberOnlyDesignCert(Index, Globals.CurrentJobElement.CurrentSnowClass, System);

            }
			else if (btngrpOptions.SelectedIndex == 1)
				RepEles = mMember.ResultsBase().GenerateServiceabilityTableWithStyle(true, 0);
			else if (btngrpOptions.SelectedIndex == 2)
				RepEles = mMember.ResultsBase().GenerateReactionTableWithStyle(mMember.ScreenId, true);
			else
                UseDetails = true;
		}
		else
		{

            int Index = 1;
            // A member is built from the stored results on every selection, so the same report
            // methods serve both constructors.
            var Member = Globals.CurrentJobElement.CurrentAnalysis.SimpleDesign.CreateMember(mResults);
            if ((Globals.CurrentJobElement != null) && (Globals.CurrentJobElement.CurrentJob != null))
                Index = Globals.CurrentJobElement.CurrentJob.Members.IndexOf(Member) + 1;


            if (btngrpOptions.SelectedIndex == 0)
            {
                RepEles = Member.GenerateMemberOnlyDesignCert(Index, Globals.CurrentJobElement.CurrentSnowClass, System);

            }
            else if (btngrpOptions.SelectedIndex == 1)
                RepEles = Member.ResultsBase().GenerateServiceabilityTableWithStyle(true, 0);
            else if (btngrpOptions.SelectedIndex == 2)
                RepEles = Member.ResultsBase().GenerateReactionTableWithStyle(Member.ScreenId, true);
            else
                UseDetails = true;

        }

        // On the details tab RepEles stays null, so the web view keeps its last HTML but is hidden
        // below.
        if (RepEles != null)
		{
            // The parent width is truncated to an int for the HTML layout, so 812.7 becomes 812.
            mHTMLText = Globals.CreateHtmlFromReportElements(RepEles, (int)mParentWidth);
            wView.Source = new HtmlWebViewSource { Html = mHTMLText };
        }

		// Exactly one of the details stack and the web view is visible at a time.
		stckNotes.IsVisible = UseDetails;
		wView.IsVisible = !UseDetails;

    }

    // ==========================================================================================================================

    // ==========================================================================================================================

    public EventHandler BackClicked;
	/// <summary>
	/// Set only by the constructors before DoCtor runs, and it decides whether a fourth tab is
	/// offered.
	/// </summary>
	bool ShowDetails = false;

    private void ImageButton_Clicked(object sender, EventArgs e)
    {
        // Hands navigation back to whichever owner subscribed to BackClicked.
        BackClicked(this, new EventArgs());
    }

    // ==========================================================================================================================

    private void Button_Clicked(object sender, EventArgs e)
    {
    }

    // ==========================================================================================================================

    bool mAfterLoad = false;
    /// <summary>
    /// Only one of these is set, depending on the constructor used, and the selection handler uses
    /// mMember when it is non-null and mResults otherwise.
    /// </summary>
    solsaFen.Members.calsavikCS_MemberBase mMember;
    solsaFen.Engineering_Simple.calsavikCS_SimpleCalcResults mResults; 

    Syncfusion.Maui.Buttons.SfSegmentedControl btngrpOptions;
    ResultDetailsInstallationView mDetailsView;

    /// <summary>
    /// Holds the HTML most recently generated for the web view.
    /// </summary>
    private string mHTMLText = "";
    private double mParentWidth;
}
