// Stand-in for the app's servers: the backend API, the map download server and the speedrun entries.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();
var data = Directory.CreateDirectory(app.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data")).FullName;
var syncDir = Path.Combine(data, "cloudsync");
var api = app.MapGroup("/apps/api/v1");

string Read(params string[] path) => File.Exists(Path.Combine(path)) ? File.ReadAllText(Path.Combine(path)) : null;
// The client reads an id as a GUID after dropping every non-alphanumeric character.
Guid? ParseId(string id) => Guid.TryParseExact(Regex.Replace(id ?? "", "[^A-Za-z0-9]+", ""), "N", out var g) ? g : null;
string SyncFile(string code) => Path.Combine(syncDir, Regex.Replace(code ?? "", "[^A-Za-z0-9]+", "").ToUpperInvariant() + ".txt");

// The count as base-28 digits in UTF-8, padded to 16 bytes, each byte plus the id's GUID byte, in Base64.
api.MapPost("/GetAffiliateCount", async (HttpRequest r) =>
{
    if (ParseId((await r.ReadFormAsync())["id"]) is not Guid id)
        return Results.BadRequest();
    var count = JsonSerializer.Deserialize<Dictionary<string, int>>(Read(data, "affiliates.json") ?? "{}").FirstOrDefault(p => ParseId(p.Key) == id).Value;
    var digits = "";
    do { digits = "0123456789ABCDEFGHIJKLMNOPQR"[count % 28] + digits; count /= 28; } while (count > 0);
    var bytes = new byte[16];
    Encoding.UTF8.GetBytes(digits, bytes);
    var mask = id.ToByteArray();
    for (var i = 0; i < 16; i++)
        bytes[i] += mask[i];
    return Results.Text(Convert.ToBase64String(bytes));
});
api.MapPost("/VerifyAffiliateID", async (HttpRequest r) => ParseId((await r.ReadFormAsync())["id"]) != null ? "success" : "ERROR: invalid id");
api.MapPost("/SetCloudSyncData", (SyncData s) =>
{
    var file = SyncFile(s.Code);
    if (s.Code == null)
        do file = SyncFile(RandomNumberGenerator.GetString("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", 10)); while (File.Exists(file));
    else if (!File.Exists(file))
        return "ERROR: unknown code";
    Directory.CreateDirectory(syncDir);
    File.WriteAllText(file, s.Data);
    return Path.GetFileNameWithoutExtension(file);
});
api.MapPost("/GetCloudSyncData", async (HttpRequest r) => Read(SyncFile((await r.ReadFormAsync())["code"])) ?? "ERROR: unknown code");
foreach (var (route, log) in new[] { ("SubmitSupportRequestData", "support.log"), ("ReportSponsoringPurchase", "sponsoring.log") })
    api.MapPost("/" + route, async (HttpRequest r) => File.AppendAllText(Path.Combine(data, log), await new StreamReader(r.Body).ReadToEndAsync() + "\n"));
api.MapGet("/GetSponsors", () => Results.Text(Read(data, "sponsors.json") ?? "[]", "application/json"));
api.MapPost("/VerifyGoogleInAppPurchase", () => Results.BadRequest());
api.MapGet("/GetSpeedrunEntries", (string game, string category) =>
    Results.Text(Read(data, "speedrun", game, category + ".json") ?? "[]", "application/json"));

app.MapGet("/hash.sha1", () => string.Concat(Directory.CreateDirectory(Path.Combine(data, "maps")).GetFiles("*.mbtiles").OrderBy(f => f.Name)
    .Select(f => $"{f.Name}: {Convert.ToHexStringLower(SHA1.HashData(File.ReadAllBytes(f.FullName)))}\n")));
app.MapGet("/{file}.mbtiles", (string file) => Path.Combine(data, "maps", file + ".mbtiles") is var f && File.Exists(f)
    ? Results.File(f, "application/octet-stream") : Results.NotFound());

app.Run();

record SyncData(string Code, string Data);
