/*
 * Builds a page that shows one fast-menu view, chosen by the system value passed in, and relays
 * that view's menu item selections to whoever subscribes to MenuItemSelected. The relay passes the
 * original sender and item through unchanged, so subscribers see the inner view as sender, not
 * this page.
 */
using solsaFen;
using galriTia;
using designIT7.CustomControls;
using designIT7.Views.MenuPages;
using System;

namespace designIT7.Views;

public class FastMenuPage : BaseContentPage
{
    /// <summary>
    /// A public delegate field, not an event; the host assigns or adds to it, and
    /// MenuItemHasSelected invokes it only when it is non-null.
    /// </summary>
    public EventHandler<calsavikSCR_MenuItem> MenuItemSelected;
	private FastMenuView_Houses newFstmnHouses = null;
	private FastMenuView_Commercial newFstmnComm = null;
    ScreenMenuView smv = null;

    /// <summary>
    /// The base constructor gives the page a Back-style navigation button.
    /// </summary>
    public FastMenuPage(calsavikEnumSystem forsystem) : base(designITNavigationPage.eBackButtonStyle.Back)
    {
        TitleType = eTitleType.ShowImgDate;
		smv = new ScreenMenuView(forsystem)
		{
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
        };
        smv.MenuItemSelected += MenuItemHasSelected;
		// Only houses gets the houses title; every other system value gets the commercial title.
		if(forsystem == calsavikEnumSystem.houses)
		{
			Title = "All designIT for Houses options";
		}
		else
		{
			Title = "All designIT for Commercial Floors options";
		}
        // Only Commercial gets the commercial view; any other value, houses included, falls to the
        // houses view.
        if (forsystem == calsavikEnumSystem.Commercial)
        {
            newFstmnComm = new FastMenuView_Commercial()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
            };
            newFstmnComm.MenuItemSelected += MenuItemHasSelected;
            Content = newFstmnComm;
        }
        else
        {
            newFstmnHouses = new FastMenuView_Houses()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
            };
            newFstmnHouses.MenuItemSelected += MenuItemHasSelected;
            Content = newFstmnHouses;
        }
	}

    private void MenuItemHasSelected(object sender, calsavikSCR_MenuItem mnuitm)
    {
        // The null check lets selections happen with no subscriber attached without throwing.
        if (MenuItemSelected != null)
        {
            MenuItemSelected.Invoke(sender, mnuitm);
        }
    }

	protected override void OnAppearing()
	{
		base.OnAppearing();
	}
}
