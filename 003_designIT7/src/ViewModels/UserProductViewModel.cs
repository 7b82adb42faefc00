/*
 * Lets the user adjust how one calsavikCS_Product is used: whether it is used at all, which
 * strength group and density are chosen, and which section sizes are available. The constructor
 * fills the choice lists and visibility flags from the product. LoadData separately fills
 * SectionList from the product's full size list, and GetUpdatedAvailProd gathers the current
 * choices into an AvailProd. DoSelectAll turns every size on or off at once.
 */
using solsaFen;
using designIT7.Helpers;
using designIT7.Models;
using System.Collections.Specialized;

namespace designIT7.ViewModels
{
    public class UserProductViewModel : BaseViewModel
    {
        private calsavikCS_Product mProduct;
        private bool mAfterLoad;
        public UserProductViewModel(calsavikCS_Product Product) 
        {
            mProduct = Product;

            StrengthGroupList = new ObservableRangeCollection<string>();
            DensityList = new ObservableRangeCollection<int>();
            SectionList = new ObservableRangeCollection<UserProduct>();

            // Sections are shown for any UserSelectionOption other than None.
            SectionsVisible = (Product.UserSelectionOption == eUserSelectionOption.None) ? false : true;
            
            
            // A list is shown only when the product lets the user choose and offers at least one
            // entry; otherwise the list stays empty and hidden.
            if (Product.UserSelectsSD && Product.SDGroupList.Count > 0)
            {
                StrengthGroupList.AddRange(Product.SDGroupList, NotifyCollectionChangedAction.Add);    
                StrengthGroupVisible = true;
            }
            else
            {
                StrengthGroupVisible = false;
            }
            
            if (Product.UserSelectsTD && Product.TDList.Count > 0)
            {
                DensityList.AddRange(Product.TDList, NotifyCollectionChangedAction.Add);
                DensityVisible = true;
            }
            else
            {
                DensityVisible = false;
            }
           
            ProductDescription = Product.ProductDescription;
            // Defaults are set first and are replaced by the product's saved selection only when
            // the matching list is shown, so a hidden choice keeps its default.
            StrengthGroupSelected = Product.SDGroupDefault;
            DensitySelected = Product.TDDefault;
            UseThisProduct = Product.Visible;

            if (StrengthGroupVisible)
            {
                StrengthGroupSelected = Product.SDGroupSelected;
            }

            if (DensityVisible)
            {
                DensitySelected = Product.TDSelected;
            }

            mAfterLoad = true;
        }

        /// <summary>
        /// Must run before GetUpdatedAvailProd, because SectionList starts empty and no sizes would
        /// be returned. The list is built aside and swapped in with one ReplaceRange call rather
        /// than item by item.
        /// </summary>
        public void LoadData()
        {
            ObservableRangeCollection<UserProduct> lSectionList = new ObservableRangeCollection<UserProduct>();
            foreach (calsavikCS_Section section in mProduct.FullSizeList)
            {
                lSectionList.Add(new UserProduct(section.DisplayName, section.UseForCalculation));
            }
            SectionList.ReplaceRange(lSectionList);
        }

        public ObservableRangeCollection<string> StrengthGroupList { get; set; }
        public ObservableRangeCollection<int> DensityList { get; set; }
        public ObservableRangeCollection<UserProduct> SectionList { get; set; }

        private bool mSectionsVisible;
        public bool SectionsVisible
        {
            get => mSectionsVisible;
            set => SetProperty(ref mSectionsVisible, value);
        }

        private bool mStrengthGroupVisible;
        public bool StrengthGroupVisible
        {
            get => mStrengthGroupVisible;
            set => SetProperty(ref mStrengthGroupVisible, value);
        }

        private bool mDensityVisible;
        public bool DensityVisible
        {
            get => mDensityVisible;
            set => SetProperty(ref mDensityVisible, value);
        }

        private string mProductDescription;
        public string ProductDescription
        {
            get => mProductDescription;
            set => SetProperty(ref mProductDescription, value);
        }

        private bool mUseThisProduct;
        public bool UseThisProduct
        {
            get => mUseThisProduct;
            set => SetProperty(ref mUseThisProduct, value);
        }

        private string mStrengthGroupSelected;
        public string StrengthGroupSelected
        {
            get => mStrengthGroupSelected;
            set => SetProperty(ref mStrengthGroupSelected, value);
        }

        private int mDensitySelected;
        public int DensitySelected
        {
            get => mDensitySelected;
            set => SetProperty(ref mDensitySelected, value);
        }

        /// <summary>
        /// Reports only the sizes marked Use, by DisplayName, and identifies the product by its
        /// GroupId.
        /// </summary>
        public AvailProd GetUpdatedAvailProd()
        {
            AvailProd lReturnProd = new AvailProd();

            lReturnProd.Id = mProduct.GroupId;
            lReturnProd.Use = UseThisProduct;
            lReturnProd.SD = StrengthGroupSelected;
            lReturnProd.TD = DensitySelected;
            lReturnProd.AvailSizes = new List<string>();

            foreach (UserProduct userproduct in SectionList)
            {
                if (userproduct.Use)
                {
                    lReturnProd.AvailSizes.Add(userproduct.DisplayName);
                }
            }
            return lReturnProd;
        }

        /// <summary>
        /// Replaces every entry with a new UserProduct carrying the same name and the given flag,
        /// rather than changing entries in place.
        /// </summary>
        public void DoSelectAll(bool toggle)
        {
            ObservableRangeCollection<UserProduct> lSectionList = new ObservableRangeCollection<UserProduct>();
            foreach (UserProduct section in SectionList)
            {
                lSectionList.Add(new UserProduct(section.DisplayName, toggle));
            }
            SectionList.ReplaceRange(lSectionList);
        }
    }
}
