using UnityEngine;

/// <summary>
/// カスタムフォントに関するデータを管理します
/// </summary>
[AddComponentMenu("Obnedor/NGUIExtends/UICustomFont")]
public class UICustomFont : MonoBehaviour {
	
	/// <summary>
	/// カスタムフォントに関する文字データ
	/// </summary>
    [System.Serializable]
	public class CustomFontPair {
		/// <summary>
		/// キャラクター
		/// </summary>
		[SerializeField]							public string character;
		/// <summary>
		/// スプライト名
		/// </summary>
		[SerializeField]							public string spriteName;
	}
	/// <summary>
	/// カスタムフォントに関する文字データの配列
	/// </summary>
	[SerializeField]							private CustomFontPair[] pairs;
	
	/// <summary>
	/// 対象アトラス
	/// </summary>
	public 	UIAtlas						atlas;
	
	/// <summary>
	/// デフォルトのスプライト名（スペース文字用）
	/// </summary>
	public				string			defaultSpriteName{ get{ return ( pairs.Length > 0 ) ? pairs[0].spriteName : null; } }
	
	/// <summary>
	/// Awake
	/// </summary>
	void Awake(){
		// Normalizes the entries before any lookup, so each character holds at most one char.
		CollectPair();
	}
	
	/// <summary>
	/// 文字と文字列は等しいかどうか見る
	/// </summary>
	private bool CompareCharAndString( char c , string str ){
		if( string.IsNullOrEmpty( str ) ) return false;
		return ( c == str[0] );
	}
	
	/// <summary>
	/// 文字からスプライト名を取得する
	/// </summary>
	/// <returns>スプライト名</returns>
	/// <param name="c">文字</param>
	public string GetSpriteName( char c ){		
		// The earliest matching entry wins when a character appears twice. No match returns null.
		foreach ( CustomFontPair pair in pairs ) {
			if ( CompareCharAndString( c , pair.character ) ) 	return pair.spriteName;
		}
		return null;
	}

	/// <summary>
	/// 文字アサインを訂正する
	/// </summary>
	public void CollectPair(){
		for ( int i = 0 ; i < pairs.Length ; i++ ) {
			// Longer entries are logged and cut to their first char, so "AB" becomes "A".
			if( pairs[i].character.Length > 1 ) {
				Debug.LogError( string.Format( "UICustomFont({0}) Character Not 1 char (index:{1})" , this.gameObject.name , i ) );
				pairs[i].character = pairs[i].character.Substring( 0 , 1 );
			} else if( pairs[i].character.Length <= 0 ) {
				// Empty entries are only logged. They stay empty and never match a character.
				Debug.LogError( string.Format( "UICustomFont({0}) Character Not Set" , this.gameObject.name ) );
			}
		}
	}
}
