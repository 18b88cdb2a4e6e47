/*
 * Saves and loads a list of history items as tab-separated text, one file per numbered slot. Each
 * file's path is the base filename with the slot number appended. The public overloads without a
 * slot number work on slot 0. Copy loads one slot and saves the result into another, so copying
 * from a missing or out-of-range slot writes nothing.
 */
using ScenarioEngine;

using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

public class HistoryData {
	string filename = "";

	uint numOfSlot = 0;


	public HistoryData(uint numOfSlot, string filename) {
		this.filename = filename;
		this.numOfSlot = numOfSlot;
	}

	public void Save(List<History.Item> items) {
		Save (0, items);
	}

	void Save(uint num, List<History.Item> items) {
		if (items == null) {
			return;
		}
		if (num >= numOfSlot) {
			return;
		}
		// Each item is written as name, tab, text, tab, so two items produce four fields followed
		// by a trailing tab.
		using (var file = new StreamWriter (Filename (num))) {
			var save = new StringBuilder ();
			foreach (var i in items) {
				save.Append (i.name);
				save.Append ("\t");
				save.Append (i.text);
				save.Append ("\t");
			}
			file.Write(save.ToString ());
		}
	}

	public List<History.Item> Load() {
		return Load (0);
	}

	List<History.Item> Load(uint num) {
		if (num >= numOfSlot) {
			return null;
		}
		if (!File.Exists (Filename (num))) {
			return null;
		}
		List<History.Item> items = new List<History.Item>();
		using (var file = new StreamReader (Filename (num))) {
			var all = file.ReadToEnd ();
			var data = all.Split ('\t');
			// Splitting on the trailing tab leaves an empty last piece. Stopping at Length - 1
			// pairs the real fields and drops that piece.
			for (int i = 0; i < data.Length - 1; i += 2) {
				items.Add (new History.Item (data [i], data [i + 1]));
			}
		}
		return items;
	}

	public void Copy(uint from) {
		Copy (from, 0);
	}

	public void Copy(uint from, uint to) {
		var items = Load (from);
		Save (to, items);
	}
	
	public void Delete() {
		Delete (0);
	}
	
	public void Delete(uint num) {
		var file = Filename (num);
		if (File.Exists (file)) {
			File.Delete (file);
		}
	}
	
	public void DeleteAll() {
		for (uint i = 0; i < numOfSlot; i++) {
			Delete (i);
		}
	}

	string Filename(uint num) {
		return filename + num;
	}
}
