/*
 * Uploads a file, given either by path or as bytes, under a key and an extension; both overloads
 * return a string.
 */
using System;
using System.Threading.Tasks;

namespace MelneTix.Core.FilePicker
{
    public interface IAWSS3Helper
    {
        Task<string> UploadFileAsync(string filePath, String key, String extension);

        Task<string> UploadFileAsync(byte[] bytes, String key, String extension);
    }
}
