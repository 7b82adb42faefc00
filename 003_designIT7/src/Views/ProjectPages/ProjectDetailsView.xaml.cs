using static solsaFen.Members.calsavikCS_Members;

namespace designIT7.Views.ProjectPages;

public partial class ProjectDetailsView
{
    /// <summary>
    /// Used to notify the parent page that the view model has changed
    /// </summary>
    public EventHandler? ProjectDetailsChanged;

    /// <summary>
    /// Raised when an entry gains focus, so the host page can deselect the control that had focus
    /// before.
    /// </summary>
    public EventHandler? FocusChanged;

    /// <summary>
    /// The job being edited. Every change handler writes into it with the null-forgiving operator,
    /// so it must be assigned before any control can raise an event.
    /// </summary>
    solsaFen.Members.calsavikCS_Job? mProject;

    /// <summary>
    /// This view model works in conjunction with the parent's view model
    /// </summary>
    public designIT7.ViewModels.ProjectDetailsViewModel? ViewModel;

    /// <summary>
    /// A reference to the parents page
    /// </summary>
    private Microsoft.Maui.Controls.ContentPage? mThisParent;

    /// <summary>
    /// Constructor
    /// </summary>
    public ProjectDetailsView()
    {
        //Prepares all controls for use
        this.InitializeComponent();
    }

    public void ProjectDetailsViewInit(solsaFen.Members.calsavikCS_Job job, Page host)
    {
        mProject = job;
        mThisParent = host as ContentPage;
        ViewModel = new designIT7.ViewModels.ProjectDetailsViewModel(job);
        BindingContext = ViewModel;
        SetMandatoryFields();
    }

    /// <summary>
    /// Only New Zealand jobs are touched. For any other country the placeholders keep whatever they
    /// last had, including the XAML defaults. mProject must be set first, or the null-forgiving
    /// access throws NullReferenceException.
    /// </summary>
    public void SetMandatoryFields()
    {
        //Let's see if we have a New Zealand job so we can add the mandatory data
        if(this.mProject!.ProjectCountry == solsaFen.calsavikEnumCountry.eNZLD)
        {
            // This per-project flag decides the markings here, while the text handlers test the
            // global DITSettings.PrintProducer instead.
            if(mProject.PrintProducerStatement == true)
            {
                //NZ - Set the fields to familiarize us that the job is NZ and needs the data
                txtProjectFor.Placeholder = "Needed for Producer Statement";
                txtAddress1.Placeholder = "Needed for Producer Statement";

                txtProjectFor.PlaceholderColor = Colors.Red;
                txtAddress1.PlaceholderColor = Colors.Red;
                // The building authority field only gets the red colour here. Its placeholder text
                // is left as it was.
                cmbBuildingAuthority.PlaceholderColor = Colors.Red;
            }
            else
            {
                // Empty placeholders with black colour remove every producer statement hint when
                // the project does not print one.
                txtProjectFor.Placeholder = "";
                txtAddress1.Placeholder = "";
                this.cmbBuildingAuthority.Placeholder = "";

                this.txtProjectFor.PlaceholderColor = Colors.Black;
                this.txtAddress1.PlaceholderColor = Colors.Black;
                this.cmbBuildingAuthority.PlaceholderColor = Colors.Black;
            }
        }
    }

    /// <summary>
    /// Catch when the txt box has been selects so we can deselect the previous control
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void txt_Focused(object sender, EventArgs e)
    {
        //Let's fire the event
        FocusChanged?.Invoke(this, new EventArgs());
    }

    /// <summary>
    /// Set the project reference
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtProjectReference_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // PropertyChanged fires for every bindable property of the entry, so only Text changes are
        // copied to the job.
        if(e.PropertyName == "Text")
        {
            // If the control is null the job field becomes null rather than an empty string.
            mProject!.ProjectReference = txtProjectReference?.Text;
            this.PropertyHasChanged();
        }
    }

    /// <summary>
    /// Set the project postcode
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtProjectPostCode_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "Text")
        {
            mProject!.ProjectPostCode = txtProjectPostCode?.Text;
            this.PropertyHasChanged();
        }
    }

    /// <summary>
    /// Set the project name
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtProjectName_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "Text")
        {
            mProject!.ProjectName = txtProjectName?.Text;
            this.PropertyHasChanged();
        }
    }

    /// <summary>
    /// Set the project for field
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtProjectFor_TextChanged(object sender, Microsoft.Maui.Controls.TextChangedEventArgs e)
    {
        // TextChanged fires only for text edits, so no property name filter is needed. The value
        // is stored before the check so the job is updated even when the placeholder changes.
        mProject!.ProjectFor = txtProjectFor?.Text;
        { 
            //Let's test if the NZ required fields - Note that this only applies if we have producer printing on
            if(string.IsNullOrEmpty(txtProjectFor?.Text) && mProject.ProjectCountry == solsaFen.calsavikEnumCountry.eNZLD && designIT7.Helpers.DITSettings.PrintProducer == true)
            {
                // An empty owners field puts "Mandatory field" on the first address field, not on
                // the owners field. This check reads the global DITSettings.PrintProducer rather
                // than the project's own PrintProducerStatement flag.
                txtAddress1.Placeholder = "Mandatory field";
            }
        }
        // The parent is notified on every keystroke, whether or not the NZ check matched.
        this.PropertyHasChanged();
    }

    /// <summary>
    /// Set the project city field
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtProjectCity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "Text")
        {
            mProject!.ProjectCity = txtProjectCity?.Text;
            this.PropertyHasChanged();
        }
    }

    /// <summary>
    /// Set the building consent / building authority
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtBuildingAuthority_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "Text")
        {
            mProject!.BuildingAuthority = cmbBuildingAuthority?.Text;
            //Let's test if the NZ required fields - Note that this only applies if we have producer printing on
            if(string.IsNullOrEmpty(txtAddress1?.Text) && mProject.ProjectCountry == solsaFen.calsavikEnumCountry.eNZLD && designIT7.Helpers.DITSettings.PrintProducer == true)
            {
                // The authority placeholder depends on whether the first address line is empty,
                // not on the authority text itself.
                cmbBuildingAuthority!.Placeholder = "Mandatory field";
            }
            this.PropertyHasChanged();
        }
    }

    /// <summary>
    /// Addres field
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtAddress2_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "Text")
        {
            mProject!.ProjectAddress2 = txtAddress2?.Text;
            this.PropertyHasChanged();
        }
    }

    /// <summary>
    /// Address field
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtAddress1_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "Text")
        {
            mProject!.ProjectAddress1 = txtAddress1?.Text;
            //Let's test if the NZ required fields - Note that this only applies if we have producer printing on
            if(string.IsNullOrEmpty(txtAddress1?.Text) && mProject.ProjectCountry == solsaFen.calsavikEnumCountry.eNZLD && designIT7.Helpers.DITSettings.PrintProducer == true)
            {
                // The placeholder is set when the field empties but is never reset here. It only
                // shows while the field is empty.
                this.txtAddress1!.Placeholder = "Mandatory field";
            }
            this.PropertyHasChanged();
        }
    }

    /// <summary>
    /// Indicates that a value on the page has changed
    /// </summary>
    private void PropertyHasChanged()
    {
        //Let's fire the event to tell the parent we have a change
        this.ProjectDetailsChanged?.Invoke(this, new EventArgs());
    }

    public void Refresh()
    {
    }

    private void txtProjectReference_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Unlike the PropertyChanged handler for the same field, this writes the reference without
        // raising ProjectDetailsChanged.
        mProject!.ProjectReference = e.NewTextValue;
    }
}
