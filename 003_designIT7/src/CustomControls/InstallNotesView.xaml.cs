using designIT7.ViewModels;
using Microsoft.Maui.Controls.Xaml;

namespace designIT7.CustomControls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class InstallNotesView : ContentView
{
    private InstallNotesViewModel mViewModel;

    public InstallNotesView()
    {
        InitializeComponent();
        // One view model per control, created here and made the binding context so the list reads
        // its notes.
        mViewModel = new InstallNotesViewModel();
        BindingContext = mViewModel;
    }

    public static readonly BindableProperty NotesProperty = BindableProperty.Create(
        nameof(Notes),
        typeof(string),
        typeof(calsavikLabelNumericEntry),
        "", // Default value
        BindingMode.OneWay,
        null, // Validation Callback
        (bindable, oldValue, newValue) => ((InstallNotesView)bindable).mViewModel.SetInstallNotes((string)newValue)); // PropertyChanged Callback

    public string Notes
    {
        get { return (string)GetValue(NotesProperty); }
        set {
            // The view model receives values through the property-changed callback, which also
            // runs when a binding assigns through SetValue directly.
            SetValue(NotesProperty, value);
        }
    }
}
