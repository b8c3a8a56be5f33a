using System.IO;
using System.Text.Json;
using Microsoft.Win32;

namespace SmsMarketer.Desktop;

/// <summary>Where this copy talks to the server, and which key identifies it.</summary>
public sealed class ClientSettings
{
    const string MachineKey = "SOFTWARE\\SmsMarketer Desktop";

    public string ServerUrl { get; set; } = "http://192.168.2.2:5091";
    public string ApiKey { get; set; } = "";
    public string Language { get; set; } = "el";

    static string Folder => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SmsMarketer");
    static string FilePath => Path.Combine(Folder, "client.json");

    /// <summary>The settings that <see cref="Save"/> wrote, or the defaults when there are none.</summary>
    public static ClientSettings Load() =>
        File.Exists(FilePath) ? JsonSerializer.Deserialize<ClientSettings>(File.ReadAllText(FilePath)) ?? new() : new();

    public void Save()
    {
        // The folder may not exist yet on the first save.
        Directory.CreateDirectory(Folder);
        File.WriteAllText(FilePath,
            JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }));
        Log("saved language=" + Language);
    }

    /// <summary>Plain trace, never reporting out, never getting the user stuck.</summary>
    internal static void Log(string line)
    {
        try
        {
            Directory.CreateDirectory(Folder);
            var path = Path.Combine(Folder, "startup.log");
            // This caps the log near 100,000 bytes by starting it over once it grows past that.
            if (File.Exists(path) && new FileInfo(path).Length > 100_000) File.Delete(path);
            // The split drops build metadata after '+', so "1.2.0+abc" is logged as "v1.2.0".
            File.AppendAllText(path,
                $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} v{System.Windows.Forms.Application.ProductVersion.Split('+')[0]} {line}{Environment.NewLine}");
        }
        catch (Exception) { }
    }
}
