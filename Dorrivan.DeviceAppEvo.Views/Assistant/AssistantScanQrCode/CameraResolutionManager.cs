/*
 * Chooses the camera resolution for the ZXing scanner and fits the preview into the available
 * space. CameraResolutionSelector prefers resolutions whose width-to-height ratio is below 1.5.
 * From those it takes the tallest, stores it in TargetResolution and then calls the callback.
 * GetOptimalCameraSize depends on that stored value: it swaps width and height for portrait and
 * scales the preview to the stored ratio. Until a resolution has been selected it returns (-1, 1).
 */
using System;

using ZXing.Mobile;

using System.Collections.Generic;
using System.Linq;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantScanQrCode
{
    public class CameraResolutionManager
    {
        #region Fields

        /// <summary>
        /// A ratio at or above this counts as widescreen. For example, 1920x1080 (1.78) is left out
        /// and 640x480 (1.33) is kept.
        /// </summary>
        private const Double WidescreenAspectRatio = 1.5;        // 3 (width) : 2 (height)

        #endregion

        #region Properties

        public CameraResolution TargetResolution { get; private set; }

        #endregion


        #region Methods

        /// <summary>
        /// With an empty list, Any is false and Max runs on an empty sequence, which throws
        /// InvalidOperationException. If every resolution is widescreen, the tallest one is used
        /// anyway.
        /// </summary>
        public CameraResolution CameraResolutionSelector(
                List<CameraResolution> availableResolutions,
                Action onTargetResolutionSelected)
        {
            if (HasAnyNonWidescreenResolutions(availableResolutions))
            {
                var nonWidescreenResolutions = GetNonWidescreenResolutions(availableResolutions);

                TargetResolution = GetResolutionWithMaximumHeight(nonWidescreenResolutions);
            }
            else
            {
                TargetResolution = GetResolutionWithMaximumHeight(availableResolutions);
            }

            // The callback runs after TargetResolution is assigned, so the handler can already
            // read the new value.
            onTargetResolutionSelected();
            return TargetResolution;
        }

        #region GetOptimalCameraSize

        /// <summary>
        /// Worked example with a 640x480 target in portrait, giving a ratio of 480/640 = 0.75. For
        /// 400x900, 0.44 is not greater than 0.75, so width limits and the result is (400,
        /// 400*640/480 = 533.3). In landscape with 1000x500, 2 is greater than 1.33, so height
        /// limits and the result is (666.7, 500).
        /// </summary>
        public (Double width, Double height) GetOptimalCameraSize(Double availableWidth, Double availableHeight, Boolean isLandscape)
        {
            if (TargetResolution == null)
                return (-1, 1);

            var orientationWidth = GetOrientationWidth(isLandscape);
            var orientationHeight = GetOrientationHeight(isLandscape);

            if (IsHeightLimiting(availableWidth, availableHeight, orientationWidth, orientationHeight))
            {
                var width = GetAspectRatioWidth(availableHeight, orientationWidth, orientationHeight);

                return (width, availableHeight);
            }
            else
            {
                var height = GetAspectRatioHeight(availableWidth, orientationWidth, orientationHeight);

                return (availableWidth, height);
            }
        }

        private static bool IsHeightLimiting(Double availableWidth, Double availableHeight, Double orientationWidth, Double orientationHeight)
        {
            var aspectRatio = orientationWidth / orientationHeight;
            // If the area is wider than the camera ratio, the height is what limits the size. A
            // zero height divides to infinity and so counts as height-limited.
            var isHeightLimiting = ((availableWidth / availableHeight) > aspectRatio);

            return isHeightLimiting;
        }

        private static Double GetAspectRatioWidth(Double availableHeight, Double orientationWidth, Double orientationHeight)
        {
            var width = availableHeight * orientationWidth / orientationHeight;

            return width;
        }

        private static Double GetAspectRatioHeight(Double availableWidth, Double orientationWidth, Double orientationHeight)
        {
            var height = availableWidth * orientationHeight / orientationWidth;

            return height;
        }

        private static CameraResolution GetResolutionWithMaximumHeight(List<CameraResolution> availableResolutions)
        {
            var maxHeight = availableResolutions.Max(x => x.Height);
            // When several resolutions share the maximum height, the first one in list order wins.
            var resolutionWithMaximumHeight = availableResolutions.FirstOrDefault(x => x.Height == maxHeight);

            return resolutionWithMaximumHeight;
        }

        private static Boolean HasAnyNonWidescreenResolutions(List<CameraResolution> availableResolutions)
        {
            var hasAnyNonWidescreenResolutions = availableResolutions.Any(IsNonWidescreenResolution);

            return hasAnyNonWidescreenResolutions;
        }

        private static List<CameraResolution> GetNonWidescreenResolutions(List<CameraResolution> availableResolutions)
        {
            var nonWidescreenResolutions = availableResolutions.Where(IsNonWidescreenResolution).ToList();

            return nonWidescreenResolutions;
        }

        private static Boolean IsNonWidescreenResolution(CameraResolution cameraResolution)
        {
            // The cast to Double prevents integer division. Without it, 640x480 would give 1
            // instead of 1.33.
            var isNotWidescreenResolution = ((Double)cameraResolution.Width / cameraResolution.Height < WidescreenAspectRatio);

            return isNotWidescreenResolution;
        }

        private Double GetOrientationWidth(Boolean isLandscape)
        {
            if (TargetResolution == null)
                return -1;

            // In portrait the dimensions are swapped, so a 640x480 target is treated as 480 wide
            // and 640 high.
            return isLandscape ? TargetResolution.Width : TargetResolution.Height;
        }

        private Double GetOrientationHeight(Boolean isLandscape)
        {
            if (TargetResolution == null)
                return -1;

            return isLandscape ? TargetResolution.Height : TargetResolution.Width;
        }

        #endregion

        #endregion
    }
}
