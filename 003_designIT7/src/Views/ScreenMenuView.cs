/*
 * Builds a menu view with up to three side-by-side sections, each taken from a top-level entry of
 * the menu tree loaded for the chosen system. The constructor lays each entry's children out as
 * equal-width SubMenu controls in one row, and places each section under a 40-pixel header image
 * in an outer grid. Section widths are weighted by their item counts. Every SubMenu selection goes
 * through one private handler, which re-raises it with this view as the sender. All layout is done
 * once, in the constructor.
 */
using designIT7.CustomControls;
using solsaFen;
using galriTia;

namespace designIT7.Views;

public class ScreenMenuView : ContentView
{
	#region Fields
	/// <summary>
	/// Screen collection created in the constructor; the menu tree in mMenus is read from it.
	/// </summary>
	galriTia.chhScrColl_Screens mScreens;
    galriTia.calsavikSCRColl_Menu mMenus;
    #endregion Fields

    #region Constructor
    public ScreenMenuView(calsavikEnumSystem forsystem)
    {
        Color color;
        calsavikEnumSystems menuSystem;
        // EtherSystem maps to the EtherSystem menu, and every other value falls through to the
        // PowerPen menu.
        if (forsystem == calsavikEnumSystem.EtherSystem)
            menuSystem = calsavikEnumSystems.EtherSystemMenu;
        else
            menuSystem = calsavikEnumSystems.PowerPenMenu;
        mScreens = new chhScrColl_Screens(Helpers.DITSettings.Country, menuSystem, new());
        mMenus = mScreens.GetMenus();

        color = (Color)Application.Current.Resources["CHH10"];
        var Gridscreens = new Grid
        {
            ColumnSpacing = 00,
            BackgroundColor = color,
        };
        Gridscreens.RowDefinitions.Add(new RowDefinition
        {
            Height = new GridLength(1, GridUnitType.Star)
        });
        // Index 0 is read without a count check, so the menu tree must have at least one top-level
        // entry.
        var lvl1 = mMenus.SubMenu[0];
        var c = 0;
        SubMenu smu;
        // Counts the first section's items and becomes that section's star weight in the outer
        // grid. c counts the same items but is reset for each later section.
        var width1 = 0D;
        foreach (var s in lvl1.SubMenu)
        {
            Gridscreens.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            smu = new SubMenu(s, color);
            smu.MenuItemSelected += MenuItemHasSelected;
            Gridscreens.Add(smu, c, 0);
            c++;
            width1++;
        }

        color = (Color)Application.Current.Resources["CHH15"];
        var GridLvl2 = new Grid()
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            ColumnSpacing = 00,
            BackgroundColor = color
        };
        GridLvl2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

