/*
 * Shows the phone's live-load editor under a drawing of the beam, with an Accept button at the
 * bottom. Whenever the editor raises its UpdateMainPage event, the edited live loads are copied
 * into the view model's image collection and the beam is rebuilt and redrawn. Accept commits the
 * temporary dead and live loads, notifies any UpdateMainPage subscriber and returns to the
 * previous page.
 */
using solsaFen.BoundaryLoad;
using CommunityToolkit.Maui.Core.Extensions;
using designIT7.Models;
using designIT7.ViewModels;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Syncfusion.Maui.Inputs;

namespace designIT7.Views.Calculators;

public class LiveLoadPage : BaseContentPage
{
    /// <summary>
    /// Raised after Accept commits the loads; if no handler is attached, Accept neither commits nor
    /// navigates back.
    /// </summary>
    public EventHandler UpdateMainPage;
    public TwoDImageView BeamImage;
    private LiveLoadView mLiveLoadsView;
    private ScreenViewModel mScreenViewModel;
    private Button btnAccept;

    /// <summary>
    /// The phone's live-load editor: the beam with its loads above the load list.
    /// </summary>
    public LiveLoadPage(ScreenViewModel viewModel, CustomControls.designITNavigationPage.eBackButtonStyle backbuttonstyle) : base(backbuttonstyle)
    {
        mScreenViewModel = viewModel;
        Title = "Live loads";
        BeamImage = new TwoDImageView(viewModel, 60) { HeightRequest = 150 };
        mLiveLoadsView = new LiveLoadView(viewModel.WhichSystem, "");
        // The view model's loads are reset before the editor is seeded from them, so the editor
        // starts from the reset state.
        viewModel.ResetLoads();
        mLiveLoadsView.ViewModel.SetLiveLoads(viewModel);
        mLiveLoadsView.UpdateMainPage += RedrawBeam;
        btnAccept = new Button() { Text = "Accept" };
        btnAccept.Clicked += BtnAccept_Clicked;
        Content = new ScrollView() { Content = new VerticalStackLayout() { Children = { BeamImage, mLiveLoadsView, btnAccept } } };
    }

    public void ParentResized()
    {
        BeamImage.Rebuild();
        BeamImage.canvasView.InvalidateSurface();
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        BeamImage.canvasView.InvalidateSurface();
        DoRedrawBeam();
    }
    private async void BtnAccept_Clicked(object sender, EventArgs e)
    {
        // This is only a warning: after the message box closes, acceptance carries on with
        // whatever loads are already in the list.
        if (mLiveLoadsView.EntryStarted())
        {
            await Globals.MessageBox("There was some data entered in the entry fields. Please ensure all loading is correct before calculation", "Data entered");
        }
        if (UpdateMainPage != null)
        {
            // Committing has to come before Invoke so that the subscriber reads the accepted
            // loads.
            mScreenViewModel.AcceptTempDeadAndLiveLoads();
            UpdateMainPage.Invoke(this, new EventArgs());
            await Navigation.PopAsync();
        }
    }
    private void RedrawBeam(object sender, EventArgs e)
    {
        // The edited loads must reach the image collection before Rebuild, otherwise the drawing
        // shows the previous loads.
        mScreenViewModel.AllLoadsImageColl.LiveLoadUDLColl = mLiveLoadsView.ViewModel.GetLiveLoads();
        DoRedrawBeam();
    }

    private void DoRedrawBeam()
    {

        BeamImage.Rebuild();
        BeamImage.canvasView.InvalidateSurface();
    }
}
