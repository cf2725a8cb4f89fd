/*
 * Shrinks a bitmap so its longer side fits a limit while keeping the aspect ratio, and returns the
 * same instance when it already fits. The public Resize computes a single factor. The private
 * overload first turns any bitmap that is neither Bgra8888 nor Rgba8888 into a Bgra8888 copy and
 * retries.
 */
using System;
using SkiaSharp;

namespace Dorrivan.Libs.Image
{
    public static class Scaling
    {
        public static SKBitmap Resize(SKBitmap bitmap, int maxWidthHeight)
        {
            var scaleFactor = GetScaleFactor(bitmap.Width, bitmap.Height, maxWidthHeight);

            return Resize(bitmap, scaleFactor);

        }

        static SKBitmap Resize(SKBitmap bitmap, float scaleFactor)
        {
            if (scaleFactor.Equals(1))
            {
                return bitmap;
            }

            if (ShouldApplyWorkaround(bitmap))
            {
                return Resize(ChangeToValidColorType(bitmap), scaleFactor);
            }

            // The cast truncates, so a width of 999.9 becomes 999.
            var width = (int)(bitmap.Width * scaleFactor);
            var height = (int)(bitmap.Height * scaleFactor);

            return bitmap.Resize(new SKImageInfo(width, height), SKFilterQuality.High);
        }

        static bool ShouldApplyWorkaround(SKBitmap bitmap)
        {
            return bitmap.ColorType != SKColorType.Bgra8888 &&
                   bitmap.ColorType != SKColorType.Rgba8888;
        }

        static SKBitmap ChangeToValidColorType(SKBitmap bitmap)
        {
            var newBitmap = new SKBitmap(bitmap.Info);

            bitmap.CopyTo(newBitmap, SKColorType.Bgra8888);

            return newBitmap;
        }

        static float GetScaleFactor(int width, int height, int maxWidthHeight)
        {
            if (width > maxWidthHeight || height > maxWidthHeight)
            {
                // The smaller ratio bounds both sides: 4000x3000 with a limit of 1000 gives 0.25
                // and 0.333, so 0.25 yields 1000x750.
                float x = (float)maxWidthHeight / width, y = (float)maxWidthHeight / height;

                return x < y ? x : y;
            }

            return 1;
        }
    }
}
