/*
 * Describes a uniform roof load over a span from a start to an end position. It can optionally
 * carry a wall load, held as wall parameters and exchanged as a string.
 */
using solsaFen.Parameters;

namespace designIT7.Models
{
    public class RoofLoadUDL

    {
        public RoofLoadUDL()
        {
            // Requires Globals.CurrentJobElement to be set, because the initial wall parameters
            // take its current country.
            TheWall = new calsavikCS_WallParameters(Globals.CurrentJobElement.CurrentCountry);
        }

        public decimal StartPosition { get; set; }
        public decimal EndPosition { get; set; }
        public int RoofMass { get; set; }
        public double RLW { get; set; }

        public string IncludeWallLoad { get; set; }

        calsavikCS_WallParameters TheWall;

        /// <summary>
        /// Falls back to the text of a default parameter object when no wall is held.
        /// </summary>
        public string WallLoad { 
            get {

                if (TheWall != null)
                {
                    return TheWall.ToString();
                }
                else
                {
                    return new calsavikCS_WallParameters().ToString();
                }


            }
            set
            {
                // Assignment replaces the wall with one built by the parameterless constructor,
                // dropping the country used at construction, and then loads the raw inputs.
                TheWall = new calsavikCS_WallParameters();
                TheWall.RawInputs = value;
            }
            }

        public bool WallLoadVisible
        {
            get
            {
                // The comparison is exact and case-sensitive, so "yes" or null give false.
                return IncludeWallLoad == "Yes";
            }
        }
        
    }
}
