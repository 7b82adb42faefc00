/*
 * Popup for editing a wall's load values through a WallLoadViewModel built from the given wall
 * parameters. The view model's UpdateMainPage event marks the result as Save and closes the popup.
 * Cancel closes it and leaves the default Cancel result. Two text boxes push their text into the
 * view model on every change.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using designIT7.ViewModels.Dialogs;

namespace designIT7.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class WallLoadView
{
    #region Properties

    public WallLoadViewModel? ViewModel;
    /// <summary>
    /// Read by the caller after the popup closes; stays Cancel unless UpdateMainPage fires.
    /// </summary>
    public eCloseJob PopupResult = eCloseJob.Cancel;
    #endregion Properties

    #region Constructors
    public WallLoadView(solsaFen.Parameters.calsavikCS_WallParameters theWall, double parentwidth, double parentheight, bool forRoof)
    {
        InitializeComponent();
        ViewModel = new WallLoadViewModel(theWall);
        BindingContext = ViewModel;
        ViewModel.UpdateMainPage += Update_Popup;
    }

    private void Update_Popup(object? sender, EventArgs e)
    {
        PopupResult = eCloseJob.Save;
        Close();
    }
    #endregion Constructors

    #region Events
    private void btnCancel_Clicked(object? sender, EventArgs e)
    {
        Close();
    }


    #endregion Events



    private void lblWMass_TextChanged(object sender, TextChangedEventArgs e)
    {
        ViewModel.AusWallMass = lblWMass.Text;
    }

    private void lblWallheight_TextChanged(object sender, TextChangedEventArgs e)
    {
    }

    private void lblNZwHeight_TextChanged(object sender, TextChangedEventArgs e)
    {
        ViewModel.WallHeight = lblNZwHeight.Text;
    }
}
