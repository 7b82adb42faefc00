/*
 * Builds a tab strip from a list of titles. Setting Items clears the relative layout and recreates
 * three kinds of element: one tappable frame per title across the top, a content frame beneath
 * them, and a thin box that hides the border under the selected tab. Tapping an enabled tab sets
 * SelectedIndex, which restyles the old and new labels, slides the box under the new tab and
 * raises SelectedIndexChanged. Views passed to AddChild go into the content frame, so Items must
 * be set before adding them.
 */
using solsaFen;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls.Compatibility;
using BrileVik_MAUI;

namespace designIT7.CustomControls;

public partial class TabbedRelativeView : ContentView
{
    /// <summary>
    /// Raised by the SelectedIndex setter with the new index on every assignment, even when the
    /// value does not change.
    /// </summary>
    public EventHandler<int> SelectedIndexChanged;
    public int BorderWidth { get; set; } = 2;
    private RelativeLayout mRL;
    private calsavikFrame mMainFrame;
    private List<string> mItems;
    public Color TextColor { get; set; }
    public Color BorderColor = (Color)Application.Current.Resources["CALSAVIK60"];
    public Color SelectedBorderColor { get; set; }
    public int ButtonHeight { get; set; }

    public int TabHeight { get; set; } = 60;

    public Color SelectedFrameBackgroundColor { get; set; }
    public Color OutlineColor { get; set; }
    public Color TabDeselectedColor { get; set; } = (Color)Application.Current.Resources["CALSAVIK20"];
    public int TabGap { get; set; } = 2;

    private Command _clickedCommand;

    BoxView WhiteOut;

    public TabbedRelativeView()
    {
        // Holds every tab frame, the content frame and the marker box; PositionTabs repopulates
        // it.
        mRL = new RelativeLayout
        {
            Padding = new Thickness(2),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };

        // PositionTabs reuses this colour for the content frame and the marker box, so the box
        // blends into the content area.
        BackgroundColor = (Color)Application.Current.Resources["CALSAVIK20"];
        Content = mRL;
    }

    public void SetTabEnabled(int index, bool toggle)
    {
        // An out-of-range index surfaces as a plain Exception with a fixed message instead of the
        // list's own exception.
        try
        {
            Labels[index].IsEnabled = toggle;
        }
        catch (Exception ex)
        {
            throw new Exception("Invalid Index for Label");
        }
    }

    public void SetTabEnabled(string TabTitle, bool toggle)
    {
        // Enables the first tab whose label text matches exactly (ordinal, case-sensitive); if no
        // label matches, nothing changes.
        int count = 0;
        foreach(var label in Labels)
        {
            if (string.Equals(label.Text, TabTitle))
            {
                SetTabEnabled(count, toggle);
                return;
            }
            count++;
        }
    }

    public List<string> Items //THIS IS THE SETTING FOR THE NAMES OF THE TABS
    {
        get { return mItems; }
        set
        {
            mItems = value;
            // Any assignment rebuilds all tabs and the content frame, discarding children added
            // earlier through AddChild.
            PositionTabs();
        }
    }

