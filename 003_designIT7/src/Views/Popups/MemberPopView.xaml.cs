/*
 * Popup sized to 80% of the parent's width and 95% of its height that hosts a result details view
 * for one member; closing it sets PopupResult to Cancel first.
 */
using BrileVik_MAUI;
using CommunityToolkit.Maui.Views;
using designIT7.Models;
using System.Windows;

namespace designIT7.Views.Popups;

public partial class MemberPopView : Popup
{
    public eCloseJob PopupResult;
    private solsaFen.Members.calsavikCS_MemberBase mMember;
    public string PDFPath;
    

    public MemberPopView(solsaFen.Members.calsavikCS_MemberBase member,double parentwidth, double parentheight)
    {
        InitializeComponent();
        mMember = member;

        this.Size = new Size(parentwidth * 0.8, parentheight * 0.95);

        // The details view gets the same 80% width so that its layout matches the popup.
        ResultDetailsDesktopView grd = new ResultDetailsDesktopView(mMember,parentwidth * 0.8)
        {    HorizontalOptions = LayoutOptions.FillAndExpand,
             VerticalOptions = LayoutOptions.FillAndExpand
         };
        mGrid.Add(grd, 0, 0);
    }

    private void btnClose_Clicked(object sender, EventArgs e)
    {
        PopupResult = eCloseJob.Cancel;
        Close();
    }
}
