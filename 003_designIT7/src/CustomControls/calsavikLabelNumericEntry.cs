using Microsoft.Maui.Controls;

using Microsoft.Maui.Platform;

using Newtonsoft.Json.Linq;



using Syncfusion.Compression;

using System;





using CommunityToolkit.Maui.Views;


namespace designIT7.CustomControls
{
    public class calsavikLabelNumericEntry : Grid
    {
        private int mNumPlaces;

        private float mMaxValue;

        private float mMinValue;

        private calsavikEntry TheEntry;

        private calsavikLabel mErrorLabel;

        private calsavikLabel TheLabel;


        public event TextChangedHandler TextChanged;

        public EventHandler<FocusEventArgs> Focused;
        public delegate void TextChangedHandler(object sender, TextChangedEventArgs e);

        private bool mFormatting;

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
        propertyName: "Text",
        returnType: typeof(string),
        declaringType: typeof(calsavikLabelNumericEntry),
        defaultValue: "",
        defaultBindingMode: BindingMode.TwoWay,
        propertyChanged: OnTextChanged);



        public static readonly BindableProperty ContextHelpTextProperty = BindableProperty.Create(
        propertyName: "ContextHelpText",
        returnType: typeof(string),
        declaringType: typeof(calsavikLabelNumericEntry),
        defaultValue: "",
        defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty ContextHelpImageProperty = BindableProperty.Create(
        propertyName: "ContextHelpImage",
        returnType: typeof(string),
        declaringType: typeof(calsavikLabelNumericEntry),
        defaultValue: "",
        defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty ContextHelpTitleProperty = BindableProperty.Create(
        propertyName: "ContextHelpTitle",
        returnType: typeof(string),
        declaringType: typeof(calsavikLabelNumericEntry),
        defaultValue: "",
        defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty Col1LengthProperty = BindableProperty.Create(
        propertyName: "Col1Length",
        returnType: typeof(int),
        declaringType: typeof(calsavikLabelNumericEntry),
        defaultValue: 1,
        defaultBindingMode: BindingMode.OneWay);

        // add a length for the entry column width
        public static readonly BindableProperty Col2LengthProperty = BindableProperty.Create(
        propertyName: "Col2Length",
        returnType: typeof(int),
        declaringType: typeof(calsavikLabelNumericEntry),
        defaultValue: 1,
        defaultBindingMode: BindingMode.OneWay);


        public static readonly BindableProperty LabelTextProperty = BindableProperty.Create(
        propertyName: "LabelText",
        returnType: typeof(string),
        declaringType: typeof(calsavikLabelNumericEntry),
        defaultValue: "",
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: OnLabelTextChanged);

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(IsEnabled))
            {
                this.TheEntry.IsEnabled = IsEnabled;
                this.TheLabel.IsEnabled = IsEnabled;
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);


        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (this.RowDefinitions.Count == 0)
            {
                var col1len = Col1Length;

                // Specify Row Heights
                var col2len = Col2Length;

                this.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.5, GridUnitType.Star) });
                this.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

