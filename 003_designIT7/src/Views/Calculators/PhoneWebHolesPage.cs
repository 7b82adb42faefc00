/*
 * Shows the web-hole checker for one member as a page. On small displays the page holds only the
 * PhoneWebHoleView. Otherwise it places that view beside a panel with a heading and a second beam
 * drawing. Events from the view flow upward through the page. RedrawBeam refreshes the side
 * drawing, while MemberAdded reloads icons and is raised again with the page as sender.
 * UpdateMainPage is raised whenever the page disappears.
 */
using solsaFen;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls.Compatibility;
using Newtonsoft.Json;
using Syncfusion.Maui.ListView;
using designIT7.CustomControls;
using designIT7.Views.PDFViews;
using designIT7.Models;
using static designIT7.CustomControls.designITNavigationPage;

namespace designIT7.Views.Calculators
{
    public class PhoneWebHolesPage : BaseContentPage
    {

        /// <summary>
        /// Raised from OnDisappearing, however the page is left.
        /// </summary>
        public EventHandler UpdateMainPage;
        PhoneWebHoleView mWebHolesView;
        /// <summary>
        /// Stays null on small displays, so every use of it is guarded.
        /// </summary>
        TwoDImageView mBeamImage;
        private designIT7.ViewModels.ScreenViewModel ViewModel;

        public EventHandler MemberAdded;

		public PhoneWebHolesPage(designIT7.ViewModels.ScreenViewModel viewmodel, solsaFen.Members.calsavikCS_MemberCalculator member, byte[] SpanImg) : base(eBackButtonStyle.Discard)
		{
			try
			{
                ShowMenu = true;
                ShowProject = true;
                ViewModel = viewmodel;
                mWebHolesView = new PhoneWebHoleView(ViewModel, member, SpanImg, false);
				mWebHolesView.RedrawBeam += RedrawBeam;
				mWebHolesView.MemberAdded += OnMemberAdded;
                this.Title = "Check web holes";

                // Small displays show the hole view alone; larger ones use a two-column grid in
                // which the drawing column is twice the width of the view column.
                if (Globals.DeviceDisplayType == eDeviceType.SmallDisplay)
				{
                    this.Content = mWebHolesView;
				}
                else
				{
                    Label label = new() { Text = ((calsavikCS_MatrixDesign)member.ScenarioDesign).ProductAndSection.ToStringPretty()};
                    label.HorizontalTextAlignment = TextAlignment.Center;
                    label.VerticalTextAlignment = TextAlignment.Center;
                    Globals.SetStyle(label, "LabelHeading1");

                    Microsoft.Maui.Controls.Grid grid = new Microsoft.Maui.Controls.Grid();
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

                    mBeamImage = new TwoDImageView(ViewModel, 180);
                    // The panel stacks the product heading (full width, 120 high, at the top)
                    // above the beam drawing, which starts at y = 120 and is half the panel's
                    // height.
                    RelativeLayout tstcanvas = new RelativeLayout();


                    tstcanvas.Children.Add(label, null, Constraint.Constant(0),
                        Constraint.RelativeToParent((parent) =>
                        {
                            return parent.Width;
                        }),
                        Constraint.Constant(120)
                        );
                    tstcanvas.Children.Add(mBeamImage, null, Constraint.Constant(120),
                        Constraint.RelativeToParent((parent) =>
                        {
                            return parent.Width;
                        }
                        ), Constraint.RelativeToParent((parent) =>
                        {
                            return parent.Height / 2;
                        }));

                    mWebHolesView.RedrawBeam += RedrawBeam;
                    grid.Add(mWebHolesView, 0, 0);
                    grid.Add(tstcanvas, 1, 0);

                    this.Content = grid;
                }
               

			}
			catch (Exception e)
			{
				Globals.HandleException(e, "Error");
			}

		}


		/// <summary>
		/// Runs after the view has added the member; the page's own MemberAdded handler therefore
		/// sees the page rather than the view as sender.
		/// </summary>
		private void OnMemberAdded(object sender, EventArgs e)
		{
			ReloadIcons();
			MemberAdded(this, new EventArgs());
		}
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
				// The drawing is rebuilt in the hole context on each appearance, and the shape
				// picker is reset to its first entry through LoadCombos.
				if (mBeamImage != null)
				{
					mBeamImage.canvasView.InvalidateSurface();
					mBeamImage.Context = TwoDImageView.eContext.JoistHoles;
					mBeamImage.Rebuild();
					mBeamImage.canvasView.InvalidateSurface();
				}
				mWebHolesView.LoadCombos();
            }

            catch (Exception ex)
            {
                Globals.HandleException(ex, "Error");
            }
        }
        protected override void OnDisappearing()
        {
            if (UpdateMainPage != null)
                UpdateMainPage(this, new EventArgs());
            base.OnDisappearing();
        }
        /// <summary>
        /// temphole is the hole being typed but not yet added, drawn as a preview; null draws only
        /// the holes already in the list.
        /// </summary>
        void RedrawBeam(object sender, Models.HoleModel temphole)
        {
			if (mBeamImage != null)
			{
                ReloadIcons();
				mBeamImage.Context = TwoDImageView.eContext.JoistHoles;
				mBeamImage.Rebuild(temphole);
				mBeamImage.canvasView.InvalidateSurface();
			}

		}
    }
}
