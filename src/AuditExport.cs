/*
 * Builds a two-sheet workbook from audit entries and saves it to the given path. The first sheet
 * has a bold, brand-coloured header row, one row per entry, a frozen header and an auto-filter.
 * The second sheet records the export time, search text, entry count and the exporting Windows
 * account and machine.
 */
using ClosedXML.Excel;

namespace SmsMarketer.Desktop;

/// <summary>Export the audit table as a Windows-formatted .xlsx.</summary>
public static class AuditExport
{
    public static void Write(string path, IReadOnlyList<AuditEntry> rows, string search)
    {
        using var wb = new XLWorkbook();
        var ws = wb.Worksheets.Add(L.T("Log"));

        string[] headers = [L.T("Time"), L.T("User"), L.T("Computer"), "IP", L.T("App"),
                            L.T("Action"), L.T("Details")];
        for (int i = 0; i < headers.Length; i++)
            ws.Cell(1, i + 1).Value = headers[i];

        int r = 2;
        foreach (var e in rows)
        {
            // A timestamp that parses is stored as a real date, so it sorts and filters as one and
            // takes the column format set below; any other text is kept as it came.
            if (DateTime.TryParse(e.Ts, out var ts)) ws.Cell(r, 1).Value = ts;
            else ws.Cell(r, 1).Value = e.Ts;
            ws.Cell(r, 2).Value = e.User;
            ws.Cell(r, 3).Value = e.Machine;
            ws.Cell(r, 4).Value = e.Ip;
            ws.Cell(r, 5).Value = e.App;
            ws.Cell(r, 6).Value = L.Action(e.Action);
            ws.Cell(r, 7).Value = L.AuditDetails(e.Details);
            r++;
        }

        ws.Column(1).Style.DateFormat.Format = "yyyy-mm-dd hh:mm:ss";
        var head = ws.Row(1);
        head.Style.Font.Bold = true;
        head.Style.Font.FontColor = XLColor.White;
        head.Style.Fill.BackgroundColor = XLColor.FromColor(Theme.Brand);
        ws.SheetView.FreezeRows(1);
        // The filter spans the header and all data rows, so 3 entries give A1:G4; with no rows
        // there is nothing to filter and the call is skipped.
        if (rows.Count > 0) ws.Range(1, 1, rows.Count + 1, headers.Length).SetAutoFilter();
        ws.Columns(1, 6).AdjustToContents();
        // The details column gets a fixed width with wrapping, so long text wraps in place instead
        // of widening the sheet.
        ws.Column(7).Width = 100;
        ws.Column(7).Style.Alignment.WrapText = true;

        // A second sheet so the file says what it is and when it was made.
        var info = wb.Worksheets.Add(L.T("Info"));
        info.Cell(1, 1).Value = L.T("Exported");
        info.Cell(1, 2).Value = DateTime.Now;
        info.Cell(1, 2).Style.DateFormat.Format = "yyyy-mm-dd hh:mm:ss";
        info.Cell(2, 1).Value = L.T("Search");
        // An empty search is written as a placeholder so the cell never looks blank.
        info.Cell(2, 2).Value = search.Length > 0 ? search : L.T("(none)");
        info.Cell(3, 1).Value = L.T("Entries");
        info.Cell(3, 2).Value = rows.Count;
        info.Cell(4, 1).Value = L.T("By");
        info.Cell(4, 2).Value = $"{Environment.UserDomainName}\\{Environment.UserName} @ {Environment.MachineName}";
        info.Column(1).Style.Font.Bold = true;
        info.Columns(1, 2).AdjustToContents();

        wb.SaveAs(path);
    }
}
