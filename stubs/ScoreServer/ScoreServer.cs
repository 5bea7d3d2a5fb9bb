// Stand-in for the game's online high-score server: a small HTTP server on 127.0.0.1 that keeps
// the scores it is sent while it runs.
//   GET /submit?board=B&name=N&score=S        stores a score with today's date
//   GET /scores?board=B&period=daily|alltime  the board's best 50, best first, "name<TAB>score" a line
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

public class ScoreServer : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	readonly List<(string board, string name, int score, DateTime day)> scores = new List<(string, string, int, DateTime)>();

	public static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
		using var server = new ScoreServer(port);
		Console.WriteLine("score server on http://127.0.0.1:" + port + "/");
		Thread.Sleep(Timeout.Infinite);
	}

	public ScoreServer(int port)
	{
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (Exception) { return; }
			var query = context.Request.QueryString;
			string body = "", path = context.Request.Url.AbsolutePath;
			int status = 200;
			lock (scores)
			{
				if (path == "/submit" && query["board"] != null && int.TryParse(query["score"], out int score))
				{
					scores.Add((query["board"], query["name"] ?? "", score, DateTime.Today));
					body = "ok";
				}
				else if (path == "/scores" && query["board"] != null)
				{
					bool daily = query["period"] == "daily";
					body = string.Concat(scores.Where(s => s.board == query["board"] && (!daily || s.day == DateTime.Today))
						.OrderByDescending(s => s.score).Take(50).Select(s => s.name + "\t" + s.score + "\n"));
				}
				else { status = 400; body = "bad request"; }
			}
			var bytes = Encoding.UTF8.GetBytes(body);
			try
			{
				context.Response.StatusCode = status;
				context.Response.ContentType = "text/plain; charset=utf-8";
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
			catch (Exception) { } // the client or the server went away

		}
	}

	public void Dispose() => listener.Close();
}
