namespace Ixvalia.Pni.Utilities
{
    /// <summary>
    /// Service life time. (acceptable Dependency Injection Lifetimes)
    /// </summary>
    public enum ServiceLifeTime
    {
        /// <summary>
        /// Singleton
        /// </summary>
        Singleton = 0,
        /// <summary>
        /// Scoped
        /// </summary>
        Scoped = 1,
        /// <summary>
        /// Transient
        /// </summary>
        Transient = 2
    }
}
