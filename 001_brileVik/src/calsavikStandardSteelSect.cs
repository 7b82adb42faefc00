/*
 * Holds I-beam bearing capacity tables and a catalogue of steel beam sections read from XML
 * resources. calsavikIBeamCapacities keeps separate end-support and intermediate-support tables of
 * calsavikIBeamCapacity rows, finds the row for a given support length, and returns either its
 * unstiffened or its web-stiffened value. calsavikColl_SteelBeams fills itself when constructed
 * from the embedded SteelBeams.xml, then may append a client copy of the same file, turning each
 * BEAM element into a calsavikCS_SteelBeam. Loading and parsing failures surface as
 * calsavikCS_Exception carrying a trace label.
 */
using System;
using System.Collections.Generic;
using static brileVik.calsavikIBeamCapacities;
using solsaFen;

namespace brileVik
{
    [Serializable]
    public class calsavikIBeamCapacities
    {
        /// <summary>
        /// GetCapacityItem scans these rows in list order, so it finds the row that brackets a
        /// length only when Bearing rises from row to row.
        /// </summary>
        public List<calsavikIBeamCapacity> EndCapacities { get; set; }
        public List<calsavikIBeamCapacity> IntermediateCapacities { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public calsavikIBeamCapacities()
        {
            this.EndCapacities = new List<calsavikIBeamCapacity>();
            this.IntermediateCapacities = new List<calsavikIBeamCapacity>();
        }
        /// <summary>
        /// True only when both tables hold at least one row; a lookup reads the first row, so an
        /// empty table makes it throw.
        /// </summary>
        public bool CapacitiesSet() => EndCapacities.Count > 0 & IntermediateCapacities.Count > 0;
        /// <summary>
        /// Both accessors share GetCapacityItem and differ only in which column of the chosen row
        /// they return.
        /// </summary>
        public Double GetCapacityForBearing_NoSitffener(calsavikEnumSupportType SupportType, decimal SupportLength) => this.GetCapacityItem(SupportType, SupportLength).NoStiffener;
        public Double GetCapacityForBearing_WebSitffener(calsavikEnumSupportType SupportType, decimal SupportLength) => this.GetCapacityItem(SupportType, SupportLength).WebStiffener;

        private calsavikIBeamCapacity GetCapacityItem(calsavikEnumSupportType SupportType, decimal SupportLength)
        {
            try
            {
                List<calsavikIBeamCapacity> bears = null;

                // The support type picks the table; any other enum value throws.
                if (SupportType == calsavikEnumSupportType.EndSupport) bears = EndCapacities;
                else if (SupportType == calsavikEnumSupportType.IntermediateSupport) bears = IntermediateCapacities;
                else throw new Exception("Incorrect support type");

                // The first row is the default, and a support length at or below its Bearing
                // returns it unchanged.
                calsavikIBeamCapacity actual = bears[0];

                if (SupportLength>actual.Bearing)
                {
                    Int32 i = 0;
                    foreach (calsavikIBeamCapacity capcity in bears)
                    {
                        // Skips the first row, since it is already held in actual.
                        if (i++ > 0)
                        {
                            // Stops at the first later row whose Bearing exceeds the length,
                            // leaving actual on the row before it; if no row exceeds it, actual
                            // ends on the last row. Example with Bearings 50, 75, 100: a length of
                            // 80 moves actual to 75 and breaks at 100, giving 75; 120 gives 100;
                            // 40 gives 50.
                            if (actual.Bearing <= SupportLength & capcity.Bearing > SupportLength) break;
                            actual = capcity;
                        }
                    }
                }
                return actual;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public enum eBearingType
        {
            End,
            Intermediate
        }

    }

    [Serializable]
    public class calsavikIBeamCapacity
    {
        /// <summary>
        /// The support length from which this row's two capacities apply.
        /// </summary>
        public decimal Bearing { get; set; }
        public Double NoStiffener { get; set; }
        public Double WebStiffener { get; set; }

        public calsavikIBeamCapacity()
        {

        }

        public calsavikIBeamCapacity(decimal bearing, Double nostiffener, Double stiffener)
        { Bearing = bearing; NoStiffener = nostiffener; WebStiffener = stiffener; }
    }

    public class calsavikColl_SteelBeams : List<calsavikCS_SteelBeam>
    {

        public calsavikColl_SteelBeams()
        {
            // Loads the data during construction; the bool that ReadProductData returns is not
            // used here.
            ReadProductData();
        }

        private bool ReadProductData()
        {
            try
            {
                System.Xml.XmlReader reader = System.Xml.XmlReader.Create(calsavikCS_GlobalProcedures.GetResourceStream(this, "SteelBeams.xml"));

                if (!PopulateSteelBeams(reader)) return false;

                // Any exception in this client step is caught and dropped, so the beams already
                // read from the embedded file stay in the list.
                try
                {
                    // Client beams are appended after the embedded ones, so the same ID can appear
                    // twice.
                    if (designITLists.CustomFileData.ClientList != null && designITLists.CustomFileData.ClientList.Count > 0 || designITLists.CustomFileData.Force)
                    {
                        reader = System.Xml.XmlReader.Create(calsavikCS_GlobalProcedures.GetClientResourceStream(this, "SteelBeams.xml"));
                        if (!PopulateSteelBeams(reader)) return false;
                    }
                }
                catch (Exception)
                {  }
                return true;
            }
            catch (calsavikCS_Exception ex)
            {
                // Adds this method's label to the trace of an existing calsavikCS_Exception; any
                // other exception is wrapped in a new one.
                throw ex.AddTrace("ReadFlooringData");
            }
            catch (Exception ex)
            {
                throw new calsavikCS_Exception(ex, "ReadFlooringData");
            }
        }

        /// <summary>
        /// Builds a beam at each BEAM start tag and adds it at the end tag. A field tag outside a
        /// BEAM reaches a null beam and is rethrown as calsavikCS_Exception.
        /// </summary>
        private bool PopulateSteelBeams(System.Xml.XmlReader reader)
        {
            calsavikCS_SteelBeam beam = null;
            // TryParse sets its out value to 0 on failure, so an unparsable D, B or TW stores 0
            // and not the previous beam's value.
            Int32 tmpInt = 0;
            Double tmpDbl = 0;
            try
            {
                while (reader.Read())
                {
                    // A self-closing BEAM element has no separate end tag, so the beam it creates
                    // is never added.
                    if (reader.Name == "BEAM" && reader.IsStartElement())
                    {
                        beam = new calsavikCS_SteelBeam();
                    }
                    if (reader.Name == "BEAM" && !reader.IsStartElement())
                    {
                        this.Add(beam);
                    }

                    switch (reader.Name)
                    {
                        case "ID":
                            // ReadInnerXml moves the reader past the element's end tag.
                            beam.ID = reader.ReadInnerXml().Trim();
                            break;

                        case "TP":
                            // Any TP text other than PFC, including empty text, becomes UB.
                            if (reader.ReadInnerXml().Trim() == "PFC")
                            {
                                beam.BeamType = calsavikCS_SteelBeam.SteelBeamType.PFC;
                            }
                            else
                            {
                                beam.BeamType = calsavikCS_SteelBeam.SteelBeamType.UB;
                            }
                            break;

                        case "D":
                            Int32.TryParse(reader.ReadInnerXml().Trim(), out tmpInt);
                            beam.Depth = tmpInt;
                            break;

                        case "B":
                            Int32.TryParse(reader.ReadInnerXml().Trim(), out tmpInt);
                            beam.Breadth = tmpInt;
                            break;

                        case "TW":
                            // The invariant culture makes '.' the decimal separator on every
                            // machine; exponents and thousands separators are accepted.
                            Double.TryParse(reader.ReadInnerXml().Trim(), System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out tmpDbl);
                            beam.SteelThickness = tmpDbl;
                            break;

                        default:
                            break;
                    }
                }
            }
            catch (calsavikCS_Exception ex)
            {
                throw ex.AddTrace("PopulateFlooring");
            }
            catch (Exception ex)
            {
                throw new calsavikCS_Exception(ex, "PopulateFlooring");
            }
            return true;
        }

    }


    public class calsavikCS_SteelBeam
    {
        public string ID { get; set; }
        public SteelBeamType BeamType { get; set; }
        public Int32 Depth { get; set; }
        public Int32 Breadth { get; set; }
        public Double SteelThickness { get; set; }

        public enum SteelBeamType
        {
            PFC,
            UB

        }

        public override string ToString()
        {
            // The labels match the XML element names that PopulateSteelBeams reads.
            const string outMsg = "ID={0},TP={1},D={2},B={3},TW={4}";
            return string.Format(outMsg, this.ID, this.BeamType.ToString(), this.Depth.ToString(), this.Breadth.ToString(), this.SteelThickness.ToString());
        }

        public calsavikCS_SteelBeam()
        {
        }
    }

}
