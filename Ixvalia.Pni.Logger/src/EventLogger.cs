/*
 * Wraps a Serilog logger so that each event carries the scenario name and the calling method with
 * its line number. ForContext returns a new wrapper around an enriched child logger and leaves
 * this one unchanged, so wrappers can be chained. Every level method captures the caller's frame,
 * attaches ScenarioEvent and MethodName, and then writes at the matching Serilog level.
 */
using System.Diagnostics;
using Ixvalia.Pni.Core.Interfaces;
using ILogger = Serilog.ILogger;

namespace Ixvalia.Pni.Logger;

public class EventLogger
{
    /// <summary>
    /// Stays null until UpdateLogger runs. While it is null, every write is skipped through
    /// null-conditional access.
    /// </summary>
    internal ILogger LoggerInternal { get; set; }

    /// <summary>
    /// Returns this so that a fresh instance can be created and filled in one expression, as
    /// ForContext does.
    /// </summary>
    internal EventLogger UpdateLogger(ILogger logger)
    {
        LoggerInternal = logger;
        return this;
    }
        
    public EventLogger ForContext(string context, string value)
    {
        // If LoggerInternal is null, the new wrapper also holds null and writes nothing.
        var logger = LoggerInternal?.ForContext(context, value);
        return new EventLogger().UpdateLogger(logger);
    }            

    public void InfoEvent(LogScenarioEvent scenarioEvent, string message = "", params object[] objectValues)
    {
        // Skips frame 0, which is this method, so the frame describes the caller. Passing true
        // requests file and line information.
        var frame = new StackFrame(1, true);
        // General gives an empty property, and any other value gives its name followed by one
        // space, so a value X becomes "X ".
        var eventScenario = scenarioEvent.Equals(LogScenarioEvent.General) ? string.Empty : $"{scenarioEvent} ";
        var contextLogger = LoggerInternal?.ForContext(ScenarioEvent, eventScenario)
            ?.ForContext(MethodName, GetMethodData(frame));
        // The message is passed on as a Serilog template, with objectValues filling its
        // placeholders in order.
        contextLogger?.Information(message, objectValues);
    }

    public void ErrorEvent(LogScenarioEvent scenarioEvent, string message = "", params object[] objectValues)
    {
        var frame = new StackFrame(1, true);
        var eventScenario = scenarioEvent.Equals(LogScenarioEvent.General) ? string.Empty : $"{scenarioEvent} ";
        var contextLogger = LoggerInternal?.ForContext(ScenarioEvent, eventScenario)
            ?.ForContext(MethodName, GetMethodData(frame));
        contextLogger?.Error(message, objectValues);
    }

    public void WarningEvent(LogScenarioEvent scenarioEvent, string message = "", params object[] objectValues)
    {
        var frame = new StackFrame(1, true);
        var eventScenario = scenarioEvent.Equals(LogScenarioEvent.General) ? string.Empty : $"{scenarioEvent} ";
        var contextLogger = LoggerInternal?.ForContext(ScenarioEvent, eventScenario)
            ?.ForContext(MethodName, GetMethodData(frame));
        contextLogger?.Warning(message, objectValues);
    }

    /// <summary>
    /// Unlike Info, Error, Warning and Fatal, this method and VerboseEvent require a message
    /// argument.
    /// </summary>
    public void DebugEvent(LogScenarioEvent scenarioEvent, string message, params object[] objectValues)
    {
        var frame = new StackFrame(1, true);
        var eventScenario = scenarioEvent.Equals(LogScenarioEvent.General) ? string.Empty : $"{scenarioEvent} ";
        var contextLogger = LoggerInternal?.ForContext(ScenarioEvent, eventScenario)
            ?.ForContext(MethodName, GetMethodData(frame));
        contextLogger?.Debug(message, objectValues);
    }

    public void VerboseEvent(LogScenarioEvent scenarioEvent, string message, params object[] objectValues)
    {
        var frame = new StackFrame(1, true);
        var eventScenario = scenarioEvent.Equals(LogScenarioEvent.General) ? string.Empty : $"{scenarioEvent} ";
        var contextLogger = LoggerInternal?.ForContext(ScenarioEvent, eventScenario)
            ?.ForContext(MethodName, GetMethodData(frame));
        contextLogger?.Verbose(message, objectValues);
    }

    public void FatalEvent(LogScenarioEvent scenarioEvent, string message = "", params object[] objectValues)
    {
        var frame = new StackFrame(1, true);
        var eventScenario = scenarioEvent.Equals(LogScenarioEvent.General) ? string.Empty : $"{scenarioEvent} ";
        var contextLogger = LoggerInternal?.ForContext(ScenarioEvent, eventScenario)
            ?.ForContext(MethodName, GetMethodData(frame));
        contextLogger?.Fatal(message, objectValues);
    }
    
    private string GetMethodData(StackFrame frame)
    {
        var methodName = frame.GetMethod().Name;
        var line = frame.GetFileLineNumber();
        return $"{methodName}:{line}";
    }

    /// <summary>
    /// These property names are attached to every event and can be referenced in output templates.
    /// </summary>
    public const string ScenarioEvent = nameof(ScenarioEvent);
    public const string MethodName = nameof(MethodName);
}
