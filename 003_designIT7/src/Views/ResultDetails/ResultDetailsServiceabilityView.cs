/*
 * Shows a member's serviceability results as an HTML table under a "Serviceability" heading. Both
 * constructors lay out the heading and a scroll view holding a WebView. They get the report
 * elements from the member's results with the current job's UnitWall, or 0 when there is no job.
 * One constructor first builds the member from simple calculation results; the other takes the
 * member directly. The HTML itself is only built once the view has a size.
 */
using solsaFen;
using BrileVik_MAUI;
using solsaFen.Engineering_Simple;
using solsaFen.Members;
using Microsoft.Maui.Graphics;

namespace designIT7.Views.ResultDetails
{
    public class ResultDetailsServiceabilityView : ContentView
    {
        /// <summary>
        /// Filled by either constructor and turned into HTML on every size change.
        /// </summary>
        private List<calsavikCS_DCElement> ReportElements;
        private WebView wv;

        public ResultDetailsServiceabilityView(calsavikCS_SimpleCalcResults Results)
        {
            StackLayout sl = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            ScrollView _scroller = new ScrollView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            Label lbltitle = new Label()
            {
                Text = "Serviceability",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            Globals.SetStyle(lbltitle, "LabelHeading2");
            sl.Children.Add(lbltitle);
            sl.Children.Add(_scroller);

            // The member is rebuilt from these results by the current analysis's simple design so
            // its results can produce the table.
            calsavikCS_Member Memb = Globals.CurrentJobElement.CurrentAnalysis.SimpleDesign.CreateMember(Results);

            wv = new WebView();
            ReportElements = Memb.ResultsBase().GenerateServiceabilityTableWithStyle(true, Globals.CurrentJobElement.CurrentJob?.UnitWall ?? 0);

            _scroller.Content = wv;
            Content = sl;
        }

        public ResultDetailsServiceabilityView(calsavikCS_MemberBase memb)
        {
            StackLayout sl = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            ScrollView _scroller = new()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            Label lbltitle = new Label()
            {
                Text = "Serviceability",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            Globals.SetStyle(lbltitle, "LabelHeading2");
            sl.Children.Add(lbltitle);
            sl.Children.Add(_scroller);

            wv = new WebView();
            ReportElements = memb.ResultsBase().GenerateServiceabilityTableWithStyle(true, Globals.CurrentJobElement.CurrentJob?.UnitWall ?? 0);

            _scroller.Content = wv;
            Content = sl;
        }
        protected override void OnSizeAllocated(double width, double height)
        {
            // NOTE   we call this later because label wraps text correctly
            base.OnSizeAllocated(width, height);
            // The table is rebuilt at each new width, truncated to whole units, and replaces the
            // WebView's page.
            string html = Globals.CreateHtmlFromReportElements(ReportElements, (int)width);
            wv.Source = new HtmlWebViewSource { Html = html };
        }
    }
}
