/*
 * Shows one campaign's details and a filterable list of its recipients, and lets the user cancel
 * the messages not yet sent. Reload fetches the campaign from the server into _data, and Display
 * rebuilds the header and counts from it. FillList then redraws the list from _data using the
 * chosen filter and the search text, so changing a filter never calls the server. While messages
 * are still pending, a 3-second timer keeps calling Reload, so the counts stay current until
 * sending finishes.
 */
using System.Globalization;
using System.Net.Http;

namespace SmsMarketer.Desktop;

/// <summary>One campaign, one dialog: what was sent, to whom, and what failed.</summary>
public sealed class CampaignForm : Form
{
    readonly Api _api;
    readonly long _id;
    CampaignDetail? _data;

    readonly System.Windows.Forms.Timer _timer = new() { Interval = 3000 };
    readonly Label _title = new() { AutoSize = true, Font = new Font("Segoe UI Semibold", 12), Padding = new Padding(0, 0, 0, 4) };
    readonly TableLayoutPanel _info = new() { AutoSize = true, ColumnCount = 4, Dock = DockStyle.Top, Padding = new Padding(0, 4, 0, 8) };
    readonly TextBox _text = new()
    {
        Multiline = true, ReadOnly = true, Dock = DockStyle.Top, Height = 70, ScrollBars = ScrollBars.Vertical,
        BackColor = SystemColors.Window, Font = new Font("Segoe UI", 10),
    };
    readonly Label _counter = new() { AutoSize = true, ForeColor = SystemColors.GrayText, Padding = new Padding(0, 2, 0, 6) };
    readonly ComboBox _show = new() { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };
    readonly TextBox _search = new() { Width = 200, AccessibleDescription = L.T("number or name") };
    readonly ListView _list = new()
    {
        View = View.Details, FullRowSelect = true, HideSelection = false, Dock = DockStyle.Fill, BorderStyle = BorderStyle.None,
    };
    readonly Button _cancel = new() { Text = L.T("Cancel campaign"), AutoSize = true, Tag = "danger" };