        var GridLvl2_1 = new Grid()
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            ColumnSpacing = 00,
            BackgroundColor = color
        };
        var width2 = 0D;
        var width3 = 0D;
        calsavikSCRColl_Menu lvl2;
        // The second and third sections are built only when their entries exist. With exactly two
        // entries, GridLvl2_1 gets a row but no columns or children.
        if (mMenus.SubMenu.Count > 1)
        {
            lvl2 = mMenus.SubMenu[1];
            c = 0;
            foreach (var s in lvl2.SubMenu)
            {
                GridLvl2.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });
                smu = new SubMenu(s, color) { VerticalOptions = LayoutOptions.Fill };
                smu.MenuItemSelected += MenuItemHasSelected;
                GridLvl2.Add(smu, c, 0);
                c++;
                width2++;
            }
            // The color is switched before the third section's SubMenus are created, so they use a
            // different background from the second section.
            color = (Color)Application.Current.Resources["CHH20"];
            GridLvl2_1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            if (mMenus.SubMenu.Count > 2)
            {
                var lvl2_1 = mMenus.SubMenu[2];
                c = 0;
                foreach (var s in lvl2_1.SubMenu)
                {
                    GridLvl2_1.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    });
                    smu = new SubMenu(s, color) { VerticalOptions = LayoutOptions.Fill };
                    smu.MenuItemSelected += MenuItemHasSelected;
                    GridLvl2_1.Add(smu, c, 0);
                    c++;
                    width3++;
                }
            }
        }
        // Total item count. For the PowerPen menu it is tripled.
        var width = width1 + width2 + width3;
        if (menuSystem == calsavikEnumSystems.PowerPenMenu)
            width *= 3;

        var grid = new Grid
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions= LayoutOptions.Fill            
        };
        // Rows are a 5-pixel top gap, a 40-pixel header row for the images, and the remaining
        // height for the menu grids.
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5, GridUnitType.Absolute) });
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        // Section columns are weighted by item count, with 5-pixel separator columns between them.
        // For example, 4, 2 and 3 items give 4*, 5, 2*, 5, 3*, so the first section gets 4/9 of
        // the star width. With one section, width2 and width3 stay 0 and the first section takes
        // it all.
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Absolute) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width2, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Absolute) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width3, GridUnitType.Star) });

        var sectionlvl1 = new AbsoluteLayout() { HorizontalOptions = LayoutOptions.Fill, BackgroundColor = (Color)Application.Current.Resources["CHH10"] };
        var floorimage = new Image { Source = "floor.png", HorizontalOptions = LayoutOptions.Center, Aspect = Aspect.AspectFit, HeightRequest = 32 };
        sectionlvl1.Add(floorimage);
        // Only X is proportional, so 0.5 centers the image horizontally, while Y, width and height
        // are absolute device units: 0, 32 and 32.
        AbsoluteLayout.SetLayoutFlags(floorimage, AbsoluteLayoutFlags.XProportional);
        AbsoluteLayout.SetLayoutBounds(floorimage, new Rect(0.5, 0, 32, 32));

        grid.Add(sectionlvl1, 0, 1);

        // The first section's menu grid goes in row 2, under its header in row 1 of the same
        // column.
        grid.Add(Gridscreens, 0, 2);
        if (mMenus.SubMenu.Count > 1)
        {
            var sectionlvl2 = new AbsoluteLayout() { HorizontalOptions = LayoutOptions.Fill, BackgroundColor = (Color)Application.Current.Resources["CHH15"] };
            var wallimage = new Image { Source = "wall.png", HorizontalOptions = LayoutOptions.Center, Aspect = Aspect.AspectFit, HeightRequest = 32 };
            sectionlvl2.Add(wallimage);
            AbsoluteLayout.SetLayoutFlags(wallimage, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(wallimage, new Rect(0.5, 0, 32, 32));
            // The headers and menu grids for sections two and three go in columns 2 and 4,
            // matching the width2 and width3 star columns.
            grid.Add(sectionlvl2, 2, 1);
            grid.Add(GridLvl2, 2, 2);

            var sectionlvl2_1 = new AbsoluteLayout() { HorizontalOptions = LayoutOptions.Fill, BackgroundColor = (Color)Application.Current.Resources["CHH20"] };
            var roofimage = new Image { Source = "roof.png", HorizontalOptions = LayoutOptions.Center, Aspect = Aspect.AspectFit, HeightRequest = 32 };
            sectionlvl2_1.Add(roofimage);
            AbsoluteLayout.SetLayoutFlags(roofimage, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(roofimage, new Rect(0.5, 0, 32, 32));
            grid.Add(sectionlvl2_1, 4, 1);
            grid.Add(GridLvl2_1, 4, 2);

            // Fills separator column 1 from the header row through the menu row. A row span of 2
            // covers rows 1 and 2.
            var vwborder = new BoxView { Color = (Color)Application.Current.Resources["CHH50"], VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill };
            grid.Add(vwborder, 1, 1);
            vwborder.SetValue(Grid.RowSpanProperty, 2);

            vwborder = new BoxView { Color = (Color)Application.Current.Resources["CHH50"], VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill };
            // The second separator, in column 3, between sections two and three, with the same
            // span.
            grid.Add(vwborder, 3, 1);
            vwborder.SetValue(Grid.RowSpanProperty, 2);
        }

        Content = grid;
    }
    #endregion Constructor

    #region Properties
    /// <summary>
    /// Public delegate field that subscribers attach to. It is raised for a selection in any
    /// section.
    /// </summary>
    public EventHandler<calsavikSCR_MenuItem>? MenuItemSelected;
    #endregion Properties

    #region Methods - private
    void MenuItemHasSelected(object? sender, galriTia.calsavikSCR_MenuItem mnuitm)
    {
        // Skips the call when nothing is attached. Otherwise it forwards the selected item with
        // this view as the sender, in place of the SubMenu that raised it.
        if(MenuItemSelected!=null)
            MenuItemSelected(this, mnuitm);
    }
    #endregion Methods - private
}
