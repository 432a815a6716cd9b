
namespace Calnetro.Core.Core
{
    /// <summary>
    /// Resolves through the MvvmCross container. The container has no named registrations, so a
    /// name does not change what is resolved.
    /// </summary>
    public class MvvmCrossDependencyResolver : IDependencyResolver
    {
        public T Resolve<T>() where T : class
        {
            return MvvmCross.Mvx.IoCProvider.Resolve<T>();
        }

        public T Resolve<T>(string name) where T : class
        {
            return MvvmCross.Mvx.IoCProvider.Resolve<T>();
        }
    }
}
