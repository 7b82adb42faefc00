/*
 * Lets the user choose how a cantilever is formed: by the hyJOIST itself, or by an outrigger
 * placed adjacent (Aside) or nested (Inside). The constructor wraps the passed screen model in a
 * CantileverChoiceViewModel, binds it, and adds two SVG views: the swappable detail image in mGrid
 * and a fixed guidance image in mGuidance. The radio and combo box handlers push each choice into
 * the view model, reload size lists, swap the detail image and then rerun Validate. Apply closes
 * with no result for hyJOIST, or with a calsavikOutrigger built from the current job's country and
 * region plus the selected product and section. Any exception in a handler goes to
 * Globals.HandleException, tagged with the handler's name.
 */
using System;
using Syncfusion.Maui.Inputs.DropDownControls;
using solsaFen;
using designIT7.CustomControls;
using designIT7.Services;
using CommunityToolkit.Maui.Views;

namespace designIT7.Views;

public partial class CantileverChoicePopup : Popup
{
    /// <summary>
    /// Held as a field so the radio handlers can replace the picture shown in column 1, row 1 of
    /// mGrid.
    /// </summary>
    CustomControls.SVGView svgView;

    ViewModels.CantileverChoiceViewModel viewModel;
    ViewModels.ScreenViewModel mCalcModel;
    public CantileverChoicePopup(ViewModels.ScreenViewModel calcm)
	{
        mCalcModel = calcm;
        viewModel = new ViewModels.CantileverChoiceViewModel(mCalcModel);
        BindingContext = viewModel;
        InitializeComponent();

        /****************************
         * To prevent the content being moved the width is constant as is the height with options switching when the width decreases
         * *************************************/

        Size = new Size(1000, 800);
        svgView = new CustomControls.SVGView()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        mGrid.Add(svgView, 1, 1);
        svgView.SetItem("calsavik_13d.png", true);
        // The popup opens in hyJOIST mode, so the first image and the view model state match what
        // radhyJOIST_CheckedChanged sets.
        viewModel.hyJOISTCantilever();

        var guidanceSVG = new CustomControls.SVGView()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        mGuidance.Add(guidanceSVG, 0, 0);
        guidanceSVG.SetItem("calsavik_13e_hyjoist.png", true);
    }

    private void btnGuidance_Clicked(object sender, EventArgs e)
    {
        // The guidance and entry panels are switched as a pair; btnGuidanceClose_Clicked restores
        // the entry panel.
        viewModel.GuidanceVisible = true;
        viewModel.EntryVisible = false;
    }

    private async void btnApply_Clicked(object sender, EventArgs e)
    {
        // For hyJOIST the popup closes without a result object, so the caller gets an outrigger
        // only in the two outrigger cases.
        if (radhyJOIST.IsChecked)
        {
            await this.CloseAsync();
        }
        else
        {
            calsavikOutrigger outrigger;
            // An adjacent outrigger always uses a section count of 1 and Aside positioning; the
            // nested branch reads its count from cmbNoSections and uses Inside.
            if (radAdjacentOR.IsChecked)
            {
                outrigger = new calsavikOutrigger(
                    new calsavikCS_ProductAndSection(Globals.CurrentJobElement.CurrentJob.ProjectCountry, Globals.CurrentJobElement.CurrentJob.ProjectRegion,
                        1, cmbAdjacentProduct.SelectedItem as calsavikCS_Product, cmbAdjacentSize.SelectedItem as calsavikCS_Section),
                    calsavikOutrigger.ePositioning.Aside
                    );
            }
            else
            {
                outrigger = new calsavikOutrigger(
                    new calsavikCS_ProductAndSection(Globals.CurrentJobElement.CurrentJob.ProjectCountry, Globals.CurrentJobElement.CurrentJob.ProjectRegion,
                        (int)cmbNoSections.SelectedItem, cmbNestedProduct.SelectedItem as calsavikCS_Product, cmbNextedSize.SelectedItem as calsavikCS_Section),
                    calsavikOutrigger.ePositioning.Inside
                    );
            }
            await this.CloseAsync(outrigger);
        }
    }
    private void btnGuidanceClose_Clicked(object sender, EventArgs e)
    {
        viewModel.GuidanceVisible = false;
        viewModel.EntryVisible = true;
    }

