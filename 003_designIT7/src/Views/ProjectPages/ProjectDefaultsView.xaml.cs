using designIT7.ViewModels;
using solsaFen.Members;

namespace designIT7.Views.ProjectPages;

/// <summary>
/// Country, region, wind, snow, supplier and print defaults of a job (or of the settings).
/// </summary>
public partial class ProjectDefaultsView : ContentView
{
	public ProjectDefaultsViewModel viewmodel { get; set; }

	public ProjectDefaultsView()
	{
		InitializeComponent();
	}

	public void ProjectDefaultsViewInit(calsavikCS_Job job, Page host, bool isSettings)
	{
		viewmodel = new ProjectDefaultsViewModel(job, isSettings);
		BindingContext = viewmodel;
	}

	public void SetEnabled(bool enabled)
	{
		mGrid.IsEnabled = enabled;
	}
}
