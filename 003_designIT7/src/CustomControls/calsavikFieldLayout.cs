/*
 * Builds the rows of a data-entry screen. A calsavikFieldLayout wraps one MAUI view, a grid for a
 * single row or a stack for a group, and forwards visibility, height and vertical options to it.
 * InpFldXrefItem records which view, row, caption and error label belong to each screen input
 * field. BindableRadioGroup turns a list of captions into radio buttons and reports the position
 * chosen. A row or group starts hidden when its input field is not Visible, and stays visible when
 * there is no field.
 */
using designIT7.Models;
using galriTia;

namespace designIT7.CustomControls
{
    /// <summary>
    /// A row or a group of rows of a data-entry screen.
    /// </summary>
    public class calsavikFieldLayout
    {
        public string Name { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Null in this base class; each subclass returns its own view, and IsVisible,
        /// HeightRequest and VerticalOptions all act on it.
        /// </summary>
        protected virtual View LayoutView => null;

        /// <summary>
        /// Asks the view to measure again; with no view it does nothing.
        /// </summary>
        public void ForceLayout()
        {
            (LayoutView as IView)?.InvalidateMeasure();
        }

        public bool IsVisible
        {
            get => LayoutView.IsVisible;
            set => LayoutView.IsVisible = value;
        }

        public double HeightRequest
        {
            get => LayoutView.HeightRequest;
            set => LayoutView.HeightRequest = value;
        }

        public LayoutOptions VerticalOptions
        {
            get => LayoutView.VerticalOptions;
            set => LayoutView.VerticalOptions = value;
        }
    }

    /// <summary>
    /// One input row: the caption, the control and its error label side by side in a grid.
    /// </summary>
    public class calsavikFieldLayoutItem : calsavikFieldLayout
    {
        /// <summary>
        /// The grid starts with no columns; AddEntryItem and AddCaption add them as views arrive.
        /// </summary>
        public calsavikFieldLayoutItem(calsavikSCR_InputField inp)
        {
            InputField = inp;
            LayoutGrid = new Grid() { ColumnSpacing = 5, HorizontalOptions = LayoutOptions.Fill };
            LayoutGrid.IsVisible = inp == null || inp.Visible;
        }

        public calsavikSCR_InputField InputField { get; }

        public Grid LayoutGrid { get; }

        protected override View LayoutView => LayoutGrid;

        /// <summary>
        /// Adds a view in the next column; a fixed width unless it is to expand.
        /// </summary>
        public void AddEntryItem(View v, double width, bool? expand = null, bool? fill = null)
        {
            // Star when expand is true or width is zero or less; otherwise a fixed column of that
            // width. Width 120 gives a 120-unit column, while width 0 gives a star column sharing
            // the leftover space. An expand of false or null both keep the width.
            GridLength length = expand == true || width <= 0 ? GridLength.Star : new GridLength(width);
            if (fill == true)
            {
                v.HorizontalOptions = LayoutOptions.Fill;
            }
            LayoutGrid.ColumnDefinitions.Add(new ColumnDefinition(length));
            // The view goes in row 0 of the column just added, so views sit left to right in call
            // order.
            LayoutGrid.Add(v, LayoutGrid.ColumnDefinitions.Count - 1, 0);
        }

        /// <summary>
        /// Puts the caption in a first column, before the row's controls.
        /// </summary>
        public void AddCaption(View v)
        {
            // Every child, including any in full-width rows below, moves one column right to free
            // column 0. Controls in columns 0 and 1 move to 1 and 2, and the caption takes a
            // star-sized column 0.
            foreach (View child in LayoutGrid.Children.OfType<View>())
            {
                Grid.SetColumn(child, Grid.GetColumn(child) + 1);
            }
            LayoutGrid.ColumnDefinitions.Insert(0, new ColumnDefinition(GridLength.Star));
            LayoutGrid.Add(v, 0, 0);
        }

        /// <summary>
        /// Adds a view in a row of its own under the others, across every column.
        /// </summary>
        public void AddEntryItemFullWidth(View v)
        {
            // With content already in row 0 but no row definitions yet, an Auto row is first made
            // for row 0, so the new view lands in row 1 instead of on top of it. On an empty grid
            // only one row is added and the view takes row 0.
            if (LayoutGrid.Children.Count > 0 && LayoutGrid.RowDefinitions.Count == 0)
            {
                LayoutGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            }
            LayoutGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            LayoutGrid.Add(v, 0, LayoutGrid.RowDefinitions.Count - 1);
            // The span covers the columns present now, at least one: three columns give a span of
            // 3. Columns added later are not covered.
            Grid.SetColumnSpan(v, Math.Max(1, LayoutGrid.ColumnDefinitions.Count));
        }
    }

