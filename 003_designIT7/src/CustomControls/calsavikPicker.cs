/*
 * Provides a drop-down picker built from a Grid: a read-only entry shows the current choice, and
 * tapping the arrow image beside it opens a popup that returns the chosen index. ItemsSource holds
 * the objects, and each time it changes a parallel list of display strings is built into Items,
 * either from the property named by ItemDisplayBinding's path or from each object's ToString.
 * SelectedIndex, SelectedItem and the entry text feed one another: an index picks both the string
 * and the object, an item sets the text, and every text change is written back into SelectedItem.
 * A shared Globals flag keeps a second picker popup from opening while one is showing.
 */
#nullable disable
using System;
using System.Collections;
using System.Collections.Generic;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;

namespace designIT7.CustomControls
{
    public partial class calsavikPicker : Grid, IFontElement
    {

        #region Bindable Properties

        /// <summary>
        /// Defaults to null. Two-way, so a bound view model receives both the object picked through
        /// the popup and the string written back on every entry text change.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(calsavikPicker), default(string), defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnSelectedItemChanged);


        /// <summary>
        /// -1 means no selection; OnSelectedIndexChanged treats it by clearing the text and
        /// SelectedItem.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty =
           BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(calsavikPicker), -1, defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnSelectedIndexChanged);

        /// <summary>
        /// The Items property below reads and writes the mItems field, so values held by this
        /// bindable property are not what Items returns.
        /// </summary>
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create(nameof(Items), typeof(IList<string>), typeof(calsavikPicker), default(IList<string>), defaultBindingMode: BindingMode.TwoWay);


        /// <summary>
        /// Setting this rebuilds Items through OnItemsSourceChanged, so its order decides which
        /// display string belongs to which index.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(calsavikPicker), default(IList), defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(calsavikPicker), Colors.Black, defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnTextColorChanged);


        public static readonly BindableProperty KeyBoardProperty =
            BindableProperty.Create(nameof(KeyBoard), typeof(Keyboard), typeof(calsavikPicker), Keyboard.Default, defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Defaults to true, matching the entry, which is created read-only, because a default
        /// value does not raise the changed callback.
        /// </summary>
        public static readonly BindableProperty IsReadOnlyProperty =
          BindableProperty.Create(nameof(IsReadOnly), typeof(bool), typeof(calsavikPicker), true, defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnIsReadOnlyChanged);


        public static readonly BindableProperty HorizontalTextAlignmentProperty =
          BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(calsavikPicker), TextAlignment.Start, defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnHorizontalTextAlignmentChanged);

        public static readonly BindableProperty VerticalTextAlignmentProperty =
         BindableProperty.Create(nameof(VerticalTextAlignment), typeof(TextAlignment), typeof(calsavikPicker), TextAlignment.Start, defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnVerticalTextAlignmentChanged);

        public static readonly BindableProperty ItemDisplayBindingProperty =
          BindableProperty.Create(nameof(ItemDisplayBinding), typeof(BindingBase), typeof(calsavikPicker), default(BindingBase), defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnItemDisplayBindingChanged);

        #endregion Bindable Properties

        #region Objects
        calsavikEntry mEntry;
        Views.Popups.calsavikPickerPopUp calsavikPickerPopUp;
        Image dwn;
        #endregion /Objects

        #region Properties

        /// <summary>
        /// Set to the entry each time the popup is opened.
        /// </summary>
        public View mLastView;
        private int gbp = 0;
        private IList<string> mItems;
        public string ItemDisplayBindingText;
        /// <summary>
        /// Name is given a fresh GUID string in DocTor, so every instance starts with a distinct
        /// name unless it is overwritten.
        /// </summary>
        public string Tag { get; set; }
        public string Name { get; set; }

        public galriTia.calsavikSCR_InputField calsavikInputFld { get; set; }
        #endregion /Properties

        #region Events
        public event EventHandler SelectionChanged;
        public event EventHandler DropDownDisplayed;

        public event EventHandler PickerEntryTapped;
        #endregion /Events


        #region Constructors
        /// <summary>
        /// Keeps the supplied input field and then builds the same layout as the parameterless
        /// constructor.
        /// </summary>
        public calsavikPicker(galriTia.calsavikSCR_InputField inp)
        {
            calsavikInputFld = inp;
            DocTor();
        }
        public calsavikPicker()
        {
            DocTor();
        }
        #endregion /Constructors

