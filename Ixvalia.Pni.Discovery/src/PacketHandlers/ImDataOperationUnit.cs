/*
 * Drives one device through a request and response sequence that reads IM data over RPC, and
 * writes it too when asked, with each response fed back into Execute. The first Execute call, made
 * without a packet, sends an endpoint-mapper request. Each later call checks the response for the
 * step named by ImDataStatus, sends the next request through PacketManager.DoSingleOperationAsync
 * with this unit passed along, and advances the state. Reads go EPM1, EPM2, a filter-data read,
 * then IM0 to IM3 reads. When WriteImData is set, the filter read leads instead to a connect step,
 * an IM1 write, optional IM2 and IM3 writes and a release, followed by the same IM0 to IM3 reads.
 * Parsed values collect in _ImDataInfo and are pushed to the device, while the parameterless
 * Notify sends the single final status; Execute and Notify share one reentrant lock, so Execute
 * can call Notify while holding it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Serilog.Context;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Discovery.Impl;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Discovery.Packets;
using Ixvalia.Pni.Logger;
using PacketDotNet;
using PacketDotNet.Utils.Converters;

namespace Ixvalia.Pni.Discovery.PacketHandlers
{
    /// <summary>
    /// Keeps all progress for one device in instance fields and properties, with no static state
    /// besides a constant, so each device and discovery run needs its own instance.
    /// </summary>
    internal class ImDataOperationUnit : IOperationUnit
    {
        #region Private Fields

        /// <summary>
        /// Guards Execute and Notify so two calls cannot interleave their state changes;
        /// RetryOperation takes it only through its call to Execute.
        /// </summary>
        private readonly object _LockObject = new object();

        /// <summary>
        /// Collects parsed values and stays null until the first successful EPM1 response creates
        /// it, so every later read step can assume it exists. A retry keeps the existing instance,
        /// so the EPM annotation is parsed at most once per unit.
        /// </summary>
        private ImDataInfo _ImDataInfo;
        /// <summary>
        /// Taken from the first endpoint entry of the EPM2 response and sent with every later read
        /// and write request.
        /// </summary>
        private string _ObjectUuid;
        /// <summary>
        /// Uuid of the first floor whose protocol is EpmFloorProtocol.Uuid; it stays null when no
        /// floor matches and is passed on as it is.
        /// </summary>
        private string _InterfaceUuid;
        /// <summary>
        /// Replaced by the handle returned in the EPM1 response, which is then passed to the EPM2
        /// request; the initial 20-byte array is not passed to any call here.
        /// </summary>
        private byte[] _Handle = new byte[20];
        /// <summary>
        /// Starts at RpcLayerBuilder.RpcPort for the endpoint-mapper exchange and switches to the
        /// target port of the first EPM2 entry; RetryOperation resets it because a retry restarts
        /// at EPM1.
        /// </summary>
        private ushort _DevicePortNo = RpcLayerBuilder.RpcPort;
        /// <summary>
        /// Byte order reported by the EPM1 response and reused by most later requests. The IM1
        /// write and some release requests use LittleEndian explicitly, and the IM1 write response
        /// replaces this value.
        /// </summary>
        private Endianness _Endianness;
        /// <summary>
        /// Subslot 1 and slot 0 (the field default) are used until the filter-data response names
        /// the first submodule; UpdateSlotAndSubSlotNumber resets both to these values before
        /// reading it.
        /// </summary>
        private ushort _SubSlotNumber = 1;
        private PacketManager _PacketManager;
        private ushort _SlotNumber;
        private readonly EventLogger _Log;
        /// <summary>
        /// Protocol label passed with every status notification.
        /// </summary>
        private const string _ProtocolUsed = "Dcp";

        #endregion // Private Fields

        #region Constructor and destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ImDataOperationUnit"/> class
        /// </summary>
        /// <param name="device">Associated <see cref="IDiscoveryDevice"/></param>
        /// <param name="operations">Device's <see cref="ControlOperations"/> which require IM data operations</param>
        /// <param name="packetManager">Associated <see cref="PacketManager"/></param>
        /// <param name="operationsIdentifier">Identifier specific to the discovery run</param>
        public ImDataOperationUnit(IDiscoveryDevice device, ControlOperations operations, PacketManager packetManager,
            string operationsIdentifier)
        {
            // Every link in this chain is null-conditional, so _Log can be null, and each log call
            // below uses ?. so it does nothing in that case.
            _Log = LoggerUtils.Logger?.EventLogger?.ForClass<ImDataOperationUnit>()
                ?.ForScenario(LogScenario.OperationScenario)?.ForSession(operationsIdentifier);

            Device = device;
            Operations = operations;
            _PacketManager = packetManager;
            // Both step trackers start at Identifying so that the first Execute call, made without
            // a packet, passes the null-packet check and sends EPM1.
            CurrentImStatus = BulkDeviceStatus.Identifying;
            ImDataStatus = ImDataStatus.Identifying;
            // Only the constructor assigns CurrentStatus, so it reads NotStarted in every debug
            // log entry.
            CurrentStatus = BulkDeviceStatus.NotStarted;
            // Set once by the parameterless Notify; nothing in this class clears it again,
            // RetryOperation included.
            IsFinalNotificationSent = false;
            RetryCount = 0;
            OperationsIdentifier = operationsIdentifier;
        }

        #endregion // Constructor and destructor

        #region Public methods

        /// <inheritdoc />
        public void CancelOperation()
        {
        }

        /// <inheritdoc />
        public bool RetryOperation()
        {
            var isRetried = false;
            // A retry is allowed only while below PacketManager.MaxRetryLimit, while the sequence
            // is at neither Success nor Failure, and only when ReadImData is requested, so a
            // write-only unit without that flag is never retried. With a limit of 3, calls at
            // counts 0, 1 and 2 retry and the fourth call returns false.
            if (RetryCount < _PacketManager.MaxRetryLimit && ImDataStatus != ImDataStatus.Success &&
                ImDataStatus != ImDataStatus.Failure && Operations.HasFlagFast(ControlOperations.ReadImData))
            {
                _Log?.InfoEvent(LogScenarioEvent.OperationEvent,
                    "Retrying Operations on IM Data Dcp Device {Device}:{IpAddress}",
                    Device?.MacAddress, Device?.IpAddress);
                RetryCount++;
                isRetried = true;
                // Resetting to Identifying restarts the sequence at EPM1 and lets the packetless
                // Execute below pass the null-packet check; _ImDataInfo and
                // IsFinalNotificationSent are left unchanged.
                CurrentImStatus = BulkDeviceStatus.Identifying;
                ImDataStatus = ImDataStatus.Identifying;
                // EPM2 may have switched the port to the endpoint's target port, and EPM1 must go
                // to the RPC port again.
                _DevicePortNo = RpcLayerBuilder.RpcPort;
                Execute();
            }

            return isRetried;
        }

        /// <inheritdoc />
        public void Execute([AllowNull] Packet packet = null)
        {
            lock (_LockObject)
            {
                // Check if the packet is of the form what is required at the current operation step
                var rpcPacket = packet as RpcPacket;
                // Only the Identifying step accepts a missing or non-RPC packet. At any other step
                // such input ends the sequence at Failure, and no notification is sent from here.
                if (rpcPacket is null && ImDataStatus != ImDataStatus.Identifying)
                {
                    ImDataStatus = ImDataStatus.Failure;
                    return;
                }

                // Set on every call that passes the check above, including calls whose status has
                // no case below, such as Success or Failure with a packet.
                IsAlreadyExecuted = true;

                switch (ImDataStatus)
                {
                    case ImDataStatus.Identifying:
                    {
                        // Sends the EPM1 request to the current port, passing this unit along with
                        // the request.
                        _PacketManager.DoSingleOperationAsync(ImControlCommand.Epm1DataSend, DcpDevice, this,
                            _DevicePortNo);
                        // Reports partial progress right after the first send; in read-only mode
                        // Notify(OverallStatus) also pushes _ImDataInfo when it already exists.
                        Notify(OverallStatus.PartiallyPerformed);
                        CurrentImStatus = BulkDeviceStatus.Setting;
                        ImDataStatus = ImDataStatus.EPM1Sent;
                        _Log?.DebugEvent(LogScenarioEvent.OperationEvent,
                            "IM Data {ImOperation} operation {OperationStatus} status Device {Device}:{IpAddress}",
                            ImDataStatus, CurrentStatus, Device?.MacAddress, Device?.IpAddress);
                        break;
                    }
                    case ImDataStatus.EPM1Sent:
                    {
                        var epmPacket = rpcPacket?.PayloadPacket as EpmResPacket;
                        // A missing EPM payload or a non-success return code ends the sequence at
                        // Failure and sends the final notification; CurrentImStatus is Setting by
                        // now, so that notification reports DidNotSucceed.
                        if ((epmPacket is null) || (epmPacket.ReturnCode != (uint) RpcReturnCode.Success))
                        {
                            ImDataStatus = ImDataStatus.Failure;
                            Notify();
                        }
                        else
                        {
                            // The annotation is parsed only when _ImDataInfo is first created, so
                            // a retried sequence keeps the values from the first EPM1 response.
                            if (_ImDataInfo is null)
                            {
                                _ImDataInfo = new ImDataInfo();
                                UpdateImInfo(epmPacket);
                            }

                            // The returned handle and byte order must be stored before the EPM2
                            // send, which uses both.
                            _Handle = epmPacket.Handle;
                            _Endianness = epmPacket.Endianness;

                            _PacketManager.DoSingleOperationAsync(ImControlCommand.Epm2DataSend, DcpDevice, this,
                                _DevicePortNo, _Handle, _Endianness);

                            CurrentImStatus = BulkDeviceStatus.Setting;
                            ImDataStatus = ImDataStatus.EPM2Sent;
                            _Log?.DebugEvent(LogScenarioEvent.OperationEvent,
                                "IM Data {ImOperation} operation {OperationStatus} status Device {Device}:{IpAddress}",
                                ImDataStatus, CurrentStatus, Device?.MacAddress, Device?.IpAddress);
                        }

                        break;
                    }
                    // Second endpoint-mapper response, which names the endpoint that every later
                    // request goes to.
                    case ImDataStatus.EPM2Sent:
                    {
                        var epmPacket = rpcPacket?.PayloadPacket as EpmResPacket;
                        // EPM2 must also carry at least one entry, because the port and both uuids
                        // are read from the first entry.
                        if ((epmPacket is null) || (epmPacket.ReturnCode != (uint) RpcReturnCode.Success) ||
                            (epmPacket.Entries is null) || !epmPacket.Entries.Any())
                        {
                            ImDataStatus = ImDataStatus.Failure;
                            Notify();
                        }
                        else
                        {
                            // All later requests go to this target port instead of the
                            // endpoint-mapper port.
                            _DevicePortNo = epmPacket.Entries[0].TargetPort;

                            _ObjectUuid = epmPacket.Entries[0].Object.Uuid;
                            // When no floor has protocol Uuid, FirstOrDefault yields null and
                            // _InterfaceUuid becomes null instead of throwing.
                            _InterfaceUuid = epmPacket.Entries[0].Floors
                                .FirstOrDefault(x => x.Protocol == EpmFloorProtocol.Uuid)?
                                .Uuid.Uuid;

                            var ioDataPacketType = ImControlCommand.IodReadReqHeader;

                            // Reads the filter data that names the slot and subslot, using the
                            // current values for this read, which are 0 and 1 on a first run.
                            _PacketManager.DoSingleOperationAsync(ioDataPacketType, DcpDevice, this, _DevicePortNo,
                                null, _Endianness, _SlotNumber, _SubSlotNumber, _ObjectUuid, _InterfaceUuid);

                            CurrentImStatus = BulkDeviceStatus.Setting;
                            ImDataStatus = ImDataStatus.Im0FilterDataReadSent;
                            _Log?.DebugEvent(LogScenarioEvent.OperationEvent,
                                "IM Data {ImOperation} operation {OperationStatus} status Device {Device}:{IpAddress}",
                                ImDataStatus, CurrentStatus, Device?.MacAddress, Device?.IpAddress);
                        }

                        break;
                    }
                    // Filter-data response. Slot and subslot are taken from it before either
                    // branch continues.
                    case ImDataStatus.Im0FilterDataReadSent:
                    {
                        var pnioCmHeaderPacket = rpcPacket?.PayloadPacket as PnioCmHeaderPacket;

                        // This response is not checked for errors; a missing or malformed one just
                        // leaves slot 0 and subslot 1 in place.
                        UpdateSlotAndSubSlotNumber(pnioCmHeaderPacket);

                        // WriteImData selects the write branch; otherwise the IM0 read follows
                        // directly.
                        var nextStepPacketType =
                            Operations.HasFlagFast(ControlOperations.WriteImData)
                                ? ImControlCommand.Im0WriteReqHeader
                                : ImControlCommand.Im0ReadReqHeader;

                        _PacketManager.DoSingleOperationAsync(nextStepPacketType, DcpDevice, this, _DevicePortNo, null,
                            _Endianness, _SlotNumber, _SubSlotNumber, _ObjectUuid, _InterfaceUuid);

                        // The state follows the command chosen above: the write header leads to
                        // ConnectSent and the read header leads to Im0ReadSent.
                        ImDataStatus = nextStepPacketType is ImControlCommand.Im0WriteReqHeader
                            ? ImDataStatus.ConnectSent
                            : ImDataStatus.Im0ReadSent;
                        _Log?.DebugEvent(LogScenarioEvent.OperationEvent,
                            "IM Data {ImOperation} operation {OperationStatus} status Device {Device}:{IpAddress}",
                            ImDataStatus, CurrentStatus, Device?.MacAddress, Device?.IpAddress);
                        break;
                    }
                    case ImDataStatus.Im0ReadSent:
                    {
                        var pnioCmHeaderPacket = rpcPacket?.PayloadPacket as PnioCmHeaderPacket;
                        // A missing or non-zero-status IM0 response is skipped rather than failing
                        // the sequence. The next read is sent either way, so IM1 to IM3 can still
                        // be collected.
                        if (!((pnioCmHeaderPacket is null) || (pnioCmHeaderPacket.ArgsMaximumOrStatus != 0)))
                        {
                            UpdateImInfo(pnioCmHeaderPacket);
                        }

                        const ImControlCommand nextStepPacketType = ImControlCommand.Im1ReadReqHeader;

                        _PacketManager.DoSingleOperationAsync(nextStepPacketType, DcpDevice, this, _DevicePortNo,
                            null, _Endianness, _SlotNumber, _SubSlotNumber, _ObjectUuid, _InterfaceUuid);

                        ImDataStatus = ImDataStatus.Im1ReadSent;
                        _Log?.DebugEvent(LogScenarioEvent.OperationEvent,
                            "IM Data {ImOperation} operation {OperationStatus} status Device {Device}:{IpAddress}",
                            ImDataStatus, CurrentStatus, Device?.MacAddress, Device?.IpAddress);
                        break;
                    }
                    case ImDataStatus.Im1ReadSent:
                    {
                        var pnioCmHeaderPacket = rpcPacket?.PayloadPacket as PnioCmHeaderPacket;
                        // Same tolerance as IM0: only a response with status 0 updates plant
                        // designation and location.
                        if (!((pnioCmHeaderPacket is null) || (pnioCmHeaderPacket.ArgsMaximumOrStatus != 0)))
                        {
                            UpdateImInfo(pnioCmHeaderPacket);
                        }

                        const ImControlCommand nextStepPacketType = ImControlCommand.Im2ReadReqHeader;

                        _PacketManager.DoSingleOperationAsync(nextStepPacketType, DcpDevice, this, _DevicePortNo,
                            null, _Endianness, _SlotNumber, _SubSlotNumber, _ObjectUuid, _InterfaceUuid);

                        ImDataStatus = ImDataStatus.Im2ReadSent;
                        _Log?.DebugEvent(LogScenarioEvent.OperationEvent,
                            "IM Data {ImOperation} operation {OperationStatus} status Device {Device}:{IpAddress}",
                            ImDataStatus, CurrentStatus, Device?.MacAddress, Device?.IpAddress);
                        break;
                    }
                    case ImDataStatus.Im2ReadSent:
                    {
                        var pnioCmHeaderPacket = rpcPacket?.PayloadPacket as PnioCmHeaderPacket;
                        // Only a status-0 response updates the installation date.
                        if (!((pnioCmHeaderPacket is null) || (pnioCmHeaderPacket.ArgsMaximumOrStatus != 0)))
                        {
                            UpdateImInfo(pnioCmHeaderPacket);
                        }

                        const ImControlCommand nextStepPacketType = ImControlCommand.Im3ReadReqHeader;

                        _PacketManager.DoSingleOperationAsync(nextStepPacketType, DcpDevice, this, _DevicePortNo,
                            null, _Endianness, _SlotNumber, _SubSlotNumber, _ObjectUuid, _InterfaceUuid);

                        ImDataStatus = ImDataStatus.Im3ReadSent;
                        _Log?.DebugEvent(LogScenarioEvent.OperationEvent,
                            "IM Data {ImOperation} operation {OperationStatus} status Device {Device}:{IpAddress}",
                            ImDataStatus, CurrentStatus, Device?.MacAddress, Device?.IpAddress);
                        break;
                    }
                    case ImDataStatus.Im3ReadSent:
                    {
                        // Last read. After an optional update, the collected info is pushed to the
                        // device and the sequence ends at Success no matter how many of the four
                        // reads succeeded.
                        var pnioCmHeaderPacket = rpcPacket?.PayloadPacket as PnioCmHeaderPacket;
                        if (!((pnioCmHeaderPacket is null) || (pnioCmHeaderPacket.ArgsMaximumOrStatus != 0)))
                        {
                            UpdateImInfo(pnioCmHeaderPacket);
                        }

                        DcpDevice.UpdateImDataInfo(_ImDataInfo);

                        ImDataStatus = ImDataStatus.Success;
                        CurrentImStatus = BulkDeviceStatus.Success;
                        // FullyPerformed is reported first. The parameterless Notify that follows
                        // pushes the info again, reports Successful because CurrentImStatus is
                        // Success, and refreshes the operation-unit mapper.
                        Notify(OverallStatus.FullyPerformed);
                        _Log?.DebugEvent(LogScenarioEvent.OperationEvent,
                            "IM Data {ImOperation} operation {OperationStatus} status Device {Device}:{IpAddress}",
                            ImDataStatus, CurrentStatus, Device?.MacAddress, Device?.IpAddress);
                        Notify();
                        break;
                    }
                    // Response to the Im0WriteReqHeader request sent from the filter-data step.
                    case ImDataStatus.ConnectSent:
                    {
                        var pnioCmHeaderPacket = rpcPacket?.PayloadPacket as PnioCmHeaderPacket;
                        // This is the only write step whose failure stops the sequence.
                        var isProblem = pnioCmHeaderPacket is null || pnioCmHeaderPacket.ArgsMaximumOrStatus != 0;
                        if (isProblem)
                        {
                            ImDataStatus = ImDataStatus.Failure;
                            Notify();
                        }
                        else
                        {
                            // The values to write come from DcpDevice.ImDataInfo, not from
                            // _ImDataInfo, and this IM1 write always uses little-endian byte
                            // order.
                            _PacketManager.DoSingleOperationAsync(
                                ImControlCommand.Im1WriteReqHeader,
                                DcpDevice,
                                this,
                                _DevicePortNo,
                                null,
                                Endianness.LittleEndian,
                                _SlotNumber,
                                _SubSlotNumber,
                                _ObjectUuid,
                                _InterfaceUuid,
                                DcpDevice.ImDataInfo.PlantDesignation.Item2,
                                DcpDevice.ImDataInfo.LocationIdentifier.Item2
                            );

                            CurrentImStatus = BulkDeviceStatus.Setting;
                            ImDataStatus = ImDataStatus.WriteIM1Sent;

                            _Log?.DebugEvent(LogScenarioEvent.OperationEvent,
                                "IM Data {ImOperation} operation {OperationStatus} status Device {Device}:{IpAddress}",
                                ImDataStatus, CurrentStatus, Device?.MacAddress, Device?.IpAddress);
                        }

                        break;
                    }
                    case ImDataStatus.WriteIM1Sent:
                    {
                        var cmHeaderPacket = rpcPacket?.PayloadPacket as PnioCmHeaderPacket;
                        // The IM1 result is only reported; the sequence moves on to the next write
                        // or the release whether or not IM1 was set.
                        if (cmHeaderPacket is null || cmHeaderPacket.ArgsMaximumOrStatus != 0)
                        {
                            Notify(OverallStatus.ImWriteIm1NotSetFailure);
                        }
                        else
                        {
                            Notify(OverallStatus.ImWriteIm1SetSuccessful);
                        }

                        var writeResHeaderBlock =
                            (cmHeaderPacket?.PayloadPacket as PnioWrite)?.PnioIODWriteResHeaderBlock;
                        // Later requests in this branch use the byte order of this response,
                        // falling back to BigEndian when there is no RPC packet.
                        _Endianness = rpcPacket?.Endianness ?? Endianness.BigEndian;

                        // Order of the next step: a flagged installation date leads to the IM2
                        // write, otherwise a flagged additional info leads to the IM3 write,
                        // otherwise the sequence goes straight to the release.
                        if (DcpDevice.ImDataInfo.InstallationDate.Item1)
                        {
                            // The IM2 write is sent only when the write response header carries
                            // index 0xAFF1. With any other index, or no header, nothing is sent
                            // and the status stays at WriteIM1Sent.
                            var index = writeResHeaderBlock?.Index;
                            if (index != null)
                                switch ((int) index)
                                {
                                    case 0xAFF1:
                                    {
                                        // The IM2 write carries only the installation date; its
                                        // second text argument is empty.
                                        _PacketManager.DoSingleOperationAsync(
                                            ImControlCommand.Im2WriteReqHeader,
                                            DcpDevice,
                                            this,
                                            _DevicePortNo,
                                            null,
                                            _Endianness,
                                            _SlotNumber,
                                            _SubSlotNumber,
                                            _ObjectUuid,
                                            _InterfaceUuid,
                                            DcpDevice.ImDataInfo.InstallationDate.Item2,
                                            string.Empty
                                        );

                                        CurrentImStatus = BulkDeviceStatus.Setting;
                                        ImDataStatus = ImDataStatus.WriteIM2Sent;

                                        _Log?.DebugEvent(LogScenarioEvent.OperationEvent,
                                            "IM Data {ImOperation} operation {OperationStatus} status Device {Device}:{IpAddress}",
                                            ImDataStatus, CurrentStatus, Device?.MacAddress, Device?.IpAddress);
                                        break;
                                    }
                                }
                        }
                        else if (DcpDevice.ImDataInfo.AdditionalInfo.Item1)
                        {
                            // Reached only when no installation date is flagged, so IM2 is
                            // skipped.
                            SendIm3Write();
                        }
                        else
                        {
                            // With nothing more to write, this request moves the sequence to
                            // ReleaseSent.
                            _PacketManager.DoSingleOperationAsync(
                                ImControlCommand.IodWriteReqHeader,
                                DcpDevice,
                                this,
                                _DevicePortNo,
                                null,
                                Endianness.LittleEndian,
                                _SlotNumber,
                                _SubSlotNumber,
                                _ObjectUuid,
                                _InterfaceUuid
                            );
                            CurrentImStatus = BulkDeviceStatus.Validating;
                            ImDataStatus = ImDataStatus.ReleaseSent;

                            _Log?.DebugEvent(LogScenarioEvent.OperationEvent,
                                "IM Data {ImOperation} operation {OperationStatus} status Device {Device}:{IpAddress}",
                                ImDataStatus, CurrentStatus, Device?.MacAddress, Device?.IpAddress);
                        }

                        break;
                    }
                    case ImDataStatus.WriteIM2Sent:
                    {
                        var cmHeaderPacket = rpcPacket?.PayloadPacket as PnioCmHeaderPacket;
                        // The IM2 result is only reported, in the same way as for IM1.
                        if (cmHeaderPacket is null || cmHeaderPacket.ArgsMaximumOrStatus != 0)
                        {
                            Notify(OverallStatus.ImWriteIm2NotSetFailure);
                        }
                        else
                        {
                            Notify(OverallStatus.ImWriteIm2SetSuccessful);
                        }

                        // Reaches the write response header through the nested payloads of the RPC
                        // packet directly, without requiring the middle payload to be a
                        // PnioCmHeaderPacket.
                        var writeResHeaderBlock =
                            (rpcPacket?.PayloadPacket?.PayloadPacket as PnioWrite)?.PnioIODWriteResHeaderBlock;

                        // Without an IM3 write pending, the sequence goes straight to the release.
                        // Otherwise the IM3 write is sent only when the response index is 0xAFF2,
                        // and any other index leaves the status at WriteIM2Sent.
                        if (DcpDevice.ImDataInfo.AdditionalInfo.Item1 == false)
                        {
                            _PacketManager.DoSingleOperationAsync(
                                ImControlCommand.IodWriteReqHeader,
                                DcpDevice,
                                this,
                                _DevicePortNo,
                                null,
                                _Endianness,
                                _SlotNumber,
                                _SubSlotNumber,
                                _ObjectUuid,
                                _InterfaceUuid
                            );
                            CurrentImStatus = BulkDeviceStatus.Validating;
                            ImDataStatus = ImDataStatus.ReleaseSent;

                            _Log?.DebugEvent(LogScenarioEvent.OperationEvent,
                                "IM Data {ImOperation} operation {OperationStatus} status Device {Device}:{IpAddress}",
                                ImDataStatus, CurrentStatus, Device?.MacAddress, Device?.IpAddress);
                        }
                        else
                        {
                            var index = writeResHeaderBlock?.Index;
                            if (index != null)
                                switch ((int) index)
                                {
                                    case 0xAFF2:
                                    {
                                        SendIm3Write();
                                        break;
                                    }
                                }
                        }

                        break;
                    }
                    case ImDataStatus.WriteIM3Sent:
                    {
                        var cmHeaderPacket = rpcPacket?.PayloadPacket as PnioCmHeaderPacket;
                        // The IM3 result is only reported, in the same way as for IM1 and IM2.
                        if (cmHeaderPacket is null || cmHeaderPacket.ArgsMaximumOrStatus != 0)
                        {
                            Notify(OverallStatus.ImWriteIm3NotSetFailure);
                        }
                        else
                        {
                            Notify(OverallStatus.ImWriteIm3SetSuccessful);
                        }

                        var writeResHeaderBlock =
                            (cmHeaderPacket?.PayloadPacket as PnioWrite)?.PnioIODWriteResHeaderBlock;
                        var index = writeResHeaderBlock?.Index;
                        // The release follows only a response index of 0xAFF3; otherwise the
                        // status stays at WriteIM3Sent.
                        if (index != null)
                            switch ((int) index)
                            {
                                case 0xAFF3:
                                {
                                    _PacketManager.DoSingleOperationAsync(
                                        ImControlCommand.IodWriteReqHeader,
                                        DcpDevice,
                                        this,
                                        _DevicePortNo,
                                        null,
                                        Endianness.LittleEndian,
                                        _SlotNumber,
                                        _SubSlotNumber,
                                        _ObjectUuid,
                                        _InterfaceUuid
                                    );
                                    CurrentImStatus = BulkDeviceStatus.Validating;
                                    ImDataStatus = ImDataStatus.ReleaseSent;

                                    _Log?.DebugEvent(LogScenarioEvent.OperationEvent,
                                        "IM Data {ImOperation} operation {OperationStatus} status Device {Device}:{IpAddress}",
                                        ImDataStatus, CurrentStatus, Device?.MacAddress, Device?.IpAddress);
                                    break;
                                }
                            }

                        break;
                    }
                    case ImDataStatus.ReleaseSent:
                    {
                        var releaseResPacket = rpcPacket?.PayloadPacket as PnioCmHeaderPacket;
                        // A null packet or payload makes this comparison false, so only a status-0
                        // release response takes this branch. Both branches send the same IM0 read
                        // and differ only in the ImReleaseSetSuccessful notification.
                        if (releaseResPacket?.ArgsMaximumOrStatus == 0)
                        {
                            _PacketManager.DoSingleOperationAsync(
                                ImControlCommand.Im0ReadReqHeader,
                                DcpDevice,
                                this,
                                _DevicePortNo,
                                null,
                                _Endianness,
                                _SlotNumber,
                                _SubSlotNumber,
                                _ObjectUuid,
                                _InterfaceUuid
                            );
                            // CurrentImStatus becomes Success before the read-back, so any later
                            // parameterless Notify reports Successful even if the IM0 to IM3 reads
                            // return nothing usable.
                            CurrentImStatus = BulkDeviceStatus.Success;
                            ImDataStatus = ImDataStatus.Im0ReadSent;
                            _Log?.DebugEvent(LogScenarioEvent.OperationEvent,
                                "IM Data {ImOperation} operation {OperationStatus} status Device {Device}:{IpAddress}",
                                ImDataStatus, CurrentStatus, Device?.MacAddress, Device?.IpAddress);

                            Notify(OverallStatus.ImReleaseSetSuccessful);
                            break;
                        }

                        // A failed or missing release response still goes on to the read-back,
                        // without the release notification.
                        _PacketManager.DoSingleOperationAsync(
                            ImControlCommand.Im0ReadReqHeader,
                            DcpDevice,
                            this,
                            _DevicePortNo,
                            null,
                            _Endianness,
                            _SlotNumber,
                            _SubSlotNumber,
                            _ObjectUuid,
                            _InterfaceUuid
                        );
                        CurrentImStatus = BulkDeviceStatus.Success;
                        ImDataStatus = ImDataStatus.Im0ReadSent;
                        _Log?.DebugEvent(LogScenarioEvent.OperationEvent,
                            "IM Data {ImOperation} operation {OperationStatus} status Device {Device}:{IpAddress}",
                            ImDataStatus, CurrentStatus, Device?.MacAddress, Device?.IpAddress);
                        break;
                    }
                    // NotStarted is never assigned to ImDataStatus in this class, and statuses
                    // without a case, such as Success or Failure, also do nothing here.
                    case ImDataStatus.NotStarted: break;
                }
            }
        }

        /// <inheritdoc />
        public void Notify()
        {
            lock (_LockObject)
            {
                // This guard makes the notification final and single: the flag is set before
                // reporting, so any second call returns at once.
                if (IsFinalNotificationSent)
                {
                    return;
                }

                IsFinalNotificationSent = true;
                // Identifying means no request has gone out since the start or the last retry
                // reset, so nothing was performed. Setting and Validating fall to the default
                // branch and report DidNotSucceed.
                switch (CurrentImStatus)
                {
                    case BulkDeviceStatus.Identifying:
                        Notify(OverallStatus.NotPerformed);
                        _Log?.WarningEvent(LogScenarioEvent.OperationEvent,
                            "IM Data operation {OperationStatus} status Device {Device}:{IpAddress}",
                            CurrentImStatus, Device?.MacAddress, Device?.IpAddress);
                        break;
                    case BulkDeviceStatus.Success:
                        // Success pushes _ImDataInfo without a null check, since both places that
                        // set Success come after a successful EPM1 step, which creates it.
                        DcpDevice.UpdateImDataInfo(_ImDataInfo);
                        Notify(OverallStatus.Successful);
                        _Log?.DebugEvent(LogScenarioEvent.OperationEvent,
                            "IM Data operation {OperationStatus} status Device {Device}:{IpAddress}",
                            CurrentImStatus, Device?.MacAddress, Device?.IpAddress);
                        break;
                    default:
                        // Partial results are still pushed to the device when a later step failed.
                        if (_ImDataInfo != null)
                        {
                            DcpDevice.UpdateImDataInfo(_ImDataInfo);
                        }

                        Notify(OverallStatus.DidNotSucceed);
                        _Log?.WarningEvent(LogScenarioEvent.OperationEvent,
                            "IM Data operation {OperationStatus} status Device {Device}:{IpAddress}",
                            OverallStatus.DidNotSucceed, Device?.MacAddress, Device?.IpAddress);
                        break;
                }

                // Refreshing the mapper with this unit is the last step of every final
                // notification.
                _PacketManager.RefreshOperationUnitMapper(this);
            }
        }

        #endregion // Public methods

        #region Private methods

        /// <summary>
        /// Sends the I&M3 write of the flagged description and waits for its response.
        /// </summary>
        private void SendIm3Write()
        {
            // Sends the additional info from DcpDevice.ImDataInfo with an empty second text. It is
            // called from WriteIM1Sent when no installation date is flagged, and from WriteIM2Sent
            // after index 0xAFF2.
            _PacketManager.DoSingleOperationAsync(
                ImControlCommand.Im3WriteReqHeader,
                DcpDevice,
                this,
                _DevicePortNo,
                null,
                _Endianness,
                _SlotNumber,
                _SubSlotNumber,
                _ObjectUuid,
                _InterfaceUuid,
                DcpDevice.ImDataInfo.AdditionalInfo.Item2,
                string.Empty
            );

            CurrentImStatus = BulkDeviceStatus.Setting;
            ImDataStatus = ImDataStatus.WriteIM3Sent;

            _Log?.DebugEvent(LogScenarioEvent.OperationEvent,
                "IM Data {ImOperation} operation {OperationStatus} status Device {Device}:{IpAddress}",
                ImDataStatus, CurrentStatus, Device?.MacAddress, Device?.IpAddress);
        }

        /// <summary>
        /// Reports one status through PacketManager.NotifyStatus. In write mode the collected info
        /// is never pushed from here, and only DidNotSucceed carries the operation name
        /// WriteImData, while every other status carries an empty string. In read-only mode each
        /// report, partial progress included, first pushes _ImDataInfo when it exists.
        /// </summary>
        private void Notify(OverallStatus status)
        {
            if (Operations.HasFlag(ControlOperations.WriteImData))
            {
                if (status.Equals(OverallStatus.DidNotSucceed))
                {
                    _PacketManager.NotifyStatus(status, DcpDevice, ControlOperations.WriteImData.ToString(),
                        OperationsIdentifier, _ProtocolUsed);
                    return;
                }

                _PacketManager.NotifyStatus(status, DcpDevice, string.Empty, 
                    OperationsIdentifier, _ProtocolUsed);
                return;
            }

            if (_ImDataInfo != null)
            {
                DcpDevice.UpdateImDataInfo(_ImDataInfo);
            }

            _PacketManager.NotifyStatus(status, DcpDevice, string.Empty, OperationsIdentifier, _ProtocolUsed);
        }

        /// <summary>
        /// Fills _ImDataInfo from whichever IM0, IM1, IM2 or IM3 block the response carries, and
        /// absent blocks leave their fields unchanged. A payload that is not PnioReadImplicit
        /// updates nothing but still logs. _ImDataInfo must already exist, which the EPM1 step
        /// ensures.
        /// </summary>
        private void UpdateImInfo(PnioCmHeaderPacket pnioCmHeaderPacket)
        {
            var readImHeader =
                (pnioCmHeaderPacket.PayloadPacket as PnioReadImplicit)?.PnioIodReadImplicitResHeaderBlock?.ImReadBlockHeader;
            var im0 = readImHeader?.Im0ReadRes;
            if (im0 != null)
            {
                // Firmware text is the one-character ASCII prefix followed by the
                // functional-enhancement and bug-fix numbers, with the internal-change number
                // added only when it is above zero. For example, prefix V with 2, 9, 0 gives V2.9,
                // and with 2, 9, 3 gives V2.9.3.
                var fwPrefixBytes = new[] {im0.ImRevisionPrefix};
                var fwPrefix = new ASCIIEncoding().GetString(fwPrefixBytes, 0, 1);
                var fwFunctionEnhan = Convert.ToInt32(im0.ImSwRevisionFunctionalEnhancement, CultureInfo.InvariantCulture);
                var fwBugFix = Convert.ToInt32(im0.ImSwRevisionBugFix, CultureInfo.InvariantCulture);
                var fwInternalChange = Convert.ToInt32(im0.ImSwRevisionInternalChange, CultureInfo.InvariantCulture);
                if (fwInternalChange > 0)
                {
                    _ImDataInfo.FirmwareVersion = (true,
                        $"{fwPrefix}{fwFunctionEnhan}.{fwBugFix}.{fwInternalChange}");
                }
                else
                {
                    _ImDataInfo.FirmwareVersion = (true, $"{fwPrefix}{fwFunctionEnhan}.{fwBugFix}");
                }

                // Overwrites any order id and serial number that the EPM annotation set; that
                // source leaves the serial number empty.
                _ImDataInfo.OrderId = (true, im0.OrderId);

                _ImDataInfo.SerialNumber = (true, im0.ImSerialNumber);
            }

            var im1 = readImHeader?.Im1ReadRes;
            if (im1 != null)
            {
                _ImDataInfo.PlantDesignation = (true, im1.ImTagFunction);
                _ImDataInfo.LocationIdentifier = (true, im1.ImTagLocation);
            }

            var im2 = readImHeader?.Im2ReadRes;
            if (im2 != null)
            {
                // An empty date is recorded as present with empty text, and a date that parses in
                // neither way leaves InstallationDate unchanged.
                if (!string.IsNullOrEmpty(im2.ImDate))
                {
                    var expectedFormat = "yyyy-MM-dd HH:mm";
                    // The exact format is tried first. Otherwise any date the invariant culture
                    // accepts is rewritten in the same expected format, which drops seconds, so
                    // the stored text always has that shape.
                    if (DateTime.TryParseExact(im2.ImDate, expectedFormat, CultureInfo.InvariantCulture,
                        DateTimeStyles.None,
                        out var parsedDate))
                    {
                        _ImDataInfo.InstallationDate =
                            (true, parsedDate.ToString(expectedFormat, CultureInfo.InvariantCulture));
                    }
                    else if (DateTime.TryParse(im2.ImDate, CultureInfo.InvariantCulture, DateTimeStyles.None,
                        out parsedDate))
                    {
                        _ImDataInfo.InstallationDate =
                            (true, parsedDate.ToString(expectedFormat, CultureInfo.InvariantCulture));
                    }
                }
                else
                {
                    _ImDataInfo.InstallationDate = (true, string.Empty);
                }
            }

            var im3 = readImHeader?.Im3ReadRes;
            if (im3 != null)
            {
                _ImDataInfo.AdditionalInfo = (true, im3.ImDescriptor);
            }

            _Log?.DebugEvent(LogScenarioEvent.OperationEvent,
                "Updated ImData information from {Place} Device {Device}:{IpAddress}",
                "PnioCMHeaderPacket", Device?.MacAddress, Device?.IpAddress);
        }

        /// <summary>
        /// Derives firmware version and order id from fixed positions in the annotation of the
        /// first endpoint entry, and records the serial number as empty. It returns without changes
        /// when there is no entry or the annotation is shorter than 56 characters, which also
        /// ensures that positions 26 to 50 and 53 exist.
        /// </summary>
        private void UpdateImInfo(EpmResPacket epmResPacket)
        {
            if (epmResPacket.Entries is null || !epmResPacket.Entries.Any())
            {
                return;
            }

            var annotation = epmResPacket.Entries[0].Annotation;
            if (string.IsNullOrEmpty(annotation) || annotation.Length < 56)
            {
                return;
            }

            // The character at 53 is the prefix. The version runs from 56 up to the first NUL or
            // the end and is trimmed, and each run of whitespace in the joined text becomes a dot,
            // so prefix V with version text 2  9  1 gives V2.9.1. With exactly 56 characters, the
            // version part is empty and only the prefix remains.
            var firmwarePrefix = annotation.Substring(53, 1);
            var terminatorIndex = annotation.IndexOf('\0', 56);
            var firmwareEnd = terminatorIndex == -1 ? annotation.Length : terminatorIndex;
            var firmwareVersion = annotation.Substring(56, firmwareEnd - 56).Trim();
            var firmwareVersionText = Regex.Replace(firmwarePrefix + firmwareVersion, @"\s+", ".");

            // The 25 characters from position 26 are trimmed. If they contain a dash, the text is
            // cut at the first space after the last dash, so AB-12 CD becomes AB-12; text with no
            // dash, or no later space, is kept whole.
            var orderIdWithPrefix = annotation.Substring(26, 25).Trim();
            var lastDashIndex = orderIdWithPrefix.LastIndexOf('-');
            var orderId = orderIdWithPrefix;
            if (lastDashIndex != -1)
            {
                var spaceIndex = orderIdWithPrefix.IndexOf(' ', lastDashIndex);
                if (spaceIndex != -1)
                {
                    orderId = orderIdWithPrefix.Substring(0, spaceIndex);
                }
            }

            // in case of epm response, serialNumberText is not present so keeping it blank
            _ImDataInfo.FirmwareVersion = (true, firmwareVersionText);
            _ImDataInfo.OrderId = (true, orderId);
            _ImDataInfo.SerialNumber = (true, string.Empty);

            _Log?.DebugEvent(LogScenarioEvent.OperationEvent,
                "Updated ImData information from {Place} Device {Device}:{IpAddress}",
                "EpmResponsePacket", Device?.MacAddress, Device?.IpAddress);
        }

        /// <summary>
        /// Picks the first submodule of the first module of the first API from the filter-data
        /// block. Both numbers are reset to slot 0 and subslot 1 first, so a missing block, module
        /// or submodule leaves those values rather than ones from an earlier run.
        /// </summary>
        private void UpdateSlotAndSubSlotNumber(PnioCmHeaderPacket pnioCmHeaderPacket)
        {
            _SlotNumber = 0;
            _SubSlotNumber = 1;

            var readImHeader = (pnioCmHeaderPacket?.PayloadPacket as PnioReadImplicit)?.PnioIodReadImplicitResHeaderBlock?.ImReadBlockHeader;
            var module = readImHeader?
                .Im0FilterDataDevice?
                .Apis.FirstOrDefault()?
                .Modules.FirstOrDefault();

            var subModule = module?.Submodules.FirstOrDefault();

            if (subModule is null)
            {
                return;
            }

            // The slot comes from the module and the subslot from its submodule, and all later
            // read and write requests use them.
            _SlotNumber = module.SlotNumber;
            _SubSlotNumber = subModule.SubslotNumber;

            _Log?.DebugEvent(LogScenarioEvent.OperationEvent,
                "Updated ImData Slot information from {Place} Device {Device}:{IpAddress}",
                nameof(PnioCmHeaderPacket), Device?.MacAddress, Device?.IpAddress);
        }

        #endregion // Private methods

        #region Public Properties

        /// <summary>
        /// Cast original device as DCP device
        /// </summary>
        public IDcpDevice DcpDevice => Device as IDcpDevice;

        /// <inheritdoc />
        public BulkDeviceStatus CurrentImStatus { get; private set; }
        
        /// <summary>
        /// Fine-grained step of the request sequence. Execute switches on it to decide how to read
        /// the incoming packet and which request to send next, while CurrentImStatus tracks the
        /// coarser status that the parameterless Notify reports on.
        /// </summary>
        public ImDataStatus ImDataStatus { get; private set; }

        /// <inheritdoc />
        public IDiscoveryDevice Device { get; }

        /// <inheritdoc />
        public ControlOperations Operations { get; }

        /// <inheritdoc />
        public BulkDeviceStatus CurrentStatus { get; }

        /// <inheritdoc />
        public bool IsFinalNotificationSent { get; private set; }

        /// <inheritdoc />
        public bool IsAlreadyExecuted { get; private set; }

        /// <inheritdoc />
        public uint RetryCount { get; private set; }

        /// <inheritdoc />
        public string OperationsIdentifier { get; }

        #endregion // Public Properties
    }
}
