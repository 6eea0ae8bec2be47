// Stand-in for the game's web server, which is not rebuilt: a plain HTTP server on 127.0.0.1 at a
// port it picks, keeping what it is sent in a folder. save/get answers the player's stored save (or
// nothing for a new player), save/update keeps a save whose version is newer than the stored one
// (an error answer otherwise), file/save keeps a posted rawImage and answers where it keeps it.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class GameServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    private readonly string folder;
    private readonly object gate = new object();

    public GameServer(string folder)
    {
        this.folder = folder;
        Directory.CreateDirectory(folder);
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint) probe.LocalEndpoint).Port;
        probe.Stop();
        Url = "http://127.0.0.1:" + port + "/";
        listener.Prefixes.Add(Url);
        listener.Start();
        Task.Run(Serve);
    }

    public string Url { get; }

    public void Dispose() => listener.Close();

    private async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            var answer = Answer(context.Request);
            var bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    private string Answer(HttpListenerRequest request)
    {
        var args = JObject.Parse(request.QueryString["request"] ?? "{}");
        var playerId = (string) args["playerId"];
        lock (gate)
        {
            switch (request.Url.AbsolutePath.Trim('/'))
            {
                case "save/get":
                    return File.Exists(SavePath(playerId)) ? File.ReadAllText(SavePath(playerId)) : "";
                case "save/update":
                    return Update(playerId, JObject.Parse(new StreamReader(request.InputStream).ReadToEnd()));
                case "file/save":
                    return SaveFile(playerId, request);
                default:
                    return JsonConvert.SerializeObject(new {error = "unknown request " + request.Url.AbsolutePath});
            }
        }
    }

    private string Update(string playerId, JObject body)
    {
        var version = (int) body["version"];
        var stored = File.Exists(SavePath(playerId)) ? (int) JObject.Parse(File.ReadAllText(SavePath(playerId)))["version"] : 0;
        if (version <= stored && !(bool) body["force"])
            return JsonConvert.SerializeObject(new {version = stored, error = "version " + version + " is not newer than " + stored});
        File.WriteAllText(SavePath(playerId), JsonConvert.SerializeObject(new {version, json = (string) body["json"]}));
        return JsonConvert.SerializeObject(new {version});
    }

    /// <summary>The payment service's grant of hints to a player: the stored save gains them.</summary>
    public void GrantHints(string playerId, int hints)
    {
        lock (gate)
        {
            var stored = JObject.Parse(File.ReadAllText(SavePath(playerId)));
            var save = JObject.Parse((string) stored["json"]);
            var version = (int) stored["version"] + 1;
            save["hints"] = (int) save["hints"] + hints;
            save["version"] = version;
            File.WriteAllText(SavePath(playerId), JsonConvert.SerializeObject(new {version, json = save.ToString(Formatting.None)}));
        }
    }

    private string SaveFile(string playerId, HttpListenerRequest request)
    {
        var body = new MemoryStream();
        request.InputStream.CopyTo(body);
        var image = MultipartField(body.ToArray(), request.ContentType, "rawImage");
        if (image == null) return JsonConvert.SerializeObject(new {error = "no rawImage"});
        Directory.CreateDirectory(Path.Combine(folder, "files"));
        var path = Path.Combine(folder, "files", playerId + "-" + DateTime.UtcNow.Ticks + ".png");
        File.WriteAllBytes(path, image);
        return JsonConvert.SerializeObject(new {json = Url + "files/" + Path.GetFileName(path)});
    }

    /// <summary>The bytes of the named field of a multipart/form-data body.</summary>
    private static byte[] MultipartField(byte[] body, string contentType, string name)
    {
        var boundary = contentType?.Split(';').Select(s => s.Trim()).FirstOrDefault(s => s.StartsWith("boundary="))?.Substring(9).Trim('"');
        if (boundary == null) return null;
        var text = Encoding.Latin1.GetString(body);
        foreach (var part in text.Split("--" + boundary))
        {
            var headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            if (headerEnd < 0 || !part.Substring(0, headerEnd).Contains("name=" + name) && !part.Substring(0, headerEnd).Contains("name=\"" + name + "\"")) continue;
            var content = part.Substring(headerEnd + 4);
            if (content.EndsWith("\r\n")) content = content.Substring(0, content.Length - 2);
            return Encoding.Latin1.GetBytes(content);
        }
        return null;
    }

    private string SavePath(string playerId) => Path.Combine(folder, playerId + ".json");
}
