/*
 * A view built in code that lays out a caption block above an image area inside a compatibility
 * RelativeLayout. The caption block stacks a heading label, a tap hint and a 2-unit coloured rule.
 * The image stack sits directly below the caption's bottom edge and takes the remaining height.
 * Both blocks use mWidth as their width. ProcessAction hides the layout. DisplayAction loads each
 * file path of the current action into the SVGView at the same index, without resizing. Tapping an
 * image pushes an ImagesPage for that image's action.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Colors = Microsoft.Maui.Graphics.Colors;
using StackLayout = Microsoft.Maui.Controls.Compatibility.StackLayout;
using RelativeLayout = Microsoft.Maui.Controls.Compatibility.RelativeLayout;
using Constraint = Microsoft.Maui.Controls.Compatibility.Constraint;
using galriTia;
using designIT7.CustomControls;
using static Microsoft.Maui.Controls.VisualStateManager;

namespace designIT7.Views;

public class ImagesContentView : ContentView
{
    private List<StackLayout> Stacklist;
    private List<SVGView> SVGList;
    private const double mPadding = 10;

    private calsavikSCR_DisplayAction mActionObj;
    public Size ParentSize { get; set; } // Holding Parent Size
    private double mWidth;
    private double mHeight;

    private RelativeLayout mrlImages;
    private StackLayout mstckCaptionStack;
    private StackLayout mstckImage;
    private calsavikLabel mlblContext;
    private calsavikLabel mlblHint;

    public ImagesContentView()
    {
        Stacklist = new List<StackLayout>();
        SVGList = new List<SVGView>();
        // Root container; the constraint lambdas below are evaluated again whenever it lays out,
        // so they always read the current mWidth and caption bounds.
        mrlImages = new RelativeLayout()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        mstckCaptionStack = new StackLayout()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
        };
        // Heading text is left empty here and takes its look from the app-wide LabelHeading2
        // style, so that resource key must exist in Application.Current.Resources.
        mlblContext = new calsavikLabel()
        {
            Style = (Style)Application.Current.Resources["LabelHeading2"],
            HorizontalTextAlignment = TextAlignment.Start
        };

        mlblHint = new calsavikLabel()
        {
            Text = "Tap an image for more detail",
            FontSize = 16
        };
        // Thin divider under the caption, coloured from the CALSAVIK70 resource.
        BoxView BV1 = new BoxView()
        {
            BackgroundColor = (Color)Application.Current.Resources["CALSAVIK70"],
            HeightRequest = 2
        };
        mstckCaptionStack.Children.Add(mlblContext);
        mstckCaptionStack.Children.Add(mlblHint);
        mstckCaptionStack.Children.Add(BV1);
        // Caption block is pinned to the top-left, with its width read from mWidth at layout time.
        mrlImages.Children.Add(mstckCaptionStack,
                   Constraint.Constant(0),
                   Constraint.Constant(0),
                   Constraint.RelativeToParent((parent) =>
                   {
                       return mWidth;
                   }));
        mstckImage = new StackLayout();
        // Image stack starts at the caption's bottom edge. Its height is the parent height minus
        // the caption height, so a taller caption leaves less room for the images. For example, a
        // 600-high parent with an 80-high caption gives the images 520.
        mrlImages.Children.Add(mstckImage,
                                          Constraint.Constant(0),
                                        Constraint.RelativeToView(mstckCaptionStack, (parent, sibling) =>
                                        {
                                            return sibling.Bounds.Bottom;
                                        }),
                                         Constraint.RelativeToParent((parent) =>
                                         {
                                             return mWidth;
                                         }),
                                      Constraint.RelativeToView(mstckCaptionStack, (parent, sibling) =>
                                      {
                                          return parent.Height - sibling.Bounds.Height;
                                      }));


        this.Content = mrlImages;
    }

    /// <summary>
    /// Hides the whole layout and reports no action.
    /// </summary>
    public calsavikSCR_DisplayAction ProcessAction()
    {
        mrlImages.IsVisible = false;
        return null;
    }
    private void svgTapped(object sender, EventArgs e)
    {
        // display the content
        var action = ((SVGView)sender).InputFieldAction;
        // Always pushes a new ImagesPage on the main page's navigation stack, whatever the display
        // size.
        Application.Current.MainPage.Navigation.PushAsync(new ImagesPage(action));
    }
    public void DisplayAction(Size NewSz)
    {
        // With no action loaded there are no paths, so nothing is done.
        if (mActionObj != null)
        {
            for (int xx = 0; xx < mActionObj.FilePaths.Length; xx++)
            {
                // AllowResize is always false here, unlike ImageContentView, where the caller can
                // choose.
                SVGList[xx].SetItem(mActionObj.FilePaths[xx], NewSz, false);
            }
        }
    }


}
