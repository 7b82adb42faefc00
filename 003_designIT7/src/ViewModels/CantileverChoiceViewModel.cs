/*
 * Builds the cantilever choice for the joist picked on the owning screen. The constructor reads
 * the PRODUCT_CMB and SECTION_CMB input fields to find that joist's product and section. It then
 * picks the adjacent or nested option from the section breadth and fills both product lists with
 * outrigger products. LoadAdjacentSizes and LoadNestedSizes filter the chosen product's sizes
 * against the joist section, so they need that section to have been found. Validate sets
 * AcceptEnabled from the outrigger group's visibility and the checked option, and the two
 * cantilever methods toggle that group and then revalidate.
 */
using galriTia;
using System;

namespace designIT7.ViewModels
{
    internal class CantileverChoiceViewModel : BaseViewModel
    {
        /// <summary>
        /// Screen whose input fields supply the joist product and section.
        /// </summary>
        ScreenViewModel mCalcViewModel;

        /// <summary>
        /// Joist product and section read from the screen; the section's depth and hole height
        /// bound the sizes offered in the two Load methods.
        /// </summary>
        solsaFen.calsavikCS_Product miJoistProduct;
        solsaFen.calsavikCS_IbeamSection miJoistSection;

        /// <summary>
        /// Backing field for grpORVisible, which decides whether Validate looks at the outrigger
        /// choices at all.
        /// </summary>
        bool mgrpORVisible;

        bool mAdjacentEnabled;
        bool mGuidanceVisible;
        bool mEntryVisible;

        bool mAdjacentIsChecked;
        bool mNestedIsChecked;

        bool mAcceptEnabled;

        string miBeamSize;

        public Helpers.ObservableRangeCollection<solsaFen.calsavikCS_Product> AdjacentProducts { get; set; }
        public Helpers.ObservableRangeCollection<solsaFen.calsavikCS_Product> NestedProducts { get; set; }

        solsaFen.calsavikCS_Product mAdjacentProduct;
        solsaFen.calsavikCS_Product mNestedProduct;

        public Helpers.ObservableRangeCollection<solsaFen.calsavikCS_Section> AdjacentSizes { get; set; }
        public Helpers.ObservableRangeCollection<solsaFen.calsavikCS_Section> NestedSizes { get; set; }

        solsaFen.calsavikCS_Section mAdjacentSize;
        solsaFen.calsavikCS_Section mNestedSize;

        public Helpers.ObservableRangeCollection<int> NoSectionsList { get; set; }

        int mNoSections;

