/*
 * Resource dictionary that loads its XAML-declared entries on construction and exposes one shared
 * static instance.
 */
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls;

namespace designIT7;

public partial class TabletDeviceStyle : Microsoft.Maui.Controls.ResourceDictionary
{
    /// <summary>
    /// Created once on first use of the type; the public constructor still allows separate
    /// instances.
    /// </summary>
    public static TabletDeviceStyle SharedInstance { get; } = new TabletDeviceStyle();

    public TabletDeviceStyle()
    {
        InitializeComponent();
    }
}
