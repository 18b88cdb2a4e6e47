/*
 * Measures elapsed real time between marks: the constructor records the first timestamp, each Set
 * reports the time since the newest mark and pushes a new one, and Back pops the newest mark so
 * the next Set measures from the one before it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace ScenarioEngine
{
	/// <summary>
	/// 処理時間を計測してログに出力する
	/// </summary>
	public class Analyzer {

		List<float> list = new List<float>();
		string rootMemo = string.Empty;

		/// <summary>
		/// アナライザー開始コード
		/// </summary>
		public Analyzer(string rootMemo) {
			this.rootMemo = rootMemo;
			list.Add(Time.realtimeSinceStartup);
		}

		/// <summary>
		/// ログ出力
		/// </summary>
		public Analyzer Set(string memo) {
			float now = Time.realtimeSinceStartup;
			float last = list[list.Count - 1];
			string analyzeTime = (now - last).ToString();
			int dot_idx = analyzeTime.IndexOf(".");
			// Keeps three decimals: 0.123456 has its dot at index 1 and is cut to 0.123.
			if (dot_idx != -1 && analyzeTime.Length >= dot_idx + 4) {
				analyzeTime = analyzeTime.Substring(0, dot_idx + 4);
			}
			Debugger.Log(analyzeTime + "s: " + rootMemo + "[" + (list.Count - 1) + "] => " + memo);
			list.Add(now);
			return this;
		}

		/// <summary>
		/// アナライザー終了コード（Up Level）
		/// </summary>
		public Analyzer Back() {
			if (list.Count > 1) {
				list.RemoveAt(list.Count - 1);
			}
			return this;
		}
	}
}
