/*
 * Builds a Serilog logger, either from configuration or from a supplied instance, and exposes it
 * through a single EventLogger that callers enrich with further context.
 */
using Microsoft.Extensions.Configuration;
using Serilog;
using ILogger = Serilog.ILogger;

namespace Ixvalia.Pni.Logger;

public class LoggerService : ILoggerService
{
    private ILogger _Logger { get; }
    public IConfigurationSection LoggingLevel { get; set; }

    public EventLogger EventLogger { get; }
    private const string LoggingSectionId = "Serilog:MinimumLevel";

    public LoggerService(IConfiguration configuration)
    {
        // Sinks, enrichers and levels come from the configuration's Serilog section, which is
        // where ReadFrom.Configuration looks by default.
        _Logger = new LoggerConfiguration()
            .ReadFrom.Configuration(configuration)
            .CreateLogger();
        // Holds the configured minimum level section. Only this constructor sets it, so it stays
        // null when the service is built from an existing logger.
        LoggingLevel = configuration.GetSection(LoggingSectionId);
        EventLogger = new EventLogger();
        // This one logger instance backs EventLogger and every wrapper derived from it through
        // ForContext.
        EventLogger.UpdateLogger(_Logger);
    }
    
    public LoggerService(ILogger logger)
    {
        // Uses the caller's logger as given, with no configuration read.
        _Logger = logger;
        EventLogger = new EventLogger();
        EventLogger.UpdateLogger(_Logger);
    }

    public void Error(string message, string memberName = "",
        string sourceFilePath = "", int sourceLineNumber = 0)
    {
    }

    public void Debug(string message, object[] objectList, 
        string memberName = "",
        string sourceFilePath = "", int sourceLineNumber = 0)
    {
    }

    public void Debug(string message, string memberName = "",
        string sourceFilePath = "", int sourceLineNumber = 0)
    {
    }

    public void Warning(string message, string memberName = "",
        string sourceFilePath = "", int sourceLineNumber = 0)
    {
    }

    public void Info(string message, string memberName = "",
        string sourceFilePath = "", int sourceLineNumber = 0)
    {
    }
}
