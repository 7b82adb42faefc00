/*
 * Code-behind for a member list bound to MemberListViewModel, turning taps, edits and drags into
 * calls on public delegate fields that the host page supplies. Several row buttons share one
 * pattern: cast the tapped control's BindingContext to the member, select that member in
 * ItemsListView if it is in Designs, then act on SelectedItem. State is shared through
 * Globals.CurrentJobElement.CurrentJob, whose expand flag and Members list this view writes
 * directly. IsRebuilding suppresses the expand toggle and the rename handling while the list is
 * being rebuilt.
 */
using solsaFen;
using solsaFen.Members;
using CommunityToolkit.Maui.Views;
using designIT7.Views.Popups;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.PdfViewer;
using WinRT;

namespace designIT7.Views;

public partial class MemberListView : ContentView
{
    /// <summary>
    /// OptionsClicked, AddMember, OpenDesign, RemoveDesign, PopMember, OpenMember and
    /// PerformRefresh (through DoPerformRefreash) are called without a null check, so the host must
    /// assign them before those actions can run; TitleChanged and FastMenuSelected are checked
    /// first.
    /// </summary>
    public EventHandler OptionsClicked, TitleChanged, ViewDesignCertificate, ViewProducerStatement, PerformRefresh, FastMenuSelected;
    public EventHandler<bool> AddMember,CheckForDuplicates;
    public EventHandler<calsavikCS_MemberBase> OpenDesign,RemoveDesign,PopMember,OpenMember;
    /// <summary>
    /// While true, chkExpand_CheckedChanged and the rename handling in txtMemberName_Unfocused do
    /// nothing, so rebuilding the list doesn't flip the stored expand flag or reselect rows.
    /// </summary>
    public bool IsRebuilding = false;
    public ViewModels.MemberListViewModel ViewModel;
	public MemberListView()
	{
		InitializeComponent();
        // The view model gets this view and a refresh callback, and its OpenDesign and
        // RemoveDesign are forwarded below with this view as sender.
        ViewModel = new ViewModels.MemberListViewModel(this, DoPerformRefreash);
        ViewModel.OpenDesign += DoOpenDesign;
        ViewModel.RemoveDesign += DoRemoveDesign;
        BindingContext = ViewModel;
        // Read once at construction, so changing the user's ShowFastMenu setting later does not
        // show or hide the row.
        stckUseFastMenu.IsVisible = Globals.CurrentUser.ShowFastMenu;
	}

    private void DoPerformRefreash(object? sender, EventArgs e)
    {
        PerformRefresh(this, new EventArgs());
    }

    private void BtnOptions_Clicked(object sender, EventArgs e)
    {
        // The host handles the options first, then the designs are reloaded to pick up any changes
        // it made.
        OptionsClicked(this, new EventArgs());
        ViewModel.ReloadDesigns();
    }

    private void ChangeExpandImage(object sender, EventArgs e)
    {
        Globals.CurrentJobElement.CurrentJob.MemberListIsExpanded = !Globals.CurrentJobElement.CurrentJob.MemberListIsExpanded; ;
        ViewModel.UpdateExpandImage(true);
    }

