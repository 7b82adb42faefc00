/*
 * Hosts a PhoneWebHoleView in a fixed 700 by 800 popup and closes the popup when that view raises
 * either of its events. PopupResult is set to Cancel only on the close event, so it keeps its
 * default value when a member is added.
 */
using CommunityToolkit.Maui.Views;
using solsaFen.Members;
using designIT7.Views.Calculators;
using designIT7.ViewModels;

namespace designIT7.Views;

public partial class JoistHolesPopup : Popup
{
    public eCloseJob PopupResult;
	
    public JoistHolesPopup(calsavikCS_MemberCalculator member, ScreenViewModel viewmodel, byte[] img, bool calcwithopenings)
	{
       InitializeComponent();
        PhoneWebHoleView pwithview = new PhoneWebHoleView(viewmodel, member, img,calcwithopenings);
        pwithview.HorizontalOptions = LayoutOptions.FillAndExpand;
        pwithview.VerticalOptions= LayoutOptions.FillAndExpand;
        pwithview.MemberAdded += MemberAdded;
        stckMain.Children.Add(pwithview);
       pwithview.ClosePopUp += ClosePopup;
        this.Size = new Microsoft.Maui.Graphics.Size(700, 800);

    }
    private void ClosePopup(object sender, EventArgs e)
    {
        // Set before Close so that code reading PopupResult after the popup closes sees Cancel.
        PopupResult = eCloseJob.Cancel; ;
        this.Close();
    }
    private void MemberAdded(object sender, EventArgs e)
    {
        this.Close();
    }

}
