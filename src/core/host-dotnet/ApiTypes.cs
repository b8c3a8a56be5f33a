namespace SmsMarketer.Desktop;

/// <summary>An audit log entry as returned by the server.</summary>
public sealed record AuditEntry(long Id, string Ts, string User, string Machine, string Ip, string App, string Action, string Details);
