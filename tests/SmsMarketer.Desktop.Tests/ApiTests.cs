using System.Net;

namespace SmsMarketer.Desktop.Tests;

/// <summary>The client's Api against the server stand-in.</summary>
public class ApiTests
{
    [Fact]
    public async Task Status_and_messages_follow_the_gateway()
    {
        // A pace of 0.05 seconds lets the gateway timer finish the queue quickly. Each tick
        // handles only the first pending message, and the unreachable number stays pending until
        // its third attempt.
        using var s = new StandIn(pace: 0.05, unreachable: "6987654321");
        await s.Api.SendCampaign("Χειμώνας", "Καλό χειμώνα!", [await s.ImportIntoGroup()]);
        // Polls at most 200 times, 50 ms apart, about ten seconds in all, so a stalled gateway
        // fails the asserts instead of hanging the test.
        for (int i = 0; i < 200 && (await s.Api.Status()).QueuePending > 0; i++) await Task.Delay(50);

        var status = await s.Api.Status();
        // After 0 means every message the gateway has finished, since a queued message keeps Ver 0
        // until it is sent or fails.
        var messages = await s.Api.Messages(0);
        Assert.Equal((0, 5), (status.QueuePending, status.Contacts));
        Assert.Equal(4, messages.Count(m => m.Status == "sent"));
        Assert.Equal("6987654321", messages.Single(m => m.Status == "failed").Number);
        // Each finished message takes the next _ver, and Status reports the last one. Asking for
        // messages after it therefore returns nothing, which is how the client's polling cursor
        // works.
        Assert.Equal(status.MaxVer, messages.Max(m => m.Ver));
        Assert.Empty(await s.Api.Messages(status.MaxVer));
        // Attempts counts every tick that picked the message, so the unreachable one ends at 3.
        Assert.Equal(3, (await s.Api.CampaignDetail(messages[0].CampaignId!.Value)).Recipients.Single(r => r.Status == "failed").Attempts);
    }

    [Fact]
    public async Task Contacts_are_searched_filtered_counted_and_edited()
    {
        using var s = new StandIn();
        await s.Api.Import();
        Assert.Equal(2, (await s.Api.Contacts(new(City: "Αθήνα"))).Total);
        Assert.Equal("6944123456", (await s.Api.Contacts(new(Search: "ΠΑΠΑΔ"))).Items.Single().Number);
        // Total counts every match while Items is cut to the limit, so a page of 2 still reports
        // 5.
        var page = await s.Api.Contacts(new(), limit: 2);
        Assert.Equal((5, 2), (page.Total, page.Items.Count));
        var bought = (await s.Api.Contacts(new(Bought: new(Family: "Αντιβιοτικά", From: "2026-02-01")))).Items;
        Assert.Equal(["6944123456"], bought.Select(c => c.Number));
        // Tree matches by prefix, so this keeps only contacts with no sale at all under tree "01".
        Assert.Equal(["6955566778"], (await s.Api.Contacts(new(NotBought: new(Tree: "01")))).Items.Select(c => c.Number));
        // Contact facets count distinct numbers per value; purchase facets count distinct
        // customers among sales whose tree starts with the given prefix.
        Assert.Equal(2, (await s.Api.Facets())["city"].Single(f => f.Value == "Αθήνα").Count);
        Assert.Equal(2, (await s.Api.PurchaseFacets("01"))["family"].Single(f => f.Value == "Αντιβιοτικά").Count);
        var p = (await s.Api.Purchases(bought[0].Id)).Single(x => x.Family == "Αντιβιοτικά");
        // Purchases groups a contact's sales by their six category fields: Documents counts
        // distinct documents, Amount sums them, and the dates are the group's min and max.
        Assert.Equal((2, 200.50m, "2026-03-10", "2026-05-02"), (p.Documents, p.Amount, p.FirstDate, p.LastDate));

        // Mobile strips spaces, so this is stored as 6940000001 with Source "manual", which the
        // next search filters on.
        await s.Api.AddContact("694 000 0001", "Νέα");
        var added = (await s.Api.Contacts(new(Source: "manual"))).Items.Single();
        await s.Api.UpdateContact(added.Id, "6940000002", "Νέα Επαφή");
        Assert.Equal("Νέα Επαφή", (await s.Api.Contacts(new(Search: "6940000002"))).Items.Single().Name);
        await s.Api.DeleteContact(added.Id);
        Assert.Equal(0, (await s.Api.Contacts(new(Source: "manual"))).Total);
    }

    [Fact]
    public async Task Import_reads_the_erp_and_deactivates_what_it_no_longer_lists()
    {
        using var s = new StandIn();
        // The fields are rows, mobiles found, new, updated and deactivated; on the first import
        // all five mobiles are new.
        Assert.Equal(new ImportResult(5, 5, 5, 0, 0, ""), await s.Api.Import());
        var customers = Path.Combine(s.Erp, "customers.csv");
        // Drops the row starting with C005 and changes one value in another row, so the re-import
        // updates one contact and deactivates the dropped one.
        File.WriteAllLines(customers, File.ReadAllLines(customers).Where(l => !l.StartsWith("C005"))
            .Select(l => l.Replace("Κτηνίατρος", "Φαρμακοποιός")));
        Assert.Equal(new ImportResult(4, 4, 0, 1, 1, ""), await s.Api.Import());
        // A deactivated ERP contact stays in the list and in searches, with Active false.
        Assert.False((await s.Api.Contacts(new(Search: "6955566778"))).Items.Single().Active);
    }

