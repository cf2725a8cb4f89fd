/*
 * ProcessImage decodes the photo through an SKCodec so that its EXIF origin can be read. It turns
 * the bitmap upright, has Scaling.Resize limit it by MaxWidthHeight and encodes it as JPEG. Rotate
 * decodes bytes already stored, turns them in the requested direction and re-encodes them at the
 * same quality without rescaling them.
 */
using System.IO;
using Dorrivan.Libs.Image;
using Plugin.Media.Abstractions;
using SkiaSharp;

namespace Dorrivan.DeviceAppEvo.Views.SealCheck.ImageProcessor
{
    /// <summary>
    /// Turns camera photos into the JPEG bytes a seal check stores: upright as the camera held
    /// them, no edge longer than MaxWidthHeight.
    /// </summary>
    public class ImageProcessor : IImageProcessor
    {
        /// <summary>
        /// The limit handed to Scaling.Resize.
        /// </summary>
        private const int MaxWidthHeight = 1024;
        /// <summary>
        /// Quality on SkiaSharp's 0 to 100 scale. Each call to Rotate re-encodes the image, so the
        /// JPEG loss adds up with every turn.
        /// </summary>
        private const int JpegQuality = 85;

        public byte[] ProcessImage(MediaFile mediaFile)
        {
            // The usings dispose in reverse order: bitmap, then codec, then stream.
            using (var stream = mediaFile.GetStream())
            using (var codec = SKCodec.Create(stream))
            using (var bitmap = SKBitmap.Decode(codec))
            {
                // The camera stores its orientation in the EXIF data; the pixels are turned to it.
                var upright = Rotation.Rotate(bitmap, ToRotation(codec.EncodedOrigin));
                var scaled = Scaling.Resize(upright, MaxWidthHeight);

                return Encode(scaled);
            }
        }

        public byte[] Rotate(byte[] imageData, RotationDirection direction)
        {
            using (var bitmap = SKBitmap.Decode(imageData))
            {
                var rotation = direction == RotationDirection.Clockwise
                    ? Rotation.ImageRotation.Clockwise
                    : Rotation.ImageRotation.CounterClockwise;

                return Encode(Rotation.Rotate(bitmap, rotation));
            }
        }

        private static Rotation.ImageRotation ToRotation(SKEncodedOrigin origin)
        {
            // Only these three origins lead to a turn. TopLeft, the mirrored origins and any
            // others map to Original, so the pixels stay as decoded.
            switch (origin)
            {
                case SKEncodedOrigin.RightTop:
                    return Rotation.ImageRotation.Clockwise;
                case SKEncodedOrigin.BottomRight:
                    return Rotation.ImageRotation.UpsideDown;
                case SKEncodedOrigin.LeftBottom:
                    return Rotation.ImageRotation.CounterClockwise;
                default:
                    return Rotation.ImageRotation.Original;
            }
        }

        private static byte[] Encode(SKBitmap bitmap)
        {
            using (var image = SKImage.FromBitmap(bitmap))
            using (var data = image.Encode(SKEncodedImageFormat.Jpeg, JpegQuality))
            {
                // ToArray copies the bytes out of the SKData before the using disposes it.
                return data.ToArray();
            }
        }
    }
}
