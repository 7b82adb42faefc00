// Stands in for SkiaSharp.Extended.Svg's SKSvg, handing the work to Svg.Skia.
namespace SkiaSharp.Extended.Svg
{
    public class SKSvg
    {
        readonly global::Svg.Skia.SKSvg mSvg = new global::Svg.Skia.SKSvg();

        public SKPicture Picture { get; private set; }

        public SKSize CanvasSize { get; private set; }

        public SKPicture Load(Stream stream)
        {
            Picture = mSvg.Load(stream);
            // CanvasSize is the picture's cull rectangle here, not the SVG's declared width and
            // height.
            CanvasSize = Picture == null ? SKSize.Empty : new SKSize(Picture.CullRect.Width, Picture.CullRect.Height);
            return Picture;
        }
    }
}
