/*
 * Holds a user id string and a list of cck objects behind plain get and set properties, with no
 * checks or defaults.
 */
using System.Collections.Generic;
using devDept.Diagnostic.Telemetry;

#nullable disable
internal sealed class TelemetryState
{
    private string userId;
    private List<cck> debugSessions;

    public string UserId
    {
        get => this.userId;
        set => this.userId = value;
    }

    public List<cck> DebugSessions
    {
        get => this.debugSessions;
        set => this.debugSessions = value;
    }
}
