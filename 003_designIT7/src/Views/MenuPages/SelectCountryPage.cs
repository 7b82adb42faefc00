using designIT7.Helpers;

namespace designIT7.Views.MenuPages;

/// <summary>
/// First start on a phone with no country stored: the country the calculations are based on.
/// The choice is stored and the app's start-up runs again (licence page next).
/// </summary>
public class SelectCountryPage : ContentPage
{
	public SelectCountryPage()
	{
		Title = "Country";
		BackgroundColor = (Color)Application.Current.Resources["CALSAVIK10"];
		Label lbl = new Label { Text = "Please select the country as the basis for calculations", HorizontalTextAlignment = TextAlignment.Center };
		Globals.SetStyle(lbl, "LabelHeading2");
		Content = new VerticalStackLayout
		{
			Padding = 20,
			Spacing = 15,
			VerticalOptions = LayoutOptions.Center,
			Children =
			{
				new Image { Source = "designit_site_logo.png", HeightRequest = 80, Aspect = Aspect.AspectFit },
				lbl,
				CountryButton("Australia", "australia.png"),
				CountryButton("New Zealand", "newzealand.png")
			}
		};
	}

	private View CountryButton(string country, string flag)
	{
		Button btn = new Button { Text = country, ImageSource = flag };
		Globals.SetStyle(btn, "calsavikButton");
		btn.Clicked += (s, e) =>
		{
			DITSettings.Country = country;
			App.ShowMenuPage();
		};
		return btn;
	}
}
