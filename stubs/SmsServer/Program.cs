// Stand-in for the SMS Marketer server (see Server.cs), started as
//   mono SmsServer.exe [--url http://127.0.0.1:5091/] [--key API_KEY] [--erp FOLDER] [--pace SECONDS] [--unreachable 69…,69…]
using System.Globalization;

namespace SmsServer;

static class Program
{
    static void Main(string[] args)
    {
        string Arg(string name, string fallback) =>
            Array.IndexOf(args, name) is var i and >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
        var settings = new Settings(Arg("--url", "http://127.0.0.1:5091/"), Arg("--key", ""),
            Arg("--erp", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "erp")),
            double.Parse(Arg("--pace", "3"), CultureInfo.InvariantCulture),
            Arg("--unreachable", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        using var server = new Server(settings);
        server.Start();
        Console.WriteLine("SMS server stand-in listening on " + settings.Url);
        Thread.Sleep(Timeout.Infinite);
    }
}
