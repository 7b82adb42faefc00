/*
 * Lists a project's members for display and passes member selection on to the view. LoadItems
 * copies the job's members into Items, and DeleteMember removes a member from the job's own list.
 * The ViewMember command raises ItemDetailSelected with the chosen member.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using designIT7.Views;
using Microsoft.Maui.Graphics;
using solsaFen.Members;
using solsaFen;

using designIT7.Helpers;

namespace designIT7.ViewModels
{
	public class ProjectMembersViewModel : BaseViewModel
    {
		public ObservableRangeCollection<calsavikCS_MemberBase> Items { get; set; }
        private calsavikCS_Job mProject;
        public bool IsBusy;
        private Command mViewMember;
       

        public ProjectMembersViewModel(calsavikCS_Job inProject) 
        {
			Items = new ObservableRangeCollection<calsavikCS_MemberBase>();
            mProject = inProject;
        }

        public void LoadItems()
        {
            try
            {

                // Members are gathered into a separate collection and handed to ReplaceRange in
                // one call. Bound lists then get a single batched update instead of one per
                // member.
                IsBusy = true;
                ObservableRangeCollection<calsavikCS_MemberBase> mySpecifications = new ObservableRangeCollection<calsavikCS_MemberBase>();


                Items.Clear();
                foreach (calsavikCS_MemberBase membersitem in mProject.Members)
                {

                    {
                        mySpecifications.Add(membersitem);
                    }


                }

                Items.ReplaceRange(mySpecifications);
                IsBusy = false;

            }
            catch (Exception ex)
            {

                Globals.HandleException(ex, "Error");

            }
           
		}

        /// <summary>
        /// Removes the member only from the job's Members. Items is not touched, so the displayed
        /// list changes only after LoadItems runs again.
        /// </summary>
        public void DeleteMember(calsavikCS_MemberBase member)
        {
            mProject.Members.Remove(member);
        }

        public Command ViewMember
        {
            get
            {
                // The command parameter is the member bound to the tapped item. A handler must be
                // attached to ItemDetailSelected before this runs, because the delegate is invoked
                // directly.
                return mViewMember ?? (mViewMember = new Command<calsavikCS_MemberBase>((taskobject) =>
                    {
                        ItemDetailSelected.Invoke(this, taskobject);
                        
                    }

                ));
            }
        }

         

        public EventHandler<EventArgs<calsavikCS_MemberBase>> ItemDetailSelected;




    }
}
