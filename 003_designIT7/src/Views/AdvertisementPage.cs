/*
 * Checkbox handler that stores the advert preference: checking the box saves "no" to
 * DITSettings.ShowAdvert, and unchecking it saves "yes".
 */
using designIT7.Models;
using designIT7.Helpers;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Exception = System.Exception;
using designIT7.CustomControls;


namespace designIT7.Views
{
    public class AdvertisementPage : BaseContentPage
    {
        private string svgName;
        private InteractiveSvg mSvg;

        /// <summary>
        /// The checkbox means "don't show again", so a checked value (true) turns the advert
        /// setting off.
        /// </summary>
        private void Chk_CheckedChanged1(object? sender, EventArgs<bool> e)
        {
            if (e.Value == true)
            {
                DITSettings.ShowAdvert = "no"; ;
            }
            else
            {
                DITSettings.ShowAdvert = "yes";
            }
        }
    }
}