    /// <summary>
    /// Builds one tab (a frame holding its label) per item across the top, the content frame
    /// below them and the selection marker.
    /// </summary>
    private void PositionTabs()
    {
        // Clearing first keeps Labels, Frames and the layout's tab children index-aligned with
        // mItems.
        mRL.Children.Clear();
        Labels.Clear();
        Frames.Clear();
        int count = mItems == null ? 0 : mItems.Count;
        for (int i = 0; i < count; i++)
        {
            AddLabel(mItems[i], i);
            // Index lets the tap handler map the frame back to its label.
            calsavikFrame frame = new calsavikFrame(TabDeselectedColor, BorderColor, BorderWidth) { Index = i };
            frame.AddContent(Labels[i]);
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += TapGesture_Tapped;
            frame.GestureRecognizers.Add(tap);
            Frames.Add(frame);
            // A per-iteration copy, because the constraint lambdas run at layout time and would
            // otherwise all see the final value of i.
            int index = i;
            // Tabs split the width equally, less the gap; with a 300-wide parent, three tabs and a
            // gap of 2, tab 1 starts at x 102 and is 98 wide.
            mRL.Children.Add(frame,
                Constraint.RelativeToParent((parent) => index * (parent.Width / count + TabGap)),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => parent.Width / count - TabGap),
                Constraint.Constant(TabHeight));
        }
        // Starts at the bottom edge of the tabs and fills the remaining height.
        mMainFrame = new calsavikFrame(BackgroundColor, BorderColor, BorderWidth);
        mRL.Children.Add(mMainFrame,
            Constraint.Constant(0),
            Constraint.Constant(TabHeight),
            Constraint.RelativeToParent((parent) => parent.Width),
            Constraint.RelativeToParent((parent) => parent.Height - TabHeight));
        // Zero width at first; it straddles the line between tabs and content (BorderWidth above
        // and below TabHeight), and SetSelectedState widens it under the selected tab.
        WhiteOut = new BoxView() { Color = BackgroundColor };
        mRL.Children.Add(WhiteOut, Constraint.Constant(0), Constraint.Constant(TabHeight - BorderWidth), Constraint.Constant(0), Constraint.Constant(BorderWidth * 2));
    }

    public void AddChild(View newchild)
    {
        // mMainFrame exists only after Items has been set.
        mMainFrame.AddContent(newchild);
    }

    public void RemoveChild(View thechild)
    {
        mMainFrame.RemoveContent(thechild);
    }

    public List<calsavikLabel> Labels = new List<calsavikLabel>();
    private List<calsavikFrame> Frames = new List<calsavikFrame>();

    /// <summary>
    /// Labels start disabled, so tapping a tab does nothing until SetTabEnabled turns it on; Tag
    /// holds the index as text.
    /// </summary>
    private void AddLabel(string text, int Index)
    {
        calsavikLabel label = new calsavikLabel
        {
            Text = text,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center,
            Tag = Index.ToString(),
            FontSize = 18,
            FontAttributes = FontAttributes.Bold,
            IsEnabled = false
        };
        Labels.Add(label);
    }

    protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
    }

    private void TapGesture_Tapped(object sender, EventArgs e)
    {
        // Handle the tap event for the frame
        calsavikFrame label = (calsavikFrame)sender;
        // Frames and Labels share indexes, so the frame's Index picks its label.
        int Index = label.Index;

        if (Labels[Index].IsEnabled)
        {
            SetSelectedButton(Index);
        }

        return;
    }

    private void SetSelectedButton(int index)
    {
        SelectedIndex = index;
    }
    public int SelectedIndex
    {
        get { return mSelectedIndex; }
        set
        {
            // Restyles the previous tab first; SetSelectedState's index check skips the initial
            // -1.
            SetSelectedState(SelectedIndex, false);
            mSelectedIndex = value;
            SetSelectedState(value, true);
            
            if (SelectedIndexChanged != null)
            SelectedIndexChanged(this, mSelectedIndex);
        }
    }

    private int mSelectedIndex = -1;

    /// <summary>
    /// Label colours are applied after the awaited slide, so a newly selected tab recolours only
    /// once the 250 ms move finishes. If the frame has no width yet, the box stays put and the
    /// colours change at once.
    /// </summary>
    private async void SetSelectedState(int index, bool isSelected)
    {
        if (index >= 0)
        {
            if (isSelected)
            {
                var tabFrame = Frames[index];
                if (tabFrame.Bounds.Width > 0)
                {
                    // Inset by BorderWidth on both sides so the tab's side borders stay visible,
                    // and 2×BorderWidth tall so it covers the shared border.
                    Rect bounds = new Rect(tabFrame.Bounds.Left + BorderWidth, TabHeight - BorderWidth, tabFrame.Bounds.Width - BorderWidth * 2, BorderWidth * 2);
                    await WhiteOut.LayoutTo(bounds, 250);
                }
            }

            var tabLabel = Labels[index];
            // Deselected labels fall back to the control's own background colour and TextColor.
            tabLabel.BackgroundColor = isSelected ? SelectedBackgroundColor : BackgroundColor;
            tabLabel.TextColor = isSelected ? SelectedTextColor : TextColor;
        }
    }

    public Color SelectedBackgroundColor
    {
        get { return mSelectedBackgroundColor; }
        set
        {
            mSelectedBackgroundColor = value;
            // Reapplies state to every tab so the new colour shows on the selected one at once;
            // this also replays the slide.
            for (int i = 0; i < Labels.Count; i++)
            {
                SetSelectedState(i, i == SelectedIndex);
            }
        }
    }

    private Color mSelectedBackgroundColor;

    public Color SelectedTextColor
    {
        get { return mSelectedTextColor; }
        // Unlike SelectedBackgroundColor, setting this restyles nothing; it takes effect at the
        // next selection change.
        set { mSelectedTextColor = value; }
    }

    private Color mSelectedTextColor;

}
