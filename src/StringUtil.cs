/*
 * Converts ASCII digit strings to full-width digits for display in Japanese text, such as error
 * codes shown in popups.
 */
using UnityEngine;

/// <summary>
/// 文字列に関するユーティリティ
/// </summary>
public class StringUtil {

	/// <summary>
	/// 半角数字文字列を全角数字文字列に置換
	/// </summary>
	/// <returns>全角数字文字列</returns>
	/// <param name="target">半角数字文字列</param>
	public static string HalfToFullWidthNumberChar(string target) {

		string fullWidthNumberChar = string.Empty;

		// Characters other than 0–9 are dropped, so "E-12" becomes "１２" and "-" yields an empty
		// string; a null target throws when enumerated.
		foreach( var c in target ) {			
			if( c == '0' ) fullWidthNumberChar += "０";
			if( c == '1' ) fullWidthNumberChar += "１";
			if( c == '2' ) fullWidthNumberChar += "２";
			if( c == '3' ) fullWidthNumberChar += "３";
			if( c == '4' ) fullWidthNumberChar += "４";
			if( c == '5' ) fullWidthNumberChar += "５";
			if( c == '6' ) fullWidthNumberChar += "６";
			if( c == '7' ) fullWidthNumberChar += "７";
			if( c == '8' ) fullWidthNumberChar += "８";
			if( c == '9' ) fullWidthNumberChar += "９";
		}

		return fullWidthNumberChar;
	}
}
