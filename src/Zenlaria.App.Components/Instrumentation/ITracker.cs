namespace Zenlaria.App.Components.Instrumentation;

/// <summary>
/// Records named events and the current user.
/// </summary>
public interface ITracker
{
    Task RecordEvent(string name, object data);

    Task SetUserInformation(string kind, string user);
}
