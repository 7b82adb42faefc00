/*
 * Code-behind for XAML markup, exposing one shared instance created at type initialization.
 */
namespace designIT7;

public partial class DeskTopDeviceStyle
{
    /// <summary>
    /// The public constructor still allows other, separate instances.
    /// </summary>
    public static DeskTopDeviceStyle SharedInstance { get; } = new DeskTopDeviceStyle();

    public DeskTopDeviceStyle()
    {
        InitializeComponent();
    }
}
