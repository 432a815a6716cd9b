using System.IO;
using System.Threading.Tasks;

namespace Calnetro.Core.Mvx
{
    /// <summary>
    /// Takes or picks a picture; a null stream means the user cancelled.
    /// </summary>
    public interface IMvxPictureChooserTask
    {
        Task<Stream> TakePicture(int maxPixelDimension, int percentQuality);

        Task<Stream> ChoosePictureFromLibrary(int maxPixelDimension, int percentQuality);
    }
}
