/*
 * Works out volume and carbon figures for a length of one product size and treatment. The
 * constructor lists only products whose upper-cased description matches one of six fixed names.
 * Choosing a product fills the size and treatment lists and selects its first size. Changing the
 * size, treatment or entered length refreshes the ProdSect caption and recalculates through
 * DoCalculate. DoCalculate multiplies the section's TotalM3 by the entered length, then multiplies
 * that volume by the product's GWP total and fossil factors. It clears the outputs when any input
 * is missing.
 */
using solsaFen;
using Microsoft.Maui.Controls;
using System;

namespace designIT7.ViewModels
{
    public class CarbonViewModel : BaseViewModel
    {
        public Helpers.ObservableRangeCollection<calsavikCS_Product> Products { get; set; }
        public Helpers.ObservableRangeCollection<calsavikCS_Section> Sizes { get; set; }
        public Helpers.ObservableRangeCollection<string> Treatments { get; set; }

        calsavikCS_Product mProduct;
        calsavikCS_Section mSize;
        string mTreatment;

        string mBlurb;
        string mBlurb2;

        bool mTreatmentsEnabled;
        bool mSizesEnabled;
        bool mErrorVisible;
        bool mBlurb2Visible;

        bool mLengthEnabled;

        string mProdSect;
        string mEnteredLength;
        /// <summary>
        /// Parsed form of EnteredLength; it is 0 whenever the text is empty or not a number.
        /// </summary>
        float mFltEnteredLength;
        string mVolume;
        string mGWPt;
        string mGWPf;

        public CarbonViewModel()
        {
            Products = new Helpers.ObservableRangeCollection<calsavikCS_Product>();
            Sizes = new Helpers.ObservableRangeCollection<calsavikCS_Section>();
            Treatments = new Helpers.ObservableRangeCollection<string>();

            Blurb = "<style>p {font-family: verdana;font-size:12}</style>" +
                    "<HTML>" +
                    "<p>Environmental Impact provides Global Warming Potential (GWP) data relating to Daltenia LVL for Life Cycle Analysis (LCA) Production modules only (A1-A3) in accordance with ISO 14025 and EN15804+A2. This includes calculations for two commonly applied Environmental Impact Indicators, GWP Total (GWP<sub>t</sub>) and GWP Fossil (GWP<sub>f</sub>).</p>" +
                    "</HTML>";

            Blurb2 = "<style>p {font-family: verdana;font-size:12}</style>" +
                    "<HTML>" +
                    "<p>Notes:<br>1. GWP<sub>t</sub> and GWP<sub>f</sub> data accounts for Life Cycle Assessment Production modules only (A1-A3);<br>2. Negative values represent a long-term carbon store.</p>" +
                    "</HTML>";

            foreach(calsavikCS_Product item in Globals.CurrentJobElement.CurrentAnalysis.ProductCollection)
            {
                // Upper-casing makes the name match case-insensitive, so "HySpan" is listed too.
                string prod = item.ProductDescription.ToUpper();

                if((prod == "HYSPAN") || (prod == "HYJOIST")|| (prod == "HYCHORD") || (prod == "HY90") || (prod == "HYONE") || (prod == "SG8"))
                {
                    Products.Add(item);
                }
            }
        }

        public calsavikCS_Product Product
        {
            get { return mProduct; }
            // Needs a non-null product with at least one size, because it reads value's lists and
            // selects Sizes[0]. A treatment already chosen for an earlier product stays set and is
            // used by the recalculation.
            set
            {
                SetProperty(ref mProduct, value);

                Helpers.ObservableRangeCollection<calsavikCS_Section> tempSizes = new Helpers.ObservableRangeCollection<calsavikCS_Section>();
                Helpers.ObservableRangeCollection<string> tempTreats = new Helpers.ObservableRangeCollection<string>();

                foreach (calsavikCS_Section item in value.FullSizeList)
                {
                    tempSizes.Add(item);
                }

                Sizes.ReplaceRange(tempSizes);
                // Runs the Size setter, which recalculates only when a treatment is already set.
                Size = Sizes[0];
                SizesEnabled = true;

                foreach (string treat in value.Durabilities)
                {
                    tempTreats.Add(treat);
                }

                TreatmentsEnabled = true;
                Treatments.ReplaceRange(tempTreats);

                SetProdSectTreat();
                DoCalculate();
            }
        }

        /// <summary>
        /// A null size disables length entry. Otherwise a set treatment enables length entry and
        /// recalculates, and the caption is always refreshed.
        /// </summary>
        public calsavikCS_Section Size
        {
            get { return mSize; }
            set
            {
                SetProperty(ref mSize, value);

                if(value == null)
                {
                    LengthEnabled = false;
                }
                else
                {
                    if(Treatment != null)
                    {
                        LengthEnabled = true;
                        DoCalculate();
                    }

                    SetProdSectTreat();
                }                
            }
        }        

