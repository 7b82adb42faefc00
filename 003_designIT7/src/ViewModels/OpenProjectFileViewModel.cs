/*
 * Builds the recent-files list for one system. The stored paths come from Globals.GetRecentFiles,
 * and each path that still exists is deserialized as a job. The job's address, reference, name and
 * ProjectFor are copied into a RecentFile row. Paths whose file is gone are skipped, while files
 * that fail to read or parse still appear, flagged with Error. The constructor loads at once, and
 * LoadItems can be called again to rebuild the list in one ReplaceRange.
 */
using solsaFen;
using solsaFen.Members;
using designIT7.Helpers;
using designIT7.Models;
using Newtonsoft.Json;
using System.Collections.Generic;


namespace designIT7.ViewModels
{
    public class OpenProjectFileViewModel : BaseViewModel
    {
        public ObservableRangeCollection<RecentFile> RecentFiles { get; set; }
        /// <summary>
        /// The raw path list from the last load. It still includes paths that were skipped because
        /// the file no longer exists.
        /// </summary>
        public List<string> RecentFileStrings;
        calsavikEnumSystem mWhichSystem;
        public OpenProjectFileViewModel(calsavikEnumSystem whichsystem)
        {
            mWhichSystem = whichsystem;
            RecentFiles = new ObservableRangeCollection<RecentFile>();
            LoadItems();
        }
        public void LoadItems()
        {
            List<RecentFile> tmpRecentFiles = new List<RecentFile>();
            RecentFileStrings = Globals.GetRecentFiles(mWhichSystem);
            foreach (string file in RecentFileStrings)
            {
                if (System.IO.File.Exists(file))
                {
                    System.IO.FileInfo fi = new System.IO.FileInfo(file);
                    // The date is the file's last write time as a local short date, not a value
                    // read from the project.
                    RecentFile TmpRecentFile = new RecentFile() { DateModified = fi.LastWriteTime.ToShortDateString() };
                    // On Android only the bare file name is displayed; other platforms display the
                    // full path.
                    if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.Android)
                    {
                        System.IO.FileInfo loopFile = new System.IO.FileInfo(file);
                        TmpRecentFile.FileName = loopFile.Name;
                    }
                    else { TmpRecentFile.FileName = file; }

                    try
                    {
                        using (System.IO.FileStream fs = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                        using (System.IO.StreamReader sr = new System.IO.StreamReader(fs))
                        {
                            string jsonjob = sr.ReadToEnd();
                            // The job is deserialized with two custom converters registered in the
                            // serializer settings.
                            JsonConverter[] converters = new JsonConverter[] { new solsaFen.calsavikCS_ResultsConverter(), new solsaFen.calsavikCS_WebConverter() };
                            JsonSerializerSettings jsonsettings = new JsonSerializerSettings();
                            jsonsettings.Converters = converters;
                            calsavikCS_Job projectfile = JsonConvert.DeserializeObject<calsavikCS_Job>(jsonjob, jsonsettings);
                            // Sets the certification date only on this in-memory job object;
                            // nothing is written back to the file.
                            projectfile.DIT7CertificationDate = Globals.CERTIFICATION_DATE.ToShortDateString();
                            TmpRecentFile.ProjectAddress = projectfile.FullProjectAddress();
                            TmpRecentFile.ProjectReference = projectfile.ProjectReference;
                            TmpRecentFile.ProjectName = projectfile.ProjectName;
                            TmpRecentFile.ProjectFor = projectfile.ProjectFor;
                            tmpRecentFiles.Add(TmpRecentFile);
                        }
                    }
                    catch (System.Exception)
                    {
                        // The marker is appended directly to the full path with no space,
                        // replacing the short Android name. The row is still added so the failure
                        // is visible. A file whose JSON is just null also ends up here, because
                        // the null job throws on the next line.
                        TmpRecentFile.FileName = file + "*** Error reading this file! ***";
                        TmpRecentFile.Error = true;
                        tmpRecentFiles.Add(TmpRecentFile);
                    }
                }
            }
            RecentFiles.ReplaceRange(tmpRecentFiles);
        }
    }
}
