using System.IO;

namespace galriTia
{
    /// <summary>
    /// The licence agreements the user accepts before designing, as HTML from the embedded files
    /// Data/licence.html and Data/licence_commercial.html.
    /// </summary>
    public static class calsavikStaticProcedures
    {
        /// <param name="ForPrint">every caller passes false; the same HTML is returned either way</param>
        public static string designITLicenceAgreement(bool ForPrint)
        {
            return ReadText("licence.html");
        }

        public static string designITCommercialLicenceAgreement(bool ForPrint)
        {
            return ReadText("licence_commercial.html");
        }

        private static string ReadText(string fileName)
        {
            using (StreamReader reader = new StreamReader(calsavikSCR_General.GetResourceStream(null, fileName)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