    private async void radhyJOIST_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        try
        {
            // CheckedChanged fires on both check and uncheck, so only the checked case changes the
            // image and mode, while Validate runs either way.
            if (radhyJOIST.IsChecked)
            {
                svgView.SetItem("calsavik_13d.png", true);
                viewModel.hyJOISTCantilever();
            }
            viewModel.Validate();
        }
        catch (Exception ex)
        {
            Globals.HandleException(ex, "radhyJOIST_CheckedChanged");
        }
    }

    private async void radOR_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        try
        {
            if (radOR.IsChecked)
            {
                svgView.SetItem("detail_f11.svg", true);
                viewModel.OutriggerCantilever();
            }
            viewModel.Validate();
        }
        catch (Exception ex)
        {
            Globals.HandleException(ex, "radOR_CheckedChanged");
        }
    }

    private async void radAdjacentOR_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        try
        {
            // These guards let the handler run safely while radAdjacentOR or svgView is still
            // null.
            if (radAdjacentOR != null && radAdjacentOR.IsChecked)
            {
                // Clearing the nested flag in the view model keeps the adjacent and nested options
                // mutually exclusive.
                viewModel.NestedIsChecked = false;
                if (svgView != null)
                {
                    svgView.SetItem("detail_f11.svg", true);
                }
            }

            viewModel.Validate();
        }
        catch (Exception ex)
        {
            Globals.HandleException(ex, "radAdjacentOR_CheckedChanged");
        }
    }

    private async void radNestedOR_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        try
        {
            // The adjacent flag is cleared only while the adjacent option is enabled; otherwise it
            // is left as it is.
            if (radNestedOR != null && radNestedOR.IsChecked &&
                viewModel.AdjacentEnabled)
            {
                viewModel.AdjacentIsChecked = false;
            }

            viewModel.Validate();
        }
        catch (Exception ex)
        {
            Globals.HandleException(ex, "radNestedOR_CheckedChanged");
        }
    }

    private void cmbNestedProduct_SelectionChanged(object sender, Syncfusion.Maui.Inputs.SelectionChangedEventArgs e)
    {
        try
        {
            // The size list is reloaded before Validate, so validation runs against the sizes for
            // the newly chosen product.
            viewModel.LoadNestedSizes();
            viewModel.Validate();
        }
        catch (Exception ex)
        {
            Globals.HandleException(ex, "cmbNestedProduct_SelectionChanged");
        }
    }

    private void cmbAdjacentProduct_SelectionChanged(object sender, Syncfusion.Maui.Inputs.SelectionChangedEventArgs e)
    {
        try
        {
          // This mirrors the nested product handler: reload the adjacent sizes first, then
          // validate.
          viewModel.LoadAdjacentSizes();
            viewModel.Validate();
        }
        catch (Exception ex)
        {
            Globals.HandleException(ex, "cmbAdjacentProduct_SelectionChanged");
        }
    }

    private void cmbAdjacentSize_SelectionChanged(object sender, Syncfusion.Maui.Inputs.SelectionChangedEventArgs e)
    {
        try
        {
            // The chosen size is copied into the view model here, not through a binding, before
            // validation reads it.
            viewModel.AdjacentSize = cmbAdjacentSize.SelectedItem as calsavikCS_Section; 
            viewModel.Validate();
        }
        catch (Exception ex)
        {
            Globals.HandleException(ex, "cmbAdjacentSize_SelectionChanged");
        }
    }

    private void cmbNextedSize_SelectionChanged(object sender, Syncfusion.Maui.Inputs.SelectionChangedEventArgs e)
    {
        try
        {
            // This does the same for the nested size, feeding NestedSize before Validate runs.
            viewModel.NestedSize = cmbNextedSize.SelectedItem as calsavikCS_Section;
            viewModel.Validate();
        }
        catch (Exception ex)
        {
            Globals.HandleException(ex, "cmbNextedSize_SelectionChanged");
        }
    }
}
