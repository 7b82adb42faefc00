/*
 * Two views that draw images bundled with the app. SVGView takes a file name, gets its bytes
 * through CALSAVIKImagery, and replaces its content with a label, web view, SkiaSharp canvas or
 * image depending on the extension; a tap anywhere on it is raised as Tapped. InteractiveSvg loads
 * an SVG from its own assembly by full manifest resource name onto the one canvas it keeps. Both
 * paint by clearing to white and scaling the picture uniformly to fit the surface.
 */
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace designIT7.CustomControls
{
    /// <summary>
    /// Shows a file the app ships (.svg drawn with SkiaSharp, .html in a web view, other images as
    /// images) by its file name; a tap raises Tapped.
    /// </summary>
    public class SVGView : ContentView
    {
        SKPicture mPicture;
        Size mSize;

        public event EventHandler Tapped;

        public string InputFieldAction { get; set; }

        public string FileName { get; private set; }

        public SVGView()
        {
            TapGestureRecognizer tap = new TapGestureRecognizer();
            // The tap is re-raised with the view as sender, not the recognizer.
            tap.Tapped += (s, e) => Tapped?.Invoke(this, EventArgs.Empty);
            GestureRecognizers.Add(tap);
        }

        public void SetItem(string file, bool allowResize)
        {
            // Passes the view's requested size. When no size has been set these are negative, and
            // the size check in the other overload ignores them.
            SetItem(file, new Size(WidthRequest, HeightRequest), allowResize);
        }

        public void SetItem(string file, Size size, bool allowResize = true)
        {
            FileName = file;
            mSize = size;
            byte[] bytes = CALSAVIKImagery.GetFileBytes(file);
            if (bytes == null)
            {
                // A file that cannot be found shows its name as text instead of failing.
                Content = new Label() { Text = file };
                return;
            }
            string extension = Path.GetExtension(file).ToLowerInvariant();
            if (extension == ".html" || extension == ".htm")
            {
                Content = new WebView() { Source = new HtmlWebViewSource() { Html = System.Text.Encoding.UTF8.GetString(bytes) } };
            }
            else if (extension == ".svg")
            {
                mPicture = new SKSvg().Load(new MemoryStream(bytes));
                SKCanvasView canvas = new SKCanvasView();
                // The canvas is fixed to the given size only when resizing is not allowed and both
                // sides are positive. Otherwise it takes whatever space the layout gives it.
                if (!allowResize && size.Width > 0 && size.Height > 0)
                {
                    canvas.WidthRequest = size.Width;
                    canvas.HeightRequest = size.Height;
                }
                canvas.PaintSurface += Canvas_PaintSurface;
                Content = canvas;
                canvas.InvalidateSurface();
            }
            else
            {
                // The stream factory creates a new MemoryStream over the same bytes on every call,
                // so the image can be loaded again.
                Content = new Image() { Source = ImageSource.FromStream(() => new MemoryStream(bytes)), Aspect = Aspect.AspectFit };
            }
        }

        void Canvas_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            SKCanvas canvas = e.Surface.Canvas;
            canvas.Clear(SKColors.White);
            if (mPicture == null || mPicture.CullRect.Width <= 0 || mPicture.CullRect.Height <= 0)
            {
                return;
            }
            // The picture is scaled by the smaller of the two surface-to-picture ratios and drawn
            // from the top-left. Example: a 300×100 pixel surface and a 150×150 picture give
            // min(2, 0.67), so the picture is drawn at 100×100.
            float scale = Math.Min(e.Info.Width / mPicture.CullRect.Width, e.Info.Height / mPicture.CullRect.Height);
            canvas.Scale(scale);
            canvas.DrawPicture(mPicture);
        }
    }

    /// <summary>
    /// An SVG from an embedded resource, drawn to fit MaxSize.
    /// </summary>
    public class InteractiveSvg : ContentView
    {
        string mResourceId;
        SKPicture mPicture;
        readonly SKCanvasView mCanvas = new SKCanvasView();

        public InteractiveSvg()
        {
            mCanvas.PaintSurface += Canvas_PaintSurface;
            Content = mCanvas;
        }

        public Size MaxSize { get; set; }

        public string ResourceId
        {
            get => mResourceId;
            set
            {
                mResourceId = value;
                mPicture = null;
                // Unlike SVGView, this value must be a full resource name. An empty or unknown
                // name leaves no picture, and the canvas paints plain white.
                Stream stream = string.IsNullOrEmpty(value) ? null : typeof(InteractiveSvg).Assembly.GetManifestResourceStream(value);
                if (stream != null)
                {
                    using (stream)
                    {
                        mPicture = new SKSvg().Load(stream);
                    }
                }
                // MaxSize is read only here, so it must be set before ResourceId to fix the canvas
                // size.
                if (MaxSize.Width > 0 && MaxSize.Height > 0)
                {
                    mCanvas.WidthRequest = MaxSize.Width;
                    mCanvas.HeightRequest = MaxSize.Height;
                }
                mCanvas.InvalidateSurface();
            }
        }

        void Canvas_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            SKCanvas canvas = e.Surface.Canvas;
            canvas.Clear(SKColors.White);
            if (mPicture == null || mPicture.CullRect.Width <= 0 || mPicture.CullRect.Height <= 0)
            {
                return;
            }
            float scale = Math.Min(e.Info.Width / mPicture.CullRect.Width, e.Info.Height / mPicture.CullRect.Height);
            canvas.Scale(scale);
            canvas.DrawPicture(mPicture);
        }
    }
}
