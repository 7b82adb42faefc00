/*
 * Keeps, for each country, the list of products a user may pick and the sizes offered for each,
 * stored as one delimited string in settings. BuildList parses a country's settings string into a
 * collection, UpdateItem and GetAvailProd edit and query it, and SaveList writes it back in the
 * same format. ResetProductDefaults builds a fresh default list from the country, region and
 * supplier preference. CreateAUSDefaults runs it once for Australia, guarded by an init flag in
 * settings, and saves the result so later BuildList calls read it.
 */
using System;
using System.Collections.Generic;
using solsaFen;
using designIT7.Helpers;

namespace designIT7.Models
{
    /// <summary>
    /// One product entry. In the stored string its fields come in the order Id, Use, SD, TD, then
    /// the comma-separated sizes.
    /// </summary>
    public class AvailProd
    {
        public string Id { get; set; }
        public bool Use { get; set; }
        public string SD { get; set; }
        public int TD { get; set; }

        /// <summary>
        /// Starts empty for every instance, so entries built with object initializers can add sizes
        /// straight away; BuildList replaces it with a fresh list.
        /// </summary>
        public List<string> AvailSizes = new List<string>();
    }

    /// <summary>
    /// A list of entries kept in stored order; every lookup by Id is a linear scan.
    /// </summary>
    public class AvailProdColl : List<AvailProd>
    {
        /// <summary>
        /// Parses the settings string for the given country: New Zealand reads the NZ setting and
        /// every other country reads the Australian one. Records are separated by '~' and fields by
        /// '|', so "A|True|x|480|s1,s2" gives Id A, Use true, SD x, TD 480 and sizes s1, s2.
        /// Returns null when the setting is null or empty. It also returns null, after reporting
        /// through Globals.HandleException, when any record throws, such as one with fewer than
        /// five fields.
        /// </summary>
        public static AvailProdColl BuildList(calsavikEnumCountry country)
        {
            try
            {
                string data = "";
                if (country == calsavikEnumCountry.NEWZEALAND)
                {
                    data = DITSettings.AvailProdsNZ;
                }
                else
                {
                    data = DITSettings.AvailProdsAus;
                }

                if (!string.IsNullOrEmpty(data))
                {
                    AvailProdColl coll = new AvailProdColl();
                    AvailProd availProd;
                    string[] items = data.Split('~');
                    foreach (string line in items)
                    {
                        availProd = new AvailProd();
                        string[] split = line.Split('|');
                        availProd.Id = split[0];
                        Boolean x;
                        // An unparsable Use field leaves x false rather than failing the record;
                        // in the same way an unparsable TD becomes 0 below.
                        Boolean.TryParse(split[1], out x);
                        availProd.Use = x;
                        availProd.SD = split[2];
                        int y;
                        Int32.TryParse(split[3], out y);
                        availProd.TD = y;
                        // Split always yields at least one element, so an empty sizes field gives
                        // a list holding one empty string, and the list is never empty here.
                        string[] sizes = split[4].Split(',');
                        availProd.AvailSizes = new List<string>();
                        foreach (string size in sizes)
                        {
                            availProd.AvailSizes.Add(size);
                        }
                        // The Id test is case-insensitive. If this entry lacks the size below, it
                        // is inserted just before the last size, so sizes [a, b] become [a, MJ360
                        // 63, b]. Because the list has at least one element, Count - 1 is never
                        // negative.
                        if (availProd.Id.ToUpper() == ("MEYJOIST"))
                        {
                            if (!availProd.AvailSizes.Contains("MJ360 63"))
                                availProd.AvailSizes.Insert(availProd.AvailSizes.Count - 1, "MJ360 63");
                        }
                        coll.Add(availProd);
                    }

                    return coll;
                }
                return null;
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "BuildList");
            }
            return null;
        }

