namespace Brirolin.Shared.Utilities
{
    /// <summary>
    /// Holds the app's container once the application has set it with Init.
    /// </summary>
    public static class ServiceLocator
    {
        public static IIoC Container { get; private set; }

        public static void Init(IIoC container)
        {
            Container = container;
        }
    }
}
