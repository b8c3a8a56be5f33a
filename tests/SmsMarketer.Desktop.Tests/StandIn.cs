using System.Net;
using System.Net.Sockets;

// Tests share the static L.Greek and the one Windows Forms thread, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmsMarketer.Desktop.Tests;

/// <summary>The server stand-in on a port of the test's own, with its own copy of the ERP files, and an Api to it.</summary>
sealed class StandIn : IDisposable
{
    public readonly string Erp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
    public readonly string Url = $"http://127.0.0.1:{FreePort()}/";
    public readonly Api Api;
    readonly SmsServer.Server _server;

    public StandIn(string key = "", double pace = 3600, params string[] unreachable)
    {
        foreach (var file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "erp")))
            File.Copy(file, Path.Combine(Erp, Path.GetFileName(file)));
        // Pace defaults to 3600, which keeps queued messages pending for the length of a test.
        _server = new(new(Url, key, Erp, pace, unreachable));
        _server.Start();
        Api = Client(key);
    }

    public Api Client(string key) => new(new ClientSettings { ServerUrl = Url, ApiKey = key });

    /// <summary>Contacts imported from the ERP, all of them in one new group; that group's id.</summary>
    public async Task<long> ImportIntoGroup()
    {
        await Api.Import();
        await Api.CreateGroup("Όλοι");
        long id = (await Api.Groups()).Single().Id;
        // No ids and an empty filter add every imported contact.
        await Api.AddToGroup(id, [], new ContactFilter());
        return id;
    }

    public static int FreePort()
    {
        // Port 0 lets the system pick an unused port. It is released again so the server can bind
        // it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose() => _server.Dispose();
}
