// Stand-in for the vendor's online services that the program reads without signing in: the asset
// library (categories and queries per asset kind), the home page's templates, the fonts, the update
// check and the notices. An HTTP server on 127.0.0.1 that computes every answer from its content
// folder (see README):
//   GET  /categories/{code}                 the sub-folders of library/{code}
//   GET  /assets/{code}?keyword&contain&category&page&pagesize   a page of the kind's items
//   GET  /api/notification/api.json         the notices of notices.txt
//   GET  /webapis/appupdate/client-latest   the version of update/version.txt
//   GET|HEAD any other path                 the content file at that path, with its ETag
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;

namespace AssetServer
{
    public sealed class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string content;
        public string Address { get; }
        /// <summary>The paths and queries asked, in order.</summary>
        public readonly List<string> Asked = new List<string>();

        /// <summary>Starts serving the content folder on 127.0.0.1:port.</summary>
        public Server(int port, string contentFolder)
        {
            content = Path.GetFullPath(contentFolder);
            Address = $"http://127.0.0.1:{port}";
            listener.Prefixes.Add(Address + "/");
            listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "asset server" }.Start();
        }

        static int Main(string[] args)
        {
            string Arg(string name, string fallback)
            {
                var i = Array.IndexOf(args, name);
                return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
            }
            var folder = Arg("--content", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "content"));
            using (var server = new Server(int.Parse(Arg("--port", "8780")), folder))
            {
                Console.WriteLine($"[asset server] serving {server.content} at {server.Address}");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }

        public void Dispose() => listener.Close();

        void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                var path = Uri.UnescapeDataString(request.Url.AbsolutePath).TrimEnd('/');
                var query = request.QueryString;
                var host = "http://" + request.Url.Authority;
                var parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                Console.WriteLine($"[asset server] {request.HttpMethod} {request.Url.PathAndQuery}");
                lock (Asked) Asked.Add(request.HttpMethod + " " + request.Url.PathAndQuery);
                if (parts.Length == 2 && parts[0] == "categories")
                    Json(response, Kind(parts[1]) == null ? NotFound(parts[1]) : Ok(new { categories = Categories(parts[1]).Select((c, i) => new { id = (i + 1).ToString(), name = c }) }));
                else if (parts.Length == 2 && parts[0] == "assets")
                    Json(response, Kind(parts[1]) == null ? NotFound(parts[1]) : Ok(Query(host, parts[1], query["keyword"], query["contain"], query["category"], Number(query["page"], 1), Number(query["pagesize"], 20))));
                else if (path == "/api/notification/api.json")
                    Json(response, Notices(host));
                else if (path == "/webapis/appupdate/client-latest")
                    Json(response, Ok(Latest(host)));
                else
                    File(request, response, Path.Combine(content, path.TrimStart('/')));
            }
            catch (Exception e)
            {
                response.StatusCode = 500;
                Console.WriteLine("[asset server] " + e);
            }
            try { response.Close(); } catch (Exception) { }
        }

        static int Number(string value, int fallback) => int.TryParse(value, out var n) && n > 0 ? n : fallback;

        static object Ok(object data) => new { code = "ok", msg = "", data };

        static object NotFound(string code) => new { code = "not_found", msg = "no asset kind " + code };

        static void Json(HttpListenerResponse response, object answer)
        {
            if (answer.GetType().GetProperty("code")?.GetValue(answer) as string == "not_found") response.StatusCode = 404;
            var body = Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(answer));
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        /// <summary>A content file with its ETag (the MD5 of its bytes and its extension); 404 when there is none.</summary>
        void File(HttpListenerRequest request, HttpListenerResponse response, string file)
        {
            file = Path.GetFullPath(file);
            if (!file.StartsWith(content + Path.DirectorySeparatorChar) || !System.IO.File.Exists(file))
            {
                response.StatusCode = 404;
                return;
            }
            var bytes = System.IO.File.ReadAllBytes(file);
            response.AddHeader("ETag", "\"" + Md5(bytes) + Path.GetExtension(file) + "\"");
            response.ContentLength64 = bytes.Length;
            if (request.HttpMethod != "HEAD") response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        static string Md5(byte[] bytes)
        {
            using (var md5 = MD5.Create()) return string.Concat(md5.ComputeHash(bytes).Select(b => b.ToString("x2")));
        }

        string Kind(string code)
        {
            var folder = Path.Combine(content, "library", code);
            return Directory.Exists(folder) ? folder : null;
        }

        /// <summary>The kind's categories: its sub-folders, in name order; a category's id is its place, from 1.</summary>
        List<string> Categories(string code) =>
            Directory.GetDirectories(Kind(code)).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToList();

        /// <summary>
        /// An item is a file of a category folder, but a thumbnail (name.thumb.png) or a preview (name.preview.mp4). Its name is the file's name without
        /// the extension and the tags "[vipN]" (its vip level) and "[commercial]".
        /// </summary>
        sealed class Item
        {
            public string File, Category, Name;
            public int Vip;
            public bool Commercial;
        }

        List<Item> Items(string code)
        {
            var items = new List<Item>();
            foreach (var category in Categories(code))
                foreach (var file in Directory.GetFiles(Path.Combine(Kind(code), category)).OrderBy(f => f, StringComparer.Ordinal))
                {
                    if (file.EndsWith(".thumb.png") || file.EndsWith(".preview.mp4")) continue;
                    var name = Path.GetFileNameWithoutExtension(file);
                    var vip = Regex.Match(name, @"\[vip(\d+)\]");
                    items.Add(new Item
                    {
                        File = file,
                        Category = category,
                        Vip = vip.Success ? int.Parse(vip.Groups[1].Value) : 0,
                        Commercial = name.Contains("[commercial]"),
                        Name = Regex.Replace(name, @"\[[^\]]*\]", "").Trim(),
                    });
                }
            return items;
        }

        /// <summary>
        /// The page of the kind's items that match: keyword is one of an item's words (its whole name, the parts of its
        /// name between spaces, '-' and '_', its category's name), contain a part of its name (any case), category a
        /// category's id; total counts every match.
        /// </summary>
        object Query(string host, string code, string keyword, string contain, string category, int page, int pagesize)
        {
            var categories = Categories(code);
            var all = Items(code);
            var matches = all.Where(item =>
                (string.IsNullOrEmpty(keyword) || item.Name.Split(' ', '-', '_').Concat(new[] { item.Name, item.Category }).Contains(keyword, StringComparer.OrdinalIgnoreCase))
                && (string.IsNullOrEmpty(contain) || item.Name.IndexOf(contain, StringComparison.OrdinalIgnoreCase) >= 0)
                && (string.IsNullOrEmpty(category) || (categories.IndexOf(item.Category) + 1).ToString() == category)).ToList();
            return new
            {
                total = matches.Count,
                list = matches.Skip((page - 1) * pagesize).Take(pagesize).Select(item =>
                {
                    var thumb = Path.ChangeExtension(item.File, ".thumb.png");
                    var preview = Path.ChangeExtension(item.File, ".preview.mp4");
                    var image = new[] { ".png", ".jpg" }.Contains(Path.GetExtension(item.File).ToLowerInvariant());
                    return new
                    {
                        id = all.IndexOf(item) + 1,
                        name = item.Name,
                        url = Url(host, item.File),
                        // an image is its own thumbnail, at an address of its own: the program takes an item whose
                        // address is being fetched (as its thumbnail) for one being downloaded
                        thumbnail = System.IO.File.Exists(thumb) ? Url(host, thumb) : image ? Url(host, item.File) + "?thumbnail" : null,
                        md5 = Md5(System.IO.File.ReadAllBytes(item.File)),
                        vip = item.Vip,
                        commercial = item.Commercial ? "Y" : "N",
                        profile = new { format = Path.GetExtension(item.File).TrimStart('.').ToLowerInvariant(), preview = System.IO.File.Exists(preview) ? Url(host, preview) : null },
                    };
                }).ToList(),
            };
        }

        string Url(string host, string file) =>
            host + "/" + string.Join("/", file.Substring(content.Length + 1).Split(Path.DirectorySeparatorChar).Select(Uri.EscapeDataString));

        /// <summary>
        /// The notices of notices.txt, one a line: id, the apps it is for (comma-separated), its first and last day
        /// (yyyy-MM-dd), the window's width x height, and its page (a content file).
        /// </summary>
        object Notices(string host)
        {
            var file = Path.Combine(content, "notices.txt");
            if (!System.IO.File.Exists(file)) return new object[0];
            long Day(string day) => new DateTimeOffset(DateTime.ParseExact(day, "yyyy-MM-dd", CultureInfo.InvariantCulture), TimeSpan.Zero).ToUnixTimeMilliseconds();
            return System.IO.File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#"))
                .Select(l => l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).Select(f => new
                {
                    id = f[0],
                    app = f[1].Split(','),
                    start = Day(f[2]),
                    expire = Day(f[3]) + 86400000 - 1,
                    width = int.Parse(f[4].Split('x')[0]),
                    height = int.Parse(f[4].Split('x')[1]),
                    htmlUrl = Url(host, Path.Combine(content, f[5])),
                    acknowledge = false,
                    skip = false,
                }).ToList();
        }

        /// <summary>
        /// The latest version: the first line of update/version.txt; its release notes update/notes.html, its installer
        /// the other file of update/.
        /// </summary>
        object Latest(string host)
        {
            var folder = Path.Combine(content, "update");
            var installer = Directory.GetFiles(folder).FirstOrDefault(f => !new[] { "version.txt", "notes.html" }.Contains(Path.GetFileName(f)));
            return new
            {
                CurrentVersionNumber = System.IO.File.ReadAllLines(Path.Combine(folder, "version.txt"))[0].Trim(),
                FileURL = installer == null ? "" : Url(host, installer),
                Size = installer == null ? 0 : new FileInfo(installer).Length,
                DescriptionURL = Url(host, Path.Combine(folder, "notes.html")),
                IsForceUpdate = false,
            };
        }
    }
}
