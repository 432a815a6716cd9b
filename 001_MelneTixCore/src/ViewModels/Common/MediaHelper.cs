using System;
using MvvmCross.Commands;
using MvvmCross.Plugin.File;
using Calnetro.Core.Core;
using Calnetro.Core.ExceptionHandling;

namespace MelneTix.Core.ViewModels.Common
{
    /// <summary>
    /// Stores media files as "&lt;id&gt;&lt;extension&gt;" inside a folder of the file store, so
    /// one id with one folder and extension maps to exactly one file, e.g.
    /// "Images/&lt;guid&gt;.jpg".
    /// </summary>
    public class MediaHelper : IMediaHelper
    {
        #region Properties
        /// <summary>
        /// Id of the file being written right now; readers and Remove wait while it equals their
        /// id.
        /// </summary>
        Guid? _savingId;

        /// <summary>
        /// Id of the file being read right now; Save and Remove wait while it equals their id.
        /// </summary>
        Guid? _readingId;
        /// <summary>
        /// Takes the file store from the app resolver, so this constructor needs the resolver set
        /// up first.
        /// </summary>
        public MediaHelper()
        {
            IsDownloadSupported = true;
            FileStore = Resolver.CurrentResolver.Resolve<IMvxFileStore>();
        }

      

        public bool IsDownloadSupported { get ; set ; }

        public IMvxFileStore FileStore { get; set; }
        #endregion

        /// <summary>
        /// Unlike the parameterless constructor, this one leaves IsDownloadSupported false.
        /// </summary>
        public MediaHelper(IMvxFileStore fileStore)
        {
            FileStore = fileStore;
        }

        #region Data Methods (Get, Save, GetLocalFilePath Etc.)
        /// <summary>
        /// This method is used to get file content for the data item with the given Id
        /// </summary>
        /// <param name="id">Unique Id</param>
        /// <returns>Returns binary data for the file</returns>
        public byte[] Get(Guid id, string folderName = "Images", string extension = ".jpg")
        {
            // Any failure, including a missing file, is passed to ExceptionHandler and ends as a
            // null return rather than an exception.
            try
            {
                while (_savingId.HasValue && _savingId.Value == id) ;
                // Marks this id as being read so a Save or Remove of the same id waits until the
                // read ends.
                _readingId = id;
                var fileName = id.ToString() + extension;
                var filePath = FileStore.PathCombine(folderName, fileName);
                if (!FileStore.Exists(filePath)) throw new Exception("File does not exists for " + id.ToString());
                FileStore.TryReadBinaryFile(filePath, out byte[] data);
                // Must be cleared on every exit, or a later Save or Remove of this id would wait
                // forever; the catch clears it too.
                _readingId = null;
                return data;
            }
            catch (Exception e)
            {
                _readingId = null;
                ExceptionHandler.HandleException(e);
                return null;
            }
        }

        /// <summary>
        /// This method is used to get the local file path for the given Id
        /// </summary>
        /// <param name="id">Unique Id</param>
        /// <returns>Returns local file path for the file if file exists, otherwise null</returns>
        public string GetLocalFilePath(Guid id, string folderName = "Images", string extension = ".jpg")
        {
            // Only checks that the file exists and reads nothing; a missing file yields null.
            try
            {
                while (_savingId.HasValue && _savingId.Value == id) ;
                _readingId = id;
                var fileName = id.ToString() + extension;
                var filePath = FileStore.PathCombine(folderName, fileName);
                if (!FileStore.Exists(filePath)) throw new Exception("File does not exists for " + id.ToString());
                // Cleared before returning, so the caller's later use of the path is not shielded
                // from a Save or Remove.
                _readingId = null;
                return filePath;
            }
            catch (Exception e)
            {
                _readingId = null;
                ExceptionHandler.HandleException(e);
                return null;
            }
        }
        /// <summary>
        /// This method is used to add or update data file
        /// </summary>
        /// <param name="id">Unique id for the media file</param>
        /// <param name="fileData">Raw data for the file</param>
        /// <returns><c>True</c>, if file saved successfully; otherwise <c>False</c>.</returns>
        public bool Save(Guid id, byte[] fileData, string folderName = "Images", string extension = ".jpg")
        {
            // Empty or null data counts as failure and returns false, so no empty file is written.
            try
            {
                if (fileData == null || fileData.Length == 0) throw new ArgumentException("Invalid data for " + id.ToString());

                while (_readingId.HasValue && _readingId.Value == id) ;
                // Set only after waiting for readers of the same id, and cleared on both success
                // and failure.
                _savingId = id;
                var fileName = id.ToString() + extension;

                // Creates the folder on first save, so the first write to a new folder does not
                // fail.
                FileStore.EnsureFolderExists(folderName);
                var filePath = FileStore.PathCombine(folderName, fileName);
                // Writing replaces any existing file with the same name, which makes this both add
                // and update.
                FileStore.WriteFile(filePath, fileData);
                _savingId = null;
                return true;
            }
            catch (Exception e)
            {
                _savingId = null;
                ExceptionHandler.HandleException(e);
                return false;
            }
        }

