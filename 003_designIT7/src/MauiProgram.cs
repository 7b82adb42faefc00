using CommunityToolkit.Maui;
using designIT7.Helpers;
using designIT7.Services;
using SkiaSharp.Views.Maui.Controls.Hosting;
using Syncfusion.Maui.Core.Hosting;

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
                .ConfigureSyncfusionCore()
                .UseSkiaSharp()
                .ConfigureFonts(fonts =>
                {
                    fonts.AddFont("Roboto-Regular.ttf", "Roboto");
                });

            DependencyService.Register<IImageResize, SkiaImageService>();
            DependencyService.Register<IImageMetrics, SkiaImageService>();
            return builder.Build();
        }
    }
}
