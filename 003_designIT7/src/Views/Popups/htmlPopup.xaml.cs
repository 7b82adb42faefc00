/*
 * Popup that renders an HTML string in a web view under a title, sized by the width and height
 * arguments (800 by 400 unless given), and closes when OK is pressed.
 */
using BrileVik_MAUI;
using CommunityToolkit.Maui.Views;

namespace designIT7.Views.Popups;

public partial class htmlPopup : Popup
{
    public htmlPopup(string thehtml, string title, int width = 800, int height = 400)
    {
        InitializeComponent();
        HtmlWebViewSource source = new HtmlWebViewSource() { Html = thehtml };
        wv.Source = source;
        lblTitle.Text = title;
        this.Size = new Size(width, height);
    }

    private async void btnOk_Clicked(object sender, EventArgs e)
    {
        await CloseAsync();
    }
}//class
