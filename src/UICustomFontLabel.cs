/*
 * Draws a string as a horizontal row of NGUI sprites, choosing each sprite by looking up its
 * character in a UICustomFont. Setting text, align, depth or superimpose marks the label dirty. In
 * play mode, Update rebuilds it once and clears the flag; outside play mode the hadChanged setter
 * rebuilds at once. A rebuild first resizes spritePool to the text length, then assigns and
 * activates sprites in pool order, and finally lays out the active ones side by side and records
 * the total width. On first enable, child sprites that already exist are taken into the pool.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// カスタムフォントを使用した画像文字クラス
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("Obnedor/NGUIExtends/UICustomFontLabel")]
public class UICustomFontLabel : MonoBehaviour {
	
	
	/// <summary>
	/// Label用の配置文字を選択するEnum
	/// </summary>
	public enum Align {
		/// <summary>
		/// Unity stores _align as this integer, so renumbering members changes the alignment of
		/// labels already saved in scenes or prefabs.
		/// </summary>
		MiddleCenter = 0,
		MiddleLeft = 1,
		MiddleRight = 2,
		TopCenter = 3,
		TopLeft = 4 ,
		TopRight = 5,
		BottomCenter = 6,
		BottomLeft = 7,
		BottomRight = 8
	}

	/// <summary>
	/// 使用するカスタムフォントに関する情報
	/// </summary> 
	public					UICustomFont		customFont;
  	
	/// <summary>
	/// 使用するアトラスを指定する
	/// </summary>
  	public			UIAtlas				overrideAtlas;
	  
	/// <summary>
	/// NGUIのSpriteリストです
	/// </summary>
	List<UISprite>	spritePool;

	/// <summary>
	/// 使用するアトラス
	/// </summary>
	private			UIAtlas				activeAtlas{ get{ 
			// カスタムフォント設定が存在しない
			if( customFont == null ) return null;


			// The override takes effect only when a customFont is set; otherwise no atlas is used
			// at all.
			if( overrideAtlas != null ) return overrideAtlas;

			return customFont.atlas; } }

	/// <summary>
	/// 表示文字列管理用変数
	/// </summary>
  	[SerializeField]							string 			_text = string.Empty;
	
	/// <summary>
	/// atlasの更新フラグ管理用変数
	/// </summary>
  	[SerializeField]							bool				_hadChanged;
	/// <summary>
	/// 文字配置管理用変数
	/// </summary>
  	[SerializeField]							Align				_align;
	/// <summary>
	/// 深度管理用変数
	/// </summary>
  	[SerializeField]							int				    _depth;
	/// <summary>
	/// 重なり具合管理用変数
	/// </summary>
  	[SerializeField]							float                _superimpose;

	/// <summary>
	/// 表示文字を変更したかどうかのフラグを変更するプロパティ
	/// </summary>
	public bool hadChanged{ get{ return _hadChanged; } set{ 
			// 一致している場合何もしない
			if( _hadChanged == value ) return;

			// The flag is stored first, so Update later sees true. In edit mode a change to true
			// also rebuilds immediately, and a reset to false does nothing extra.
			_hadChanged = value;

			// 即時反映はプレイ中以外のみ
			if( Application.isPlaying ) return;
			if( _hadChanged == false ) return;
			ChangeProperty();
		} }

	/// <summary>
	/// 文字配置を変更するプロパティ
	/// </summary>
	public Align align{ get{ return _align;} set{ if( _align != value ){ _align = value; hadChanged = true; } } }

	/// <summary>
	/// 表示文字を変更するプロパティ
	/// </summary>
	public string text{ get{ return _text;} set { if( _text != value ){ 		_text = value;		 hadChanged = true; } } }

	/// <summary>
	/// 深度を変更するプロパティ
	/// </summary>
	public int  depth{ get{ return _depth ;} set { if( _depth != value ){		_depth = value;		 hadChanged = true; } } }

	/// <summary>
	/// 重なり具合を変更するプロパティ
	/// </summary>
	public float superimpose{ get{ return _superimpose;} set { if( _superimpose != value ){ _superimpose = value;  hadChanged = true; } } }
	


	/// <summary>
	/// プールしているSpriteの数
	/// </summary>
	public int  spritePoolCount{ get{ return spritePool.Count; } }
	
	/// <summary>
	/// 表示文字列の横幅を管理するプロパティ
	/// </summary>
	public float  width{ get; private set; }

	/// <summary>
	/// OnEnable
	/// </summary>
	void OnEnable() {
		// The pool is built only on the first enable, so later disable/enable cycles keep the same
		// list. Existing children, for example sprites saved with the object, are adopted before
		// the first rebuild.
		if( spritePool == null ) {
			spritePool = new List<UISprite>();
			UISprite[] gcSprite = GetComponentsInChildren<UISprite>( true );
			if( gcSprite != null ) spritePool.AddRange( gcSprite );

			ChangeProperty();
		}
	}
	
	/// <summary>
	/// Awake
	/// </summary>
	void Awake() {
	}
	
	/// <summary>
	/// Start
	/// </summary>
	void Start() {
	}
	
	/// <summary>
	/// 更新処理
	/// </summary>
	void Update() {
		// Clearing the flag after the rebuild goes through the setter, which returns early for
		// false, so it causes no second rebuild.
		if( hadChanged ){
			ChangeProperty();
			hadChanged = false;
		}
	}
	
	/// <summary>
	/// プロパティ変更による更新処理
	/// </summary>
	void ChangeProperty(){
		// Order matters. The pool must hold enough sprites before CharacterCollect walks it, and
		// Positioning measures only the sprites that CharacterCollect has just activated.
		PoolCheck();		
		CharacterCollect();
		Positioning();
	}
		
	/// <summary>
	/// 不要な画像削除
	/// </summary>
	void Cleanup() {
		UISprite[] gcSprites = GetComponentsInChildren<UISprite>(true);
		
		foreach( UISprite gcSprite in gcSprites ){
			if( spritePool.Contains( gcSprite ) == false ) {
				NGUITools.Destroy( gcSprite.gameObject );
			}
		}
	}
	
	/// <summary>
	/// 文字をスプライトに張り付ける
	/// </summary>
	void CharacterCollect(){
		// 表示文字0
		if( text.Length <= 0 ) return ;
		
		// Sprites are taken in pool order, one per character that has a sprite name. A character
		// without one logs an error and consumes no sprite. For example, with "1a2" and no pair
		// for 'a', sprites 0 and 1 show "1" and "2", and sprite 2 is hidden below.
		using ( var spriteEnumerator = spritePool.GetEnumerator() ) {
			string spriteName = null;

			for( int i = 0 ; i < text.Length ; i ++ ) {
				spriteName = customFont.GetSpriteName( text[i] );

				if( spriteName != null ) {
					// Spriteのプールチェック
					if( !spriteEnumerator.MoveNext() ) {
						Debug.LogError( "[UICustomFontLabel] SpritePool Length Error : " + this.gameObject.name );
					}

					// 適合するSpriteの形状にする
					spriteEnumerator.Current.atlas = activeAtlas;
					spriteEnumerator.Current.gameObject.SetActive( true );
					spriteEnumerator.Current.spriteName = spriteName;
					spriteEnumerator.Current.MakePixelPerfect();
				} else {
					Debug.LogError( "[UICustomFontLabel] Not find Character:" + this.gameObject.name + string.Format( " char:{0}{1:x}" , text[i] , (int)text[i] ) );
				}
			}
			
			// 余ったスプライトは非アクティブにしとく
			while( spriteEnumerator.MoveNext() ) {
				spriteEnumerator.Current.gameObject.SetActive( false );
			}
		}
	}
	

	/// <summary>
	/// 位置調整処理
	/// </summary>
    void Positioning() {
		//---------------------------------------------------------------
		// 文章サイズ取得
		float totalWidth = 0;
		
		// The index grows only when superimpose is positive, so overlapping glyphs get rising
		// depths and later ones draw above earlier ones. Without overlap, all glyphs share the
		// base depth.
		int index = 0;
		
		foreach( UISprite sprite in spritePool ) {
			if( sprite.gameObject.activeSelf ) {
				// Each glyph adds its width minus the overlap, and one overlap is added back at
				// the end. Three 20-wide sprites with superimpose 4 give 16·3 = 48, then 52, which
				// equals 60 minus two overlaps.
				totalWidth  += ( sprite.width - superimpose );
				sprite.depth = depth + index;
				
				if( superimpose > 0.0f ) index ++;
			}
		}
		
		// サイズを調整
		if( totalWidth > 0 ) {
			totalWidth += superimpose;
		}
		
		//--------------------------------------------------------------
		// 初期位置を指定する
		float size = 0;
		
		switch( align ) {
		case Align.MiddleCenter:
		case Align.TopCenter:
		case Align.BottomCenter:
			// Centering shifts the start by half the total width: 52 gives a start of -26.
			size = -( totalWidth / 2 );
			break;
			
		case Align.MiddleLeft:
		case Align.TopLeft:
		case Align.BottomLeft:
			size = 0;
			break;
			
		case Align.MiddleRight:
		case Align.TopRight:
		case Align.BottomRight:
			size = -totalWidth;
			break;
		}
		
		//--------------------------------------------------------------
		// ピボットを指定する
		UIWidget.Pivot pivot = UIWidget.Pivot.Center;

		switch( align ) {
		case Align.MiddleCenter:
		case Align.MiddleLeft:
		case Align.MiddleRight:
			pivot =  UIWidget.Pivot.Center;
			break;
			
		case Align.TopCenter:
		case Align.TopLeft:
		case Align.TopRight:
			pivot =  UIWidget.Pivot.Top;
			break;
			
		case Align.BottomCenter:
		case Align.BottomLeft:
		case Align.BottomRight:
			pivot =  UIWidget.Pivot.Bottom;
			break;
		}
		
		
		
       	//--------------------------------------------------------------
		// 各スプライトのサイズを調整する
		foreach( UISprite sprite in spritePool ) {
			if( sprite.gameObject.activeSelf ) {
				// Each sprite is placed at the running start plus half its advance. With the
				// numbers above the x positions are -18, -2 and 14, and the start advances by 16
				// each time.
				sprite.transform.localPosition = new Vector3( size + (( sprite.width - superimpose ) / 2) , 0 , 0 );
				size += (sprite.width - superimpose) ;
				sprite.pivot = pivot;
			}
		}

		width = totalWidth;
    }
	
	/// <summary>
	/// スプライトプールの拡張処理
	/// </summary>
	void PoolCheck() {
		// カスタムフォントの適用アトラスが不正
		if( activeAtlas == null ) {
			Debug.LogError("UICustomFontLabel NotSetup Atlas");
		}

		// The pool is sized to the full text length, including characters that have no sprite, so
		// any spare sprites are only hidden by CharacterCollect.
		if( text.Length > spritePool.Count ) {
			// プールの拡張
			int extendsCnt = text.Length - spritePool.Count;
			for( int i = 0 ; i < extendsCnt ; i ++ ) {
				// New sprites start with defaultSpriteName, the sprite name of the first pair,
				// until CharacterCollect assigns the real names.
				spritePool.Add( NGUITools.AddSprite( this.gameObject , activeAtlas , customFont.defaultSpriteName ) );
			}
		} else if( text.Length < spritePool.Count ) {
			// プールの縮小
			int reductionCnt = spritePool.Count - text.Length;
			for( int i = 0 ; i < reductionCnt ; i ++ ) {
				// Shrinking removes sprites from the end of the list and destroys their game
				// objects, so sprites at the front keep their positions in the pool.
				UISprite lastSprite = spritePool[spritePool.Count - 1];
				spritePool.Remove( lastSprite );
				NGUITools.Destroy( lastSprite.gameObject );
			}
		}
	}
}
