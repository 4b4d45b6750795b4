// Stand-in for the game's backend server. Listens on 127.0.0.1 (port from --port, default 8080, the port in the
// game's ChordsServerConfig.xml and content_server_url) and answers the paths the game's client uses:
//   POST /discovery          -> urlService of this server
//   POST /svc/login          -> a new session id (and any queued refund notifications)
//   POST /svc/time           -> the server's clock, UTC (and any queued refund notifications)
//   POST /svc/pushEvent      -> logs the analytics events
//   POST /svc/validate       -> refuses every receipt (the store stand-in never pays)
//   POST /svc/markConsumed   -> consumes a refund by refundId (a transactionId is never validated, so it is refused)
//   GET  /<path>             -> a file of the content folder (--content, default ./content): manifest_version.json,
//                               manifest_vN.json, files/...
// Refunds are queued from the file refunds.json in the content folder: a JSON array of
// {"refundId": 1, "type": "CC_HC", "amount": 50}; each is notified until the game consumes it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

public static class Program
{
    static string sContent;
    static readonly HashSet<int> sConsumed = new HashSet<int>();
    static readonly HashSet<string> sSessions = new HashSet<string>();

    public static int Main(string[] args)
    {
        int port = 8080;
        sContent = Path.GetFullPath("content");
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--port") port = int.Parse(args[++i]);
            else if (args[i] == "--content") sContent = Path.GetFullPath(args[++i]);
        }
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + "/ content " + sContent);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            try
            {
                Handle(context, port);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
                context.Response.StatusCode = 500;
                context.Response.Close();
            }
        }
    }

    static void Handle(HttpListenerContext context, int port)
    {
        string path = context.Request.Url.AbsolutePath;
        if (context.Request.HttpMethod == "GET")
        {
            ServeFile(context, path);
            return;
        }
        string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
        JsonObject request = (JsonNode.Parse(body.Length > 0 ? body : "{}") as JsonObject) ?? new JsonObject();
        JsonObject reply = new JsonObject { ["status"] = 0, ["error"] = "" };
        switch (path)
        {
            case "/discovery":
                reply["urlService"] = "http://127.0.0.1:" + port + "/svc";
                break;
            case "/svc/login":
                string session = Guid.NewGuid().ToString("N");
                sSessions.Add(session);
                reply["sessionId"] = session;
                reply["notifications"] = Refunds();
                Console.WriteLine("login " + (string)request["playerId"] + " -> session " + session);
                break;
            case "/svc/time":
                if (!Known(request, reply)) break;
                reply["time"] = DateTime.UtcNow.ToString("o");
                reply["notifications"] = Refunds();
                break;
            case "/svc/pushEvent":
                if (!Known(request, reply)) break;
                Console.WriteLine("analytics " + request["events"]?.ToJsonString());
                break;
            case "/svc/validate":
                reply["status"] = 1001;
                reply["error"] = "receipt refused";
                Console.WriteLine("validate: refused");
                break;
            case "/svc/markConsumed":
                if (!Known(request, reply)) break;
                if (request["refundId"] != null)
                {
                    int id = (int)request["refundId"];
                    sConsumed.Add(id);
                    Console.WriteLine("refund " + id + " consumed");
                }
                else
                {
                    reply["status"] = 1002;
                    reply["error"] = "unknown transaction";
                }
                break;
            default:
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
        }
        Write(context, "application/json", Encoding.UTF8.GetBytes(reply.ToJsonString()));
    }

    static bool Known(JsonObject request, JsonObject reply)
    {
        if (request["sessionId"] != null && sSessions.Contains((string)request["sessionId"]))
        {
            return true;
        }
        reply["status"] = 401;
        reply["error"] = "unknown session";
        return false;
    }

    static JsonArray Refunds()
    {
        JsonArray list = new JsonArray();
        string file = Path.Combine(sContent, "refunds.json");
        if (!File.Exists(file))
        {
            return list;
        }
        foreach (JsonNode entry in JsonNode.Parse(File.ReadAllText(file)).AsArray())
        {
            int id = (int)entry["refundId"];
            if (sConsumed.Contains(id)) continue;
            list.Add(new JsonObject
            {
                ["notification"] = "refund",
                ["show"] = true,
                ["refundId"] = id,
                ["type"] = (string)entry["type"],
                ["amount"] = (int)entry["amount"]
            });
        }
        return list;
    }

    static void ServeFile(HttpListenerContext context, string path)
    {
        string file = Path.GetFullPath(Path.Combine(sContent, Uri.UnescapeDataString(path).TrimStart('/')));
        if (!file.StartsWith(sContent) || !File.Exists(file))
        {
            Console.WriteLine("GET " + path + " -> 404");
            context.Response.StatusCode = 404;
            context.Response.Close();
            return;
        }
        Console.WriteLine("GET " + path);
        Write(context, "application/octet-stream", File.ReadAllBytes(file));
    }

    static void Write(HttpListenerContext context, string type, byte[] data)
    {
        context.Response.ContentType = type;
        context.Response.ContentLength64 = data.Length;
        context.Response.OutputStream.Write(data, 0, data.Length);
        context.Response.Close();
    }
}
