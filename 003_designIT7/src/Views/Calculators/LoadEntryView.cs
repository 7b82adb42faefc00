namespace designIT7.Views.Calculators;

/// <summary>
/// Shared layout of the load entry panels (dead, live, floor load width and roof loads): a heading
/// with the expand icon, one row of captioned inputs with an Add button, and the list of loads
/// entered so far. Every change to the list is reported through UpdateMainPage.
/// </summary>
public class LoadEntryView : ContentView
{
	public EventHandler UpdateMainPage;
	public EventHandler<ContextImageEventArgs> DisplayContextImage;
	public EventHandler ExpandContract;

	protected VerticalStackLayout mStack;
	protected Grid mEntryGrid;
	protected Button mbtnAdd;
	protected List<Entry> mEntries = new List<Entry>();
	private List<Entry> mPositions = new List<Entry>();
	private Image mImgExpand;
	private bool mExpanded;

	protected LoadEntryView(string title)
	{
		mStack = new VerticalStackLayout { Spacing = 3 };
		Grid hdr = new Grid { ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) } };
		Label lbl = new Label { Text = title };
		Globals.SetStyle(lbl, "LabelHeading2");
		mImgExpand = new Image { Source = "expand.png", HeightRequest = 24, WidthRequest = 24 };
		TapGestureRecognizer tap = new TapGestureRecognizer();
		tap.Tapped += ImgExpand_Tapped;
		mImgExpand.GestureRecognizers.Add(tap);
		hdr.Add(lbl, 0, 0);
		hdr.Add(mImgExpand, 1, 0);
		mStack.Add(hdr);

		mEntryGrid = new Grid { ColumnSpacing = 3, RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto) } };
		mStack.Add(mEntryGrid);
		mbtnAdd = new Button { Text = "Add", IsEnabled = false };
		Globals.SetStyle(mbtnAdd, "calsavikButton");
		mbtnAdd.Clicked += BtnAdd_Clicked;

		Content = new ScrollView { Content = mStack };
	}

	/// <summary>
	/// True while a load value other than its starting 0 has not been added yet (the positions are filled in
	/// for the next load).
	/// </summary>
	public bool EntryStarted()
	{
		return mEntries.Any(e => !string.IsNullOrEmpty(e.Text) && e.Text != "0" && !mPositions.Contains(e));
	}

	public void OnAppearing()
	{
		mEntries.FirstOrDefault()?.Focus();
	}

	/// <summary>
	/// Adds the captioned input in the next column; the caption sits above it.
	/// </summary>
	protected void AddInput(string caption, View input)
	{
		int col = mEntryGrid.ColumnDefinitions.Count;
		mEntryGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
		Label lbl = new Label { Text = caption };
		Globals.SetStyle(lbl, "MicroLabel");
		mEntryGrid.Add(lbl, col, 0);
		mEntryGrid.Add(input, col, 1);
	}

	/// <summary>
	/// A numeric entry bound to the view model; focusing it shows the help image of actionId.
	/// </summary>
	protected Entry AddEntry(string caption, string path, string actionId, bool required = true)
	{
		Entry ent = new Entry { Keyboard = Keyboard.Numeric, WidthRequest = 80 };
		Globals.SetStyle(ent, "GridEntry");
		ent.SetBinding(Entry.TextProperty, path);
		ent.Focused += (s, e) => DisplayContextImage?.Invoke(this, new ContextImageEventArgs(actionId));
		if (actionId == "LOAD_LOCATE_AT")
		{
			mPositions.Add(ent);
		}
		if (required)
		{
			mEntries.Add(ent);
			ent.TextChanged += (s, e) => mbtnAdd.IsEnabled = CanAdd();
		}
		AddInput(caption, ent);
		return ent;
	}

	protected Picker AddPicker(string caption, string itemsPath, string selectedPath, string actionId)
	{
		Picker pck = new Picker { WidthRequest = 100 };
		Globals.SetStyle(pck, "Picker");
		pck.SetBinding(Picker.ItemsSourceProperty, itemsPath);
		pck.SetBinding(Picker.SelectedItemProperty, selectedPath);
		pck.Focused += (s, e) => DisplayContextImage?.Invoke(this, new ContextImageEventArgs(actionId));
		AddInput(caption, pck);
		return pck;
	}

	/// <summary>
	/// Call after the inputs: puts the Add button at the end of the row and the load list under
	/// it. Each row shows the given properties; remove (when given) backs a Delete button.
	/// </summary>
	protected void AddItemList(string itemsPath, Action<object> remove, params string[] columns)
	{
		AddInput("", mbtnAdd);
		CollectionView list = new CollectionView();
		list.SetBinding(ItemsView.ItemsSourceProperty, itemsPath);
		list.ItemTemplate = new DataTemplate(() =>
		{
			Grid row = new Grid { ColumnSpacing = 3, Padding = 2 };
			foreach (string col in columns)
			{
				Label lbl = new Label { WidthRequest = 80 };
				Globals.SetStyle(lbl, "Label");
				lbl.SetBinding(Label.TextProperty, col);
				row.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
				row.Add(lbl, row.ColumnDefinitions.Count - 1, 0);
			}
			if (remove != null)
			{
				Button del = new Button { Text = "Delete" };
				Globals.SetStyle(del, "calsavikButton");
				del.Clicked += (s, e) =>
				{
					remove(((Button)s).BindingContext);
					UpdateMainPage?.Invoke(this, new EventArgs());
				};
				row.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
				row.Add(del, row.ColumnDefinitions.Count - 1, 0);
			}
			return row;
		});
		mStack.Add(list);
	}

	protected virtual bool CanAdd()
	{
		return mEntries.All(e => !string.IsNullOrWhiteSpace(e.Text));
	}

	/// <summary>
	/// Adds the entered load to the view model's list.
	/// </summary>
	protected virtual void AddLoad()
	{
	}

	private void BtnAdd_Clicked(object sender, EventArgs e)
	{
		try
		{
			AddLoad();
			mbtnAdd.IsEnabled = CanAdd();
			UpdateMainPage?.Invoke(this, new EventArgs());
		}
		catch (Exception ex)
		{
			Globals.HandleException(ex, "AddLoad");
		}
	}

	private void ImgExpand_Tapped(object sender, TappedEventArgs e)
	{
		ExpandContract?.Invoke(this, new EventArgs());
		mExpanded = !mExpanded;
		mImgExpand.Source = mExpanded ? "contract.png" : "expand.png";
	}
}
