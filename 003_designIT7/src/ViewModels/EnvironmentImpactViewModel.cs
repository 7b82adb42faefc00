/*
 * Builds the material list for an environmental-impact view of the current job. The constructor
 * fills Products with a fixed subset of the analysis products and Brackets with every analysis
 * bracket, and choosing a Product refills Sizes and selects its first size. RefreshList gathers
 * designed members, non-designed members, non-designed brackets and any missing outrigger members
 * from Globals.CurrentJobElement.CurrentJob into Designs, and can add outrigger members to that
 * job as it goes. RemoveMem edits the job's non-designed lists while RemoveCommand edits only
 * Designs, and UpdateTotal and GetQuantities set Number on entries in place.
 */
using CALSAVIKHelpers;
using solsaFen;
using solsaFen.Members;
using CommunityToolkit.Mvvm.DependencyInjection;
using designIT7.Helpers;
using designIT7.Models;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using System.Collections.Generic;
using System.ComponentModel;

using Microsoft.Maui.Storage;
using Microsoft.VisualBasic;

namespace designIT7.ViewModels
{
    public class EnvironmentImpactViewModel : BaseViewModel
    {
        // A list of designed members to be updated
        public ObservableRangeCollection<MemberDetail> mDesigns;
        public EventHandler PerformRefresh;

        public ObservableRangeCollection<calsavikCS_Product> Products { get; set; }
        public ObservableRangeCollection<calsavikCS_Section> Sizes { get; set; }
        public ObservableRangeCollection<calsavikCS_Bracket> Brackets { get; set; }

        /// <summary>
        /// The view binds to Designs; RefreshList refills this same collection with ReplaceRange
        /// rather than assigning a new one, so existing bindings stay attached.
        /// </summary>
        public ObservableRangeCollection<MemberDetail> Designs
        {
            get { return mDesigns; }
            set { SetProperty(ref mDesigns, value, "Designs"); }
        }

        private calsavikCS_Bracket mBraket;
        private calsavikCS_Product mProduct;
        private calsavikCS_Section mSize;

        public EnvironmentImpactViewModel()
        {
            // List of MemberDetail objects to be fed to the list collection view
            Designs = new ObservableRangeCollection<MemberDetail>();
            Products = new ObservableRangeCollection<calsavikCS_Product>();
            Sizes = new ObservableRangeCollection<calsavikCS_Section>();
            Brackets = new ObservableRangeCollection<calsavikCS_Bracket>();


            // Populate the list of products taht should be able to be added
            foreach (calsavikCS_Product pr in Globals.CurrentJobElement.CurrentAnalysis.ProductCollection)
            {
                // Upper-casing the description makes the match case-insensitive, so "HySpan" and
                // "hyspan" both pass; any product outside these six names is left out of Products.
                string p = pr.ProductDescription.ToUpper();
                if (p == "HYSPAN" || p == "HYJOIST" || p == "HYCHORD" || p == "HY90" || p == "HYONE" || p == "SG8")
                {
                    Products.Add(pr);
                }
            }

            // Populate the list of brackets that should be able to be added
            foreach (calsavikCS_Bracket b in Globals.CurrentJobElement.CurrentAnalysis.BracketCollection)
            {
                // Every bracket in the current analysis is offered, with no filter.
                Brackets.Add(b);
            }

        }

        public calsavikCS_Bracket Bracket
        {
            get { return mBraket; }
            set { SetProperty(ref mBraket, value, "Bracket"); }
        }

        public calsavikCS_Product Product
        {
            get { return mProduct; }
            set
            {
                SetProperty(ref mProduct, value, "Product");
                // The product is stored first, then Sizes is rebuilt from its FullSizeList and the
                // first entry is selected, so value must not be null and must have at least one
                // size or reading Sizes[0] throws.
                ObservableRangeCollection<calsavikCS_Section> ss = new ObservableRangeCollection<calsavikCS_Section>();
                foreach (calsavikCS_Section se in value.FullSizeList)
                {
                    ss.Add(se);
                }
                Sizes.ReplaceRange(ss);
                Size = Sizes[0];
            }
        }

