namespace SmsMarketer.Desktop;

public sealed record Status(
    string State, string Text, DateTime? LastEvent, int QueuePending, int Contacts, long MaxVer);

public sealed record Contact(
    long Id, string Number, string? Name, string? Afm, string Source, string? Origin,
    bool Active, string? FirstSeen,
    string? Code, string? Category, string? Job, string? Brand,
    string? ContactPerson,
    // ζ5 — ERP λεπτομέρειες
    string? Email, string? Address, string? City, string? Area,
    string? Zip, string? Salesman, string? ClientGroup,
    bool ErpActive, string? Categ1 = "");
