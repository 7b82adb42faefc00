using CALSAVIKHelpers;
using calsavikScreen_MAUI;
using CommunityToolkit.Mvvm.DependencyInjection;
using designIT7.Helpers;
using designIT7.Models;
using Microsoft.Maui.Graphics;


using Microsoft.Maui.Storage;
using Microsoft.VisualBasic;

namespace designIT7.ViewModels
{
    /// <summary>
    /// Lists literature files and whether each one is already in the Downloads folder.
    /// </summary>
    public class DownLoadsViewModel : BaseViewModel
    {
        #region Public Properties

        /// <summary>
        /// Items to be bound to the Downloads Page
        /// </summary>
        public ObservableRangeCollection<DownLoadFileStatus> Items { get; set; }
        #endregion


        #region Constructor

        public DownLoadsViewModel()
        {
            Items = new ObservableRangeCollection<DownLoadFileStatus>();
        }

        #endregion

        /// <summary>
        /// Get the list of literature files and whether each has been downloaded into Items
        /// </summary>
        public async Task<bool> AskListAnimations()
        {
            try
            {
                //Get the list of files
                ObservableRangeCollection<DownLoadFileStatus> dstatus =
                    new ObservableRangeCollection<DownLoadFileStatus>(await ListContent());

                Items.ReplaceRange(dstatus);

                // all is well
                return true;
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "Error");
                return false;
            }
        }

        #region Common shared procedures for Animations

        /// <summary>
        /// Assembles the list of literature files and checks whether each already exists in the Downloads folder
        /// </summary>
        private async Task<List<DownLoadFileStatus>> ListContent()
        {
            // The list to return
            List<DownLoadFileStatus> dstatus = new List<DownLoadFileStatus>();

            // Get a list of files from the Downloads folder
            DirectoryInfo d = Globals.GetDownloadsFolder();

            // get a list of filenames to check
            List<string> fileslist = GetFileNamesList();

            // go through the list and decide whether the file exists already or not
            bool bexists = false;
            // The folder is listed again for every name, and names are matched without regard to
            // case.
            foreach (string item in fileslist)
            {
                foreach (FileInfo f in d.GetFiles())
                {
                    // Reset for each file so that only a match found in the inner loop counts.
                    bexists = false;
                    if (f.Name.ToUpper() == item.ToUpper())
                    {
                        bexists = true;
                        break;
                    }
                }
                // When the folder holds no files, every item is marked as not downloaded.
                dstatus.Add(new DownLoadFileStatus(item, bexists));

            }

            return dstatus;
        }

        /// <summary>
        /// Delete the Downloads folder
        /// </summary>
        private bool ClearAnimations()
        {
            try
            {
                // DirectoryInfo.Delete without recursion throws if the folder is not empty; the
                // error is handled and false is returned.
                Globals.GetDownloadsFolder().Delete();

                return true;
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "Error");
                return false;
            }
        }

        private List<string> GetFileNamesList()
        {
            List<string> fl = new List<string>();
            List<LiteratureItemSubGroup> Groups = LiteratureItemSubGroup.AllGroups();

            foreach (LiteratureItemSubGroup ss in Groups)
            {
                foreach (LiteratureItem ll in ss.Items)
                {
                    // Only PDFs that ImageExists does not report are listed; duplicate names
                    // across groups are listed more than once.
                    if (!CALSAVIKHelpers.CALSAVIKImagery.ImageExists(ll.PDF))
                    {
                        fl.Add(ll.PDF);
                    }
                    
                }
            }

            return fl;
        }
    }
    #endregion

}
