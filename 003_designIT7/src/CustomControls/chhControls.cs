/*
 * Defines .NET MAUI controls used to build input screens. A switch and an entry each carry the
 * input-field object given at construction, plus a GUID-string Name unique to each instance. The
 * entry also takes its text and background colours from named application resources and swaps them
 * when its enabled state changes. A frame draws a coloured border around stacked content, and a
 * label is preset as a centred header.
 */
namespace designIT7.CustomControls
{
    using galriTia;
using CommunityToolkit.Maui.Behaviors;
using designIT7.Models;

	
	using Microsoft.Maui.Graphics;
	using System;
    using System.Collections.Generic;


    /// <summary>
    /// The input field passed in is kept for the switch's lifetime, and each instance gets a new
    /// GUID string as its Name.
    /// </summary>
    public  class calsavikSwitch : Switch
	{
		public calsavikSwitch(calsavikSCR_InputField inp) {
			calsavikInputFld = inp;
            Name = Guid.NewGuid().ToString();
		}

		public string Tag { get; set;}
		public string Name { get; set; }
		public calsavikSCR_InputField calsavikInputFld { get; set; }
    }

		public class calsavikEntry : Entry
		{

         

            public string Name { get; set; }
            public calsavikSCR_InputField calsavikInputFld { get; set; }
            public calsavikEntry(calsavikSCR_InputField inp) {
                calsavikInputFld = inp;
                // The ResourceDictionary indexer throws if the key is absent, so the app's
                // resources must define these colour keys before any entry is built.
                this.BackgroundColor = (Color)Microsoft.Maui.Controls.Application.Current.Resources["TEXTENABLEDBACK"];
                this.TextColor = (Color)Microsoft.Maui.Controls.Application.Current.Resources["TEXTENABLED"];
                Name = Guid.NewGuid().ToString();
                this.FontAutoScalingEnabled = false;
                // The Community Toolkit behavior selects the whole text when the entry receives
                // focus.
                SelectAllTextBehavior b = new SelectAllTextBehavior();
                this.Behaviors.Add(b);
            }

        /// <summary>
        /// Same setup as the field-bound constructor, but calsavikInputFld stays null.
        /// </summary>
        public calsavikEntry() {
            Name = Guid.NewGuid().ToString();
            this.BackgroundColor = (Color)Microsoft.Maui.Controls.Application.Current.Resources["TEXTENABLEDBACK"];
            this.TextColor = (Color)Microsoft.Maui.Controls.Application.Current.Resources["TEXTENABLED"];
            this.FontAutoScalingEnabled = false;
            SelectAllTextBehavior b = new SelectAllTextBehavior();
            this.Behaviors.Add(b);

         }

        List<InpFldXrefItem> mUIItems;

        /// <summary>
        /// The base call runs first so normal change notification still happens. Only an IsEnabled
        /// change triggers recolouring. The constructors set the enabled colours themselves,
        /// because no IsEnabled change fires when an entry is created.
        /// </summary>
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(IsEnabled))
            {
                if (this.IsEnabled)
                {
                    this.TextColor = (Color)Microsoft.Maui.Controls.Application.Current.Resources["TEXTENABLED"];
                    this.BackgroundColor = (Color)Microsoft.Maui.Controls.Application.Current.Resources["TEXTENABLEDBACK"];
                }
                else
                {
                    this.TextColor = (Color)Microsoft.Maui.Controls.Application.Current.Resources["TEXTDISABLED"];
                    this.BackgroundColor = (Color)Microsoft.Maui.Controls.Application.Current.Resources["TEXTDISABLEDBACK"];
                }
            }
        }

        public object Tag { get; set; }

        /// <summary>
        /// These bindable properties default to a black border, width 2 and curved corners on, and
        /// all of them bind two-way.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
        nameof(BorderColor), typeof(Color), typeof(calsavikEntry), Colors.Black, BindingMode.TwoWay);

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(
        nameof(BorderWidth), typeof(int), typeof(calsavikEntry), 2, BindingMode.TwoWay);

        public int BorderWidth
        {
            get => (int)GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }

        public static readonly BindableProperty IsCurvedCornersEnabledProperty = BindableProperty.Create(
        nameof(IsCurvedCornersEnabled), typeof(bool), typeof(calsavikEntry), true, BindingMode.TwoWay);

        public bool IsCurvedCornersEnabled
        {
            get => (bool)GetValue(IsCurvedCornersEnabledProperty);
            set => SetValue(IsCurvedCornersEnabledProperty, value);
        }

    }


    /// <summary>
    /// The border comes from layering. The outer frame's background is the border colour, and its
    /// padding equals the border thickness. The inner stack fills the rest with the background
    /// colour. For example, with thickness 3 a 3-unit band of border colour shows on each side,
    /// followed by the inner stack's 2-unit padding before any content.
    /// </summary>
    public class calsavikFrame : Frame
    {
        private StackLayout InternalFrame;

        public int Index { get; set; }

        public calsavikFrame(Color backgroundcolor, Color bordercolor, int borderthickness)
        {
            this.Padding = borderthickness;
            this.BackgroundColor = bordercolor;
            this.InternalFrame = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(2, 2, 2, 2),
                BackgroundColor = backgroundcolor
            };
            this.Content = InternalFrame;
        }

        /// <summary>
        /// Only the padding changes, so the border colour set in the constructor stays as it was.
        /// </summary>
        public void BorderThickness(int boderthickness)
        {
            this.Padding = boderthickness;
        }

        /// <summary>
        /// Views are added to the inner stack rather than replacing the frame's Content, which
        /// keeps the border layer in place.
        /// </summary>
        public void AddContent(View content)
        {
            this.InternalFrame.Children.Add(content);
        }

        public void RemoveContent(View content)
        {
            this.InternalFrame.Children.Remove(content);

        }


    }
		public class calsavikLabelHeader : Label
		{
			public string Tag { get; set;}
			public calsavikLabelHeader()
				{
					// A locally set FontSize takes precedence over a size from the style, so
					// headers render at 12.
					Globals.SetStyle(this, "LabelHeading1");
					this.FontSize = 12;

				this.HorizontalOptions = LayoutOptions.FillAndExpand;
				this.VerticalOptions = LayoutOptions.FillAndExpand;

					this.VerticalTextAlignment = TextAlignment.Center;
					this.HorizontalTextAlignment = TextAlignment.Center;
				}
			}

		}