    /// <summary>
    /// A group box: its rows stacked one under the other.
    /// </summary>
    public class calsavikFieldLayoutContainer : calsavikFieldLayout
    {
        public calsavikFieldLayoutContainer(calsavikSCR_InputField inp)
        {
            InputField = inp;
            // Child rows stack with 2 units between them; visibility follows the input field, as
            // for an item.
            ChildLayouts = new StackLayout() { Spacing = 2 };
            ChildLayouts.IsVisible = inp == null || inp.Visible;
        }

        public calsavikSCR_InputField InputField { get; }

        public StackLayout ChildLayouts { get; }

        protected override View LayoutView => ChildLayouts;
    }

    /// <summary>
    /// Ties a screen input field to the view that shows it, its row, caption and error label.
    /// </summary>
    public class InpFldXrefItem
    {
        /// <summary>
        /// ErrorLabel is not set here and starts null.
        /// </summary>
        public InpFldXrefItem(string name, calsavikFieldLayout container, View viewFld, calsavikSCR_InputField inpFld, Label fieldLabel)
        {
            Name = name;
            Container = container;
            ViewFld = viewFld;
            InpFld = inpFld;
            FieldLabel = fieldLabel;
        }

        public string Name { get; set; }
        public calsavikFieldLayout Container { get; set; }
        public View ViewFld { get; set; }
        public calsavikSCR_InputField InpFld { get; set; }
        public Label FieldLabel { get; set; }
        public Label ErrorLabel { get; set; }
    }

    /// <summary>
    /// A group of radio buttons, one per caption of ItemsSource; each button's Id is its
    /// position.
    /// </summary>
    public class BindableRadioGroup : StackLayout
    {
        IEnumerable<string> mItemsSource;
        /// <summary>
        /// -1 means nothing is chosen yet.
        /// </summary>
        int mSelectedIndex = -1;
        readonly StackLayout mButtons = new StackLayout() { Spacing = 0 };

        public BindableRadioGroup(calsavikSCR_InputFieldRadioButton inp)
        {
            calsavikInputFld = inp;
            Name = Guid.NewGuid().ToString();
            calsavikId = Name;
            Children.Add(mButtons);
        }

        public string Name { get; set; }
        public string calsavikId { get; set; }
        public calsavikSCR_InputFieldRadioButton calsavikInputFld { get; set; }
        public List<calsavikRadioButton> rads { get; } = new List<calsavikRadioButton>();

        public event EventHandler<int> CheckedChanged;
        public event EventHandler<FocusEventArgs> Rad_Focused;
        public event EventHandler<ImageClickedEventArgs> LabelClicked;

        public IEnumerable<string> ItemsSource
        {
            get => mItemsSource;
            set
            {
                // Each set drops every existing button and builds new ones. Id counts from 0 in
                // source order, so Id equals the index into rads; null gives an empty group.
                // GroupName is this group's GUID Name, so these buttons exclude only each other.
                mItemsSource = value;
                rads.Clear();
                mButtons.Children.Clear();
                int id = 0;
                foreach (string caption in value ?? Enumerable.Empty<string>())
                {
                    calsavikRadioButton rad = new calsavikRadioButton(calsavikInputFld) { Text = caption, Id = id++, GroupName = Name };
                    rad.CheckedChanged += Rad_CheckedChanged;
                    rad.Focused += (s, e) => Rad_Focused?.Invoke(s, e);
                    rads.Add(rad);
                    mButtons.Children.Add(rad);
                }
            }
        }

        public int SelectedIndex
        {
            get => mSelectedIndex;
            set
            {
                // Stores the index even when it is out of range; only an index within rads checks
                // a button. When that button was not already checked, its CheckedChanged comes
                // back through Rad_CheckedChanged and raises this group's CheckedChanged.
                mSelectedIndex = value;
                if (value >= 0 && value < rads.Count)
                {
                    rads[value].IsChecked = true;
                }
            }
        }

        public void FocusOnFirst()
        {
            if (rads.Count > 0)
            {
                rads[0].Focus();
            }
        }

        /// <summary>
        /// Only the button that becomes checked counts. The one being unchecked arrives with
        /// e.Value false and is ignored, so each change of choice raises CheckedChanged once, with
        /// the button as sender and its Id as argument.
        /// </summary>
        void Rad_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value)
            {
                calsavikRadioButton rad = (calsavikRadioButton)sender;
                mSelectedIndex = rad.Id;
                CheckedChanged?.Invoke(rad, rad.Id);
            }
        }
    }
}
