/*
 * Lets the user type a hole position and height, checks them on every keystroke, previews the hole
 * on a two-dimensional beam image and collects accepted holes in the view model. Text changes run
 * ValidateEntry, which builds a square box HoleModel, stores it as ViewModel.NewHole, has the view
 * model check it against the member and redraws the preview. btnAdd_Clicked adds that hole after
 * restoring the member's design from the snapshot taken at construction. btnAddToProject_Clicked
 * then either creates a new project member or adds the holes as a case on the existing one. The
 * add buttons are enabled and disabled along this sequence, so a hole must pass validation before
 * it can be added.
 */
using solsaFen.Members;
using solsaFen.Results;
using CommunityToolkit.Mvvm.Messaging;
using designIT7.CustomControls;
using designIT7.Models;
using designIT7.ViewModels;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Layouts;
using SkiaSharp.Extended.Svg;
using System;
using solsaFen;

namespace designIT7.Views.Calculators;


[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SolidHoleView : ContentView
{
    public EventHandler? MemberAdded;
    public EventHandler? RedrawBeam;
    public ScreenViewModel ViewModel;
    /// <summary>
    /// Stays false until the constructor finishes, so TextChanged events raised before then skip
    /// validation; if construction throws, it stays false and validation never runs.
    /// </summary>
    private bool mAfterLoad = false;
    public TwoDImageView WebImg { get; set; }
    /// <summary>
    /// Assigned by the host page when it appears; sent as the spans-and-supports picture when a new
    /// member is created.
    /// </summary>
    public byte[] SpanSupportImage;
    calsavikCS_MemberCalculator mMember;
    /// <summary>
    /// Design state of the member as it was when the view opened; each added hole starts again from
    /// this state.
    /// </summary>
    private calsavikCS_ScenarioDesign OrigDesign;
    public SolidHoleView(ScreenViewModel viewmodel, calsavikCS_MemberCalculator member)
	{
		try
        {
            ViewModel = viewmodel;
            mMember = member;
            // The design and its results are snapshotted by separate calls, so the results must be
            // cloned onto the copy explicitly.
            OrigDesign = mMember.ScenarioDesign.CloneWithoutResults();
            OrigDesign.Results = mMember.ScenarioDesign.Results.Clone();
            viewmodel.ResetSpans();


            InitializeComponent();



            this.BindingContext = ViewModel;
            // Input is parsed with int.TryParse, so text such as "12.5" is reported as invalid
            // even though the numeric keyboard allows it.
            txtPosition.Keyboard = Microsoft.Maui.Keyboard.Numeric;
            txtHgt.Keyboard = Microsoft.Maui.Keyboard.Numeric;

            WebImg = new TwoDImageView(viewmodel, 180f);
            WebImg.HeightRequest = 150;
            WebImg.Context = TwoDImageView.eContext.JoistHoles;
            stckAdd.Children.Add(WebImg);
            
            // The cast assumes the member's design is a calsavikCS_MatrixDesign; any other design
            // type throws and lands in the catch.
            stckAdd.Children.Add(new Label() { Text = ((calsavikCS_MatrixDesign)mMember.ScenarioDesign).ProductAndSection.ToStringPretty(), HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Center });
            if (Globals.CurrentJobElement.CurrentJob == null)
            {
                viewmodel.AddMemberText = designIT7.Models.Constants.Add_Member_NewProject;
            }
            else
            { 
                viewmodel.AddMemberText = designIT7.Models.Constants.Add_Member_CurrentProject; 
            }
            mAfterLoad = true;
        }
        catch(Exception ex)
        {
            Globals.HandleException(ex, "Error");
        }
	}

    /// <summary>
    /// Context is reset to JoistHoles on each redraw because the host page switches it to
    /// SpansAndSupports; a null hole redraws without a pending hole.
    /// </summary>
    private void DoRedrawBeam(HoleModel temphole)
    {
            WebImg.Context = TwoDImageView.eContext.JoistHoles;
            WebImg.Rebuild(temphole);
            WebImg.canvasView.InvalidateSurface();

    }


    void btnAdd_Clicked(System.Object sender, System.EventArgs e)
    {
        // Undo any change made to the design during preview before the hole is committed; the add
        // button stays off until the next valid entry.
        mMember.ScenarioDesign = OrigDesign.CloneWithoutResults();
        mMember.ScenarioDesign.Results = OrigDesign.Results.Clone();
        ViewModel.AddWebHole(ViewModel.NewHole);
        btnAdd.IsEnabled = false;
        DoRedrawBeam(null);
        btnAddToProject.IsEnabled = true;
    }

    void ValidateEntry()
    {
        // An empty field leaves its value at -1 and raises no error here.
        int pos = -1;
        int height = -1;
        lblError.Text = "";
        if (mAfterLoad)
        {
                if (!string.IsNullOrWhiteSpace(txtPosition.Text))
                {
                    if (!int.TryParse(txtPosition.Text, out pos))
                        lblError.Text = "Invalid Position";
                    else
                        if (pos < 0 | pos > ViewModel.SpanSuppColl.TotalLengthSpansAndSupports)
                        lblError.Text = "Hole position is outside the beam length";

                }
                // A height error overwrites any position message, so only the last problem found
                // is shown.
                if (!string.IsNullOrWhiteSpace(txtHgt.Text) && !int.TryParse(txtHgt.Text, out height))
                        lblError.Text = "Invalid Height";
                if (lblError.Text != "")
                    {
                    btnAdd.IsEnabled = false;
                    stckError.IsVisible = true;
                    stckError.HeightRequest = 50;
                    return;
                }
                HoleModel temphole = null;
                // The height is used for both dimensions, giving a square box hole.
                temphole = new HoleModel(pos, solsaFen.calsavikEnumHoleShape.Box, height, height);
                ViewModel.NewHole = temphole;
                    ViewModel.ValidateHoleEntry(mMember);
                    DoRedrawBeam(temphole);
                    // ValidateHoleEntry reports problems through the hole's HoleErrorMessage,
                    // which is read back here after the redraw.
                    lblError.Text = temphole.HoleErrorMessage;
                    if (lblError.Text != "")
                {
                    btnAdd.IsEnabled = false;
                    stckError.IsVisible = true;
                    stckError.HeightRequest = 50;
                    return;
                }
                // Adding is enabled only once both fields hold text and all checks pass.
                if (!string.IsNullOrWhiteSpace(txtPosition.Text) && !string.IsNullOrWhiteSpace(txtHgt.Text))
                        btnAdd.IsEnabled = true;
                    stckError.IsVisible = false;
                stckError.HeightRequest = 0;
        }
    }

    void txt_TextChanged(System.Object sender, Microsoft.Maui.Controls.TextChangedEventArgs e)
    {
        ValidateEntry();
    }

    void btnDeleteRow_Clicked(System.Object sender, System.EventArgs e)
    {
        var btnDelete = ((Button)sender);
        var hole = btnDelete.BindingContext as HoleModel;
        ViewModel.RemoveHoleCommand.Execute(hole);
        DoRedrawBeam(null);
        // Sending to the project is allowed only while at least one hole remains in the list.
        if (ViewModel.HoleItems.Count == 0)
            btnAddToProject.IsEnabled = false;
        else 
            btnAddToProject.IsEnabled = true;
    }

    void btnRedesign_Clicked(System.Object sender, System.EventArgs e)
    {
        var btnDelete = ((Button)sender);
        var webhole = btnDelete.BindingContext as HoleModel;
        // The hole is handed to RedesignHole before it is removed from the list, and the preview
        // is then redrawn with that hole.
        ViewModel.RedesignHole(webhole);
        ViewModel.RemoveHoleCommand.Execute(webhole);
        DoRedrawBeam(webhole);
    }

    async void btnAddToProject_Clicked(System.Object sender, System.EventArgs e)
    {

            byte[] webimg = WebImg.GetImageBytes();
            bool NewProject = false;
            bool Create = true;
            // With no current job, the member will start a new project; this flag changes the
            // confirmation message.
            if (Globals.CurrentJobElement.CurrentJob == null)
            {
                NewProject = true;
            }
            // Without a member, no choice is offered and Create stays true.
            if (mMember != null)
            {
                // Cancel or dismissing the sheet returns neither choice, so nothing is added.
                var choice = await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayActionSheet("Create new member or add as an option?", "Cancel", null,
                    "Create new member", "Add hole to existing member");
                if (choice == "Create new member")
                    Create = true;
                else if (choice == "Add hole to existing member")
                    Create = false;
                else
                    return;

            }
            if (Create)
            {
                // mMember is replaced by the member the view model returns, so later clicks work
                // on the project copy.
                mMember = await ViewModel.AddJoistToProject(mMember, "Floor joist supporting floor loads only", SpanSupportImage, webimg);
           
                // The confirmation and navigation happen only when someone is listening; a true
                // answer returns to the root page.
                if (MemberAdded != null)
                {
                    MemberAdded(this, new EventArgs());
                    if (await Globals.AddToProjectMessage(NewProject, mMember.MemberCode, "Check web holes"))
                        await Application.Current.MainPage.Navigation.PopToRootAsync();
                    
                }
            }
            else
            {
                // Passed by ref, so the view model may replace mMember; no confirmation or
                // navigation follows on this path.
                ViewModel.AddWebHoleCase(ref mMember, webimg, false);
            }
            // Disabled after either path so the same holes are not sent twice.
            btnAddToProject.IsEnabled = false;



    }
}
