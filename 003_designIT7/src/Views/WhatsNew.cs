/*
 * Builds a fixed 600 by 500 popup with a scrolling list and a right-aligned button row on the
 * CALSAVIK20 background colour. The list shows WhatsNewViewModel's current features, then its
 * earlier ones, each as a title and a description under a section heading. The checkbox writes
 * DITSettings.DontShow on every change, so the setting changes at once rather than on Close.
 */
using CommunityToolkit.Maui.Views;
using designIT7.Helpers;
using designIT7.ViewModels;

namespace designIT7.Views;

/// <summary>
/// What's new in this release and the earlier ones. Shown at start-up it offers "Don't show this
/// again" (DITSettings.DontShow); from the About page it does not.
/// </summary>
public class WhatsNew : Popup
{
	public WhatsNew(bool isAboutPage)
	{
		Size = new Size(600, 500);
		WhatsNewViewModel vm = new WhatsNewViewModel();
		VerticalStackLayout stack = new VerticalStackLayout { Spacing = 5 };
		AddSection(stack, "What's new", vm.Features);
		AddSection(stack, "Earlier releases", vm.PriorFeatures);

		HorizontalStackLayout buttons = new HorizontalStackLayout { Spacing = 5, HorizontalOptions = LayoutOptions.End };
		if (!isAboutPage)
		{
			// Starts from the stored setting, so reopening shows the previous choice.
			CheckBox chkDontShow = new CheckBox { IsChecked = DITSettings.DontShow };
			chkDontShow.CheckedChanged += (s, e) => DITSettings.DontShow = e.Value;
			Label lbl = new Label { Text = "Don't show this again", VerticalOptions = LayoutOptions.Center };
			Globals.SetStyle(lbl, "Label");
			buttons.Add(chkDontShow);
			buttons.Add(lbl);
		}
		Button btnClose = new Button { Text = "Close" };
		Globals.SetStyle(btnClose, "calsavikButton");
		btnClose.Clicked += async (s, e) => await CloseAsync();
		buttons.Add(btnClose);

		// The Star row takes the height the buttons leave, so a long list scrolls while the
		// buttons stay in view.
		Grid grd = new Grid
		{
			Padding = 10,
			RowDefinitions = { new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Auto) },
			BackgroundColor = (Color)Application.Current.Resources["CALSAVIK20"]
		};
		grd.Add(new ScrollView { Content = stack }, 0, 0);
		grd.Add(buttons, 0, 1);
		Content = grd;
	}

	private static void AddSection(VerticalStackLayout stack, string heading, IEnumerable<Models.FeatureItem> items)
	{
		Label hdr = new Label { Text = heading };
		Globals.SetStyle(hdr, "LabelHeading1");
		stack.Add(hdr);
		// An empty sequence leaves the heading with nothing under it.
		foreach (Models.FeatureItem item in items)
		{
			Label title = new Label { Text = item.Title };
			Globals.SetStyle(title, "LabelHeading2");
			Label desc = new Label { Text = item.Description };
			Globals.SetStyle(desc, "Label");
			stack.Add(title);
			stack.Add(desc);
		}
	}
}
