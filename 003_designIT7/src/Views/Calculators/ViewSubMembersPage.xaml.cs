/*
 * Shows a popup, sized from the parent's dimensions, that lists a member calculator together with
 * its transitory sub-members in a desktop results view. For as long as the popup is open, the
 * member and each sub-member have ForSubMembers set and PostProcessVisible cleared; the member's
 * original PostProcessVisible is saved. OnClosed puts back the member's saved flag and clears
 * ForSubMembers on all of them. Choosing a member in the results view opens a MemberPopView for
 * that member.
 */
using CommunityToolkit.Maui.Views;
using solsaFen.Members;
using solsaFen.Sections;
using designIT7.CustomControls;
using designIT7.Models;
using designIT7.ViewModels;
using designIT7.Views.Popups;

namespace designIT7.Views.Calculators;

public partial class ViewSubMembersPage : Popup
{
    private DesktopCalculatorResultsView mResultsView;
    private solsaFen.Members.calsavikCS_MemberCalculator mMember;
    double width;
    double height;
    bool mPostProcessWasVisible;
    public ViewSubMembersPage(solsaFen.Members.calsavikCS_MemberCalculator member,
        DITMenuItem mnu,solsaFen.eCalculatorType calctype,
        solsaFen.calsavikEnumSystem whichsystem, double parentwidth, double parentheight)
    {
        InitializeComponent();
        width = parentwidth;
        height = parentheight;
        // The popup takes 60% of the parent's width and 50% of its height; for example, a 1000×800
        // parent gives a 600×400 popup.
        this.Size = new Microsoft.Maui.Graphics.Size(parentwidth * 0.6, parentheight * 0.5);
        mMember = member;

        var vm = new CalculatorViewModel(mnu, calctype, whichsystem, false);

        this.BindingContext = vm;

        mResultsView = new DesktopCalculatorResultsView(vm)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };

        vm.PostProcessVisible = false;
        vm.AddToCertVisible = false;
        // The original value is saved before it is cleared so that it can be restored when the
        // popup closes.
        mPostProcessWasVisible = member.PostProcessVisible;
        member.PostProcessVisible = false;
        vm.CalculatorMembers.Add(member);
        member.ForSubMembers = true;
        if (member.TransitorySubMembers != null)
        {
            foreach (var mem in member.TransitorySubMembers)
            {
                mem.ForSubMembers = true;
                var memtemp = mem;
                // Each sub-member's PostProcessVisible is set false here, but OnClosed does not
                // put this value back.
                memtemp.PostProcessVisible = false;
                vm.CalculatorMembers.Add(memtemp);
            }
        }

        mResultsView.PopMember += MResultsView_PopMember;

        stckResults.Children.Add(mResultsView);

    }

    private async void MResultsView_PopMember(object? sender, calsavikCS_MemberCalculator e)
    {
        // The parent's dimensions saved in the constructor are passed on, not this popup's own
        // size.
        var popup = new MemberPopView(e, width, height);
        var ret3 = await Application.Current.MainPage.ShowPopupAsync(popup);
    }

    protected override async Task OnClosed(object result, bool wasDismissedByTappingOutsideOfPopup, CancellationToken token = default(CancellationToken))
    {
        // Closing by any route comes through here, so the member's flags go back to their
        // pre-popup state.
        mMember.ForSubMembers = false;
        mMember.PostProcessVisible = mPostProcessWasVisible;
        if (mMember.TransitorySubMembers != null)
        {
            foreach (var mem in mMember.TransitorySubMembers)
            {
                mem.ForSubMembers = false;
            }
        }
        await base.OnClosed(result, wasDismissedByTappingOutsideOfPopup, token);
    }
    private void btnClose_Clicked(object sender, EventArgs e)
    {
        // The post-process flag is restored here and again in OnClosed, which also covers closing
        // by tapping outside.
        mMember.PostProcessVisible = mPostProcessWasVisible;
        this.Close();
    }
}
