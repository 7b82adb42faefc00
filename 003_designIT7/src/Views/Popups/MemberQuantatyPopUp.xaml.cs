/*
 * Popup that hosts an environment impact item for the given member detail and records Cancel in
 * PopupResult when it is closed.
 */
using CommunityToolkit.Maui.Views;
using designIT7.Models;

namespace designIT7.Views.Popups;

public partial class MemberQuantatyPopUp : Popup
{
    private EnvironmentImpactItem mMemberQuantityView;
    private MemberDetail  mem;
    public eCloseJob PopupResult;

    public MemberQuantatyPopUp(MemberDetail mem)
    {
        mMemberQuantityView = new EnvironmentImpactItem();
        InitializeComponent();

        mStack.Add(mMemberQuantityView);
        // The member is opened only after the item has been added to the stack.
        mMemberQuantityView.OpenMember(mem);
    }

    private void btnClose_Clicked(object sender, EventArgs e)
    {
        PopupResult = eCloseJob.Cancel;
        Close();
    }
}