        /// <summary>
        /// Refills Sizes from the given product as the Product setter does, but leaves Product and
        /// Size unchanged.
        /// </summary>
        public void getSizes(calsavikCS_Product prdct)
        {
            ObservableRangeCollection<calsavikCS_Section> ss = new ObservableRangeCollection<calsavikCS_Section>();

            foreach (calsavikCS_Section se in prdct.FullSizeList)
            {
                ss.Add(se);
            }
            Sizes.ReplaceRange(ss);
        }

        public calsavikCS_Section Size
        {
            get { return mSize; }
            set { SetProperty(ref mSize, value, "Size"); }
        }
        /// <summary>
        /// Loops through the current job and generates a list of MemberDetail objects from all
        /// the designed and non-designed members and brackets.
        /// </summary>
        public ObservableRangeCollection<MemberDetail> RefreshList()
        {
            // Initialise and empty list
            ObservableRangeCollection<MemberDetail> mds = new ObservableRangeCollection<MemberDetail>();

            // loop through members likely to be in every job but we have checked
            if (Globals.CurrentJobElement.CurrentJob != null)
            {
                // Entries go in a fixed order: designed members, then non-designed members, then
                // non-designed brackets, then outriggers.
                foreach (calsavikCS_MemberBase m in Globals.CurrentJobElement.CurrentJob.Members)
                {
                    mds.Add(new MemberDetail(m));
                }
            }

            // This and the check below skip the extra members and brackets when no job is loaded.
            if (Globals.CurrentJobElement.CurrentJob != null && Globals.CurrentJobElement.CurrentJob.NonDesignedMembers != null)
            {
                foreach (calsavikCS_Member n in Globals.CurrentJobElement.CurrentJob.NonDesignedMembers)
                {
                    mds.Add(new MemberDetail(n));
                }
            }

            if (Globals.CurrentJobElement.CurrentJob != null && Globals.CurrentJobElement.CurrentJob.NonDesignedBrackets != null)
            {
                foreach (KeyValuePair<string, int> k in Globals.CurrentJobElement.CurrentJob.NonDesignedBrackets)
                {
                    // Each bracket entry is built from its dictionary key and count; RemoveMem
                    // later finds it again by matching Description to that key.
                    mds.Add(new MemberDetail(k.Key, k.Value ));
                }
            }

            // add in the outrigger if it does not exist in the list
            if (Globals.CurrentJobElement.CurrentJob != null)
            {
                // Second pass over the designed members: each calculator member with an outrigger
                // gets a matching non-designed member unless one already exists.
                foreach (calsavikCS_MemberBase m in Globals.CurrentJobElement.CurrentJob.Members)
                {
                    // Only applies to the calculator and the highlighted members
                    if (m is calsavikCS_MemberCalculator)
                    {
                        calsavikCS_MemberCalculator mc = (calsavikCS_MemberCalculator)m;
                        calsavikCS_ProductAndSection pscs = null;
                        // The outrigger's product and section are cloned from OHA when it has an
                        // outrigger, otherwise from OHB, so OHA wins when both have one.
                        if (mc.ScenarioDesign.SpanSupportList.HasAnOutrigger)
                        {
                            if (mc.ScenarioDesign.SpanSupportList.OHA != null && mc.ScenarioDesign.SpanSupportList.OHA.Outrigger != null)
                            {
                                pscs = mc.ScenarioDesign.SpanSupportList.OHA.Outrigger.ProdSect.Clone();
                            }
                            else if (mc.ScenarioDesign.SpanSupportList.OHB != null && mc.ScenarioDesign.SpanSupportList.OHB.Outrigger != null)
                            {
                                pscs = mc.ScenarioDesign.SpanSupportList.OHB.Outrigger.ProdSect.Clone();
                            }
                            // then add it
                            bool bMatch = false;
                            if (Globals.CurrentJobElement.CurrentJob.NonDesignedMembers != null)
                            {
                                foreach (calsavikCS_Member mem in Globals.CurrentJobElement.CurrentJob.NonDesignedMembers)
                                {
                                    // A match needs both the product description and the section
                                    // display name of an existing non-designed member to equal the
                                    // outrigger product and section names held on the span support
                                    // list.
                                    if (mem.ProductAndSection().Product.ProductDescription == mc.ScenarioDesign.SpanSupportList.OutriggerProduct
                                        && mem.ProductAndSection().Section.DisplayName == mc.ScenarioDesign.SpanSupportList.OutriggerSection)
                                    {
                                        bMatch = true;
                                        break;
                                    }
                                }
                            }
                            if (!bMatch)
                            {
                                // If there are no members yet create the list
                                if (Globals.CurrentJobElement.CurrentJob.NonDesignedMembers == null)
                                {
                                    // The list is created on first use so the new outrigger member
                                    // is stored on the job itself, not only in this view's list.
                                    Globals.CurrentJobElement.CurrentJob.NonDesignedMembers=new List<calsavikCS_Member>();
                                }
                                calsavikCS_Member chhm = new calsavikCS_Member(Globals.CurrentJobElement.CurrentJob.ProjectCountry, pscs);
                                Globals.CurrentJobElement.CurrentJob.NonDesignedMembers.Add(chhm);
                                MemberDetail md = new MemberDetail(chhm);
                                mds.Add(md);
                            }
                        }
                    }
                }
            }
            // then replace that full list with anything new in the list 
            Designs.ReplaceRange(mds);

            // Returns the Designs collection itself, now holding the rebuilt entries.
            return Designs;
        }



