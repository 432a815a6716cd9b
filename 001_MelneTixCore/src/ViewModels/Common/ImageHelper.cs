/*
 * Reads, writes and deletes JPEG files named after a Guid through the MvvmCross file store. The
 * two nullable id fields mark the image currently being saved or read. Each method loops until no
 * other operation on the same id holds a marker. Reading and saving then set their own marker and
 * clear it when done or when an exception is caught. Failures go to the exception handler with a
 * shown message, and the methods then return null or false instead of throwing.
 */
using Plugin.Media;
using System;
using MvvmCross.Plugin.File;
using Calnetro.Core.ExceptionHandling;

namespace MelneTix.Core.ViewModels.Common
{
    public interface IImageHelper
    {
        IMvxFileStore FileStore { get; set; }

        byte[] GetImageData(Guid id, string folderName = "Images");

        bool SaveImageData(Guid id, byte[] fileData, string folderName = "Images");

        bool RemoveImageData(Guid id);
    }
    public class ImageHelper : IImageHelper
    {
        /// <summary>
        /// Id of the image being written, or null; GetImageData and RemoveImageData wait while it
        /// equals their id.
        /// </summary>
        private Guid? _savingId;
        /// <summary>
        /// Id of the image being read, or null; SaveImageData and RemoveImageData wait while it
        /// equals their id.
        /// </summary>
        private Guid? _readingId;

        public IMvxFileStore FileStore { get; set; }

        public ImageHelper(IMvxFileStore fileStore)
        {
            FileStore = fileStore;
        }

        /// <summary>
        /// The file name is the id's string plus ".jpg" inside folderName; a missing file is
        /// reported through the exception handler and yields null.
        /// </summary>
        public byte[] GetImageData(Guid id, string folderName = "Images")
        {
            try
            {
                while (_savingId.HasValue && _savingId.Value == id) ;

                _readingId = id;
                var pictureName = id.ToString() + ".jpg";
                var path = FileStore.PathCombine(folderName, pictureName);
                if (!FileStore.Exists(path))
                    throw new Exception("Image does not exists for " + id.ToString());
                byte[] pictureData;
                FileStore.TryReadBinaryFile(path, out pictureData);
                _readingId = null;
                return pictureData;
            }
            catch (Exception ex)
            {
                if (_readingId == id)
                    _readingId = null;
                ExceptionHandler.HandleException(ex, null, showMessage: true);
                return null;  
            }
        }
        /// <summary>
        /// Null or empty data is rejected before any waiting or writing and returns false; the
        /// folder is created if needed before the file is written.
        /// </summary>
        public bool SaveImageData(Guid id, byte[] fileData, string folderName = "Images")
        {
            try
            {
                if (fileData is null || fileData.Length == 0)
                    throw new ArgumentException("Invalid image data for " + id.ToString());

                while (_readingId.HasValue && _readingId.Value == id);

                _savingId = id;
                var pictureName = id.ToString() + ".jpg";
                FileStore.EnsureFolderExists(folderName);
                var path = FileStore.PathCombine(folderName, pictureName);
                
                FileStore.WriteFile(path, fileData);
                _savingId = null;
                return true;
            }
            catch (Exception ex)
            {
                if (_savingId == id)
                    _savingId = null;
                ExceptionHandler.HandleException(ex, null, showMessage: true);
                return false;
            }
        }

        /// <summary>
        /// Looks for the file SaveImageData writes to the default "Images" folder.
        /// </summary>
        public bool RemoveImageData(Guid id)
        {
            // Waits while the same id is being read or written, but sets no marker of its own
            // during the delete.
            try
            {
                while ((_savingId.HasValue && _savingId.Value == id) || (_readingId.HasValue && _readingId.Value == id)) ;

                var pictureName = id.ToString() + ".jpg";
                // Because the folder is fixed, a file saved with another folderName is not found
                // here, and the call reports an error and returns false.
                var path = FileStore.PathCombine("Images", pictureName);
                if (!FileStore.Exists(path))
                    throw new Exception("Image does not exists for " + id.ToString());
                FileStore.DeleteFile(path);
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, null, showMessage: true);
                return false;
            }
        }
    }
}
