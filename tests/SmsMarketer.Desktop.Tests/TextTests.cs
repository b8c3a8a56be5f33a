/*
 * Checks SmsText.Describe's character and part counts, what L's functions return with L.Greek off
 * and on, and that ClientSettings.Save writes what Load reads back. L.Greek is set at the start of
 * each test that uses it, so no test depends on the order in which tests run.
 */
namespace SmsMarketer.Desktop.Tests;

/// <summary>The message counter, the translations and the saved settings.</summary>
public class TextTests
{
    /// <summary>
    /// In GSM 03.38 one part holds 160 septets, and a longer text uses parts of 153. "€" comes from
    /// the extension table and takes two septets, so 81 of them need 162 and 2 parts. Greek forces
    /// UCS-2: 70 characters fit one part, and concatenated parts hold 67 each, so 135 needs 3 (2 ×
    /// 67 = 134).
    /// </summary>
    [Theory]
    [InlineData("", "0 chars · 0 SMS · GSM: 160 per SMS")]
    [InlineData("a160", "160 chars · 1 SMS · GSM: 160 per SMS")]
    [InlineData("a161", "161 chars · 2 SMS · GSM: 160 per SMS")]
    [InlineData("€81", "81 chars · 2 SMS · GSM: 160 per SMS")]
    [InlineData("α70", "70 chars · 1 SMS · Unicode (Greek): 70 per SMS")]
    [InlineData("α71", "71 chars · 2 SMS · Unicode (Greek): 70 per SMS")]
    [InlineData("α135", "135 chars · 3 SMS · Unicode (Greek): 70 per SMS")]
    public void Counter_tells_gsm_from_unicode_and_counts_parts(string text, string expected)
    {
        L.Greek = false;
        // "a160" stands for 160 times "a".
        if (text.Length > 0) text = new string(text[0], int.Parse(text.Substring(1)));
        Assert.Equal(expected, SmsText.Describe(text));
    }

    [Fact]
    public void English_passes_through()
    {
        L.Greek = false;
        Assert.Equal("Cancel campaign", L.T("Cancel campaign"));
        Assert.Equal("Campaign not found.", L.Server("Campaign not found."));
        Assert.Equal("Winter to 3 recipients, groups VIP", L.AuditDetails("Winter to 3 recipients, groups VIP"));
        Assert.Equal("Customer, Supplier", L.Category("Customer, Supplier"));
        Assert.Equal("Single message", L.CampaignName("Single message"));
    }

    [Fact]
    public void Greek_translates_the_servers_sentences_and_patterns()
    {
        L.Greek = true;
        Assert.Equal("Η καμπάνια δεν βρέθηκε.", L.Server("Campaign not found."));
        Assert.Equal("Ο αριθμός υπάρχει ήδη στις επαφές ως «Άννα». Οι αλλαγές στις επαφές του ERP γίνονται στο ERP.",
            L.Server("This number is already in the contacts as «Άννα». ERP contacts are changed in the ERP."));
        Assert.Equal("Ο αριθμός υπάρχει ήδη στις επαφές ως «Νίκος». Αλλάξτε εκείνη την επαφή.",
            L.Server("This number is already in the contacts as «Νίκος». Edit that contact instead."));
        Assert.Equal("Ο αριθμός ανήκει ήδη στην επαφή «Άννα».", L.Server("This number already belongs to «Άννα»."));
        // A sentence with no translation is expected back unchanged.
        Assert.Equal("Something new.", L.Server("Something new."));
        Assert.Equal("Θύρα SIM 2 · τα ελληνικά γράμματα που χάθηκαν στην πύλη αποκαταστάθηκαν", L.Extra("Span 2 · Greek letters rebuilt"));
        // One message takes the singular, other counts the plural.
        Assert.Equal(("1 νέο μήνυμα", "3 νέα μηνύματα"), (L.NewMessages(1), L.NewMessages(3)));
    }

    [Fact]
    public void Greek_translates_audit_details_phrase_by_phrase()
    {
        L.Greek = true;
        // Only the English phrases change, while the campaign name and group names stay as given.
        Assert.Equal("Χειμώνας σε 3 παραλήπτες, ομάδες VIP", L.AuditDetails("Χειμώνας to 3 recipients, groups VIP"));
        Assert.Equal("5 εγγραφές, 5 κινητά, 5 νέα, 0 ενημερώθηκαν, 0 απενεργοποιήθηκαν",
            L.AuditDetails("5 rows, 5 mobiles, 5 new, 0 updated, 0 deactivated"));
        Assert.Equal("προς 6944123456", L.AuditDetails("to 6944123456"));
        Assert.Equal("VIP: 2 (επιλεγμένες 2)", L.AuditDetails("VIP: 2 (selected 2)"));
        Assert.Equal("έξοδος από την εφαρμογή", L.AuditDetails("app closed (Exit)"));
        // "(Exit)" has its own wording, whereas any other reason is expected to stay in
        // parentheses after the translated phrase.
        Assert.Equal("η εφαρμογή έκλεισε (Update)", L.AuditDetails("app closed (Update)"));
    }

    [Fact]
    public void Greek_names_categories_states_and_actions_and_keeps_unknown_ones()
    {
        L.Greek = true;
        // Items are split on commas with or without a space, rejoined with ", ", and an unknown
        // item is kept.
        Assert.Equal("Πελάτης, Προμηθευτής, Άλλο", L.Category("Customer, Supplier,Άλλο"));
        // CategoryValue maps back to the English value and passes unknown names through.
        Assert.Equal(("Customer", "Άλλο"), (L.CategoryValue("Πελάτης"), L.CategoryValue("Άλλο")));
        Assert.Equal(("στάλθηκε", "weird"), (L.State("sent"), L.State("weird")));
        Assert.Equal(("Νέα ομάδα", "gateway.reboot"), (L.Action("group.create"), L.Action("gateway.reboot")));
        Assert.Equal(("Μεμονωμένο μήνυμα", "Χειμώνας"), (L.CampaignName("Single message"), L.CampaignName("Χειμώνας")));
    }

    [Fact]
    public void Saved_settings_are_loaded_back()
    {
        // The variable is process-wide, so it is restored in finally for whatever runs next.
        var before = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        // Points the settings at an empty temporary folder, under which they go in a SmsMarketer
        // subfolder.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        try
        {
            // With nothing saved yet, Load is expected to default to Greek.
            Assert.Equal("el", ClientSettings.Load().Language);
            new ClientSettings { ServerUrl = "http://127.0.0.1:5091", ApiKey = "k", Language = "en" }.Save();
            var back = ClientSettings.Load();
            Assert.Equal(("http://127.0.0.1:5091", "k", "en"), (back.ServerUrl, back.ApiKey, back.Language));
            // Save also records the change in startup.log beside the settings.
            Assert.Contains("saved language=en", File.ReadAllText(Path.Combine(folder, "SmsMarketer", "startup.log")));
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", before);
        }
    }
}
