// Stand-in for the game's HTTP JSON server and its asset-bundle files: starts the minimal-API host on a loopback address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    /// <summary>One API request: the posted form, and the user its generate id names.</summary>
    public sealed class Req
    {
        public ServerState S;
        public IFormCollection Form;
        User user;

        public string Str(string key) => Form != null && Form.TryGetValue(key, out var v) ? v.ToString() : "";
        public int Int(string key) => int.TryParse(Str(key), out var i) ? i : 0;
        public string GenerateId => Str("generate_id") is var g && g != "" ? g : Str("generateId");
        /// <summary>The user, or a refusal ("unknown user").</summary>
        public User User => user ??= S.Find(GenerateId) ?? throw new Refusal("unknown user");
        public Dictionary<string, string> Posted() => Form?.ToDictionary(p => p.Key, p => p.Value.ToString()) ?? new Dictionary<string, string>();
    }

    public static class GameServerHost
    {
        /// <summary>The state of the server started last (tests read and change it).</summary>
        public static ServerState State { get; private set; }
        /// <summary>Every answer says maintenance (and no request is carried out but Maintenance/GetMstMaintenance).</summary>
        public static bool Maintenance;
        /// <summary>The version every answer carries; newer than the app's means a forced update.</summary>
        public static string Version = "";

        static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        public static void Main(string[] args)
        {
            string url = "http://127.0.0.1:5080/", data = null;
            bool maintenance = false;
            string version = "";
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--urls": url = args[++i]; break;
                    case "--data": data = args[++i]; break;
                    case "--maintenance": maintenance = true; break;
                    case "--version": version = args[++i]; break;
                }
            }
            var app = Start(url, data);
            Maintenance = maintenance;
            Version = version;
            app.WaitForShutdown();
        }

        /// <summary>Starts the server on that address with fresh state seeded from the data file (data.json beside it by default).</summary>
        public static WebApplication Start(string url, string dataFile = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            // Warnings and the startup lines only, all on standard error (standard output stays the Player's screen in tests).
            builder.Logging.ClearProviders().AddConsole(o => o.LogToStandardErrorThreshold = LogLevel.Trace)
                .SetMinimumLevel(LogLevel.Warning).AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
            builder.WebHost.UseUrls(url);
            var app = builder.Build();
            var seed = JsonNode.Parse(File.ReadAllText(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json"))).AsObject();
            var state = State = new ServerState(seed);
            Maintenance = false;
            Version = "";
            Routes.Map((path, handler) => Api(app, state, path, handler));
            MapBundles(app, state);
            app.Start();
            return app;
        }

        static void Api(WebApplication app, ServerState s, string path, Func<Req, object> handler) =>
            app.MapMethods("/" + path, new[] { "GET", "POST" }, async (HttpContext ctx) =>
            {
                var r = new Req { S = s, Form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null };
                string text;
                lock (s)
                {
                    try
                    {
                        s.Tick(s.Find(r.GenerateId));
                        text = Answer(s, Maintenance && path != "Maintenance/GetMstMaintenance" ? null : handler(r), "");
                    }
                    catch (Refusal e)
                    {
                        Console.Error.WriteLine("GameServer: " + path + " refused: " + e.Message);
                        text = Answer(s, null, e.Message);
                    }
                }
                return Results.Text(text, "application/json; charset=utf-8");
            });

        /// <summary>The answer's JSON: the fields the client reads plus eof, error, maintenance, version.</summary>
        static string Answer(ServerState s, object body, string error)
        {
            var o = body == null ? new JsonObject() : JsonSerializer.SerializeToNode(body, Options).AsObject();
            o["eof"] = true;
            o["error"] = error;
            o["maintenance"] = Maintenance;
            o["version"] = Version;
            o["serverDateTime"] = ServerState.Stamp(s.Now);
            return o.ToJsonString(Options);
        }

        /// <summary>A seed row as the client sees it: server-only keys ('_...') left out, the given fields set.</summary>
        public static JsonObject Pub(JsonNode row, params (string key, JsonNode value)[] set)
        {
            var o = new JsonObject();
            foreach (var p in row.AsObject().Where(p => !p.Key.StartsWith("_")))
                o[p.Key] = p.Value?.DeepClone();
            foreach (var (key, value) in set)
                o[key] = value;
            return o;
        }

        /// <summary>Bundles in the engine stand-in's format (UTF-8 text, one asset name a line).</summary>
        static void MapBundles(WebApplication app, ServerState s)
        {
            var unit = new Regex("^chara_(piece_|deckicon_)?([0-9]+)$");
            int units = s.Master("rare").AsArray().Count;
            app.MapGet("/AssetBundle/{name}", (string name) =>
            {
                var m = unit.Match(name);
                return m.Success && int.TryParse(m.Groups[2].Value, out var id) && id >= 1 && id <= units
                    ? Results.Text(name + "\n", "application/octet-stream")
                    : Results.NotFound();
            });
            app.MapGet("/Test/Android/{name}", (string name) =>
                s.Seed["bundles"][name] is JsonArray names
                    ? Results.Text(string.Join("\n", names.Select(n => (string)n)) + "\n", "application/octet-stream")
                    : Results.NotFound());
        }
    }
}
