/*
 * Keeps a select-all checkbox in step with the per-item checkboxes of a product view. The
 * constructor builds and binds the view model from the given product, then sets select-all from
 * whether every size is used for calculation. The mAutoUpdate flag stops code-driven changes to
 * select-all from being passed back to DoSelectAll.
 */
using Microsoft.Maui.Controls;

namespace designIT7.Views.Settings;

public partial class UserProductView : ContentView
{

    #region "Events"


    #region "CheckBoxes"

    /// <summary>
    /// True while code sets chkSelectAll itself, so its handler does not push that change onto
    /// every item.
    /// </summary>
    private bool mAutoUpdate;

    private void chkSelectAll_CheckedChanged(object sender, EventArgs<bool> e)
    {
        if(!mAutoUpdate)
        {
            ViewModel.DoSelectAll(e.Value);
        }
    }

    private void chkSelectItem_CheckedChanged(object sender, EventArgs<bool> e)
    {

        // Select-all ends up checked only if no entry in SectionList has Use false; an empty list
        // leaves it checked.
        var allChecked = true;
        foreach (var userProduct in ViewModel.SectionList)
        {
            if (!userProduct.Use)
            {
                allChecked = false;
            }
        }

        mAutoUpdate = true;
        chkSelectAll.Checked = allChecked;
        mAutoUpdate = false;
    }

    #endregion "checkboxes"


    #endregion "Events"

    #region "Constructor"

    public UserProductView(solsaFen.calsavikCS_Product Product)
    {
        InitializeComponent();

        // Raised before binding and loading, so select-all events fired during setup are ignored
        // until the flag is cleared at the end.
        mAutoUpdate = true;
        ViewModel = new designIT7.ViewModels.UserProductViewModel(Product);
        BindingContext = ViewModel;

        ViewModel.LoadData();

        var allUse = true;
        foreach (var item in Product.FullSizeList)
        {
            if (!item.UseForCalculation)
            {
                allUse = false;
            }
        }
        chkSelectAll.Checked = allUse;

        mAutoUpdate = false;

    }

    #endregion "Constructor"

    #region "Properties"

    public ViewModels.UserProductViewModel ViewModel;

    #endregion "Properties"

}
