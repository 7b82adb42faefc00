/*
 * Shows one member's result details as a page. The constructor stores the member and fills the
 * grid declared in XAML with a result-details view built from it. The close button pops this page
 * off the main page's navigation stack.
 */
using CommunityToolkit.Maui.Views;
using solsaFen;
using solsaFen.Members;
using designIT7.ViewModels;
using designIT7.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using SkiaSharp;

namespace designIT7.Views;

public partial class MemberPage : ContentPage
{
    private calsavikCS_MemberBase mMember;
    public string? PDFPath;

    public MemberPage(calsavikCS_MemberBase member)
    {
        // Must run before mGrid is used, since the XAML-declared grid is created here.
        InitializeComponent();
        mMember = member;

        ResultDetailsDesktopView rdpView = new ResultDetailsDesktopView(mMember, mGrid.Width)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };

        mGrid.Add(rdpView, 0, 0);
    }

    private async void btnClose_Clicked(object sender, EventArgs e)
    {
        await Application.Current.MainPage.Navigation.PopAsync();
    }
}
