/*
 * Positional records that mirror the JSON shapes Api reads, bound through their constructor
 * parameters by name with case-insensitive web defaults.
 */
namespace SmsMarketer.Desktop;

public sealed record Group(long Id, string Name, string Created, int Count);
/// <summary>
/// When the JSON omits "by", the deserializer uses the parameter default and By stays "".
/// </summary>
public sealed record Message(long Id, long Ver, string Ts, string Direction, string Number, string Name, string Text, string Status, long? CampaignId, string Extra, string By = "");
public sealed record Campaign(long Id, string Name, string Text, string Created, string Status,
    int Total, int Sent, int Failed, int Pending, string CreatedBy = "", string CreatedIp = "");
public sealed record Recipient(string Number, string Name, string Status, int Attempts, string Error, string Queued, string SentAt);
public sealed record CampaignDetail(Campaign Campaign, List<Recipient> Recipients);

/// <summary>
/// LastEvent is nullable, so a JSON null or a missing value binds without error.
/// </summary>
public sealed record Status(
    string State, string Text, DateTime? LastEvent, int QueuePending, int Contacts, long MaxVer);

/// <summary>
/// The nullable strings accept JSON null, while Categ1 falls back to "" only when the property is
/// absent.
/// </summary>
public sealed record Contact(
    long Id, string Number, string? Name, string? Afm, string Source, string? Origin,
    bool Active, string? FirstSeen,
    string? Code, string? Category, string? Job, string? Brand,
    string? ContactPerson,
    // ERP λεπτομέρειες
    string? Email, string? Address, string? City, string? Area,
    string? Zip, string? Salesman, string? ClientGroup,
    bool ErpActive, string? Categ1 = "");

/// <summary>An audit log entry as returned by the server.</summary>
public sealed record AuditEntry(long Id, string Ts, string User, string Machine, string Ip, string App, string Action, string Details);
