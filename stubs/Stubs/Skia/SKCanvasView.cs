// Stands in for SkiaSharp.Views.Maui(.Controls): SKCanvasView draws on a real SkiaSharp surface of its size.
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
            int w = (int)(Width > 0 ? Width : WidthRequest);
            int h = (int)(Height > 0 ? Height : HeightRequest);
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

        // The picture of the last paint, as the screen would show it (null before the first paint).
        public SKImage Snapshot()
        {
            return mSnapshot;
        }
    }
}