        /// <summary>
        /// Sets Number to 100 on every entry of the given collection, whatever it held before.
        /// </summary>
        public void GetQuantities(ObservableRangeCollection<MemberDetail> membrs)
        {
            foreach (MemberDetail md in membrs)
            {
                md.Number =100;
            }
        }

        /// <summary>
        /// Removes the entry's source from the current job, not from Designs: a non-designed member
        /// is removed from NonDesignedMembers, a bracket entry removes the key equal to its
        /// Description from NonDesignedBrackets, and an entry with a ReferenceMember is left as it
        /// is.
        /// </summary>
        public void RemoveMem(MemberDetail dele)
        {
            // Find the original non-designed member or bracket and delete it
            if (dele.ReferenceMember == null)
            {
                // Then this must be a nondesigned member
                if (dele.RefForNonMem != null)
                {
                    Globals.CurrentJobElement.CurrentJob.NonDesignedMembers.Remove(dele.RefForNonMem);
                }
                else
                {
                    foreach (KeyValuePair<string, int> k in Globals.CurrentJobElement.CurrentJob.NonDesignedBrackets)
                    {
                        if (k.Key == dele.Description)
                        {
                            Globals.CurrentJobElement.CurrentJob.NonDesignedBrackets.Remove(k.Key);
                        }
                    }
                }
            }
        }

        public void UpdateTotal(MemberDetail member, double total, bool loading)
        {
            // Only the entry that is the same object as member gets total as its Number, and only
            // when it has a RefForNonMem or a ReferenceMember; loading is not read.
            for (int j = 0; j < Designs.Count(); j++)
            {
                if (Designs[j].RefForNonMem != null | Designs[j].ReferenceMember != null)
                {
                    if (Designs[j].RefForNonMem != null)
                    {
                        if (Designs[j] == member)
                        {
                            Designs[j].Number =total;
                        }
                    }
                    else
                    {
                        if (Designs[j] == member)
                        {
                            Designs[j].Number = total; ;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each get builds a new command; running it removes the entry from Designs only, so the
        /// job keeps the member or bracket until RemoveMem is called.
        /// </summary>
        public Command<MemberDetail> RemoveCommand
        {
            get
            {
                return new Command<MemberDetail>(
                    mem => Designs.Remove(mem));
            }
        }

    }
}
