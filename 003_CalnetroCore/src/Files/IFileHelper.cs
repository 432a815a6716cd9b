/*
 * Interface that turns a file name into its full path.
 */
namespace Calnetro.Core.Files
{
    public interface IFileHelper
    {
        string FullPath(string fileName);
    }
}
