/*
 * Manages the treatment choices and length entries for one member detail. GetTreatments fills
 * Treatments from the durabilities of the product behind either the non-design reference or the
 * design reference. AddMemberQuantity parses the entry fields into a new quantity and writes a
 * copy of the whole list back to whichever references exist. RefreshQuantities rebuilds the list
 * from those references and recomputes the total. Quantities is the working list; the references'
 * lists are replaced on add but edited in place by RemoveQuantity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using designIT7.Models;
using designIT7.Helpers;
using Microsoft.Maui.Controls;
using solsaFen.Members;

namespace designIT7.ViewModels
{
    public class MemberDetailItemViewModel : BaseViewModel
    {
        calsavikCS_MemberQuantity _quantity;
        public ObservableRangeCollection<string> Treatments { get; set; }
        public ObservableRangeCollection<calsavikCS_MemberQuantity> Quantities { get; set; }
        public MemberDetailItemViewModel()
        {            
            Quantities = new ObservableRangeCollection<calsavikCS_MemberQuantity>();
        }
        public void GetTreatments(MemberDetail member, bool NonDesign)
        {
            // Each call assigns a new collection. The auto-property raises no change notice, so
            // only bindings that read Treatments after this call see the new instance.
            Treatments = new ObservableRangeCollection<string>();
            ObservableRangeCollection<string> tmpTreatments = new ObservableRangeCollection<string>();

            // When NonDesign is true, RefForNonMem is used; otherwise ReferenceMember is used.
            // Whichever one is chosen must not be null.
            if (NonDesign == true)
            {
                foreach (string durability in member.RefForNonMem.ProductAndSection().Product.Durabilities)
                {
                    tmpTreatments.Add(durability);
                }
                Treatments.AddRange(tmpTreatments, System.Collections.Specialized.NotifyCollectionChangedAction.Add);
                return;
            }
            foreach (string durability in member.ReferenceMember.ProductAndSection().Product.Durabilities)
            {
                tmpTreatments.Add(durability);
            }
            Treatments.AddRange(tmpTreatments, System.Collections.Specialized.NotifyCollectionChangedAction.Add);
        }
        public void AddMemberQuantity(MemberDetail member)
        {
            calsavikCS_MemberQuantity quant = new calsavikCS_MemberQuantity();            
            // A failed TryParse leaves 0, so blank or non-numeric entries still add a quantity.
            // For example, EntryNum "3" and EntryLength "abc" give NumberOff 3 and Length 0.
            // Parsing follows the current culture.
            int.TryParse(EntryNum, out int parsenum);
            double.TryParse(EntryLength, out double parselen);
            quant.NumberOff = parsenum;
            quant.Treatment = Treatment;
            quant.Length = parselen;
            Quantities.Add(quant);
            // Each non-null reference gets its own new list from ToList. Later edits to Quantities
            // do not reach that list until the next add replaces it.
            if (member.ReferenceMember != null)
            {
                member.ReferenceMember.Quantities = Quantities.ToList();
            }
            if (member.RefForNonMem != null)
            {
                member.RefForNonMem.Quantities = Quantities.ToList();
            }

        }
        private string mEntryNum;
        public string EntryNum
        {
            get => mEntryNum;
            set { SetProperty(ref mEntryNum, value); }
        }
        private string mEntryLength;
        public string EntryLength
        {
            get => mEntryLength;
            set { SetProperty(ref mEntryLength, value); }
        }
        private string mTreatment;
        public string Treatment
        {
            get => mTreatment;
            set { SetProperty(ref mTreatment, value); }
        }
        private string mTotal;
        public string Total
        {
            get => mTotal;
            set { SetProperty(ref mTotal, value); }
        }
        public Command<calsavikCS_MemberQuantity> RemoveCommand
        {
            // A new Command is built on every read. It removes the item only from Quantities,
            // leaving the member's reference lists untouched, unlike RemoveQuantity.
            get { return new Command<calsavikCS_MemberQuantity>((quant) => { Quantities.Remove(quant); }); }
        }
        

        /// <summary>
        /// Sums LinealMeters over all quantities, rounds the sum to 2 places, and sets the Total
        /// text. For example, 1.25 + 2.004 = 3.254 becomes 3.25 and "Total: 3.25 m"; the number is
        /// formatted with the current culture.
        /// </summary>
        public double CalculateTotal()
        {
            double total = 0;
            foreach (var quan in Quantities)
            {
                total += quan.LinealMeters;
            }
            total = Math.Round(total, 2);
            Total = "Total: " + total.ToString() + " m";
            return total;
        }

        /// <summary>
        /// ReferenceMember's list is appended first and RefForNonMem's second, so a member with
        /// both references shows both lists joined. Inside this method, Total names the ref
        /// parameter, which receives the rounded sum; the Total text property is still set by
        /// CalculateTotal.
        /// </summary>
        public ObservableRangeCollection<calsavikCS_MemberQuantity> RefreshQuantities(MemberDetail member, ref double Total)
        {
            Quantities.Clear();
            ObservableRangeCollection<calsavikCS_MemberQuantity> tempq = new ObservableRangeCollection<calsavikCS_MemberQuantity>();
            if (member.ReferenceMember != null)
            {
                if (member.ReferenceMember.Quantities != null)
                {
                    foreach (var quan in member.ReferenceMember.Quantities)
                    {
                        tempq.Add(quan);
                    }
                    Quantities.AddRange(tempq, System.Collections.Specialized.NotifyCollectionChangedAction.Add);
                }
            }
            ObservableRangeCollection<calsavikCS_MemberQuantity> tempq2 = new ObservableRangeCollection<calsavikCS_MemberQuantity>();
            if (member.RefForNonMem != null)
            {
                if (member.RefForNonMem.Quantities != null)
                {
                    foreach (var quan in member.RefForNonMem.Quantities)
                    {
                        tempq2.Add(quan);
                    }
                    Quantities.AddRange(tempq2, System.Collections.Specialized.NotifyCollectionChangedAction.Add);
                }
            }

            Total = CalculateTotal();
            return Quantities;
        }

        public List<calsavikCS_MemberQuantity> GetQuantities()
        {
            // Returns a separate list that holds the same quantity objects, so reordering it does
            // not touch Quantities.
            List<calsavikCS_MemberQuantity> returnList = new List<calsavikCS_MemberQuantity>(Quantities.ToList());


            return returnList;
        }

        /// <summary>
        /// Removes the item from Quantities and, in place, from each non-null reference's list. A
        /// reference whose Quantities is null throws here.
        /// </summary>
        public void RemoveQuantity(calsavikCS_MemberQuantity quan, MemberDetail member)
        {
            Quantities.Remove(quan);
            if (member.ReferenceMember != null)
            {
                member.ReferenceMember.Quantities.Remove(quan);
            }
            if (member.RefForNonMem != null)
            {
                member.RefForNonMem.Quantities.Remove(quan);
            }
        }
    }
}
