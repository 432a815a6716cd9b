/*
 * Contract for getting a photo as an ImageFile, chosen by the takeNew flag.
 */
using System.Threading.Tasks;
using Calnetro.Core.CommonBusiness.Contract.Dto;

namespace Calnetro.Core.CommonBusiness.Contract
{
    public interface IPhotoService
    {
        Task<ImageFile> GetPhoto(bool takeNew);
    }
}