        public CantileverChoiceViewModel(ScreenViewModel calcM)
        {
            mCalcViewModel = calcM;

            grpORVisible = false;

            EntryVisible = true;

            // The second argument is passed as false; a missing field or an empty value leaves the
            // joist product unset.
            calsavikSCR_InputField cmb = mCalcViewModel.ScreenObj.FindInputField("PRODUCT_CMB", false);

            if(cmb != null)
            {
                if(!string.IsNullOrEmpty(cmb.Value))
                {
                    miJoistProduct = Globals.CurrentJobElement.CurrentAnalysis.ProductCollection.ItemByIDorDescription(cmb.Value, true, false);
                }
            }

            calsavikSCR_InputField cmbSect = mCalcViewModel.ScreenObj.FindInputField("SECTION_CMB", false);

            if (cmbSect != null)
            {
                if (!string.IsNullOrEmpty(cmbSect.Value))
                {
                    // Looks up the section by name within the joist product, so the product must
                    // already have been resolved above.
                    miJoistSection = (solsaFen.calsavikCS_IbeamSection)miJoistProduct.GetSection(cmbSect.Value);
                }
            }

            if(miJoistSection != null)
            {
                // Breadths of 90 or more allow only the nested option, for example a breadth of 90
                // checks Nested and disables Adjacent. A breadth of 63 enables Adjacent and checks
                // it instead.
                if (miJoistSection.BreadthDisplay >= 90)
                {
                    AdjacentEnabled = false;
                    NestedIsChecked = true;
                }
                else
                {
                    AdjacentEnabled = true;
                    AdjacentIsChecked = true;
                }

                // Caption is the section display name, then a space, then the product description.
                iBeamSize = miJoistSection.DisplayName + " " + miJoistProduct.ProductDescription;
            }

            AdjacentProducts = new Helpers.ObservableRangeCollection<solsaFen.calsavikCS_Product>();
            NestedProducts = new Helpers.ObservableRangeCollection<solsaFen.calsavikCS_Product>();

            AdjacentSizes = new Helpers.ObservableRangeCollection<solsaFen.calsavikCS_Section>();
            NestedSizes = new Helpers.ObservableRangeCollection<solsaFen.calsavikCS_Section>();

            foreach (solsaFen.calsavikCS_Product item in Globals.CurrentJobElement.CurrentAnalysis.ProductCollection)
            {
                // Only products that are outrigger-capable, specifiable and visible are offered,
                // and the same items go into both lists.
                if((item.Use_as_Outrigger == true) && (item.AllowSpecification== true) && (item.Visible == true))
                {
                    AdjacentProducts.Add(item);
                    NestedProducts.Add(item);
                }
            }

            // Needs at least one qualifying product, because both selections start on the first
            // entry.
            AdjacentProduct = AdjacentProducts[0];
            NestedProduct = NestedProducts[0];

            NoSectionsList = new Helpers.ObservableRangeCollection<int>();

            // Fixed choices of one or two sections; the default is 1.
            NoSectionsList.Add(1);
            NoSectionsList.Add(2);

            NoSections = NoSectionsList[0];
        }

        /// <summary>
        /// Recomputes AcceptEnabled. With the outrigger group hidden Accept is always allowed.
        /// Otherwise the checked option needs both its product and its size chosen. If neither
        /// option is checked, AcceptEnabled keeps its last value.
        /// </summary>
        public void Validate()
        {
            if(grpORVisible == false)
            {
                AcceptEnabled = true;
                return;
            }

            if (AdjacentIsChecked == true)
            {
                AcceptEnabled = (AdjacentProduct != null) & (AdjacentSize != null);
                return;
            }

            if (NestedIsChecked == true)
            {
                AcceptEnabled = (NestedProduct != null) & (NestedSize != null);
                return;
            }
        }

        /// <summary>
        /// Hides the outrigger group, so Validate enables Accept without checking any outrigger
        /// choice.
        /// </summary>
        public void hyJOISTCantilever()
        {
            grpORVisible = false;
            Validate();
        }

        /// <summary>
        /// Shows the outrigger group, so Accept now depends on the checked option's product and
        /// size.
        /// </summary>
        public void OutriggerCantilever()
        {
            grpORVisible = true;
            Validate();
        }

        public bool grpORVisible
        {
            get { return mgrpORVisible; }
            set { SetProperty(ref mgrpORVisible, value); }
        }

        public bool AdjacentEnabled
        {
            get { return mAdjacentEnabled; }
            set { SetProperty(ref mAdjacentEnabled, value); }
        }

        public bool GuidanceVisible
        {
            get { return mGuidanceVisible; }
            set { SetProperty(ref mGuidanceVisible, value); }
        }

        public bool EntryVisible
        {
            get { return mEntryVisible; }
            set { SetProperty(ref mEntryVisible, value); }
        }

        public bool AdjacentIsChecked
        {
            get { return mAdjacentIsChecked; }
            set { SetProperty(ref mAdjacentIsChecked, value); }
        }

        public bool NestedIsChecked
        {
            get { return mNestedIsChecked; }
            set { SetProperty(ref mNestedIsChecked, value); }
        }

        public bool AcceptEnabled
        {
            get { return mAcceptEnabled; }
            set { SetProperty(ref mAcceptEnabled, value); }
        }

