/*
 * Declares the program's logging: one method per level, each taking a message plus an optional
 * caller member name, source file and line. It also exposes the EventLogger and a settable
 * configuration section for the level.
 */
using Microsoft.Extensions.Configuration;

namespace Ixvalia.Pni.Logger;

/// <summary>
/// The logging service of the program, implemented by LoggerService.
/// </summary>
public interface ILoggerService
{
    EventLogger EventLogger { get; }

    IConfigurationSection LoggingLevel { get; set; }

    void Error(string message, string memberName = "", string sourceFilePath = "", int sourceLineNumber = 0);

    /// <summary>
    /// This overload passes extra objects along with the message.
    /// </summary>
    void Debug(string message, object[] objectList, string memberName = "", string sourceFilePath = "", int sourceLineNumber = 0);

    void Debug(string message, string memberName = "", string sourceFilePath = "", int sourceLineNumber = 0);

    void Warning(string message, string memberName = "", string sourceFilePath = "", int sourceLineNumber = 0);

    void Info(string message, string memberName = "", string sourceFilePath = "", int sourceLineNumber = 0);
}
