/*
 * Backs the list of member designs in Globals.CurrentJobElement.CurrentJob. ReloadDesigns copies
 * the job's members into Designs and sets each member's up and down arrow visibility from its
 * position. The move commands reorder the job's Members directly and then invoke the owner's
 * PerformRefresh handler, so Designs itself changes only on the next reload. The open and remove
 * commands just pass the member to the OpenDesign and RemoveDesign handlers. ValidateMemberCode
 * flags members that share a code, and the expand/contract image and text follow the job's
 * MemberListIsExpanded flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using designIT7.Helpers;
using solsaFen;
using Microsoft.Maui.Controls;
using designIT7.Models;
using galriTia;

namespace designIT7.ViewModels
{
    public class MemberListViewModel : BaseViewModel
    {
        /// <summary>
        /// These are cached lazily by the command properties, so each property returns the same
        /// instance on every read.
        /// </summary>
        Command mOpenDesign;
        Command mRemoveDesign;
        Command mViewMember;
        Command mMoveUp;
        Command mMoveDown;

        /// <summary>
        /// Public delegate fields set by the owner. The commands invoke them without a null check,
        /// so they must be assigned before any command runs.
        /// </summary>
        public EventHandler<solsaFen.Members.calsavikCS_MemberBase> OpenDesign;
        public EventHandler<solsaFen.Members.calsavikCS_MemberBase> RemoveDesign;
        public EventHandler<solsaFen.Members.calsavikCS_MemberBase> ViewMember;
        ObservableRangeCollection<solsaFen.Members.calsavikCS_MemberBase> mDesigns;
        /// <summary>
        /// The member that MemberViewed last marked as selected; it lets a second view of the same
        /// member clear the selection.
        /// </summary>
        private solsaFen.Members.calsavikCS_MemberBase mLastViewedMember;

        /// <summary>
        /// The view argument is not kept. Only the refresh handler is stored, and only after the
        /// parameterless constructor has run.
        /// </summary>
        public MemberListViewModel(object view, EventHandler performRefresh) : this()
        {
            PerformRefresh = performRefresh;
        }

        public MemberListViewModel()
        {
            Designs = new ObservableRangeCollection<solsaFen.Members.calsavikCS_MemberBase>();
            UseFastMenu = Helpers.DITSettings.UseFastMenu;
            // This passes false because PerformRefresh is still null during construction, so
            // invoking it would throw.
            UpdateExpandImage(false);
        }
        /// <summary>
        /// Shows "contract.png" and "Less detail" only when a job exists and its list is expanded;
        /// otherwise it shows the expand state. By default it then invokes the refresh handler.
        /// </summary>
        public void UpdateExpandImage(bool dorefresh = true)
        {
            if (Globals.CurrentJobElement.CurrentJob != null)
            {
                if (Globals.CurrentJobElement.CurrentJob.MemberListIsExpanded == true)
                { 
                    ExpandContractImage = "contract.png";
                    ExpandContractText = "Less detail";
                }
                else
                { 
                    ExpandContractImage = "expand.png";
                    ExpandContractText = "More detail";                    
                }
            }
            else
            {
                ExpandContractImage = "expand.png";
                ExpandContractText = "More detail";
            }
            if (dorefresh == true) { PerformRefresh(this, new EventArgs()); }
        }
        /// <summary>
        /// Viewing the member that was last viewed clears every selection and resets
        /// mLastViewedMember to null, so repeated views toggle. For example, viewing A selects A,
        /// viewing A again selects nothing, and a third view selects A again. A member not in
        /// Designs clears every selection.
        /// </summary>
        private void MemberViewed(solsaFen.Members.calsavikCS_MemberBase member)
        {
            try
            {
                bool hitlast = false;
                foreach (solsaFen.Members.calsavikCS_MemberBase loopmember in Designs)
                {
                    if (loopmember == member && loopmember != mLastViewedMember)
                    {
                        loopmember.Selected = true;
                        hitlast = true;
                    }
                    else
                    {
                        loopmember.Selected = false;
                    }
                }
                if (hitlast == true) { mLastViewedMember = member; }
                else { mLastViewedMember = null; }
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "MemberViewed");
            }
        }
        public void ReloadDesigns()
        {
            try
            {
                IsBusy = true;
                if (Globals.CurrentJobElement.CurrentJob != null)
                {
                    ObservableRangeCollection<solsaFen.Members.calsavikCS_MemberBase> tmpMembers = new ObservableRangeCollection<solsaFen.Members.calsavikCS_MemberBase>();
                    int i = 0;
                    foreach (solsaFen.Members.calsavikCS_MemberBase member in Globals.CurrentJobElement.CurrentJob.Members)
                    {
                        i += 1;
                        member.UpVisible = false;
                        member.DownVisible = false;
                        // The first member gets no up arrow and the last gets no down arrow. With
                        // 3 members, the 1st shows down only, the 2nd shows both, and the 3rd
                        // shows up only; a single member shows neither.
                        if (i > 1) { member.UpVisible = true; }
                        if (i < Globals.CurrentJobElement.CurrentJob.Members.Count) { member.DownVisible = true; }
                        tmpMembers.Add(member);
                    }
                    // Replaces the list in one update. With no current job, Designs keeps its old
                    // contents.
                    Designs.ReplaceRange(tmpMembers);
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "ReloadDesigns");
            }
        }
        public ObservableRangeCollection<solsaFen.Members.calsavikCS_MemberBase> Designs
        {
            get { return mDesigns; }
            set { SetProperty(ref mDesigns, value); }
        }
        public EventHandler PerformRefresh;
        private bool mMemberListIsExpanded;
        public bool MemberListIsExpanded
        {
            get { return mMemberListIsExpanded; }
            set
            {
                SetProperty(ref mMemberListIsExpanded, value);
            }
        }
        private bool mUpVisible;
        public bool UpVisible
        {
            get { return mUpVisible; }
            set { SetProperty(ref mUpVisible, value); }
        }

        /// <summary>
        /// Computed on each read with no change notice of its own. It is true only when a job
        /// exists and has at least one member.
        /// </summary>
        public bool ShowExpandContract
        {
            get { return Globals.CurrentJobElement.CurrentJob != null && Globals.CurrentJobElement.CurrentJob.Members.Count > 0; }
        }
        private string mExpandContractImage;
        public string ExpandContractImage
        {
            get { return mExpandContractImage; }
            set { SetProperty(ref mExpandContractImage, value); }
        }
        public string mExpandContractText;
        public string ExpandContractText
        {
            get { return mExpandContractText; }
            set { SetProperty(ref mExpandContractText, value); }
        }
        public Command MoveUpCommand
        {
            get
            {
                // Finds the member's index i in the job's Members by reference, removes it, and
                // reinserts it at i - 1. For example, moving C (index 2) in [A,B,C] gives [A,C,B].
                // The first member must not be passed, since index -1 is out of range;
                // ReloadDesigns hides its up arrow.
                return mMoveUp ?? (mMoveUp = new Command<solsaFen.Members.calsavikCS_MemberBase>((solsaFen.Members.calsavikCS_MemberBase taskobject) =>
                {
                    solsaFen.Members.calsavikCS_MemberBase movemember = (solsaFen.Members.calsavikCS_MemberBase)taskobject;
                    int i = 0;
                    foreach (solsaFen.Members.calsavikCS_MemberBase member in Globals.CurrentJobElement.CurrentJob.Members)
                    {
                        if (member == movemember) { break; }
                        i += 1;
                    }
                    Globals.CurrentJobElement.CurrentJob.Members.Remove(movemember);
                    Globals.CurrentJobElement.CurrentJob.Members.Insert(i - 1, movemember);
                    PerformRefresh(this, new System.EventArgs());
                }));
            }
        }
        public Command MoveDownCommand
        {
            get
            {
                // After the member is removed, reinserting it at i + 1 moves it one place later.
                // For example, moving A (index 0) in [A,B,C] gives [B,C] after removal, then
                // [B,A,C]. For the last member, i + 1 is beyond the shortened list, and
                // ReloadDesigns hides that member's down arrow.
                return mMoveDown ?? (mMoveDown = new Command<solsaFen.Members.calsavikCS_MemberBase>((solsaFen.Members.calsavikCS_MemberBase taskobject) =>
                {
                    solsaFen.Members.calsavikCS_MemberBase movemember = (solsaFen.Members.calsavikCS_MemberBase)taskobject;
                    int i = 0;
                    foreach (solsaFen.Members.calsavikCS_MemberBase member in Globals.CurrentJobElement.CurrentJob.Members)
                    {
                        if (member == movemember) { break; }
                        i += 1;
                    }
                    Globals.CurrentJobElement.CurrentJob.Members.Remove(movemember);
                    Globals.CurrentJobElement.CurrentJob.Members.Insert(i + 1, movemember);
                    PerformRefresh(this, new System.EventArgs());
                }));
            }
        }

        public Command OpenDesignCommand
        {
            get
            {
                // Only passes the member to OpenDesign; the handler decides what opening means.
                return mOpenDesign ?? (mOpenDesign = new Command<solsaFen.Members.calsavikCS_MemberBase>((solsaFen.Members.calsavikCS_MemberBase taskobject) => {
                    solsaFen.Members.calsavikCS_MemberBase member = (solsaFen.Members.calsavikCS_MemberBase)taskobject;
                    OpenDesign(this, member);
                }));
            }
        }
        public Command RemoveDesignCommand
        {
            get
            {
                // Likewise only passes the member to RemoveDesign; nothing is removed here.
                return mRemoveDesign ?? (mRemoveDesign = new Command<solsaFen.Members.calsavikCS_MemberBase>((solsaFen.Members.calsavikCS_MemberBase taskobject) => {
                    solsaFen.Members.calsavikCS_MemberBase member = (solsaFen.Members.calsavikCS_MemberBase)taskobject;
                    RemoveDesign(this, member);
                }));
            }
        }

        private bool mUseFastMenu;
        public bool UseFastMenu
        {
            get { return mUseFastMenu; }
            // Every assignment updates the shared settings and saves at once, including the
            // constructor's assignment of the stored value.
            set
            {
                SetProperty(ref mUseFastMenu, value);
                Helpers.DITSettings.UseFastMenu = mUseFastMenu;
                Helpers.DITSettings.SaveUseFastMenu(mUseFastMenu);
            }
        }

        /// <summary>
        /// First clears every DuplicateMember flag while noting whether any was set, so stale marks
        /// from earlier runs go away. It then compares every pair i &lt; j by MemberCode and flags
        /// both members of a match. It refreshes if a flag existed before or was set now, so
        /// removing the last duplicate also redraws. For example, the codes B1, B2, B1 flag the
        /// first and third members.
        /// </summary>
        public void ValidateMemberCode()
        {
            bool foundsomething = false;
            foreach (solsaFen.Members.calsavikCS_MemberBase member in mDesigns)
            {
                if (member.DuplicateMember == true)
                { foundsomething = true; }
                member.DuplicateMember = false;                
            }
            solsaFen.Members.calsavikCS_MemberBase member1, member2;
            // With n members this makes n(n-1)/2 comparisons; with 0 or 1 members it makes none.
            for (int i = 0; i <= mDesigns.Count - 2; i++)
            {
                member1 = mDesigns[i];
                for (int j = i+1; j <= mDesigns.Count - 1; j++) 
                {
                    member2 = mDesigns[j];
                    if (member1.MemberCode == member2.MemberCode)
                    {
                        member1.DuplicateMember = true;
                        member2.DuplicateMember = true;
                        foundsomething = true;
                    }
                }
            }
            if (foundsomething == true) { PerformRefresh(this, new System.EventArgs()); }
        }
    }
}
