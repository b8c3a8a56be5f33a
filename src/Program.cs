namespace SmsMarketer.Desktop;

/// <summary>The start: settings, language and server; then a campaign's dialog or the audit export.</summary>
public static class Program
{
    /// <summary>
    /// Shown whenever the arguments match neither the export form nor a single numeric campaign id.
    /// </summary>
    const string Usage = "SmsMarketer.Desktop.exe <campaign id>\nSmsMarketer.Desktop.exe --export-audit <file.xlsx> [search]";

    /// <summary>
    /// WinForms windows and message boxes need a single-threaded apartment main thread.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        var settings = ClientSettings.Load();
        // Only the exact value "el" turns L.Greek on; any other value turns it off.
        L.Greek = settings.Language == "el";
        var api = new Api(settings);
        Application.EnableVisualStyles();

        // Export mode needs the flag first, then a path and an optional search, so two or three
        // arguments in all.
        if (args.Length is 2 or 3 && args[0] == "--export-audit")
        {
            try
            {
                MessageBox.Show(ExportAudit(api, args[1], args.Length > 2 ? args[2] : ""), "SMS Marketer");
            }
            catch (Exception e) when (e is HttpRequestException or TaskCanceledException or ApiException)
            {
                // Only request, cancellation and ApiException failures become a warning; any other
                // exception still ends the program.
                MessageBox.Show(L.Server(e.Message), "SMS Marketer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        else if (args.Length == 1 && long.TryParse(args[0], out var id))
            Application.Run(new CampaignForm(api, id, SystemIcons.Application));
        else
            MessageBox.Show(Usage, "SMS Marketer");
    }

    /// <summary>Writes the server's audit log, narrowed by <paramref name="search"/>, to an .xlsx file;
    /// returns what to tell the user.</summary>
    public static string ExportAudit(Api api, string path, string search)
    {
        // This blocks on the async call, so server errors reach Main's catch unwrapped.
        var rows = api.Audit(search).GetAwaiter().GetResult();
        try
        {
            AuditExport.Write(path, rows, search);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            // File errors are reported as text rather than thrown.
            return L.F("Could not save the file: {0}", e.Message);
        }
        return L.F("Exported {0} log entries to\n{1}", rows.Count, path);
    }
}
