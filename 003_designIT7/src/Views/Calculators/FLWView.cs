/*
 * Floor load width panel. Start, end and width entries feed FLWViewModel, along with a red prompt
 * bound to it; the list has no Delete button.
 */
using designIT7.ViewModels;

namespace designIT7.Views.Calculators;

/// <summary>
/// Floor load widths along the beam. A new width replaces the widths under its start and end.
/// </summary>
public class FLWView : LoadEntryView
{
	public FLWViewModel ViewModel;

	private Entry mtxtFLW;

	public FLWView() : base("Floor load width")
	{
		ViewModel = new FLWViewModel();
		BindingContext = ViewModel;
		Label lblPrompt = new Label { TextColor = Colors.Red };
		Globals.SetStyle(lblPrompt, "Label");
		lblPrompt.SetBinding(Label.TextProperty, nameof(FLWViewModel.AddFLW));
		lblPrompt.SetBinding(VisualElement.IsVisibleProperty, nameof(FLWViewModel.AddFLWVisible));
		// Inserted at index 1 so the prompt sits between the heading and the entry row.
		mStack.Insert(1, lblPrompt);
		AddEntry("Start (mm)", nameof(FLWViewModel.StartLoad), "LOAD_LOCATE_AT");
		AddEntry("End (mm)", nameof(FLWViewModel.EndLoad), "LOAD_LOCATE_AT");
		mtxtFLW = AddEntry("FLW (m)", nameof(FLWViewModel.FLW), "FLW");
		AddItemList(nameof(FLWViewModel.FLWItems), null, "StartPosition", "RightPosition", "Value");
	}

	/// <summary>
	/// Lets the host put the cursor in the width entry.
	/// </summary>
	public void FocusOnFLW()
	{
		mtxtFLW.Focus();
	}

	protected override void AddLoad()
	{
		ViewModel.AddFLWLoad();
	}
}
