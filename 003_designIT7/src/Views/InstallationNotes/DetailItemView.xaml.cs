/*
 * Shows one installation note's drawing as an interactive SVG and lets the user switch among
 * related notes. OpenDetail loads the related notes into the view model and binds them to the
 * mpckRelated picker. caz passes the picker's selected note to DisplayDetail, which resolves a
 * country-specific SVG resource id and hands it to the SVG control created in the constructor. The
 * buttons raise ShowFullScreen and DoClose for the host, except in full-screen mode, where the
 * full-screen button pops the current page instead.
 */
using solsaFen;
using solsaFen.ePlan;
using solsaFen.Params;
using solsaFen.Results;
using solsaFen.Test;
using calsavikScreen_MAUI;
using designIT7.Helpers;
using designIT7.Models;
using designIT7.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using SkiaSharp;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.PdfViewer;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Size = Microsoft.Maui.Graphics.Size;
using StackLayout = Microsoft.Maui.Controls.StackLayout;

namespace designIT7.Views.InstallationNotes;

public partial class DetailItemView : ContentView
{
	public EventHandler ShowFullScreen;
	public EventHandler DoClose;
	private ViewModels.DetailItemViewModel ViewModel;
	private calsavikCS_InstallationNote mDetail;
	Size mNewSz;
	/// <summary>
	/// The setter writes to SVG, which the constructor creates, so NewSz is only usable after
	/// construction.
	/// </summary>
	public Size NewSz { get { return mNewSz; } set { mNewSz = value; SVG.MaxSize = value; } }
	private CustomControls.InteractiveSvg SVG;
	public bool IsFullScreen;

	public DetailItemView()
	{
		InitializeComponent();
		ViewModel = new ViewModels.DetailItemViewModel();
		BindingContext = ViewModel;
		SVG = new CustomControls.InteractiveSvg();
		mSvgHost.Add(SVG);
	}

	public void OpenDetail(List<calsavikCS_InstallationNote> lstrelated)
	{
		try
		{
			ViewModel.DetailsList = new ObservableRangeCollection<calsavikCS_InstallationNote>(lstrelated);
			mpckRelated.ClearValue(Picker.ItemsSourceProperty);
			mpckRelated.RemoveBinding(Picker.ItemsSourceProperty);
			mpckRelated.SetBinding(Picker.ItemsSourceProperty, "DetailsList", BindingMode.Default,null, null);
			mpckRelated.ItemDisplayBinding = new Binding("Caption");
			// Going through -1 before 0 makes the index actually change, so a selection change is
			// raised even when the picker was already at 0.
			mpckRelated.SelectedIndex = -1;
			mpckRelated.SelectedIndex = 0;
			// In full-screen mode the button text is what btnFullScreen_Clicked checks to pop the
			// page instead of raising ShowFullScreen, and the close button is hidden.
			if (IsFullScreen)
			{
				btnFullScreen.Text = "Close Full Screen";
				btnClose.IsVisible = false;
			}
		}
		catch (Exception ex)
		{
			Globals.HandleException(ex, "OpenDetail");
		}

	}

	public void DisplayDetail(calsavikCS_InstallationNote detail)
	{
		try
		{
			mDetail = detail;
			btnFullScreen.IsVisible = true;
			// The SVG version name depends on the current job's country number, so the same note
			// can resolve to a different resource in each country.
			string svn = CALSAVIKImagery.SvgVersionName(detail.ImageName, Globals.CurrentJobElement.CurrentCountryNumber);
			string strSVGRID = CALSAVIKImagery.GetResourceId(svn, Globals.CurrentJobElement.CurrentCountryNumber);
			SVG.ResourceId = strSVGRID;
		}
		catch (Exception ex)
		{
			Globals.HandleException(ex, "DisplayDetail");
		}

	}

	public void ShowFullScreenBtn()
	{
		btnFullScreen.IsVisible = false;
	}

	async void btnFullScreen_Clicked(object sender, EventArgs e)
	{
		if (btnFullScreen.Text.ToLower().Contains("close"))
		{
			await Application.Current.MainPage.Navigation.PopAsync();
		}
		else
		{
			if (ShowFullScreen != null)
			{
				ShowFullScreen(this, new EventArgs());
			}
		}
	}

	void btnClose_Clicked(object sender, EventArgs e)
	{
		if (DoClose != null)
		{
			DoClose(this, new EventArgs());
		}
	}  

	void caz(object sender, EventArgs args)
	{
		// The selection is null when the picker has none, for example after OpenDetail sets the
		// index to -1; that call is skipped.
		calsavikCS_InstallationNote obj = (calsavikCS_InstallationNote)mpckRelated.SelectedItem;
		if (obj != null)
		{
			DisplayDetail(obj);
		}
	}
}
