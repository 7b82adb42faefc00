/*
 * Backs an entry form for a beam laid out as two to five supports, with a span between each pair
 * and an overhang at each end, all typed as whole-millimetre strings. Each edit is turned into a
 * comma-separated OH/SUPP/SPAN string by RebuidString. UpdateCollections parses that string into a
 * new calsavikCS_SpanSupportCollection of supports at running offsets, and ValidateEntry checks
 * it, sets ErrorText and ErrorVisible, and raises SpansAreValid or UpdateMainPage depending on the
 * display type. RedrawBeam receives the entered collection when it is drawable, and otherwise the
 * fixed indicative layout kept in AltSpanSuppColl. NumSupports decides which rows are shown, how
 * many fields are read and how many supports are built, so it must be changed before those steps
 * run.
 */
using System;
using Microsoft.Maui.Graphics.Platform;
using CommunityToolkit.Mvvm.ComponentModel;
using solsaFen;
using Windows.UI.ViewManagement;
using CommunityToolkit.Maui.Views;
using System.Collections.Generic;
using Button = Microsoft.Maui.Controls.Button;

namespace designIT7.ViewModels
{
    public partial class SpanSupportViewModel : BaseViewModel
    {
        /// <summary>
        /// Source of the stored layout; LoadEntryFields reads the support, span and overhang
        /// lengths from its SpanSuppColl.
        /// </summary>
        private ScreenViewModel mScreenViewModel;
        /// <summary>
        /// Collection built from the typed fields. UpdateCollections replaces it with a new
        /// instance on every rebuild, so a reference taken earlier no longer follows the form.
        /// </summary>
        public calsavikCS_SpanSupportCollection SpanSupportColl;
        /// <summary>
        /// Placeholder layout flagged IsIndicitiveSpanInfo. It is sent to listeners instead of
        /// SpanSupportColl while the entry is not drawable or not complete, and RebuildAltSpanSupp
        /// regenerates it for the current support count.
        /// </summary>
        public calsavikCS_SpanSupportCollection AltSpanSuppColl;
        /// <summary>
        /// Number of supports in use; spans are always one fewer. AddSupport and SubtractSupport
        /// keep it between 2 and 5, and LoadEntryFields copies it from the collection's
        /// SupportCount. It decides which Support and Span fields RebuidString reads and which rows
        /// ToggleVisibility shows.
        /// </summary>
        private int NumSupports;
        /// <summary>
        /// While true, setting Support1 copies its value into Support2 to Support5, and
        /// Txt_TextChanged does nothing. LoadEntryFields clears it at its end, and
        /// Support1_Unfocused clears it once Support1 holds text.
        /// </summary>
        private bool mMassUpdate = true;
        // attributes
        private bool mSpanEntryCompleted;

        // events
        public EventHandler<SpanSupportEventArgs> RedrawBeam;
        /// <summary>
        /// Raised on small displays after each validation, carrying whether the entry is complete
        /// and passed every check.
        /// </summary>
        public EventHandler<bool> SpansAreValid;
        /// <summary>
        /// Raised on other displays after each validation, with SpanSupportColl when the entry is
        /// complete and with AltSpanSuppColl otherwise.
        /// </summary>
        public EventHandler<SpanSupportEventArgs> UpdateMainPage;

