/*
 * Lists animation files that can be downloaded, lets the user download or delete them one at a
 * time or all at once, and keeps the two action buttons in step with how many are already on the
 * device. The constructor binds a new view model and calls ListContent, which reloads the items
 * and sets the button text and enabled state from the count of downloaded items. Tapping a row
 * downloads that file after a software-availability check and a confirmation, or deletes it from
 * the downloads folder. Each path that downloads or deletes then calls ListContent again.
 */
using BrileVik_MAUI;
using designIT7.CustomControls;
using designIT7.Models;
using designIT7.ViewModels;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;
using System.IO;

namespace designIT7.Views.Literature;

public partial class DownloadsView : ContentView
{
    /// <summary>
    /// Flipped once for each row that appears, so only every second row gets the highlight colour.
    /// </summary>
    bool isRowEven = false;
    List<string> lstFilesDown = new List<string>();
    private DownLoadsViewModel ViewModel;

    public DownloadsView()
    {
        InitializeComponent();
        ViewModel = new DownLoadsViewModel();

        BindingContext = ViewModel;
        // Both buttons stay disabled until ListContent has loaded the items and counted the
        // downloads.
        btnDownload.IsEnabled = false;
        btnRemove.IsEnabled = false;
        ListContent();
    }

    /// <summary>
    /// For example, with 5 items of which 2 are downloaded, the button reads "Download rest" and
    /// both buttons are enabled. With 0 downloaded, or an empty list, it reads "Download all" and
    /// Remove is disabled. With 5 of 5, Download is disabled.
    /// </summary>
    private async void ListContent()
    {
        int dwncntr = 0;
        await ViewModel.AskListAnimations();

        foreach(DownLoadFileStatus itm  in ViewModel.Items)
        {
            if(itm.DownLoaded)
            {
                dwncntr++;
            }
        }

        if (dwncntr == 0)
        {
            btnDownload.Text = "Download all";
            btnDownload.IsEnabled = true;
            btnRemove.IsEnabled = false;
            return;
        }

        if (dwncntr < ViewModel.Items.Count)
        {
            btnDownload.Text = "Download rest";
            btnDownload.IsEnabled = true;
            btnRemove.IsEnabled = true;
            return;
        }

        btnDownload.Text = "None to download";
        btnDownload.IsEnabled = false;
        btnRemove.IsEnabled = true;

    }

    /// <summary>
    /// Apply each second row a light background color
    /// </summary>
    private void LV_ItemAppearing(object sender, EventArgs e)
    {
        // Odd rows keep their default background. The colour comes from the application resource
        // CALSAVIK10.
        if (isRowEven)
        {
            ViewCell row = (ViewCell)sender;
            if (row.View != null)
            {
                row.View.BackgroundColor = (Color)Microsoft.Maui.Controls.Application.Current.Resources["CALSAVIK10"];
            }
        }

        isRowEven = !isRowEven;
    }
    private async void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        try
        {
            DownLoadFileStatus fs = (DownLoadFileStatus)e.SelectedItem;

            // Download only goes ahead when CALSAVIKSoftwareAvailable(true) passes. Deletion needs
            // no such check.
            if (!fs.DownLoaded)
            {
                if (await Globals.CALSAVIKSoftwareAvailable(true))
                {
                    // Ask if OK to Download this file
                    string ans = await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayActionSheet("Ok to download?", null, null, "Yes", "No");
                    if (ans == "Yes")
                    {
                        List<DownLoadItem> lstDI = new List<DownLoadItem>();
                        // The source URL is the ANIMATIONURI resource string with the file name
                        // appended. The file is saved under the same name in the downloads folder.
                        DownLoadItem di = new DownLoadItem(Globals.GetResourceString("ANIMATIONURI") + fs.FileName, Globals.GetDownloadsFolder().FullName, fs.FileName);
                        lstDI.Add(di);
                        DownLoadItems(lstDI);
                        // DownLoadItems is async void and is not awaited, so this refresh runs at
                        // once. DownLoadItems refreshes again after its download finishes.
                        ListContent();
                    }
                }
            }
            else
            {
                string ans = await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayActionSheet("Remove from device?", null, null, "Yes", "No");
                if (ans == "Yes")
                {
                    // The path matches the target that the download code builds: the downloads
                    // folder plus the file name.
                    File.Delete(Path.Combine(Globals.GetDownloadsFolder().FullName, fs.FileName));
                    ListContent();
                }
            }


        }
        catch (Exception ex)
        {
            Globals.HandleException(ex, "Error");
        }
    }

    private async void btnDownload_Clicked(object sender, EventArgs e)
    {

        // Any answer other than Constants.Cancel goes ahead with the download.
        string ans = await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayActionSheet(Globals.GetResourceString("ASK_DOWNLOAD"), null, Constants.Cancel, "Yes");
        if (ans != Constants.Cancel)
        { 
            List<DownLoadItem> lstDI = new List<DownLoadItem>();
            string src = Globals.GetResourceString("ANIMATIONURI");

            foreach (DownLoadFileStatus itm in ViewModel.Items)
            {
                if (!itm.DownLoaded)
                {
                    DownLoadItem di = new DownLoadItem(src + itm.FileName, Globals.GetDownloadsFolder().FullName, itm.FileName);
                    lstDI.Add(di);
                }
            }
            // There is no refresh here because DownLoadItems calls ListContent itself once the
            // download is done.
            DownLoadItems(lstDI);
        }

    }


    /// <summary>
    /// Download the defined list of items. Show a progress messageBox
    /// </summary>
    /// <param name="lstDownLoads"></param>
    private async void DownLoadItems(List<DownLoadItem> lstDownLoads)
    {
        // The availability check runs again here, even when the caller has already checked.
        if (await Globals.CALSAVIKSoftwareAvailable(true))
        {
            var dp = new DownLoadProgressPage(lstDownLoads);
            // The progress page is shown modally before PerformDownLoad is awaited. The list is
            // reloaded only after PerformDownLoad returns.
            await Navigation.PushModalAsync(dp);
            await dp.PerformDownLoad();
            ListContent();
        }
    }

    /// <summary>
    /// Remove all earlier downloaded files
    /// </summary>
    private async void btnRemove_Clicked(object sender, EventArgs e)
    {
        string ans = await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayActionSheet(Globals.GetResourceString("ASK_REMOVE"), null, Constants.Cancel, "Yes");
        if (ans != Constants.Cancel)
        {

            // File names are collected from the DownLoaded flags first, and the files are deleted
            // afterwards.
            List<string> lstRemove = new List<string>();
            foreach (DownLoadFileStatus itm in ViewModel.Items)
            {
                if (itm.DownLoaded)
                {
                    lstRemove.Add(itm.FileName);
                }
            }

            DirectoryInfo di = Globals.GetDownloadsFolder();
            foreach (string uri in lstRemove)
            {
                File.Delete(Path.Combine(di.FullName,uri));
            }

            // The list is reloaded so the flags and buttons show the deletions.
            ListContent();

        }

    }


}
