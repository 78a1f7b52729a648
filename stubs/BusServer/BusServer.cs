// Stand-in for the two bus-data web services that the app calls: QueryMobileBusNo.php (where the buses
// of a route stand) and QueryMobileStation.php (how far the nearest bus is from a stop). It is not the
// services' code: it answers from the routes file (src/data/bus.txt) and its own bus positions file (a
// line a bus: mbusID, direction 0 or 1, the mStationID where it stands), whatever host the request names.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace BusServer
{
    public sealed class BusServer : IDisposable
    {
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private readonly HttpListener listener = new HttpListener();
        // mbusID: each direction's stops in order, as (mStationID, stationName)
        private readonly Dictionary<string, List<KeyValuePair<string, string>>[]> routes = new Dictionary<string, List<KeyValuePair<string, string>>[]>();
        private readonly List<string[]> buses;

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            string routesFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "bus.txt");
            string busesFile = args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "buses.txt");
            using (Start(port, routesFile, busesFile))
            {
                Console.WriteLine("bus-data stand-in on port {0}", port);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public static BusServer Start(int port, string routesFile, string busesFile)
        {
            BusServer server = new BusServer(routesFile, busesFile);
            server.listener.Prefixes.Add(string.Format("http://+:{0}/", port));
            server.listener.Start();
            Task.Run(server.Serve);
            return server;
        }

        private BusServer(string routesFile, string busesFile)
        {
            foreach (JsonElement route in JsonDocument.Parse(File.ReadAllText(routesFile)).RootElement.EnumerateArray())
            {
                routes[route.GetProperty("mbusID").GetString()] = new[] { "busStation1", "busStation2" }
                    .Select(list => route.GetProperty(list).EnumerateArray()
                        .Select(s => new KeyValuePair<string, string>(s.GetProperty("mStationID").GetString(), s.GetProperty("stationName").GetString())).ToList())
                    .ToArray();
            }
            buses = File.ReadAllLines(busesFile).Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(b => b.Length == 3).ToList();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                HttpListenerRequest request = context.Request;
                string path = request.Url.AbsolutePath, asked, answer;
                if (path == "/mLab/khbus/QueryMobileBusNo.php")
                {
                    Dictionary<string, string> form = Form(request);
                    asked = string.Join("&", form.Select(f => f.Key + "=" + f.Value));
                    answer = BusNo(form.GetValueOrDefault("pathId"));
                }
                else if (path == "/mLab/khbus/QueryMobileStation.php")
                {
                    NameValueCollection query = request.QueryString;
                    asked = request.Url.Query;
                    answer = Station(query["stopId"], query["pathId"], query["$direction"]);
                }
                else
                {
                    asked = "";
                    answer = null;
                    context.Response.StatusCode = 404;
                }
                Console.WriteLine("{0} {1} -> {2}", path, asked, answer ?? "404");
                byte[] body = Encoding.UTF8.GetBytes(answer ?? "");
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        /// <summary>The multipart form as the app sends it: boundary from Content-Type, parts by name="...".</summary>
        private static Dictionary<string, string> Form(HttpListenerRequest request)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            string boundary = "--" + request.ContentType.Split("boundary=")[1];
            foreach (string part in body.Split(boundary))
            {
                int name = part.IndexOf("name=\"", StringComparison.Ordinal), value = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (name < 0 || value < 0) continue;
                form[part.Substring(name + 6, part.IndexOf('"', name + 6) - name - 6)] = part.Substring(value + 4).TrimEnd('\r', '\n');
            }
            return form;
        }

        /// <summary>The names of the stops where the route's buses stand, for each direction.</summary>
        private string BusNo(string pathId)
        {
            List<string>[] standing = { new List<string>(), new List<string>() };
            List<KeyValuePair<string, string>>[] route;
            if (pathId != null && routes.TryGetValue(pathId, out route))
            {
                foreach (string[] bus in buses.Where(b => b[0] == pathId && (b[1] == "0" || b[1] == "1")))
                {
                    int direction = int.Parse(bus[1]);
                    standing[direction].AddRange(route[direction].Where(s => s.Key == bus[2]).Select(s => s.Value));
                }
            }
            return JsonSerializer.Serialize(new { BusStatus1 = standing[0], BusStatus2 = standing[1] }, Json);
        }

        /// <summary>Stops between the stop and the nearest bus at or before it, and two minutes a stop.</summary>
        private string Station(string stopId, string pathId, string direction)
        {
            List<KeyValuePair<string, string>>[] route;
            int d, stop = -1, nearest = -1;
            if (pathId != null && routes.TryGetValue(pathId, out route) && int.TryParse(direction, out d) && (d == 0 || d == 1))
            {
                List<KeyValuePair<string, string>> stops = route[d];
                stop = stops.FindIndex(s => s.Key == stopId);
                foreach (string[] bus in buses.Where(b => b[0] == pathId && b[1] == direction))
                {
                    int at = stops.FindIndex(s => s.Key == bus[2]);
                    if (at <= stop && at > nearest) nearest = at;
                }
            }
            bool known = stop >= 0 && nearest >= 0;
            return JsonSerializer.Serialize(new { remendTimes = known ? ((stop - nearest) * 2).ToString() : "false", remendStatus = known ? (stop - nearest).ToString() : "false" }, Json);
        }
    }
}