        /// <summary>
        /// Reuses the screen's collection only if it is drawable; otherwise the form starts empty
        /// with two supports.
        /// </summary>
        public SpanSupportViewModel(ScreenViewModel screenviewmodel)
        {
            mScreenViewModel = screenviewmodel;

            if (screenviewmodel.SpanSuppColl.IsValidFordrawing)
            {
                SpanSupportColl = screenviewmodel.SpanSuppColl;
            }
            else
            {
                SpanSupportColl = new calsavikCS_SpanSupportCollection();
            }
            // The placeholder must exist before LoadEntryFields runs, because the Support1 setter
            // it triggers validates, and validation can raise UpdateMainPage with AltSpanSuppColl.
            AltSpanSuppColl = new calsavikCS_SpanSupportCollection();
            AltSpanSuppColl.IsIndicitiveSpanInfo = true;

            
            if(screenviewmodel != null && screenviewmodel.SpanSuppColl.IsValidFordrawing)
            {
                // Sets NumSupports from the stored collection and fills every field from it.
                LoadEntryFields();
            }
            else
            {
                NumSupports = 2;
            }

            // The arrows match the starting number of supports, between 2 and 5.
            UpEnabled = NumSupports < 5;
            UpImageSource = UpEnabled ? "up.png" : "up_disabled.png";
            DownEnabled = NumSupports > 2;
            DownImageSource = DownEnabled ? "down.png" : "down_disabled.png";

            // Rebuilds the placeholder for the starting count and shows the matching rows. It then
            // parses and validates the fields, so SpanSupportColl and ErrorText reflect them from
            // the start.
            RebuildAltSpanSupp(NumSupports);
            ToggleVisibility();

            RebuidString();
        }

        /// <summary>
        /// Draws the current entry, or the placeholder, each time the page shows.
        /// </summary>
        public void OnAppearing()
        {
            DoRedrawBeam();
        }

        //-------------------------------------------------

        private void ToggleVisibility()
        {
            // Shows rows 3 up to NumSupports, where support 3 pairs with span 2, support 4 with
            // span 3, and so on. Supports 1 and 2 and span 1 are never hidden here.
            for(int i = 3; i <= NumSupports; i++)
            {
                switch (i)
                {
                    case 3:
                        Support3Visible = true;
                        Span2Visible = true; 
                        break;
                    case 4:
                        Support4Visible = true;
                        Span3Visible = true;
                        break;
                    case 5:
                        Support5Visible = true;
                        Span4Visible = true;
                        break;
                }
            }

            // Hides the remaining rows up to 5. With NumSupports = 3 this hides support 4 with
            // span 3 and support 5 with span 4; with 5 the loop runs no iterations.
            for (int i = NumSupports + 1; i <= 5; i++)
            {
                switch (i)
                {
                    case 3:
                        Support3Visible = false;
                        Span2Visible = false;
                        break;
                    case 4:
                        Support4Visible = false;
                        Span3Visible = false;
                        break;
                    case 5:
                        Support5Visible = false;
                        Span4Visible = false;
                        break;
                }
            }
        }

        //-------------------------------------------------