        #region Methods

        /// <summary>
        /// Builds the control: the read-only entry showing the selection and, beside it, the
        /// down arrow that opens the selection popup.
        /// </summary>
        private void DocTor()
        {
            // The second column is a fixed 30 units wide to hold the 20x20 arrow; the entry takes
            // the rest.
            Name = Guid.NewGuid().ToString();
            ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            ColumnDefinitions.Add(new ColumnDefinition(new GridLength(30)));
            mEntry = new calsavikEntry() { IsReadOnly = true, HorizontalOptions = LayoutOptions.Fill };
            mEntry.TextChanged += MEntry_TextChanged;
            mEntry.Unfocused += MEntry_Unfocused;
            TapGestureRecognizer entryTap = new TapGestureRecognizer();
            entryTap.Tapped += Tap_Tapped1;
            mEntry.GestureRecognizers.Add(entryTap);
            dwn = new Image() { Source = "down.png", HeightRequest = 20, WidthRequest = 20 };
            TapGestureRecognizer arrowTap = new TapGestureRecognizer();
            arrowTap.Tapped += Tap_Tapped;
            dwn.GestureRecognizers.Add(arrowTap);
            this.Add(mEntry, 0, 0);
            this.Add(dwn, 1, 0);
        }

        private void MEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            SelectedItem = mEntry.Text;
        }

        private void MEntry_Unfocused(object sender, FocusEventArgs e)
        {

        }

        /// <summary>
        /// Tapping the entry only raises DropDownDisplayed and then PickerEntryTapped; the popup is
        /// opened only from the arrow.
        /// </summary>
        private void Tap_Tapped1(object sender, TappedEventArgs e)
        {
            if (DropDownDisplayed != null)
            {
                DropDownDisplayed(this, EventArgs.Empty);
            }
            if (PickerEntryTapped != null)
            {
                PickerEntryTapped(this, EventArgs.Empty);
            }
        }

        private void Tap_Tapped(object sender, TappedEventArgs e)
        {
            PickerPopup();
        }

        /// <summary>
        /// Async void: callers are not awaited, and the selection is applied when the popup closes.
        /// The popup receives the display strings, the source objects and the entry, and its result
        /// is expected to be a boxed int index.
        /// </summary>
        private async void PickerPopup()
        {

            // The global flag stops a second popup opening while one is already showing. Within
            // this class only UpdatePicker clears it, which happens when the popup returns an
            // index of zero or more.
            if (!Globals.PICKER_IS_SHOWING)
            {
                Globals.PICKER_IS_SHOWING = true;
                mLastView = mEntry;

                calsavikPickerPopUp = new Views.Popups.calsavikPickerPopUp(Items, ItemsSource, mEntry);
                calsavikPickerPopUp.DropDownDisplayed += CalsavikPickerPopUp_DropDownDisplayed;

                // Raised before the popup is awaited, so handlers run while it is opening.
                if (DropDownDisplayed != null)
                {
                    DropDownDisplayed(this, EventArgs.Empty);
                }
                var result = await Application.Current.MainPage.ShowPopupAsync(calsavikPickerPopUp);
                // A null result or a negative index leaves the current selection as it was.
                if (result != null)
                {
                    int ind = (int)result;
                    if (ind >= 0)
                    {
                        // Set mEntry value here
                        UpdatePicker(ind);
                    }
                }

            }
        }

        /// <summary>
        /// Forwards the popup's own DropDownDisplayed with this picker as sender, so handlers see
        /// the picker, not the popup.
        /// </summary>
        private void CalsavikPickerPopUp_DropDownDisplayed(object sender, EventArgs e)
        {
            if (DropDownDisplayed != null)
            {
                DropDownDisplayed(this, e);
            }
        }

        private void MEntry_Focused(object sender, FocusEventArgs e)
        {

        }

        private void Dwn_Focused(object sender, FocusEventArgs e)
        {
            PickerPopup();
            gbp = gbp + 1;
        }

        /// <summary>
        /// Sets the object first, then the index. The index callback then sets the entry text from
        /// Items and assigns SelectedItem again, so SelectionChanged can be raised more than once
        /// per pick. Example: index 2 sets SelectedItem to ItemsSource[2], then the entry shows
        /// Items[2].
        /// </summary>
        private void UpdatePicker(int index)
        {
            SelectedItem = ItemsSource[index];
            SelectedIndex = index;
            Globals.PICKER_IS_SHOWING = false;
        }

        #endregion /Methods

        #region Data setting

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// Chooses the entry text: empty for null, the property named by the binding path when
        /// ItemDisplayBinding is set, otherwise ToString. SelectionChanged is raised in each case.
        /// </summary>
        static void OnSelectedItemChanged(BindableObject bindable, object oldvalue, object newvalue)
        {

            calsavikPicker mypicker = (calsavikPicker)bindable;
            if (mypicker != null)
            {
                if (newvalue == null)
                {
                    mypicker.mEntry.Text = string.Empty;
                }
                else if (mypicker.ItemDisplayBinding != null)
                {
                    // Matches only a single top-level public property name, so a dotted path such
                    // as "A.B" finds nothing and the text stays unchanged. ItemDisplayBinding must
                    // be a Binding, or the cast throws.
                    foreach (var prop in GetProperties(newvalue))
                    {
                        if (prop.Name == ((Binding)mypicker.ItemDisplayBinding).Path)
                        {
                            var data = prop.GetValue(newvalue, null);
                            mypicker.mEntry.Text = data?.ToString();
                            break;
                        }
                    }
                }
                else
                {
                    mypicker.mEntry.Text = newvalue.ToString();
                }

                if (mypicker.SelectionChanged != null)
                {
                    mypicker.SelectionChanged(mypicker, EventArgs.Empty);
                }

            }
        }

        public int SelectedIndex
        {
            set { SetValue(SelectedIndexProperty, value); }
            get
            {
                return (int)GetValue(SelectedIndexProperty);
            }

        }

        /// <summary>
        /// Needs Items to be built; until ItemsSource has been set, Items is null and index changes
        /// do nothing, not even SelectionChanged.
        /// </summary>
        static void OnSelectedIndexChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            calsavikPicker mypicker = (calsavikPicker)bindable;

            if (mypicker != null && mypicker.Items != null)
            {
                if (newvalue == null || (int)newvalue == -1)
                {
                    mypicker.mEntry.Text = string.Empty;
                    mypicker.SelectedItem = null;
                }
                else
                {
                    // Indexes Items and ItemsSource with the same number, which is sound because
                    // Items is built from ItemsSource in the same order. An index outside either
                    // list throws.
                    mypicker.mEntry.Text = mypicker.Items[(int)newvalue];
                    mypicker.SelectedItem = mypicker.ItemsSource[(int)newvalue];
                }

                if (mypicker.SelectionChanged != null)
                {
                    mypicker.SelectionChanged(mypicker, EventArgs.Empty);
                }

            }
        }

        public IList<string> Items
        {
            set { mItems = value; }
            get
            {
                return mItems;
            }
        }


        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        /// <summary>
        /// Builds a fresh list of display strings, one per source object, in source order. Example:
        /// with a binding path of "Name" and sources {Name="A"} and {Name="B"}, Items becomes
        /// ["A","B"]; without a binding, each source's ToString is used.
        /// </summary>
        static void OnItemsSourceChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            calsavikPicker mypicker = (calsavikPicker)bindable;
            if (newvalue != null && newvalue != null)
            {
                mypicker.mItems = new List<string>();
                // The binding is read at this moment, so ItemDisplayBinding must be set before
                // ItemsSource; set afterwards, the strings already built from ToString are kept.
                if (mypicker.ItemDisplayBinding != null)
                {

                    foreach (var item in mypicker.ItemsSource)
                    {
                        // Stops at the first property whose name matches. If none matches, nothing
                        // is added for that object, which leaves Items shorter than ItemsSource.
                        foreach (var prop in GetProperties(item))
                        {
                            if (prop.Name == ((Binding)mypicker.ItemDisplayBinding).Path)
                            {
                                var data = prop.GetValue(item, null);
                                mypicker.mItems.Add(data?.ToString());
                                break;
                            }
                        }
                    }
                }
                else
                {
                    foreach (var item in mypicker.ItemsSource)
                    {
                        mypicker.Items.Add(item.ToString());
                    }

                }

            }
        }

        /// <summary>
        /// Returns the public instance properties of the runtime type, so objects of different
        /// classes in one source list are each looked up on their own type.
        /// </summary>
        static System.Reflection.PropertyInfo[] GetProperties(object obj)
        {
            return obj.GetType().GetProperties();
        }
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        /// <summary>
        /// Runs only when the value differs from the previous one, so the entry keeps its own
        /// colour until TextColor is set to something other than Black.
        /// </summary>
        static void OnTextColorChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            calsavikPicker mypicker = (calsavikPicker)bindable;
            if (mypicker != null && newvalue != null)
            {
                mypicker.mEntry.TextColor = (Color)newvalue;
            }
        }
        public Keyboard KeyBoard
        {
            get { return (Keyboard)GetValue(KeyBoardProperty); }
            set { SetValue(KeyBoardProperty, value); }
        }

        static void OnKeyBoardChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            calsavikPicker mypicker = (calsavikPicker)bindable;
            if (mypicker != null && newvalue != null)
            {
                mypicker.mEntry.Keyboard = (Keyboard)newvalue;
            }
        }

        /// <summary>
        /// The setter also writes to the entry directly. A binding sets the value without calling
        /// this setter, and OnIsReadOnlyChanged covers that case.
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set
            {
                SetValue(IsReadOnlyProperty, value);
                mEntry.IsReadOnly = value;
            }
        }

        static void OnIsReadOnlyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            calsavikPicker mypicker = (calsavikPicker)bindable;
            if (mypicker != null)
            {
                mypicker.mEntry.IsReadOnly = (bool)newvalue;
            }
        }

        public TextAlignment HorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

        static void OnHorizontalTextAlignmentChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            calsavikPicker mypicker = (calsavikPicker)bindable;
            if (mypicker != null && newvalue != null)
            {
                mypicker.mEntry.HorizontalTextAlignment = (TextAlignment)newvalue;
            }
        }


        public TextAlignment VerticalTextAlignment
        {
            get { return (TextAlignment)GetValue(VerticalTextAlignmentProperty); }
            set { SetValue(VerticalTextAlignmentProperty, value); }
        }

        static void OnVerticalTextAlignmentChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            calsavikPicker mypicker = (calsavikPicker)bindable;
            if (mypicker != null && newvalue != null)
            {
                mypicker.mEntry.VerticalTextAlignment = (TextAlignment)newvalue;
            }
        }

        public BindingBase ItemDisplayBinding
        {
            get { return (BindingBase)GetValue(ItemDisplayBindingProperty); }
            set
            {
                SetValue(ItemDisplayBindingProperty, value);
            }
        }


        static void OnItemDisplayBindingChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            calsavikPicker mypicker = (calsavikPicker)bindable;
            if (mypicker != null && newvalue != null)
            {
                mypicker.ItemDisplayBinding = (BindingBase)newvalue;
            }
        }


        #endregion /Data setting
        /// <summary>
        /// Throws if Items is still null, which is the case before ItemsSource has been set.
        /// </summary>
        public int GetCount()
        {
            return this.Items.Count;
        }

        /// <summary>
        /// Returns the display string, not the source object; use ItemsSource for the object.
        /// </summary>
        public string GetItem(int index)
        {
            return this.Items[index];
        }

        /// <summary>
        /// These font and title members are plain stored values. Nothing in this class passes them
        /// to the entry.
        /// </summary>
        public Microsoft.Maui.Font Font { get; set; }
        public double CharacterSpacing { get; set; }
        public Microsoft.Maui.Controls.FontAttributes FontAttributes { get; set; }
        public string FontFamily { get; set; }
        public double FontSize { get; set; }
        public bool FontAutoScalingEnabled { get; set; }
        public string Title { get; set; }
        public Color TitleColor { get; set; }

        public void OnFontFamilyChanged(string oldValue, string newValue)
        {

        }

        public void OnFontSizeChanged(double oldValue, double newValue)
        {

        }

        public void OnFontAutoScalingEnabledChanged(bool oldValue, bool newValue)
        {

        }

        /// <summary>
        /// Gives 0 as the default font size.
        /// </summary>
        public double FontSizeDefaultValueCreator()
        {
            return 0;
        }

        public void OnFontAttributesChanged(Microsoft.Maui.Controls.FontAttributes oldValue, Microsoft.Maui.Controls.FontAttributes newValue)
        {

        }
    }
}
