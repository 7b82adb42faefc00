/*
 * A shared base page for the app's screens that builds the navigation bar's title view and toolbar
 * icons from the global current-job state. The styled constructor sets up the back button text and
 * creates the commands, and each command pushes another page onto the navigation stack. On every
 * appearance, ReloadIcons rebuilds the toolbar first; then, on small displays only, TitleType
 * picks one of the title builders. The project page's ProjectClosed event calls ReloadIcons again.
 * The lblTitle field is shared by SetTitleProjectFileName, which creates it, and
 * ChangeProjectFileName, which writes its text.
 */
using designIT7.CustomControls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using System;
using System.IO;
using System.Windows.Input;
using Colors = Microsoft.Maui.Graphics.Colors;
using Grid = Microsoft.Maui.Controls.Grid;
using Image = Microsoft.Maui.Controls.Image;
using Page = Microsoft.Maui.Controls.Page;
using designIT7.Services;
using Microsoft.Maui.Devices.Sensors;
using static Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page;

namespace designIT7.Views;

public partial class BaseContentPage : ContentPage, INavigationActionBarConfig
{
	/// <summary>
	/// Chooses the title builder that OnAppearing runs on small displays; None clears the page
	/// Title instead of building a title view.
	/// </summary>
	public enum eTitleType
	{
		None,
		ShowProjectScreenName,
		ShowProjectFileName,
		ShowTitleImg,
		ShowImgDate,
		ShowDate,
		TitleOnly
	}

	/// <summary>
	/// These Show flags are read only by ReloadIcons, so a change shows up at the next OnAppearing
	/// or when the project page closes.
	/// </summary>
	public bool ShowLogo { get; set; }

	public bool ShowMenu { get; set; }

	public bool ShowProject { get; set; }

	public double YInsets { get; set; }

	public bool ShowIJoistInfo { get; set; }

	public bool ShowSolidInfo { get; set; }

	/// <summary>
	/// Set by derived pages before they appear; it has no effect on displays other than small ones.
	/// </summary>
	public BaseContentPage.eTitleType TitleType;
	private double mWidth;
	private double mHeight;

	protected calsavikEntry SearchBarEntry;

	/// <summary>
	/// Null until SetTitleProjectFileName runs, and replaced by a new label each time that method
	/// runs.
	/// </summary>
	private calsavikLabel lblTitle;

	/// <summary>
	/// Hook for derived pages; SearchBar_TextChanged passes it the entry's current text.
	/// </summary>
	public virtual void SearchBarTextChanged(string text) { }

	public virtual void SearchBarUnFocused() { }

	/// <summary>
	/// SetProjectTitle matches this case-insensitively against "floor", "wall" and "roof" to pick
	/// the product icon; the empty default matches none of them.
	/// </summary>
	public string TopMenu { get; set; } = "";

	/// <summary>
	/// Both the country flag and the about icon use this command, so either one opens AboutPage.
	/// </summary>
	public ICommand NavigationCommand { get; }

	private void NavigationCommandToInfo()
	{
		// The push is not awaited, so the method returns before the navigation finishes.
		Navigation.PushAsync(new Views.Settings.AboutPage());

	}

	public ICommand GotoProjectCommand { get; }

	private void GotoProjectCommandToInfo()
	{
		OpenProjectPage();
	}

	public ICommand IJoistInfoCommand { get; }

	private void IJoistInfoCommandCommandToInfo()
	{
		// The string key tells ProductInfoPage which product content to show; SolidInfoCommand
		// uses "SOLID_INFO" instead.
		Navigation.PushAsync(new Views.InstallationNotes.ProductInfoPage("IJOIST_INFO"));

	}

	public ICommand SolidInfoCommand { get; }

	private void SolidInfoCommandCommandToInfo()
	{

		Navigation.PushAsync(new Views.InstallationNotes.ProductInfoPage("SOLID_INFO"));

	}


	public ICommand SlideOutCommand { get; }

