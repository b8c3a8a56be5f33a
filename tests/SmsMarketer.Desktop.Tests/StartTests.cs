/*
 * Drives the desktop program against a StandIn, with the expected texts in Greek. One test opens
 * the campaign dialog on its own STA thread and polls it with a Windows Forms timer. That timer
 * records what the list shows as the filter, the search and Refresh change it. The other test
 * exports the audit log to a workbook and reads the sheets back with ClosedXML.
 */
using ClosedXML.Excel;

namespace SmsMarketer.Desktop.Tests;

/// <summary>What the program starts: the campaign dialog (under Xvfb) and the audit export.</summary>
public class StartTests
{
    [Fact]
    public async Task Campaign_dialog_lists_the_recipients_and_narrows_them()
    {
        using var s = new StandIn();
        await s.Api.SendCampaign("Χειμώνας", "Καλό χειμώνα!", [await s.ImportIntoGroup()]);
        // Only one campaign has been sent, so Single finds its Id.
        long id = (await s.Api.Campaigns()).Single().Id;
        L.Greek = true;
        // Filled on the UI thread and read only after Join, which orders the writes before the
        // assertion.
        var seen = new List<object>();

        // Windows Forms runs on a thread of its own, as in the program.
        var ui = new Thread(() =>
        {
            var form = new CampaignForm(s.Api, id, SystemIcons.Application);
            var controls = All(form).ToList();
            var list = controls.OfType<ListView>().Single();
            var show = controls.OfType<ComboBox>().Single();
            // The search box is taken as the one TextBox that is not read-only, so Single throws
            // if the form gains another.
            var search = controls.OfType<TextBox>().Single(t => !t.ReadOnly);
            var info = controls.OfType<TableLayoutPanel>().Single();
            var poll = new System.Windows.Forms.Timer { Interval = 100 };
            int ticks = 0;
            Control? before = null;
            poll.Tick += (_, _) =>
            {
                // Ticks are shared by both waits, giving at most 100 ticks of 100 ms (about ten
                // seconds) in all. An empty list is then read anyway and fails at Items[0].
                if (list.Items.Count == 0 && ++ticks < 100) return;
                if (before != null)
                {
                    // Refresh puts new rows in place of the old ones, which go for good.
                    if (!before.IsDisposed && ++ticks < 100) return;
                    poll.Stop();
                    seen.Add(before.IsDisposed);
                    form.Close();
                    return;
                }
                // Expected trace: 5 rows, the first grey; filter 1 shows none; filter 3 plus
                // "αννα" shows only "Άννα Παπαδοπούλου", despite the accent and capital.
                seen.Add(list.Items.Count);
                seen.Add(list.Items[0].ForeColor);
                show.SelectedIndex = 1;
                seen.Add(list.Items.Count);
                show.SelectedIndex = 3;
                search.Text = "αννα";
                seen.Add(list.Items[0].SubItems[1].Text);
                seen.Add(list.Items.Count);
                // Kept so the next tick can check that Refresh disposed it.
                before = info.Controls[0];
                controls.OfType<Button>().Single(b => b.Text == L.T("Refresh")).PerformClick();
            };
            // Polling starts only once the form is shown, so its handles exist.
            form.Shown += (_, _) => poll.Start();
            Application.Run(form);
        });
        // Windows Forms needs a single-threaded apartment.
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
        ui.Join();
        Assert.Equal([5, SystemColors.GrayText, 0, "Άννα Παπαδοπούλου", 1, true], seen);
    }

    /// <summary>
    /// Yields every descendant depth-first, each control before its own children.
    /// </summary>
    static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => All(x).Prepend(x));

    [Fact]
    public async Task Audit_export_writes_the_entries_that_the_search_matches()
    {
        using var s = new StandIn();
        await s.Api.Hello();
        await s.Api.CreateGroup("VIP");
        await s.Api.CreateGroup("Άλλοι");
        L.Greek = true;
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");

        // Of the audit entries, the search "vip" is expected to match exactly one, the creation of
        // group VIP.
        Assert.Equal($"Εξήχθησαν 1 εγγραφές της καταγραφής στο\n{file}", Program.ExportAudit(s.Api, file, "vip"));
        using (var book = new XLWorkbook(file))
        {
            var log = book.Worksheet("Καταγραφή");
            Assert.Equal(("Ενέργεια", "Νέα ομάδα", "VIP"), (log.Cell(1, 6).GetString(), log.Cell(2, 6).GetString(), log.Cell(2, 7).GetString()));
            // Row 1 is the header, so a last row of 2 means one entry.
            Assert.Equal(2, log.LastRowUsed()!.RowNumber());
            var info = book.Worksheet("Πληροφορίες");
            Assert.Equal(("vip", 1), (info.Cell(2, 2).GetString(), info.Cell(3, 2).GetValue<int>()));
        }
        // A path below a file cannot be created, so ExportAudit is expected to return a message
        // rather than throw.
        Assert.StartsWith("Δεν ήταν δυνατή η αποθήκευση του αρχείου: ",
            Program.ExportAudit(s.Api, Path.Combine(file, "audit.xlsx"), ""));
    }
}