                this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(Col1Length, GridUnitType.Star) });
                this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(Col2Length, GridUnitType.Star) });


                this.HorizontalOptions = LayoutOptions.FillAndExpand;
                this.VerticalOptions = LayoutOptions.FillAndExpand;

                // Add label to first row of first Colummn
                this.Add(TheLabel, 0, 0);
                this.Add(TheEntry, 1, 0);
                this.SetRowSpan(TheEntry, 2);
                //Add error message control to first column second row
                this.Add(mErrorLabel, 0, 1);

            }



        }
        public calsavikLabelNumericEntry() : base()
        {


            TheEntry = new calsavikEntry();
            TheEntry.Keyboard = Keyboard.Numeric;
            TheEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
            TheEntry.VerticalOptions = LayoutOptions.Center;

#if WINDOWS
            TheEntry.HorizontalTextAlignment = TextAlignment.End;
#endif


            TheEntry.Unfocused += MEntry_Unfocused;
            TheEntry.Focused += MEntry_Focused;
            TheEntry.TextChanged += MEntry_TextChanged;



            mErrorLabel = new calsavikLabel();
            mErrorLabel.Text = "";
            mErrorLabel.TextColor = Colors.Red;
            mErrorLabel.IsVisible = false;
            mErrorLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            mErrorLabel.VerticalOptions = LayoutOptions.Center;
            mErrorLabel.SetAppThemeColor(Label.TextColorProperty, Colors.Red, Colors.Red);


            TheLabel = new calsavikLabel();
            TheLabel.TextColor = Colors.Black;
            TheLabel.VerticalOptions = LayoutOptions.Center;

        }

        private void MEntry_Unfocused(object sender, FocusEventArgs e)
        {
            mFormatting = true;
            var formatted = FormattedString(TheEntry.Text);
            TheEntry.Text = formatted;
            mFormatting = false;
        }

        private void MEntry_Focused(object sender, FocusEventArgs e)
        {

            if (Focused != null)
            {
                Focused(this, e);
            }
            DoFocus(sender);
        }

        private async void DoFocus(object sender)
        {
            if (Globals.DeviceDisplayDetail == eDeviceDetail.Tablet)
            {
                if (Globals.DeviceDisplayType == eDeviceDisplayType.iPad)
                {
                    // hide the soft keyboard if it is showing
                    try
                    {
                        _ = ((calsavikEntry)sender).HideSoftInputAsync(System.Threading.CancellationToken.None);

                        designIT7.Views.NumericKeyboardPopup pop = new Views.NumericKeyboardPopup((View)sender, true);
                        pop.Anchor = (View)sender;
                        var result = await Application.Current.MainPage.ShowPopupAsync(pop);
                    }
                    catch (Exception ex)
                    {
                        Globals.HandleException(ex, "Error");
                    }
                }
            }
        }

        public bool HasError()
        {
            if (mErrorLabel.IsVisible | !string.IsNullOrEmpty(mErrorLabel.Text))
            {
                return true;
            }
            return false;
        }
        #region frmt_num
        private string FormattedString(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                decimal dec;
                decimal.TryParse(str, out dec);
                dec = Math.Round(dec, mNumPlaces);
                return dec.ToString();
            }
            return "";
        }
        #endregion
        public int NumDecimalPlaces
        {
            get { return mNumPlaces; }
            set { mNumPlaces = value; }
        }
        public float MaximumValue
        {
            get { return mMaxValue; }
            set { mMaxValue = value; }

        }
        public float MinimumValue
        {
            get { return mMinValue; }
            set { mMinValue = value; }
        }

        public string Tag { get; set; }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private static void OnTextChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            calsavikLabelNumericEntry ctl = (calsavikLabelNumericEntry)bindable;
            if (ctl != null)
            {
                if (newvalue == null)
                {
                    ctl.TheEntry.Text = string.Empty;
                    return;
                }
                ctl.TheEntry.Text = newvalue.ToString();
            }
        }



        public string ContextHelpText
        {
            get { return (string)GetValue(ContextHelpTextProperty); }
            set { SetValue(ContextHelpTextProperty, value); }
        }

        public string ContextHelpImage
        {
            get { return (string)GetValue(ContextHelpImageProperty); }
            set { SetValue(ContextHelpImageProperty, value); }
        }

        public string ContextHelpTitle
        {
            get { return (string)GetValue(ContextHelpTitleProperty); }
            set { SetValue(ContextHelpTitleProperty, value); }
        }

        public int Col1Length
        {
            get { return (int)GetValue(Col1LengthProperty); }
            set { SetValue(Col1LengthProperty, value); }
        }

        public int Col2Length
        {
            get { return (int)GetValue(Col2LengthProperty); }
            set { SetValue(Col2LengthProperty, value); }
        }

        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        private static void OnLabelTextChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            calsavikLabelNumericEntry ctl = (calsavikLabelNumericEntry)bindable;
            if (ctl != null)
            {
                ctl.TheLabel.Text = newvalue?.ToString();
            }
        }




        /// <summary>
        /// Text Change event for entry within this grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!mFormatting)
            {
                SetError("");
                if (Globals.IsNumeric(TheEntry.Text))
                {
                    float result;
                    float.TryParse(FormattedString(TheEntry.Text), out result);

                    if (result < mMinValue)
                    {
                        SetError(string.Format("Must be >= {0}", mMinValue.ToString()));
                    }
                    else if (result > mMaxValue)
                    {
                        SetError(string.Format("Must be <= {0}", mMaxValue.ToString()));
                    }
                }
                else // NOT NUMERIC
                {
                    // Is it just because it is nothing?  If so, clear the error
                    if (!string.IsNullOrEmpty(TheEntry.Text))
                    {
                        SetError(string.Format("Between {0} and {1}", mMinValue.ToString(), mMaxValue.ToString()));
                    }
                    else
                    {
                        SetError("");
                    }

                }
                this.mFormatting = false;

                Text = TheEntry.Text;

                if (TextChanged != null)
                {
                    TextChanged(this, e);
                }
            }
        }

        // Put error on the error label, if necessary
        private void SetError(string errtext)
        {
            mErrorLabel.Text = errtext;
            if (string.IsNullOrEmpty(errtext))
            {
                mErrorLabel.IsVisible = false;
            }
            else
            {
                mErrorLabel.IsVisible = true;
            }
        }


        /// <summary>
        /// Make sure entry box has valid value.
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            if (mErrorLabel.IsVisible == false)
            {
                return true;
            }
            return false;
        }
    }
}
