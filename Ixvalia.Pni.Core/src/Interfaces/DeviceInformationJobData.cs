/*
 * Job data for fetching device information in the background; it carries the service to use and no
 * client context.
 */
namespace Ixvalia.Pni.Core.Interfaces
{
    public class DeviceInformationJobData : JobData
    {
        #region Private Fields

        private const string JobActorName = "DeviceInformationBackgroundJobActor";
        #endregion

        #region Constructor
        /// <summary>
        /// Passes an empty identifier so the base JobData generates a new GUID for each instance,
        /// and sets the job scenario to a fixed model name.
        /// </summary>
        public DeviceInformationJobData(IDeviceInformationModelService deviceInformationService)
            : base(JobActorName, null, string.Empty, "DeviceInformationModel")
        {
            DeviceInformationService = deviceInformationService;
        }
        #endregion

        #region Public Properties
        public IDeviceInformationModelService DeviceInformationService { get; }
        #endregion
    }
}
