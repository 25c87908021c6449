// Stand-in for the game server (PHP, XML over HTTP) and the CDN, on 127.0.0.1, state in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;

namespace GameServer
{
	// The codes a new account gets; src/Resources must have table rows for each.
	public static class Codes
	{
		public static readonly int[] Heroes = { 10103, 10203, 10303 };	// db_hero (person codes 101, 102, 103: db_text_hero_name)
		public static readonly int[] Items = { 100301, 300101, 1500101 };	// db_itemBase (stock items, level 1; code / 100000 = item type 1, 3, 15)
		public static readonly int[] Cards = { 1, 2, 5 };				// db_tactical_card (3 of each)
		public const string Marker = "1";								// db_marker (active, no expiry)
		public const string NewMapId = "0";								// last cleared map of a new account: the first tutorial chapter
		public const string SkipMapId = "1051";							// last cleared map of an account started past the tutorial
		public const int SkipTutorialState = 8;							// tutorial_info state past the last server step
	}

	public static class Server
	{
		static HttpListener _listener;
		static readonly object _lock = new object();
		static readonly HashSet<string> ZipPhp = new HashSet<string> { "pvp_battle_end", "expedition_battle_end", "node_battle_end", "raid_battle_end" };

		public static string BaseUrl { get; private set; }
		public static bool SkipTutorial;		// new accounts start past the tutorial (env GAME_SERVER_SKIP_TUTORIAL=1)
		public static string ClientVersion;	// the version version.gvs announces (env GAME_SERVER_CLIENT_VERSION)
		public static Action<string> Log;

		public const string DefaultClientVersion = "1.0.28";

		/// <summary>Starts on 127.0.0.1 (port 0 = a free port) and returns "http://127.0.0.1:PORT".</summary>
		public static string Start(int port = 0, bool? skipTutorial = null, string clientVersion = null)
		{
			Stop();
			SkipTutorial = skipTutorial ?? Environment.GetEnvironmentVariable("GAME_SERVER_SKIP_TUTORIAL") == "1";
			ClientVersion = clientVersion ?? Environment.GetEnvironmentVariable("GAME_SERVER_CLIENT_VERSION") ?? DefaultClientVersion;
			Operator.Load();
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			BaseUrl = "http://127.0.0.1:" + port;
			_listener = new HttpListener();
			_listener.Prefixes.Add(BaseUrl + "/");
			_listener.Start();
			var listener = _listener;
			Task.Run(async () =>
			{
				while (listener.IsListening)
				{
					HttpListenerContext ctx;
					try { ctx = await listener.GetContextAsync(); }
					catch (Exception) { break; }
					_ = Task.Run(() => Serve(ctx));
				}
			});
			return BaseUrl;
		}

		public static void Stop()
		{
			if (_listener == null)
				return;
			_listener.Close();
			_listener = null;
			lock (_lock) { Accounts.Clear(); Handlers.ChatLog.Clear(); }
		}

		public static int Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : int.Parse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "0");
			Log = Console.WriteLine;
			Console.WriteLine(Start(port));
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		static void Serve(HttpListenerContext ctx)
		{
			string path = ctx.Request.Url.AbsolutePath;
			int status = 200;
			string body, type = "text/xml; charset=utf-8";
			try
			{
				if (ctx.Request.HttpMethod == "POST" && path.EndsWith(".php"))
				{
					string php = path.Substring(path.LastIndexOf('/') + 1);
					php = php.Substring(0, php.Length - 4);
					string form = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
					string input = HttpUtility.ParseQueryString(form)["input"];
					body = Answer(php, input);
				}
				else if (path.EndsWith("/version.gvs"))
					body = string.Format("<?xml version=\"1.0\" encoding=\"UTF-8\"?><version><type devicetype=\"AD\" kind=\"service\" version=\"{0}\"/></version>", ClientVersion);
				else if (path.EndsWith("/Android/crcCode.txt"))
				{
					body = "none\n";	// no bundle lines (no "name:crc"): everything loads from Resources
					type = "text/plain; charset=utf-8";
				}
				else if (path.EndsWith("/roitinecheck.xml") && Operator.RoutineCheck() != null)
					body = Operator.RoutineCheck();
				else if (path.StartsWith("/Movie/") && Tables.Movies().Contains(path.Substring(7)))
				{
					body = string.Empty;	// a blank placeholder for each movie of the list (the movie player stand-in plays none)
					type = "video/mp4";
				}
				else
				{
					status = 404;	// roitinecheck.xml (no maintenance), bundles, other files
					body = string.Empty;
				}
			}
			catch (Exception e)
			{
				status = 500;
				body = e.ToString();
			}
			int at = body.IndexOf("<result>");
			Log?.Invoke(string.Format("{0} {1} -> {2}", ctx.Request.HttpMethod, path, at < 0 ? status.ToString() : body.Substring(at + 8, body.IndexOf('<', at + 8) - at - 8)));
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = type;
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}

		/// <summary>Answers one game request: the reply XML text for "input" sent to php.</summary>
		public static string Answer(string php, string input)
		{
			var res = new XElement("res", new XAttribute("type", php + "_output"));
			string result;
			XElement root = null;
			try
			{
				if (input != null && ZipPhp.Contains(php))
				{
					using var gz = new GZipStream(new MemoryStream(Convert.FromBase64String(input)), CompressionMode.Decompress);
					input = new StreamReader(gz, Encoding.UTF8).ReadToEnd();
				}
				root = input == null ? null : XDocument.Parse(input).Root;
			}
			catch (Exception) { }

			if (root == null || root.Name != "res")
				result = "invalid";
			else if (Operator.HoldBack(root) is string held)
				result = held;
			else if (!Handlers.Table.TryGetValue(php, out var handler))
				result = "not_available";
			else
			{
				var req = new Request { Php = php, In = root, Out = res };
				lock (_lock)
					result = !handler.NeedsToken ? handler.Run(req) : (req.Acc = Accounts.ByToken(root.Element("token"))) == null ? "token_failed"
						: Operator.IsBlocked(req.Acc) ? "blocked" : handler.Run(req);
			}
			res.AddFirst(new XElement("result", result));
			return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + res.ToString(SaveOptions.DisableFormatting);
		}
	}

	public class Request
	{
		public string Php;
		public XElement In, Out;
		public Account Acc;

		public string Attr(string element, string name) => (string)In.Element(element)?.Attribute(name) ?? string.Empty;
		public void Add(params object[] nodes) => Out.Add(nodes);
	}
}
