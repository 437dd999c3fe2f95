/*
 * Extension methods that add class, session and scenario properties to an EventLogger. Each one
 * returns a new wrapper and passes a null logger through as null.
 */
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.Logger;

public static class LogExtensions
{
    public static EventLogger? ForClass<T>(this EventLogger? logger)
    {
        if (logger is null)
            return null;

        // Uses the short type name without its namespace, so a generic type keeps its arity
        // suffix, as in List`1.
        var classLogger = logger.ForClass(typeof(T).Name);
        return classLogger;
    }

    public static EventLogger? ForClass(this EventLogger? logger, string className)
    {
        // Sets session and scenario to blank padded values, so every event from a class logger
        // carries all three properties.
        var classLogger = logger?.ForContext(ClassName, className)
            ?.ForSession(string.Empty)
            ?.ForScenario(string.Empty);

        return classLogger;
    }

    public static EventLogger? ForSession(this EventLogger? logger, string sessionIdentifier)
    {
        // Left-aligns and pads the value to at least 38 characters without truncating it, so
        // columns line up. An empty identifier becomes 38 spaces.
        var sessionLogger = logger?.ForContext(SessionIdentifier, $"{sessionIdentifier,-38}");
        return sessionLogger;
    }

    public static EventLogger? ForScenario(this EventLogger? logger, LogScenario scenario)
    {
        if (logger is null)
            return null;

        var scenarioLogger = logger.ForScenario(scenario.ToString());
        return scenarioLogger;
    }

    public static EventLogger? ForScenario(this EventLogger? logger, string scenario)
    {
        // Pads the value the same way, to at least 20 characters.
        var scenarioLogger = logger?.ForContext(Scenario, $"{scenario,-20}");
        return scenarioLogger;
    }

    public const string ClassName = nameof(ClassName);
    public const string SessionIdentifier = nameof(SessionIdentifier);
    public const string Layer = nameof(Layer);
    public const string Scenario = nameof(Scenario);
}
