/*
 * MAUI page code-behind whose constructor only loads the layout defined in its XAML.
 */
using Microsoft.Maui.Controls;

namespace designIT7.Views.LoadingPages
{
    public partial class LoadingIndicatorPage1 : ContentPage
    {
        public LoadingIndicatorPage1()
        {
            InitializeComponent();
        }
    }
}
