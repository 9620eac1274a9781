/*
 * Each event is written at Information level, tagged with the kind and user from the latest
 * SetUserInformation call. Events are only logged; nothing else is done with them.
 */
using Microsoft.Extensions.Logging;

namespace Zenlaria.App.Components.Instrumentation;

/// <summary>
/// Tracker that writes events, tagged with the last user set, to the log.
/// </summary>
public class LogTracker : ITracker
{
    private readonly ILogger<LogTracker> logger;
    /// <summary>
    /// Null until SetUserInformation runs, so events logged before that show no user. As a
    /// singleton, one pair is shared by the whole app.
    /// </summary>
    private string kind;
    private string user;

    public LogTracker(ILogger<LogTracker> logger)
    {
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public Task RecordEvent(string name, object data)
    {
        logger.LogInformation("Event {Name} by {User} ({Kind}): {Data}", name, user, kind, data);
        // All work is synchronous, so a completed task is returned.
        return Task.CompletedTask;
    }

    public Task SetUserInformation(string kind, string user)
    {
        this.kind = kind;
        this.user = user;
        logger.LogInformation("User {User} ({Kind})", user, kind);
        return Task.CompletedTask;
    }
}
