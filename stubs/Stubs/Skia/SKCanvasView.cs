// Stands in for SkiaSharp.Views.Maui(.Controls): SKCanvasView draws on a real SkiaSharp surface of its size (or its container's); UseSkiaSharp.
namespace SkiaSharp.Views.Maui
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }
}

namespace SkiaSharp.Views.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder)
        {
            return builder;
        }
    }
}

namespace SkiaSharp.Views.Maui.Controls
{
    public class SKCanvasView : View
    {
        SKImage mSnapshot;

        public SKCanvasView()
        {
            SizeChanged += (s, e) => InvalidateSurface();
        }

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public void InvalidateSurface()
        {
            int w = (int)Measured(v => v.Width > 0 ? v.Width : v.WidthRequest);
            int h = (int)Measured(v => v.Height > 0 ? v.Height : v.HeightRequest);
            if (w <= 0 || h <= 0)
            {
                return;
            }
            SKImageInfo info = new SKImageInfo(w, h);
            using (SKSurface surface = SKSurface.Create(info))
            {
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
                mSnapshot?.Dispose();
                mSnapshot = surface.Snapshot();
            }
        }

        // Its size from the platform, else the size asked for, else (views are not laid out here) that of
        // the nearest container that has one, as a filling layout gives it.
        double Measured(Func<VisualElement, double> size)
        {
            for (Element e = this; e != null; e = e.Parent)
            {
                if (e is VisualElement v && size(v) > 0)
                {
                    return size(v);
                }
            }
            return 0;
        }

        // The picture of the last paint, as the screen would show it (null before the first paint).
        public SKImage Snapshot()
        {
            return mSnapshot;
        }
    }
}