        /// <summary>
        /// This method is used to add or update data file
        /// </summary>
        /// <param name="fileName">File name of media file.</param>
        /// <param name="fileData">Raw data for the file</param>
        /// <param name="folderName">The folder name where files are stored.</param>
        /// <param name="extension">The media file extension.</param>
        /// <returns><c>True</c>, if file saved successfully; otherwise <c>False</c>.</returns>
        public bool Save(string fileName, byte[] fileData, string folderName = "Images", string extension = ".jpg")
        {
            // Name-based save: it never sets the saving id, so readers of a Guid name are not held
            // back by it.
            try
            {
                if (fileData == null || fileData.Length == 0) throw new ArgumentException("Invalid data");

                var fileWithExtention = fileName + extension;

                FileStore.EnsureFolderExists(folderName);
                var filePath = FileStore.PathCombine(folderName, fileWithExtention);
                FileStore.WriteFile(filePath, fileData);
                return true;
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
                return false;
            }
        }

        /// <summary>
        /// This method is used to remove item with the given id
        /// </summary>
        /// <param name="id">Id witht which to find item and remove it</param>
        /// <returns>Returns true for successful operation and false otherwise</returns>
        public bool Remove(Guid id, string folderName = "Images", string extension = ".jpg")
        {
            // Waits until the id is neither being saved nor read before deleting.
            try
            {
                while ((_savingId.HasValue && _savingId.Value == id) || (_readingId.HasValue && _readingId.Value == id)) ;
                var fileName = id.ToString() + extension;
                var filePath = FileStore.PathCombine(folderName, fileName);
                // A missing file counts as failure and returns false, not as a successful no-op.
                if (!FileStore.Exists(filePath)) throw new Exception("Data does not exists for " + id.ToString());
                FileStore.DeleteFile(filePath);
                return true;
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
                return false;
            }
        }
        #endregion

        /// <summary>
        /// The path is taken as given, with no folder or extension added.
        /// </summary>
        public bool IsFileDownloaded(string path)
        {
            return FileStore.Exists(path);
        }

        /// <summary>
        /// Does nothing if the file is missing; root is never used.
        /// </summary>
        public void DeleteFile(string path, string root = "Content")
        {
            if (FileStore.Exists(path))
            {
                FileStore.DeleteFile(path);
            }
        }

        /// <summary>
        /// Deletes the folder and everything under it; a missing folder is ignored.
        /// </summary>
        public void DeleteAllLocalContent(string path)
        {
            if (FileStore.FolderExists(path))
            {
                FileStore.DeleteFolder(path, true);
            }
        }

        /// <summary>
        /// Makes root/directoryName/folderName, writes fileData there under fileName when it is
        /// given, and returns the folder's path.
        /// </summary>
        public string CreateDirectory(string directoryName, string folderName, string fileName, byte[] fileData = null, string root = "Content")
        {
            var folder = FileStore.PathCombine(FileStore.PathCombine(root, directoryName), folderName);
            FileStore.EnsureFolderExists(folder);
            if (fileData != null)
            {
                FileStore.WriteFile(FileStore.PathCombine(folder, fileName), fileData);
            }
            return folder;
        }

        /// <summary>
        /// As CreateDirectory, but returns the document's own path.
        /// </summary>
        public string CreateDocs(string directoryName, string folderName, string fileName, byte[] fileData = null, string root = "Content")
        {
            return FileStore.PathCombine(CreateDirectory(directoryName, folderName, fileName, fileData, root), fileName);
        }

        /// <summary>
        /// Copies the files of one folder into another; false when the first folder is missing.
        /// </summary>
        public bool CloneDirectory(string from, string to)
        {
            if (!FileStore.FolderExists(from))
            {
                return false;
            }
            FileStore.EnsureFolderExists(to);
            foreach (var file in FileStore.GetFilesIn(from))
            {
                FileStore.TryCopy(file, FileStore.PathCombine(to, System.IO.Path.GetFileName(file)), true);
            }
            return true;
        }

        public bool Movefile(string from, string to)
        {
            return FileStore.TryMove(from, to, true);
        }
    }
}
