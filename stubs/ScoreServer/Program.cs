// Stand-in for Doodle Defense's high-score web server (http://scores.example/, DBManagerAndroid.cs): users and
// scores kept in memory. The game reaches it as its HTTP proxy: http_proxy=http://127.0.0.1:PORT
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

if (args.Length < 1 || !int.TryParse(args[0], out int port) || port < 0 || port > 65535)
{
    Console.Error.WriteLine("usage: ScoreServer PORT");
    return 2;
}

TcpListener listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("ScoreServer listening on http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/");
ScoreServer.Server server = new ScoreServer.Server();
while (true)
{
    TcpClient client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => server.Serve(client));
}

namespace ScoreServer
{
    record User(int ID, string Name, string Hash, string Email, string DeviceID);

    record Score(int PlayerID, string Name, int Value, int Time, int TotalDamage, int AverageDPS, int LongestPath);

    class Server
    {
        readonly List<User> users = new List<User>();
        readonly Dictionary<string, List<Score>> levels = new Dictionary<string, List<Score>>();

        // One request per connection: "GET http://scores.example/path?query HTTP/1.1" (or "GET /path?query"), headers ignored.
        public void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    client.ReceiveTimeout = client.SendTimeout = 10000;
                    NetworkStream stream = client.GetStream();
                    StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                    string[] request = (reader.ReadLine() ?? "").Split(' ');
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }

                    string target = request.Length > 1 ? request[1] : "";
                    int scheme = target.IndexOf("://");
                    if (scheme >= 0)
                    {
                        int slash = target.IndexOf('/', scheme + 3);
                        target = slash < 0 ? "/" : target.Substring(slash);
                    }
                    int q = target.IndexOf('?');
                    string path = (q < 0 ? target : target.Substring(0, q)).ToLowerInvariant();
                    Dictionary<string, string> query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (string pair in q < 0 ? [] : target.Substring(q + 1).Split('&'))
                    {
                        int eq = pair.IndexOf('=');
                        query.TryAdd(Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq)), eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1)));
                    }

                    string body;
                    lock (users)
                    {
                        body = Answer(path, key => query.TryGetValue(key, out string value) ? value : "");
                    }
                    byte[] content = Encoding.UTF8.GetBytes(body ?? "Not found");
                    stream.Write(Encoding.ASCII.GetBytes((body == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") + "\r\nContent-Type: "
                        + (body != null && body.StartsWith('<') ? "text/xml" : "text/plain") + "; charset=utf-8\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n"));
                    stream.Write(content);
                }
                catch (IOException)
                {
                }
            }
        }

        // The five calls of DBManager; null = unknown path. Texts other than the parsed answers are short refusals (<= 50 chars).
        string Answer(string path, Func<string, string> get)
        {
            string name = get("username"), email = get("email"), password = get("password");
            email = email == "IGNORETHISPLEASE" ? "" : email;
            User user = users.Find(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase));
            bool free = name.Length > 0 && user == null && (email.Length == 0 || !users.Exists(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase)));

            switch (path)
            {
                case "/usermanagement/isuserunique.aspx":
                    return free ? "true" : "false";
                case "/usermanagement/createuser.aspx":
                    if (name.Length == 0 || password.Length == 0)
                    {
                        return "Username and password are required";
                    }
                    if (!free)
                    {
                        return user != null ? "Username is already taken" : "Email is already in use";
                    }
                    // The client sends its hash of the password here; it is what is stored.
                    users.Add(new User(users.Count + 1, name, password, email, get("deviceid")));
                    return users.Count.ToString();
                case "/usermanagement/loginuser.aspx":
                    // The client sends the raw password here.
                    return user != null && password.Length > 0 && Hash(password) == user.Hash ? user.ID.ToString() : "Invalid username or password";
                case "/highscoremanagement/postnewhighscore.aspx":
                    int.TryParse(get("playerid"), out int id);
                    user = users.Find(u => u.ID == id);
                    // As the client computes them: authentication = Hash(Hash(raw) + id), password = Hash(raw).
                    if (user == null || get("authentication") != Hash(user.Hash + user.ID) || (password.Length == 32 ? password : Hash(password)) != user.Hash)
                    {
                        return "Authentication failed";
                    }
                    string level = get("levelID");
                    if (level.Length == 0 || !int.TryParse(get("score"), out int value))
                    {
                        return "Invalid score";
                    }
                    if (!levels.TryGetValue(level, out List<Score> scores))
                    {
                        levels[level] = scores = new List<Score>();
                    }
                    Score best = scores.Find(s => s.PlayerID == id);
                    if (best != null && best.Value >= value)
                    {
                        return "false";
                    }
                    scores.Remove(best);
                    scores.Add(new Score(id, user.Name, value, Int(get("elapsedTime")), Int(get("totalDamage")), Int(get("averageDPS")), Int(get("longestPath"))));
                    return "true";
                case "/highscoremanagement/gethighscores.aspx":
                    IEnumerable<Score> page = levels.TryGetValue(get("level"), out scores) ? scores.OrderByDescending(s => s.Value) : [];
                    return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + new XElement("ArrayOfScoreData", page.Skip(Math.Max(0, Int(get("startIndex")))).Take(Math.Max(0, Int(get("amount"))))
                        .Select(s => new XElement("ScoreData", new XAttribute("NAME", s.Name), new XAttribute("SCORE", s.Value), new XElement("time", s.Time),
                            new XElement("totalDmg", s.TotalDamage), new XElement("averageDPS", s.AverageDPS), new XElement("longestPath", s.LongestPath)))).ToString(SaveOptions.DisableFormatting);
            }
            return null;
        }

        static int Int(string text)
        {
            int.TryParse(text, out int value);
            return value;
        }

        // The client's MiscHelper.CalculateMD5Hash (not MD5): the decimal codes of each char + 1, doubled to >= 32 chars, first 32.
        static string Hash(string input)
        {
            string hash = string.Concat(input.Select(c => c + 1));
            while (hash.Length > 0 && hash.Length < 32)
            {
                hash += hash;
            }
            return hash.Length == 0 ? input : hash.Substring(0, 32);
        }
    }
}
