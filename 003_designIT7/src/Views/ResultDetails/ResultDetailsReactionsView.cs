/*
 * Shows a "Reactions" heading over a scrolled WebView that holds a member's reaction table. The
 * constructors only prepare the report elements, either from a member created out of simple calc
 * results or from a given member. The HTML is built in OnSizeAllocated at the allocated width and
 * reloaded on every size allocation. Errors while rendering are passed to Globals.HandleException.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using solsaFen.Members;
using solsaFen.Engineering_Simple;

namespace designIT7.Views.ResultDetails
{
	public class ResultDetailsReactionsView : ContentView
    {
        
        /// <summary>
        /// Kept from construction so the table can be turned into HTML later, once a width is
        /// known.
        /// </summary>
        List<calsavikCS_DCElement> ReportElements;
        WebView wv;

        public ResultDetailsReactionsView(calsavikCS_SimpleCalcResults Results)
        {
            StackLayout sl = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            ScrollView scview = new ScrollView { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

            Label lbl = new Label { Text = "Reactions", HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            Globals.SetStyle(lbl, "LabelHeading2");
            
            sl.Children.Add(lbl);
            sl.Children.Add(scview);

            // A member is created from the results through the current analysis so its results can
            // produce the reaction table.
            calsavikCS_Member memb = Globals.CurrentJobElement.CurrentAnalysis.SimpleDesign.CreateMember(Results);

            wv = new WebView();
            // The table is generated for the member's screen id.
            ReportElements = memb.ResultsBase().GenerateReactionTableWithStyle(memb.ScreenId,true);
            scview.Content = wv;


            Content = sl;
        }

        public ResultDetailsReactionsView(calsavikCS_MemberBase memb)
        {
            StackLayout sl = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            ScrollView scview = new ScrollView { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

            Label lbl = new Label { Text = "Reactions", HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            Globals.SetStyle(lbl, "LabelHeading2");

            sl.Children.Add(lbl);
            sl.Children.Add(scview);

            wv = new WebView();
            ReportElements = memb.ResultsBase().GenerateReactionTableWithStyle(memb.ScreenId, true);
            scview.Content = wv;

            Content = sl;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            try
            {
                base.OnSizeAllocated(width, height);
                // Unlike the member view, this renders at the allocated width itself and runs on
                // every allocation, so a rotation or resize rebuilds and reloads the table.
                string html = Globals.CreateHtmlFromReportElements(ReportElements, (int)width);
                wv.Source = new HtmlWebViewSource() { Html = html };
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "Error");
            }
        }
    }
}
