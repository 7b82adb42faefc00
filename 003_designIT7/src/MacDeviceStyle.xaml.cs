/*
 * Loads XAML-defined resources into a dictionary, exposing one static instance for reuse.
 */
using Microsoft.Maui.Controls.Compatibility;

namespace designIT7;

public partial class MacDeviceStyle : ResourceDictionary
{
    public static MacDeviceStyle SharedInstance { get; } = new MacDeviceStyle();

    public MacDeviceStyle()
    {
        // Loads the XAML entries; without this the dictionary stays empty.
        InitializeComponent();
    }
}
