/*
 * Drives a phone page that creates, opens, saves, emails and closes the project held in
 * Globals.CurrentJobElement. The page starts on the start panel (mainAbs) and switches to the
 * details panel (mDetails) once a project is created, opened or already open. LoadControls then
 * builds the views for that project and fills the segmented control, and its selection handler
 * places one view at a time into mStck. Emailing either writes the job as JSON to its file or
 * converts the certificate HTML to a PDF in the temporary folder, then composes a message with
 * that attachment.
 */
using BrileVik_MAUI;
using solsaFen.Members;

using designIT7.CustomControls;
using designIT7.Models;
using designIT7.Services;
using Microsoft.Maui.Controls.PlatformConfiguration;

using Newtonsoft.Json.Linq;
using Syncfusion.Maui.Buttons;
using static SkiaSharp.SKCodecAnimationDisposalMethod;
using Application = Microsoft.Maui.Controls.Application;
using Path = System.IO.Path;
using calsavikEnumSystem = solsaFen.calsavikEnumSystem;

namespace designIT7.Views.ProjectPages;

/// <summary>
/// Shows the design certificate as HTML in a WebView inside a ScrollView; it stays empty until
/// PrintCert is called.
/// </summary>
public class DesignCertificateView : ContentView
{
	private WebView mWebView;
	public DesignCertificateView()
	{


		var scroll = new ScrollView()
		{
			HorizontalOptions = LayoutOptions.FillAndExpand,
			VerticalOptions = LayoutOptions.FillAndExpand,
		};
		mWebView = new WebView
		{
			HorizontalOptions = LayoutOptions.FillAndExpand,
			VerticalOptions = LayoutOptions.FillAndExpand,
		};
		scroll.Content = mWebView;
		Content = scroll;
	}
	/// <summary>
	/// Builds the certificate HTML for the current job and sets it as the WebView source. The width
	/// passed to the HTML builder is twice wid, so a page width of 400 gives 800.
	/// </summary>
	public void PrintCert(int wid)
	{
		var html = Globals.CreateHtmlFromReportElements(Globals.CurrentJobElement.CurrentJob.DesignCertificate(true, true),wid*2);
		mWebView!.Source = new HtmlWebViewSource() { Html = html };
	}
}
public partial class PhoneProjectNew : BaseProjectPage
{
	/// <summary>
	/// Created in the constructor; LoadControls supplies its items and selection.
	/// </summary>
	SfSegmentedControl? mBtnGrp;

	ProjectMembersView? mProjectMembersView;
	/// <summary>
	/// Last width given to OnSizeAllocated, used as the on-screen certificate width.
	/// </summary>
	int mWidth;
	SpecifierView? mSpecifierView;
	public event EventHandler? ProjectClosed;
	/// <summary>
	/// Set on the first certificate email and reused afterwards, so later PDFs overwrite the same
	/// file even if the project name has changed.
	/// </summary>
	string pdffilename = "";
	public PhoneProjectNew(designITNavigationPage.eBackButtonStyle backbuttonstyle, ProjectMode projectmode) : base(calsavikEnumSystem.eMetric, backbuttonstyle)
	{

		ShowMenu = true;
		ShowLogo = true;

		InitializeComponent();

		// The group must exist before LoadControls runs, because LoadControls sets its items and
		// selected index.
		mBtnGrp = Globals.CreateButtonGroup(-1);
		mBtnGrp.SelectionChanged += MBtnGrp_SelectionChanged;

		// Either an open project or the AlreadyOpen mode skips the start panel and shows the
		// project details straight away.
		if ((ShowProject) | (projectmode == ProjectMode.AlreadyOpen))
		{
			mainAbs.IsVisible = false;
			mDetails.IsVisible = true;
			LoadControls(ProjectMode.AlreadyOpen);
		}

		grdViws.Add(mBtnGrp, 0, 0);
	}

	/// <summary>
	/// Puts the view for the chosen segment into mStck by testing whether the segment text contains
	/// each label. The first match wins, in the order Project, Members, Specifier, certificate.
	/// </summary>
	private void MBtnGrp_SelectionChanged(object? sender, Syncfusion.Maui.Buttons.SelectionChangedEventArgs e)
	{
		mStck.Children.Clear();

		if (e.NewValue.Text.Contains(Constants.Project))
		{
			mStck.Children.Add(stckProject);
			return;
		}
		if (e.NewValue.Text.Contains(Constants.Members))
		{
			mStck.Children.Add(mProjectMembersView);
			return;
		}
		if (e.NewValue.Text.Contains(Constants.Specifier))
		{
			mStck.Children.Add(mSpecifierView);
			return;
		}
		if (e.NewValue.Text.Contains(Constants.View_Certificate))

		{
			// A new certificate view is built on each selection, so the HTML is regenerated from
			// the current job at the latest page width.
			var certview = new DesignCertificateView() {HorizontalOptions= LayoutOptions.FillAndExpand,VerticalOptions= LayoutOptions.FillAndExpand };
			mStck.Children.Add(certview);
			certview.PrintCert(mWidth);
		}
	}

