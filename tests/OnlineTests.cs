/*
 * Runs the game's online features against local HTTP endpoints on a loopback port picked per test
 * instance: a ScoreServer for submits and lists, a bare HttpListener that can hold one request
 * back, and python's http.server serving a folder of localization files. The port reaches the game
 * through the SCORE_SERVER and WWW_HOSTS environment variables, which Dispose clears again along
 * with the server and any child process. Because answers arrive on other threads, tests wait with
 * StepUntil rather than a fixed Host.Run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

// The online parts: the score dialog and Scores window against the score server stand-in, the
// localization host, and the web player's cookie save.
public class OnlineTests : WorldTest
{
	readonly int port = FreePort();
	ScoreServer server;
	Process host;

	string Url => "http://127.0.0.1:" + port + "/";

	/// <summary>
	/// Port 0 makes the system choose an unused port, read back from the endpoint; the listener is
	/// released right away so a server can bind that port.
	/// </summary>
	static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int p = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return p;
	}

	void StartScoreServer()
	{
		server = new ScoreServer(port);
		System.Environment.SetEnvironmentVariable("SCORE_SERVER", Url);
	}

	/// <summary>
	/// Reads a board's list straight from the score server, blocking on Result; an empty string
	/// means nothing has been stored yet.
	/// </summary>
	string Scores(string board, string period) =>
		new HttpClient().GetStringAsync(Url + "scores?board=" + board + "&period=" + period).Result;

	public override void Dispose()
	{
		server?.Dispose();
		if (host != null && !host.HasExited) host.Kill();
		System.Environment.SetEnvironmentVariable("SCORE_SERVER", null);
		System.Environment.SetEnvironmentVariable("WWW_HOSTS", null);
		base.Dispose();
	}

	// Runs frames until done, for at most ten seconds of real time: answers come over the network.
	static void StepUntil(Func<bool> done)
	{
		var clock = Stopwatch.StartNew();
		// The condition is tested again after the loop so a timeout fails the test; the short
		// sleep gives the network threads time between frames.
		while (!done() && clock.Elapsed.TotalSeconds < 10)
		{
			Host.Step();
			Thread.Sleep(2);
		}
		Assert.True(done());
	}

	void OpenScoreDialog()
	{
		Play("Terrain 001");
		Host.Run(0.5f);
		// The score the dialog shows, 1234, appears formatted as 1,234.
		RaceManager.Instance().lastScore = 1234;
		SubmitScoreManager.Instance().StartCoroutine(SubmitScoreManager.Instance().Activate());
		Host.Run(0.5f);
	}

	[Fact]
	public void TheScoreDialogAsksAgainForABlankNameThenSendsTheCleanName()
	{
		StartScoreServer();
		OpenScoreDialog();
		Assert.True(Shows("Enter Your Name to Submit Your Score of 1,234!"));
		// Submitting a blank name must prompt again instead of sending.
		ClickOn("Submit");
		Host.Run(0.1f);
		Assert.True(Shows("Please Enter Your Name"));
		// The typed text needs a frame to reach the field before return submits it; the thanks
		// keeps the name as typed, while the server receives AnnLee with space and punctuation
		// removed.
		Host.Type("Ann Lee!");
		Host.Step();
		Host.Key("return");
		Host.Step();
		Assert.True(Shows("Thanks, Ann Lee!."));
		// The all-time list is polled until the submit lands; the daily list then holds the same
		// single row, name and score separated by a tab.
		StepUntil(() => Scores("obsavia_pucca_smsr6", "alltime") != "");
		Assert.Equal("AnnLee\t1234\n", Scores("obsavia_pucca_smsr6", "daily"));
		ClickOn("Exit");
		Host.Run(0.5f);
		Assert.False(SubmitScoreManager.Instance().visible);
	}

	[Fact]
	public void ANameOfSymbolsOnlyIsSentEmpty()
	{
		StartScoreServer();
		OpenScoreDialog();
		Host.Type("!?*");
		Host.Step();
		ClickOn("Submit");
		StepUntil(() => Scores("obsavia_pucca_smsr6", "alltime") != "");
		// Every character is stripped, leaving nothing before the tab.
		Assert.Equal("\t1234\n", Scores("obsavia_pucca_smsr6", "alltime"));
	}

	[Fact]
	public void TheScoresWindowShowsEachBoardTodayAndAllTime()
	{
		StartScoreServer();
		Play("Titles");
		Host.Run(0.5f);
		// Two scores go to board smsr1 and one to smsr2, then the test waits until smsr2 has its
		// row.
		HighscoreManager.instance.SubmitScore("obsavia_pucca_smsr1", "Ann", 900);
		HighscoreManager.instance.SubmitScore("obsavia_pucca_smsr1", "Bob", 1500);
		HighscoreManager.instance.SubmitScore("obsavia_pucca_smsr2", "Cid", 700);
		StepUntil(() => Scores("obsavia_pucca_smsr2", "alltime") != "");
		ClickOn("Scores");
		StepUntil(() => HighscoreManager.instance.Loaded);
		Host.Run(1);
		// Takes the first quoted text of each Box line; from rank "1" rows run rank, name, score,
		// so Bob's 1500 ranks above Ann's 900 and the third slot is empty.
		var rows = Host.Screen().Where(l => l.Contains("Box")).Select(l => Regex.Match(l, "\"(.*?)\"").Groups[1].Value).ToList();
		Assert.Equal(new[] { "1", "Bob", "1500", "2", "Ann", "900", "--Empty--" }, rows.SkipWhile(r => r != "1").Take(7));
		Assert.Equal(48, rows.Count(r => r == "--Empty--"));
		ClickOn("All Time");
		Host.Step();
		Assert.True(Shows("Box \"Bob\""));
		ClickOn("Next Race");
		Host.Step();
		// Next Race moves to the board titled Race 1 Championship, which shows Cid from smsr2 and
		// not Bob from smsr1.
		Assert.True(Shows("Race 1 Championship") && Shows("Box \"Cid\"") && !Shows("Box \"Bob\""));
	}

	[Fact]
	public void LoadedStaysFalseUntilEveryListHasCome()
	{
		var gate = new ManualResetEventSlim();
		int served = 0;
		var listener = new HttpListener();
		listener.Prefixes.Add(Url);
		listener.Start();
		new Thread(() =>
		{
			while (listener.IsListening)
			{
				HttpListenerContext c;
				try { c = listener.GetContext(); } catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ =>
				{
					// Every request gets an empty response except the smsr6 all-time list, which
					// waits on the gate; served rises only after a response, so the held request
					// is not counted until the gate opens.
					if (c.Request.Url.Query.Contains("smsr6&period=alltime")) gate.Wait();
					c.Response.Close();
					Interlocked.Increment(ref served);
				});
			}
		}) { IsBackground = true }.Start();
		try
		{
			System.Environment.SetEnvironmentVariable("SCORE_SERVER", Url);
			Play("Titles");
			Host.Run(0.2f);
			ClickOn("Scores");
			StepUntil(() => served == 11);
			Host.Run(1);
			// With eleven answers in and a second of frames run, Loaded must still be false and
			// the window still show --Loading--.
			Assert.False(HighscoreManager.instance.Loaded);
			Assert.True(Shows("--Loading--"));
			gate.Set();
			StepUntil(() => HighscoreManager.instance.Loaded);
			Host.Step();
			Assert.True(Shows("--Empty--") && !Shows("--Loading--"));
		}
		finally { gate.Set(); listener.Close(); }
	}

	[Fact]
	public void WorkshopShowsTheLocalizationHostsStrings()
	{
		var dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "localization-host"))) dir = dir.Parent;
		host = Process.Start(new ProcessStartInfo("python3", "-m http.server --bind 127.0.0.1 " + port + " --directory " + Path.Combine(dir.FullName, "stubs", "localization-host"))
			{ RedirectStandardError = true, RedirectStandardOutput = true });
		bool up = false;
		// Tries up to 100 times, 100 ms apart, until python's server accepts a TCP connection.
		for (int i = 0; i < 100 && !up; i++)
		{
			try { using var c = new TcpClient("127.0.0.1", port); up = true; } catch (SocketException) { Thread.Sleep(100); }
		}
		// Given as name=address:port, pointing the localization host's name at this local port.
		System.Environment.SetEnvironmentVariable("WWW_HOSTS", "www.localization-host.example=127.0.0.1:" + port);
		Play("Workshop");
		StepUntil(() => Localization.loaded);
		Host.Step();
		Assert.True(Shows("Label \"Hola, mundo\""));
		// The expected text holds a backslash followed by n, not a newline.
		Assert.True(Shows("Label \"Primera línea\\nSegunda línea\""));
		Assert.True(Shows("Label \"Puntos: 12345\""));
	}

	[Fact]
	public void OnAWebPlayerTheSaveLivesInACookie()
	{
		// Value of the last puccasave cookie written through the logged document.cookie
		// assignments, or null if none was written.
		string Cookie() => Host.log.Where(l => l.Contains("document.cookie = 'puccasave=")).Select(l => Regex.Match(l, "puccasave=([^;]*);").Groups[1].Value).LastOrDefault();
		try
		{
			Host.platform = RuntimePlatform.WindowsWebPlayer;
			// On the web player prefs stay unloaded after the page is asked for cookies, until
			// OnCookiesRead is sent by hand.
			Play(0);
			Host.Run(0.5f);
			Assert.False(PrefsManager.Instance().loaded);
			Assert.Contains(Host.log, l => l.Contains("ExternalEval: GetUnity().SendMessage('*Globals', 'OnCookiesRead', document.cookie);"));
			GameObject.Find("*Globals").SendMessage("OnCookiesRead", "");
			Host.Run(0.1f);
			Assert.True(PrefsManager.Instance().firstTime);
			Assert.NotNull(Cookie());
			GameManager.race2QualifierRating = Rating.Silver;
			PrefsManager.Instance().Save();
			GameManager.race2QualifierRating = Rating.Locked;
			var cookie = Cookie();
			// On the web player the save goes only to the cookie, leaving PlayerPrefs empty.
			Assert.Equal("", PlayerPrefs.GetString("puccasave"));

			Host.Clear();
			CookieManager.loaded = false;
			Host.platform = RuntimePlatform.WindowsWebPlayer;
			Play(0);
			Host.Run(0.2f);
			// The save sits among other cookies in the string, so loading must pick puccasave out
			// by name.
			GameObject.Find("*Globals").SendMessage("OnCookiesRead", "other=1; puccasave=" + cookie);
			Host.Run(0.1f);
			Assert.False(PrefsManager.Instance().firstTime);
			Assert.Equal(Rating.Silver, GameManager.race2QualifierRating);
		}
		finally { GameManager.race2QualifierRating = Rating.Locked; }
	}
}
