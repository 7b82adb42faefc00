/*
 * Hosts an image view on a page and keeps it sized to the page. The action-id constructor builds
 * an ImageContentView, runs the action and adds the view to ImagesStack. After that, each size
 * allocation that differs from the last recorded size is passed to the view. The parameterless
 * constructor creates no view, so resizes do nothing.
 */
using CommunityToolkit.Maui.Behaviors;
using Syncfusion.Licensing;
using WinRT;
using Microsoft.Maui.Controls;

namespace designIT7.Views;

public partial class ImagesPage : ContentPage
{
    /// <summary>
    /// Last size passed to the view, so repeated allocations of the same size are skipped.
    /// </summary>
    double mLastWidth;
    double mLastHeight;
    ImageContentView imagesview;
    public ImagesPage()
    {
        InitializeComponent();
    }

    public ImagesPage(string actionid)
    {
        try
        {
            InitializeComponent();
            imagesview = new ImageContentView(null);
            // Width and Height here are the page's values before any layout pass. The real size
            // arrives later through OnSizeAllocated.
            imagesview.ProcessAction(actionid, new Microsoft.Maui.Graphics.Size(Width, Height), null, false);
            imagesview.HorizontalOptions = LayoutOptions.FillAndExpand;
            imagesview.VerticalOptions = LayoutOptions.FillAndExpand;
            ImagesStack.Children.Add(imagesview);
        }
        catch (Exception ex)
        {
            // A setup failure shows a message instead of being thrown.
            Globals.MessageBox("There was a problem displaying the image", "");
        }
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        // Check if the width and height are different from the previous values
        if(imagesview != null && (!width.Equals3DigitPrecision(mLastWidth) || !height.Equals3DigitPrecision(mLastHeight)))
        {
            // Call size changed functionality
            Microsoft.Maui.Graphics.Size actionsize = new Microsoft.Maui.Graphics.Size(width, height);
            imagesview.ParentSize = actionsize;
            imagesview.DisplayAction(actionsize, true);

            // Update last width and height
            mLastWidth = width;
            mLastHeight = height;
        }
    }

    /// <summary>
    /// Adds nothing beyond the base call.
    /// </summary>
    protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
    }
}
