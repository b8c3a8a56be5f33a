namespace SmsMarketer.Desktop;

/// <summary>The app's look: one body font, a few colours, and the button style.</summary>
public static class Theme
{
    public static readonly Font Body = new("Segoe UI", 9);
    public static readonly Color Page = Color.White;
    public static readonly Color Strip = Color.FromArgb(240, 242, 245);
    public static readonly Color Accent = Color.FromArgb(0, 121, 107);
    public static readonly Color Brand = Color.FromArgb(0, 77, 64);
    public static readonly Color Danger = Color.FromArgb(198, 40, 40);

    /// <summary>Styles the buttons under <paramref name="root"/>, scaled for <paramref name="dpi"/>;
    /// a button tagged "danger" is red.</summary>
    public static void Apply(Control root, int dpi)
    {
        foreach (Control c in root.Controls)
        {
            if (c is Button b)
            {
                // A tag that is not a string counts as not danger.
                bool danger = b.Tag as string == "danger";
                b.FlatStyle = FlatStyle.Flat;
                b.FlatAppearance.BorderColor = danger ? Danger : Accent;
                b.BackColor = danger ? Danger : Page;
                b.ForeColor = danger ? Color.White : Accent;
                // The minimum is 90×30 at 96 dpi, scaled to the given dpi. At 144 dpi it is
                // 135×45, and integer division rounds down.
                b.MinimumSize = new Size(90 * dpi / 96, 30 * dpi / 96);
            }
            // This recurses into every child, so buttons inside panels are styled, but controls
            // added later are not.
            Apply(c, dpi);
        }
    }
}