        private bool IsAnInt(string str)
        {
            int i;

            // Accepts only text that int.TryParse can read, so decimals such as 12.5 and values
            // beyond the int range fail.
            if(int.TryParse(str, out i))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //----------------------------------------------

        private bool ValidateEntry()
        {
            // Works in two stages: a format check on the typed strings, then, only if every format
            // passes, range checks on SpanSupportColl as last built. Later failures overwrite
            // ErrorText, so the message shown is the one from the last failing check.
            bool inError = false;

            // Empty fields pass this stage. RebuidString has already read them as 0, so they reach
            // the range checks as zero lengths.
            if (!string.IsNullOrEmpty(OH1))
            {
                if (!IsAnInt(OH1))
                {
                    inError = true;
                }
            }

            if (!string.IsNullOrEmpty(OH2))
            {
                if (!IsAnInt(OH2))
                {
                    inError = true;
                }
            }

            if (!string.IsNullOrEmpty(Span1))
            {
                if (!IsAnInt(Span1))
                {
                    inError = true;
                }
            }

            if (!string.IsNullOrEmpty(Span2))
            {
                if (!IsAnInt(Span2))
                {
                    // A bad value in a hidden row, left over from a larger support count, is
                    // ignored.
                    if (Span2Visible)
                    {
                        inError = true;
                    }
                }
            }

            if (!string.IsNullOrEmpty(Span3))
            {
                if (!IsAnInt(Span3))
                {
                    if (Span3Visible)
                    {
                        inError = true;
                    }
                }

            }

            if (!string.IsNullOrEmpty(Span4))
            {
                if (!IsAnInt(Span4))
                {
                    if (Span4Visible)
                    {
                        inError = true;
                    }
                }

            }

            if (!string.IsNullOrEmpty(Support1))
            {
                if (!IsAnInt(Support1))
                {
                    inError = true;
                }
            }

            if (!string.IsNullOrEmpty(Support2))
            {
                if (!IsAnInt(Support2))
                {
                    inError = true;
                }
            }

            if (!string.IsNullOrEmpty(Support3))
            {
                if (!IsAnInt(Support3))
                {
                    if (Support3Visible)
                    {
                        inError = true;
                    }
                }

            }

            if (!string.IsNullOrEmpty(Support4))
            {
                if (!IsAnInt(Support4))
                {
                    if (Support4Visible)
                    {
                        inError = true;
                    }
                }

            }

            if (!string.IsNullOrEmpty(Support5))
            {
                if (!IsAnInt(Support5))
                {
                    if (Support5Visible)
                    {
                        inError = true;
                    }
                }

            }

            if (inError)
            {
                ErrorText = "Enter a valid number";
            }
            else
            {
                // The minimum-total check applies only when every span and support was non-zero.
                // Failing it also clears mSpanEntryCompleted, which switches off the per-span
                // checks below.
                if (mSpanEntryCompleted)
                {
                    if(SpanSupportColl.TotalLengthInSpans < SpanSupportColl.CONST_MIN_MEMBER_SPAN)
                    {
                        inError = true;
                        mSpanEntryCompleted = false;
                        ErrorText = "Span lengths must be >= " + 70.ToString() + " mm";
                    }
                }

                    // Supports are indexed from 1. An end support needs at least 30 mm unless its
                    // side has a cantilever length above 0; then it needs the 45 mm of an
                    // intermediate support. For example, support 1 at 35 passes with
                    // CantileverALength 0 and fails with a cantilever. Every support is capped at
                    // 300 mm.
                    for (int supp = 1; supp <= SpanSupportColl.SupportCount; supp++)
                    {
                        if ((supp == 1))
                        {
                            if (SpanSupportColl.CantileverALength > 0)
                            {
                                if (SpanSupportColl.Supports[supp].Length < 45)
                                {
                                    ErrorText = "Intermediate support lengths must be >= " + 45.ToString() + " mm";
                                    inError = true;
                                }
                            }
                            else if (SpanSupportColl.Supports[supp].Length < 30)
                            {
                                ErrorText = "End support lengths must be >= " + 30.ToString() + " mm";
                                inError = true;
                            }
                        }
                        else if ((supp == SpanSupportColl.SupportCount))
                        {
                            if (SpanSupportColl.CantileverBLength > 0)
                            {
                                if (SpanSupportColl.Supports[supp].Length < 45)
                                {
                                    ErrorText = "Intermediate support lengths must be >= " + 45.ToString() + " mm";
                                    inError = true;
                                }
                            }
                            else if (SpanSupportColl.Supports[supp].Length < 30)
                            {
                                ErrorText = "End support lengths must be >= " + 30.ToString() + " mm";
                                inError = true;
                            }
                        } 
                        else if (SpanSupportColl.Supports[supp].Length < 45)
                        {
                            ErrorText = "Intermediate support lengths must be >= " + 45.ToString() + " mm";
                            inError = true;
                        }

                        if (SpanSupportColl.Supports[supp].Length > 300)
                        {
                            ErrorText = "Support lengths must be <= " + 300.ToString() + " mm";
                            inError = true;
                        }

                        // Span i is checked in the same pass as support i, so spans 1 to SpanCount
                        // are each held between 70 and 10000 mm.
                        if (mSpanEntryCompleted)
                        {
                            if (supp <= SpanSupportColl.SpanCount)
                            {
                                if (SpanSupportColl.Spans[supp].Length < 70)
                                {
                                    ErrorText = "Span lengths must be >= " + 70.ToString() + " mm";
                                    inError = true;
                                }

                                if (SpanSupportColl.Spans[supp].Length > 10000)
                                {
                                    ErrorText = "Span lengths must be <= " + 10000.ToString() + " mm";
                                    inError = true;
                                }
                            }
                        }
                    }

                    // Overhang limits of 0 to 10000 mm are checked whether or not the entry is
                    // complete.
                    if (SpanSupportColl.OHA.Length < 0)
                    {
                        ErrorText = "Overhang A lengths must be >= " + 0.ToString() + " mm";
                        inError = true;
                    }

                    if (SpanSupportColl.OHB.Length < 0)
                    {
                        ErrorText = "Overhang B lengths must be >= " + 0.ToString() + " mm";
                        inError = true;
                    }

                    if (SpanSupportColl.OHA.Length > 10000)
                    {
                        ErrorText = "Overhang A lengths must be <= " + 10000.ToString() + " mm";
                        inError = true;
                    }

                    if (SpanSupportColl.OHB.Length > 10000)
                    {
                        ErrorText = "Overhang B lengths must be <= " + 10000.ToString() + " mm";
                        inError = true;
                    }
                
            }

            // An error forces the completion flag off. The returned value is therefore true only
            // when no zero length was entered and every check passed.
            ErrorVisible = inError;

            if(inError)
            {
                mSpanEntryCompleted = false;
            }
            else
            {
                ErrorText = "";
            }

            // Small displays receive only the flag. Other displays receive a collection to show,
            // either the entered one or the placeholder.
            if (Globals.DeviceDisplayType == eDeviceType.SmallDisplay)
            {
                SpansAreValid?.Invoke(this, mSpanEntryCompleted);
            }
            else
            {
                if (UpdateMainPage != null)
                {
                    if (mSpanEntryCompleted)
                    {
                        UpdateMainPage(this, new SpanSupportEventArgs(SpanSupportColl));
                    }
                    else
                    {
                        UpdateMainPage(this, new SpanSupportEventArgs(AltSpanSuppColl));
                    }
                }
            }

            return mSpanEntryCompleted;

        }

        /// <summary>
        /// Parses comma-separated NAME=value pieces, ignoring pieces without '=' and names other
        /// than OH, SUPP and SPAN. A value that does not parse counts as 0, and any zero SUPP or
        /// SPAN marks the entry incomplete.
        /// </summary>
        private void UpdateCollections(string strSpansSupp)
        {
            int l, sp;
            string attrib = "";
            List<int> OHVals = new List<int>();
            List<int> SuppVals = new List<int>();
            List<int> SpanVals = new List<int>();
            string[] SplitStrg = strSpansSupp.Split(',');
            mSpanEntryCompleted = true;

            // Sum of every value in the string, overhangs included, passed as the first argument
            // to each AddSupport call.
            int overallWeb = 0;

            foreach (var v in SplitStrg)
            {
                if (v.Contains("="))
                {
                    attrib = v.Split('=')[0];
                    int.TryParse(v.Split('=')[1], out sp);
                    overallWeb += sp;

                    switch (attrib)
                    {
                        case "OH":
                            OHVals.Add(sp);
                            break;
                        case "SUPP":
                            SuppVals.Add(sp);
                            if (sp == 0)
                            {
                               mSpanEntryCompleted = false;
                            }
                            break;
                        case "SPAN":
                            SpanVals.Add(sp);
                            if (sp == 0)
                            {
                                mSpanEntryCompleted = false;
                            }
                            break;
                    }
                }

            }
            
            SpanSupportColl = new calsavikCS_SpanSupportCollection();
            // Needs at least one OH entry, NumSupports SUPP entries and NumSupports - 1 SPAN
            // entries, or the indexing throws. RebuidString writes exactly that shape.
            SpanSupportColl.AddSupport(overallWeb, OHVals[0], SuppVals[0]);
           
            // Each later support goes in at a running offset: the previous offset plus the
            // previous support's length plus the span before it. For
            // OH=100,SUPP=90,SPAN=3000,SUPP=90,OH=200 the sum is 3480, the first support sits at
            // 100 and the second at 100+90+3000 = 3190.
            int cumSpan = OHVals[0] + SuppVals[0];

            for (l = 1; l <= NumSupports - 1; l++)
            {
                cumSpan += SpanVals[l - 1];
                SpanSupportColl.AddSupport(overallWeb, cumSpan, SuppVals[l]);
                cumSpan += SuppVals[l];
            }
            
            // Rebuilding the placeholder to the same count before redrawing keeps a fallback
            // drawing in step with the rows shown.
            RebuildAltSpanSupp(NumSupports);

            DoRedrawBeam();
            return;
        }

        /// <summary>
        /// Lays out a placeholder with 90-long supports, 3000 between them and the first at offset
        /// 1200. Its total is 1200 + SupportCount*90 + (SupportCount-1)*3000 + 1200. For 2 supports
        /// that gives 5580, with the second support at 1290+3000 = 4290.
        /// </summary>
        public void RebuildAltSpanSupp(int SupportCount)
        {
            AltSpanSuppColl = new calsavikCS_SpanSupportCollection();
            AltSpanSuppColl.IsIndicitiveSpanInfo = true;

            int TotWeb = 2400;

            TotWeb += SupportCount * 90;
            TotWeb += (SupportCount - 1) * 3000;
            AltSpanSuppColl.AddSupport(TotWeb, 1200, 90);
            int l = 1290;

            for (int i = 1; i <= SupportCount - 1; i++)
            {
                l += 3000;
                AltSpanSuppColl.AddSupport(TotWeb, l, 90);
                l += 90;
            }
        }

        /// <summary>
        /// Does nothing while mMassUpdate is true. Afterwards it rebuilds and validates from the
        /// fields, and redraws once more when the entry is complete and valid.
        /// </summary>
        public void Txt_TextChanged()
        {
            if (mMassUpdate == false)
            {
                mSupportCompleted = true;
                if (RebuidString())
                {
                    DoRedrawBeam();
                }
            }
        }

        /// <summary>
        /// Ends the copying into the other support fields once Support1 holds text, and rebuilds
        /// even when it is empty.
        /// </summary>
        public void Support1_Unfocused()
        {
            if (!string.IsNullOrEmpty(Support1))
                mMassUpdate = false;
            //Added for when mSupport entered with Enter key
            RebuidString();
        }

        /// <summary>
        /// Reads OH1, Support1, then NumSupports - 1 span/support pairs, then OH2 into one string.
        /// int.TryParse gives 0 for blank or unreadable text, so those fields become zero lengths.
        /// With three supports the shape is OH=a,SUPP=b,SPAN=c,SUPP=d,SPAN=e,SUPP=f,OH=g. The
        /// method returns ValidateEntry's result.
        /// </summary>
        private bool RebuidString()
        {
            int temp;
            int tempSpan = 0;
            int.TryParse(OH1, out temp);
            string strSpansSupp = "OH=" + temp.ToString() + ",";
            int.TryParse(Support1, out temp);
            strSpansSupp = strSpansSupp + "SUPP=" + temp.ToString() + ",";

            for (int s = 1; s <= NumSupports - 1; s++)
            {
                // NumSupports never exceeds 5 here, so s stays within the four cases and each pass
                // sets both values.
                switch (s)
                {
                    case 1:
                        int.TryParse(Span1, out tempSpan);
                        int.TryParse(Support2, out temp);
                        break;
                    case 2:
                        int.TryParse(Span2, out tempSpan);
                        int.TryParse(Support3, out temp);
                        break;
                    case 3:
                        int.TryParse(Span3, out tempSpan);
                        int.TryParse(Support4, out temp);
                        break;
                    case 4:
                        int.TryParse(Span4, out tempSpan);
                        int.TryParse(Support5, out temp);
                        break;
                }

                strSpansSupp = strSpansSupp + "SPAN=" + tempSpan.ToString() + ",";
                strSpansSupp = strSpansSupp + "SUPP=" + temp.ToString() + ",";
            }

            int.TryParse(OH2, out temp);
            strSpansSupp = strSpansSupp + "OH=" + temp.ToString();
            UpdateCollections(strSpansSupp);

            return ValidateEntry();
        }

        /// <summary>
        /// Copying the delegate to a local keeps the handler list fixed between the null check and
        /// the call.
        /// </summary>
        public void DoRedrawBeam()
        {
            EventHandler<SpanSupportEventArgs> evt = RedrawBeam;
            SpanSupportEventArgs args;

            // Falls back to the placeholder when the entered collection cannot be drawn.
            if (SpanSupportColl.IsValidFordrawing)
            {
                args = new SpanSupportEventArgs(SpanSupportColl);
            }
            else
            {
                args = new SpanSupportEventArgs(AltSpanSuppColl);
            }

            if (evt != null)
                evt.Invoke(this, args);
        }

        //-------------------------------------------------

        private Command mUpSupports;
        /// <summary>
        /// Created on first access and cached in mUpSupports.
        /// </summary>
        public Command UpSupports => mUpSupports ?? (mUpSupports = new Command(() => AddSupport()));

        /// <summary>
        /// Raises the count by one, up to 5. Reaching 5 disables the up arrow, and a press that
        /// reaches 6 is undone. The count must change before RebuidString so the extra span and
        /// support fields are read.
        /// </summary>
        public void AddSupport()
        {
            DownEnabled = true;
            DownImageSource = "down.png";
            NumSupports += 1;
            if (NumSupports >= 5)
            {
                UpEnabled = false;
                UpImageSource = "up_disabled.png";
                if (NumSupports >= 6)
                {
                    NumSupports -= 1;
                }
            }

            RebuidString();
            DoRedrawBeam();
            ToggleVisibility();
        }

        private Command mDownSupports;
        public Command DownSupports => mDownSupports ?? (mDownSupports = new Command(() => SubtractSupport()));

        /// <summary>
        /// Mirrors AddSupport with a floor of 2; a press that would reach 1 is undone.
        /// </summary>
        public void SubtractSupport()
        {
            UpEnabled = true;
            UpImageSource = "up.png";

            NumSupports -= 1;
            if (NumSupports <= 2)
            {
                 DownEnabled = false;
                DownImageSource = "down_disabled.png";
                
                if (NumSupports < 2)
                {
                    NumSupports += 1;
                }
            }

            RebuidString();
            DoRedrawBeam();
            ToggleVisibility();
        }

        //--------------------------------------------------
        //--------------------------------------------------

        private string mSupport1;
        /// <summary>
        /// Each set validates against the collection built before this value. While mMassUpdate is
        /// true it then copies the same text to Support2 to Support5, whose setters only notify.
        /// </summary>
        public string Support1
        { get => mSupport1;
            set
            {
                SetProperty(ref mSupport1, value);
                mSupportCompleted = true;
                ValidateEntry();
                if (mMassUpdate)
                {
                    Support2 = mSupport1;
                    Support3 = mSupport1;
                    Support4 = mSupport1;
                    Support5 = mSupport1;
                }
            }
        }
        

        private string mSupport2;
        public string Support2
        {  
            get => mSupport2;
            set
            {
                SetProperty(ref mSupport2, value); 
            }
        }
        

        private string mSupport3;
        public string Support3
        {  
            get => mSupport3;
            set
            {
                SetProperty(ref mSupport3, value); 
            }
        }
        
        private string mSupport4;
        public string Support4
        {  
            get => mSupport4;
            set
            {
                SetProperty(ref mSupport4, value); 
            }
        }
        
        private string mSupport5;
        public string Support5
        { 
            get => mSupport5; 
            set
            {
                SetProperty(ref mSupport5, value); 
            }
        }

        /// <summary>
        /// Set by ToggleVisibility and LoadEntryFields; ValidateEntry ignores format errors in
        /// hidden fields.
        /// </summary>
        private bool mSupport3Visible;
        public bool Support3Visible
        {  
            get => mSupport3Visible;
            set
            {
                SetProperty(ref mSupport3Visible, value); 
            }
        }
        

        private bool mSupport4Visible;
        public bool Support4Visible
        {   
            get => mSupport4Visible;
            set
            {
                SetProperty(ref mSupport4Visible, value); 
            }
        }
        
        private bool mSupport5Visible;
        public bool Support5Visible
        {   
            get => mSupport5Visible;
            set
            {
                SetProperty(ref mSupport5Visible, value); 
            }
        }

        private string mOH1;
        public string OH1
        {   
            get => mOH1;
            set
            {
                SetProperty(ref mOH1, value);
            }
        }
        
        private string mSpan1;
        public string Span1  // span1 field
        { 
            get => mSpan1;
            set
            {
                SetProperty(ref mSpan1, value);
            }
        }

        private string mSpan2;
        public string Span2  //sp2 field
        {  
            get => mSpan2;
            set
            {
                SetProperty(ref mSpan2, value);
            }
        }
        
        private string mSpan3;
        public string Span3  // sp 3 field
        {  
            get => mSpan3;
            set
            {
                SetProperty(ref mSpan3, value);
            }
        }
        
        private string mSpan4;
        public string Span4  //sp 4 field
        {  
            get => mSpan4;
            set
            {
                SetProperty(ref mSpan4, value);
            }
        }
        
        private string mOH2;
        public string OH2
        {  
            get => mOH2;
            set
            {
                SetProperty(ref mOH2, value); 
            }
        }
        
        private bool mSpan2Visible;
        public bool Span2Visible
        {   
            get => mSpan2Visible;
            set
            {
                SetProperty(ref mSpan2Visible, value); 
            }
        }
        
        private bool mSpan3Visible;
        public bool Span3Visible
        {   
            get => mSpan3Visible;
            set
            {
                SetProperty(ref mSpan3Visible, value); 
            }
        }
        
        private bool mSpan4Visible;
        public bool Span4Visible
        {   
            get => mSpan4Visible;
            set
            {
                SetProperty(ref mSpan4Visible, value); 
            }
        }
        
        /// <summary>
        /// Holds the message of the last failing check, or is empty after a validation that passed.
        /// </summary>
        private string mErrorText;
        public string ErrorText
        {  
            get => mErrorText;
            set
            {
                SetProperty(ref mErrorText, value); 
            }
        }
        
        private bool mSupportCompleted;

        private bool mErrorVisible;
        public bool ErrorVisible
        {  
            get => mErrorVisible;
            set
            {
                SetProperty(ref mErrorVisible, value); 
            }
        }
        

        /// <summary>
        /// The arrow flags and images are kept in step by the constructor, LoadEntryFields,
        /// AddSupport and SubtractSupport.
        /// </summary>
        private bool mUpEnabled;  
        public bool UpEnabled
        {  
            get => mUpEnabled;
            set
            {
                SetProperty(ref mUpEnabled, value); 
            }
        }

        private bool mDownEnabled;
        public bool DownEnabled
        {  
            get => mDownEnabled;
            set
            {
                SetProperty(ref mDownEnabled, value); 
            }
        }

        private string mUpImageSource;
        public string UpImageSource
        {  
            get => mUpImageSource;
            set
            {
                SetProperty(ref mUpImageSource, value); 
            }
        }

        private string mDownImageSource;
        public string DownImageSource
        {  
            get => mDownImageSource;
            set
            {
                SetProperty(ref mDownImageSource, value); 
            }
        }

        /// <summary>
        /// Returns to two supports and hides rows 3 to 5 before clearing the fields. Setting
        /// Support1 validates and, while mMassUpdate is true, also clears Support2 to Support5
        /// before they are cleared again. OH1 and OH2 are left as they are.
        /// </summary>
        public void ResetSpans()
        {
            NumSupports = 2;
            ToggleVisibility();
            Span1 = "";
            Span2 = "";
            Span3 = "";
            Span4 = "";
            Support1 = "";
            Support2 = "";
            Support3 = "";
            Support4 = "";
            Support5 = "";
            mSupportCompleted = false;
        }

        /// <summary>
        /// Copies the screen collection's lengths into the fields and builds the matching
        /// OH/SUPP/SPAN string from them, then parses and validates it. Support1 is set while
        /// mMassUpdate is still true, so its value is copied to Support2 to Support5. The later
        /// cases overwrite those the collection holds, and mMassUpdate is cleared only at the end.
        /// </summary>
        public void LoadEntryFields()
        {
            NumSupports = SpanSupportColl.SupportCount;
            UpEnabled = NumSupports < 5;
            UpImageSource = UpEnabled ? "up.png" : "up_disabled.png";
            DownEnabled = NumSupports > 2;
            DownImageSource = DownEnabled ? "down.png" : "down_disabled.png";

            string myEnterStrg = "";

            OH1 = mScreenViewModel.SpanSuppColl.OHA.Length.ToString();

            myEnterStrg = "OH=" + OH1 + ",";

            // ItemSupport and ItemSpan are indexed from 1, matching this loop.
            for (int s = 1; s <= mScreenViewModel.SpanSuppColl.SupportCount; s++)
            {
                switch (s)
                {
                    case 1:
                        Support1 = mScreenViewModel.SpanSuppColl.ItemSupport(s).Length.ToString();
                        break;
                    case 2:
                        Support2 = mScreenViewModel.SpanSuppColl.ItemSupport(s).Length.ToString();
                        break;
                    case 3:
                        Support3 = mScreenViewModel.SpanSuppColl.ItemSupport(s).Length.ToString();
                        Support3Visible = true;
                        break;
                    case 4:
                        Support4 = mScreenViewModel.SpanSuppColl.ItemSupport(s).Length.ToString();
                        Support4Visible = true;
                        break;
                    case 5:
                        Support5 = mScreenViewModel.SpanSuppColl.ItemSupport(s).Length.ToString();
                        Support5Visible = true;
                        break;
                }

                myEnterStrg += "SUPP=" + mScreenViewModel.SpanSuppColl.ItemSupport(s).Length.ToString() + ",";

                // Spans are one fewer than supports, so the last support adds no SPAN entry. Row
                // visibility is set directly here rather than through ToggleVisibility.
                if (s <= mScreenViewModel.SpanSuppColl.SpanCount)
                {
                    switch (s)
                    {
                        case 1:
                            Span1 = mScreenViewModel.SpanSuppColl.ItemSpan(s).Length.ToString();
                            break;
                        case 2:
                            Span2 = mScreenViewModel.SpanSuppColl.ItemSpan(s).Length.ToString();
                            Span2Visible = true;
                            break;
                        case 3:
                            Span3 = mScreenViewModel.SpanSuppColl.ItemSpan(s).Length.ToString();
                            Span3Visible = true;
                            break;
                        case 4:
                            Span4 = mScreenViewModel.SpanSuppColl.ItemSpan(s).Length.ToString();
                            Span4Visible = true;
                            break;
                    }

                    myEnterStrg += "SPAN=" + mScreenViewModel.SpanSuppColl.ItemSpan(s).Length.ToString() + ",";
                }

            }

            OH2 = mScreenViewModel.SpanSuppColl.OHB.Length.ToString();
            myEnterStrg += "OH=" + OH2;

            UpdateCollections(myEnterStrg);

            ValidateEntry();
            mMassUpdate = false;
        }
    }
}
