namespace KillerService
{
    public interface ISettingsManager
    {
        IKillerSettings GetSettings(bool bCached);
    }

    /// <summary>
    /// The one place a KillerSettings is created.
    /// </summary>
    internal class SettingsManager : ISettingsManager
    {
        /// <summary>
        /// A cached instance reads every attribute once now; an uncached one reads on each access.
        /// </summary>
        public IKillerSettings GetSettings(bool bCached)
        {
            return new KillerSettings(bCached);
        }
    }
}
