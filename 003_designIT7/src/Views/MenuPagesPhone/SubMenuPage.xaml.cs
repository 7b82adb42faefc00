/*
 * Builds a phone submenu from a dictionary of options, where each entry becomes one coloured,
 * tappable label, and opens a content page for the entry that is tapped. The constructor only
 * stores the title and the options. The menu itself is built in OnSizeAllocated, which also
 * switches the background image between landscape and portrait. A tap reads the label's Tag as the
 * screen id and pushes a SimpleContentPage that carries the current job's supplier preference.
 */
namespace designIT7.Views.MenuPagesPhone;

using solsaFen;
using designIT7.CustomControls;
using designIT7.Models;
using System.Collections.Generic;
using static designIT7.CustomControls.designITNavigationPage;

public partial class SubMenuPage : BaseContentPage
{
    private double width;
    private double height;
    private Dictionary<string, string> mOptions;
    private calsavikEnumSystem mForSystem;

    public SubMenuPage(string theTitle, Dictionary<string, string> Options, eBackButtonStyle backbuttonstyle) : base(backbuttonstyle)
    {
        ShowProject = true;
        ShowLogo = true;

        InitializeComponent();

        Title = theTitle;
        mOptions = Options;
    }

    //====================================================================
    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        var Logo = (Image)this.Content.FindByName("Logo");

        // OnSizeAllocated can run many times, so the menu is rebuilt only when the size changes;
        // for example, turning 400x800 into 800x400 rebuilds it and picks the landscape image.
        if (this.width != width || this.height != height)
        {
            this.width = width;
            this.height = height;

            var Back = (Image)this.Content.FindByName("BackImg");

            if (this.width > this.height) //landscape
                Back.Source = "mnuimg_land.png";
            else
                Back.Source = "mnuimg_port.png";

            calsavikLabel MenuItem;
            var StackMenu = (StackLayout)this.Content.FindByName("StackMenu");
            // Clearing first keeps a rebuild from stacking a second grid under the first.
            StackMenu.Children.Clear();


            Grid outerGrid = new Grid()
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
            };

            // Ten Auto rows are declared up front, whatever the number of options; each option
            // goes into the row at its index.
            int cnt = 10;
            StackMenu.WidthRequest = 300;

            for (int i = 0; i < cnt; i++)
            {
                outerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            string[] colors = { "CALSAVIK66", "CALSAVIK60", "CALSAVIK53", "CALSAVIK45", "CALSAVIK38" };

            int w = 0;
            // Each option takes the next row and the colour at the same index, in dictionary
            // enumeration order. There are only five colours, so after the fifth option the colours
            // repeat from the first.
            foreach (var Option in mOptions)
            {
                MenuItem = CreateMenuItem(Option.Value, Option.Key, colors[w % colors.Length]);

                outerGrid.Add(MenuItem, 0, w);
                w++;
            }

            StackMenu.Children.Add(outerGrid);
        }
    }//OnSizeAllocated

    /// <summary>
    /// One menu entry: its text on the colour named by colourKey; a tap opens the screen whose id
    /// is the Tag.
    /// </summary>
    private calsavikLabel CreateMenuItem(string text, string key, string colourKey)
    {
        calsavikLabel item = new calsavikLabel()
        {
            Text = text,
            Tag = key,
            TextColor = Colors.White,
            FontSize = 18,
            Padding = new Thickness(15, 12),
            BackgroundColor = (Color)Application.Current.Resources[colourKey]
        };
        TapGestureRecognizer tap = new TapGestureRecognizer();
        // The lambda captures the label, so ButtonClicked receives it as Sender and can read its
        // Tag.
        tap.Tapped += (s, e) => ButtonClicked(item, e);
        item.GestureRecognizers.Add(tap);
        return item;
    }

    //====================================================================
    private async void ButtonClicked(object Sender, EventArgs e)
    {
        DITMenuItem MenuItem = new DITMenuItem();

        MenuItem.Screen = ((calsavikLabel)Sender).Tag;
        // The preference stays empty when there is no current job element or job.
        string SupplierPreference = "";
        if (Globals.CurrentJobElement != null && Globals.CurrentJobElement.CurrentJob != null)
        {
            SupplierPreference = Globals.CurrentJobElement.CurrentJob.SupplierPreference;
        }
        await Navigation.PushAsync(new SimpleContentPage(mForSystem, SupplierPreference, MenuItem, eBackButtonStyle.Back));
    }//ButtonClicked
}
