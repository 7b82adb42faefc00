using CommunityToolkit.Maui.Views;

using designIT7.CustomControls;
using designIT7.UnitsConversions;
using designIT7.ViewModels;

using solsaFen.Explorer.Data;
using solsaFen.Members;

namespace designIT7.Views.Popups;
    public partial class CalcPostProcessPopup : Popup
    {
        calsavikCS_MemberCalculator SelectedMember;
        CalculatorViewModel mViewModel;
        
        solsaFen.calsavikColl_Brackets.enumDesignBracketsFor type;
        double Width = 0.0; double Height = 0.0;
        double rows = 0.0;
                
        List<calsavikButton> lstbtns;
        /// <summary>
        /// Raised after the popup has closed, with the member passed to the constructor as the
        /// argument.
        /// </summary>
        public EventHandler<calsavikCS_MemberCalculator> UpdatePop;

        public CalcPostProcessPopup(calsavikCS_MemberCalculator selectedmember, CalculatorViewModel viewmodel, double mwidth, double mheight, View theview)
        {
            this.SelectedMember = selectedmember;
            this.mViewModel = viewmodel;

            // Must run before the loop below, which reads lstbtns.
            this.PopupButtons();
            foreach (var btnpop in lstbtns)
            {
                btnpop.HeightRequest = 40;
                // Height grows by 40 per button, so the popup height tracks the number of buttons.
                this.Height += btnpop.HeightRequest;
            }
            // The 51 is added on top of the button stack; for example, three buttons give 3 × 40 +
            // 51 = 171.
            this.Size = new Microsoft.Maui.Graphics.Size(mwidth, this.Height + 51);
            this.Anchor = theview;
        }

        private async void DesignOpening(object? sender, EventArgs e)
        {

            // Closing is awaited before UpdatePop is raised, so the handler runs once the popup is
            // gone.
            await this.CloseAsync(true);
            if (UpdatePop != null)
            {
                UpdatePop(sender, this.SelectedMember);
            }
        }

        public async void DesignBracket(object? sender, EventArgs e)
        {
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
