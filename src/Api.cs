/*
 * Wraps every call to the server's api endpoints behind typed methods that share one HttpClient,
 * set up in the constructor with the base address, a 30-second timeout and identity headers. Each
 * public method builds a relative URL and, where needed, an anonymous body, then hands off to Get,
 * Post or Send. All three run the reply through Check, which turns any non-success status into an
 * ApiException whose message comes from the status line, the body's "error" field, or a fixed text
 * for 401. Get and Post deserialize straight to the requested type, while Send returns the raw
 * JSON root so callers can pick out single fields such as "added" or "queued".
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace SmsMarketer.Desktop;

public sealed record ImportResult(int Rows, int MobilesFound, int Inserted, int Updated, int Deactivated, string Error);

/// <summary>What the server refused — message already worded for the user.</summary>
public sealed class ApiException(string message) : Exception(message);

/// <summary>Talks to the server's /api.</summary>
public sealed class Api
{
    /// <summary>
    /// Camel-case names and case-insensitive matching, used when Contacts deserializes the
    /// JsonElement that Send returns.
    /// </summary>
    private static readonly JsonSerializerOptions Web = new(JsonSerializerDefaults.Web);
    private readonly HttpClient _http;

    public Api(ClientSettings s)
    {
        _http = new HttpClient
        {
            BaseAddress = new Uri(s.ServerUrl.TrimEnd('/') + "/"),
            Timeout = TimeSpan.FromSeconds(30),
        };
        // These travel on every request, so the server can tell staff apart and
        // the audit log names who is doing what.
        if (!string.IsNullOrEmpty(s.ApiKey))
            _http.DefaultRequestHeaders.Add("X-Api-Key", s.ApiKey);
        // Escaping keeps characters that header values cannot hold, such as non-ASCII letters, as
        // percent-encoding; the backslash between domain and user becomes %5C.
        _http.DefaultRequestHeaders.Add("X-Client-User", Uri.EscapeDataString($"{Environment.UserDomainName}\\{Environment.UserName}"));
        _http.DefaultRequestHeaders.Add("X-Client-Machine", Uri.EscapeDataString(Environment.MachineName));
        // Splitting on '+' keeps only the part before any suffix, so "1.2.3+abc" is sent as
        // "1.2.3".
        _http.DefaultRequestHeaders.Add("X-Client-App", Uri.EscapeDataString("SmsMarketer " + Application.ProductVersion.Split('+')[0]));
    }

    // ---- status ------------------------------------------------------------

    public Task<Status> Status() => Get<Status>("api/status");

    public Task<List<Message>> Messages(long afterVer) => Get<List<Message>>($"api/messages?afterVer={afterVer}");

    // ---- contacts ----------------------------------------------------------

    /// <summary>Contacts in one page, at most <c>limit</c> of them.</summary>
    public async Task<ContactPage> Contacts(ContactFilter f, int limit = 20000) =>
        JsonSerializer.Deserialize<ContactPage>(
            await Send(HttpMethod.Post, "api/contacts/search", new { f, limit }), Web)!;

    public Task<Dictionary<string, List<Facet>>> Facets() =>
        Get<Dictionary<string, List<Facet>>>("api/contacts/facets");

    /// <summary>Facet counts for the Purchases tree under the given prefix.</summary>
    public Task<Dictionary<string, List<Facet>>> PurchaseFacets(string tree) =>
        Get<Dictionary<string, List<Facet>>>("api/purchases/facets?tree=" + Q(tree));

    /// <summary>What this contact bought.</summary>
    public Task<List<Purchase>> Purchases(long contactId) =>
        Get<List<Purchase>>($"api/contacts/{contactId}/purchases");

    public Task AddContact(string number, string name) =>
        Send(HttpMethod.Post, "api/contacts", new { number, name });

    public Task UpdateContact(long id, string number, string name) =>
        Send(HttpMethod.Put, $"api/contacts/{id}", new { number, name });

    public Task DeleteContact(long id) => Send(HttpMethod.Delete, $"api/contacts/{id}");

    // ---- sync --------------------------------------------------------------

    /// <summary>Ask the server to import the latest data now.</summary>
    public Task<ImportResult> Import() => Post<ImportResult>("api/import");

    // ---- groups ------------------------------------------------------------

    public Task<List<Group>> Groups() => Get<List<Group>>("api/groups");

    public Task CreateGroup(string name) => Send(HttpMethod.Post, "api/groups", new { name });

    public Task RenameGroup(long id, string name) => Send(HttpMethod.Post, $"api/groups/{id}/rename", new { name });

    public Task DeleteGroup(long id) => Send(HttpMethod.Delete, $"api/groups/{id}");

    public Task<List<Contact>> Members(long id) => Get<List<Contact>>($"api/groups/{id}/members");

    /// <summary>Add contacts to a group; returns how many were added.</summary>
    public async Task<int> AddToGroup(long id, long[] contactIds, ContactFilter filter)
    {
        // If the body was empty, Send returns a default element and GetProperty throws
        // InvalidOperationException; if "added" is missing it throws KeyNotFoundException.
        var r = await Send(HttpMethod.Post, $"api/groups/{id}/add", new { contactIds, filter });
        return r.GetProperty("added").GetInt32();
    }

    public Task RemoveFromGroup(long groupId, long contactId) =>
        Send(HttpMethod.Post, $"api/groups/{groupId}/remove", new { contactId });

    // ---- sending -----------------------------------------------------------

    public Task SendSingle(string number, string name, string text) =>
        Send(HttpMethod.Post, "api/send", new { number, name, text });

    public async Task<int> SendCampaign(string name, string text, long[] groupIds)
    {
        // The same rules as in AddToGroup apply: an empty reply or one lacking "queued" throws
        // rather than returning a count.
        var r = await Send(HttpMethod.Post, "api/campaign", new { name, text, groupIds });
        return r.GetProperty("queued").GetInt32();
    }

    public Task<List<Campaign>> Campaigns() => Get<List<Campaign>>("api/campaigns");

    /// <summary>
    /// No body object is passed, so the request goes out with no content at all.
    /// </summary>
    public Task CancelCampaign(long id) => Send(HttpMethod.Post, $"api/campaigns/{id}/cancel");

    public Task<CampaignDetail> CampaignDetail(long id) => Get<CampaignDetail>($"api/campaigns/{id}");

    /// <summary>Say hello: who is here, and when.</summary>
    public Task Hello() => Send(HttpMethod.Post, "api/session/hello");

    /// <summary>Say goodbye. Best-effort — a crash may never reach here.</summary>
    public Task Bye(string reason) => Send(HttpMethod.Post, "api/session/bye", new { reason });

    // ---- audit -------------------------------------------------------------

    /// <summary>Audit entries matching <c>search</c>, at most <c>limit</c> of them.</summary>
    public Task<List<AuditEntry>> Audit(string search, int limit = 2000) =>
        Get<List<AuditEntry>>($"api/audit?search={Q(search)}&limit={limit}");

    // ---- plumbing ----------------------------------------------------------

    private async Task<T> Post<T>(string url)
    {
        // Passing null content sends the POST with an empty body.
        using var r = await _http.PostAsync(url, null);
        await Check(r);
        // The null-forgiving operator only silences the compiler; a body of JSON null still
        // reaches the caller as null.
        return (await r.Content.ReadFromJsonAsync<T>())!;
    }

    private async Task<T> Get<T>(string url)
    {
        using var r = await _http.GetAsync(url);
        await Check(r);
        return (await r.Content.ReadFromJsonAsync<T>())!;
    }

    /// <summary>
    /// Used where a call needs a JSON body, a verb other than GET, or a reply read as loose JSON.
    /// </summary>
    private async Task<JsonElement> Send(HttpMethod m, string url, object? body = null)
    {
        // JsonContent.Create serializes the anonymous object with web defaults, so { contactIds,
        // filter } goes out as {"contactIds":[...],"filter":{...}}.
        using var req = new HttpRequestMessage(m, url)
        {
            Content = body == null ? null : JsonContent.Create(body),
        };
        using var r = await _http.SendAsync(req);
        await Check(r);
        var text = await r.Content.ReadAsStringAsync();
        // An empty body yields a default element, which callers that only await the Task never
        // touch; Clone copies the root out so the element does not depend on the parsed document.
        return text.Length == 0 ? default : JsonDocument.Parse(text).RootElement.Clone();
    }

    /// <summary>
    /// Precedence runs in three steps: status line first, then the body's "error" string if there
    /// is one, then the fixed key message for 401. For example, a 404 with {"error":"Group not
    /// found"} gives "Group not found", and a 500 with an HTML page stays "500 Internal Server
    /// Error".
    /// </summary>
    private static async Task Check(HttpResponseMessage r)
    {
        if (r.IsSuccessStatusCode) return;
        string msg = $"{(int)r.StatusCode} {r.ReasonPhrase}";
        try
        {
            // An empty or non-JSON body makes Parse throw JsonException, which the catch below
            // absorbs so the status-line message stands.
            using var doc = JsonDocument.Parse(await r.Content.ReadAsStringAsync());
            if (doc.RootElement.TryGetProperty("error", out var e)) msg = e.GetString() ?? msg;
        }
        catch (JsonException) { /* non-JSON error body */ }
        if (r.StatusCode == HttpStatusCode.Unauthorized) msg = "The server rejected the API key (Settings).";
        throw new ApiException(msg);
    }

    /// <summary>
    /// Null is treated as an empty string, so a null search produces "search=" instead of throwing.
    /// </summary>
    private static string Q(string s) => Uri.EscapeDataString(s ?? "");
}
