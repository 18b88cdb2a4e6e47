// Stand-in for NGUI (Tasharen's UI library for Unity): Localization, reading Resources/Localization.csv (key, value).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string> entries;

	public static string language { get; set; }

	// Value of the key from the second column of Localization.csv, or the key itself.
	public static string Get(string key)
	{
		if (entries == null) Load();
		string val;
		if (key != null && entries.TryGetValue(key, out val)) return val;
		return key;
	}

	static void Load()
	{
		entries = new Dictionary<string, string>();
		TextAsset asset = Resources.Load("Localization") as TextAsset;
		if (asset == null) return;
		foreach (List<string> row in ReadCSV(asset.text))
			if (row.Count > 1 && row[0].Length > 0)
				entries[row[0]] = row[1].Replace("\\n", "\n");
	}

	// Rows of comma-separated fields; quoted fields may hold commas, newlines and doubled quotes.
	static List<List<string>> ReadCSV(string text)
	{
		var rows = new List<List<string>>();
		var row = new List<string>();
		var field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted)
			{
				if (c != '"') field.Append(c);
				else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
				else quoted = false;
			}
			else if (c == '"') quoted = true;
			else if (c == ',') { row.Add(field.ToString()); field.Clear(); }
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
				row.Add(field.ToString()); field.Clear();
				rows.Add(row); row = new List<string>();
			}
			else field.Append(c);
		}
		if (field.Length > 0 || row.Count > 0) { row.Add(field.ToString()); rows.Add(row); }
		return rows;
	}
}