	/// <summary>
	/// Kept so callers can read which back button style this page was built with.
	/// </summary>
	public designITNavigationPage.eBackButtonStyle BackButtonStyle { get; set; }
	private void SlideOutCommandToInfo()
	{
		Navigation.PushAsync(new designIT7.Views.MenuPagesPhone.PhoneRootPage(designITNavigationPage.eBackButtonStyle.Back, false, false));
	}


	/// <summary>
	/// Leaves the commands null and skips the back button setup, safe area and background colour;
	/// only the other constructor sets these.
	/// </summary>
	public BaseContentPage()
	{


	}


	public BaseContentPage(designITNavigationPage.eBackButtonStyle backbuttonstyle)
	{
		On<iOS>().SetUseSafeArea(true);
		// The cast throws if the "Primary" resource is missing or is not a Color.
		BackgroundColor = (Color)Application.Current.Resources["Primary"];


		BackButtonStyle = backbuttonstyle;
		// Back, Continue and Discard show a back button titled "Back", "Continue" and "Cancel";
		// any other style hides the back button.
		if (backbuttonstyle == designITNavigationPage.eBackButtonStyle.Back)
		{
			NavigationPage.SetBackButtonTitle(this, "Back");
			NavigationPage.SetHasBackButton(this, true);

		}
		else if (backbuttonstyle == designITNavigationPage.eBackButtonStyle.Continue)
		{
			NavigationPage.SetBackButtonTitle(this, "Continue");
			NavigationPage.SetHasBackButton(this, true);
		}
		else if (backbuttonstyle == designITNavigationPage.eBackButtonStyle.Discard)
		{
			NavigationPage.SetBackButtonTitle(this, "Cancel");
			NavigationPage.SetHasBackButton(this, true);
		}
		else
		{
			NavigationPage.SetHasBackButton(this, false);
		}

		// The commands are created once here and then reused by every toolbar item that
		// ReloadIcons builds.
		NavigationCommand = new Command(NavigationCommandToInfo);
		GotoProjectCommand = new Command(GotoProjectCommandToInfo);
		SlideOutCommand = new Command(SlideOutCommandToInfo);
		IJoistInfoCommand = new Command(IJoistInfoCommandCommandToInfo);
		SolidInfoCommand = new Command(SolidInfoCommandCommandToInfo);
	}

	/// <summary>
	/// Builds a white 2-unit bar and a 10-unit spacer, followed by the long date string. The date
	/// is read only when the view is built, so it stays unchanged until the next OnAppearing.
	/// </summary>
	private void SetTitleDateOnly()
	{

		StackLayout s = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 40 };

		BoxView b;

		b = new BoxView()
		{
			Color = Colors.White,
			WidthRequest = 2
		};
		s.Children.Add(b);


		b = new BoxView()
		{
			Color = Colors.Transparent,
			WidthRequest = 10
		};
		s.Children.Add(b);

		Label l = new Label()
		{
			VerticalOptions = LayoutOptions.FillAndExpand,
			HeightRequest = 40,
			Margin = new Thickness(0, 0, 0, 5),
			TextColor = Colors.White,
			Text = DateTime.Now.ToLongDateString(),
			VerticalTextAlignment = TextAlignment.Center

		};

		s.Children.Add(l);

