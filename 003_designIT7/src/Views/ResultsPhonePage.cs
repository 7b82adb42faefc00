using designIT7.CustomControls;
using designIT7.ViewModels;
using solsaFen;
using solsaFen.Engineering_Simple;

namespace designIT7.Views;

/// <summary>
/// Phone page showing the results of a simple design in the phone results list.
/// </summary>
public class ResultsPhonePage : BaseContentPage
{
	public ResultsPhonePage(calsavikCS_SimpleDesign design, designITNavigationPage.eBackButtonStyle style) : base(style)
	{
		Title = "Results";
		ResultsSummaryPhoneView view = new ResultsSummaryPhoneView();
		view.viewModel = new ResultsSummaryViewModel();
		view.BindingContext = view.viewModel;
		view.viewModel.LoadData(design);
		Content = view;
	}
}
