namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    /// Base of all per-device configuration kinds; Identifier tells kinds apart when matching in a
    /// device's list.
    /// </summary>
    public abstract class DeviceConfiguration
    {
        #region Constructor

        protected DeviceConfiguration(string identifier)
        {
            Identifier = identifier;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Fixed at construction by each subclass.
        /// </summary>
        public string Identifier { get; }

        /// <summary>
        /// Updates the selected device's specific configuration section.
        /// </summary>
        public abstract void UpdateDevice(IDevice device);

        /// <summary>
        /// Creates a Clone copy of the instance.
        /// </summary>
        public abstract DeviceConfiguration Clone();

        #endregion
    }
}
