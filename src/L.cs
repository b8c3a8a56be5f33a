/*
 * Translates the desktop app's English texts into Greek while the Greek switch is on, and hands
 * them back unchanged otherwise. Most lookups go through T, which finds an exact English key in
 * the El dictionary and falls back to the key itself. F then fills that text's placeholders, and
 * State and Action add a "state:" or "action:" prefix before the lookup and drop back to the raw
 * value when nothing matches. Server texts and audit details are free text, so Server tries whole
 * fixed sentences first and then a few regex patterns, while AuditDetails runs every phrase rule
 * over the text in turn. Category values are kept in English and mapped both ways through a small
 * table of pairs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SmsMarketer.Desktop;

/// <summary>
/// Translations. <see cref="Greek"/> selects the Greek texts.
/// </summary>
public static class L
{
    /// <summary>
    /// Defaults to Greek. Every method here except CategoryValue reads this flag at call time, so
    /// changing it affects only strings produced afterwards; text already on screen keeps its
    /// language.
    /// </summary>
    public static bool Greek { get; set; } = true;

    /// <summary>Category options: the fixed English value and its Greek name.</summary>
    private static readonly (string en, string gr)[] Categories =
        [("Customer", "Πελάτης"), ("Supplier", "Προμηθευτής"),
         ("Contact", "Επαφή"), ("Salesman", "Πωλητής")];

    /// <summary>Regex phrase rules for the audit view, applied in order. The audit's
    /// Details column is free text recorded by the app and gateway.</summary>
    private static readonly (string en, string gr)[] AuditPhrases =
        [("^first request$", "πρώτη επικοινωνία με τον διακομιστή"),
         ("^app started$", "η εφαρμογή ξεκίνησε"),
         // client.disconnect: Text already carries one of three reasons.
         ("app closed \\(Exit\\)", "έξοδος από την εφαρμογή"),
         ("language change \\(restarting\\)", "αλλαγή γλώσσας (επανεκκίνηση)"),
         ("Windows shutdown / sign-out", "τερματισμός ή αποσύνδεση των Windows"),
         ("^app closed", "η εφαρμογή έκλεισε"),
         ("no contact since (\\S+) \\(app closed unexpectedly, PC off or network lost\\)",
          "καμία επικοινωνία από τις $1 (η εφαρμογή έκλεισε απρόσμενα, ο υπολογιστής έκλεισε ή χάθηκε το δίκτυο)"),
         ("; connected ", " · συνδεδεμένη για "),
         ("service started", "η υπηρεσία ξεκίνησε"),
         ("service stopping", "η υπηρεσία σταματά"),
         ("Connected to (\\S+) · watching for SMS", "συνδέθηκε με την πύλη $1"),
         ("^Disconnected: ", "αποσύνδεση: "),
         ("wrong or missing API key", "λάθος ή χωρίς κλειδί API"),
         (" to (\\d+) recipients", " σε $1 παραλήπτες"),
         (", groups ", ", ομάδες "),
         (", filter ", ", φίλτρο "),
         ("^to ", "προς "),
         ("\\(selected (\\d+)\\)", "(επιλεγμένες $1)"),
         ("\\(filter: ", "(φίλτρο: "),
         ("(\\d+) rows, (\\d+) mobiles, (\\d+) new, (\\d+) updated, (\\d+) deactivated",
          "$1 εγγραφές, $2 κινητά, $3 νέα, $4 ενημερώθηκαν, $5 απενεργοποιήθηκαν"),
         ("(\\d+) not sent, (\\d+) already sent", "$1 δεν στάλθηκαν, $2 είχαν ήδη σταλεί")];

    /// <summary>Category values by their fixed English value; Greek through our map.</summary>
    public static string Category(string value)
    {
        // In English mode the stored value is returned exactly as given, with no trimming or
        // re-joining of its parts.
        if (!Greek) return value;
        // A value may hold several categories separated by commas, and each part is trimmed and
        // mapped on its own. FirstOrDefault on the tuple array yields a default tuple with a null
        // gr when nothing matches, so ?? keeps that part as it was. For example
        // "Customer,Supplier" becomes "Πελάτης, Προμηθευτής", and "Customer, Other" becomes
        // "Πελάτης, Other". The output is always joined with ", ", whatever spacing the input had.
        return string.Join(", ", value.Split(',').Select(p => p.Trim())
            .Select(p => Categories.FirstOrDefault(c => c.en == p).gr ?? p));
    }

    /// <summary>The fixed English value for a shown Greek name.</summary>
    public static string CategoryValue(string shown) =>
        Categories.FirstOrDefault(c => c.gr == shown).en ?? shown;

    /// <summary>Translate a recorded English detail sentence.</summary>
    public static string AuditDetails(string d)
    {
        // English mode leaves the recorded sentence untouched.
        if (!Greek) return d;
        // Each rule runs on the output of the one before it, so their order matters. "app closed
        // (Exit)" must be handled before the bare "^app closed" rule: otherwise that rule would
        // turn the prefix into Greek first, leaving "η εφαρμογή έκλεισε (Exit)", which the more
        // specific pattern can no longer match. Patterns are regular expressions, so literal
        // parentheses are escaped, and $1…$5 in a replacement insert the numbers or names captured
        // by the pattern. Text that no rule matches stays in English, and text that only some
        // rules match comes out partly Greek.
        foreach (var (en, gr) in AuditPhrases)
            d = Regex.Replace(d, en, gr);
        // Returns the text after all rules have run, whether or not any of them changed it.
        return d;
    }

    /// <summary>States of a message or campaign; unknown ones are shown as-is.</summary>
    public static string State(string s)
    {
        // The "state:" prefix keeps state keys apart from ordinary labels in the same dictionary.
        // T returns the key unchanged when there is no entry or when English mode is on.
        string t = T("state:" + s);
        // A result that still starts with the prefix means no translation was found, so the raw
        // state is shown. For example "queued" gives T "state:queued" and is shown as "queued",
        // while "done" in Greek becomes "ολοκληρώθηκε". In English mode T always echoes the
        // prefixed key, so this branch returns the original English state.
        return t.StartsWith("state:") ? s : t;
    }

    /// <summary>Audit actions: client/gateway records and server lifecycle.</summary>
    public static string Action(string a)
    {
        // Same scheme as State, with "action:" keys such as "action:group.add".
        string t = T("action:" + a);
        // An unmatched action, or any action in English mode, is shown as its raw dotted name, for
        // example "group.add".
        return t.StartsWith("action:") ? a : t;
    }

    /// <summary>The one campaign the server can show that the client never named.</summary>
    public static string CampaignName(string name) =>
        name == "Single message" ? T("Single message") : name;

    /// <summary>
    /// The server sends ready-made English. In Greek: a fixed sentence, or one of
    /// the patterns it fills in. An unknown line passes through untranslated.
    /// </summary>
    public static string Server(string text)
    {
        // Null or empty input is returned as is, without reaching the regex matches below.
        if (!Greek || string.IsNullOrEmpty(text)) return text;
        // Whole sentences the server sends, such as "Message is empty.", sit in El beside the UI
        // labels and are matched exactly here before any pattern is tried.
        if (El.TryGetValue(text, out var fixedText)) return fixedText;

        // One Match variable is reassigned inside each condition, so each later branch reads the
        // groups of its own match.
        Match m;
        // Both anchors force the whole line to match, and the lazy group captures the gateway name
        // up to " · watching for SMS". For example "Connected to gw1 · watching for SMS" becomes
        // "Συνδεδεμένο με την πύλη gw1 · αναμονή για SMS".
        if ((m = Regex.Match(text, @"^Connected to (.+?) · watching for SMS$")).Success)
            return "Συνδεδεμένο με την πύλη " + m.Groups[1].Value + " · αναμονή για SMS";
        // The pattern ends in the single ellipsis character "…", so a line ending in three periods
        // does not match and passes through unchanged.
        if ((m = Regex.Match(text, @"^Connecting to (.+?)…$")).Success)
            return "Σύνδεση με την πύλη " + m.Groups[1].Value + "…";
        // Group 1 is the existing contact's name between « and », and group 2 is one of two fixed
        // endings. The Greek second sentence is chosen by testing whether that ending starts with
        // "Edit".
        if ((m = Regex.Match(text, @"^This number is already in the contacts as «(.*)»\. (Edit that contact instead|ERP contacts are changed in the ERP)\.$")).Success)
            return "Ο αριθμός υπάρχει ήδη στις επαφές ως «" + m.Groups[1].Value + "». "
                 + (m.Groups[2].Value.StartsWith("Edit") ? "Αλλάξτε εκείνη την επαφή." : "Οι αλλαγές στις επαφές του ERP γίνονται στο ERP.");
        // Only the name inside the guillemets is carried over; the rest of the sentence is
        // replaced.
        if ((m = Regex.Match(text, @"^This number already belongs to «(.*)»\.$")).Success)
            return "Ο αριθμός ανήκει ήδη στην επαφή «" + m.Groups[1].Value + "».";
        // The reason is captured greedily up to the final ". Retrying…", so a reason that itself
        // contains ". " stays whole. It is inserted still in English, so "Disconnected: timeout.
        // Retrying…" becomes "Αποσύνδεση από την πύλη: timeout. Νέα προσπάθεια…".
        if ((m = Regex.Match(text, @"^Disconnected: (.*)\. Retrying…$")).Success)
            return "Αποσύνδεση από την πύλη: " + m.Groups[1].Value + ". Νέα προσπάθεια…";
        // A line that matches no fixed sentence and no pattern is shown in English.
        return text;
    }

    /// <summary>Notes the Greek gateway adds to a message.</summary>
    public static string Extra(string extra)
    {
        // English mode returns the gateway's notes unchanged.
        if (!Greek) return extra;
        // \b makes "Span" match only at the start of a word, so "Span 2" becomes "Θύρα SIM 2". The
        // plain Replace calls that follow are case-sensitive and run in order on the result. "
        // unknown:" includes its leading space, so it matches only when something comes before it.
        return Regex.Replace(extra, @"\bSpan (\d+)", "Θύρα SIM $1")
            .Replace("Greek letters rebuilt", "τα ελληνικά γράμματα που χάθηκαν στην πύλη αποκαταστάθηκαν")
            .Replace(" unknown:", " άγνωστα:")
            .Replace("gateway sent:", "η πύλη έστειλε:");
    }

    /// <summary>Placeholders are {0}, {1}, … filled by <see cref="F"/>.</summary>
    private static readonly Dictionary<string, string> El = new()
    {
        ["Inbox"] = "Εισερχόμενα",
        ["Outbox"] = "Εξερχόμενα",
        ["Send SMS"] = "Αποστολή SMS",
        ["Contacts"] = "Επαφές",
        ["Groups"] = "Ομάδες",
        ["Campaigns"] = "Καμπάνιες",
        ["Inbox ({0} new)"] = "Εισερχόμενα ({0} νέα)",
        // grid headers
        ["Time"] = "Ώρα", ["From"] = "Από", ["To"] = "Προς", ["Name"] = "Όνομα",
        ["Message"] = "Μήνυμα", ["Status"] = "Κατάσταση", ["Campaign"] = "Καμπάνια",
        ["Mobile"] = "Κινητό", ["Job"] = "Επάγγελμα", ["City"] = "Πόλη", ["Area"] = "Περιοχή",
        ["Category"] = "Κατηγορία", ["Salesman"] = "Πωλητής", ["Contact person"] = "Υπεύθυνος",
        ["Code"] = "Κωδικός", ["Created"] = "Δημιουργία", ["Total"] = "Σύνολο",
        ["Sent"] = "Στάλθηκαν", ["Failed"] = "Απέτυχαν", ["Pending"] = "Σε αναμονή",
        ["state:sent"] = "στάλθηκε", ["state:failed"] = "απέτυχε", ["state:received"] = "ελήφθη",
        ["state:running"] = "σε εξέλιξη", ["state:done"] = "ολοκληρώθηκε",
        ["state:cancelled"] = "ακυρώθηκε",
        ["Single message"] = "Μεμονωμένο μήνυμα",
        ["Settings…"] = "Ρυθμίσεις…",
        ["{0} contacts"] = "{0} επαφές",
        ["{0} waiting to send"] = "{0} σε αναμονή αποστολής",
        ["send queue empty"] = "ουρά αποστολής κενή",
        ["Cannot reach the SMS server at {0}: {1}"] = "Δεν υπάρχει σύνδεση με τον διακομιστή SMS {0}: {1}",
        ["Starting…"] = "Εκκίνηση…",
        ["{0} new message"] = "{0} νέο μήνυμα",
        ["{0} new messages"] = "{0} νέα μηνύματα",
        // balloon tip + tray menu
        ["Open SMS Marketer"] = "Άνοιγμα SMS Marketer",
        ["Exit"] = "Έξοδος",
        ["SMS Marketer is still running"] = "Το SMS Marketer συνεχίζει να τρέχει",
        ["New SMS still show on the tray icon. Right-click the icon → Exit to quit."]
            = "Θα βλέπετε τα νέα SMS στο εικονίδιο. Δεξί κλικ στο εικονίδιο → Έξοδος για τερματισμό.",
        ["SMS Marketer · click to open"] = "SMS Marketer · κλικ για άνοιγμα",
        // Inbox / Outbox
        ["Search:"] = "Αναζήτηση:",
        ["search"] = "αναζήτηση",
        ["Reply"] = "Απάντηση",
        // Send
        ["New message"] = "Νέο μήνυμα",
        ["One number:"] = "Ένας αριθμός:",
        ["Groups:"] = "Ομάδες:",
        ["Campaign name:"] = "Όνομα καμπάνιας:",
        ["Message:"] = "Μήνυμα:",
        ["Send"] = "Αποστολή",
        ["optional, for bulk sends"] = "προαιρετικό, για μαζικές αποστολές",
        ["   ·   no group selected"] = "   ·   δεν επιλέχθηκε ομάδα",
        ["   ·   up to {0} recipients"] = "   ·   έως {0} παραλήπτες",
        ["{0} chars · {1} SMS · Unicode (Greek): 70 per SMS"] = "{0} χαρακτήρες · {1} SMS · Unicode (ελληνικά): 70 ανά SMS",
        ["{0} chars · {1} SMS · GSM: 160 per SMS"] = "{0} χαρακτήρες · {1} SMS · GSM: 160 ανά SMS",
        ["Type a message first."] = "Γράψτε πρώτα το μήνυμα.",
        ["Enter a Greek mobile number (69…)."] = "Δώστε ελληνικό κινητό (69…).",
        ["Send this SMS to {0}?\n\n{1}"] = "Αποστολή αυτού του SMS στο {0};\n\n{1}",
        ["Queued. It appears in the Outbox once the gateway confirms it."] = "Μπήκε στην ουρά. Θα εμφανιστεί στα Εξερχόμενα μόλις το επιβεβαιώσει η πύλη.",
        ["Tick one or more groups."] = "Τσεκάρετε μία ή περισσότερες ομάδες.",
        ["Send to {0}: up to {1} recipients ({2} SMS each, about {3} min at the gateway's rate).\n\n{4}\n\nThis cannot be undone once sent. Continue?"]
            = "Αποστολή στις ομάδες {0}: έως {1} παραλήπτες ({2} SMS ο καθένας, περίπου {3} λεπτά με τον ρυθμό της πύλης).\n\n{4}\n\nΗ αποστολή δεν αναιρείται. Συνέχεια;",
        ["Campaign \"{0}\" queued for {1} recipient(s). Follow it in the Campaigns tab."]
            = "Η καμπάνια «{0}» μπήκε στην ουρά για {1} παραλήπτες. Δείτε την πρόοδο στην καρτέλα Καμπάνιες.",
        // Contacts
        ["name, number, ΑΦΜ, email…"] = "όνομα, αριθμός, ΑΦΜ, email…",
        ["Category:"] = "Κατηγορία:",
        ["Job:"] = "Επάγγελμα:",
        ["Area:"] = "Περιοχή:",
        ["City:"] = "Πόλη:",
        ["Salesman:"] = "Πωλητής:",
        ["Client group:"] = "Ομάδα πελάτη:",
        ["Category 1:"] = "Κατηγορία 1:",
        ["Category 1"] = "Κατηγορία 1",
        ["Active in ERP only"] = "Μόνο ενεργοί στο ERP",
        ["Show removed from ERP"] = "Και όσοι αφαιρέθηκαν",
        ["Clear filters"] = "Καθαρισμός",
        ["{0} contact(s)"] = "{0} επαφές",
        // multi-select filter popups
        ["(All)"] = "(Όλα)",
        ["{0} selected"] = "{0} επιλογές",
        ["(Select all)"] = "(Επιλογή όλων)",
        ["Clear filter"] = "Καθαρισμός",
        ["Bought"] = "Αγόρασε",
        ["Also"] = "Επίσης",
        ["Tree:"] = "Δέντρο:",
        ["Item group:"] = "Ομάδα είδους:",
        ["Velvenia group:"] = "Ομάδα VELVENIA:",
        ["Product family:"] = "Οικογένεια Προϊόντων:",
        ["State:"] = "Φυσική κατάσταση:",
        ["Origin:"] = "Προέλευση:",
        ["from:"] = "από:",
        ["to:"] = "έως:",
        ["Did NOT buy product family:"] = "ΔΕΝ αγόρασε οικογένεια:",
        ["Purchases…"] = "Αγορές…",
        ["Tree"] = "Δέντρο",
        ["Item group"] = "Ομάδα είδους",
        ["Velvenia group"] = "Ομάδα VELVENIA",
        ["Product family"] = "Οικογένεια Προϊόντων",
        ["State"] = "Φυσική κατάσταση",
        ["Origin"] = "Προέλευση",
        ["Documents"] = "Παραστατικά",
        ["Amount €"] = "Ποσό €",
        ["Last"] = "Τελευταία",
        ["First"] = "Πρώτη",
        ["bought"] = "αγόρασε",
        ["did not buy"] = "δεν αγόρασε",
        ["No purchases in the ERP for this name."] = "Δεν υπάρχουν αγορές στο ERP με αυτό το όνομα.",
        ["{0} € in total (net), first {1}, last {2}"] = "Σύνολο {0} € (καθαρή αξία), πρώτη αγορά {1}, τελευταία {2}",
        ["Refresh from ERP"] = "Ανανέωση από ERP",
        ["Add…"] = "Προσθήκη…",
        ["Delete"] = "Διαγραφή",
        ["Add selected to group ▾"] = "Επιλεγμένοι σε ομάδα ▾",
        ["Add all matching to group ▾"] = "Όλοι όσοι φαίνονται σε ομάδα ▾",
        ["active in ERP"] = "ενεργοί στο ERP",
        ["no filter"] = "χωρίς φίλτρο",
        ["Select one or more contacts first."] = "Επιλέξτε πρώτα μία ή περισσότερες επαφές.",
        ["Added {0} contact(s) to \"{1}\"."] = "Προστέθηκαν {0} επαφές στην ομάδα «{1}».",
        ["Add all {0} contacts shown ({1}) to \"{2}\"?"] = "Να προστεθούν και οι {0} επαφές που φαίνονται ({1}) στην ομάδα «{2}»;",
        ["Read all contacts from the ERP now? New mobiles are added and details are updated."]
            = "Ανάγνωση όλων των επαφών από το ERP τώρα; Τα νέα κινητά προστίθενται και τα στοιχεία ενημερώνονται.",
        ["Import failed: {0}"] = "Η εισαγωγή απέτυχε: {0}",
        ["Read {0} rows and found {1} distinct mobiles (69…).\n{2} new, {3} updated"]
            = "Διαβάστηκαν {0} εγγραφές και βρέθηκαν {1} διαφορετικά κινητά (69…).\n{2} νέα, {3} ενημερώθηκαν",
        [", {0} no longer in the ERP (kept, but not messaged)."] = ", {0} δεν υπάρχουν πια στο ERP (κρατήθηκαν, αλλά δεν λαμβάνουν μηνύματα).",
        ["This number is already in the contacts; only the name was updated (if given)."] = "Ο αριθμός υπάρχει ήδη στις επαφές. Ενημερώθηκε μόνο το όνομα (αν δόθηκε).",
        ["action:contact.reactivate"] = "Επανενεργοποίηση επαφής",
        ["action:contact.edit"] = "Αλλαγή επαφής",
        ["Source"] = "Πηγή",
        ["Source:"] = "Πηγή:",
        ["All"] = "Όλες",
        ["ERP"] = "ERP",
        ["Manual"] = "Χειροκίνητη",
        ["Edit…"] = "Επεξεργασία…",
        ["Edit contact"] = "Επεξεργασία επαφής",
        ["Select one contact."] = "Επιλέξτε μία επαφή.",
        ["This number is already in the contacts as «{0}». To change it, use Edit on that contact."] = "Ο αριθμός υπάρχει ήδη στις επαφές ως «{0}». Για αλλαγές χρησιμοποιήστε την «Επεξεργασία…» σε εκείνη την επαφή.",
        ["This number is already in the contacts as «{0}» (from the ERP). Changes to ERP contacts are made in the ERP."] = "Ο αριθμός υπάρχει ήδη στις επαφές ως «{0}» (από το ERP). Οι αλλαγές στις επαφές του ERP γίνονται στο ERP.",
        ["This contact comes from the ERP. Changes to ERP contacts are made in the ERP."] = "Η επαφή προέρχεται από το ERP. Οι αλλαγές στις επαφές του ERP γίνονται στο ERP.",
        ["ERP contacts cannot be deleted here; they are managed in the ERP."] = "Οι επαφές του ERP δεν διαγράφονται από εδώ. Η διαχείρισή τους γίνεται στο ERP.",
        ["Delete {0} manual contact(s)?"] = "Διαγραφή {0} χειροκίνητων επαφών;",
        ["{0} ERP contact(s) in the selection are not deleted."] = "{0} επαφές του ERP στην επιλογή δεν θα διαγραφούν.",
        ["ERP contacts are changed in the ERP."] = "Οι αλλαγές στις επαφές του ERP γίνονται στο ERP.",
        ["Contact not found."] = "Η επαφή δεν βρέθηκε.",
        ["Add contact"] = "Προσθήκη επαφής",
        ["Mobile number (69…):"] = "Κινητό (69…):",
        ["Name:"] = "Όνομα:",
        ["Delete {0} contact(s)? Contacts from the ERP come back at the next refresh."] = "Διαγραφή {0} επαφών; Όσες προέρχονται από το ERP θα επανέλθουν στην επόμενη ανανέωση.",
        // Groups
        ["New group…"] = "Νέα ομάδα…",
        ["New group"] = "Νέα ομάδα",
        ["Group name:"] = "Όνομα ομάδας:",
        ["Rename…"] = "Μετονομασία…",
        ["Rename group"] = "Μετονομασία ομάδας",
        ["Delete group"] = "Διαγραφή ομάδας",
        ["Delete group \"{0}\"? Its contacts stay in Contacts."] = "Διαγραφή της ομάδας «{0}»; Οι επαφές της παραμένουν στις Επαφές.",
        ["Remove selected members"] = "Αφαίρεση επιλεγμένων μελών",
        ["Send SMS to this group"] = "Αποστολή SMS στην ομάδα",
        ["{0} member(s) in \"{1}\""] = "{0} μέλη στην ομάδα «{1}»",
        [" · {0} removed from ERP (grey, skipped when sending)"] = " · {0} αφαιρέθηκαν από το ERP (γκρι, παραλείπονται στις αποστολές)",
        // Campaigns
        ["Refresh"] = "Ανανέωση",
        ["Cancel campaign"] = "Ακύρωση καμπάνιας",
        ["Show single messages"] = "Εμφάνιση μεμονωμένων μηνυμάτων",
        ["Cancel \"{0}\"? {1} unsent message(s) will not be sent."] = "Ακύρωση της καμπάνιας «{0}»; {1} μηνύματα που δεν έχουν σταλεί δεν θα σταλούν.",
        // Settings
        ["Settings"] = "Ρυθμίσεις",
        ["Server URL:"] = "Διακομιστής:",
        ["API key:"] = "Κλειδί API:",
        ["Language:"] = "Γλώσσα:",
        ["Save"] = "Αποθήκευση",
        ["Cancel"] = "Άκυρο",
        // Audit dialog + export
        ["Log"] = "Καταγραφή",
        ["Export to Excel…"] = "Εξαγωγή σε Excel…",
        ["Excel workbook"] = "Βιβλίο εργασίας Excel",
        ["Exported {0} log entries to\n{1}"] = "Εξήχθησαν {0} εγγραφές της καταγραφής στο\n{1}",
        ["Could not save the file: {0}"] = "Δεν ήταν δυνατή η αποθήκευση του αρχείου: {0}",
        // audit window
        ["App"] = "Εφαρμογή",
        ["Info"] = "Πληροφορίες",
        ["Exported"] = "Εξαγωγή",
        ["Search"] = "Αναζήτηση",
        ["(none)"] = "(καμία)",
        ["Entries"] = "Εγγραφές",
        ["By"] = "Χρήστης",
        ["Started by"] = "Από χρήστη",
        ["User"] = "Χρήστης",
        ["Computer"] = "Υπολογιστής",
        ["Action"] = "Ενέργεια",
        ["Details"] = "Λεπτομέρειες",
        ["user, computer, IP, number, text…"] = "χρήστης, υπολογιστής, IP, αριθμός, κείμενο…",
        ["IP = the computer's network address as seen by the server. User and computer are reported by the app."] = "IP: όπως τη βλέπει ο διακομιστής · Χρήστης, υπολογιστής: όπως τα δηλώνει η εφαρμογή",
        ["action:sms.send"] = "Αποστολή SMS",
        ["action:campaign.start"] = "Έναρξη καμπάνιας",
        ["action:campaign.cancel"] = "Ακύρωση καμπάνιας",
        ["action:contact.add"] = "Νέα επαφή",
        ["action:contact.rename"] = "Αλλαγή ονόματος επαφής",
        ["action:contact.delete"] = "Διαγραφή επαφής",
        ["action:import"] = "Ανανέωση από ERP",
        ["action:group.create"] = "Νέα ομάδα",
        ["action:group.rename"] = "Μετονομασία ομάδας",
        ["action:group.delete"] = "Διαγραφή ομάδας",
        ["action:group.add"] = "Προσθήκη σε ομάδα",
        ["action:group.remove"] = "Αφαίρεση από ομάδα",
        ["action:rejected"] = "Απόρριψη (λάθος κλειδί)",
        ["action:client.connect"] = "Σύνδεση εφαρμογής",
        ["action:client.disconnect"] = "Αποσύνδεση εφαρμογής",
        ["action:gateway.connect"] = "Σύνδεση με την πύλη SMS",
        ["action:gateway.disconnect"] = "Αποσύνδεση από την πύλη SMS",
        ["action:server.start"] = "Εκκίνηση διακομιστή",
        ["action:server.stop"] = "Τερματισμός διακομιστή",
        ["Campaign"] = "Καμπάνια",
        ["number or name"] = "αριθμός ή όνομα",
        ["Sent at"] = "Στάλθηκε",
        ["Attempts"] = "Προσπάθειες",
        ["Error"] = "Σφάλμα",
        ["Close"] = "Κλείσιμο",
        ["Show:"] = "Εμφάνιση:",
        ["Created:"] = "Δημιουργία:",
        ["Status:"] = "Κατάσταση:",
        ["Started by:"] = "Από χρήστη:",
        ["IP:"] = "IP:",
        ["Recipients:"] = "Παραλήπτες:",
        ["Sent / failed / pending:"] = "Στάλθηκαν / απέτυχαν / σε αναμονή:",
        // (texts the server sends are matched whole, in Server() above)
        ["Campaign not found."] = "Η καμπάνια δεν βρέθηκε.",
        ["Not a valid Greek mobile (69…)."] = "Δεν είναι έγκυρο ελληνικό κινητό (69…).",
        ["Message is empty."] = "Το μήνυμα είναι κενό.",
        ["No recipients."] = "Δεν υπάρχουν παραλήπτες.",
        ["An import is already running."] = "Εκτελείται ήδη εισαγωγή επαφών.",
        ["The server rejected the API key (Settings)."] = "Ο διακομιστής απέρριψε το κλειδί API (Ρυθμίσεις).",
    };

    /// <summary>
    /// The lookup is exact and case-sensitive under the dictionary's default comparer, so "Search",
    /// "Search:" and "search" are three separate keys. A missing key returns the English unchanged:
    /// in Greek, T("Exit") gives "Έξοδος" and T("Quit") gives "Quit".
    /// </summary>
    public static string T(string en)
        => Greek && El.TryGetValue(en, out var gr) ? gr : en;

    /// <summary>
    /// The template is translated first and then formatted, so each Greek entry must keep the same
    /// {0}, {1}, … placeholders as its English key. The arguments are inserted untranslated. For
    /// example F("{0} contacts", 12) gives "12 επαφές". string.Format throws if the template names
    /// an index beyond the arguments passed.
    /// </summary>
    public static string F(string en, params object[] args)
        => string.Format(T(en), args);

    /// <summary>
    /// Only exactly 1 takes the singular key; 0 and every other count use the plural. For example 1
    /// gives "1 νέο μήνυμα" and 3 gives "3 νέα μηνύματα".
    /// </summary>
    public static string NewMessages(int n)
        => F(n == 1 ? "{0} new message" : "{0} new messages", n);
}
