// Stand-in for the two online dictionaries that the app asks, api.dict.cn (XML) and dict.qq.com
// (JSON): one small HTTP server on this machine, reached through the proxy setting. It looks the
// word up in its own words.json and writes that entry in each API's shape.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace DictServer
{
    public static class Server
    {
        private static readonly JsonObject Words = JsonNode.Parse(
            typeof(Server).Assembly.GetManifestResourceStream("words.json"),
            new JsonNodeOptions { PropertyNameCaseInsensitive = true }).AsObject();

        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]));
            Thread.Sleep(Timeout.Infinite);
        }

        // Answers on the port, for any host name, until the process ends.
        public static void Start(int port)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add($"http://+:{port}/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    string word = HttpUtility.ParseQueryString(context.Request.Url.Query)["q"] ?? "";
                    JsonNode entry = Words[word];
                    string path = context.Request.Url.AbsolutePath;
                    string body = path == "/ws.php" ? Basic(word, entry) : path == "/dict" ? QQ(word, entry) : null;
                    context.Response.StatusCode = body == null ? 404 : 200;
                    context.Response.ContentType = (path == "/ws.php" ? "text/xml" : "application/json") + "; charset=utf-8";
                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body ?? ""));
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        // <dict><key/><lang/><audio/><pron/><def/><sent><orig/><trans/></sent>…</dict>; an unknown
        // word gets key and lang only.
        private static string Basic(string word, JsonNode entry)
        {
            XElement dict = new XElement("dict", new XElement("key", word),
                new XElement("lang", word.Any(c => c > 127) ? "ce" : "ec"));
            if (entry != null)
            {
                dict.Add(new XElement("audio", (string)entry["audio"]), new XElement("pron", (string)entry["pron"]),
                    new XElement("def", string.Join("<br>", entry["des"].AsArray().Select(d => ((string)d["p"] + " " + (string)d["d"]).Trim()))));
                foreach (JsonNode s in entry["sen"].AsArray().SelectMany(sen => sen["s"].AsArray()))
                    dict.Add(new XElement("sent", new XElement("orig", (string)s["es"]), new XElement("trans", (string)s["cs"])));
            }
            return dict.ToString();
        }

        // {"lang":0,"local":[{"word","pho","des","sen","mor","syn","ph"}],"netdes":[{"word","des"}],
        // "baike":[{…}]}; an unknown word gets {"lang":0}.
        private static string QQ(string word, JsonNode entry)
        {
            JsonObject answer = new JsonObject { ["lang"] = 0 };
            if (entry != null)
            {
                JsonObject local = new JsonObject { ["word"] = word, ["pho"] = new JsonArray((string)entry["pron"]) };
                foreach (string part in new[] { "des", "sen", "mor", "syn", "ph" })
                    local[part] = entry[part].DeepClone();
                answer["local"] = new JsonArray(local);
                answer["netdes"] = new JsonArray(new JsonObject { ["word"] = word, ["des"] = entry["netdes"].DeepClone() });
                answer["baike"] = new JsonArray(entry["baike"].DeepClone());
            }
            return answer.ToJsonString();
        }
    }
}
