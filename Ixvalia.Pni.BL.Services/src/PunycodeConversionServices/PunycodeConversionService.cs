/*
 * Encodes the station name held in a ProfinetNameData through StationNameConverter, writes the
 * outcome back into that same object, and maps the converter's status to an ActionStatus for the
 * caller.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Enums;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.Utilities.Converters;

namespace Ixvalia.Pni.BL.Services.PunycodeConversionServices;

public class PunycodeConversionService : IPunycodeConvertService
{
    /// <summary>
    /// Null when no logger service is given; every log call uses ?. so logging is then skipped.
    /// </summary>
    private EventLogger _Log;

    public PunycodeConversionService(ILoggerService loggerService)
    {
        // Scopes every event from this service to this class, the StartNetworkDiagnosis scenario
        // and an empty session.
        _Log = loggerService?.EventLogger.ForClass<PunycodeConversionService>().
            ForScenario(LogScenario.StartNetworkDiagnosis).ForSession(string.Empty);
    }

    public PniStatus EncodeProfinetName(ProfinetNameData profinetNameData)
    {
        // The converter's status picks the branch; encodedText is read only in the
        // UnchangedValidName case.
        var result = StationNameConverter.EncodeStationName(profinetNameData.StationName, out string encodedText);
        switch (result)
        {
            case ProfinetNameConversionStatus.UnchangedValidName:
                // Logged before the assignment below, so the event carries the name as the caller
                // passed it.
                _Log?.InfoEvent(LogScenarioEvent.Unknown_About_Message, "for {ProfinetName}", profinetNameData.StationName);
                profinetNameData.StationName = encodedText;
                profinetNameData.ConversionStatus = result;
                return ActionStatus.StationNameEncodingSuccesful;
            case ProfinetNameConversionStatus.ForbiddenStringContent:
                _Log?.WarningEvent(LogScenarioEvent.OperationNotAccomplished, "for {ProfinetName} because {Reason}", profinetNameData.StationName, ProfinetNameConversionStatus.ForbiddenStringContent);
                // The name is cleared but the status kept; all three handled cases return the same
                // ActionStatus, so only ConversionStatus tells them apart.
                profinetNameData.StationName = null;
                profinetNameData.ConversionStatus = result;
                return ActionStatus.StationNameEncodingSuccesful;
            case ProfinetNameConversionStatus.Others:
                _Log?.WarningEvent(LogScenarioEvent.OperationNotAccomplished, "for {ProfinetName} because {Reason}", profinetNameData.StationName, ProfinetNameConversionStatus.Others);
                profinetNameData.StationName = null;
                profinetNameData.ConversionStatus = result;
                return ActionStatus.StationNameEncodingSuccesful;
             // Any other status leaves profinetNameData unchanged.
             default:
                return ActionStatus.StationNameEncodingFailed;
        }
    }

}
