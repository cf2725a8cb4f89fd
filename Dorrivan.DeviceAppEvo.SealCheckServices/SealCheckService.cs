/*
 * Adds, deletes and queries seal checks through the repository, and keeps a check's image file in
 * step with its record. Each query loads all checks and waits on the task's Result. Results are
 * ordered by Id descending, so the highest Id counts as the latest check.
 */
using System.Linq;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.SealCheckServices.Contracts;
using Dorrivan.Libs.App.Images.Contracts;

namespace Dorrivan.DeviceAppEvo.SealCheckServices
{
    internal class SealCheckService : IAddSealCheckService, IGetSealCheckService, IDeleteSealCheckService
    {
        private readonly IImageProvider _imageProvider;
        private readonly ISealCheckRepository _sealCheckRepository;

        public SealCheckService(IImageProvider imageProvider, ISealCheckRepository sealCheckRepository)
        {
            _imageProvider = imageProvider;
            _sealCheckRepository = sealCheckRepository;
        }

        public void AddSealCheck(SealCheck sealCheck)
        {
            // The file name is set before the repository call so the stored record carries it. A
            // check without an image is stored without saving any file.
            if (sealCheck.ImageSource != null)
            {
                sealCheck.ImageFileName = _imageProvider.CreateUniqueImageFileName("sci");
                _imageProvider.SaveImage(sealCheck.ImageFileName, sealCheck.ImageSource);
            }

            _sealCheckRepository.AddSealCheck(sealCheck);
        }

        public void DeleteSealCheck(SealCheck sealCheck)
        {
            _sealCheckRepository.DeleteSealCheck(sealCheck);
            _imageProvider.DeleteImage(sealCheck.ImageFileName);
        }

        public string[] GetLatestSealCheckLocations()
        {
            // Distinct keeps the newest occurrence of each location. For example, Ids 5 B, 4 A, 3
            // B, 2 C, 1 D give B, A, C after Take(3), and the method returns A, B, C. Fewer
            // distinct locations give a shorter array.
            return _sealCheckRepository.GetAllSealChecksAsync().Result
                .OrderByDescending(s => s.Id)
                .Where(x => !string.IsNullOrWhiteSpace(x.Location))
                .Distinct(new SealCheckLocationEqualityComparer())
                .Take(3)
                .Select(x => x.Location)
                .OrderBy(l => l)
                .ToArray();
        }

        public string GetDefaultDeviceDesignation()
        {
            if (HasSealChecks())
            {
                return GetLatestSealChecksDeviceDesignation();
            }

            // With no checks at all, the designation is empty rather than null.
            return string.Empty;
        }

        public bool HasSealChecks()
        {
            return _sealCheckRepository.GetAllSealChecksAsync().Result.Any();
        }

        private string GetLatestSealChecksDeviceDesignation()
        {
            return _sealCheckRepository.GetAllSealChecksAsync().Result
                .OrderByDescending(s => s.Id)
                .First().DeviceDesignation;
        }
    }
}
