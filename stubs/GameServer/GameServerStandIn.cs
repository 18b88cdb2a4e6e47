// Stand-in for the game's API server (index.php?f=CODE): a local HttpListener on 127.0.0.1 answering from JSON files in a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
	/// <summary>One request the stand-in received.</summary>
	public class GameServerRequest
	{
		/// <summary>The request code (f=CODE).</summary>
		public string Code;
		/// <summary>Query string fields of the URL.</summary>
		public Dictionary<string, string> Query;
		/// <summary>Form fields of the posted body (empty for GET).</summary>
		public Dictionary<string, string> Form;
	}

	/// <summary>
	/// Answers {BaseURL}/index.php?f=CODE with the envelope
	/// {"request":CODE,"response":"2000","data":DATA,"member_id":"1","app_version_result":"ok","app_resource_result":"ok","message":"","maintenance":{"mode":0,"message":""}}
	/// where DATA is DIR/CODE.json when present, else {}. DIR/CODE.envelope.json, when present, replaces envelope fields.
	/// Any other path is a file under DIR (404 when there is none).
	/// </summary>
	public class GameServerStandIn
	{
		/// <summary>Port used when none is given and GAME_SERVER_PORT is not set.</summary>
		public const int DefaultPort = 8787;

		/// <summary>Environment variable naming the port (used when Start gets port 0).</summary>
		public const string PortVariable = "GAME_SERVER_PORT";

		HttpListener listener;
		Task loop;
		readonly List<GameServerRequest> requests = new List<GameServerRequest>();

		/// <summary>Folder the answers are read from.</summary>
		public string Directory { get; private set; }

		/// <summary>Port listened on.</summary>
		public int Port { get; private set; }

		/// <summary>Base URL to put in front of "/index.php".</summary>
		public string Url { get { return "http://127.0.0.1:" + Port; } }

		/// <summary>Port from GAME_SERVER_PORT, else DefaultPort.</summary>
		public static int ConfiguredPort()
		{
			int port;
			string value = Environment.GetEnvironmentVariable(PortVariable);
			if (!string.IsNullOrEmpty(value) && int.TryParse(value, out port) && port > 0) {
				return port;
			}
			return DefaultPort;
		}

		/// <summary>Copy of the requests received so far, in order.</summary>
		public List<GameServerRequest> Requests
		{
			get { lock (requests) { return new List<GameServerRequest>(requests); } }
		}

		/// <summary>Starts listening on 127.0.0.1:port (port 0: the configured port), answering from dir.</summary>
		public void Start(string dir, int port)
		{
			Directory = dir;
			Port = port > 0 ? port : ConfiguredPort();
			listener = new HttpListener();
			listener.Prefixes.Add(Url + "/");
			listener.Start();
			loop = Task.Run(Serve);
		}

		/// <summary>Stops listening.</summary>
		public void Stop()
		{
			if (listener == null) {
				return;
			}
			listener.Close();
			listener = null;
			try {
				loop.Wait();
			} catch (AggregateException) {
			}
		}

		async Task Serve()
		{
			HttpListener l = listener;
			while (l.IsListening) {
				HttpListenerContext context;
				try {
					context = await l.GetContextAsync();
				} catch (Exception) {
					return;
				}
				try {
					Handle(context);
				} catch (Exception e) {
					Respond(context.Response, 500, e.Message);
				}
			}
		}

		void Handle(HttpListenerContext context)
		{
			HttpListenerRequest req = context.Request;
			string code = req.QueryString["f"];
			if (!req.Url.AbsolutePath.EndsWith("/index.php") || string.IsNullOrEmpty(code)) {
				// other paths are files the server hosts (e.g. galleryinfo/NAME): DIR/path
				string root = Path.GetFullPath(Directory) + Path.DirectorySeparatorChar;
				string file = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(req.Url.AbsolutePath).TrimStart('/')));
				if (!file.StartsWith(root, StringComparison.Ordinal) || !File.Exists(file)) {
					Respond(context.Response, 404, "not found");
					return;
				}
				byte[] bytes = File.ReadAllBytes(file);
				context.Response.StatusCode = 200;
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.OutputStream.Close();
				return;
			}

			var record = new GameServerRequest();
			record.Code = code;
			record.Query = new Dictionary<string, string>();
			foreach (string key in req.QueryString.AllKeys) {
				if (key != null) {
					record.Query[key] = req.QueryString[key];
				}
			}
			record.Form = new Dictionary<string, string>();
			if (req.HasEntityBody) {
				string body;
				using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) {
					body = reader.ReadToEnd();
				}
				foreach (string pair in body.Split('&')) {
					if (pair.Length == 0) {
						continue;
					}
					int eq = pair.IndexOf('=');
					string name = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
					record.Form[name] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
				}
			}
			lock (requests) {
				requests.Add(record);
			}

			var envelope = new JsonObject();
			envelope["request"] = code;
			envelope["response"] = "2000";
			envelope["data"] = ReadFile(code + ".json") ?? new JsonObject();
			envelope["member_id"] = "1";
			envelope["app_version_result"] = "ok";
			envelope["app_resource_result"] = "ok";
			envelope["message"] = string.Empty;
			var maintenance = new JsonObject();
			maintenance["mode"] = 0;
			maintenance["message"] = string.Empty;
			envelope["maintenance"] = maintenance;

			JsonObject overrides = ReadFile(code + ".envelope.json") as JsonObject;
			if (overrides != null) {
				foreach (KeyValuePair<string, JsonNode> field in overrides) {
					envelope[field.Key] = field.Value == null ? null : field.Value.DeepClone();
				}
			}
			Respond(context.Response, 200, envelope.ToJsonString());
		}

		/// <summary>The JSON of DIR/name, or null when there is no such file.</summary>
		JsonNode ReadFile(string name)
		{
			if (Path.GetFileName(name) != name || name.Contains("..")) {
				return null;
			}
			string path = Path.Combine(Directory, name);
			if (!File.Exists(path)) {
				return null;
			}
			return JsonNode.Parse(File.ReadAllText(path));
		}

		static void Respond(HttpListenerResponse response, int status, string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			response.StatusCode = status;
			response.ContentType = status == 200 ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.OutputStream.Close();
		}
	}
}
