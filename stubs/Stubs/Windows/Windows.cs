// Stands in for the Windows-only names used outside src/WinUI: the Bindable attribute, WinRT interop, the save picker of DITStorage.cs and imported namespaces.
using Stubs;

namespace Microsoft.UI.Xaml.Data
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BindableAttribute : Attribute
    {
    }
}

namespace Microsoft.Maui
{
    // The platform view of the stand-in window handler, as the Windows head's window would be.
    public class MauiWinUIWindow
    {
        public IntPtr WindowHandle { get; } = IntPtr.Zero;
    }
}

namespace WinRT.Interop
{
    public static class InitializeWithWindow
    {
        public static void Initialize(object target, IntPtr hwnd)
        {
        }
    }
}

namespace Windows.Storage
{
    public sealed class StorageFile
    {
        internal StorageFile(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}

namespace Windows.Storage.Pickers
{
    public sealed class FileSavePicker
    {
        public IDictionary<string, IList<string>> FileTypeChoices { get; } = new Dictionary<string, IList<string>>();

        public string SuggestedFileName { get; set; }

        // A scripted answer gives the path (null: cancel); unanswered, the user saves the suggested
        // name with the first file type in the documents folder.
        public Task<StorageFile> PickSaveFileAsync()
        {
            string ext = FileTypeChoices.Values.SelectMany(v => v).FirstOrDefault() ?? "";
            string name = SuggestedFileName ?? "";
            if (!name.EndsWith(ext, StringComparison.OrdinalIgnoreCase))
            {
                name += ext;
            }
            string proposed = System.IO.Path.Combine(PlatformStandIn.DocumentsFolder, name);
            string path = PlatformStandIn.Ask("Save file: " + name, proposed);
            return Task.FromResult(path == null ? null : new StorageFile(path));
        }
    }
}

namespace Microsoft.UI.Xaml.Media.Imaging { internal static class Placeholder { } }
namespace Windows.UI.ViewManagement { internal static class Placeholder { } }
namespace Windows.Media.Protection.PlayReady { internal static class Placeholder { } }
namespace Windows.UI.WindowManagement.Preview { internal static class Placeholder { } }
