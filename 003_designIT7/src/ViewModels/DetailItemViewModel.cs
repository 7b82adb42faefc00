/*
 * Holds one selected installation note and a bindable list of notes.
 */
namespace designIT7.ViewModels;

public class DetailItemViewModel : BaseViewModel
{
    solsaFen.Results.calsavikCS_InstallationNote? mTheDetail;
    public solsaFen.Results.calsavikCS_InstallationNote TheDetail
    {
        get => mTheDetail;
        // Assigns the field directly, so unlike DetailsList it raises no change notification.
        set => mTheDetail = value;
    }

    /// <summary>
    /// Starts as an empty list rather than null.
    /// </summary>
    Helpers.ObservableRangeCollection<solsaFen.Results.calsavikCS_InstallationNote> mDetailsList= new ();
    public DetailItemViewModel()
    {

    }

    public Helpers.ObservableRangeCollection<solsaFen.Results.calsavikCS_InstallationNote> DetailsList
    {
        get { return mDetailsList; }
        set { SetProperty(ref mDetailsList, value); }
    }
}
