/*
 * Edits a wall's height and mass as text. On Accept it hands the wall back through
 * AcceptWallParameters and then asks the main page to update.
 */
using System.Globalization;
using System.Windows.Input;
using solsaFen.Parameters;

namespace designIT7.ViewModels.Dialogs
{
    /// <summary>
    /// The height (mm) and mass (kg/m²) of a load bearing wall; Accept hands the wall back.
    /// </summary>
    public class WallLoadViewModel : BaseViewModel
    {
        readonly calsavikCS_WallParameters mWall;
        string mAusWallMass;
        string mWallHeight;

        public EventHandler UpdateMainPage;
        public EventHandler<calsavikCS_WallParameters> AcceptWallParameters;

        public WallLoadViewModel(calsavikCS_WallParameters wall)
        {
            // A null wall is replaced by a default one. The text fields start from its height and
            // mass in invariant culture.
            mWall = new calsavikCS_WallParameters(wall ?? new calsavikCS_WallParameters());
            mWallHeight = mWall.Height.ToString(CultureInfo.InvariantCulture);
            mAusWallMass = mWall.WallMass.ToString(CultureInfo.InvariantCulture);
            AcceptCommand = new Command(Accept);
        }

        public string AusWallMass
        {
            get => mAusWallMass;
            set => SetProperty(ref mAusWallMass, value);
        }

        public string WallHeight
        {
            get => mWallHeight;
            set => SetProperty(ref mWallHeight, value);
        }

        public ICommand AcceptCommand { get; }

        void Accept()
        {
            // Only RawInputs is set from the typed text: the two strings are joined with their
            // units, so 2700 and 40 give "2700 mm, 40 kg/m²".
            mWall.RawInputs = WallHeight + " mm, " + AusWallMass + " kg/m²";
            AcceptWallParameters?.Invoke(this, mWall);
            UpdateMainPage?.Invoke(this, EventArgs.Empty);
        }
    }
}
