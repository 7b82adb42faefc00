/*
 * Exposes two licence texts as HTML sources for a desktop root page. Each getter asks a static
 * procedure for the agreement markup, passing false, and wraps that string in a new
 * HtmlWebViewSource, so every read builds a fresh source object instead of reusing a cached one.
 */
using galriTia;
using Microsoft;
using Microsoft.Maui.Controls;

namespace designIT7.ViewModels
{
    public class DeskTopRootPageViewModel : BaseViewModel
    {
        public HtmlWebViewSource FullLicenceAgreement
        {
            get
            {
                string licenceAgreement;

                licenceAgreement = calsavikStaticProcedures.designITLicenceAgreement(false);

                HtmlWebViewSource source = new HtmlWebViewSource
                {
                    Html = licenceAgreement
                };
                return source;
            }
        }

        /// <summary>
        /// Built the same way as the full agreement but from the commercial agreement procedure, so
        /// a binding that reads it twice gets two separate sources.
        /// </summary>
        public HtmlWebViewSource CommercialLicenceAgreement
        {
            get
            {
                string commercialLicenceAgreement;
                commercialLicenceAgreement = calsavikStaticProcedures.designITCommercialLicenceAgreement(false);
                HtmlWebViewSource source = new HtmlWebViewSource
                {
                    Html = commercialLicenceAgreement
                };
                return source;
            }
        }
    }
}
