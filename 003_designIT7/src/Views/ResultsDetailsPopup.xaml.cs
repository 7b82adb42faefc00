/*
 * Shows a member's calculation results in a popup, where a segmented button group picks which
 * report to show. Each constructor stores the parent size and its source (a results object or a
 * member), decides whether an installation-details view is needed, then calls DoCtor to build the
 * buttons and the XAML. After setup, each selection either builds report elements and renders them
 * as HTML in the web view, or switches to the notes stack for the details option. The mAfterLoad
 * flag keeps the handler idle until DoCtor has finished.
 */
using solsaFen;
using solsaFen.Databases;
using solsaFen.Diagams;
using solsaFen.Engineering_Simple;
using solsaFen.Members;
using Members = solsaFen.Members;
using Results = solsaFen.Results;
using solsaFen.Screens;
using CommunityToolkit.Maui.Views;
using designIT7.Views.ResultDetails;
using Newtonsoft.Json;
using Syncfusion.Maui.Buttons;
using System;
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using System.Reflection.Metadata;
using Windows.UI.WindowManagement.Preview;




namespace designIT7.Views;

public partial class ResultsDetailsPopup : Popup
{
    /// <summary>
    /// Set when a note qualifies as a detail, which adds a fourth "Installation Details" option.
    /// </summary>
    bool ShowDetails = false;
    /// <summary>
    /// Stays false until DoCtor ends, so any SelectionChanged raised while the buttons are being
    /// set up is ignored.
    /// </summary>
    bool mAfterLoad = false;
    SfSegmentedControl btngrpOptions=null;

    Members.calsavikCS_MemberBase mMember=null;
    calsavikCS_SimpleCalcResults mResults=null;
    Microsoft.Maui.Graphics.Size mParentSize;

    /// <summary>
    /// Built only when a note matches the "detail" prefix; otherwise it stays null.
    /// </summary>
    ResultDetailsInstallationView mDetailsView = null;

    public ResultsDetailsPopup(calsavikCS_SimpleCalcResults results, Microsoft.Maui.Graphics.Size ParentSize)
    {
        this.mParentSize = ParentSize;
        this.mResults = results;
       
        // The prefix test ignores case, so a key such as "Detail_A" matches; the break stops the
        // loop at the first match, so only one details view is built.
        foreach (var item in results.NoteCaptionsAndImages())
        {
            if (item.Key.StartsWith("detail", StringComparison.OrdinalIgnoreCase))
            {
                mDetailsView= new ResultDetailsInstallationView(results);
                ShowDetails = true;
                break;
            }
        }
        DoCtor();

    }

    public ResultsDetailsPopup(Members.calsavikCS_MemberBase member, Microsoft.Maui.Graphics.Size ParentSize)
    {
        this.mParentSize = ParentSize;
        this.mMember = member;
        foreach (Results.calsavikCS_InstallationNote item in member.ResultsBase().Notes)
        {
            // Empty or null image names are skipped before the prefix test, because StartsWith
            // cannot be called on null.
            if (!string.IsNullOrEmpty(item.ImageName))

            {
                if (item.ImageName.StartsWith("detail", StringComparison.OrdinalIgnoreCase))
                {
                    mDetailsView = new ResultDetailsInstallationView(member);
                    ShowDetails = true;
                    break;
                }
            }
         
        }
        DoCtor();

    }

    private void DoCtor()
    {
        // Initialize the component in the constructor
        btngrpOptions= Globals.CreateButtonGroup();


        this.Size = mParentSize; //use the maui geomtry


        // Named XAML elements such as stckButtons and stckNotes are only assigned here, so the
        // button group can be added only after this call.
        InitializeComponent();

        // The handler is attached before ItemsSource is set, which is why mAfterLoad guards it.
        this.btngrpOptions.SelectionChanged += BtngrpOptions_SelectionChanged;
        stckButtons.Children.Add(btngrpOptions);
        if (ShowDetails)
        {
            // List order fixes the indexes that the handler tests: 0 Member, 1 Serviceability, 2
            // Reactions; index 3 falls to its else branch.
            this.btngrpOptions.ItemsSource = new List<string> { "Member", "Serviceability", "Reactions", "Installation Details" };
        }
        else
        {
            this.btngrpOptions.ItemsSource = new List<string> { "Member", "Serviceability", "Reactions" };
        }


        this.stckNotes.Children.Add(mDetailsView);

        mAfterLoad = true; ;
    }

    private void BtngrpOptions_SelectionChanged(object sender, Syncfusion.Maui.Buttons.SelectionChangedEventArgs e)
    {
        if (mAfterLoad)
        {

            List<Members.calsavikCS_DCElement> ls = null;
            if (mMember != null)
            {
                // mw is the member's 1-based position in the current job, used by the certificate;
                // without a job it stays 1, and a member missing from the list gives IndexOf -1,
                // so mw becomes 0.
                int mw = 1;
                if (Globals.CurrentJobElement != null && Globals.CurrentJobElement.CurrentJob != null)
                {
                    mw = Globals.CurrentJobElement.CurrentJob.Members.IndexOf(mMember) + 1;
                }



                if (btngrpOptions.SelectedIndex == 0)
                {
                    ls = mMember.GenerateMemberOnlyDesignCert(mw, Globals.CurrentJobElement.CurrentSnowClass);
                }
                else if (btngrpOptions.SelectedIndex == 1)
                {
                    ls = mMember.ResultsBase().GenerateServiceabilityTableWithStyle(true);
                }
                else if (btngrpOptions.SelectedIndex == 2)
                {
                    ls = mMember.ResultsBase().GenerateReactionTableWithStyle(mMember.ScreenId, true);
                }
                else
                {
                    // The details option shows the notes stack instead of HTML and returns before
                    // any rendering.
                    stckNotes.IsVisible = true; wView.IsVisible = false;
                    return;
                }

            }
            else
            {

                int mw = 1;
                // A member is created from the stored results on every selection, so its reports
                // reflect the current analysis.
                calsavikCS_Member m = Globals.CurrentJobElement.CurrentAnalysis.SimpleDesign.CreateMember(mResults);

                if (Globals.CurrentJobElement != null && Globals.CurrentJobElement.CurrentJob != null)
                {
                    mw = Globals.CurrentJobElement.CurrentJob.Members.IndexOf(m) + 1;
                }


                if (btngrpOptions.SelectedIndex == 0)
                {
                    ls = m.GenerateMemberOnlyDesignCert(mw, Globals.CurrentJobElement.CurrentSnowClass);
                }
                else if (btngrpOptions.SelectedIndex == 1)
                {
                    ls = m.ResultsBase().GenerateServiceabilityTableWithStyle(true);
                }
                else if (btngrpOptions.SelectedIndex == 2)
                {
                    ls = m.ResultsBase().GenerateReactionTableWithStyle(m.ScreenId, true);
                }
                else
                {
                    stckNotes.IsVisible = true; wView.IsVisible = false;
                    return;
                }


            }
            // When no elements were produced, the current view is left as it was.
            if (ls != null )
            {
                // The width is truncated to whole units, so 812.6 becomes 812 for the HTML layout.
                var hmtl = Globals.CreateHtmlFromReportElements(ls, (int)mParentSize.Width);
                this.wView.Source = new HtmlWebViewSource { Html = hmtl };
                this.wView.IsVisible = true;
                this.stckNotes.IsVisible = false;
            }
        }
    }

}
