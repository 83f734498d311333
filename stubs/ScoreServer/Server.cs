// Stand-in for the game's PHP score server (apps/tagonline/*.php): the five pages that PhpFunctions calls.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace ScoreServer
{
    /// <summary>
    /// A small HTTP/1.1 server on 127.0.0.1. The game reaches it as its HTTP proxy, so a request names
    /// the PHP host in absolute form ("GET http://host/apps/tagonline/getscore.php HTTP/1.1"); origin
    /// form ("POST /getscore.php") works too. The page is the path's file name without ".php".
    /// Scores are kept per device id in a text file, one tab-separated line each:
    /// id, name, country, score, check digit, goals.
    /// </summary>
    public class Server
    {
        private class Entry
        {
            public string Id;
            public string Name;
            public string Country;
            public int Score;
            public int CheckDigit;
            public int Goals;
        }

        private readonly TcpListener listener;
        private readonly string version;
        private readonly string dataFile;
        private readonly List<Entry> entries = new List<Entry>();
        private readonly object sync = new object();

        private Server(int port, string version, string dataFile)
        {
            this.version = version;
            this.dataFile = dataFile;
            Load();
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        /// <summary>
        /// The port it listens on (the one chosen by the system when started with port 0).
        /// </summary>
        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// Starts listening on 127.0.0.1:port and answering in the background.
        /// </summary>
        public static Server Start(int port, string version, string dataFile)
        {
            var server = new Server(port, version, dataFile);
            server.listener.Start();
            Task.Run(server.AcceptLoop);
            return server;
        }

        public void Stop()
        {
            listener.Stop();
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    // Stopped.
                    return;
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var head = ReadHead(stream);
                    if (head == null)
                    {
                        return;
                    }
                    var lines = head.Split("\r\n");
                    var requestLine = lines[0].Split(' ');
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var line in lines.Skip(1))
                    {
                        var colon = line.IndexOf(':');
                        if (colon > 0)
                        {
                            headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                        }
                    }

                    var body = new byte[headers.TryGetValue("Content-Length", out var length) ? int.Parse(length) : 0];
                    var read = 0;
                    while (read < body.Length)
                    {
                        var n = stream.Read(body, read, body.Length - read);
                        if (n == 0)
                        {
                            break;
                        }
                        read += n;
                    }
                    headers.TryGetValue("Content-Type", out var contentType);
                    var form = ParseForm(body, contentType ?? "");

                    var target = requestLine[1];
                    var path = target.StartsWith("http://") || target.StartsWith("https://") ? new Uri(target).AbsolutePath : target.Split('?')[0];
                    var page = Path.GetFileNameWithoutExtension(path);

                    int status = 200;
                    string answer;
                    try
                    {
                        answer = Answer(page, form);
                        if (answer == null)
                        {
                            status = 404;
                            answer = "not found";
                        }
                    }
                    catch (Exception ex)
                    {
                        status = 400;
                        answer = "error: " + ex.Message;
                    }

                    Console.WriteLine("[ScoreServer] {0} {1} {2} -> {3} {4}", requestLine[0], page,
                        string.Join("&", form.Select(kv => kv.Key + "=" + kv.Value)), status, answer);

                    var content = Encoding.UTF8.GetBytes(answer);
                    var response = Encoding.ASCII.GetBytes(
                        "HTTP/1.1 " + status + (status == 200 ? " OK" : status == 404 ? " Not Found" : " Bad Request") + "\r\n" +
                        "Content-Type: text/plain; charset=utf-8\r\n" +
                        "Content-Length: " + content.Length + "\r\n" +
                        "Connection: close\r\n\r\n");
                    stream.Write(response, 0, response.Length);
                    stream.Write(content, 0, content.Length);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[ScoreServer] connection failed: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// The request line and headers, up to the blank line; null if the client sent nothing.
        /// </summary>
        private static string ReadHead(NetworkStream stream)
        {
            var bytes = new List<byte>();
            while (true)
            {
                var b = stream.ReadByte();
                if (b < 0)
                {
                    return bytes.Count == 0 ? null : Encoding.ASCII.GetString(bytes.ToArray());
                }
                bytes.Add((byte)b);
                var n = bytes.Count;
                if (n >= 4 && bytes[n - 4] == '\r' && bytes[n - 3] == '\n' && bytes[n - 2] == '\r' && bytes[n - 1] == '\n')
                {
                    return Encoding.ASCII.GetString(bytes.ToArray(), 0, n - 4);
                }
            }
        }

        /// <summary>
        /// Fields of an application/x-www-form-urlencoded or a multipart/form-data body.
        /// </summary>
        private static Dictionary<string, string> ParseForm(byte[] body, string contentType)
        {
            var form = new Dictionary<string, string>();
            var text = Encoding.UTF8.GetString(body);
            var boundaryAt = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && boundaryAt >= 0)
            {
                var boundary = "--" + contentType.Substring(boundaryAt + "boundary=".Length).Trim('"');
                foreach (var part in text.Split(boundary))
                {
                    var split = part.IndexOf("\r\n\r\n");
                    var nameAt = part.IndexOf(" name=");
                    if (split < 0 || nameAt < 0 || nameAt > split)
                    {
                        continue;
                    }
                    // name="x" or name=x (HttpClient leaves plain names unquoted).
                    var name = part.Substring(nameAt + " name=".Length, split - nameAt - " name=".Length).Split(';', '\r')[0].Trim('"');
                    var value = part.Substring(split + 4);
                    form[name] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
                }
                return form;
            }
            foreach (var pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = pair.IndexOf('=');
                var name = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                form[name] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }

        /// <summary>
        /// The page's answer, in the formats that PhpFunctions parses; null for an unknown page.
        /// </summary>
        private string Answer(string page, Dictionary<string, string> form)
        {
            lock (sync)
            {
                switch (page)
                {
                    case "version_android":
                        return "version:" + version;

                    case "getscore":
                    {
                        var entry = Find(form["ID"]);
                        return entry == null ? "score:0:0" : "score:" + entry.Score + ":" + entry.CheckDigit;
                    }

                    case "setscore":
                    {
                        // Score is the player's new total and CheckDigit its digit, both stored as sent.
                        // Shooter is 1 when the player shot this match's winning gem: it adds a goal.
                        var entry = Find(form["ID"]);
                        if (entry == null)
                        {
                            entry = new Entry { Id = Clean(form["ID"]) };
                            entries.Add(entry);
                        }
                        entry.Name = Clean(form["PName"]);
                        entry.Country = Clean(form["Country"]);
                        entry.Score = int.Parse(form["Score"]);
                        entry.CheckDigit = int.Parse(form["CheckDigit"]);
                        entry.Goals += form["Shooter"] == "1" ? 1 : 0;
                        Save();
                        return "ok";
                    }

                    case "showranking":
                    {
                        // Records from startNo to endNo (both included, from 0) by score, highest first;
                        // each is region:rank:name:score:goals: (the sixth field empty) and ends with '#'.
                        var start = int.Parse(form["startNo"]);
                        var end = int.Parse(form["endNo"]);
                        var sb = new StringBuilder();
                        var ranked = entries.OrderByDescending(x => x.Score).ToList();
                        for (int i = start; i <= end && i < ranked.Count; i++)
                        {
                            var e = ranked[i];
                            sb.Append(e.Country + ":" + (i + 1) + ":" + e.Name + ":" + e.Score + ":" + e.Goals + ":#");
                        }
                        return sb.ToString();
                    }

                    case "ismyrank2":
                    {
                        // rank:score:goals; the rank is 1 plus the number of higher scores. Empty when unknown.
                        var entry = Find(form["myID"]);
                        if (entry == null)
                        {
                            return "";
                        }
                        var rank = 1 + entries.Count(x => x.Score > entry.Score);
                        return rank + ":" + entry.Score + ":" + entry.Goals;
                    }

                    default:
                        return null;
                }
            }
        }

        private Entry Find(string id)
        {
            return entries.FirstOrDefault(x => x.Id == Clean(id));
        }

        /// <summary>
        /// Keeps a value from breaking a data line or an answer's fields.
        /// </summary>
        private static string Clean(string value)
        {
            var sb = new StringBuilder(value);
            foreach (var c in "\t\r\n:#")
            {
                sb.Replace(c, '_');
            }
            return sb.ToString();
        }

        private void Load()
        {
            if (!File.Exists(dataFile))
            {
                return;
            }
            foreach (var line in File.ReadAllLines(dataFile))
            {
                var f = line.Split('\t');
                if (f.Length == 6)
                {
                    entries.Add(new Entry
                    {
                        Id = f[0], Name = f[1], Country = f[2],
                        Score = int.Parse(f[3]), CheckDigit = int.Parse(f[4]), Goals = int.Parse(f[5]),
                    });
                }
            }
        }

        private void Save()
        {
            File.WriteAllLines(dataFile, entries.Select(e =>
                string.Join("\t", e.Id, e.Name, e.Country, e.Score, e.CheckDigit, e.Goals)));
        }
    }
}
