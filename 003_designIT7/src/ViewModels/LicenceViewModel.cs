/*
 * Supplies what a licence page binds to. The full agreement is an HTML source built fresh on each
 * read, and three display strings are looked up from resources by key on every get.
 */
using galriTia;
using Microsoft;
using Microsoft.Maui.Controls;

namespace designIT7.ViewModels
{
    public class LicenceViewModel : BaseViewModel
    {
        public HtmlWebViewSource FullLicenceAgreement
        {
            get
            {
                string licenceAgreement;

                // This is the same call with the same flag as the desktop root page's full
                // agreement, so both pages get the same markup.
                licenceAgreement = calsavikStaticProcedures.designITLicenceAgreement(false);

                HtmlWebViewSource source = new HtmlWebViewSource
                {
                    Html = licenceAgreement
                };
                return source;
            }
        }
        public string PhonePart1
        {
            get
            {
                return Globals.GetResourceString("LICENCE1");
            }
        }
        public string PhonePart2
        {
            get
            {
                return Globals.GetResourceString("LICENCE2");
            }
        }
        public string PhoneLicenceLink
        {
            get
            {
                return Globals.GetResourceString("LICENCELINK");
            }
        }
    }
}
