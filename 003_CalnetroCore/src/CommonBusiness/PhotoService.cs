/*
 * Gets a photo from the resolved IMvxPictureChooserTask and returns its bytes under a new Guid
 * file name. The photo is taken new when takeNew is true and picked from the library otherwise.
 * Both paths ask for at most 1024 pixels and JPEG quality 92.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Calnetro.Core.CommonBusiness.Contract;
using Calnetro.Core.CommonBusiness.Contract.Dto;
using Calnetro.Core.Core;
using Calnetro.Core.Mvx;

namespace Calnetro.Core.CommonBusiness
{
    public class PhotoService : IPhotoService
    {
        private const int MaxPixelDimension = 1024;
        private const int DefaultJpegQuality = 92;

        public async Task<ImageFile> GetPhoto(bool takeNew)
        {
            Stream source;

            if (takeNew)
            {
                source = await Core.Resolver.CurrentResolver.Resolve<IMvxPictureChooserTask>().TakePicture(MaxPixelDimension, DefaultJpegQuality);
            }
            else
            {
                source = await Core.Resolver.CurrentResolver.Resolve<IMvxPictureChooserTask>().ChoosePictureFromLibrary(MaxPixelDimension, DefaultJpegQuality);
            }

            // A null stream from the chooser gives a null result instead of an ImageFile.
            if (source == null)
                return null;

            byte[] buffer;
            using (var memoryStream = new MemoryStream())
            {
                // CopyTo reads the source from its current position to the end. The memory copy
                // lets ToArray return all the bytes at once.
                source.CopyTo(memoryStream);
                buffer = memoryStream.ToArray();
            }

            return new ImageFile { FileName = System.Guid.NewGuid().ToString(), FileData = buffer };
        }
    }
}
