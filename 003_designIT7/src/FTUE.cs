/*
 * Copies values from current-user registry keys into the app's recent-file lists and DITSettings.
 * DoFTUE reads the numbered RECENT values and sorts the files that exist into certificate files
 * and other files. Each non-empty list is passed to Globals.SaveRecentFiles. It then copies
 * specifier details from STARTUP and reads wind and snow values from the AUS or NZ subkey, chosen
 * by DITSettings.CountryEnum, so the country must be set before the call. Exceptions are
 * swallowed, so callers always get true.
 */
using designIT7;
using solsaFen;
using designIT7.Helpers;
using designIT7.Models;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
namespace designIT7
{
    public class FTUE : designIT7.Services.iFTUE
    {
        public bool DoFTUE()
        {
            try
            {
                RegistryKey registryHkey = Registry.CurrentUser;
                // OpenSubKey opens the key read-only and yields null when it is absent, in which
                // case the whole recent-file import is skipped.
                var ditRegistryAppKey = registryHkey.OpenSubKey(@"SOFTWARE\CALSAVIK LVL\DesignIT\RECENT");


                if (ditRegistryAppKey != null)
                {
                    string recentFileValueName = "";
                    int i = 0;
                    string recentFilestr = null;
                    List<string> SREfiles = new List<string>();
                    List<string> Certificatefiles = new List<string>();
                    // Values R1, R2, R3 and so on are read in order until the first one that is
                    // missing or empty. With R1 and R2 present and R3 absent, two entries are
                    // read. An entry after a gap, such as R4 when R3 is missing, is never reached.
                    while (true)
                    {
                        i += 1;
                        recentFileValueName = "R" + i.ToString();
                        recentFilestr = "";

                        if (ditRegistryAppKey.GetValue(recentFileValueName) != null)
                        {
                            recentFilestr = ditRegistryAppKey.GetValue(recentFileValueName).ToString();
                            if (!string.IsNullOrEmpty(recentFilestr))
                            {
                                // A value may hold extra fields after a comma, and only the text
                                // before the first comma is used as the path, so "C:\a.dcf,3"
                                // becomes "C:\a.dcf".
                                if (recentFilestr.Contains(","))
                                {
                                    recentFilestr = recentFilestr.Split(',')[0];
                                }

                                var fInfo = new FileInfo(recentFilestr);
                                // A listed file that no longer exists is dropped, but the loop
                                // keeps going because the value itself was non-empty.
                                if (fInfo.Exists)
                                {
                                    // The extension is lower-cased before the check, so ".DCF" is
                                    // a certificate file. Any extension without "dcf" goes to the
                                    // SRE list.
                                    if (fInfo.Extension.ToLower().Contains("dcf"))
                                    {
                                        Certificatefiles.Add(recentFilestr);
                                    }
                                    else
                                    {
                                        SREfiles.Add(recentFilestr);
                                    }
                                }

                            }

                        }

                        // recentFilestr is reset to "" at the top of each pass, so a missing value
                        // ends the loop as well as an empty one.
                        if (string.IsNullOrEmpty(recentFilestr)) { break; }

                    }
                    // SaveRecentFiles is called for a category only when at least one existing
                    // file was found for it.
                    if (SREfiles.Count > 0)
                    {
                        Globals.SaveRecentFiles(calsavikEnumSystem.SRE, SREfiles, "");
                    }
                    if (Certificatefiles.Count > 0)
                    {
                        Globals.SaveRecentFiles(calsavikEnumSystem.DCF, Certificatefiles, "");
                    }
                }

                // STARTUP is read even when the RECENT key was absent.
                ditRegistryAppKey = registryHkey.OpenSubKey(@"SOFTWARE\CALSAVIK LVL\DesignIT\STARTUP");
                if (ditRegistryAppKey != null)
                {
                    // Each setting is assigned only when its value exists, so absent values leave
                    // the current DITSettings values unchanged.
                    if (ditRegistryAppKey.GetValue("AUTHOR") != null) { DITSettings.SpecifierName = ditRegistryAppKey.GetValue("AUTHOR").ToString(); }
                    if (ditRegistryAppKey.GetValue("COMPANY") != null) { DITSettings.SpecifierBusinessName = ditRegistryAppKey.GetValue("COMPANY").ToString(); }
                    if (ditRegistryAppKey.GetValue("EMAIL") != null) { DITSettings.SpecifierEmail = ditRegistryAppKey.GetValue("EMAIL").ToString(); }
                    if (ditRegistryAppKey.GetValue("ADDRESS") != null) { DITSettings.SpecifierAddress1 = ditRegistryAppKey.GetValue("ADDRESS").ToString(); }
                    if (ditRegistryAppKey.GetValue("ADDRESS2") != null) { DITSettings.SpecifierAddress2 = ditRegistryAppKey.GetValue("ADDRESS2").ToString(); }
                    if (ditRegistryAppKey.GetValue("CITY") != null) { DITSettings.SpecifierCity = ditRegistryAppKey.GetValue("CITY").ToString(); }
                    if (ditRegistryAppKey.GetValue("POSTCODE") != null) { DITSettings.SpecifierPostCode = ditRegistryAppKey.GetValue("POSTCODE").ToString(); }
                    if (ditRegistryAppKey.GetValue("PHONE") != null) { DITSettings.SpecifierPhone = ditRegistryAppKey.GetValue("PHONE").ToString(); }
                    if (ditRegistryAppKey.GetValue("MOBILE") != null) { DITSettings.SpecifierMobile = ditRegistryAppKey.GetValue("MOBILE").ToString(); }
                    // Australia selects the AUS subkey, and every other country selects NZ.
                    if (DITSettings.CountryEnum == solsaFen.calsavikEnumCountry.Australia)
                    {
                        // -- open the region specific if there
                        ditRegistryAppKey = registryHkey.OpenSubKey(@"SOFTWARE\CALSAVIK LVL\DesignIT\STARTUP\AUS");
                        if (ditRegistryAppKey != null)
                        {
                            if (ditRegistryAppKey.GetValue("WINDCLASS") != null) { DITSettings.ProjectWindClassAUS = ditRegistryAppKey.GetValue("WINDCLASS").ToString(); }
                            // Missing snow values default to altitude "0" and zone "-". The result
                            // is stored as zone|altitude, so SNOWZONE "2" with no altitude gives
                            // "2|0", and neither value gives "-|0".
                            string snowalt = "0";
                            string snowzone = "-";
                            if (ditRegistryAppKey.GetValue("SNOWALTITUDE") != null) { snowalt = ditRegistryAppKey.GetValue("SNOWALTITUDE").ToString(); }
                            if (ditRegistryAppKey.GetValue("SNOWZONE") != null) { snowzone = ditRegistryAppKey.GetValue("SNOWZONE").ToString(); }
                            DITSettings.ProjectSnowDetailsAUS= snowzone + "|" + snowalt;
                        }
                    }
                    else
                    {
                        // -- open the region specific if there
                        ditRegistryAppKey = registryHkey.OpenSubKey(@"SOFTWARE\CALSAVIK LVL\DesignIT\STARTUP\NZ");
                        if (ditRegistryAppKey != null)
                        {
                            if (ditRegistryAppKey.GetValue("WINDCLASS") != null) { DITSettings.ProjectWindClassNZ = ditRegistryAppKey.GetValue("WINDCLASS").ToString(); }
                            string snowalt = "0";
                            string snowzone = "-";
                            if (ditRegistryAppKey.GetValue("SNOWALTITUDE") != null) { snowalt = ditRegistryAppKey.GetValue("SNOWALTITUDE").ToString(); }
                            if (ditRegistryAppKey.GetValue("SNOWZONE") != null) { snowzone = ditRegistryAppKey.GetValue("SNOWZONE").ToString(); }
                            DITSettings.ProjectSnowDetailsNZ = snowzone + "|" + snowalt;
                        }
                    }
                }


            }
            catch (Exception)
            {
            }
            // True is returned even after an exception. Settings assigned before the failure stay
            // assigned.
            return true;
        }


    }
}