	async void btnNewProject_Clicked(System.Object sender, System.EventArgs e)
	{
		try
		{
			if (this.ShowProject)
			{
				await DisplayAlert("There is a project open. Please close it.", "", "Ok");
				return;
			}

			bool goahead = true;
			// Only Cancel stops the new project; any other answer goes ahead.
			eCloseJob response = await Globals.CheckChangeJob();
			if (response != eCloseJob.Cancel)
			{
				if (goahead)
				{
					mainAbs.IsVisible = false;
					mDetails.IsVisible = true;
					var ret = Globals.CurrentJobElement;
					var newproj = await Globals.CreateNewProject();
					ret.CurrentJob = newproj;
					ReloadIcons();
					// An empty file name marks the project as never saved, so LoadControls labels
					// the save button as Save As.
					Globals.CurrentJobElement.FullFileName = "";
					Title = $"New project";
					LoadControls(ProjectMode.New);
				}
			}
		}
		catch (Exception ex)
		{
			Globals.HandleException(ex, "btnNewProject_Clicked");
		}
	}

	protected override void OnSizeAllocated(double width, double height)
	{
		base.OnSizeAllocated(width, height);
		// The cast truncates, so a width of 411.7 is stored as 411.
		mWidth = (int)width;
	}

	/// <summary>
	/// Initialises the details, defaults and specifier views for the current job, creates a fresh
	/// members view, fills the four segments and selects the first.
	/// </summary>
	void LoadControls(ProjectMode mode)
	{
		var loc = Globals.CurrentJobElement.CurrentJob;
		mProjectDetailsView.ProjectDetailsViewInit(loc, this);
		mProjectDefaultsView.ProjectDefaultsViewInit(loc, this, false);
		// Defaults can be edited only while the job has no members; once it has one or more, they
		// are disabled.
		mProjectDefaultsView.SetEnabled(loc.Members.Count == 0);
		mSpecifierView = new SpecifierView() { HorizontalOptions = LayoutOptions.FillAndExpand,VerticalOptions = LayoutOptions.FillAndExpand };
		mSpecifierView.SpecifierViewInit(loc, false);
		mProjectMembersView = new ProjectMembersView(loc) { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };


		var x = new List<SfSegmentItem>()
		{
			new SfSegmentItem() { Text=Constants.Project, Width = 50},
			new SfSegmentItem() { Text=Constants.Specifier,Width =60 },
			new SfSegmentItem() { Text=Constants.Members,Width= 60 },
			new SfSegmentItem() { Text=Constants.View_Certificate,Width= 70 },
		};

		mBtnGrp.ItemsSource = x;
		if (string.IsNullOrEmpty(Globals.CurrentJobElement.FullFileName))
		{
			mbtnSaveProject.Text = $" {Constants.SaveAs_Project} ";
		}
		else
			mbtnSaveProject.Text = $" {Constants.Save_Project} ";

		if (mProjectMembersView is not null)
		{
			mProjectMembersView.RefreshList();
		}
		mBtnGrp.SelectedIndex = 0;
	}

	async void btnOpenProject_Clicked(object sender, EventArgs e)
	{
		if (DeviceInfo.Platform == DevicePlatform.Android)
		{
			// On Android the project is picked through a separate flow that raises FileOpened, so
			// gbp loads the controls and pops that page. Any earlier handler is removed first.
			FileOpened -= gbp;
			FileOpened += gbp;
		}
		// A true result means a project was loaded into CurrentJobElement, so its name can go in
		// the title.
		if (await Globals.BrowseForProject(calsavikEnumSystem.eMetric, null))
		{
			Title = "Project: " + Globals.CurrentJobElement.CurrentJob.ProjectName;
			LoadControls(ProjectMode.Open);
			mainAbs.IsVisible = false;
			mDetails.IsVisible = true;
		}
	}
	/// <summary>
	/// Raised through FileOpened; loads the opened project's views and pops the page on top of the
	/// navigation stack.
	/// </summary>
	private async void gbp(object? sender, EventArgs e)
	{
		LoadControls(ProjectMode.Open);
		mainAbs.IsVisible = false;
		mDetails.IsVisible = true;
		await Application.Current!.MainPage!.Navigation.PopAsync();
	}

	/// <summary>
	/// The outcome is reported through ProjectSaved, which ProjectIsSaved turns into an alert.
	/// </summary>
	async void MbtnSaveProject_Clicked(object sender, EventArgs e)
	{
		ProjectSaved += ProjectIsSaved;
		await DoSaveProject(calsavikEnumSystem.eMetric, Globals.CurrentJobElement.FullFileName);
	}

	/// <summary>
	/// On success the button is relabelled Save; either way the user is told the result.
	/// </summary>
	async void ProjectIsSaved(object? sender, bool saved)
	{
		string m = "";
		if (saved)
		{
			mbtnSaveProject.Text = "Save";
			m = "Project saved";
		}
		else
			m = "Project not saved";
		await DisplayAlert("Save Project", m, "Ok");
	}