        /// <summary>
        /// Builds the caption piece by piece, adding each part only when the earlier parts exist.
        /// Product "HYSPAN", size "X" and no treatment give "HYSPAN X"; with no product the caption
        /// is empty.
        /// </summary>
        void SetProdSectTreat()
        {
            ProdSect = "";

            if(mProduct != null)
            {
                ProdSect = mProduct.ProductDescription;

                if(Size != null)
                {
                    ProdSect += " " + Size.DisplayName;

                    if(string.IsNullOrEmpty(Treatment) == false)
                    {
                        ProdSect += " " + Treatment;
                    }
                }
            }
        }

        public string Treatment
        {
            get { return mTreatment; }
            set
            {
                SetProperty(ref mTreatment, value);

                // Length entry and calculation wait until a size is chosen as well.
                if (Size != null)
                {
                    LengthEnabled = true;
                    DoCalculate();
                }

                SetProdSectTreat();
            }
        }

        public string Blurb
        {
            get { return mBlurb; }
            set { SetProperty(ref mBlurb, value); }
        }

        public string Blurb2
        {
            get { return mBlurb2; }
            set { SetProperty(ref mBlurb2, value); }
        }

        public bool TreatmentsEnabled
        {
            get { return mTreatmentsEnabled; }
            set { SetProperty(ref mTreatmentsEnabled, value); }
        }

        public bool SizesEnabled
        {
            get { return mSizesEnabled; }
            set { SetProperty(ref mSizesEnabled, value); }
        }

        public bool ErrorVisible
        {
            get { return mErrorVisible; }
            set { SetProperty(ref mErrorVisible, value); }
        }

        public bool Blurb2Visible
        {
            get { return mBlurb2Visible; }
            set { SetProperty(ref mBlurb2Visible, value); }
        }


        public bool LengthEnabled
        {
            get { return mLengthEnabled; }
            set { SetProperty(ref mLengthEnabled, value); }
        }

        public string ProdSect
        {
            get { return mProdSect; }
            set { SetProperty(ref mProdSect, value); }
        }

        public string EnteredLength
        {
            get { return mEnteredLength; }
            set
            {
                SetProperty(ref mEnteredLength, value);

                // Resetting to 0 first means that any later recalculation, triggered by product,
                // size or treatment, sees no valid length and clears the outputs until a number is
                // entered.
                mFltEnteredLength = 0;

                if (string.IsNullOrEmpty(value))
                {
                    ErrorVisible = false;
                    return;
                }

                // Parsing uses the current culture's number format; text that does not parse shows
                // the error.
                if(float.TryParse(value, out float fl))
                {
                    ErrorVisible = false;
                    mFltEnteredLength = fl;
                    DoCalculate();
                }
                else
                {
                    ErrorVisible = true;
                }
            }
        }

        public string Volume
        {
            get { return mVolume; }
            set { SetProperty(ref mVolume, value); }
        }

        public string GWPt
        {
            get { return mGWPt; }
            set { SetProperty(ref mGWPt, value); }
        }

        public string GWPf
        {
            get { return mGWPf; }
            set { SetProperty(ref mGWPf, value); }
        }

        void DoCalculate()
        {
            // All four inputs must be set and the length must be positive. For example, a length
            // of 0 from empty text takes the clearing branch.
            if (mProduct != null & mSize != null & mTreatment != null & mFltEnteredLength > 0)
            {
                double v;

                if (mProduct.CrossSection == calsavikEnumCrossSection.I_Beam)
                {
                    // Looks the section up again by Id in the full size list, as an I-beam or
                    // solid item to match the product's cross section.
                    v = ((calsavikCS_Section)mProduct.FullSizeList.IBeamItem(Size.Id, true)).TotalM3() * mFltEnteredLength;
                }
                else
                {
                    v = ((calsavikCS_Section)mProduct.FullSizeList.SolidItem(Size.Id, true)).TotalM3() * mFltEnteredLength;
                }

                // Example: a TotalM3 of 0.02 times a length of 6 gives 0.12, shown as "0.120". A
                // factor of -700 then gives "-84.0".
                Volume = v.ToString("##0.000");

                double gwpt = 0;
                double gwpf = 0;

                calsavikCS_Product.GetProductGWP(mProduct, mTreatment, out gwpt, out gwpf);

                GWPt = (gwpt * v).ToString("##0.0");
                GWPf = (gwpf * v).ToString("##0.0");
                // Once shown, the notes stay visible, because the clearing branch does not hide
                // them.
                Blurb2Visible = true;
            }
            else
            {
                Volume = "";
                GWPt = "";
                GWPf = "";
            }
        }
    }
}
