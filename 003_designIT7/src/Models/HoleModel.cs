using solsaFen;

namespace designIT7.Models
{
    /// <summary>
    /// A web hole as the hole list shows it: the engine's hole with its label, its status after
    /// validation and where the user located it from.
    /// </summary>
    public class HoleModel : calsavikMemberHole
    {
        public enum eHoleStatus
        {
            notDesigned,
            Failed,
            Ok
        }

        public HoleModel()
        {
        }

        public HoleModel(HoleModel copy) : base(copy)
        {
            HoleStatus = copy.HoleStatus;
            HoleLabel = copy.HoleLabel;
            LocateFrom = copy.LocateFrom;
            LeftOrRight = copy.LeftOrRight;
            EnteredDimension = copy.EnteredDimension;
        }

        public HoleModel(decimal centrePosition, calsavikEnumHoleShape holeShape, decimal heightDiameter, decimal width)
            : base(centrePosition, holeShape, heightDiameter, width)
        {
            EnteredDimension = centrePosition;
        }

        public HoleModel(decimal centrePosition, calsavikEnumHoleShape holeShape, decimal heightDiameter, decimal width, string locateFrom, string leftOrRight, decimal enteredDimension)
            : base(centrePosition, holeShape, heightDiameter, width)
        {
            LocateFrom = locateFrom;
            LeftOrRight = leftOrRight;
            EnteredDimension = enteredDimension;
        }

        public eHoleStatus HoleStatus { get; set; } = eHoleStatus.notDesigned;

        /// <summary>
        /// "A", "B", ... in order of position.
        /// </summary>
        public string HoleLabel { get; set; } = "";

        /// <summary>
        /// "Support n" the hole is measured from, or empty when measured from the member's end.
        /// </summary>
        public string LocateFrom { get; set; } = "";

        /// <summary>
        /// "left" or "right" of that support.
        /// </summary>
        public string LeftOrRight { get; set; } = "";

        public decimal EnteredDimension { get; set; }

        /// <summary>
        /// The position as the user entered it: from the support when located from one.
        /// </summary>
        public decimal DisplayPosition => string.IsNullOrEmpty(LocateFrom) ? CentrePosition : EnteredDimension;

        public void ResetStatus()
        {
            HoleStatus = eHoleStatus.notDesigned;
            HoleErrorMessage = "";
        }
    }
}
