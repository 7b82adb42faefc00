/*
 * A modal page that shows progress while a list of DownLoadItem entries is downloaded.
 * PerformDownLoad creates the cancellation source, wires a Progress reporter to the progress bar
 * and file-name label, awaits DownLoads, and then pops itself off the modal stack. The Cancel
 * button cancels that token, swaps itself for a "Cancelling..." label and sets the public
 * Cancelled flag for callers to read.
 */
using calsavikScreen_MAUI;
using CommunityToolkit.Maui.Storage;
using designIT7.CustomControls;
using designIT7.Helpers;
using designIT7.Models;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using static Microsoft.Maui.ApplicationModel.Permissions;
using Colors = Microsoft.Maui.Graphics.Colors;

namespace designIT7.Views;

public class DownLoadProgressPage : BaseContentPage
{
    private Button btnCancel;
    private Label lblCancelling;
    /// <summary>
    /// Set only by the Cancel button, so callers can tell a user cancel apart from a failed
    /// download.
    /// </summary>
    public bool Cancelled = false;
    /// <summary>
    /// Created only in PerformDownLoad, so the Cancel handler depends on a download already being
    /// under way.
    /// </summary>
    private CancellationTokenSource cts;
    private string titleText;
    private ProgressBar prog;
    private Label lblFileName;

    List<DownLoadItem> mList;

    public DownLoadProgressPage(List<DownLoadItem> list) : base(designITNavigationPage.eBackButtonStyle.None)
    {
        mList = list;
        titleText = "Downloading";
        prog = new ProgressBar();
        lblFileName = new Label();
        lblCancelling = new Label() { Text = "Cancelling...", IsVisible = false };
        btnCancel = new Button() { Text = "Cancel" };
        btnCancel.Clicked += BtnCancel_Clicked;
        Content = new VerticalStackLayout()
        {
            Padding = 20,
            Spacing = 10,
            Children = { new Label() { Text = titleText, FontAttributes = FontAttributes.Bold }, prog, lblFileName, btnCancel, lblCancelling }
        };
    }
    private void BtnCancel_Clicked(object sender, EventArgs e)
    {
        // Signals the token passed to DownLoads.PerformDownLoad; the download stops only when that
        // code checks the token.
        cts.Cancel();
        btnCancel.IsVisible = false;
        lblCancelling.IsVisible = true;
        Cancelled = true;
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();

    }
    public async Task<bool> PerformDownLoad()
    {
        cts = new CancellationTokenSource();

        DownLoads mAllDownLoad = new DownLoads(mList);
        prog.Progress = 0;

        // Progress<T> posts ProgressChanged to the synchronization context it captured when it was
        // built, so if this runs on the UI thread the handler can update controls directly.
        var progress = new Progress<DownloadBytesProgress>();

        progress.ProgressChanged += (s, args) =>
        {
            prog.Progress = (double)args.PercentComplete;
            lblFileName.Text = args.Filename;

        };
        bool dwnld =  await mAllDownLoad.PerformDownLoad(progress, cts.Token);
        
        // The page closes itself with PopModalAsync, so it must be shown with PushModalAsync
        // before this is awaited.
        await Navigation.PopModalAsync();
        return dwnld;
    }



}
