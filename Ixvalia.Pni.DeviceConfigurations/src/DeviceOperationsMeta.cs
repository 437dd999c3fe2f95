using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO.FirmwareManagement;
using System.Collections.Generic;

namespace Ixvalia.Pni.DeviceConfigurations
{
    /// <summary>
    /// List of device operations supported by PNI.
    /// </summary>
    public static class DeviceOperationsMeta
    {
        /// <summary>
        /// List of device operations supported by PNI.
        /// </summary>
        /// <remarks>
        /// THIS LIST MUST BE UPDATED TO REGISTRY ACTOR AT THE TIME OF INITIALIZATION.
        /// </remarks>
        public static readonly IList<DeviceOperationMetaInfo> DeviceOperations = new List<DeviceOperationMetaInfo>()
        {
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_ANY,
                DeviceFamily.NornedexROX2,
                DeviceOperationType.SET,
                DeviceOperationName.SET_IP_ADDRESS,
                typeof(SetIpAddressROX2DeviceOperationActor)
            ),


            // Firmware Updates
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_EOS,
                DeviceFamily.ScalanceMsps,
                DeviceOperationType.UPDATE,
                DeviceOperationName.DEVICE_FIRMWARE_UPDATE,
                typeof(FirmwareUpdateMspsOperationActor)
            ),
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_EOS,
                DeviceFamily.ScalanceVxWorks200W,
                DeviceOperationType.UPDATE,
                DeviceOperationName.DEVICE_FIRMWARE_UPDATE,
                typeof(FirmwareUpdateVxWorksWOperationActor)
            ),
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_EOS,
                DeviceFamily.ScalanceVxWorks200,
                DeviceOperationType.UPDATE,
                DeviceOperationName.DEVICE_FIRMWARE_UPDATE,
                typeof(FirmwareUpdateVxWorks200OperationActor)
            ),
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_EOS,
                DeviceFamily.ScalanceVxWorks300400,
                DeviceOperationType.UPDATE,
                DeviceOperationName.DEVICE_FIRMWARE_UPDATE,
                typeof(FirmwareUpdateVxWorks300400OperationActor)
            ),
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_ANY,
                DeviceFamily.NornedexROX2,
                DeviceOperationType.UPDATE,
                DeviceOperationName.DEVICE_FIRMWARE_UPDATE,
                typeof(FirmwareUpdateRox2OperationActor)
            ),
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_ROS6,
                DeviceFamily.NornedexROS,
                DeviceOperationType.UPDATE,
                DeviceOperationName.DEVICE_FIRMWARE_UPDATE,
                typeof(FirmwareUpdateRosOperationActor)
            ),
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_EOS,
                DeviceFamily.ScalanceMspsW,
                DeviceOperationType.UPDATE,
                DeviceOperationName.DEVICE_FIRMWARE_UPDATE,
                typeof(FirmwareUpdateMspsOperationActor)
            ),

            // Restart device
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_EOS,
                DeviceFamily.ScalanceMsps,
                DeviceOperationType.RESTART,
                DeviceOperationName.DEVICE_RESTART,
                typeof(RestartDeviceMspsOperationActor)
            ),
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_EOS,
                DeviceFamily.ScalanceVxWorks200W,
                DeviceOperationType.RESTART,
                DeviceOperationName.DEVICE_RESTART,
                typeof(RestartDeviceVxWorksWOperationActor)
            ),
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_EOS,
                DeviceFamily.ScalanceVxWorks200,
                DeviceOperationType.RESTART,
                DeviceOperationName.DEVICE_RESTART,
                typeof(RestartDeviceVxWorks200OperationActor)
            ),
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_EOS,
                DeviceFamily.ScalanceVxWorks300400,
                DeviceOperationType.RESTART,
                DeviceOperationName.DEVICE_RESTART,
                typeof(RestartDeviceVxWorks300400OperationActor)
            ),
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_ANY,
                DeviceFamily.NornedexROX2,
                DeviceOperationType.RESTART,
                DeviceOperationName.DEVICE_RESTART,
                typeof(RestartDeviceRox2OperationActor)
            ),
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_ROS6,
                DeviceFamily.NornedexROS,
                DeviceOperationType.RESTART,
                DeviceOperationName.DEVICE_RESTART,
                typeof(RestartDeviceRosOperationActor)
            ),
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_EOS,
                DeviceFamily.ScalanceMspsW,
                DeviceOperationType.RESTART,
                DeviceOperationName.DEVICE_RESTART,
                typeof(RestartDeviceMspsWOperationActor)
            ),

            //DEVICE FMIM
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_EOS,
                DeviceFamily.Any,
                DeviceOperationType.GET,
                DeviceOperationName.GET_DEVICE_FAMILY_NAME,
                typeof(Ixvalia.Pni.DeviceInformationModel.GetDeviceFamilyDeviceOperationActor)
            ),

            // Firmware upload
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_EOS,
                DeviceFamily.ScalanceMsps,
                DeviceOperationType.DOWNLOAD,
                DeviceOperationName.DEVICE_FIRMWARE_DOWNLOAD,
                typeof(IO.FileTransferManagement.FileDownloadMspsOperationActor)
            ),
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_EOS,
                DeviceFamily.ScalanceMspsW,
                DeviceOperationType.DOWNLOAD,
                DeviceOperationName.DEVICE_FIRMWARE_DOWNLOAD,
                typeof(IO.FileTransferManagement.FileDownloadMspsOperationActor)
            ),
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_ROS6,
                DeviceFamily.NornedexROS,
                DeviceOperationType.DOWNLOAD,
                DeviceOperationName.DEVICE_FIRMWARE_DOWNLOAD,
                typeof(IO.FileTransferManagement.FileDownloadRosOperationActor)
            ),
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_EOS,
                DeviceFamily.ScalanceVxWorks200,
                DeviceOperationType.DOWNLOAD,
                DeviceOperationName.DEVICE_FIRMWARE_DOWNLOAD,
                typeof(IO.FileTransferManagement.FileDownloadVxWorks200OperationActor)
            ),
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_EOS,
                DeviceFamily.ScalanceVxWorks200W,
                DeviceOperationType.DOWNLOAD,
                DeviceOperationName.DEVICE_FIRMWARE_DOWNLOAD,
                typeof(IO.FileTransferManagement.FileDownloadVxWorksWOperationActor)
            ),
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_EOS,
                DeviceFamily.ScalanceVxWorks300400,
                DeviceOperationType.DOWNLOAD,
                DeviceOperationName.DEVICE_FIRMWARE_DOWNLOAD,
                typeof(IO.FileTransferManagement.FileDownloadVxWorks300400OperationActor)
            ),

            // Firmware Updates RFID devices

            new DeviceOperationMetaInfo(
            DeviceOperatingSystem.SCALANCE_OS_GRFID_RCCOM,
            DeviceFamily.Ident,
            DeviceOperationType.UPDATE,
            DeviceOperationName.DEVICE_FIRMWARE_UPDATE,
            typeof(FirmwareUpdateRfidOperationActor)
            ),

            // Restart RFID devices
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_GRFID_RCCOM,
                DeviceFamily.Ident,
                DeviceOperationType.RESTART,
                DeviceOperationName.DEVICE_RESTART,
                typeof(RestartDeviceRfidOperationActor)
            ),

            // Firmware configuration upload
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_EOS,
                DeviceFamily.ScalanceMsps,
                DeviceOperationType.UPDATE,
                DeviceOperationName.DEVICE_FIRMWARE_UPLOAD,
                typeof(IO.FileTransferManagement.FileUploadMspsOperationActor)
            ),
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_EOS,
                DeviceFamily.ScalanceMspsW,
                DeviceOperationType.UPDATE,
                DeviceOperationName.DEVICE_FIRMWARE_UPLOAD,
                typeof(IO.FileTransferManagement.FileUploadMspsOperationActor)
            ),
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_EOS,
                DeviceFamily.ScalanceVxWorks200,
                DeviceOperationType.UPDATE,
                DeviceOperationName.DEVICE_FIRMWARE_UPLOAD,
                typeof(IO.FileTransferManagement.FileUploadVxWorks200OperationActor)
            ),
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_EOS,
                DeviceFamily.ScalanceVxWorks200W,
                DeviceOperationType.UPDATE,
                DeviceOperationName.DEVICE_FIRMWARE_UPLOAD,
                typeof(IO.FileTransferManagement.FileUploadVxWorksWOperationActor)
            ),
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_EOS,
                DeviceFamily.ScalanceVxWorks300400,
                DeviceOperationType.UPDATE,
                DeviceOperationName.DEVICE_FIRMWARE_UPLOAD,
                typeof(IO.FileTransferManagement.FileUploadVxWorks300400OperationActor)
            ),
            new DeviceOperationMetaInfo(
                DeviceOperatingSystem.SCALANCE_OS_ROS6,
                DeviceFamily.NornedexROS,
                DeviceOperationType.UPDATE,
                DeviceOperationName.DEVICE_FIRMWARE_UPLOAD,
                typeof(IO.FileTransferManagement.FileUploadRosOperationActor)
            ),
        };

       
    }
}
