/*
 * Shows a popup of post-process choices for a selected member and reports the chosen button back
 * to the caller. The constructor builds the buttons first and then sizes the popup from their
 * summed heights. Every choice closes the popup with a result of true before raising UpdatePop
 * with the clicked button as sender. The subscriber can then tell the choices apart by that
 * button's Text or Tag.
 */
using CommunityToolkit.Maui.Views;

using designIT7.CustomControls;
using designIT7.ViewModels;

using solsaFen.Explorer.Data;
using solsaFen.Members;

namespace designIT7.Views.Popups;
    public partial class CalcPostProcessPopup : Popup
    {
        calsavikCS_MemberCalculator SelectedMember;
        CalculatorViewModel mViewModel;
        
        /// <summary>
        /// Carried alongside the member, but nothing in the shown code reads or sets it.
        /// </summary>
        solsaFen.calsavikColl_Brackets.enumDesignBracketsFor type;
        double Width = 0.0; double Height = 0.0;
        double rows = 0.0;
                
        List<calsavikButton> lstbtns;
        public EventHandler<calsavikCS_MemberCalculator> UpdatePop;

        /// <summary>
        /// PopupButtons must run before the loop, because the loop walks lstbtns to build the
        /// height.
        /// </summary>
        public CalcPostProcessPopup(calsavikCS_MemberCalculator selectedmember, CalculatorViewModel viewmodel, double mwidth, double mheight, View theview)
        {
            this.SelectedMember = selectedmember;
            this.mViewModel = viewmodel;

            this.PopupButtons();
            foreach (var btnpop in lstbtns)
            {
                btnpop.HeightRequest = 40;
                // Height starts at 0, so with the four buttons it reaches 4 × 40 = 160.
                this.Height += btnpop.HeightRequest;
            }
            // The extra 51 covers the space outside the buttons, so four buttons give a popup 211
            // tall. The width is taken from mwidth unchanged.
            this.Size = new Microsoft.Maui.Graphics.Size(mwidth, this.Height + 51);
            this.Anchor = theview;
        }

        /// <summary>
        /// The post-process choices: openings in the wall above, and a bracket at either or both
        /// supports (the Tag tells the support, as the results view reads it).
        /// </summary>
        private void PopupButtons()
        {
            lstbtns = new List<calsavikButton>();
            calsavikButton openings = new calsavikButton() { Text = "Openings" };
            openings.Clicked += DesignOpening;
            lstbtns.Add(openings);
            foreach (var (text, tag) in new[] { ("Bracket for Support A", "Left"), ("Bracket for Support B", "Right"), ("Bracket for Both Supports", "Both") })
            {
                calsavikButton bracket = new calsavikButton() { Text = text, Tag = tag };
                bracket.Clicked += DesignBracket;
                lstbtns.Add(bracket);
            }
            VerticalStackLayout stack = new VerticalStackLayout() { Spacing = 2 };
            foreach (calsavikButton btn in lstbtns)
            {
                stack.Children.Add(btn);
            }
            Content = stack;
        }

        private async void DesignOpening(object? sender, EventArgs e)
        {

            // The popup is closed before UpdatePop is raised, so the handler runs after the popup
            // is gone.
            await this.CloseAsync(true);
            if (UpdatePop != null)
            {
                UpdatePop(sender, this.SelectedMember);
            }
        }

        public async void DesignBracket(object? sender, EventArgs e)
        {
            // Shares its path with DesignOpening; only the sender button differs, and it carries
            // the Tag the subscriber reads.
            await this.CloseAsync(true);
            if (UpdatePop != null)
            {
                UpdatePop(sender, this.SelectedMember);
            }
        }

        private async void Btn1_Clicked(object? sender, EventArgs e)
        {

        }

    }
