/*
 * Shows a popup sized to 80% of the parent's width and 95% of its height, with a data entry view
 * in grid column 0 and an image view in column 1. The constructor builds a ScreenViewModel from
 * the menu item and system. It then loads the screen object using a snow-load object taken from
 * the open job, or built from the project's country settings when no job is open. Image clicks
 * from either view rebuild the image view for a chosen action id. When the data entry view returns
 * a value, the popup forwards it through GetReturnValue and closes.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Graphics;
using solsaFen;
using galriTia;
using BrileVik_MAUI;
using calsavikScreen_MAUI;
using designIT7.CustomControls;
using designIT7.Helpers;
using designIT7.Models;
using designIT7.ViewModels;

namespace designIT7.Views;

public partial class DataEntryPopup : Popup
{
    #region "Private Variables"
    private ScreenViewModel ViewModel;
    private string mSupplierPreference;
    private DITMenuItem mDITMenuItem;
    private DataEntryContentView DataEntryView;

    /// <summary>
    /// Saved inputs a caller can set before DoForceLayout runs; they are applied once and then
    /// cleared.
    /// </summary>
    public List<string> LoadDesignInputs = null;

    private ImageContentView ImagesView;
    #endregion
    public EventHandler<decimal> GetReturnValue;

    /// <summary>
    /// Starts as Cancel, and DoGetReturnValue also sets Cancel before closing.
    /// </summary>
    public eCloseJob PopupResult = eCloseJob.Cancel;
    public DataEntryPopup(calsavikEnumSystem whichsystem, string supplierpreference, DITMenuItem inMenuItem, double parentwidth, double parentheight)
    {
        // Example: a 1000 by 800 parent gives an 800 by 760 popup.
        this.Size = new Size(parentwidth * 0.8, parentheight * 0.95);
        this.InitializeComponent();
        this.mSupplierPreference = supplierpreference;

        ViewModel = new ScreenViewModel(inMenuItem, whichsystem);
        BindingContext = ViewModel;
        this.mDITMenuItem = ViewModel.MenuItemSelected;

        calsavikCS_SnowLoad theSnowClass;

        // With no open job, the snow class is built from the project's country settings instead of
        // the job's own snow class.
        if (Globals.CurrentJobElement.CurrentJob == null)
        {
            theSnowClass = new calsavikCS_SnowLoad((eCountryEnum)DITSettings.CountryEnum, DITSettings.ProjectSnowDetailsForCountry((eCountryEnum)DITSettings.CountryEnum));
        }
        else
        {
            theSnowClass = Globals.CurrentJobElement.CurrentSnowClass;
        }

        ViewModel.ScreenObj = Globals.AllHousesScreens.Screen(mDITMenuItem.Screen,Globals.CurrentJobElement.CurrentAnalysis, theSnowClass, this.mSupplierPreference);

        this.DataEntryView = new DataEntryContentView(ViewModel);
        DataEntryView.ImgBtnClicked += ImgButtonClicked;
        DataEntryView.GetReturnValue += this.DoGetReturnValue;

        mGrid.Add(DataEntryView, 0, 0);

        // Reads the first input field, so the screen object must have at least one input field.
        DisplayAction(ViewModel.ScreenObj.InputFields[0].FocusAction, null);

    }

    protected void OnAppearing()
    {
        this.DoForceLayout();

        DisplayAction(ViewModel.ScreenObj.InputFields[0].FocusAction, null);

    }

    private void DoGetReturnValue(object sender, decimal value)
    {
        if (this.GetReturnValue != null)
        {
            GetReturnValue(this, value);
        }

        PopupResult = eCloseJob.Cancel;
        Close();
    }

    private void DisplayAction(string actionid, List<string> backactionid)
    {

        // Each call builds a new image view and adds it to column 1.
        this.ImagesView = new ImageContentView(null) { BackgroundColor = Colors.White };

        var rectangle = new Size(this.ImagesView.Width, this.ImagesView.Height);
        ImagesView.ImageClicked += ImageClicked;
        ImagesView.HorizontalOptions = LayoutOptions.FillAndExpand;
        ImagesView.VerticalOptions = LayoutOptions.FillAndExpand;
        // An empty or null action id adds a blank white view without processing any action.
        if (!string.IsNullOrEmpty(actionid))
        {
            ImagesView.ProcessAction(actionid, rectangle, backactionid, false);
            ImagesView.DisplayAction(rectangle, true);
        }
        mGrid.Add(ImagesView, 1, 0);
    }

    private void ImageClicked(object sender, SubImageClickedEventArgs e)
    {
        this.DisplayAction(e.ActionId, e.ParentActionId);
    }

    public void DoForceLayout()
    {
        // Clearing the list after use stops a later layout pass from overwriting the user's edits
        // with the saved values.
        if (this.LoadDesignInputs != null)
        {
            this.ViewModel.ScreenObj.LoadSavedDesignInputs(this.LoadDesignInputs);
            this.DataEntryView.RefreshAllInputs();
            LoadDesignInputs = null;
        }

        // Runs after any saved inputs are loaded, so the screen state and layout reflect those
        // values.
        this.DataEntryView.CallScreenStateChanged();
        this.DataEntryView.ForceLayout();
    }

    private async void ImgButtonClicked(object Sender, ImageClickedEventArgs args)
    {
        try
        {
            string ActionId;
            // An alternate display action takes precedence over the field's own focus action.
            if (args.AltDisplyActn != null)
            {
                ActionId = args.AltDisplyActn.ID;
            }
            else
            {
                ActionId = args.InptField.FocusAction;
            }

            if (!string.IsNullOrWhiteSpace(ActionId))
            {
                // For span fields, the caption picks the span type, matched without regard to
                // case. Example: "Continuous span" selects Continuous. A caption containing
                // neither word keeps the earlier id.
                if (args.InptField.ID == "SPAN_M" || args.InptField.ID == "SPANTYPE")
                {
                    if (args.Caption.ToUpper().Contains("SINGLE"))
                    {
                        ActionId = ViewModel.ScreenObj.GetAltFocusAction(args.InptField, calsavikSpanType.Single);
                    }
                    else if (args.Caption.ToUpper().Contains("CONTINUOUS"))
                    {
                        ActionId = ViewModel.ScreenObj.GetAltFocusAction(args.InptField, calsavikSpanType.Continuous);
                    }
                }
                this.DisplayAction(ActionId, null);
            }
        }
        catch (Exception ex)
        {

        }
    }

    private async void btnCancel_Clicked(object sender, EventArgs e)
    {
        // Closes without changing PopupResult, so it stays Cancel.
        Close();
    }
}