    public CampaignForm(Api api, long id, Icon icon)
    {
        _api = api;
        _id = id;
        Text = L.T("Campaign") + $" #{id}";
        Icon = icon;
        Font = Theme.Body;
        BackColor = Theme.Page;
        AutoScaleMode = AutoScaleMode.Dpi;
        Size = new Size(980, 680);
        MinimumSize = new Size(700, 450);
        StartPosition = FormStartPosition.CenterParent;
        ShowInTaskbar = false;

        foreach (var (name, width) in new[] { ("Mobile", 110), ("Name", 300), ("Status", 110), ("Sent at", 140), ("Attempts", 70), ("Error", 400) })
            _list.Columns.Add(L.T(name), width);

        // The order of these entries must match the index cases in FillList's switch: index 0
        // shows everything and indexes 1–4 pick one status each.
        _show.Items.AddRange(new object[] { L.T("All"), L.State("sent"), L.State("failed"), L.T("Pending"), L.State("cancelled") });
        _show.SelectedIndex = 0;
        _show.SelectedIndexChanged += (_, _) => FillList();
        _search.TextChanged += (_, _) => FillList();
        _cancel.Click += async (_, _) => await CancelNow();

        var close = new Button { Text = L.T("Close"), AutoSize = true, DialogResult = DialogResult.Cancel };
        var refresh = new Button { Text = L.T("Refresh"), AutoSize = true };
        refresh.Click += async (_, _) => await Reload();
        // Pressing Esc clicks the Close button, which closes the dialog through its DialogResult.
        CancelButton = close;

        _title.Dock = DockStyle.Top;
        _counter.Dock = DockStyle.Top;

        var bar = new FlowLayoutPanel
        {
            Dock = DockStyle.Top, Height = 34, WrapContents = false, Padding = new Padding(0, 2, 0, 0),
            Controls = { new Label { Text = L.T("Show:"), AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, _show,
                         new Label { Text = L.T("Search:"), AutoSize = true, Padding = new Padding(10, 6, 0, 0) }, _search },
        };
        var buttons = new FlowLayoutPanel
        {
            Dock = DockStyle.Bottom, Height = 52, FlowDirection = FlowDirection.RightToLeft,
            Padding = new Padding(0, 8, 10, 0), BackColor = Theme.Strip,
            Controls = { close, refresh, _cancel },
        };
        var middle = new Panel { Dock = DockStyle.Fill, Padding = new Padding(14, 10, 14, 6) };
        // Docked controls are laid out from the last one added, so _title is added last to sit on
        // top, and _list is added first so it fills whatever space is left.
        middle.Controls.Add(_list);
        middle.Controls.Add(bar);
        middle.Controls.Add(_counter);
        middle.Controls.Add(_text);
        middle.Controls.Add(_info);
        middle.Controls.Add(_title);
        Controls.Add(middle);
        Controls.Add(buttons);

        // The timer stops itself before the awaited Reload, so a slow request cannot overlap the
        // next tick; Reload turns the timer back on only if messages are still pending.
        _timer.Tick += async (_, _) => { _timer.Stop(); await Reload(); };
        Shown += async (_, _) => await Reload();
        // Disposing the timer on close stops ticks from reloading into a form that is already
        // closed.
        FormClosed += (_, _) => _timer.Dispose();
        _title.ForeColor = Theme.Accent;
        Theme.Apply(this, (int)CurrentAutoScaleDimensions.Width);
    }

    async Task Reload()
    {
        try
        {
            _data = await _api.CampaignDetail(_id);
            Display(_data);
            // Polling stops once pending reaches zero, and also stops after any failure in the
            // catch below, so a server that can't be reached is not retried every three seconds.
            _timer.Enabled = _data.Campaign.Pending > 0;
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or ApiException)
        {
            _timer.Enabled = false;
            MessageBox.Show(this, L.Server(e.Message), "SMS Marketer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    void Display(CampaignDetail d)
    {
        var c = d.Campaign;
        _title.Text = L.CampaignName(c.Name);
        _info.SuspendLayout();
        // Clear only removes the old labels and does not dispose them, so they are disposed first;
        // ToArray takes a copy because disposing a control removes it from the collection being
        // looped over.
        foreach (var old in _info.Controls.Cast<Control>().ToArray()) old.Dispose();
        _info.Controls.Clear();

        // With four columns, each pair of Row calls fills one table row, so these six calls make
        // three rows of label and value pairs.
        Row("Created:", c.Created);
        Row("Status:", L.State(c.Status), c.Status == "running" ? Theme.Accent : null);
        Row("Started by:", c.CreatedBy.Length > 0 ? c.CreatedBy : "—");
        Row("IP:", c.CreatedIp.Length > 0 ? c.CreatedIp : "—");
        Row("Recipients:", c.Total.ToString());
        Row("Sent / failed / pending:", $"{c.Sent} / {c.Failed} / {c.Pending}", c.Failed > 0 ? Theme.Danger : null);

        _info.ResumeLayout();
        // A multiline TextBox needs CRLF to break lines, and the server text uses LF only.
        _text.Text = c.Text.Replace("\n", "\r\n");
        _counter.Text = SmsText.Describe(c.Text);
        _cancel.Enabled = c.Pending > 0;
        FillList();
    }

    void FillList()
    {
        if (_data == null) return;
        IEnumerable<Recipient> shown = _data.Recipients;
        shown = _show.SelectedIndex switch
        {
            1 => shown.Where(r => r.Status == "sent"),
            2 => shown.Where(r => r.Status == "failed"),
            3 => shown.Where(r => r.Status == "pending"),
            4 => shown.Where(r => r.Status == "cancelled"),
            _ => shown,
        };
        var search = _search.Text.Trim();
        // The search looks in the number and the name joined by a space, using Greek culture rules
        // that ignore case and accents. For example, "μαρια" finds "Μαρία".
        if (search.Length > 0)
            shown = shown.Where(r =>
                CultureInfo.GetCultureInfo("el-GR").CompareInfo.IndexOf(r.Number + " " + r.Name, search,
                    CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) >= 0);

        _list.BeginUpdate();
        _list.Items.Clear();
        _list.Items.AddRange(shown.Select(r =>
        {
            var item = new ListViewItem(new[] { r.Number, r.Name, L.State(r.Status), r.SentAt, r.Attempts.ToString(), r.Error });
            // Failed rows are shown in the danger colour, pending and cancelled rows in grey, and
            // every other status in normal text.
            item.ForeColor = r.Status == "failed" ? Theme.Danger
                : r.Status is "pending" or "cancelled" ? SystemColors.GrayText
                : SystemColors.WindowText;
            return item;
        }).ToArray());
        _list.EndUpdate();
    }

    /// <summary>
    /// Adds one grey caption label followed by its value label; the caption goes through L.T, but
    /// the value is shown as given.
    /// </summary>
    void Row(string label, string value, Color? color = null)
    {
        _info.Controls.Add(new Label { Text = L.T(label), AutoSize = true, ForeColor = SystemColors.GrayText, Margin = new Padding(0, 2, 8, 2) });
        _info.Controls.Add(new Label { Text = value, AutoSize = true, ForeColor = color ?? SystemColors.ControlText, Margin = new Padding(0, 2, 30, 2) });
    }

    async Task CancelNow()
    {
        // This guard matches the button's Enabled state, in case _data is stale or still missing.
        if (_data == null || _data.Campaign.Pending == 0) return;
        var c = _data.Campaign;
        if (MessageBox.Show(this,
                L.F("Cancel \"{0}\"? {1} unsent message(s) will not be sent.", L.CampaignName(c.Name), c.Pending),
                "SMS Marketer", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK) return;
        try
        {
            await _api.CancelCampaign(_id);
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or ApiException)
        {
            MessageBox.Show(this, L.Server(e.Message), "SMS Marketer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        // The campaign is reloaded even when the cancel request failed, so the screen shows what
        // the server now holds.
        await Reload();
    }
}
