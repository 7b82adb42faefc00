/*
 * Builds the MAUI app with the community toolkit, the compatibility layer and the Roboto font,
 * then registers the Skia image service behind two interfaces.
 */
using CommunityToolkit.Maui;
using Microsoft.Maui.Controls.Compatibility.Hosting;
using designIT7.Helpers;
using designIT7.Services;

namespace designIT7
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            MauiAppBuilder builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<App>()
                .UseMauiCommunityToolkit()
                .UseMauiCompatibility()
                .ConfigureFonts(fonts =>
                {
                    fonts.AddFont("Roboto-Regular.ttf", "Roboto");
                });

            // Both image interfaces resolve to the same SkiaImageService type through
            // DependencyService, registered before the app is built.
            DependencyService.Register<IImageResize, SkiaImageService>();
            DependencyService.Register<IImageMetrics, SkiaImageService>();
            return builder.Build();
        }
    }
}
