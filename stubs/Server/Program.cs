// Stand-in for the game's servers (telemetry, text, players/sessions/turns, smoke tests, build push, S3 objects).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

/// <summary>
/// A minimal HTTP/1.1 server on 127.0.0.1 (one request per connection, then Connection: close). Request lines may
/// carry an absolute URI, as a client going through HTTP_PROXY sends them; such requests reach the same handlers.
/// </summary>
public class Server
{
    private class Request
    {
        public string m_method, m_target, m_path, m_query;
        public Dictionary<string, string> m_headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] m_body = new byte[0];
    }

    private class Response
    {
        public int m_status = 200;
        public string m_contentType = "text/plain; charset=utf-8";
        public byte[] m_body = new byte[0];
        public List<string> m_headers = new List<string>();
        public string m_note = string.Empty;
    }

    private static readonly JsonSerializerOptions k_json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    private readonly string m_dataDir;
    private readonly object m_lock = new object();
    private int m_lastPlayer = 0;
    private int m_lastGame = 0;
    private readonly Dictionary<int, List<string>> m_turns = new Dictionary<int, List<string>>();   // game -> JSON rows [i, player, "body"]
    private int m_builds = 0;

    public static void Main(string[] args)
    {
        int port = 8080;
        string data = "server-data";
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            else if (args[i] == "--data") data = args[i + 1];
            else { Console.Error.WriteLine("usage: Server [--port N] [--data DIR]"); return; }
        }
        new Server(Path.GetFullPath(data)).Run(port);
    }

    public Server(string dataDir)
    {
        m_dataDir = dataDir;
        Directory.CreateDirectory(Path.Combine(m_dataDir, "smoketests"));
        Directory.CreateDirectory(Path.Combine(m_dataDir, "s3"));
    }

    public void Run(int port)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("Server stand-in on http://127.0.0.1:" + port + "/ (data: " + m_dataDir + ")");
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            Task.Run(() => Serve(client));
        }
    }

    private void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            try
            {
                client.ReceiveTimeout = 10000;
                Request req = ReadRequest(stream);
                if (req == null) return;
                Response res;
                lock (m_lock)
                {
                    try { res = Handle(req); }
                    catch (Exception e) { res = Text(500, e.Message, "error: " + e.GetType().Name + ": " + e.Message); }
                    Console.WriteLine(req.m_method + " " + req.m_target + " -> " + res.m_status + " " + res.m_note);
                }
                bool noBody = req.m_method == "HEAD" || res.m_status == 304;
                StringBuilder head = new StringBuilder("HTTP/1.1 " + res.m_status + " " + Reason(res.m_status) + "\r\n");
                if (res.m_status != 304) head.Append("Content-Type: " + res.m_contentType + "\r\nContent-Length: " + res.m_body.Length + "\r\n");
                foreach (string h in res.m_headers) head.Append(h + "\r\n");
                head.Append("Connection: close\r\n\r\n");
                byte[] headBytes = Encoding.ASCII.GetBytes(head.ToString());
                stream.Write(headBytes, 0, headBytes.Length);
                if (!noBody) stream.Write(res.m_body, 0, res.m_body.Length);
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is FormatException)
            {
                Console.WriteLine("(connection dropped: " + e.Message + ")");
            }
        }
    }

    private static Request ReadRequest(NetworkStream stream)
    {
        string line = ReadLine(stream);
        if (line == null) return null;
        string[] first = line.Split(' ');
        if (first.Length < 2) throw new FormatException("bad request line: " + line);
        Request req = new Request { m_method = first[0].ToUpperInvariant(), m_target = first[1] };
        while (!string.IsNullOrEmpty(line = ReadLine(stream)))
        {
            int colon = line.IndexOf(':');
            // A repeated header keeps only its last value here, whereas HTTP reads repeated fields
            // as one comma-separated list.
            if (colon > 0) req.m_headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
        }
        // Proxy form "http://host:port/path?q": keep only the path and query.
        string target = req.m_target;
        int scheme = target.IndexOf("://", StringComparison.Ordinal);
        if (scheme > 0 && scheme < 8)
        {
            int slash = target.IndexOf('/', scheme + 3);
            target = slash < 0 ? "/" : target.Substring(slash);
        }
        int q = target.IndexOf('?');
        req.m_path = q < 0 ? target : target.Substring(0, q);
        req.m_query = q < 0 ? string.Empty : target.Substring(q + 1);

        string value;
        if (req.m_headers.TryGetValue("Expect", out value) && value.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
        {
            byte[] cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
            stream.Write(cont, 0, cont.Length);
        }
        MemoryStream body = new MemoryStream();
        if (req.m_headers.TryGetValue("Transfer-Encoding", out value) && value.Contains("chunked", StringComparison.OrdinalIgnoreCase))
        {
            int size;
            while ((size = Convert.ToInt32((ReadLine(stream) ?? "0").Split(';')[0].Trim(), 16)) > 0)
            {
                Copy(stream, body, size);
                ReadLine(stream);
            }
            while (!string.IsNullOrEmpty(ReadLine(stream))) { }
        }
        else if (req.m_headers.TryGetValue("Content-Length", out value))
        {
            Copy(stream, body, int.Parse(value));
        }
        req.m_body = body.ToArray();
        return req;
    }

    // One CRLF-ended line as UTF-8; null at the end of the stream.
    private static string ReadLine(NetworkStream stream)
    {
        List<byte> bytes = new List<byte>();
        int b;
        while ((b = stream.ReadByte()) >= 0 && b != '\n') if (b != '\r') bytes.Add((byte)b);
        return b < 0 && bytes.Count == 0 ? null : Encoding.UTF8.GetString(bytes.ToArray());
    }

    private static void Copy(Stream from, Stream to, int count)
    {
        byte[] buffer = new byte[8192];
        while (count > 0)
        {
            int read = from.Read(buffer, 0, Math.Min(buffer.Length, count));
            if (read <= 0) throw new IOException("connection closed in the body");
            to.Write(buffer, 0, read);
            count -= read;
        }
    }

    private Response Handle(Request req)
    {
        string[] seg = req.m_path.Trim('/').Split('/', StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < seg.Length; i++) seg[i] = Uri.UnescapeDataString(seg[i]);
        bool get = req.m_method == "GET" || req.m_method == "HEAD";
        bool post = req.m_method == "POST";

        if (seg.Length == 1 && seg[0] == "quick_dump.php" && post) return Telemetry(req);
        if (seg.Length == 1 && seg[0] == "quick_dump.php" && get)
        {
            string log = Path.Combine(m_dataDir, "telemetry.log");
            string text = File.Exists(log) ? File.ReadAllText(log) : string.Empty;
            return Text(200, text, "listed " + text.Split('\n', StringSplitOptions.RemoveEmptyEntries).Length + " telemetry records");
        }
        if (seg.Length == 1 && seg[0] == "text" && get) return LocalizationText();
        if (seg.Length == 1 && seg[0] == "players" && post)
        {
            m_lastPlayer++;
            return Json(200, Root(m_lastPlayer.ToString()), "new player " + m_lastPlayer);
        }
        if (seg.Length == 1 && seg[0] == "sessions" && post)
        {
            m_lastGame++;
            m_turns[m_lastGame] = new List<string>();
            return Json(200, Root(m_lastGame.ToString()), "new game " + m_lastGame + " for idplayers=" + QueryValue(req.m_query, "idplayers"));
        }
        if (seg.Length == 4 && seg[0] == "games" && seg[2] == "turns" && (get || post)) return Turns(req, seg[1], seg[3], post);
        if (seg.Length >= 1 && seg.Length <= 2 && seg[0] == "smoketests") return SmokeTests(req, seg.Length == 2 ? seg[1] : null, get, post);
        if (seg.Length >= 1 && seg[seg.Length - 1] == "buildWithParameters")
        {
            m_builds++;
            string line = DateTime.UtcNow.ToString("o") + "\t" + req.m_method + " " + req.m_path + "?" + req.m_query;
            File.AppendAllText(Path.Combine(m_dataDir, "builds.log"), line + "\n");
            Response res = Text(201, string.Empty, "build #" + m_builds + " queued, P4_CL=" + QueryValue(req.m_query, "P4_CL"));
            res.m_headers.Add("Location: /queue/item/" + m_builds + "/");
            return res;
        }
        // Only object reads are served: a GET naming a bucket alone, which S3 answers with a
        // listing of its keys, falls through to the 404 below.
        if (seg.Length >= 2 && get) return S3Object(req, seg);
        return Text(404, "Not found", "unknown route");
    }

    private Response Telemetry(Request req)
    {
        // The client escapes the JSON into the query, so everything after "data=" is the record.
        string query = req.m_query;
        int at = query.StartsWith("data=") ? 0 : query.IndexOf("&data=");
        if (at < 0) return Text(400, "missing data", "telemetry without data=");
        string record = Uri.UnescapeDataString(query.Substring(at + (at == 0 ? 5 : 6)));
        string before = at == 0 ? string.Empty : query.Substring(0, at);
        string line = DateTime.UtcNow.ToString("o") + "\tsession_hash=" + QueryValue(before, "session_hash") + "\tdevice_type=" + QueryValue(before, "device_type") + "\t" + record.Replace("\n", " ");
        File.AppendAllText(Path.Combine(m_dataDir, "telemetry.log"), line + "\n");
        return Text(200, "OK", "telemetry kept: " + record);
    }

    private Response LocalizationText()
    {
        string file = Path.Combine(m_dataDir, "text.json");
        if (!File.Exists(file)) file = Path.Combine(AppContext.BaseDirectory, "text.json");
        if (!File.Exists(file)) return Text(404, "no text.json", "no text.json in the data folder or beside the program");
        return new Response { m_contentType = "application/json; charset=utf-8", m_body = File.ReadAllBytes(file), m_note = "served " + file };
    }

    private Response Turns(Request req, string gameText, string playerText, bool post)
    {
        int game, player;
        if (!int.TryParse(gameText, out game) || !int.TryParse(playerText, out player)) return Text(400, "bad ids", "ids are not numbers");
        List<string> rows;
        if (!m_turns.TryGetValue(game, out rows)) return Text(404, "no such game", "no game " + game);
        if (post)
        {
            string body = Encoding.UTF8.GetString(req.m_body);
            rows.Add("[" + rows.Count + "," + player + "," + JsonSerializer.Serialize(body, k_json) + "]");
            return Json(200, Root((rows.Count - 1).ToString()), "game " + game + ": turn " + (rows.Count - 1) + " from player " + player + " stored (" + body.Length + " chars)");
        }
        return Json(200, "{\"__root__\":[" + string.Join(",", rows) + "]}", "game " + game + ": " + rows.Count + " turns sent to player " + player);
    }

    private Response SmokeTests(Request req, string name, bool get, bool post)
    {
        string dir = Path.Combine(m_dataDir, "smoketests");
        if (name == null && get)
        {
            List<string> names = new List<string>();
            foreach (string f in Directory.GetFiles(dir, "*.json")) names.Add(Path.GetFileNameWithoutExtension(f));
            names.Sort(StringComparer.Ordinal);
            return Json(200, "{\"__root__\":" + JsonSerializer.Serialize(names, k_json) + "}", names.Count + " smoke tests listed");
        }
        if (name == null || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.StartsWith(".")) return Text(400, "bad test name", "bad smoke test name");
        string file = Path.Combine(dir, name + ".json");
        if (get)
        {
            if (!File.Exists(file)) return Text(404, "no such smoke test", "no smoke test " + name);
            return new Response { m_contentType = "application/json", m_body = File.ReadAllBytes(file), m_note = "sent smoke test " + name };
        }
        if (!post) return Text(405, "method not allowed", "smoke tests take GET and POST");
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(req.m_body))
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new JsonException("not an object");
        }
        catch (JsonException)
        {
            return Text(400, "body is not a JSON object", "smoke test " + name + " refused: body is not a JSON object (" + req.m_body.Length + " bytes)");
        }
        File.WriteAllBytes(file, req.m_body);
        return Text(200, "OK", "stored smoke test " + name + " (" + req.m_body.Length + " bytes)");
    }

    private Response S3Object(Request req, string[] seg)
    {
        // Path-style S3: /{bucket}/{key...}. Signature headers are not checked.
        string bucket = seg[0];
        // Empty segments were dropped and outer slashes trimmed, so keys such as "a//b" or "a/"
        // reach the same file as "a/b" or "a", although S3 keeps them as distinct keys.
        string key = string.Join("/", seg, 1, seg.Length - 1);
        string root = Path.Combine(m_dataDir, "s3");
        string file = Path.GetFullPath(Path.Combine(root, bucket, key));
        bool exists = file.StartsWith(root + Path.DirectorySeparatorChar) && File.Exists(file);
        if (!exists)
        {
            string code = Directory.Exists(Path.Combine(root, bucket)) ? "NoSuchKey" : "NoSuchBucket";
            string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<Error><Code>" + code + "</Code><Message>The specified "
                + (code == "NoSuchKey" ? "key" : "bucket") + " does not exist.</Message><BucketName>" + WebUtility.HtmlEncode(bucket)
                + "</BucketName><Key>" + WebUtility.HtmlEncode(key) + "</Key><RequestId>stand-in</RequestId></Error>";
            return new Response { m_status = 404, m_contentType = "application/xml", m_body = Encoding.UTF8.GetBytes(xml), m_note = "S3 " + code + " " + bucket + "/" + key };
        }
        byte[] bytes = File.ReadAllBytes(file);
        string etag = "\"" + Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant() + "\"";
        Response res = new Response { m_contentType = "application/octet-stream", m_body = bytes };
        res.m_headers.Add("ETag: " + etag);
        res.m_headers.Add("Last-Modified: " + File.GetLastWriteTimeUtc(file).ToString("R"));
        string match;
        if (req.m_headers.TryGetValue("If-None-Match", out match))
        {
            foreach (string m in match.Split(','))
            {
                string tag = m.Trim();
                if (tag.StartsWith("W/")) tag = tag.Substring(2);
                if (tag == "*" || tag.Trim('"') == etag.Trim('"'))
                {
                    res.m_status = 304;
                    res.m_body = new byte[0];
                    res.m_note = "S3 " + bucket + "/" + key + " not modified (" + etag + ")";
                    return res;
                }
            }
        }
        res.m_note = "S3 " + bucket + "/" + key + " sent, " + bytes.Length + " bytes, ETag " + etag;
        return res;
    }

    private static string QueryValue(string query, string name)
    {
        foreach (string pair in query.Split('&'))
            if (pair.StartsWith(name + "=")) return Uri.UnescapeDataString(pair.Substring(name.Length + 1));
        return string.Empty;
    }

    private static string Root(string id) => "{\"__root__\":[" + JsonSerializer.Serialize(id, k_json) + "]}";

    private static Response Json(int status, string json, string note) =>
        new Response { m_status = status, m_contentType = "application/json", m_body = Encoding.UTF8.GetBytes(json), m_note = note };

    private static Response Text(int status, string text, string note) =>
        new Response { m_status = status, m_body = Encoding.UTF8.GetBytes(text), m_note = note };

    private static string Reason(int status) => status switch
    {
        200 => "OK", 201 => "Created", 304 => "Not Modified", 400 => "Bad Request", 404 => "Not Found",
        405 => "Method Not Allowed", _ => "Internal Server Error"
    };
}
