// Stand-in for the SMS Marketer server, which sends through an SMS gateway and reads the ERP and cannot be
// had here. A plain, in-memory replacement: it answers the routes that the client's Api calls, from the state
// that requests and the ERP's CSV files (read by api/import) build; its gateway is a timer.
using System.Globalization;
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using SmsMarketer.Desktop;
using Group = SmsMarketer.Desktop.Group;

namespace SmsServer;

/// <summary>Where to listen, the API key (none when empty), the ERP's folder, the gateway's pace,
/// and the numbers that the gateway cannot reach.</summary>
public sealed record Settings(string Url, string ApiKey, string ErpFolder, double SecondsPerMessage, string[] Unreachable);

/// <summary>A request refused: its HTTP status and the sentence for the user.</summary>
sealed class Refusal(int status, string message) : Exception(message)
{
    public int Status { get; } = status;
}

/// <summary>The body of any request; each route reads the fields that it takes.</summary>
sealed record Body(string? Number = null, string? Name = null, string? Text = null, string? Reason = null,
    ContactFilter? F = null, ContactFilter? Filter = null, int Limit = 20000,
    long[]? ContactIds = null, long[]? GroupIds = null, long ContactId = 0);

/// <summary>One line of the ERP's sales.</summary>
sealed record Sale(string Customer, string Tree, string ItemGroup, string KrivekGroup, string Family,
    string State, string Origin, string Date, string Document, decimal Amount);

/// <summary>One message to one recipient: pending until the gateway sends it or gives up on it.</summary>
sealed class Outgoing
{
    public long Id, Ver, CampaignId;
    public string Number = "", Name = "", Text = "", Status = "pending", Error = "", Queued = "", Ts = "";
    public int Attempts;
}

public sealed class Server : IDisposable
{
    static readonly JsonSerializerOptions Web = new(JsonSerializerDefaults.Web);
    static readonly (string Name, Func<Contact, string?> Get)[] ContactFields =
        [("category", c => c.Category), ("job", c => c.Job), ("area", c => c.Area), ("city", c => c.City),
         ("salesman", c => c.Salesman), ("clientGroup", c => c.ClientGroup), ("categ1", c => c.Categ1),
         ("source", c => c.Source)];
    static readonly (string Name, Func<Sale, string?> Get)[] SaleFields =
        [("tree", s => s.Tree), ("itemGroup", s => s.ItemGroup), ("krivekGroup", s => s.KrivekGroup),
         ("family", s => s.Family), ("state", s => s.State), ("origin", s => s.Origin)];

    readonly Settings _s;
    readonly HttpListener _listener = new();
    readonly Timer _gateway;
    readonly List<Contact> _contacts = [];
    readonly List<Group> _groups = [];
    readonly Dictionary<long, HashSet<long>> _members = [];
    readonly List<Campaign> _campaigns = [];
    readonly List<Outgoing> _queue = [];
    readonly List<AuditEntry> _audit = [];
    List<Sale> _sales = [];
    HttpListenerRequest _req = null!;
    long _lastId, _ver;
    DateTime? _lastEvent;

    public Server(Settings s)
    {
        _s = s;
        _listener.Prefixes.Add(s.Url.TrimEnd('/') + "/");
        _gateway = new Timer(_ => GatewayTick());
    }

