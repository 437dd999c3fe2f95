using System;
using System.Collections.Generic;
using Ixvalia.Pni.Discovery.Interfaces.Enums;

namespace Ixvalia.Pni.Discovery.Interfaces
{
  /// <summary>
  /// Entry point that scans for devices and runs operations on them over a selected capture
  /// interface.
  /// </summary>
  public interface INetworkDiscovery
  {
    /// <summary>
    /// Check if the proper driver is installed on the computer.
    /// </summary>
    /// <returns></returns>
    bool IsDriverInstalled();

    /// <summary>
    /// Check if pcap is installed on the computer.
    /// </summary>
    /// <returns></returns>
    bool IsPcapInstalled(bool forceCheck = false);

    /// <summary>
    /// List of ScanInterfaces 
    /// </summary>
    /// <returns>List of interfaces that can be used for discovery of other devices.</returns>
    IList<IScanInterface> GetScanInterfaces();

    /// <summary>
    /// Starts scanning devices on specified interface with given scan profile.
    /// </summary>
    /// <param name="operationsIdentifier">unique mark for all operations</param>
    /// <param name="scanInterface">network interface that is used for discovery of other devices.</param>
    /// <param name="scanProfile">scan profile with specified settings for active discovery.</param>
    /// <param name="scanResultDelegate">ScanResult event will be fired after the every found device.</param>
    bool StartScan(string operationsIdentifier, IScanInterface scanInterface, IScanProfile scanProfile, IScanResultDelegate scanResultDelegate);

    /// <summary>
    /// Execute DCP operation (find operations have an exception since Mac address parameter is not needed) at any time
    /// </summary>
    /// <param name="scanInterface">network interface</param>
    /// <param name="command"></param>
    /// <param name="subCommand"></param>
    /// <param name="scanResultDelegate">results from the executed operation</param>
    /// <param name="dcpDevice">not needed for Find operations</param>
    void DoDcpOperationAsync(
      IScanInterface scanInterface,
      DcpControlCommand command,
      DcpControlSubCommand subCommand,
      IScanResultDelegate scanResultDelegate,
      IDcpDevice dcpDevice = null);

    /// <summary>
    /// Each tuple pairs one device with a combined flag value of the operations to run on it, so
    /// several operations can go to one device in one session.
    /// </summary>
    void DoOperationsAsync(
      IScanInterface scanInterface,
      IScanResultDelegate scanResultDelegate,
      List<Tuple<IDiscoveryDevice, ControlOperations>> devices, 
      string operationsIdentifier);

    /// <summary>
    /// Stops scanning of sent scanInterface. 
    /// </summary>
    /// <param name="scanInterface">ScanInterface that is being scanned.</param>
    void StopScan(IScanInterface scanInterface);

    /// <summary>
    /// Stops running discovery.
    /// </summary>
    void StopScan();

    /// <summary>
    /// On runtime set the filter of the given scan interface
    /// </summary>
    /// <param name="scanInterface"></param>
    /// <param name="filter"></param>
    void SetScanInterfaceFilter(IScanInterface scanInterface, string filter);

    /// <summary>
    /// Validate if the given dcp set parameter can be set
    /// </summary>
    /// <param name="dcpDevice">dcp device to be validated</param>
    /// <param name="command">command</param>
    /// <param name="subCommand">sub commands</param>
    /// <returns></returns>
    bool ValidateDcpSetParameters(IDcpDevice dcpDevice, DcpControlCommand command, DcpControlSubCommand subCommand);

    /// <summary>
    /// This has the same tuple shape as DoOperationsAsync but is given only the IM read path.
    /// </summary>
    void DoImReadOperations(IScanInterface selectedInterface, IScanResultDelegate scanResultDelegate, List<Tuple<IDiscoveryDevice, ControlOperations>> devices, string operationsIdentifier);

    /// <summary>
    /// The session identifier is expected to be the operationsIdentifier that was given when the
    /// operations were started.
    /// </summary>
    void CancelOperationsSession(string sessionIdentifier);
  }
}
