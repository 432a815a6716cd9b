/*
 * Contract for resolving a service of reference type T, optionally by name.
 */
namespace Calnetro.Core.Core
{
	public interface IDependencyResolver
	{
	    T Resolve<T>() where T : class;
	    T Resolve<T>(string name) where T : class;
	}
}
