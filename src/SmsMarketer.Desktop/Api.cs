using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.WebSockets;
using System.Text.Json;

namespace SmsMarketer.Desktop;

public sealed record Group(long Id, string Name, string Created, int Count);
public sealed record Message(long Id, long Ver, string Ts, string Direction, string Number, string Name, string Text, string Status, long? CampaignId, string Extra, string By = "");
public sealed record Campaign(long Id, string Name, string Text, string Created, string Status,
    int Total, int Sent, int Failed, int Pending, string CreatedBy = "", string CreatedIp = "");
public sealed record Recipient(string Number, string Name, string Status, int Attempts, string Error, string Queued, string SentAt);
public sealed record CampaignDetail(Campaign Campaign, List<Recipient> Recipients);
