/*
 * Holds the general settings for one project. The constructor keeps the job, copies the
 * nominate-codes flag and the roof pitch from the shared settings helper, then calls Refresh.
 * Refresh shows product selection only when the job's country is Australia, so a later change to
 * the job's country shows up only after Refresh is called again.
 */
namespace designIT7.ViewModels
{
    public class GeneralSettingsViewModel : BaseViewModel
    {
        solsaFen.Members.calsavikCS_Job mDesignITProject;
        private bool mProdSelectionVisible;
        public GeneralSettingsViewModel(solsaFen.Members.calsavikCS_Job designITProject)
        {
            mDesignITProject = designITProject;
            // These values are copied once; setting the properties later changes only this view
            // model, because their setters do not write back to the settings helper.
            NominateCodes = Helpers.DITSettings.NominateCodes;
            RoofPitch = Helpers.DITSettings.RoofPitch;
            Refresh();
        }
        public void Refresh()
        {
            ProdSelectionVisible = mDesignITProject.ProjectCountry == solsaFen.calsavikEnumCountry.Australia;
        }
        public bool ProdSelectionVisible
        {
            get { return mProdSelectionVisible; }
            set { SetProperty(ref mProdSelectionVisible, value); }
        }
        private bool mNominateCodes;
        public bool NominateCodes
        {
            get { return mNominateCodes; }
            set { SetProperty(ref mNominateCodes, value); }
        }
        private string mRoofPitch;
        public string RoofPitch
        {
            get { return mRoofPitch; }
            set { SetProperty(ref mRoofPitch, value); }
        }
    }
}
