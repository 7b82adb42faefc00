/*
 * Gets a save-as file path for a project. The synchronous method returns an empty string. The
 * async one shows the Windows save picker, offering the .dit and .designcertificate extensions and
 * suggesting the project name. It returns the chosen path, or an empty string when the user
 * cancels or an exception occurs.
 */
using solsaFen;
using CommunityToolkit.Maui.Storage;
using designIT7.Views.Settings;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static System.Collections.Specialized.BitVector32;

namespace designIT7
{
    public class DITStorage : designIT7.Services.IDITStorage
    {
        public  string GetFileSaveAs(string ProjectName)
        {


            return "";
        }

        public async Task<string> GetAsyncFileSaveAs(string ProjectName)
        {
            try
            {
                var picker = new Windows.Storage.Pickers.FileSavePicker();
                picker.FileTypeChoices.Add("designIT files", new System.Collections.Generic.List<string>() { ".dit", ".designcertificate" });
                // The picker is tied to the native handle of the first open application window, so
                // at least one window must exist when this runs.
                var windowHandle = ((Microsoft.Maui.MauiWinUIWindow)Microsoft.Maui.Controls.Application.Current.Windows[0].Handler.PlatformView).WindowHandle;

                // In a desktop WinUI app the picker must be initialized with an owner window
                // handle before it is shown, otherwise showing it fails.
                WinRT.Interop.InitializeWithWindow.Initialize(picker, windowHandle);
                picker.SuggestedFileName = ProjectName;
                var file = await picker.PickSaveFileAsync();

                if (file != null)
                {
                    return file.Path;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                // Errors go to the shared exception handler, and the caller gets the same empty
                // string as on cancel.
                Globals.HandleException(ex, "Error");
                return "";

            }


        }
    }
}