    [Fact]
    public async Task Groups_are_created_filled_and_removed()
    {
        using var s = new StandIn();
        await s.Api.Import();
        await s.Api.CreateGroup("Αθήνα");
        long id = (await s.Api.Groups()).Single().Id;
        await s.Api.RenameGroup(id, "Πελάτες Αθήνας");
        var anna = (await s.Api.Contacts(new(Search: "6944123456"))).Items.Single();
        Assert.Equal(1, await s.Api.AddToGroup(id, [anna.Id], new()));
        // An empty id list makes the filter choose. The set already holds the selected contact, so
        // only one of the two matches counts as added.
        Assert.Equal(1, await s.Api.AddToGroup(id, [], new(City: "Αθήνα")));
        Assert.Equal(("Πελάτες Αθήνας", 2), (await s.Api.Groups()).Select(g => (g.Name, g.Count)).Single());
        await s.Api.RemoveFromGroup(id, anna.Id);
        Assert.Equal(["6932223344"], (await s.Api.Members(id)).Select(c => c.Number));
        await s.Api.DeleteGroup(id);
        Assert.Empty(await s.Api.Groups());
    }

    [Fact]
    public async Task Messages_and_campaigns_are_queued_and_cancelled()
    {
        using var s = new StandIn();
        long group = await s.ImportIntoGroup();
        await s.Api.SendSingle("6944123456", "Άννα", "Γεια σας");
        // The campaign queues only active contacts from its groups.
        Assert.Equal(5, await s.Api.SendCampaign("Χειμώνας", "Καλό χειμώνα!", [group]));
        var campaigns = await s.Api.Campaigns();
        // Campaigns come newest first; the single message had already created "Single message".
        Assert.Equal(["Χειμώνας", "Single message"], campaigns.Select(c => c.Name));
        // With the default pace of an hour nothing has been sent yet, so all five are still
        // pending and become cancelled.
        await s.Api.CancelCampaign(campaigns[0].Id);
        var detail = await s.Api.CampaignDetail(campaigns[0].Id);
        Assert.Equal(("cancelled", 5, 0), (detail.Campaign.Status, detail.Campaign.Total, detail.Campaign.Pending));
        Assert.All(detail.Recipients, r => Assert.Equal("cancelled", r.Status));
        // The audit log is newest first, so First is the cancel entry.
        Assert.Equal("Χειμώνας: 5 not sent, 0 already sent", (await s.Api.Audit("")).First().Details);
    }

    [Fact]
    public async Task Hello_bye_and_changes_are_audited_newest_first()
    {
        using var s = new StandIn();
        await s.Api.Hello();
        await s.Api.CreateGroup("VIP");
        await s.Api.Bye("Exit");
        var all = await s.Api.Audit("");
        Assert.Equal(["client.disconnect", "group.create", "client.connect"], all.Select(e => e.Action));
        // User comes from the X-Client-User header, which this test expects to be the Windows
        // domain and user name.
        Assert.Equal(("app closed (Exit)", $"{Environment.UserDomainName}\\{Environment.UserName}"), (all[0].Details, all[0].User));
        // Search is a case-insensitive substring test over every column, so "vip" finds the
        // group's name in Details.
        Assert.Equal(["group.create"], (await s.Api.Audit("vip")).Select(e => e.Action));
        Assert.Single(await s.Api.Audit("", 1));
    }

    [Fact]
    public async Task Refusals_reach_the_user_as_the_servers_sentence()
    {
        // With a key set, every request without it gets 401 and adds a "rejected" audit entry.
        using var s = new StandIn("secret");
        await s.Api.Import();
        async Task<string> Refused(Func<Task> call) => (await Assert.ThrowsAsync<ApiException>(call)).Message;
        Assert.Equal("Not a valid Greek mobile (69…).", await Refused(() => s.Api.AddContact("2101234567", "")));
        await s.Api.AddContact("6940000001", "Νίκος");
        Assert.Equal("This number is already in the contacts as «Νίκος». Edit that contact instead.",
            await Refused(() => s.Api.AddContact("6940000001", "")));
        Assert.Equal("This number is already in the contacts as «Άννα Παπαδοπούλου». ERP contacts are changed in the ERP.",
            await Refused(() => s.Api.AddContact("6944123456", "")));
        var manual = (await s.Api.Contacts(new(Source: "manual"))).Items.Single();
        Assert.Equal("This number already belongs to «Άννα Παπαδοπούλου».",
            await Refused(() => s.Api.UpdateContact(manual.Id, "6944123456", "Νίκος")));
        var anna = (await s.Api.Contacts(new(Search: "6944123456"))).Items.Single();
        // The ERP check runs before the number check, so even an unchanged number is refused.
        Assert.Equal("ERP contacts are changed in the ERP.", await Refused(() => s.Api.UpdateContact(anna.Id, "6944123456", "")));
        Assert.Equal("Campaign not found.", await Refused(() => s.Api.CampaignDetail(999)));
        // The client replaces the server's 401 sentence with its own.
        Assert.Equal("The server rejected the API key (Settings).", await Refused(() => s.Client("wrong").Status()));
        // The refused request is still audited, and being newest it comes first.
        Assert.Equal("rejected", (await s.Api.Audit("")).First().Action);
    }

    [Fact]
    public async Task A_refusal_without_a_sentence_shows_its_status()
    {
        string url = $"http://127.0.0.1:{StandIn.FreePort()}/";
        using var listener = new HttpListener { Prefixes = { url } };
        listener.Start();
        var answer = Task.Run(() =>
        {
            var ctx = listener.GetContext();
            ctx.Response.StatusCode = 503;
            ctx.Response.Close();
        });
        // The response has a status but no JSON body, so the client falls back to the code and its
        // reason phrase.
        var e = await Assert.ThrowsAsync<ApiException>(() => new Api(new ClientSettings { ServerUrl = url }).Status());
        // Awaited so the listener has answered before it is disposed.
        await answer;
        Assert.Equal("503 Service Unavailable", e.Message);
    }
}