	async void MbtnEmailProject_Clicked(object? sender, EventArgs e)
	{
		// Unsaved changes block emailing, so the attachment reflects the saved project.
		if (Globals.CurrentJobElement.Dirty())
		{
			Globals.MessageBox("Please save the project first", "Email");
			return;
		}

		string action = await Microsoft.Maui.Controls.Application.Current!.MainPage.DisplayActionSheet("What would you like to email?",
														"Cancel", null, Constants.The_Project_File, Constants.The_Design_Certificate);
		var pth = Globals.CurrentJobElement.FullFileName;
		switch (action)
		{
			case "Cancel":
				//do nothing, 
				break;
			case Constants.The_Project_File:


				// FileMode.Create truncates the file at the project path and rewrites it with the
				// job serialised by JObject.FromObject.
				using (FileStream fs = new(pth, FileMode.Create))
				{
					using (StreamWriter sw = new(fs))
					{
						var json = JObject.FromObject(Globals.CurrentJobElement.CurrentJob).ToString();
						await sw.WriteAsync(json);
						sw.Close();
						fs.Close();
						// Runs after the writer and stream are closed, so the JSON is on disk
						// before it is attached.
						await this.EmailProjectOutput(pth, false);
					}
				}
				break;
			case Constants.The_Design_Certificate:


				if (string.IsNullOrEmpty(pdffilename))
				{
					var tmpfolder = Globals.GetTemporaryFolder();
					var fn = Globals.CurrentJobElement.CurrentJob.ProjectName + ".pdf";
					pdffilename = Path.Combine(tmpfolder.FullName, fn);
				}
				// The emailed certificate is built with a width of -1, unlike the on-screen view,
				// which uses twice the page width.
				var html = Globals.CreateHtmlFromReportElements(Globals.CurrentJobElement.CurrentJob.DesignCertificate(false,true),-1);
				IhtmlToPdfService mhtmltopdfService = new();
				// Any earlier PDF at this path is removed, so the conversion writes a fresh file.
				if (File.Exists(pdffilename))
				{
					File.Delete(pdffilename);
				}
				mhtmltopdfService.HtmlToPdf(html, pdffilename);
				mhtmltopdfService.PDFComplete += MhtmltopdfService_PDFComplete;
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// When the conversion finishes, emails the PDF at pdffilename.
	/// </summary>
	private void MhtmltopdfService_PDFComplete(object? sender, string e)
	{
		this.EmailProjectOutput(pdffilename, true);
	}

	/// <summary>
	/// Returns true when composing finishes without an exception; otherwise it hands the exception
	/// to Globals.HandleException and returns false.
	/// </summary>
	public async Task<bool> EmailProjectOutput(string filepath, bool isPdf)
	{
		try
		{
			await this.EmailSent(isPdf);
			return true;
		}
		catch (Exception ex)
		{

			Globals.HandleException(ex, "Error");
			return false;
		}
	}
	private async Task EmailSent(bool isPdf)
	{
		// When the device cannot compose email, nothing is sent and the caller still gets true.
		if (Microsoft.Maui.ApplicationModel.Communication.Email.Default.IsComposeSupported)
		{

			string subject = Globals.CurrentJobElement.CurrentJob.ProjectName;
			string body = "Please find attachment below";
			var message = new Microsoft.Maui.ApplicationModel.Communication.EmailMessage
			{
				Subject = subject,
				Body = body
			};
			// A PDF attaches the certificate file; otherwise the saved project file is attached.
			if (isPdf)
			{
				message.Attachments.Add(new Microsoft.Maui.ApplicationModel.Communication.EmailAttachment(pdffilename));
			}
			else
			{
				message.Attachments.Add(new Microsoft.Maui.ApplicationModel.Communication.EmailAttachment(Globals.CurrentJobElement.FullFileName));
			}

			await Microsoft.Maui.ApplicationModel.Communication.Email.Default.ComposeAsync(message);

		}
	}

	/// <summary>
	/// Emails the PDF whose path arrives as the event argument.
	/// </summary>
	private void Htmltopdf_PDFComplete(object? sender, string e)
	{
		this.EmailProjectOutput(e, true);
	}

	/// <summary>
	/// Save closes only if the save succeeds; Discard or JobNotChanged closes at once; Cancel
	/// leaves the project open.
	/// </summary>
	async void MbtnCloseProject_Clicked(object? sender, EventArgs e)
	{
		eCloseJob response = await Globals.CheckChangeJob();
		if (response == eCloseJob.Save)
		{
			if (await DoSaveProject(calsavikEnumSystem.eMetric, Globals.CurrentJobElement.FullFileName))
			{
				CloseProject();
			}
		}
		else if (response == eCloseJob.Discard | response == eCloseJob.JobNotChanged)
		{
			CloseProject();
		}
	}
	/// <summary>
	/// Replaces the current job element with a new one before popping this page.
	/// </summary>
	async void CloseProject()
	{
		Globals.CreateNewJobElement();
		await Application.Current!.MainPage!.Navigation.PopAsync();
	}
}
