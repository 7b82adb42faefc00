/*
 * Hosts a SolidHoleView for entering holes in solid sections and relays its events to whoever
 * created the page. The constructor builds the view and forwards the view's MemberAdded through
 * OnMemberAdded, which refreshes the icons before raising the page's own MemberAdded. Each time
 * the page appears, the view's WebImg is rebuilt in the spans-and-supports context and captured
 * into SpanSupportImage, which the view later sends when it adds a joist to the project. Leaving
 * the page raises UpdateMainPage.
 */
using solsaFen;
using solsaFen.Intermediates;
using solsaFen.Members;
using solsaFen.Results;
using CommunityToolkit.Maui.Converters;
using designIT7.CustomControls;
using designIT7.Models;
using designIT7.ViewModels;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Media;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Maui.Inputs;
using System;
using static System.Runtime.InteropServices.JavaScript.JSType;


namespace designIT7.Views.Calculators;


    public class SolidHolePage : BaseContentPage
    {
        public EventHandler? UpdateMainPage;
        SolidHoleView? mWebHolesView;
        ScreenViewModel ViewModel;
        public EventHandler? MemberAdded;

        public SolidHolePage(ScreenViewModel viewmodel, calsavikCS_MemberCalculator member) : base(designITNavigationPage.eBackButtonStyle.Discard)
        {
            try
        {
            this.ShowMenu = true;
            this.ShowProject = true;
            this.ViewModel = viewmodel;
            mWebHolesView = new SolidHoleView(ViewModel, member);
            mWebHolesView.MemberAdded += OnMemberAdded;
            this.Title = "Holes in solid sections";
            // The view is placed into Content here only on small displays, inside a RelativeLayout
            // whose constraints size it to the page's full width and height.
            if (Globals.DeviceDisplayType == eDeviceType.SmallDisplay)
            {
                RelativeLayout relMain = new RelativeLayout();
                relMain.Children.Add(mWebHolesView, Constraint.Constant(0), Constraint.Constant(0),
                    Constraint.RelativeToParent((parent) => parent.Width),
                    Constraint.RelativeToParent((parent) => parent.Height));

                Content = relMain;
            }
        }
        catch (Exception ex)
            {
                Globals.HandleException(ex, "Error");
            }
    }

        /// <summary>
        /// The icons are reloaded before subscribers hear of the new member, so they see the
        /// refreshed toolbar.
        /// </summary>
        void OnMemberAdded(object? sender, EventArgs e)
        {
            ReloadIcons();
            MemberAdded.Invoke(this, new EventArgs());


        }

    protected override void OnAppearing()
    {
        try
            {
                base.OnAppearing();
                mWebHolesView.WebImg.canvasView.InvalidateSurface();
                // The switch to SpansAndSupports is not undone here; the view's DoRedrawBeam sets
                // JoistHoles again before its next hole preview.
                mWebHolesView.WebImg.Context = TwoDImageView.eContext.SpansAndSupports;
                mWebHolesView.WebImg.Rebuild();
                mWebHolesView.WebImg.canvasView.InvalidateSurface();
                // The bytes are taken right after the rebuild, so SpanSupportImage shows spans and
                // supports rather than holes.
                mWebHolesView.SpanSupportImage = mWebHolesView.WebImg.GetImageBytes();
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "Error");
            }
        }

        protected override void OnDisappearing()
        {
            UpdateMainPage?.Invoke(this, new EventArgs());
            base.OnDisappearing();
        }
    }
