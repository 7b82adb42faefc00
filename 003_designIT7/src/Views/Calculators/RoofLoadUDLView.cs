/*
 * Builds the roof load form on LoadEntryView's helpers and binds each control to a
 * RoofLoadUDLViewModel made for the given beam length. Adding and removing segments is left to
 * that model. The wall button shows only while the model's WallLoadVisible is true, and its popup
 * writes the chosen wall back into the model.
 */
using designIT7.ViewModels;

namespace designIT7.Views.Calculators;

/// <summary>
/// Roof loads parallel to the beam: a segment with its roof mass, roof load width and, when asked
/// for, the wall it carries. A segment replaces the part of the full-length default it covers.
/// </summary>
public class RoofLoadUDLView : LoadEntryView
{
	public RoofLoadUDLViewModel ViewModel;

	public RoofLoadUDLView(decimal beamLength) : base("Roof uniform loads")
	{
		// The model is created and set as BindingContext before any control is added, so every
		// binding path below resolves against it.
		ViewModel = new RoofLoadUDLViewModel(beamLength);
		BindingContext = ViewModel;
		AddPicker("Locate from", nameof(RoofLoadUDLViewModel.PosFromList), nameof(RoofLoadUDLViewModel.LocateFrom), "ROOF_LOAD_OFFSET");
		AddEntry("Start (mm)", nameof(RoofLoadUDLViewModel.StartPosition), "LOAD_LOCATE_AT");
		AddEntry("End (mm)", nameof(RoofLoadUDLViewModel.EndPosition), "LOAD_LOCATE_AT");
		AddPicker("Roof mass (kg/m²)", nameof(RoofLoadUDLViewModel.RMList), nameof(RoofLoadUDLViewModel.SelectedRM), "ROOF_MASS");
		AddEntry("RLW (m)", nameof(RoofLoadUDLViewModel.RLW), "RLW_MENU");
		AddPicker("Wall load", nameof(RoofLoadUDLViewModel.YesNoList), nameof(RoofLoadUDLViewModel.SelectedYesNo), "SUPPORTING_ROOF_LOADS");
		Button btnWall = new Button();
		Globals.SetStyle(btnWall, "calsavikButton");
		btnWall.SetBinding(Button.TextProperty, nameof(RoofLoadUDLViewModel.WallLoadText));
		btnWall.SetBinding(VisualElement.IsVisibleProperty, nameof(RoofLoadUDLViewModel.WallLoadVisible));
		btnWall.Clicked += BtnWall_Clicked;
		AddInput("Wall", btnWall);
		// Each listed item's remove action runs the model's RemoveRoofLoadUDL command with that
		// item.
		AddItemList(nameof(RoofLoadUDLViewModel.RoofUDLItems), item => ViewModel.RemoveRoofLoadUDL.Execute(item),
			"StartPosition", "EndPosition", "RoofMass", "RLW", "IncludeWallLoad");
	}

	protected override void AddLoad()
	{
		ViewModel.AddRoofUDL();
	}

	/// <summary>
	/// The popup starts from the model's current wall and the view's size. Only an accepted wall
	/// updates both WallLoad and the button caption, so closing without accepting leaves both as
	/// they were.
	/// </summary>
	private async void BtnWall_Clicked(object sender, EventArgs e)
	{
		WallLoadView vw = new WallLoadView(ViewModel.WallLoad, Width, Height, true);
		vw.ViewModel.AcceptWallParameters += (s, wall) =>
		{
			ViewModel.WallLoad = wall;
			ViewModel.WallLoadText = wall.ToString();
		};
		await Application.Current.MainPage.ShowPopupAsync(vw);
	}
}