        /// <summary>
        /// Replaces the first entry whose Id matches exactly, case-sensitively unlike GetAvailProd,
        /// or appends the item when none matches. Calling it twice with the same Id therefore
        /// leaves one entry.
        /// </summary>
        public void UpdateItem(AvailProd item)
        {
            Boolean found = false;
            for (int x = 0; x < this.Count; x++)
            {
                if (this[x].Id == item.Id)
                {
                    this[x] = item;
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                this.Add(item);
            }
        }

        /// <summary>
        /// Writes the collection in the format BuildList reads. It stores the result under the
        /// Australian setting for Australia, or under the NZ setting for any other country. Ids, SD
        /// and sizes must not contain '~', '|' or ',' if they are to read back unchanged. An empty
        /// collection stores an empty string, which BuildList then returns as null.
        /// </summary>
        public void SaveList(calsavikEnumCountry country)
        {
            string data = string.Empty;
            foreach (AvailProd item in this)
            {
                // Once the first record is written, data is non-empty, so '~' goes only between
                // records.
                if (!string.IsNullOrEmpty(data))
                {
                    data += "~";
                }
                data += item.Id + "|";
                data += item.Use.ToString() + "|";
                // A null SD concatenates as an empty field, so default entries with no SD save an
                // empty string there.
                data += item.SD + "|";
                data += item.TD.ToString() + "|";
                string sizes = string.Empty;
                foreach (string size in item.AvailSizes)
                {
                    if (!string.IsNullOrEmpty(sizes))
                    {
                        sizes += ",";
                    }
                    sizes += size;
                }
                data += sizes;
            }
            if (country == calsavikEnumCountry.AUSTRALIA)
            {
                DITSettings.AvailProdsAus = data;
            }
            else
            {
                DITSettings.AvailProdsNZ = data;
            }
        }

        /// <summary>
        /// Case-insensitive linear search that returns the first entry with this Id, or null when
        /// none matches; a null Id throws on ToUpper.
        /// </summary>
        public AvailProd GetAvailProd(string Id)
        {
            foreach (AvailProd item in this)
            {
                if (Id.ToUpper() == item.Id.ToUpper())
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a new default collection without touching settings; callers save it with
        /// SaveList. Entries made here leave SD null, and they leave TD at 0 except in the New
        /// Zealand case.
        /// </summary>
        public static AvailProdColl ResetProductDefaults(calsavikEnumCountry Country, string Region, string SuppPref)
        {
            AvailProdColl coll = new AvailProdColl();
            AvailProd availJoist;
            if (Country == calsavikEnumCountry.NEWZEALAND)
            {
                // For New Zealand the single entry takes its sizes from the product with this Id
                // in the current analysis, so a job with an analysis must be loaded before this
                // runs.
                availJoist = new AvailProd() { Id = "MGP8", Use = true, TD = 480 };
                foreach (calsavikCS_Section section in Globals.CurrentJobElement.CurrentAnalysis.ProductCollection.ItemByIDorDescription("MGP8", true, false).FullSizeList)
                {
                    availJoist.AvailSizes.Add(section.DisplayName);
                }

                coll.Add(availJoist);
            }
            else
            {
                string areaPolicy = Region;
                // The region is looked up by name among the Australian regions; if none matches,
                // the method returns an empty collection.
                calsavikCS_Region regionPolicy = calsavikColl_Lists.GetRegions(calsavikEnumCountry.AUSTRALIA).GetItem(areaPolicy, true);
                if (regionPolicy != null)
                {
                    string area = calsavikColl_Regions.GetQuadatoArea(regionPolicy);
                    #region reset

                    // The supplier preference is matched case-insensitively. A null SuppPref
                    // throws here, because this method has no catch. The '|' on bools evaluates
                    // both tests but gives the same result as '||'.
                    if (SuppPref.ToLower().Contains("ntt") | SuppPref.ToLower().Contains("newcastle"))
                    {
                        availJoist = new AvailProd() { Id = "MEYJOIST", Use = true };
                        availJoist.AvailSizes.Add("MJ200 45");
                        availJoist.AvailSizes.Add("MJ240 45");
                        availJoist.AvailSizes.Add("MJ240 63");
                        availJoist.AvailSizes.Add("MJ240 90");
                        availJoist.AvailSizes.Add("MJ300 45");
                        availJoist.AvailSizes.Add("MJ300 63");
                        availJoist.AvailSizes.Add("MJ300 90");
                        availJoist.AvailSizes.Add("MJ360 63");
                        availJoist.AvailSizes.Add("MJ360 90");
                        coll.Add(availJoist);

                        availJoist = new AvailProd() { Id = "MEYSPAN13", Use = true };
                        availJoist.AvailSizes.Add("90 x 35");
                        availJoist.AvailSizes.Add("90 x 45");
                        availJoist.AvailSizes.Add("90 x 63");
                        availJoist.AvailSizes.Add("130 x 35");
                        availJoist.AvailSizes.Add("130 x 45");
                        availJoist.AvailSizes.Add("130 x 63");
                        availJoist.AvailSizes.Add("150 x 35");
                        availJoist.AvailSizes.Add("150 x 45");
                        availJoist.AvailSizes.Add("150 x 63");
                        availJoist.AvailSizes.Add("150 x 75");
                        availJoist.AvailSizes.Add("170 x 35");
                        availJoist.AvailSizes.Add("170 x 45");
                        availJoist.AvailSizes.Add("170 x 63");
                        availJoist.AvailSizes.Add("200 x 35");
                        availJoist.AvailSizes.Add("200 x 45");
                        availJoist.AvailSizes.Add("200 x 63");
                        availJoist.AvailSizes.Add("240 x 45");
                        availJoist.AvailSizes.Add("240 x 63");
                        availJoist.AvailSizes.Add("300 x 45");
                        availJoist.AvailSizes.Add("300 x 63");
                        availJoist.AvailSizes.Add("300 x 75");
                        availJoist.AvailSizes.Add("360 x 45");
                        availJoist.AvailSizes.Add("360 x 63");
                        availJoist.AvailSizes.Add("400 x 45");
                        availJoist.AvailSizes.Add("400 x 63");
                        availJoist.AvailSizes.Add("400 x 75");
                        availJoist.AvailSizes.Add("450 x 63");
                        coll.Add(availJoist);
                    }
                    else
                    {
                        // Otherwise the defaults depend on the area code derived from the region;
                        // any code other than NE or SE leaves the collection empty.
                        if (area == "NE")
                        {
                            availJoist = new AvailProd() { Id = "MEYJOIST", Use = true };
                            availJoist.AvailSizes.Add("MJ200 45");
                            availJoist.AvailSizes.Add("MJ240 45");
                            availJoist.AvailSizes.Add("MJ240 63");
                            availJoist.AvailSizes.Add("MJ240 90");
                            availJoist.AvailSizes.Add("MJ255 63");
                            availJoist.AvailSizes.Add("MJ300 45");
                            availJoist.AvailSizes.Add("MJ300 63");
                            availJoist.AvailSizes.Add("MJ300 90");
                            availJoist.AvailSizes.Add("MJ360 63");
                            availJoist.AvailSizes.Add("MJ360 90");
                            coll.Add(availJoist);

                            availJoist = new AvailProd() { Id = "MEYSPAN13", Use = true };
                            availJoist.AvailSizes.Add("90 x 35");
                            availJoist.AvailSizes.Add("90 x 45");
                            availJoist.AvailSizes.Add("90 x 63");
                            availJoist.AvailSizes.Add("130 x 35");
                            availJoist.AvailSizes.Add("130 x 45");
                            availJoist.AvailSizes.Add("130 x 63");
                            availJoist.AvailSizes.Add("150 x 35");
                            availJoist.AvailSizes.Add("150 x 45");
                            availJoist.AvailSizes.Add("150 x 63");
                            availJoist.AvailSizes.Add("150 x 75");
                            availJoist.AvailSizes.Add("170 x 35");
                            availJoist.AvailSizes.Add("170 x 45");
                            availJoist.AvailSizes.Add("170 x 63");
                            availJoist.AvailSizes.Add("200 x 35");
                            availJoist.AvailSizes.Add("200 x 45");
                            availJoist.AvailSizes.Add("200 x 63");
                            availJoist.AvailSizes.Add("240 x 45");
                            availJoist.AvailSizes.Add("240 x 63");
                            availJoist.AvailSizes.Add("300 x 45");
                            availJoist.AvailSizes.Add("300 x 63");
                            availJoist.AvailSizes.Add("300 x 75");
                            availJoist.AvailSizes.Add("360 x 45");
                            availJoist.AvailSizes.Add("360 x 63");
                            availJoist.AvailSizes.Add("400 x 45");
                            availJoist.AvailSizes.Add("400 x 63");
                            availJoist.AvailSizes.Add("400 x 75");
                            availJoist.AvailSizes.Add("450 x 63");
                            availJoist.AvailSizes.Add("525 x 75");
                            availJoist.AvailSizes.Add("600 x 75");
                            coll.Add(availJoist);
                        }
                        else if (area == "SE")
                        {
                            availJoist = new AvailProd() { Id = "MEYJOIST", Use = true };
                            availJoist.AvailSizes.Add("MJ200 45");
                            availJoist.AvailSizes.Add("MJ240 45");
                            availJoist.AvailSizes.Add("MJ240 63");
                            availJoist.AvailSizes.Add("MJ240 90");
                            availJoist.AvailSizes.Add("MJ255 63");
                            availJoist.AvailSizes.Add("MJ300 45");
                            availJoist.AvailSizes.Add("MJ300 63");
                            availJoist.AvailSizes.Add("MJ300 90");
                            availJoist.AvailSizes.Add("MJ360 63");
                            availJoist.AvailSizes.Add("MJ360 90");
                            coll.Add(availJoist);

                            // Compared with NE, the SE list offers fewer sizes for this entry and
                            // adds a third product entry below.
                            availJoist = new AvailProd() { Id = "MEYSPAN13", Use = true };
                            availJoist.AvailSizes.Add("90 x 63");
                            availJoist.AvailSizes.Add("130 x 45");
                            availJoist.AvailSizes.Add("130 x 63");
                            availJoist.AvailSizes.Add("150 x 35");
                            availJoist.AvailSizes.Add("150 x 45");
                            availJoist.AvailSizes.Add("150 x 63");
                            availJoist.AvailSizes.Add("150 x 75");
                            availJoist.AvailSizes.Add("170 x 35");
                            availJoist.AvailSizes.Add("170 x 45");
                            availJoist.AvailSizes.Add("170 x 63");
                            availJoist.AvailSizes.Add("200 x 35");
                            availJoist.AvailSizes.Add("200 x 45");
                            availJoist.AvailSizes.Add("200 x 63");
                            availJoist.AvailSizes.Add("240 x 45");
                            availJoist.AvailSizes.Add("240 x 63");
                            availJoist.AvailSizes.Add("300 x 45");
                            availJoist.AvailSizes.Add("300 x 63");
                            availJoist.AvailSizes.Add("300 x 75");
                            availJoist.AvailSizes.Add("360 x 45");
                            availJoist.AvailSizes.Add("360 x 63");
                            availJoist.AvailSizes.Add("400 x 45");
                            availJoist.AvailSizes.Add("400 x 63");
                            availJoist.AvailSizes.Add("400 x 75");
                            availJoist.AvailSizes.Add("450 x 63");
                            coll.Add(availJoist);

                            availJoist = new AvailProd() { Id = "MEYSPAN14", Use = true };
                            availJoist.AvailSizes.Add("90 x 45");
                            availJoist.AvailSizes.Add("120 x 45");
                            availJoist.AvailSizes.Add("140 x 45");
                            availJoist.AvailSizes.Add("190 x 45");
                            availJoist.AvailSizes.Add("240 x 45");
                            availJoist.AvailSizes.Add("290 x 45");
                            coll.Add(availJoist);
                        }
                    }
                    #endregion
                }
            }
            return coll;
        }

        /// <summary>
        /// Acts only when the configured country is Australia. It normalises the supplier
        /// preference in settings, then on first run writes the default product list for the given
        /// region to the Australian setting.
        /// </summary>
        public static void CreateAUSDefaults(string Region)
        {
            if (DITSettings.CountryEnum == calsavikEnumCountry.AUSTRALIA)
            {
                // Empty, "no i", "cydetra" and "quadato" preferences are all normalised to
                // Quadato before the NTT check below.
                if (string.IsNullOrEmpty(DITSettings.SuppPref) || DITSettings.SuppPref.ToLower().Contains("no i") | DITSettings.SuppPref.ToLower().Contains("cydetra") | DITSettings.SuppPref.ToLower().Contains("quadato"))
                {
                    DITSettings.SuppPref = "Quadato";
                }
                // This runs after the normalisation above and tests the preference value, so only
                // a preference that was not normalised can be rewritten here. ResetProductDefaults
                // then matches the rewritten value in its supplier-preference branch.
                if (DITSettings.SuppPref.ToLower().Contains("ntt") | DITSettings.SuppPref.ToLower().Contains("newcastle"))
                {
                    DITSettings.SuppPref = "NTT";
                }
                // The flag is set to "1" before the defaults are built, so this block runs only
                // while the stored flag is exactly "0"; any other value skips it.
                if (DITSettings.AUSProdInit == "0")
                {
                    DITSettings.AUSProdInit = "1";
                    ResetProductDefaults(calsavikEnumCountry.AUSTRALIA, Region, DITSettings.SuppPref).SaveList(calsavikEnumCountry.AUSTRALIA);
                }

            }
        }
    }
}
