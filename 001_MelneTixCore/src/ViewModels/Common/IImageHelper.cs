using System;

namespace MelneTix.Core.ViewModels.Common
{
    /// <summary>
    /// Image storage keyed by Guid in the Images folder by default.
    /// </summary>
    public interface IImageHelper
    {
        byte[] GetImageData(Guid id, string folderName = "Images");
        bool SaveImageData(Guid id, byte[] fileData, string folderName = "Images");
        /// <summary>
        /// Takes no folderName, unlike the other two methods.
        /// </summary>
        bool RemoveImageData(Guid id);
    }
}
