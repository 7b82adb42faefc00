// Stands in for Microsoft.Maui.Controls.Compatibility (not served): UseMauiCompatibility turns on the compatibility layouts (RelativeLayout) the app's pages use.
using System.Reflection;

namespace Microsoft.Maui.Controls.Compatibility.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCompatibility(this MauiAppBuilder builder)
        {
            typeof(Element).Assembly.GetType("Microsoft.Maui.Controls.Hosting.CompatibilityCheck")
                .GetMethod("UseCompatibility", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            return builder;
        }
    }
}
