/*
 * A view that shows one display action: a bold caption, an optional "< Back" link, then one
 * SVGView per file path, stacked vertically. Images that have a matching child action can be
 * tapped. On small displays a tap opens an ImagesPage. Otherwise the current action ID is pushed
 * onto a back trail and ImageClicked is raised, so the host can call ProcessAction again with the
 * child. BackPressed pops that trail the same way. DisplayAction loads each file into the SVGView
 * at the same index.
 */
using galriTia;
using designIT7.CustomControls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Colors = Microsoft.Maui.Graphics.Colors;


namespace designIT7.Views;

public partial class ImageContentView : ContentView
{
    public EventHandler<SubImageClickedEventArgs> ImageClicked;
    bool childActnCount;
    private List<SVGView> SVGList = new List<SVGView>();
    private List<string> mBackActionId = new List<string>();
    private const double mPadding = 10;

    public Label lblComment;
    private calsavikSCR_DisplayAction mActionObj;
    public Size ParentSize { get; set; } // Holding Parent Size
    private double mWidth;
    private double mHeight;
    private calsavikSCR_InputField mInputField;

    public ImageContentView()
    {
    }
    public ImageContentView(calsavikSCR_InputField inp)
    {
        mInputField = inp;
    }


    /// <summary>
    /// The parameterless overload only clears the content to an empty label and returns no action.
    /// </summary>
    public calsavikSCR_DisplayAction ProcessAction()
    {
        this.Content = new Label();
        return null;
    }
    public calsavikSCR_DisplayAction ProcessAction(string ActionId, Size ParentSz, bool setasmaxsize = false)
    {
        // Starts with an empty trail, so no back link is shown.
        List<string> List1 = new List<string>();
        return ProcessAction(ActionId, ParentSz, List1, setasmaxsize);
    }
    /// <summary>
    /// Shows the action's images (one per file path, each tappable for its child action) under
    /// its caption, with a back link while there is a trail.
    /// </summary>
    public calsavikSCR_DisplayAction ProcessAction(string ActionId, Size ParentSz, List<string> BackActionIds, bool setasmaxsize = false)
    {
        mActionObj = Globals.AllHousesScreens.GetActionObject(ActionId);
        // The caller's list is kept by reference, so later adds and removes in the tap handlers
        // also change the list the caller passed in.
        mBackActionId = BackActionIds ?? new List<string>();
        ParentSize = ParentSz;
        SVGList.Clear();
        VerticalStackLayout stack = new VerticalStackLayout() { Spacing = mPadding };
        lblComment = new Label() { Text = mActionObj?.Caption, FontAttributes = FontAttributes.Bold };
        stack.Children.Add(lblComment);
        if (mBackActionId.Count > 0)
        {
            Label back = new Label() { Text = "< Back", TextDecorations = TextDecorations.Underline };
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += BackPressed;
            back.GestureRecognizers.Add(tap);
            stack.Children.Add(back);
        }
        string[] files = mActionObj?.FilePaths ?? new string[0];
        // Each image gets the full width and an equal share of the height after padding above,
        // between and below. For example, height 500 with 3 files gives (500 - 10*4) / 3 ≈ 153.3.
        // With no files the full height is kept, which avoids dividing by zero.
        Size each = new Size(ParentSz.Width, files.Length > 0 ? (ParentSz.Height - mPadding * (files.Length + 1)) / files.Length : ParentSz.Height);
        for (int i = 0; i < files.Length; i++)
        {
            SVGView svg = new SVGView();
            // Child actions are matched to files by index, so files beyond the end of ChildActions
            // are shown but cannot be tapped.
            if (mActionObj.ChildActions != null && i < mActionObj.ChildActions.Length)
            {
                svg.InputFieldAction = mActionObj.ChildActions[i];
                svg.Tapped += svgTapped;
            }
            // Caps the size only on request; otherwise each SVGView can grow past its share.
            if (setasmaxsize)
            {
                svg.MaximumWidthRequest = each.Width;
                svg.MaximumHeightRequest = each.Height;
            }
            SVGList.Add(svg);
            stack.Children.Add(svg);
        }
        Content = stack;
        DisplayAction(each);
        return mActionObj;
    }

    private void svgTapped(object sender, EventArgs e)
    {
        // display the content
        var action = ((SVGView)sender).InputFieldAction;
        // Small displays push a full ImagesPage instead of raising the event, so the back trail is
        // not changed.
        if (Globals.DeviceDisplayType == eDeviceType.SmallDisplay)
        {
            Application.Current.MainPage.Navigation.PushAsync(new ImagesPage(action));
            return;
        }
        else
        {
            if (ImageClicked != null)
            {
                // The current action is added to the trail before the event fires, so the host's
                // next ProcessAction call shows a back link that returns here.
                mBackActionId.Add(mActionObj.ID);
                ImageClicked.Invoke(this, new SubImageClickedEventArgs(mInputField, action, mBackActionId));
            }
        }
    }
    private void BackPressed(object sender, EventArgs e)
    {
        // display the content
        if (ImageClicked != null)
        {
            // The last trail entry is the action to go back to. It is removed and sent as the
            // action to display, along with the shorter trail.
            string PreviousActionId = mBackActionId[mBackActionId.Count - 1];
            mBackActionId.RemoveAt(mBackActionId.Count - 1);
            ImageClicked.Invoke(this, new SubImageClickedEventArgs(mInputField, PreviousActionId, mBackActionId));
        }
    }
    public void DisplayAction(Size NewSz, bool AllowResize = true)
    {
        try
        {
            // SVGList was filled in the same order as FilePaths in ProcessAction, so index xx
            // pairs each file with its view. Any exception here is passed to
            // Globals.HandleException instead of being thrown.
            for (int xx = 0; xx < mActionObj.FilePaths.Length; xx++)
            {
                SVGList[xx].SetItem(mActionObj.FilePaths[xx], NewSz, AllowResize);
            }
        }
        catch (Exception e)
        {
            Globals.HandleException(e, "Error");
        }
    }

}
