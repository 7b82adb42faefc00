/*
 * Live load panel whose input depends on the system. Non-commercial systems show a picker of live
 * loads. Commercial systems show a button that opens the floor live load popup and keeps the text
 * it returns. Add passes the view model either the picked item's text or that kept text.
 */
using designIT7.ViewModels;
using solsaFen;

namespace designIT7.Views.Calculators;

/// <summary>
/// Uniformly distributed live loads along the beam. Commercial floors take their live load from
/// the floor live load popup; other systems pick one of the analysis' live loads.
/// </summary>
public class LiveLoadView : LoadEntryView
{
	public LiveLoadViewModel ViewModel;

	private Picker mpckLoad;
	private Button mbtnCommLL;

	public LiveLoadView(calsavikEnumSystem system, string defaultLiveLoad) : base("Live loads")
	{
		ViewModel = new LiveLoadViewModel(system, defaultLiveLoad);
		BindingContext = ViewModel;
		AddEntry("Start (mm)", nameof(LiveLoadViewModel.StartLiveLoad), "LOAD_LOCATE_AT");
		AddEntry("End (mm)", nameof(LiveLoadViewModel.EndLiveLoad), "LOAD_LOCATE_AT");
		// Items are displayed through ToStringPretty, but the value added later comes from the
		// item's ToString.
		mpckLoad = new Picker { ItemDisplayBinding = new Binding("ToStringPretty") };
		Globals.SetStyle(mpckLoad, "Picker");
		mpckLoad.SetBinding(Picker.ItemsSourceProperty, nameof(LiveLoadViewModel.LiveLoadDropDownItems));
		mpckLoad.SetBinding(VisualElement.IsVisibleProperty, nameof(LiveLoadViewModel.IsNotCommercial));
		mpckLoad.SetBinding(VisualElement.WidthRequestProperty, nameof(LiveLoadViewModel.LiveLoadWidth));
		mpckLoad.SelectedIndexChanged += (s, e) => mbtnAdd.IsEnabled = CanAdd();
		mpckLoad.Focused += (s, e) => DisplayContextImage?.Invoke(this, new ContextImageEventArgs("FLOORLIVELOAD"));
		mbtnCommLL = new Button();
		Globals.SetStyle(mbtnCommLL, "calsavikButton");
		mbtnCommLL.SetBinding(Button.TextProperty, nameof(LiveLoadViewModel.CommLLText));
		mbtnCommLL.SetBinding(VisualElement.IsVisibleProperty, nameof(LiveLoadViewModel.IsCommercial));
		mbtnCommLL.Clicked += BtnCommLL_Clicked;
		AddInput("Live load", new HorizontalStackLayout { mpckLoad, mbtnCommLL });
		AddItemList(nameof(LiveLoadViewModel.LiveLoadItems), item => ViewModel.RemoveLiveLoad.Execute(item), "StartPosition", "RightPosition", "Value");
	}

	protected override bool CanAdd()
	{
		// A commercial floor needs no picker choice, only the filled entries.
		return base.CanAdd() && (ViewModel.IsCommercial || mpckLoad?.SelectedItem != null);
	}

	protected override void AddLoad()
	{
		// CommLLText is both the caption of the button and the load added for commercial floors.
		ViewModel.AddLiveLoad(ViewModel.IsCommercial ? ViewModel.CommLLText : mpckLoad.SelectedItem.ToString());
	}

	private async void BtnCommLL_Clicked(object sender, EventArgs e)
	{
		// The popup opens with the current text, 800 wide and as tall as the main page.
		Popups.FLLpopup popup = new Popups.FLLpopup(ViewModel.CommLLText, 800, Application.Current.MainPage.Height);
		object result = await Application.Current.MainPage.ShowPopupAsync(popup);
		// A cancelled or empty popup result keeps the previous live load text.
		if (!string.IsNullOrEmpty(result as string))
		{
			ViewModel.CommLLText = (string)result;
		}
	}
}
