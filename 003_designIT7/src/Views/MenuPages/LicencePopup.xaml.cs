/*
 * Shows a licence agreement in an 800 by 600 popup. Based on forcommercial, it loads either the
 * commercial or the standard agreement HTML into the web view, along with the matching logo. The
 * popup returns true when the user agrees, after the agree time is saved to settings, and false
 * when they choose not to agree.
 */
using galriTia;
using CommunityToolkit.Maui.Views;
using designIT7.CustomControls;
using designIT7.Helpers;

namespace designIT7.Views.MenuPages;

public partial class LicencePopup
{
    public LicencePopup(bool forcommercial, bool IncludeDisagree)
    {
        InitializeComponent();

        Size = new Size(800, 600);

        if (forcommercial)
        {
            var html = calsavikStaticProcedures.designITCommercialLicenceAgreement(false);

            wvLicence.Source = new HtmlWebViewSource
            {
                Html = html
            };
            imgLogo.Source = "designit_commercial_logo.png";
        }
        else
        {
            var html = calsavikStaticProcedures.designITLicenceAgreement(false);

            wvLicence.Source = new HtmlWebViewSource
            {
                Html = html
            };
            imgLogo.Source = "designit_logo.png";
        }
        btnNotAgree.IsVisible = IncludeDisagree;
    }

    private async void btnAgree_Clicked(object sender, EventArgs e)
    {
        DITSettings.LastAgreeDate = DateTime.Now;
        await CloseAsync(true);
    }

    private async void btnNotAgree_Clicked(object sender, EventArgs e)
    {
        await CloseAsync(false);
    }
}
