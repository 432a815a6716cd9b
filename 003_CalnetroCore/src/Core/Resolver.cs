namespace Calnetro.Core.Core
{
    /// <summary>
    /// Service locator used across the app; the application sets CurrentResolver at start.
    /// </summary>
    public static class Resolver
    {
        public static IDependencyResolver CurrentResolver { get; set; }
    }
}
