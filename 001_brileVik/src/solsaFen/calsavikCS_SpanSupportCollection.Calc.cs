using System;
using System.Collections.Generic;
using solsaFen.calsavikLoads;

namespace solsaFen
{
    public partial class calsavikCS_SpanSupportCollection
    {
        /// <summary>Regions where no web hole may be placed because of the walls' point loads.</summary>
        public List<calsavikCS_Position> GetConsolidatedInvalidRegions(List<calsavikPointLoad_Wall> Walls)
        {
            throw new NotImplementedException("issue 4");
        }

        public IEnumerable<calsavikCS_Position> GetInvalidBackSpanRegions(List<calsavikPointLoad_Wall> Walls)
        {
            throw new NotImplementedException("issue 4");
        }

        /// <summary>Checks a new web hole against the supports, loads and the holes already placed.</summary>
        public static void ValidateHoles(calsavikCS_SpanSupportCollection SpanSupports, List<calsavikMemberHole> Holes, calsavikMemberHole NewHole, List<calsavikPointLoad_Wall> Walls)
        {
            throw new NotImplementedException("issue 4");
        }

        public static void ValidateSolidHoles(calsavikCS_SolidSection Section, calsavikCS_SpanSupportCollection SpanSupports, List<calsavikMemberHole> Holes, calsavikMemberHole NewHole, List<calsavikPointLoad> PointLoads)
        {
            throw new NotImplementedException("issue 4");
        }
    }
}
