// Stand-in for SkiaSharp.Views.Forms: a canvas view that paints into an SKSurface the size of its laid-out area.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        private readonly object _paintLock = new object();

        /// <summary>The size in pixels of the last painted surface; one pixel per unit, as the host has no screen density.</summary>
        public SKSize CanvasSize { get; private set; }

        /// <summary>Paints at once into a new surface; nothing is painted while the view has no area.</summary>
        public void InvalidateSurface()
        {
            var info = new SKImageInfo((int)Math.Round(Width), (int)Math.Round(Height));
            if (info.Width <= 0 || info.Height <= 0) return;
            lock (_paintLock)
            {
                using (var surface = SKSurface.Create(info))
                {
                    CanvasSize = info.Size;
                    OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
                }
            }
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
        }
    }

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

    public static class Extensions
    {
        /// <summary>Color.Default, which has no components, becomes transparent.</summary>
        public static SKColor ToSKColor(this Color color) =>
            color.IsDefault
                ? SKColors.Transparent
                : new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
    }
}
