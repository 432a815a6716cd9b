/*
 * Resolves file paths inside the app's external Downloads directory, obtained from the activity
 * that Utilities.Helper exposes. The download-and-open operation returns false without doing
 * anything.
 */
using System;
using System.IO;

using Calnetro.Core.Files;
namespace MelneTix.Droid.Files {
    public class FileHelper : IFileHelper {
        public bool DownloadAndOpenExcel(string url, string id = "", string documentTitle = "") {
            return false;
        }

        public string FullPath(string path) {
            // Path.Combine returns path as given when it is already rooted, so absolute input is
            // not placed under this folder.
            var folder = Utilities.Helper.CurrentActivity.GetExternalFilesDir(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
            return Path.Combine(folder, path);
        }
        public string GetFolderRootPath() {
            return Utilities.Helper.CurrentActivity.GetExternalFilesDir(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
        }
    }
}
