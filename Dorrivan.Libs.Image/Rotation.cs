/*
 * Rotates a bitmap by quarter turns, choosing one of three helpers from the enum value. Each
 * helper allocates a new bitmap, swapping width and height for 90 and 270 degrees, and draws the
 * source through canvas translate and rotate steps that keep every pixel inside the new bounds.
 * The source is not disposed, and the caller owns the result.
 */
using SkiaSharp;

namespace Dorrivan.Libs.Image
{
    public static class Rotation
    {
        public enum ImageRotation
        {
            Original = 0,
            Clockwise = 1,
            UpsideDown = 2,
            CounterClockwise = 3
        }

        public static SKBitmap Rotate(SKBitmap bitmap, ImageRotation rotation)
        {
            // Original, or any value outside the three handled cases, returns the same instance
            // rather than a copy.
            switch (rotation)
            {
                case ImageRotation.Clockwise:
                    return RotateBy90Degrees(bitmap);

                case ImageRotation.UpsideDown:
                    return RotateBy180Degrees(bitmap);

                case ImageRotation.CounterClockwise:
                    return RotateBy270Degrees(bitmap);
            }

            return bitmap;
        }

        private static SKBitmap RotateBy270Degrees(SKBitmap bitmap)
        {
            var rotated = new SKBitmap(bitmap.Height, bitmap.Width);

            using (var surface = new SKCanvas(rotated))
            {
                // Together these four steps send source point (x, y) to (y, W - x), so the
                // source's top-left lands at the bottom-left of the H-by-W target.
                surface.Translate(bitmap.Height, 0);
                surface.RotateDegrees(90);
                surface.Translate(bitmap.Width, bitmap.Height);
                surface.RotateDegrees(180);
                surface.DrawBitmap(bitmap, 0, 0);
            }

            return rotated;
        }


        static SKBitmap RotateBy180Degrees(SKBitmap bitmap)
        {
            var rotated = new SKBitmap(bitmap.Width, bitmap.Height);

            using (var surface = new SKCanvas(rotated))
            {
                surface.Translate(bitmap.Width, bitmap.Height);
                surface.RotateDegrees(180);
                surface.DrawBitmap(bitmap, 0, 0);
            }

            return rotated;
        }

        static SKBitmap RotateBy90Degrees(SKBitmap bitmap)
        {
            var rotated = new SKBitmap(bitmap.Height, bitmap.Width);

            using (var surface = new SKCanvas(rotated))
            {
                // Shifting right by the new width before rotating 90 sends (x, y) to (H - y, x).
                surface.Translate(rotated.Width, 0);
                surface.RotateDegrees(90);
                surface.DrawBitmap(bitmap, 0, 0);
            }

            return rotated;
        }
    }
}
