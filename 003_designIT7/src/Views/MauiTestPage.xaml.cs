/*
 * A test page whose web view handlers are wired up in XAML.
 */
using calsavikScreen_MAUI;
using System.Net.Http;

namespace designIT7.Views;

public partial class MauiTestPage : ContentPage
{
	public MauiTestPage()
	{
		InitializeComponent();
		
		
	}

    private void Wv_Navigating(object sender, WebNavigatingEventArgs e)
    {
     
    }

    /// <summary>
    /// Once the web view finishes navigating, the page at its current URL is downloaded again as a
    /// string over HttpClient.
    /// </summary>
    private async void Wv_Navigated(object sender, WebNavigatedEventArgs e)
    {
 		var thisObj = sender as WebView;
		HttpClient client = new HttpClient();

		var x = await client.GetStringAsync((thisObj.Source as UrlWebViewSource).Url);
    }
}
