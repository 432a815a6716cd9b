/*
 * Names and locations an app supplies for namespace, resources and configuration.
 */
namespace Calnetro.Core
{
    public interface IAppConstants
    {
        string GeneralNamespace { get; }
        string RootFolderForResources { get; }
        string ResourceFileName { get; }
        string ConfigLocation { get; }
        string ResourcesFolder { get; }
    }
}
