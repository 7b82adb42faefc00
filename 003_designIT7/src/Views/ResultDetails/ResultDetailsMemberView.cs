/*
 * Builds a "Member Details" view that shows a member's design report as HTML in a WebView inside a
 * scroll view. Both constructors compute the report elements up front; the first one creates the
 * member from simple calc results through the current analysis. The HTML is made only when the
 * owning page passes its size to SizeHasAllocated, and only the first time. When the view comes
 * from a certificate, the member number is its one-based position in the current job's member
 * list.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using System.Collections.Generic;

using solsaFen;
using solsaFen.Engineering_Simple;
using solsaFen.Members;
using solsaFen.Results.Calculations;

namespace designIT7.Views.ResultDetails
{
	public class ResultDetailsMemberView : ContentView
    {
        /// <summary>
        /// Last size given to SizeHasAllocated; only the width is used, to set the HTML render
        /// width.
        /// </summary>
        double mWidth;
        double mHeight;

        List<calsavikCS_DCElement> ReportElements;
        WebView wv;

        /// <summary>
        /// Set once the HTML has been loaded, so later size changes neither rebuild nor reload the
        /// page.
        /// </summary>
        bool mHTMLLoaded;

        public ResultDetailsMemberView(calsavikCS_SimpleCalcResults results, bool FromCertificate)
        {
            StackLayout sl = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

            ScrollView scview = new ScrollView { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

            Label lbl = new Label { Text = "Member Details", HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            Globals.SetStyle(lbl, "LabelHeading2");
            
            sl.Children.Add(lbl);
            sl.Children.Add(scview);

            calsavikCS_Member memb;
            memb = Globals.CurrentJobElement.CurrentAnalysis.SimpleDesign.CreateMember(results);

            wv = new WebView();


            // The member number stays 1 unless the view is opened from a certificate.
            int memberNo = 1;
            if (FromCertificate == true)
            {
                // Counts one-based up to and including the member whose MemberCode matches; a
                // match at the third member gives 3. If no member matches, i ends as the member
                // count.
                int i = 0;
                foreach (calsavikCS_MemberBase memb2 in Globals.CurrentJobElement.CurrentJob.Members)
                {
                    i++;

                    if (memb2.MemberCode == memb.MemberCode)
                        break;
                }
                memberNo = i;
            }

            // The report is generated in metric units using the current job element's snow class.
            ReportElements = memb.GenerateMemberOnlyDesignCert(memberNo, Globals.CurrentJobElement.CurrentSnowClass, calsavikEnumSystem.METRIC);
            scview.Content = wv;
            Content = sl;
        }

        public ResultDetailsMemberView(calsavikCS_MemberBase member, bool FromCertificate)
        {
            StackLayout sl = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

            ScrollView scview = new ScrollView { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

            Label lbl = new Label { Text = "Member Details", HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            Globals.SetStyle(lbl, "LabelHeading2");

            sl.Children.Add(lbl);
            sl.Children.Add(scview);

            wv = new WebView();


            int memberNo = 1;
            if (FromCertificate == true)
            {
                // Same one-based position search as in the other constructor, matched by
                // MemberCode against the given member.
                int i = 0;
                foreach (calsavikCS_MemberBase memb2 in Globals.CurrentJobElement.CurrentJob.Members)
                {
                    i++;

                    if (memb2.MemberCode == member.MemberCode)
                        break;
                }
                memberNo = i;
            }

            ReportElements = member.GenerateMemberOnlyDesignCert(memberNo, Globals.CurrentJobElement.CurrentSnowClass, calsavikEnumSystem.METRIC);
        
            scview.Content = wv;
            Content = sl;
        }

        public void SizeHasAllocated(double width,double height)
        {
            mWidth = width;
            mHeight = height;

            if (!mHTMLLoaded)
            {
                mHTMLLoaded = true;
                // The HTML width is twice the allocated width, so 360 gives 720. The cast binds to
                // mWidth before the multiply, so 360.7 becomes 360 and then 720.
                string html = Globals.CreateHtmlFromReportElements(ReportElements, (int)mWidth*2);
                wv.Source = new HtmlWebViewSource() { Html = html };
            }
        }
    }

}
