/*
 * Exposes a job to project detail bindings through TheProject, which raises change notification
 * when replaced. It also offers the building authority names from Globals as a list loaded once at
 * construction.
 */
using solsaFen;
using solsaFen.Members;
using Microsoft.Maui.Controls.Xaml;
using CommunityToolkit.Mvvm.ComponentModel;

using designIT7.Helpers;

namespace designIT7.ViewModels
{
    public  class ProjectDetailsViewModel : BaseViewModel
    {
        private calsavikCS_Job mDesignITProject;
        public ObservableRangeCollection<string> BuildingAuthorities { get; set; }

        public ProjectDetailsViewModel(calsavikCS_Job inProject)
        {
            mDesignITProject = inProject;
            BuildingAuthorities = new ObservableRangeCollection<string>(Globals.GetBuildingAuthorities());
        }

        public calsavikCS_Job TheProject
        {
            get { return mDesignITProject; }
            set
            {
                SetProperty(ref mDesignITProject, value);
            }
        }



    }
}
