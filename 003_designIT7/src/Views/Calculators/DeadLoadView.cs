/*
 * Dead load panel. Two position entries and a picker of the system's dead loads feed
 * DeadLoadViewModel, and the load entry base supplies the Add and Delete flow.
 */
using designIT7.ViewModels;
using solsaFen;

namespace designIT7.Views.Calculators;

/// <summary>
/// Uniformly distributed dead loads along the beam: start, end and a load from the system's list.
/// </summary>
public class DeadLoadView : LoadEntryView
{
	public DeadLoadViewModel ViewModel;

	private Picker mpckLoad;

	public DeadLoadView(calsavikEnumSystem system) : base("Dead loads")
	{
		ViewModel = new DeadLoadViewModel(system);
		BindingContext = ViewModel;
		AddEntry("Start (mm)", nameof(DeadLoadViewModel.StartDeadLoad), "LOAD_LOCATE_AT");
		AddEntry("End (mm)", nameof(DeadLoadViewModel.EndDeadLoad), "LOAD_LOCATE_AT");
		mpckLoad = new Picker { WidthRequest = 100 };
		Globals.SetStyle(mpckLoad, "Picker");
		mpckLoad.SetBinding(Picker.ItemsSourceProperty, nameof(DeadLoadViewModel.DeadLoadDropDownItems));
		// The picker is not one of the required entries, so a change of selection has to re-check
		// Add here.
		mpckLoad.SelectedIndexChanged += (s, e) => mbtnAdd.IsEnabled = CanAdd();
		mpckLoad.Focused += (s, e) => DisplayContextImage?.Invoke(this, new ContextImageEventArgs("FLOORDEADLOAD"));
		AddInput("Dead load (kg/m²)", mpckLoad);
		AddItemList(nameof(DeadLoadViewModel.DeadLoadItems), item => ViewModel.RemoveDeadLoadCommand.Execute(item), "StartPosition", "RightPosition", "Value");
	}

	protected override bool CanAdd()
	{
		// Add needs every required entry filled and a load chosen.
		return base.CanAdd() && mpckLoad?.SelectedItem != null;
	}

	protected override void AddLoad()
	{
		// The view model receives the text of the picked item.
		ViewModel.AddDeadLoad(mpckLoad.SelectedItem.ToString());
	}
}