    public void Start()
    {
        _listener.Start();
        var pace = TimeSpan.FromSeconds(_s.SecondsPerMessage);
        _gateway.Change(pace, pace);
        new Thread(() =>
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); }
                catch (Exception) { return; } // stopped
                try { Serve(ctx); }
                catch (Exception) { /* the client went away */ }
            }
        }) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
        _gateway.Dispose();
        _listener.Close();
    }

    // ---- requests ------------------------------------------------------------

    void Serve(HttpListenerContext ctx)
    {
        int status = 200;
        object? result;
        try
        {
            lock (this) result = Route(ctx.Request);
        }
        catch (Exception e)
        {
            status = e is Refusal r ? r.Status : 500;
            result = new { error = e.Message };
        }
        ctx.Response.StatusCode = status;
        if (result != null)
        {
            var bytes = JsonSerializer.SerializeToUtf8Bytes(result, Web);
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
        ctx.Response.Close();
    }

    object? Route(HttpListenerRequest req)
    {
        _req = req;
        if (_s.ApiKey.Length > 0 && req.Headers["X-Api-Key"] != _s.ApiKey)
        {
            Audit("rejected", "wrong or missing API key");
            throw new Refusal(401, "wrong or missing API key");
        }
        var parts = req.Url.AbsolutePath.Trim('/').Split('/');
        long id = parts.Length > 2 && long.TryParse(parts[2], out var n) ? n : 0;
        var route = req.HttpMethod + " " + string.Join("/", parts.Select(p => long.TryParse(p, out _) ? "{id}" : p));
        var text = new StreamReader(req.InputStream).ReadToEnd();
        var b = text.Length > 0 ? JsonSerializer.Deserialize<Body>(text, Web)! : new Body();
        var q = req.QueryString;
        return route switch
        {
            "GET api/status" => new Status("connected", "Connected to the stand-in gateway · watching for SMS", _lastEvent,
                _queue.Count(o => o.Status == "pending"), _contacts.Count(c => c.Active), _ver),
            "GET api/messages" => _queue.Where(o => o.Ver > long.Parse(q["afterVer"] ?? "0")).OrderBy(o => o.Ver)
                .Select(o => new Message(o.Id, o.Ver, o.Ts, "out", o.Number, o.Name, o.Text, o.Status, o.CampaignId, "",
                    FindCampaign(o.CampaignId).CreatedBy)).ToList(),
            "POST api/contacts/search" => Search(b.F ?? new(), b.Limit),
            "GET api/contacts/facets" => ContactFields.ToDictionary(f => f.Name, f => Count(_contacts, f.Get, c => c.Number)),
            "GET api/purchases/facets" => SaleFields.ToDictionary(f => f.Name,
                f => Count(_sales.Where(s => s.Tree.StartsWith(q["tree"] ?? "")), f.Get, s => s.Customer)),
            "GET api/contacts/{id}/purchases" => Purchases(FindContact(id)),
            "POST api/contacts" => AddContact(b),
            "PUT api/contacts/{id}" => UpdateContact(FindContact(id), b),
            "DELETE api/contacts/{id}" => DeleteContact(FindContact(id)),
            "POST api/import" => Import(),
            "GET api/groups" => _groups.Select(g => g with { Count = _members[g.Id].Count }).ToList(),
            "POST api/groups" => CreateGroup(b.Name ?? ""),
            "POST api/groups/{id}/rename" => RenameGroup(FindGroup(id), b.Name ?? ""),
            "DELETE api/groups/{id}" => DeleteGroup(FindGroup(id)),
            "GET api/groups/{id}/members" => _contacts.Where(c => _members[FindGroup(id).Id].Contains(c.Id)).ToList(),
            "POST api/groups/{id}/add" => AddToGroup(FindGroup(id), b),
            "POST api/groups/{id}/remove" => RemoveFromGroup(FindGroup(id), b.ContactId),
            "POST api/send" => SendSingle(b),
            "POST api/campaign" => SendCampaign(b),
            "GET api/campaigns" => _campaigns.Select(Counted).Reverse().ToList(),
            "GET api/campaigns/{id}" => new CampaignDetail(Counted(FindCampaign(id)), _queue.Where(o => o.CampaignId == id)
                .Select(o => new Recipient(o.Number, o.Name, o.Status, o.Attempts, o.Error, o.Queued, o.Status == "sent" ? o.Ts : ""))
                .ToList()),
            "POST api/campaigns/{id}/cancel" => CancelCampaign(FindCampaign(id)),
            "POST api/session/hello" => Audit("client.connect", "app started"),
            "POST api/session/bye" => Audit("client.disconnect", $"app closed ({b.Reason})"),
            "GET api/audit" => AuditLog(q["search"] ?? "", int.Parse(q["limit"] ?? "2000")),
            _ => throw new Refusal(404, "Not found."),
        };
    }

    // ---- contacts ------------------------------------------------------------

    ContactPage Search(ContactFilter f, int limit)
    {
        var all = Matching(f);
        return new(all.Count, all.Take(limit).ToList());
    }

    List<Contact> Matching(ContactFilter f) => _contacts.Where(c =>
        (string.IsNullOrEmpty(f.Search) || new[] { c.Name, c.Number, c.Afm, c.Email, c.Code }
            .Any(v => v?.IndexOf(f.Search, StringComparison.OrdinalIgnoreCase) >= 0))
        && Is(f.Category, c.Category) && Is(f.Job, c.Job) && Is(f.Area, c.Area) && Is(f.City, c.City)
        && Is(f.Salesman, c.Salesman) && Is(f.ClientGroup, c.ClientGroup) && Is(f.Source, c.Source)
        && Is(f.Categ1, c.Categ1) && (f.ErpActive == null || f.ErpActive == c.ErpActive)
        && (f.Active == null || f.Active == c.Active)
        && (f.Bought == null || Bought(c, f.Bought)) && (f.NotBought == null || !Bought(c, f.NotBought))).ToList();

    static bool Is(string? wanted, string? value) => string.IsNullOrEmpty(wanted) || wanted == value;

    bool Bought(Contact c, PurchaseFilter p) => _sales.Any(s => s.Customer == c.Code
        && (p.Tree == null || s.Tree.StartsWith(p.Tree)) && Is(p.ItemGroup, s.ItemGroup)
        && Is(p.KrivekGroup, s.KrivekGroup) && Is(p.Family, s.Family) && Is(p.State, s.State) && Is(p.Origin, s.Origin)
        && (p.From == null || string.CompareOrdinal(s.Date, p.From) >= 0)
        && (p.To == null || string.CompareOrdinal(s.Date, p.To) <= 0));

    /// <summary>Each value of a field, with how many distinct <paramref name="who"/> have it.</summary>
    static List<Facet> Count<T>(IEnumerable<T> rows, Func<T, string?> value, Func<T, string?> who) =>
        rows.GroupBy(value).OrderBy(g => g.Key).Select(g => new Facet(g.Key, g.Select(who).Distinct().Count())).ToList();

    List<Purchase> Purchases(Contact c) => _sales.Where(s => s.Customer == c.Code)
        .GroupBy(s => (s.Tree, s.ItemGroup, s.KrivekGroup, s.Family, s.State, s.Origin))
        .Select(g => new Purchase(g.Key.Tree, g.Key.ItemGroup, g.Key.KrivekGroup, g.Key.Family, g.Key.State, g.Key.Origin,
            g.Min(s => s.Date), g.Max(s => s.Date), g.Select(s => s.Document).Distinct().Count(), g.Sum(s => s.Amount)))
        .ToList();

    object? AddContact(Body b)
    {
        var number = Mobile(b.Number);
        if (_contacts.FirstOrDefault(c => c.Number == number) is { } old)
            throw new Refusal(409, $"This number is already in the contacts as «{Shown(old)}». "
                + (old.Source == "erp" ? "ERP contacts are changed in the ERP." : "Edit that contact instead."));
        _contacts.Add(new Contact(++_lastId, number, b.Name, null, "manual", null, true, Now(),
            null, null, null, null, null, null, null, null, null, null, null, null, false));
        return Audit("contact.add", $"{number} {b.Name}");
    }

    object? UpdateContact(Contact c, Body b)
    {
        Manual(c);
        var number = Mobile(b.Number);
        if (_contacts.FirstOrDefault(o => o.Number == number && o.Id != c.Id) is { } other)
            throw new Refusal(409, $"This number already belongs to «{Shown(other)}».");
        _contacts[_contacts.IndexOf(c)] = c with { Number = number, Name = b.Name };
        return Audit("contact.edit", $"{c.Number} {c.Name} → {number} {b.Name}");
    }

    object? DeleteContact(Contact c)
    {
        Manual(c);
        _contacts.Remove(c);
        foreach (var members in _members.Values) members.Remove(c.Id);
        return Audit("contact.delete", $"{c.Number} {c.Name}");
    }

    static void Manual(Contact c)
    {
        if (c.Source == "erp") throw new Refusal(400, "ERP contacts are changed in the ERP.");
    }

    static string Mobile(string? number)
    {
        var n = (number ?? "").Replace(" ", "");
        return Regex.IsMatch(n, @"^69\d{8}$") ? n : throw new Refusal(400, "Not a valid Greek mobile (69…).");
    }

    static string Shown(Contact c) => string.IsNullOrEmpty(c.Name) ? c.Number : c.Name!;

    Contact FindContact(long id) =>
        _contacts.FirstOrDefault(c => c.Id == id) ?? throw new Refusal(404, "Contact not found.");

    // ---- the ERP -------------------------------------------------------------

    ImportResult Import()
    {
        var rows = Csv("customers.csv");
        _sales = Csv("sales.csv").Select(r => new Sale(r[0], r[1], r[2], r[3], r[4], r[5], r[6], r[7], r[8],
            decimal.Parse(r[9], CultureInfo.InvariantCulture))).ToList();
        var found = new HashSet<string>();
        int inserted = 0, updated = 0, deactivated = 0;
        foreach (var r in rows)
            foreach (Match m in Regex.Matches(r[2].Replace(" ", ""), @"69\d{8}"))
            {
                if (!found.Add(m.Value)) continue;
                int at = _contacts.FindIndex(c => c.Number == m.Value);
                var c = new Contact(at >= 0 ? _contacts[at].Id : ++_lastId, m.Value, r[1], r[3], "erp", "ERP", true,
                    at >= 0 ? _contacts[at].FirstSeen : Now(), r[0], r[4], r[5], null, null, r[12], null, r[6], r[7],
                    null, r[8], r[9], r[11] == "1", r[10]);
                if (at < 0) { _contacts.Add(c); inserted++; }
                else if (_contacts[at] != c) { _contacts[at] = c; updated++; }
            }
        for (int i = 0; i < _contacts.Count; i++)
            if (_contacts[i] is { Source: "erp", Active: true } c && !found.Contains(c.Number))
            {
                _contacts[i] = c with { Active = false };
                deactivated++;
            }
        Audit("import", $"{rows.Count} rows, {found.Count} mobiles, {inserted} new, {updated} updated, {deactivated} deactivated");
        return new ImportResult(rows.Count, found.Count, inserted, updated, deactivated, "");
    }

    /// <summary>The rows of one of the ERP's files, below its comment lines (#) and its header.</summary>
    List<string[]> Csv(string file) => File.ReadAllLines(Path.Combine(_s.ErpFolder, file))
        .Where(l => l.Trim().Length > 0 && l[0] != '#').Skip(1).Select(l => l.Split(';')).ToList();

    // ---- groups --------------------------------------------------------------

    object? CreateGroup(string name)
    {
        var g = new Group(++_lastId, name, Now(), 0);
        _groups.Add(g);
        _members[g.Id] = [];
        return Audit("group.create", name);
    }

    object? RenameGroup(Group g, string name)
    {
        _groups[_groups.IndexOf(g)] = g with { Name = name };
        return Audit("group.rename", $"{g.Name} → {name}");
    }

    object? DeleteGroup(Group g)
    {
        _groups.Remove(g);
        _members.Remove(g.Id);
        return Audit("group.delete", g.Name);
    }

    object AddToGroup(Group g, Body b)
    {
        bool selected = b.ContactIds is { Length: > 0 };
        var ids = selected ? b.ContactIds! : Matching(b.Filter ?? new()).Select(c => c.Id).ToArray();
        int added = ids.Count(_members[g.Id].Add);
        Audit("group.add", $"{g.Name}: {added} " + (selected ? $"(selected {ids.Length})"
            : $"(filter: {JsonSerializer.Serialize(b.Filter, new JsonSerializerOptions(Web) { DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull })})"));
        return new { added };
    }

    object? RemoveFromGroup(Group g, long contactId)
    {
        _members[g.Id].Remove(contactId);
        return Audit("group.remove", $"{g.Name}: {contactId}");
    }

    Group FindGroup(long id) => _groups.FirstOrDefault(g => g.Id == id) ?? throw new Refusal(404, "Group not found.");

    // ---- sending -------------------------------------------------------------

    object? SendSingle(Body b)
    {
        var number = Mobile(b.Number);
        var text = Text(b);
        var c = _campaigns.FirstOrDefault(c => c.Name == "Single message") ?? NewCampaign("Single message", "");
        Queue(c, number, b.Name ?? "", text);
        return Audit("sms.send", $"to {number}");
    }

    object SendCampaign(Body b)
    {
        var text = Text(b);
        var groups = _groups.Where(g => b.GroupIds?.Contains(g.Id) == true).ToList();
        var to = _contacts.Where(c => c.Active && groups.Any(g => _members[g.Id].Contains(c.Id))).ToList();
        if (to.Count == 0) throw new Refusal(400, "No recipients.");
        var campaign = NewCampaign(b.Name ?? "", text);
        foreach (var c in to) Queue(campaign, c.Number, c.Name ?? "", text);
        Audit("campaign.start", $"{campaign.Name} to {to.Count} recipients, groups {string.Join(", ", groups.Select(g => g.Name))}");
        return new { queued = to.Count };
    }

    static string Text(Body b) => string.IsNullOrWhiteSpace(b.Text) ? throw new Refusal(400, "Message is empty.") : b.Text!;

    Campaign NewCampaign(string name, string text)
    {
        var c = new Campaign(++_lastId, name, text, Now(), "", 0, 0, 0, 0, Header("X-Client-User"), Ip());
        _campaigns.Add(c);
        return c;
    }

    void Queue(Campaign c, string number, string name, string text) =>
        _queue.Add(new Outgoing { Id = ++_lastId, CampaignId = c.Id, Number = number, Name = name, Text = text, Queued = Now() });

    /// <summary>The campaign with its counts and status as its recipients stand now.</summary>
    Campaign Counted(Campaign c)
    {
        var all = _queue.Where(o => o.CampaignId == c.Id).ToList();
        int pending = all.Count(o => o.Status == "pending");
        return c with
        {
            Status = c.Status == "cancelled" ? "cancelled" : pending > 0 ? "running" : "done",
            Total = all.Count, Sent = all.Count(o => o.Status == "sent"), Failed = all.Count(o => o.Status == "failed"),
            Pending = pending,
        };
    }

    object? CancelCampaign(Campaign c)
    {
        var pending = _queue.Where(o => o.CampaignId == c.Id && o.Status == "pending").ToList();
        foreach (var o in pending) o.Status = "cancelled";
        if (pending.Count > 0) _campaigns[_campaigns.IndexOf(c)] = c with { Status = "cancelled" };
        int sent = _queue.Count(o => o.CampaignId == c.Id && o.Status == "sent");
        return Audit("campaign.cancel", $"{c.Name}: {pending.Count} not sent, {sent} already sent");
    }

    Campaign FindCampaign(long id) =>
        _campaigns.FirstOrDefault(c => c.Id == id) ?? throw new Refusal(404, "Campaign not found.");

    /// <summary>The gateway: sends the oldest pending message; an unreachable number fails at its third try.</summary>
    void GatewayTick()
    {
        lock (this)
        {
            var o = _queue.FirstOrDefault(x => x.Status == "pending");
            if (o == null) return;
            o.Attempts++;
            _lastEvent = DateTime.Now;
            if (_s.Unreachable.Contains(o.Number))
            {
                if (o.Attempts < 3) return;
                o.Status = "failed";
                o.Error = "Number not reachable";
            }
            else o.Status = "sent";
            o.Ts = Now();
            o.Ver = ++_ver;
        }
    }

    // ---- audit ---------------------------------------------------------------

    object? Audit(string action, string details)
    {
        _audit.Add(new AuditEntry(_audit.Count + 1, Now(), Header("X-Client-User"), Header("X-Client-Machine"), Ip(),
            Header("X-Client-App"), action, details));
        return null;
    }

    List<AuditEntry> AuditLog(string search, int limit) => Enumerable.Reverse(_audit)
        .Where(e => new[] { e.Ts, e.User, e.Machine, e.Ip, e.App, e.Action, e.Details }
            .Any(v => v.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0))
        .Take(limit).ToList();

    string Header(string name) => Uri.UnescapeDataString(_req.Headers[name] ?? "");

    string Ip() => _req.RemoteEndPoint.Address.ToString();

    static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
}
