/*
 * Shows a phone page of calculation results, with a segmented control that switches between
 * member, serviceability, reactions and, when present, installation detail views. Each constructor
 * builds every sub view up front from either simple calc results or a member, decides ShowDetails,
 * sets the title and then calls DoCtor. DoCtor has to run last because it reads ShowDetails to
 * choose the segment items. Choosing a segment clears the lower stack and adds the matching
 * prebuilt view, so views are reused rather than rebuilt. Size changes are passed on to the member
 * view so it can render its HTML.
 */
using System;
using System.Collections.Generic;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Layouts;

using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Grid;
using Syncfusion.Pdf.Tables;
using Syncfusion.Maui.Buttons;

using solsaFen.Members;
using solsaFen.Engineering_Simple;

using designIT7.ViewModels;
using designIT7.CustomControls;
using designIT7.Views;

namespace designIT7.Views.ResultDetails
{
    public class ResultDetailsPhonePage : BaseContentPage
    {
        /// <summary>
        /// Segment indexes 0 to 3 map to the member, serviceability, reactions and installation
        /// views, in that order.
        /// </summary>
        SfSegmentedControl mBtnGrp1;

        StackLayout mStck;
		ResultDetailsMemberView mMemberView;
        ResultDetailsServiceabilityView mServiceabilityView;
        ResultDetailsReactionsView mReactionsView;
        ResultDetailsInstallationView mDetailsView;

        /// <summary>
        /// True only when an installation view was built; it must be set before DoCtor, which uses
        /// it to add the fourth segment.
        /// </summary>
        bool ShowDetails;
        Grid mGrid;
        bool mLandscape;
        bool mBuildingPage;
        double wid;
        double hgt;

        public ResultDetailsPhonePage(calsavikCS_SimpleCalcResults results, bool FromCertificate) : base(designITNavigationPage.eBackButtonStyle.Back)
        {
            mMemberView = new ResultDetailsMemberView(results,FromCertificate) { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            mServiceabilityView = new ResultDetailsServiceabilityView(results) { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            mReactionsView = new ResultDetailsReactionsView(results) { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

            var notes = results.NoteCaptionsAndImages();
            foreach (KeyValuePair<string, string> n in notes)
            {
                // Same "detail" caption test and the same source the installation view uses, so
                // that view and its tab are only made when the view will list at least one entry.
                if (n.Key.StartsWith("detail", System.StringComparison.OrdinalIgnoreCase))
                {
                    mDetailsView = new ResultDetailsInstallationView(results) { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                    ShowDetails = true;
                    break;
                }
            }
            Title = results.ProductAndSectionPretty;
            DoCtor();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // The member view builds its HTML only once it knows a width, so this forwarding is
            // what fills it.
            mMemberView.SizeHasAllocated(width, height);

        }
        public ResultDetailsPhonePage(calsavikCS_MemberBase member, bool FromCertificate = false) : base(designITNavigationPage.eBackButtonStyle.Back)
        {
            mMemberView = new ResultDetailsMemberView(member, FromCertificate) { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            mServiceabilityView = new ResultDetailsServiceabilityView(member) { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            mReactionsView = new ResultDetailsReactionsView(member) { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };


            // Here only the direct Notes are scanned, and the test is on the image name starting
            // with "detail"; the installation view itself then lists every note with an image from
            // NotesRecursive.
            foreach (solsaFen.Results.calsavikCS_InstallationNote n in member.ResultsBase().Notes)
            {
                if (!string.IsNullOrEmpty(n.ImageName))
                {
                    if (n.ImageName.StartsWith("detail", System.StringComparison.OrdinalIgnoreCase))
                    {
                        mDetailsView = new ResultDetailsInstallationView(member) { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                        ShowDetails = true;
                        break;
                    }
                }
            }

            // The title comes from the member's product and section, where the other constructor
            // uses the results' pretty string.
            Title = member.ProductAndSection().ToStringPretty();
            DoCtor();
        }

        void DoCtor()
        {
            mGrid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            mGrid.ColumnDefinitions.Add(new ColumnDefinition { Width =new GridLength(1,GridUnitType.Star) });

            Content = mGrid;

            mBtnGrp1 = Globals.CreateButtonGroup(-1);
            mBtnGrp1.SelectionChanged += this.MBtnGrp1_SelectionChanged;

            if(ShowDetails)
            {
                // With four segments the top row is 90 high, twice the 45 used for three, and the
                // segment widths are larger.
                mGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(90, GridUnitType.Absolute) });

                    List<SfSegmentItem> items2 = new List<SfSegmentItem>()
                    {
                        new SfSegmentItem(){Text="Member", Width=50},
                        new SfSegmentItem(){Text="Serviceability", Width=80},
                        new SfSegmentItem(){Text="Reactions", Width=60},
                        new SfSegmentItem(){Text="Installation", Width=90}
                    };
                    mBtnGrp1.ItemsSource = items2;
            }
            else
            {
                mGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45, GridUnitType.Absolute) });

                var  items = new List<SfSegmentItem>()
                {
                        new SfSegmentItem(){Text="Member", Width=50},
                        new SfSegmentItem(){Text="Serviceability", Width=70},
                        new SfSegmentItem(){Text="Reactions", Width=50}
                };
                mBtnGrp1.ItemsSource = items;
            }

            // The second row takes the remaining height and holds whichever view is chosen.
            mGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            mGrid.Add(mBtnGrp1, 0, 0);


            mStck = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            // mStck must exist before the first segment is selected below, since the selection
            // handler clears and fills it.
            mGrid.Add(mStck, 0, 1);

            // The handler is already attached, so this selection can put the member view in place
            // as the page opens.
            mBtnGrp1.SelectedIndex = 0;
        }

        private void MBtnGrp1_SelectionChanged(object sender, Syncfusion.Maui.Buttons.SelectionChangedEventArgs e)
        {
            // Only one view shows at a time, so the previous one is removed first.
            mStck.Children.Clear();

            // Index 3 only exists when ShowDetails added the fourth segment, which is also the
            // only case in which mDetailsView was built.
            if (mBtnGrp1.SelectedIndex == 0)
                mStck.Children.Add(mMemberView);
            else if (mBtnGrp1.SelectedIndex == 1)
                mStck.Children.Add(mServiceabilityView);
            else if (mBtnGrp1.SelectedIndex == 2)
                mStck.Children.Add(mReactionsView);
            else if (mBtnGrp1.SelectedIndex == 3)
                mStck.Children.Add(mDetailsView);
        }
    }
}
