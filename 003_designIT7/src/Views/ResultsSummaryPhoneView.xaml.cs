using solsaFen;
using solsaFen.Engineering_Simple;

using System.Linq.Expressions;
using Microsoft.Maui.Controls.PlatformConfiguration;

using designIT7.CustomControls;
using designIT7.ViewModels;

using Syncfusion.Maui.ListView;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using designIT7.Views.ResultDetails;
using Syncfusion.Maui.ListView.Internal;
using solsaFen.Members;

#if WINDOWS
using designIT7.Common;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using WinRT.Interop;
#endif

namespace designIT7.Views;

public partial class ResultsSummaryPhoneView : ContentView
{
    public EventHandler? MemberAdded;
    public EventHandler? DetailedResultsSelected;
    public ResultsSummaryViewModel? viewModel;

    bool isRowEven = false;

    public ResultsSummaryPhoneView()
    {
        try
        {
            InitializeComponent();
        }
        catch (Exception e)
        {
            String s = e.Message;
            throw;
        }
    }

    private async void OnRRClicked(object sender, EventArgs e)
    {
        {
            BaseContentPage page = new BaseContentPage(designIT7.CustomControls.designITNavigationPage.eBackButtonStyle.Back) { Title = "Rigidity Ratio Explained", ShowLogo = true, TitleType = BaseContentPage.eTitleType.TitleOnly };
            String s = CALSAVIKExternal.GetStringForAll("RREXPLAINED");
            if (!String.IsNullOrEmpty(s))
            {
                WebView webView = new WebView { HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.FillAndExpand };

                HtmlWebViewSource htmlSource = new()
                {
                    Html = s
                };
                webView.Source = htmlSource;
                page.Content = webView;
                await Navigation.PushAsync(page);
            }
        }
    
    }

    private async void OnCRClicked(object sender, EventArgs e)
    {
         {
            BaseContentPage page = new BaseContentPage(designIT7.CustomControls.designITNavigationPage.eBackButtonStyle.Back) { Title = "Capacity Ratio Explained", ShowLogo = true, TitleType = BaseContentPage.eTitleType.TitleOnly };
            String s = CALSAVIKExternal.GetStringForAll("CREXPLAINED");
            if (!String.IsNullOrEmpty(s))
            {
                WebView webView = new WebView { HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.FillAndExpand };
                HtmlWebViewSource htmlSource = new()
                {
                    Html = s
                };
                webView.Source = htmlSource;
                page.Content = webView;
                await Navigation.PushAsync(page);
            }
        }
    }

    private void Depth_SelectedIndexChanged(object sender, EventArgs e)
    {
        viewModel.SetDepthOption((cmbDepth.SelectedItem).ToString());
    }

    private void LV_ItemAppearing(object sender, EventArgs e)
    {
        if (isRowEven)
        {
            Grid? viewCell = (sender as ViewCell).View as Grid;
        }

        isRowEven = !isRowEven;
    }

    private async void btnAdd_Clicked(object sender, EventArgs e)
    {

        try
        {
            bool bNew = false;
            if (Globals.CurrentJobElement.CurrentJob == null)
            {
                bNew = true;
                Globals.CurrentJobElement.CurrentJob = await Globals.CreateNewProject();
            }

            calsavikCS_SimpleCalcResults? scr = (calsavikCS_SimpleCalcResults)ResultsListView1.SelectedItem;
            calsavikCS_Member member = Globals.CurrentJobElement.CurrentAnalysis.SimpleDesign.CreateMember(scr);

            if (await Globals.AddMemberToProject(member, null))
            {
                btnAdd.Text = "Add to current project ";

                if (MemberAdded != null)
                    MemberAdded(this, new EventArgs());


                if (await Globals.AddToProjectMessage(bNew, member.MemberCode, "results"))
                {
                    if (Globals.DeviceDisplayType == eDeviceType.SmallDisplay)
                        await Application.Current.MainPage.Navigation.PopToRootAsync();
                    else
                        await Application.Current.MainPage.Navigation.PopAsync();
                }
            }
            btnAdd.IsEnabled = false;
        }
        catch (Exception ex)
        {
            Globals.HandleException(ex, "Error");
        }

    }

    private void ResultsListView1_ItemTapped(object sender, Microsoft.Maui.Controls.ItemTappedEventArgs e)
    {
        btnAdd.IsEnabled = true;
    }

    private async void btnView_Clicked(object sender, EventArgs e)
    {
        var result = ((ImageButton)sender).BindingContext as calsavikCS_SimpleCalcResults;

        foreach (calsavikCS_SimpleCalcResults item in viewModel.ResultsItems) 
        {
            if (item == result)
            {
                ResultsListView1.SelectedItem = result;
                break;
            }
        }

        //use same method as list view for now
        viewModel.SelectedMemberText = "Selected member: " + ((calsavikCS_SimpleCalcResults)ResultsListView1.SelectedItem).ProductAndSection.ToString();

        btnAdd.IsEnabled = true;
        ResultDetailsPhonePage page = new ResultDetailsPhonePage((calsavikCS_SimpleCalcResults)ResultsListView1.SelectedItem, false);
        await Application.Current.MainPage.Navigation.PushAsync(page, true);
    }

    private void ResultsListView1_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
    {
        viewModel.SelectedMemberText = "Selected member: " + ((calsavikCS_SimpleCalcResults)ResultsListView1.SelectedItem).ProductAndSection.ToString();
        btnAdd.IsEnabled = true;
    }

    private void OnRRLabelTapped(object sender, TappedEventArgs e)
    {
        OnRRClicked(sender, new EventArgs());
    }

    private void OnRRImageTapped(object sender, TappedEventArgs e)
    {
        OnRRClicked(sender, new EventArgs());
    }

    private void OnCRLabelTapped(object sender, TappedEventArgs e)
    {
        OnCRClicked(sender, new EventArgs());
    }

    private void OnCRImageTapped(object sender, TappedEventArgs e)
    {
        OnCRClicked(sender, new EventArgs());
    }
}
