/*
 * Slides a share-options panel on and off the page and sends held HTML to a print service. On
 * phones, CreateOptionsPanel adds Print buttons to pnlOptions and then toggles the panel. The
 * Options button and PrintNow also toggle it through AnimateOptionsPanel, so each call flips
 * between showing and hiding.
 */
using System;
using System.Threading.Tasks;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;

using Syncfusion.Maui.ListView;
using Syncfusion.Pdf;

using designIT7.CustomControls;


namespace designIT7.Views.ProjectPages;

public partial class DesignCertificatePage : BaseContentPage
{
	/// <summary>
	/// Selects which document is printed; mPrintWhat starts as designcertificate.
	/// </summary>
	public enum ePrintWhat
	{
		designcertificate,
		producerstatement
	}


	double MemberListWidth = 0;
	/// <summary>
	/// True only while AnimateOptionsPanel is running its slide.
	/// </summary>
	bool AnimatingPanel = false;
	uint mAnimationSpeed = (uint)200;
	/// <summary>
	/// Flipped on every AnimateOptionsPanel call, so calls alternate show and hide.
	/// </summary>
	bool OptionsPanelShowing = false;
	ePrintWhat mPrintWhat = ePrintWhat.designcertificate;

	/// <summary>
	/// HTML passed to the print service; starts empty.
	/// </summary>
	string mHtml = "";

	private async void BtnOptions_Clicked(object sender, EventArgs e)
	{
		await AnimateOptionsPanel();
	}

	/// <summary>
	/// creates share options panel
	/// </summary>
	async void CreateOptionsPanel()
	{
		if (Globals.DeviceDisplayType == eDeviceType.Phone)
		{
			pnlOptions.Children.Add(new AnimatedMenuButton("Print", (Color)Microsoft.Maui.Controls.Application.Current.Resources["CALSAVIK70"], (Color)Microsoft.Maui.Controls.Application.Current.Resources["CALSAVIK70"], (Color)Microsoft.Maui.Controls.Application.Current.Resources["CALSAVIK100"], PrintNow, -1d, null, 60));
			if (Globals.DeviceDisplayType == eDeviceType.Phone)
			{
				pnlOptions.Children.Add(new AnimatedMenuButton("Print to PDF", (Color)Microsoft.Maui.Controls.Application.Current.Resources["CALSAVIK70"], (Color)Microsoft.Maui.Controls.Application.Current.Resources["CALSAVIK70"], (Color)Microsoft.Maui.Controls.Application.Current.Resources["CALSAVIK100"], async () =>
				{
					try
					{
						await AnimateOptionsPanel();
					}
					catch (Exception e)
					{
						Globals.HandleException(e, "Error");
					}
				}, -1d, null, 60));
			}
		}
		await AnimateOptionsPanel();
	}

	/// <summary>
	/// animates the options panel on/off screen
	/// </summary>
	private async Task AnimateOptionsPanel()
	{
		AnimatingPanel = true;
		// The state is flipped first so that its new value picks the slide direction.
		OptionsPanelShowing = !OptionsPanelShowing;
		if (OptionsPanelShowing == true)
		{
			pnlOptions.IsVisible = true;
			await pnlOptions.LayoutTo(new Rect(0, 36, pnlOptions.Width, pnlOptions.Height), mAnimationSpeed, Easing.CubicIn);
		}
		else
		{
			// Moves the panel fully off the left edge, e.g. a 300-wide panel ends at x = -300.
			await pnlOptions.LayoutTo(new Rect(0 - pnlOptions.Width, 36, pnlOptions.Width, pnlOptions.Height), mAnimationSpeed, Easing.CubicOut);
			// Hidden only after the slide ends, so the panel stays visible while it moves out.
			pnlOptions.IsVisible = false;
		}
		AnimatingPanel = false;
	}

	/// <summary>
	/// calls the print service to print the document
	/// </summary>
	async void PrintNow()
	{
		try
		{
			DependencyService.Get<designIT7.Services.IPrintService>().PrintToPrinter(mHtml);
			// Toggles the panel, hiding it again after Print is tapped from the open panel.
			await AnimateOptionsPanel();
		}
		catch (Exception e)
		{
			Globals.HandleException(e, "Error");
		}
	}

}
