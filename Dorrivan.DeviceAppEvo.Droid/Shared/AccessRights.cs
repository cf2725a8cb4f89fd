using System;
using System.IO;

namespace Dorrivan.DeviceAppEvo.Shared
{
    public class AccessRights : IAccessRights
    {
        /// <summary>
        /// Probes write access by creating, writing and deleting a file named temp.tmp in the given
        /// folder; an existing file of that name is overwritten and then removed.
        /// </summary>
        public bool CheckAccessRights(string path)
        {
            try
            {
                // Write a temp file to the directory
                using (var fs = File.OpenWrite(Path.Combine(path, "temp.tmp")))
                {
                    // check write access, dispose and delete
                    fs.Write(new byte[] { 1, 2, 3 }, 0, 3);
                }

                // delete file
                File.Delete(Path.Combine(path, "temp.tmp"));
                // Any exception, including a missing folder or a null or empty path, ends in false
                // rather than propagating.
                return true;
            }
            catch (Exception)
            {
                // Fails, return false
                return false;
            }
        }
    }
}
