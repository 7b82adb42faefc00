/*
 * Builds a view that lists installation detail captions in a combo box and shows the drawing for
 * the chosen one. Each constructor fills the parallel lists Notes and ImageNames from its own
 * source and then calls CreateControls. Choosing an entry passes its index to LoadSVG. LoadSVG
 * turns the image name at that index and the current job's country number into a resource id for
 * the drawing control. Exceptions during construction, selection and loading are passed to
 * Globals.HandleException instead of being thrown.
 */
using Syncfusion.Maui.Inputs;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using designIT7.CustomControls;
using System;
using System.Collections.Generic;
using System.Reflection;

using solsaFen;
using solsaFen.Engineering_Simple;
using solsaFen.Members;
using solsaFen.Results.Calculations;
using System.Reflection.Metadata;

namespace designIT7.Views.ResultDetails
{
    public partial class ResultDetailsInstallationView : ContentView
    {
        SfComboBox mPicker;
		StackLayout mStack;
		InteractiveSvg mSvgView;
        /// <summary>
        /// Parallel to Notes: entry i here is the image name for caption i there, so the two lists
        /// must always grow together.
        /// </summary>
        List<string> ImageNames = new List<string>();
        List<string> Notes = new List<string>();
                  

        public ResultDetailsInstallationView(calsavikCS_SimpleCalcResults Results)
        {
            try
            {
                var notes = Results.NoteCaptionsAndImages();
                foreach (KeyValuePair<string, string> n in notes)
                {
                    // Only pairs whose caption starts with "detail", in any letter case, are kept;
                    // for example "Detail A" is kept and "Note 1" is skipped. The dictionary value
                    // is the image name.
                    if (n.Key.StartsWith("detail", System.StringComparison.OrdinalIgnoreCase))
                    {
                        Notes.Add(n.Key);
                        ImageNames.Add(n.Value);
                    }
                }

                CreateControls();
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "Error");
            }

        }

        public ResultDetailsInstallationView(calsavikCS_MemberBase memb)
        {
            try
            {
                // Walks the notes returned by NotesRecursive and keeps each one that has an image
                // name, whatever its caption says.
                foreach (solsaFen.Results.calsavikCS_InstallationNote n in memb.ResultsBase().NotesRecursive())
                {
                    if (!string.IsNullOrEmpty(n.ImageName))
                    {
                        Notes.Add(n.Caption);
                        ImageNames.Add(n.ImageName);
                    }
                }

                CreateControls();
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "Error");
            }
        }

        /// <summary>
        /// The detail picker over the drawing of the chosen detail; the first detail shows at once.
        /// </summary>
        void CreateControls()
        {
            mPicker = new SfComboBox() { ItemsSource = Notes, HorizontalOptions = LayoutOptions.Fill };
            mPicker.SelectionChanged += MPicker_SelectionChanged;
            mSvgView = new InteractiveSvg() { HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, MaxSize = new Size(600, 600) };
            mStack = new StackLayout() { Spacing = 5 };
            mStack.Children.Add(mPicker);
            mStack.Children.Add(mSvgView);
            Content = mStack;
            // With no notes, nothing is selected and the drawing stays empty, so LoadSVG is not
            // called on an empty list here.
            if (Notes.Count > 0)
            {
                mPicker.SelectedIndex = 0;
                LoadSVG(0);
            }
        }

        private void MPicker_SelectionChanged(object sender, Syncfusion.Maui.Inputs.SelectionChangedEventArgs e)
        {
			try
            {      
                LoadSVG(mPicker.SelectedIndex);
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "Error");
            }
        }

        void LoadSVG(int index)
        {
            try {
                // The resource id depends on both the image name and the current job element's
                // country number, so the same detail can resolve to a different drawing per
                // country. A null id is handed straight to the view.
                string? resourceId = CALSAVIKImagery.GetResourceId(ImageNames[index], Globals.CurrentJobElement.CurrentCountryNumber);
                mSvgView.ResourceId = resourceId;
            } catch (Exception ex) {
                Globals.HandleException(ex, MethodBase.GetCurrentMethod().Name);
            }
        }
    }
}
