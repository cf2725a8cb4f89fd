/*
 * Checks the seal-check photo handling. Picture encodes a JPEG that is red on the left half and
 * blue on the right, so the colour at a pixel shows how the image was scaled or turned. A 3000 by
 * 1500 photo must come out as 1024 by 512, which keeps the 2:1 ratio. Setting the static
 * PictureToReturn to null makes the capture return no picture, and the TakeImage task must then
 * fail with a cancellation.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using DeviceAppEvo.Tests.Platform;
using Dorrivan.DeviceAppEvo.Views.SealCheck.ImageProcessor;
using Dorrivan.DeviceAppEvo.Views.SealCheck.TakeImageService;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SkiaSharp;
using Xunit;

namespace DeviceAppEvo.Tests.Views
{
    /// <summary>The seal-check photos: scaled down, turned, and a cancelled capture.</summary>
    [Collection(PhoneState.Name)]
    public class ImageProcessorTests
    {
        /// <summary>A JPEG, red on its left half and blue on its right.</summary>
        internal static byte[] Picture(int width, int height)
        {
            using var bitmap = new SKBitmap(width, height);
            using (var canvas = new SKCanvas(bitmap))
            {
                // The blue fill comes first so that the red rectangle painted after it covers the
                // left half.
                canvas.Clear(SKColors.Blue);
                canvas.DrawRect(0, 0, width / 2f, height, new SKPaint { Color = SKColors.Red });
            }

            // Quality 100 keeps the colours close to pure red and blue, and the asserts' threshold
            // of 200 allows for JPEG error.
            return SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 100).ToArray();
        }

        [Fact]
        public async Task Image_processor_scales_photos_down_and_turns_them_a_quarter_either_way()
        {
            var processor = new ImageProcessor();
            var photo = new MediaFile("photo.jpg", () => new MemoryStream(Picture(3000, 1500)));

            using var scaled = SKBitmap.Decode(processor.ProcessImage(photo));
            // Turning a 40 by 20 image a quarter gives 20 by 40, so (10,5) lies in the top half
            // and (10,35) in the bottom.
            using var clockwise = SKBitmap.Decode(processor.Rotate(Picture(40, 20), RotationDirection.Clockwise));
            using var counterClockwise = SKBitmap.Decode(processor.Rotate(Picture(40, 20), RotationDirection.CounterClockwise));
            MediaImplementation.PictureToReturn = null;
            // The task is kept and awaited only at the end, where the cancellation is expected.
            var cancelled = new TakeImageService(new MediaImplementation(), processor).TakeImage();

            Assert.Equal((1024, 512), (scaled.Width, scaled.Height));
            // The red left half turns to the top clockwise, and to the bottom counterclockwise.
            Assert.True(clockwise.GetPixel(10, 5).Red > 200 && clockwise.GetPixel(10, 35).Blue > 200);
            Assert.True(counterClockwise.GetPixel(10, 35).Red > 200 && counterClockwise.GetPixel(10, 5).Blue > 200);
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => cancelled);
        }
    }
}