    /// <summary>
    /// It toggles the stored flag rather than reading e.Value, then refreshes the expand image from
    /// that flag.
    /// </summary>
    private void chkExpand_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        if (!IsRebuilding)
        {
            Globals.CurrentJobElement.CurrentJob.MemberListIsExpanded = !Globals.CurrentJobElement.CurrentJob.MemberListIsExpanded; ;
            ViewModel.UpdateExpandImage(true);

        }
    }

    private void BtnAdd_Clicked(object sender, EventArgs e)
    {
        // The bool argument is the view model's UseFastMenu value, and the designs are reloaded
        // once the host returns.
        AddMember(this,ViewModel.UseFastMenu);
        ViewModel.ReloadDesigns();
    }

    private void TxtMemberName_TextChanged(object sender, TextChangedEventArgs e)
    {
        if(TitleChanged!=null)
            TitleChanged(this, new EventArgs());
    }

    private void txtMemberName_Unfocused(object sender, FocusEventArgs e)
    {
        // Validation runs even during a rebuild; only the selection and relabelling below are
        // skipped.
        ViewModel.ValidateMemberCode();
        if (!IsRebuilding)
        {
            // The member is selected only if it is found in Designs with ==; if not, SelectedItem
            // keeps its earlier value and nb below may be a different member.
            calsavikCS_MemberBase dsg = (calsavikCS_MemberBase)(((designIT7.CustomControls.calsavikEntry)sender).BindingContext);
            foreach (calsavikCS_MemberBase m in ViewModel.Designs)
            {
                if(m==dsg)
                {
                    ItemsListView.SelectedItem = dsg;
                    break;
                }
            }
            calsavikCS_MemberBase nb = (calsavikCS_MemberBase)ItemsListView.SelectedItem;
            if (nb !=  null)
            {
                bool needSorted = false;
                foreach (calsavikCS_MemberBase m in ViewModel.Designs)
                {
                    // For example, if nb has MemberCode "B1" and its ChildMembers holds m.ID,
                    // m.ParentMemberText becomes "Related to B1".
                    if (nb.ChildMembers.Contains(m.ID))
                    {
                        // Inserted the parent name into the description
                        m.ParentMemberText = "Related to " + nb.MemberCode;
                        needSorted = true;
                    }
                }
                // A refresh is raised only when at least one child was relabelled and a handler is
                // attached.
                if(needSorted & PerformRefresh != null)
                {
                    PerformRefresh(this,new EventArgs());
                }
            }
        }
    }

    private void DoOpenDesign(object Sender, calsavikCS_MemberBase design)
    {
        OpenDesign(this, design);
    }

    private void DoRemoveDesign(object Sender,calsavikCS_MemberBase design)
    {
        RemoveDesign(this, design);
    }

    private void ItemsListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
    {

    }

    private void ItemsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        
    }

    private void chkMenu_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        if (FastMenuSelected != null)
            FastMenuSelected(this, new EventArgs());
    }

    private async void btnOpen_Clicked(object sender, EventArgs e)
    {
        try
        {
            // A failed cast or a failure in OpenMember is caught and passed to
            // Globals.HandleException with the title "Error".
            calsavikCS_MemberBase m = (calsavikCS_MemberBase)((Microsoft.Maui.Controls.ImageButton)sender).BindingContext;
            foreach (calsavikCS_MemberBase m2 in ViewModel.Designs)
            {
                if (m2 == m)
                {
                    ItemsListView.SelectedItem = m2;
                    break;
                }
            }
            calsavikCS_MemberBase nb = (calsavikCS_MemberBase)ItemsListView.SelectedItem;
            if (nb !=  null)
            {
			    OpenMember(this, nb);
            }
        }
        catch(Exception ex)
        {
            Globals.HandleException(ex, "Error");
        }
    }

    private async void btnView_Clicked(object sender, EventArgs e)
    {
        calsavikCS_MemberBase m = (calsavikCS_MemberBase)((Microsoft.Maui.Controls.ImageButton)sender).BindingContext;
        foreach (calsavikCS_MemberBase m2 in ViewModel.Designs)
        {
            if (m2 == m)
            {
                ItemsListView.SelectedItem = m2;
                break;
            }
        }
        calsavikCS_MemberBase nb = (calsavikCS_MemberBase)ItemsListView.SelectedItem;
        if (nb != null)
        {
            // A member flagged for recalculation gets a message box and is not passed to
            // PopMember.
            if (nb.MemberNeedsRecalculation)
            {
                await Globals.MessageBox("The project properies have changed and this member needs to be re-calculated", "Please re-calculate");
            }
            else
            {
                PopMember(this, nb);
            }
        }
    }

    private void txtMemberName_Unfocused_1(object sender, FocusEventArgs e)
    {

    }

    private async void btnEIS_Clicked(object sender, EventArgs e)
    {
        calsavikCS_MemberBase m = (calsavikCS_MemberBase)((Microsoft.Maui.Controls.ImageButton)sender).BindingContext;
        foreach (calsavikCS_MemberBase m2 in ViewModel.Designs)
        {
            if (m2 == m)
            {
                ItemsListView.SelectedItem = m2;
                break;
            }
        }
        calsavikCS_MemberBase nb = (calsavikCS_MemberBase)ItemsListView.SelectedItem;
        if (nb != null)
        {
            // The member is wrapped in a MemberDetail and shown in a quantity popup on the
            // application's main page.
            MemberQuantatyPopUp mqpu = new MemberQuantatyPopUp(new Models.MemberDetail(nb));
            await Application.Current.MainPage.ShowPopupAsync<MemberQuantatyPopUp>(mqpu);
        }
    }

    private void ItemsListView_ItemDragging(object sender, ItemDraggingEventArgs e)
    {
        // Only on drop: the job's Members list is replaced, the item is moved in Designs, and
        // Members is refilled in the new order; dragging index 3 to 0 puts that member first in
        // both.
        if(e.Action == DragAction.Drop)
        {
            Globals.CurrentJobElement.CurrentJob.Members = new List<calsavikCS_MemberBase>();
            ViewModel.Designs.Move(e.OldIndex, e.NewIndex);
            foreach (calsavikCS_MemberBase m in ViewModel.Designs)
                Globals.CurrentJobElement.CurrentJob.Members.Add(m);
            // The move is already done on Designs, so the drag is cancelled and only that move
            // applies.
            e.Cancel= true;
        }
    }
}
