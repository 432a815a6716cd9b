namespace Calnetro.Core.Core
{
    /// <summary>
    /// Global sink for diagnostics and exceptions; the application sets CurrentHandler at start.
    /// </summary>
    public static class CalnetroEventHandler
    {
        public static ICalnetroEventHandler CurrentHandler { get; set; }
    }
}