		NavigationPage.SetTitleView(this, s);
	}

	public void SetTitleImgDate()
	{

		StackLayout s = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 40 };


		// Designit Logo
		Image i = new Image()
		{

			VerticalOptions = LayoutOptions.FillAndExpand,
			Margin = new Thickness(0, 0, 0, 5),
			Aspect = Aspect.AspectFit
		};

		// With no current job only the plain logo is shown; any system other than Residential gets
		// the commercial logo.
		if (Globals.CurrentJobElement.CurrentJob == null)
		{
			i.Source = "designit_only_logo.png";
		}
		else
		{
			if (Globals.CurrentJobElement.CurrentJob.WhichSystem == solsaFen.calsavikEnumSystem.Residential)
			{
				i.Source = "designit_logo.png";
			}
			else
			{
				i.Source = "designit_commercial_logo.png";
			}
		}
		s.Children.Add(i);

		Label l = new Label()
		{
			VerticalOptions = LayoutOptions.FillAndExpand,
			HeightRequest = 40,
			Margin = new Thickness(10, 0, 0, 5),
			TextColor = Colors.White,
			Text = DateTime.Now.ToLongDateString()
		};

		s.Children.Add(l);

		NavigationPage.SetTitleView(this, s);
	}


	/// <summary>
	/// Computes the title shown in lblTitle from the current job's file.
	/// </summary>
	public void ChangeProjectFileName()
	{
		// https://stackoverflow.com/questions/40159387/change-ios-navigation-bar-title-in-xamarin-forms

		String strTitle = "Project not saved";

		if (!string.IsNullOrEmpty(Globals.CurrentJobElement.FullFileName))
		{
			// FileInfo.Name keeps only the last path part, so a path ending in "\jobs\house.xyz"
			// gives "house.xyz".
			FileInfo fi = new FileInfo(Globals.CurrentJobElement.FullFileName);
			strTitle = fi.Name;

		}


		// Unsaved changes add a leading asterisk, so "house.xyz" becomes "*house.xyz".
		if (Globals.CurrentJobElement.Dirty() == true)
		{
			strTitle = "*" + strTitle;
		}
		else
		{
			// Removes every asterisk, including any that are part of the file name itself.
			strTitle = strTitle.Replace("*", "");
		}

		// Until SetTitleProjectFileName has created the label, the computed title is discarded.
		if (lblTitle != null)
		{
			lblTitle.Text = strTitle;
		}
	}

	private void SearchBarEntry_Unfocused(object sender, FocusEventArgs e)
	{

		// Forwards the loss of focus to the overridable hook.
		SearchBarUnFocused();
	}

	/// <summary>
	/// The sender is cast to calsavikEntry, so this handler throws if it is attached to any other
	/// control.
	/// </summary>
	private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
	{
		SearchBarTextChanged(((calsavikEntry)sender).Text);
	}

	/// <summary>
	/// Shows a logo followed by the page Title as it is when this runs.
	/// </summary>
	public void SetTitleImg()
	{
		StackLayout s = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 40 };

		// Designit Logo
		Image i = new Image()
		{

			VerticalOptions = LayoutOptions.FillAndExpand,
			Margin = new Thickness(0, 0, 0, 5),
			Aspect = Aspect.AspectFit
		};

		// The null-conditional chain makes a missing job element or job fall through to the plain
		// logo, as does any system other than Residential or Commercial.
		if (Globals.CurrentJobElement?.CurrentJob?.WhichSystem == solsaFen.calsavikEnumSystem.Residential)
		{
			i.Source = "designit_logo.png";
		}
		else if (Globals.CurrentJobElement?.CurrentJob?.WhichSystem == solsaFen.calsavikEnumSystem.Commercial)
		{
			i.Source = "designit_commercial_logo.png";
		}
		else
		{
			i.Source = "designit_only_logo.png";
		}



		calsavikLabel l = new calsavikLabel()
		{

			Text = Title,
			HorizontalTextAlignment = TextAlignment.Start,
			VerticalTextAlignment = TextAlignment.Center,
			Padding = new Thickness(10, 0, 0, 0),
			Style = (Style)Application.Current.Resources["ScreenTitle"],
			TextColor = Colors.White
		};

		s.Children.Add(i);
		s.Children.Add(l);


		NavigationPage.SetTitleView(this, s);
	}

	/// <summary>
	/// The title view is the project's file name, kept up to date by ChangeProjectFileName.
	/// </summary>
	private void SetTitleProjectFileName()
	{
		// The label must exist before ChangeProjectFileName runs, because that method only writes
		// to a non-null lblTitle.
		lblTitle = new calsavikLabel()
		{
			HorizontalTextAlignment = TextAlignment.Start,
			VerticalTextAlignment = TextAlignment.Center,
			Padding = new Thickness(10, 0, 10, 0),
			Style = (Style)Application.Current.Resources["ScreenTitle"],
			TextColor = Colors.White,
			HorizontalOptions = LayoutOptions.FillAndExpand
		};
		ChangeProjectFileName();
		NavigationPage.SetTitleView(this, lblTitle);
	}

	private void SetTitleOnly()
	{
		// The label fills the stack and centres its text, unlike SetTitleImg, which left-aligns it
		// after a logo.
		StackLayout s = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, HeightRequest = 40 };



		calsavikLabel l = new calsavikLabel()
		{

			Text = Title,
			HorizontalTextAlignment = TextAlignment.Center,
			VerticalTextAlignment = TextAlignment.Center,
			Padding = new Thickness(10, 0, 10, 0),
			Style = (Style)Application.Current.Resources["ScreenTitle"],
			TextColor = Colors.White,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			VerticalOptions = LayoutOptions.FillAndExpand
		};


		s.Children.Add(l);


		NavigationPage.SetTitleView(this, s);
	}

	/// <summary>
	/// Builds a grid title for small displays when a job is open; in every other case the existing
	/// title view is left as it is. Rows are star, 1px, star and 2px high. Columns are: 0 a 1px
	/// divider, 1 the logo, 2 a 1px gap, 3 a 320-wide wind and snow block, 4 a 1px divider, 5 a
	/// 10-unit spacer, 6 the product icon and 7 a star column for the title and project name.
	/// </summary>
	public void SetProjectTitle(string title)
	{


		if (Globals.DeviceDisplayType == eDeviceType.SmallDisplay)
		{
			if (Globals.CurrentJobElement.CurrentJob != null)
			{
				Grid grid = new Grid();

				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) });
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Absolute) });

				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute) });
				if (Globals.DeviceDisplayDetail == eDeviceDetail.Mac)
				{
					// On Mac the logo column is fixed at 60 units; elsewhere it sizes to the
					// image.
					grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) });
				}
				else
				{
					grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
				}

				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(320, GridUnitType.Absolute) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Absolute) });
				// On Mac or iOS the icon column is fixed at 32 units; on other platforms it sizes
				// to its content.
				if (Globals.DeviceDisplayDetail == eDeviceDetail.Mac
					|| Globals.DevicePlatform == DevicePlatform.iOS)
				{
					grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(32, GridUnitType.Absolute) });
				}
				else
				{
					grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
				}
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });


				BoxView b = new BoxView() { WidthRequest = 1, Color = (Color)Application.Current.Resources["CALSAVIK80"] };
				// The left divider spans rows 0 to 2 and leaves the bottom 2px row empty.
				grid.Add(b, 0, 0);
				Grid.SetRowSpan(b, 3);

				Image i = new Image()
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					Aspect = Aspect.AspectFit

				};
				if (Globals.CurrentJobElement.CurrentJob.WhichSystem == solsaFen.calsavikEnumSystem.Residential)
				{
					i.Source = "designit_logo.png";
				}
				else
				{
					i.Source = "designit_commercial_logo.png";
				}
				i.Margin = new Thickness(0, 0, 0, 5);
				grid.Add(i, 1, 0);
				// The logo spans all four rows.
				Grid.SetRowSpan(i, 4);

				calsavikLabel l;
				// Only residential jobs show wind and snow; for commercial jobs column 3 stays
				// empty but still takes its 320 width.
				if (Globals.CurrentJobElement.CurrentJob.WhichSystem == solsaFen.calsavikEnumSystem.Residential)
				{
					// The country-specific description becomes the prefix, giving text in the form
					// "description: wind class".
					string windstring = solsaFen.CALSAVIKExternal.GetStringForCountry(Globals.CurrentJobElement.CurrentJob.ProjectCountry, "WINDDESC");
					l = new calsavikLabel()
					{
						Text = string.Format("{0}: {1}", windstring, Globals.CurrentJobElement.CurrentJob.ProjectWindClass),
						HorizontalTextAlignment = TextAlignment.Start,
						VerticalOptions = LayoutOptions.Center,
						VerticalTextAlignment = TextAlignment.End,
						Style = (Style)Application.Current.Resources["Label"],
						TextColor = Colors.White,
						Padding = new Thickness(5, 0, 0, 0),
						FontSize = 12

					};
					grid.Add(l, 3, 0);

					b = new BoxView() { HeightRequest = 1, Color = (Color)Application.Current.Resources["CALSAVIK80"] };
					// A horizontal 1px line in row 1 across columns 2 to 4, separating the wind
					// line from the snow line.
					grid.Add(b, 2, 1);
					Grid.SetColumnSpan(b, 3);

					l = new calsavikLabel()
					{
						Text = Globals.CurrentJobElement.CurrentJob.ProjectSnowClass.ToStringPretty(),
						HorizontalTextAlignment = TextAlignment.Start,
						VerticalTextAlignment = TextAlignment.Start,
						Style = (Style)Application.Current.Resources["Label"],
						TextColor = Colors.White,
						Padding = new Thickness(5, 0, 0, 5),
						FontSize = 12

					};
					grid.Add(l, 3, 2);
					// The snow text spans rows 2 and 3, so it also uses the 2px bottom row.
					Grid.SetRowSpan(l, 2);
				}

				// Second side bar
				b = new BoxView() { WidthRequest = 1, Color = (Color)Application.Current.Resources["CALSAVIK80"] };
				grid.Add(b, 4, 0);
				Grid.SetRowSpan(b, 4);


				// Speciifc product icon

				i = new Image()
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					Aspect = Aspect.AspectFit

				};
				// "floor" is checked first, then "wall", then "roof", so a TopMenu containing both
				// "floor" and "wall" gives the floor icon. If none of them match, Source is left
				// unset.
				if (TopMenu.ToLower().Contains("floor"))
				{
					i.Source = "floor.png";
				}
				else if (TopMenu.ToLower().Contains("wall"))
				{
					i.Source = "wall.png";
				}
				else
				{
					if (TopMenu.ToLower().Contains("roof"))
					{
						i.Source = "roof.png";
					}
				}

				i.Margin = new Thickness(0, 0, 0, 5);

				grid.Add(i, 6, 0);
				Grid.SetRowSpan(i, 3);

				l = new calsavikLabel()
				{
					Text = title,
					HorizontalTextAlignment = TextAlignment.Start,
					VerticalTextAlignment = TextAlignment.Center,
					Style = (Style)Application.Current.Resources["LabelHeading2"],
					TextColor = Colors.White

				};
				grid.Add(l, 7, 0);
				// The title takes rows 0 and 1, and the project name sits below it in row 2.
				Grid.SetRowSpan(l, 2);





				l = new calsavikLabel()
				{
					Text = "Project: " + Globals.CurrentJobElement.CurrentJob.ProjectName,
					HorizontalTextAlignment = TextAlignment.Start,
					VerticalTextAlignment = TextAlignment.Start,
					VerticalOptions = LayoutOptions.Fill,
					Style = (Style)Application.Current.Resources["Label"],
					TextColor = Colors.White

				};
				grid.Add(l, 7, 2);

				// The grid is wrapped in a 40-high horizontal stack before it becomes the title
				// view.
				HorizontalStackLayout h = new HorizontalStackLayout()
				{
					HeightRequest = 40,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(0, 0, 0, 0)

				};


				h.Children.Add(grid);

				NavigationPage.SetTitleView(this, h);
			}
		}
	}


	/// <summary>
	/// The handler is attached before the push, so closing the project on the new page refreshes
	/// this page's toolbar. Each call attaches it to a new page instance.
	/// </summary>
	protected void OpenProjectPage()
	{
		Views.ProjectPages.PhoneProjectNew pg = new Views.ProjectPages.PhoneProjectNew(backbuttonstyle: designITNavigationPage.eBackButtonStyle.Back, projectmode: Views.ProjectPages.ProjectMode.AlreadyOpen);


		pg.ProjectClosed += ProjectClosed;

		Navigation.PushAsync(pg);
	}

	protected override void OnAppearing()
	{

		// The toolbar is rebuilt before the base call, so the icons reflect the current job each
		// time the page shows.
		ReloadIcons();
		base.OnAppearing();

		// On other display types no title builder runs and the page keeps its default title.
		if (Globals.DeviceDisplayType == eDeviceType.SmallDisplay)
		{
			if (TitleType == eTitleType.ShowProjectScreenName)
			{
				SetProjectTitle(base.Title);
			}
			else if (TitleType == eTitleType.ShowDate)
			{
				SetTitleDateOnly();
			}
			else if (TitleType == eTitleType.ShowImgDate)
			{
				SetTitleImgDate();
			}
			else if (TitleType == eTitleType.ShowProjectFileName)
			{
				SetTitleProjectFileName();
			}
			else if (TitleType == eTitleType.ShowTitleImg)
			{
				SetTitleImg();
			}
			else if (TitleType == eTitleType.TitleOnly)
			{
				SetTitleOnly();
			}
			else
			{
				base.Title = "";
			}
		}
	}



	/// <summary>
	/// Records the last allocated size in mWidth and mHeight.
	/// </summary>
	protected override void OnSizeAllocated(double width, double height)
	{
		base.OnSizeAllocated(width, height);
		mWidth = width;
		mHeight = height;
	}

	private void ProjectClosed(object sender, System.EventArgs e)
	{
		ReloadIcons();
	}

	/// <summary>
	/// Clears the toolbar and then adds items in a fixed order: country flag, project, about,
	/// house, I-joist info and solid info. Each item is added only when its condition holds.
	/// </summary>
	protected void ReloadIcons()
	{

		ToolbarItems.Clear();

		if (Globals.CurrentJobElement.CurrentJob != null)
		{

			if (Globals.DeviceDisplayType == eDeviceType.SmallDisplay)
			{
				// Project country will always be populated by now

				if (Globals.CurrentJobElement.CurrentJob.ProjectCountry == solsaFen.calsavikEnumCountry.Australia)
				{
					ToolbarItems.Add(new ToolbarItem() { IconImageSource = "australia.png", Command = NavigationCommand });
				}
				else
				{
					ToolbarItems.Add(new ToolbarItem() { IconImageSource = "newzealand.png", Command = NavigationCommand });
				}
			}
		}

		// The project icon needs both the flag and an open job, because its command opens the
		// already-open project.
		if (ShowProject == true && Globals.CurrentJobElement.CurrentJob != null)
		{
			ToolbarItems.Add(new ToolbarItem() { IconImageSource = "projects.png", Command = GotoProjectCommand });
		}

		if (ShowLogo == true)
		{
			// DesignIT icon

			string icon = "about.png";


			ToolbarItems.Add(new ToolbarItem() { IconImageSource = icon, Command = NavigationCommand });
		}

		if (ShowMenu == true)
		{

			// The house icon opens the phone root page through SlideOutCommand.
			ToolbarItems.Add(new ToolbarItem() { IconImageSource = "house.png", Command = SlideOutCommand });

		}

		if (ShowIJoistInfo == true)
		{
			ToolbarItems.Add(new ToolbarItem() { IconImageSource = "ijoistinfo.png", Command = IJoistInfoCommand });
		}
		if (ShowSolidInfo == true)
		{
			ToolbarItems.Add(new ToolbarItem() { IconImageSource = "solidinfo.png", Command = SolidInfoCommand });
		}



	}

}
