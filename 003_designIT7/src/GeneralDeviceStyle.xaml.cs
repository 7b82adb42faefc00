namespace designIT7;

public partial class GeneralDeviceStyle : Microsoft.Maui.Controls.ResourceDictionary
{
    /// <summary>
    /// The phone (fallback) style set, created once and shared.
    /// </summary>
    public static GeneralDeviceStyle SharedInstance { get; } = new GeneralDeviceStyle();

    public GeneralDeviceStyle()
    {
        InitializeComponent();
    }
}