        public string iBeamSize
        {
            get { return miBeamSize; }
            set { SetProperty(ref miBeamSize, value); }
        }

        public solsaFen.calsavikCS_Product AdjacentProduct
        {
            get { return mAdjacentProduct; }
            set { SetProperty(ref mAdjacentProduct, value); }
        }

        public solsaFen.calsavikCS_Product NestedProduct
        {
            get { return mNestedProduct; }
            set { SetProperty(ref mNestedProduct, value); }
        }

        public solsaFen.calsavikCS_Section AdjacentSize
        {
            get { return mAdjacentSize; }
            set { SetProperty(ref mAdjacentSize, value); }
        }
        
        public solsaFen.calsavikCS_Section NestedSize
        {
            get { return mNestedSize; }
            set { SetProperty(ref mNestedSize, value); }
        }

        public int NoSections
        {
            get { return mNoSections; }
            set { SetProperty(ref mNoSections, value); }
        }

        /// <summary>
        /// Rebuilds AdjacentSizes from AdjacentProduct's size list. A section is kept when its
        /// depth is from 150 up to the joist depth inclusive, and its breadth is not listed in the
        /// product's exclusion string.
        /// </summary>
        public void LoadAdjacentSizes()
        {
            bool bOK;

            Helpers.ObservableRangeCollection<solsaFen.calsavikCS_Section> tempList = new Helpers.ObservableRangeCollection<solsaFen.calsavikCS_Section>();

            foreach (solsaFen.calsavikCS_Section sect in AdjacentProduct.SizeList())
            {
                bOK = false;

                // Both ends are inclusive. With a joist depth of 300, depths of 150 and 300 pass
                // and 140 does not.
                if ((sect.DepthDisplay >= 150) & (sect.DepthDisplay <= miJoistSection.DepthDisplay))
                {
                    bOK = true;
                }

                if(string.IsNullOrEmpty(AdjacentProduct.OutRiggerExclude) == false)
                {
                    // The exclusion string is split on commas and compared with the breadth's
                    // ToString form. With "45,63", a breadth of 63 is dropped even when its depth
                    // qualifies.
                    if(Array.IndexOf(AdjacentProduct.OutRiggerExclude.Split(','), sect.BreadthDisplay.ToString()) > -1)
                    {
                        bOK = false;
                    }
                }

                if(bOK == true)
                {
                    tempList.Add(sect);
                }
            }

            // Swaps in the whole filtered list at once; it is built in a temporary list first.
            AdjacentSizes.ReplaceRange(tempList);
            // Clears the selected size so that no size from the previously chosen product stays
            // selected.
            AdjacentSize = null;
        }

        /// <summary>
        /// Works like LoadAdjacentSizes, but for NestedProduct and with a different depth range.
        /// </summary>
        public void LoadNestedSizes()
        {
            bool bOK;

            Helpers.ObservableRangeCollection<solsaFen.calsavikCS_Section> tempList = new Helpers.ObservableRangeCollection<solsaFen.calsavikCS_Section>();

            foreach (solsaFen.calsavikCS_Section sect in NestedProduct.SizeList())
            {
                bOK = false;

                // Nested sections must be at least 90 deep and no deeper than the joist's maximum
                // hole height, both inclusive.
                if ((sect.DepthDisplay >= 90) & (sect.DepthDisplay <= miJoistSection.MaximumHoleHeight))
                {
                    bOK = true;
                }

                if (string.IsNullOrEmpty(NestedProduct.OutRiggerExclude) == false)
                {
                    if (Array.IndexOf(NestedProduct.OutRiggerExclude.Split(','), sect.BreadthDisplay.ToString()) > -1)
                    {
                        bOK = false;
                    }
                }

                if (bOK == true)
                {
                    tempList.Add(sect);
                }
            }

            NestedSizes.ReplaceRange(tempList);
            NestedSize = null;
        }
    }
}
