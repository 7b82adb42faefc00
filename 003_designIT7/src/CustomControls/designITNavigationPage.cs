/*
 * Gives the app's NavigationPage its bar colours and declares what a page tells the navigation
 * bar: which items to show, the command behind each, the style of its back button and the
 * callbacks for its search bar.
 */
using System.Windows.Input;

namespace designIT7.CustomControls
{
    /// <summary>
    /// The app's navigation page: the bar colours come from the app palette.
    /// </summary>
    public class designITNavigationPage : NavigationPage
    {
        public enum eBackButtonStyle
        {
            None,
            Back,
            Continue,
            Discard
        }

        public designITNavigationPage(Page root) : base(root)
        {
            // The bar takes the "CALSAVIK100" colour with white text only when an application
            // exists and holds that resource; otherwise both keep the platform defaults.
            if (Application.Current?.Resources.TryGetValue("CALSAVIK100", out object back) == true)
            {
                BarBackgroundColor = (Color)back;
                BarTextColor = Colors.White;
            }
        }
    }

    /// <summary>
    /// What a page offers the navigation bar.
    /// </summary>
    public interface INavigationActionBarConfig
    {
        bool ShowLogo { get; }
        bool ShowMenu { get; }
        bool ShowProject { get; }
        bool ShowIJoistInfo { get; }
        bool ShowSolidInfo { get; }
        double YInsets { get; }
        string TopMenu { get; }
        ICommand NavigationCommand { get; }
        ICommand GotoProjectCommand { get; }
        ICommand IJoistInfoCommand { get; }
        ICommand SolidInfoCommand { get; }
        ICommand SlideOutCommand { get; }
        designITNavigationPage.eBackButtonStyle BackButtonStyle { get; }
        void SearchBarTextChanged(string text);
        void SearchBarUnFocused();
    }
}
