/*
 * Asks the user whether to save, discard or cancel; each button records that choice in PopupResult
 * and then closes without passing a result, so callers read PopupResult once the popup has closed.
 */
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.Shapes;

using CommunityToolkit.Maui.Views;

using designIT7.CustomControls;

using galriTia;

namespace designIT7.Views;
public partial class CheckChangeJob : Popup
{
    /// <summary>
    /// Keeps its default value until a button is pressed.
    /// </summary>
    public eCloseJob PopupResult ;
    public CheckChangeJob()
    {
        InitializeComponent();
        Size = new Microsoft.Maui.Graphics.Size(300, 300);
    }

    void btnSave_Clicked(System.Object sender, System.EventArgs e)
    {
        PopupResult = eCloseJob.Save;
        Close();
    }

    void btnNoSave_Clicked(System.Object sender, System.EventArgs e)
    {
        PopupResult = eCloseJob.Discard;
        Close();
    }

    void btnCancel_Clicked(System.Object sender, System.EventArgs e)
    {
        PopupResult = eCloseJob.Cancel;
        Close();
    }

}
