/*
 * Contract for extracting a zip archive with a password into a folder, and for deleting a
 * directory.
 */
using System;

namespace Calnetro.Core.CommonBusiness
{
    public interface IZipHelper
    {
        void ExtractZipFile(String archiveFilenameIn, string password, String outFolder, bool deleteSource = true);

		void DeleteDirectory(string path, bool recursive = false);
    }
}
