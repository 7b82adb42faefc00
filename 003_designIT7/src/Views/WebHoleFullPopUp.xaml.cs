/*
 * Hosts a web-hole editor for a member calculator in a fixed-size popup. The constructor builds
 * the editor from the view model, member, image bytes and openings flag, then subscribes to its
 * two events. Either event closes the popup. Only cancelling records a result.
 */
using CommunityToolkit.Maui.Views;
using solsaFen.ViewModels;
using solsaFen.Members;
using designIT7.ViewModels;
using solsaFen;

namespace designIT7.Views;

public partial class WebHoleFullPopUp : Popup
{
    /// <summary>
    /// Set to Cancel only when the editor asks to close. After MemberAdded it keeps whatever value
    /// it already held.
    /// </summary>
    public eCloseJob PopupResult;

    public WebHoleFullPopUp(calsavikCS_MemberCalculator member, ScreenViewModel viewmodel, byte[] img, bool calcwithopenings)
    {
        InitializeComponent();
        var we = new WebHoleFull(viewmodel, member, img, calcwithopenings)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
        };
        we.MemberAdded += MemberAdded;
        stckMain.Children.Add(we);
        we.ClosePopUp += ClosePopup;
        // Fixed size in device-independent units, applied after the editor is added.
        this.Size = new Size(1200, 1000);
    }

    private void ClosePopup(object? sender, EventArgs e)
    {
        PopupResult = eCloseJob.Cancel;
        this.Close();
    }

    private void MemberAdded(object? sender, EventArgs e)
    {
        this.Close();
    }
}
