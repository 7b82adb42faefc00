/*
 * Builds a view model from the input's value and binds it to the page; when the view model raises
 * Accepted, the string goes to UpdateMainPage and the page pops itself.
 */
#pragma warning disable
using System;
namespace designIT7.Views;
public partial class CommercialDeadLoadPage : global::Microsoft.Maui.Controls.ContentPage
{
private global::designIT7.ViewModels.CommercialFloorLoadViewModel ViewModel;
public global::System.EventHandler<string> UpdateMainPage;
public CommercialDeadLoadPage(galriTia.calsavikSCR_InputFieldLabelAndCommand chhfld)
	{
		InitializeComponent();
		// An argument that is not a calsavikSCR_Input makes this cast throw InvalidCastException.
		ViewModel = new global::designIT7.ViewModels.CommercialFloorLoadViewModel(((galriTia.calsavikSCR_Input)chhfld).Value, false);
		this.BindingContext = this.ViewModel;
		ViewModel.Accepted += AcceptPressed;
	}
	protected override void OnAppearing()
	{
		base.OnAppearing();
		// Runs on every appearance, using svgView's current size.
		this.svgView.SetItem("commercialfloordeadload.html", new global::Microsoft.Maui.Graphics.Size(this.svgView.Width, this.svgView.Height), false);
	}
	private async void AcceptPressed(object sender, string e)
	{
		// Subscribers receive the result before the page leaves the navigation stack.
		this.UpdateMainPage.Invoke(this, e);
		await this.Navigation.PopAsync();
	}
}
