/*
 * Downloads a list of files one at a time with a single HttpClient and writes each one into its
 * target folder. Progress is reported as the share of files started so far. The first failure or
 * cancellation stops the run. DownloadBytesProgress carries one report: either the file about to
 * be fetched, or an empty name with 1 once every file is done.
 */
using designIT7.Models;

namespace calsavikScreen_MAUI
{
    public class DownloadBytesProgress
    {
        public DownloadBytesProgress(string filename, double percentComplete)
        {
            Filename = filename;
            PercentComplete = percentComplete;
        }

        public string Filename { get; }

        /// <summary>
        /// The share of all files done, 0 to 1.
        /// </summary>
        public double PercentComplete { get; }
    }

    /// <summary>
    /// Fetches a list of files over HTTP into their folders, reporting progress.
    /// </summary>
    public class DownLoads
    {
        readonly List<DownLoadItem> mItems;

        public DownLoads(List<DownLoadItem> items)
        {
            mItems = items;
        }

        /// <summary>
        /// True when every file arrived; a failed or cancelled file leaves nothing behind.
        /// </summary>
        public async Task<bool> PerformDownLoad(IProgress<DownloadBytesProgress> progress, CancellationToken ct)
        {
            using HttpClient client = new HttpClient();
            // Progress is reported before each file, as files done over all files. With 4 items
            // the reports are 0, 0.25, 0.5 and 0.75, then 1 after the loop. An empty list reports
            // only 1 and returns true.
            for (int i = 0; i < mItems.Count; i++)
            {
                DownLoadItem item = mItems[i];
                string target = Path.Combine(item.TargetFolder, item.FileName);
                progress?.Report(new DownloadBytesProgress(item.FileName, (double)i / mItems.Count));
                try
                {
                    using HttpResponseMessage response = await client.GetAsync(item.Url, ct);
                    response.EnsureSuccessStatusCode();
                    byte[] bytes = await response.Content.ReadAsByteArrayAsync(ct);
                    Directory.CreateDirectory(item.TargetFolder);
                    await File.WriteAllBytesAsync(target, bytes, ct);
                }
                catch (Exception ex)
                {
                    // Cancellation also ends up here, so a cancelled run returns false just like a
                    // failed one. Files already written stay on disk, and the later items are
                    // never tried.
                    if (File.Exists(target))
                    {
                        File.Delete(target);
                    }
                    designIT7.Globals.AddToLog("PerformDownLoad", item.Url + ": " + ex.Message);
                    return false;
                }
            }
            progress?.Report(new DownloadBytesProgress("", 1));
            return true;
        }
    }
}
