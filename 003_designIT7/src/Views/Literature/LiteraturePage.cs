/*
 * Hosts the literature list together with a downloads view in a padded vertical stack, and opens a
 * chosen document in a PDF viewer. A selection in LiteratureMasterView raises
 * LiteratureItemSelected, and OnLiteratureSelected turns it into a new page pushed onto the main
 * page's navigation stack.
 */
using System;
using System.IO;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Graphics;
using SkiaSharp.Views.Maui;
using SkiaSharp;
using Newtonsoft.Json;
using calsavikScreen_MAUI;
using designIT7.Models;
using designIT7.ViewModels;
using designIT7.CustomControls;
using Microsoft.Maui.Primitives;
using Syncfusion.Maui.PdfViewer;
using designIT7.Views.PDFViews;
using designIT7.Services;
using designIT7.Helpers;
using solsaFen.Results;
using StackLayout = Microsoft.Maui.Controls.StackLayout;

namespace designIT7.Views.Literature
{
	public class LiteraturePage : BaseContentPage
	{
		public LiteraturePage() : base(designIT7.CustomControls.designITNavigationPage.eBackButtonStyle.Back)
		{

			// Root layout
			var root = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(5)
			};

			// Literature list view
			var literatureListView = new LiteratureMasterView
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			// Each selection reaches OnLiteratureSelected, which opens that item's PDF.
			literatureListView.LiteratureItemSelected += OnLiteratureSelected;



			// Assemble the UI
			Title = "View Literature";
			TitleType = BaseContentPage.eTitleType.ShowTitleImg;
			Constraint.Constant(0);

			root.Children.Add(literatureListView);
			root.Children.Add(new DownloadsView());
			Content = root;
			
		}

		private async void OnLiteratureSelected(object sender, EventArgs<LiteratureItem> e)
		{
			try
			{
				LiteratureItem oLit = e.Value;
				// The file path joins the item's PDFPath folder with its PDF name. The viewer is
				// wrapped in a new BaseContentPage before it is pushed, and any error goes to
				// Globals.HandleException instead of propagating out of this async void handler.
				string tmpPath = Path.Combine(oLit.PDFPath, oLit.PDF);
				BaseContentPage basepage = new BaseContentPage();
				var viewer = new designIT7.Views.PDFViews.SyncPDFNavView(Path.Combine(tmpPath));
				basepage.Content = viewer;
				await App.Current.MainPage.Navigation.PushAsync(basepage);
			} catch (Exception ex)
			{
				Globals.HandleException(ex, "Error");
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			
		}
	}

}
