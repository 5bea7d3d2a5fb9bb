/*
 * Submits scores to the server at url and fetches daily and all-time lists for six boards into the
 * twelve public Entry arrays. Awake stores this object in the static instance that UpdateScores
 * goes through, and OnApplicationQuit clears it. FetchScores lowers loaded, waits for every
 * request, runs each response through Parse, and raises loaded only after all twelve arrays are
 * replaced.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Talks to the score server at url: sends scores and fetches the daily and all-time lists of the
/// six boards.
/// </summary>
[System.Serializable]
public class HighscoreManager : MonoBehaviour
{
	[System.Serializable]
	public class Entry
	{
		public string name;
		public int score;
	}

	public static HighscoreManager instance;

	public string url = "http://127.0.0.1:8080/";

	public Entry[] race1QualifierDailyScores = new Entry[0];
	public Entry[] race1QualifierAlltimeScores = new Entry[0];
	public Entry[] race1ChampionshipDailyScores = new Entry[0];
	public Entry[] race1ChampionshipAlltimeScores = new Entry[0];
	public Entry[] race2QualifierDailyScores = new Entry[0];
	public Entry[] race2QualifierAlltimeScores = new Entry[0];
	public Entry[] race2ChampionshipDailyScores = new Entry[0];
	public Entry[] race2ChampionshipAlltimeScores = new Entry[0];
	public Entry[] race3QualifierDailyScores = new Entry[0];
	public Entry[] race3QualifierAlltimeScores = new Entry[0];
	public Entry[] race3ChampionshipDailyScores = new Entry[0];
	public Entry[] race3ChampionshipAlltimeScores = new Entry[0];

	private bool loaded = false;

	/// <summary>
	/// False while the lists are coming, true once all twelve have.
	/// </summary>
	public bool Loaded
	{
		get { return loaded; }
	}

	// The boards in GameManager.ServerNameForSelectedRace's order: race 1 qualifier first.
	private static string[] boards = {"obsavia_pucca_smsr1", "obsavia_pucca_smsr2", "obsavia_pucca_smsr3",
		"obsavia_pucca_smsr4", "obsavia_pucca_smsr5", "obsavia_pucca_smsr6"};

	public void Awake()
	{
		instance = this;
	}

	public void SubmitScore(string board, string name, int score)
	{
		// Board and name are escaped so that spaces and '&' don't break the query; the score goes
		// in as plain digits. The coroutine only logs a failure, so the caller never learns
		// whether the score arrived.
		StartCoroutine(Send(url + "submit?board=" + WWW.EscapeURL(board) + "&name=" + WWW.EscapeURL(name) + "&score=" + score));
	}

	private IEnumerator Send(string request)
	{
		WWW www = new WWW(request);
		yield return www;
		if (www.error != null)
			Debug.LogWarning("Couldn't submit score: " + www.error);
	}

	public static void UpdateScores()
	{
		instance.StartCoroutine(instance.FetchScores());
	}

	private IEnumerator FetchScores()
	{
		loaded = false;
		// All requests start before the first yield, so they run at the same time rather than one
		// after another.
		WWW[] daily = new WWW[boards.Length];
		WWW[] alltime = new WWW[boards.Length];
		for (int i = 0; i < boards.Length; i++) {
			daily[i] = new WWW(url + "scores?board=" + boards[i] + "&period=daily");
			alltime[i] = new WWW(url + "scores?board=" + boards[i] + "&period=alltime");
		}
		for (int i = 0; i < boards.Length; i++) {
			yield return daily[i];
			yield return alltime[i];
		}

		// Board i holds race i/2+1: qualifier for even i, championship for odd i. For example,
		// index 3 is race 2 championship.
		race1QualifierDailyScores = Parse(daily[0]);
		race1QualifierAlltimeScores = Parse(alltime[0]);
		race1ChampionshipDailyScores = Parse(daily[1]);
		race1ChampionshipAlltimeScores = Parse(alltime[1]);
		race2QualifierDailyScores = Parse(daily[2]);
		race2QualifierAlltimeScores = Parse(alltime[2]);
		race2ChampionshipDailyScores = Parse(daily[3]);
		race2ChampionshipAlltimeScores = Parse(alltime[3]);
		race3QualifierDailyScores = Parse(daily[4]);
		race3QualifierAlltimeScores = Parse(alltime[4]);
		race3ChampionshipDailyScores = Parse(daily[5]);
		race3ChampionshipAlltimeScores = Parse(alltime[5]);
		loaded = true;
	}

	/// <summary>
	/// One entry a line, name and score split by a tab; a failed request gives no entries.
	/// </summary>
	private Entry[] Parse(WWW www)
	{
		ArrayList entries = new ArrayList();
		// A failed request empties that list rather than keeping the one fetched last time.
		if (www.error != null) {
			Debug.LogWarning("Couldn't fetch scores: " + www.error);
			return new Entry[0];
		}
		// A line is dropped unless it has exactly one tab and an integer score, which also drops
		// the empty piece after a final newline. For example, "Ann\t120\r\n" yields one entry, Ann
		// with 120. Entries keep the server's order.
		foreach (string line in www.data.Split('\n')) {
			string[] fields = line.Trim('\r').Split('\t');
			int score;
			if (fields.Length == 2 && int.TryParse(fields[1], out score)) {
				Entry entry = new Entry();
				entry.name = fields[0];
				entry.score = score;
				entries.Add(entry);
			}
		}
		return (Entry[])entries.ToArray(typeof(Entry));
	}

	public void OnApplicationQuit()
	{
		instance = null;
	}
}
