/*
 * Declares local media storage where a file is found by Guid or name plus a folder and extension,
 * defaulting to the Images folder and .jpg. Saves and removes report success as a bool, while the
 * directory helpers default their root to Content and return a string.
 */
using System;

namespace MelneTix.Core.ViewModels.Common
{
    public interface IMediaHelper
    {
        bool IsDownloadSupported { get; set; }
        byte[] Get(Guid id, string folderName = "Images", string extension = ".jpg");
        string GetLocalFilePath(Guid id, string folderName = "Images", string extension = ".jpg");
        bool Save(Guid id, byte[] fileData, string folderName = "Images", string extension = ".jpg");
        /// <summary>
        /// Same defaults as the Guid overload; the type of the first argument picks which overload
        /// runs.
        /// </summary>
        bool Save(string fileName, byte[] fileData, string folderName = "Images", string extension = ".jpg");
        bool Remove(Guid id, string folderName = "Images", string extension = ".jpg");
        bool IsFileDownloaded(string path);
        void DeleteFile(string path, string root = "Content");
        void DeleteAllLocalContent(string path);
        string CreateDirectory(string directoryName, string folderName,string fileName,byte[] fileData = null,string root = "Content");
        string CreateDocs(string directoryName, string folderName, string fileName, byte[] fileData = null, string root = "Content");
        bool CloneDirectory(string from, string to);
        bool Movefile(string from, string to);
    }
}
