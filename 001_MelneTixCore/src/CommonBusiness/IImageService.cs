/*
 * Produces thumbnail bytes from a url; usecond defaults to 500.
 */
namespace MelneTix.Core.CommonBusiness
{
    public interface IImageService
    {
        byte[] GenerateThumbnailImage(string url, long usecond = 500);
    }
}
