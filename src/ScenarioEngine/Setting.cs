/*
 * Holds the scenario engine's global configuration as one singleton whose serialized fields are
 * defaults, read by the rest of the program through static properties that go through instance.
 * Initialize merges JSON from built-in resources and from files beside the executable, common
 * settings first and then the orientation-specific ones. It applies them through
 * _InitializeOverrideSetting, then builds lookup dictionaries and lists from the serialized
 * arrays, computes text cell metrics and resolves the data location. Text derives cell width, cell
 * height and font size from a line count and baseLayerWidth, either given or interpolated from the
 * physical screen width. The static InitializeTextSetting overloads overwrite those metrics from
 * the width of the layer named "Text". The color, textSet, layer, selection and shakeLayerName
 * collections start empty and are filled only by Initialize.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Obnedor.UniLib;
using System.Linq;

/// <summary>
/// 設定
/// </summary>
namespace ScenarioEngine
{
	/// <summary>
	/// 設定クラス
	/// </summary>
	public class Setting : Singleton<Setting>
	{
		//=========================================================================================
		// 列挙
		//=========================================================================================

		/// <summary>
		/// 方向
		/// </summary>
		public enum Orientation
		{
			Portrait,				// 縦
			Landscape,				// 横
		}

		/// <summary>
		/// データ保存場所の指定
		/// </summary>
		public enum DataLocation
		{
			WindowsLocal,		// Windows本体上
			PhoneResource,		// iPhone内Resources
			PhoneSD,			// iPhone内SD
			PhoneDownload,		// iPhone内Download
			Auto,				// システムに依存
		}

		/// <summary>
		/// レイヤー種類
		/// </summary>
		public enum LayerType
		{
			Normal,			// 普通
			Texture,		// テクスチャ
			Text,			// テキスト
			LineCursor,		// 行送りカーソル
			PageCursor,		// 改ページカーソル
			TextureList,	// テクスチャ一覧
			Combination,	// コンビネーション（キャラクターの表情を切り替える機能
		}


		/// <summary>
		/// レイヤー設定
		/// </summary>
		[Serializable]
		public class Layer
		{
			/// <summary>
			/// name is the key that _InitializeOverrideSetting matches JSON layer entries against,
			/// and the static InitializeTextSetting looks up the layer named exactly "Text" to take
			/// its width.
			/// </summary>
			public string name;
			public LayerType type;
			public string group;
			public float x;
			public float y;
			public float z;
			public bool isActive;
			public int width;
			public int height;
			public string image;
			public string cursorPrefabName;

			/// <summary>
			/// Trailing parameters default to zero size, empty image and prefab names, and active;
			/// _InitializeOverrideSetting uses the short form with type Text, a null group and
			/// position 0,0,0 for layers that appear only in JSON.
			/// </summary>
			public Layer(string name, LayerType type, string group, float x, float y, float z, 
				int width = 0, int height = 0, string image = "", string prefab_name = "", bool is_active = true)
			{
				this.name = name;
				this.type = type;
				this.group = group;
				this.x = x;
				this.y = y;
				this.z = z;
				this.isActive = is_active;
				this.width = width;
				this.height = height;
				this.image = image;
				this.cursorPrefabName = prefab_name;
			}

			/// <summary>
			/// Logs only name and type, not position or size.
			/// </summary>
			public void DebugInfo()
			{
				Debug.Log("  Layer -----");
				Debug.Log("    name:" + name);
				Debug.Log("    type:" + type);
			}
		}

		/// <summary>
		/// Min/max pairs read by Text.AutoResetSetting: at or below minScreenInch of screen width
		/// it uses every min value, at or above maxScreenInch every max value, and linearly in
		/// between; values come only from serialization, as the properties are read-only.
		/// </summary>
		[Serializable]
		public class AutoSettingTextInfo
		{
			[SerializeField]
			private int _minNumOfLine = 16;
			[SerializeField]
			private float _minScreenInch = 1.96f;
			[SerializeField]
			private float _minCellToFontSize = 0.8f;
			[SerializeField]
			private float _minHeightToWidth = 1.1f;

			[SerializeField]
			private int _maxNumOfLine = 25;
			[SerializeField]
			private float _maxScreenInch = 5.81f;
			[SerializeField]
			private float _maxCellToFontSize = 0.9f;
			[SerializeField]
			private float _maxHeightToWidth = 1.3f;

			public AutoSettingTextInfo()
			{
			}

			public int minNumOfLine
			{
				get { return _minNumOfLine; }
			}
			public float minScreenInch
			{
				get { return _minScreenInch; }
			}
			public float minCellToFontSize
			{
				get { return _minCellToFontSize; }
			}
			public float minHeightToWidth
			{
				get { return _minHeightToWidth; }
			}
			public int maxNumOfLine
			{
				get { return _maxNumOfLine; }
			}
			public float maxScreenInch
			{
				get { return _maxScreenInch; }
			}
			public float maxCellToFontSize
			{
				get { return _maxCellToFontSize; }
			}
			public float maxHeightToWidth
			{
				get { return _maxHeightToWidth; }
			}
		}

		/// <summary>
		/// テキスト設定
		/// </summary>
		[Serializable]
		public class Text
		{
			/// <summary>
			/// These constants feed the static Setting.InitializeTextSetting overloads, while
			/// Text.ResetSetting reads info instead; the defaults in AutoSettingTextInfo carry the
			/// same line counts, inch widths and 1.1 ratio. MIN_LINE_SIZE is larger than
			/// MAX_LINE_SIZE because more lines on a screen means a smaller font.
			/// </summary>
			public const int MIN_LINE = 16;			// 1画面の最小表示行数
			public const int MAX_LINE = 25;			// 1画面の最大表示行数
			public const int MIN_LINE_SIZE = 30;	// 表示行数最小のときのフォントサイズ
			public const int MAX_LINE_SIZE = 20;	// 表示行数最大のときのフォントサイズ
			public const float IPHONE_WIDTH_INCH = 1.96f;   // iPhone画面の横幅 [inch]
			public const float IPAD_WIDTH_INCH = 5.81f;	// iPad画面の横幅 [inch]
			public const float WIDTH_TO_HEIGHT = 1.1f;	// 一つのテキストの高さと幅の比　hw[i]=h/w
			public const float MIN_INTERVAL = 0.001f;	// 文字間最小値
			public const float MAX_INTERVAL = 0.1f;		// 文字間最大値

			/// <summary>
			/// info must be set whenever _numOfLine is 0, because ResetSetting then goes through
			/// AutoResetSetting, which reads it.
			/// </summary>
			[SerializeField]
			public AutoSettingTextInfo info;
			[HideInInspector]
			public int size;					// フォントサイズ
			[HideInInspector]
			public float cellWidth;				// 一つのテキストの幅
			[HideInInspector]
			public float cellHeight;			// 一つのテキストの高さ
			[SerializeField]
			private Language[] _dynamicFont;	// 表示フォント
			/// <summary>
			/// Index into _dynamicFont; not serialized, so it starts at 0 on every load.
			/// </summary>
			private int _useLanguage;
			[SerializeField]
			private int _numOfLine;			// 表示行数
			[SerializeField]
			public int baseLayerWidth = 440;	// テキストレイヤーの横サイズの基準値

			/// <summary>
			/// Line count the cell metrics were last computed for; starting at -1 makes the first
			/// read of numOfLine always compute them, and InitializeTextSetting sets it directly so
			/// its hand-set metrics are not recomputed.
			/// </summary>
			internal int previousNumOfLine = -1;
			/// <summary>
			/// These two are used only on the explicit-line-count path of ResetSetting; the auto
			/// path computes its own ratios and does not write them back here.
			/// </summary>
			public float cellToFontSize = 0.9f;
			public float heightToWidth = 1.1f;

			/// <summary>
			/// Stored as a fraction, so 0.04 with a cellWidth of 22 gives a gap of 0.88.
			/// </summary>
			public float interval = 0.04f;		// 文字間[cellWidthからの割合]
			public int reserveCount = 100;		// 事前にテキストを確保しておく数
			public string alphanumeric = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789!?\"#$%&()[]{}<>=+-*/,.:;@'\\^_`|~ ";
			public bool isAlphanumericHalf = true;			// 英数字を半角にするかどうか
			public float isAlphanumericHalfSize = 0.5f;		// 半角にする英数字のサイズ比

			public string notPermittedAtStartCharacters = ",)]｝、〕〉》」』】〙〗〟’”｠»ゝゞーァィゥェォッャュョヵヶぁぃぅぇぉっゃゅょゕゖ　‐゠–〜～?!‼⁇⁈⁉・:;/。.";		// 行頭禁則文字
			public string notPermittedAtEndCharacters = "([｛〔〈《「『【〘〖〝‘“｟«";			// 行末禁則文字
		
			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="size">フォントサイズ</param>
			/// <param name="cellWidth">1つのテキスト横サイズ</param>
			/// <param name="cellHeight">1つのテキスト縦サイズ</param>
			/// <param name="interval">文字間隔</param>
			/// <param name="numOfLine">表示行数</param>
			public Text(int size, float cellWidth, float cellHeight, float interval, int numOfLine){
				this.size = size;
				this.cellWidth = cellWidth;
				this.cellHeight = cellHeight;
				this.interval = interval;
				// Assigning through the property leaves previousNumOfLine at -1, so the first
				// later read of numOfLine recomputes cellWidth, cellHeight and size from
				// baseLayerWidth, replacing the values passed to this constructor.
				this.numOfLine = numOfLine;
				this.notPermittedAtStartCharacters = ",)]｝、〕〉》」』】〙〗〟’”｠»ゝゞーァィゥェォッャュョヵヶぁぃぅぇぉっゃゅょゕゖ　‐゠–〜～?!‼⁇⁈⁉・:;/。.";
				this.notPermittedAtEndCharacters = "([｛〔〈《「『【〘〖〝‘“｟«";
				this.alphanumeric = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789!?\"#$%&()[]{}<>=+-*/,.:;@'\\^_`|~ ";
				this.isAlphanumericHalf = true;
			}

			public Font dynamicFont{
				get{
					// Requires a non-empty _dynamicFont; the index is kept in range by the
					// useLanguage setter.
					return _dynamicFont[useLanguage].dynamicFont;
				}
			}

			public int useLanguage{
				get{
					return _useLanguage;
				}
				set{
					// Out-of-range values are ignored and the previous choice kept, e.g. with two
					// fonts, setting 2 or -1 leaves useLanguage unchanged.
					if(0 <= value && value < _dynamicFont.Length){
						_useLanguage = value;
					}
				}
			}

			public string languagePath{
				get{
					return _dynamicFont[useLanguage].path;
				}
			}

			public int languageCount{
				get{
					return _dynamicFont.Length;
				}
			}

			public int numOfLine{
				get{
					// Reading recomputes lazily whenever _numOfLine differs from
					// previousNumOfLine, e.g. after the setter or deserialization; when _numOfLine
					// is 0 this also replaces it with the auto-chosen count, so a read can change
					// the value it returns. The setter alone never recomputes.
					if(_numOfLine != previousNumOfLine)
					{
						ResetSetting();
					}
					return _numOfLine;
				}
				set{
					_numOfLine = value;
				}
			}	// １画面に表示される行数

			private void AutoResetSetting()
			{
				// Worked example with the default info: a screen 3.885 inches wide gives t =
				// (3.885 - 1.96) / 3.85 = 0.5, so 16 + floor(9 * 0.5) = 20 lines, heightToWidth
				// 1.2 and cellToFontSize 0.85.
				int numOfLine = info.minNumOfLine;
				float heightToWidth = info.minHeightToWidth;
				float cellToFontSize = info.minCellToFontSize;
				float dpi = Screen.dpi;
				// Screen.dpi is 0 when the platform cannot report it, and then the min values are
				// kept instead of dividing by zero.
				if(dpi > 0f)
				{
					// Uses the monitor's current resolution width, not the window width.
					float screenWidthInch = Screen.currentResolution.width / dpi;
					if(screenWidthInch >= info.maxScreenInch)
					{
						numOfLine = info.maxNumOfLine;
						heightToWidth = info.maxHeightToWidth;
						cellToFontSize = info.maxCellToFontSize;
					}
					else if(screenWidthInch <= info.minScreenInch)
					{
						numOfLine = info.minNumOfLine;
						heightToWidth = info.minHeightToWidth;
						cellToFontSize = info.minCellToFontSize;
					}
					else
					{
						float t = (screenWidthInch - info.minScreenInch) / (info.maxScreenInch - info.minScreenInch);
						// FloorToInt means the count only reaches maxNumOfLine at the upper bound
						// itself; the two ratios interpolate without rounding.
						numOfLine = info.minNumOfLine + Mathf.FloorToInt((info.maxNumOfLine - info.minNumOfLine) * t);
						heightToWidth = info.minHeightToWidth + (info.maxHeightToWidth - info.minHeightToWidth) * t;
						cellToFontSize = info.minCellToFontSize + (info.maxCellToFontSize - info.minCellToFontSize) * t;
					}
				}
				ResetSetting(numOfLine, heightToWidth, cellToFontSize);
			}

			public void ResetSetting()
			{
				// A line count of 0 means "choose from screen size"; any other value is used as
				// given with the stored ratios.
				if(_numOfLine == 0)
				{
					AutoResetSetting();
				}
				else
				{
					ResetSetting(_numOfLine);
				}
			}

			private void ResetSetting(int numOfLine)
			{
				ResetSetting(numOfLine, heightToWidth, cellToFontSize);
			}

			private void ResetSetting(int numOfLine, float heightToWidth, float cellToFontSize)
			{
				this._numOfLine = numOfLine;
				// Example: baseLayerWidth 440 and 20 lines give cellWidth 22, cellHeight 22 * 1.2
				// = 26.4 and size CeilToInt(22 * 0.85 = 18.7) = 19. A count of 0 never arrives
				// here through ResetSetting(), which sends 0 to the auto path.
				cellWidth = (float)baseLayerWidth / numOfLine;
				cellHeight = cellWidth * heightToWidth;
				size = Mathf.CeilToInt(cellWidth * cellToFontSize);
				// Recording the count makes the numOfLine getter stop recomputing until the count
				// changes again.
				previousNumOfLine = numOfLine;
			}

			public void DebugInfo()
			{
				Debug.Log("  Text -----");
				Debug.Log("    Font: " + _dynamicFont.Length);
				Debug.Log("    BaseLayer: " + baseLayerWidth);
			}

			[Serializable]
			public class Language
			{
				public Font dynamicFont;
				public string path;
			}
		}

		/// <summary>
		/// フリック情報
		/// </summary>
		[Serializable]
		public class Flick
		{
			public float time;				// フリック判定時間[sec]
			public float distance;			// フリック感度

			public Flick(float time, float distance)
			{
				this.time = time;
				this.distance = distance;
			}
		}
		
		/// <summary>
		/// 画像パス系
		/// </summary>
		[Serializable]
		public class Path
		{
			public string pathList;					// 必要なパスリストファイル名
			public string basePath;
			public string scriptDir;
			public string imageDir;
			public string soundDir;
			public string utilityDir;				// ユーティリティ系データが入ってるディレクトリ
			public string firstScriptFilename;		// 第一話に相当するシナリオファイル名
			public string defineFilename;			// 定義ファイルの名前
			public string topScriptFilename;		// トップ画面で表示するシナリオファイル名

			public Path()
			{
				pathList = string.Empty;
				basePath = string.Empty;
				scriptDir = string.Empty;
				imageDir = string.Empty;
				soundDir = string.Empty;
				firstScriptFilename = string.Empty;
				defineFilename = string.Empty;
				topScriptFilename = string.Empty;
			}
		}

		/// <summary>
		/// 色情報
		/// </summary>
		[Serializable]
		public class ColorInfo
		{
			/// <summary>
			/// Entries with a null or empty name are skipped when the color dictionary is built,
			/// and a later entry with the same name replaces an earlier one.
			/// </summary>
			public string name;
			public Color color;
		}

		/// <summary>
		/// 選択肢情報
		/// </summary>
		[Serializable]
		public class Selection
		{
			public string name;
			public string prefabName;
			public int numOfColumn;

			public Selection(string name, string prefabName, int numOfColumn)
			{
				this.name = name;
				this.prefabName = prefabName;
				this.numOfColumn = numOfColumn;
			}
		}

		/// <summary>
		/// テキストセット
		/// </summary>
		[Serializable]
		public class TextSet
		{
			/// <summary>
			/// name becomes the key in the textSet dictionary, with the same empty-name skipping
			/// and later-wins rule as colors.
			/// </summary>
			public string name;
			public string textLayer;
			public string nameLayer;

			public TextSet(string name, string textLayer, string nameLayer)
			{
				this.name = name;
				this.textLayer = textLayer;
				this.nameLayer = nameLayer;
			}
		}



		//=========================================================================================
		// 定数
		//=========================================================================================
		public const string DEFAULT_KEY = "def";				// デフォルト設定の指定に使われるキー

		//=========================================================================================
		// 変数
		//=========================================================================================
		// 元データ
		[SerializeField]private int _width;					// 横幅
		[SerializeField]private int _height;					// 縦幅
		[SerializeField]private int _effectwidth;					// エフェクト用の横幅
		[SerializeField]private int _effectheight;					// エフェクト用の縦幅
		/// <summary>
		/// Divisors for imageScale; a zero here makes the float division yield infinity rather than
		/// throw.
		/// </summary>
		[SerializeField]private int _imageWidth;				// 画像の基準横幅
		[SerializeField]private int _imageHeight;				// 画像の基準縦幅
		/// <summary>
		/// Divisors for scriptScale, with the same zero behaviour.
		/// </summary>
		[SerializeField]private int _scriptWidth;				// 台本上の横幅（座標表現に使用）
		[SerializeField]private int _scriptHeight;			// 台本上の縦幅（座標表現に使用）
		[SerializeField]private Orientation _orientation;		// 方向
		/// <summary>
		/// _Initialize overwrites only its width and height from _width and _height; x and y keep
		/// their serialized values.
		/// </summary>
		[SerializeField]private Rect _rectForCentering;		// 中央決め用のRect
		[SerializeField]private int _fps;						// FPS
		[SerializeField]private Flick _flick;					// フリック系
		[SerializeField]private int _historyLength;			// 履歴の長さ

		/// <summary>
		/// Auto is replaced by a concrete location at the end of _Initialize.
		/// </summary>
		[SerializeField]private DataLocation _location = DataLocation.Auto;		// データの保存場所

		[SerializeField]private ColorInfo[] _color;				// 色たち
		private Dictionary<string, Color> _colorDictionary = new Dictionary<string, Color>();

		[SerializeField]private string[] _shakeLayerName;
		private List<string> _shakeLayerNameList = new List<string>();

		[SerializeField]private Path _windowPath;				// パス関連
		[SerializeField]private Path _phoneResourcePath;		// パス関連
		[SerializeField]private Path _phoneDownloadPath;		// パス関連
		[SerializeField]private Path _phoneSDPath;			// パス関連
		[SerializeField]private Text _text;					// テキスト表示設定
		[SerializeField]private TextSet[] _textSet;
		private Dictionary<string, TextSet> _textSetDictionary = new Dictionary<string, TextSet>();
		[SerializeField]private Layer[] _layer;				// レイヤー設定
		/// <summary>
		/// A separate list built from _layer at Initialize; the static layer property returns this
		/// list, so later changes to the _layer array order, e.g. by LayerSort, do not show through
		/// it.
		/// </summary>
		private List<Layer> _layerList = new List<Layer>();
		[SerializeField]private Selection[] _selection;
		private List<Selection> _selectionList = new List<Selection>();

		//=========================================================================================
		// 処理
		public Setting()
		{
		}

		/// <summary>
		/// デバッグ情報を表示
		/// </summary>
		public void DebugInfo()
		{
			// Prints both _layer and _layerList, which can show where they diverge after LayerSort
			// or later JSON appends.
			Debug.Log("Setting -----");
			_text.DebugInfo();

			Debug.Log("Layer: ");
			foreach(Layer v in _layer)
			{
				v.DebugInfo();
			}
			Debug.Log("LayerList: ");
			foreach(Layer v in _layerList)
			{
				v.DebugInfo();
			}
		}

		//=========================================================================================
		#region Getter/Setter
		public static int width
		{
			// Every static property here reads and writes through the singleton instance; width
			// and height setters are private, so outside code can only change them through
			// Initialize.
			get{ return instance._width; }
			private set{ instance._width = value; }
		}
		
		public static int height
		{
			get{ return instance._height; }
			private set{ instance._height = value; }
		}

		public static int effectwidth
		{
			get{ return instance._effectwidth; }
			private set{ instance._effectwidth = value; }
		}
		
		public static int effectheight
		{
			get{ return instance._effectheight; }
			private set{ instance._effectheight = value; }
		}

		public static int imageWidth
		{
			get{ return instance._imageWidth; }
			set{ instance._imageWidth = value; }
		}

		public static int imageHeight
		{
			get{ return instance._imageHeight; }
			set{ instance._imageHeight = value; }
		}
		
		public static int scriptWidth
		{
			get{ return instance._scriptWidth; }
			set{ instance._scriptWidth = value; }
		}
		
		public static int scriptHeight
		{
			get{ return instance._scriptHeight; }
			set{ instance._scriptHeight = value; }
		}
		
		public static Orientation orientation
		{
			get{ return instance._orientation; }
			set{ instance._orientation = value; }
		}
		
		/// <summary>
		/// 現在の設定での画像ファイルに対するスケールを返す。
		/// </summary>
		public static Vector2 imageScale
		{
			get{ return new Vector2(imageScaleX, imageScaleY); }
		}

		/// <summary>
		/// 現在の設定での画像ファイルに対するX座標スケールを返す。
		/// </summary>
		public static float imageScaleX
		{
			// Example: _width 1280 over _imageWidth 640 gives 2, so a 100-pixel image position
			// becomes 200.
			get{ return (float)instance._width / (float)instance._imageWidth; }
		}

		/// <summary>
		/// 現在の設定での画像ファイルに対するY座標スケールを返す。
		/// </summary>
		public static float imageScaleY
		{
			get{ return (float)instance._height / (float)instance._imageHeight; }
		}

		//=========================================================================================
		/// <summary>
		/// 現在の設定での台本に対するスケールを返す。
		/// </summary>
		public static Vector2 scriptScale
		{
			get{ return new Vector2(scriptScaleX, scriptScaleY); }
		}
		
		/// <summary>
		/// 現在の設定での台本に対するX座標スケールを返す。
		/// </summary>
		public static float scriptScaleX
		{
			// Example: _width 1280 over _scriptWidth 640 gives 2, the factor that turns script
			// coordinates into screen coordinates.
			get{ return (float)instance._width / (float)instance._scriptWidth; }
		}
		
		/// <summary>
		/// 現在の設定での台本に対するY座標スケールを返す。
		/// </summary>
		public static float scriptScaleY
		{
			get{ return (float)instance._height / (float)instance._scriptHeight; }
		}

		//=========================================================================================
		public static Rect rectForCentering
		{
			get{ return instance._rectForCentering; }
		}
		
		public static int fps
		{
			get{ return instance._fps; }
		}
		
		public static Flick flick
		{
			get{ return instance._flick; }
		}
		
		public static int historyLength
		{
			get{ return instance._historyLength; }
		}

		public static Dictionary<string, Color> color
		{
			// Returns the live dictionary, so changes by callers are seen by every other reader.
			get{ return instance._colorDictionary; }
		}

		public static List<string> shakeLayerName
		{
			get{ return instance._shakeLayerNameList; }
		}

		public static DataLocation location
		{
			get{ return instance._location; }
			set{ instance._location = value; }
		}
		
		public static Path windowPath
		{
			get{ return instance._windowPath; }
		}

		public static Path phoneResourcePath
		{
			get{ return instance._phoneResourcePath; }
		}

		public static Path phoneDownloadPath
		{
			get{ return instance._phoneDownloadPath; }
		}

		public static Path phoneSDPath
		{
			get{ return instance._phoneSDPath; }
		}

		public static Text text
		{
			get{ return instance._text; }
		}

		public static Dictionary<string, TextSet> textSet
		{
			get{ return instance._textSetDictionary; }
		}

		public static List<Layer> layer
		{
			get{ return instance._layerList; }
		}

		/// <summary>
		/// レイヤーをソートする（設定ファイル側の順番を変更しないと再度実行時にリセットされるのであまり意味がない）
		/// </summary>
		[ContextMenu("Layer Sort")]
		public void LayerSort()
		{
			// Null, empty and single-element arrays are already in order.
			if(_layer == null || _layer.Length <= 1){
				return;
			}

			List<Layer> list = _layer.ToList();
			// B compared to A sorts by z descending, e.g. z values 5, 10, 1 become 10, 5, 1;
			// List.Sort is not stable, so layers with equal z may change relative order.
			list.Sort(delegate(Layer A, Layer B) { return B.z.CompareTo(A.z);});
			_layer = list.ToArray();
			list.Clear();
			list = null;
		}

		public static List<Selection> selection
		{
			get{ return instance._selectionList; }
		}

		#endregion

		/// <summary>
		/// 静的関数版デバッグ情報を表示
		/// </summary>
		public static void StaticDebugInfo()
		{
			instance.DebugInfo();
		}

		//=========================================================================================
		#region PROTECTED FUNCTION
		/// <summary>
		/// Dictionaryを元に設定を書き換える
		/// </summary>
		protected void _OverwriteSetting(Dictionary<string, object> settings)
		{
		}
		
		/// <summary>
		/// 初期化
		/// </summary>
		public static void Initialize()
		{
			// Must run before the collection properties and text metrics are used; they are empty
			// or uncomputed until then.
			instance._Initialize();
		}
		
		/// <summary>
		/// 初期化
		/// </summary>
		protected void _Initialize()
		{
			Debug.Log("Setting Initialize");

			Dictionary<string, object> setting_json = new Dictionary<string, object>();
			// Built-in resource text comes first and the file beside the executable is merged
			// after it, both into the same accumulated dictionary.
			string base_json = ObnedorResourceTools.LoadResourceText("Settings-common");		// Setting設定読み込み
			setting_json = ObnedorTools.MergeDictionary(setting_json, ObnedorTools.DeserializeJson(base_json) as Dictionary<string, object>);
			string file_json = ObnedorResourceTools.ReadTextFile(ResourceManager.GetExecPath() + "/Settings-common.json");	// 実行パス上のSetting設定読み込み
			setting_json = ObnedorTools.MergeDictionary(setting_json, ObnedorTools.DeserializeJson(file_json) as Dictionary<string, object>);

			// This first pass applies the common settings so _orientation is known before choosing
			// which orientation-specific JSON to load.
			_InitializeOverrideSetting(setting_json);
			
			// Landscape is the default; only a Portrait orientation after the first pass switches
			// to the portrait files.
			string orientation = "landscape";	// 返還用に一旦文字列入れてる
			
			if(_orientation == Orientation.Portrait)
			{
				orientation = "portrait";
			}

			base_json = ObnedorResourceTools.LoadResourceText("Settings-" + orientation);					// 方向別のjsonを読み込み
			setting_json = ObnedorTools.MergeDictionary(setting_json, ObnedorTools.DeserializeJson(base_json) as Dictionary<string, object>);	// 連想配列に変換して追加

			file_json = ObnedorResourceTools.ReadTextFile(ResourceManager.GetExecPath() + "/Settings-" + orientation + ".json");	// 実行パス上のSetting設定読み込み
			setting_json = ObnedorTools.MergeDictionary(setting_json, ObnedorTools.DeserializeJson(file_json) as Dictionary<string, object>);

			// The second pass reapplies every key of the fully merged dictionary; layer entries
			// are matched by name, so common entries seen again update the same Layer objects
			// instead of adding duplicates.
			_InitializeOverrideSetting(setting_json);
			
			_rectForCentering.width = _width;
			_rectForCentering.height = _height;

			if(_color != null){
				foreach(ColorInfo info in _color){
					if(string.IsNullOrEmpty(info.name)){
						continue;
					}
					// Indexer assignment rather than Add, so duplicate names overwrite instead of
					// throwing.
					_colorDictionary[info.name] = info.color;
				}
			}

			if(_textSet != null){
				foreach(TextSet ts in _textSet){
					if(string.IsNullOrEmpty(ts.name)){
						continue;
					}
					_textSetDictionary[ts.name] = ts;
				}
			}

			if(_shakeLayerName != null){
				// Replaces the list instance; a list obtained earlier from shakeLayerName is not
				// updated.
				_shakeLayerNameList = _shakeLayerName.ToList();
			}

			if(_selection != null){
				_selectionList = _selection.ToList();
			}

			// Taken after both override passes so layers appended from JSON are included.
			_layerList = _layer.ToList();

			// Runs after the overrides so a numOfLine and baseLayerWidth read from JSON are used
			// for the cell metrics.
			text.ResetSetting();

			// データ格納場所が設定されていない場合、現在のプラットフォームから定める
			if(location == DataLocation.Auto)
			{
				// Android and iPhone always use PhoneDownload; every other platform uses
				// PhoneDownload only when the UniLib editor preference for downloading resources
				// is on, otherwise WindowsLocal.
				switch(Application.platform)
				{
				case RuntimePlatform.Android:
					location = DataLocation.PhoneDownload;
					break;
				case RuntimePlatform.IPhonePlayer:
					location = DataLocation.PhoneDownload;
					break;
				default:
					// 制作環境などからのダウンロード
					if(UniLibEditorPrefsConfig.IsDownloadResource)
					{
						location = DataLocation.PhoneDownload;
					}
					else
					{
						location = DataLocation.WindowsLocal;
					}
					break;
				}
			}	
		}

		/// <summary>
		/// 読み込んできた設定データを反映させる
		/// </summary>
		protected void _InitializeOverrideSetting(Dictionary<string, object> setting_json)
		{
			// Each read passes the current value as the fallback, so keys absent from the JSON
			// keep what serialization or the previous pass set.
			_width = ObnedorTools.GetDictionaryValue<int>(setting_json, "width", _width, true);
			_height = ObnedorTools.GetDictionaryValue<int>(setting_json, "height", _height, true);
			_imageWidth = ObnedorTools.GetDictionaryValue<int>(setting_json, "imageWidth", _imageWidth, true);
			_imageHeight = ObnedorTools.GetDictionaryValue<int>(setting_json, "imageHeight", _imageHeight, true);
			_scriptWidth = ObnedorTools.GetDictionaryValue<int>(setting_json, "scriptWidth", _scriptWidth, true);
			_scriptHeight = ObnedorTools.GetDictionaryValue<int>(setting_json, "scriptHeight", _scriptHeight, true);

			string orientation_str = _orientation == Orientation.Landscape ? "landscape" : "portrait";
			orientation_str = ObnedorTools.GetDictionaryValue<string>(setting_json, "orientation", orientation_str, true);
			// Compared case-insensitively; any value other than "landscape" yields Portrait.
			_orientation = orientation_str.ToLower().Equals("landscape") ? Orientation.Landscape : Orientation.Portrait;

			List<object> layerData = ObnedorTools.GetDictionaryValue<List<object>>(setting_json, "layer", null, true);
			if(layerData != null)
			{
				// Each element of the "layer" list is cast to a dictionary by the foreach.
				foreach(Dictionary<string, object> layerDictionary in layerData)
				{
					string name = ObnedorTools.GetDictionaryValue<string>(layerDictionary, "name", string.Empty, true);
					Layer targetLayer = null;
					if(_layer == null)
					{
						// Lets a JSON-only layer list work even when no layers were serialized.
						_layer = new Layer[0];
					}
					foreach(Layer layer in _layer)
					{
						// Exact, case-sensitive match; the first layer with that name is the one
						// updated.
						if(layer.name.Equals(name))
						{
							targetLayer = layer;
							break;
						}
					}
					if(targetLayer == null)
					{
						// Unknown names become new layers appended to _layer, type Text unless the
						// entry's "type" says otherwise.
						targetLayer = new Layer(name, LayerType.Text, null, 0, 0, 0);
						_layer = ObnedorTools.AppendArray(_layer, 1, targetLayer);
					}
					var enumSet = Enum.GetValues(typeof(LayerType));
					// The type string is compared case-insensitively with each LayerType name; an
					// empty or unknown string leaves the layer's type unchanged.
					string t = ObnedorTools.GetDictionaryValue<string>(layerDictionary, "type", null, true);
					if(string.IsNullOrEmpty(t) == false)
					{
						foreach(LayerType lt in enumSet)
						{
							if(t.ToUpper().Equals(lt.ToString().ToUpper()))
							{
								targetLayer.type = lt;
							}
						}
					}
					targetLayer.x = ObnedorTools.GetDictionaryValue<float>(layerDictionary, "x", targetLayer.x, true);
					targetLayer.y = ObnedorTools.GetDictionaryValue<float>(layerDictionary, "y", targetLayer.y, true);
					targetLayer.z = ObnedorTools.GetDictionaryValue<float>(layerDictionary, "z", targetLayer.z, true);
					targetLayer.width = ObnedorTools.GetDictionaryValue<int>(layerDictionary, "width", targetLayer.width, true);
					targetLayer.height = ObnedorTools.GetDictionaryValue<int>(layerDictionary, "height", targetLayer.height, true);
					targetLayer.image = ObnedorTools.GetDictionaryValue<string>(layerDictionary, "image", targetLayer.image, true);
					// is_active is stored in JSON as an int, so the current bool goes through
					// BoolToInt as the fallback and the result back through IntToBool.
					targetLayer.isActive = ObnedorTools.IntToBool(ObnedorTools.GetDictionaryValue<int>(layerDictionary, "is_active", ObnedorTools.BoolToInt(targetLayer.isActive), true));
					targetLayer.cursorPrefabName = ObnedorTools.GetDictionaryValue<string>(layerDictionary, "cursorPrefabName", targetLayer.cursorPrefabName, true);
				}
			}
			Dictionary<string, object> textData = ObnedorTools.GetDictionaryValue<Dictionary<string, object>>(setting_json, "text", null, true);
			if(textData != null)
			{
				// The fallback read goes through the numOfLine getter, which may recompute the
				// metrics with the old count first; _Initialize recomputes them afterwards through
				// text.ResetSetting.
				_text.numOfLine = ObnedorTools.GetDictionaryValue<int>(textData, "numOfLine", _text.numOfLine, true);
				_text.interval = ObnedorTools.GetDictionaryValue<float>(textData, "interval", _text.interval, true);
				_text.baseLayerWidth = ObnedorTools.GetDictionaryValue<int>(textData, "baseLayerWidth", _text.baseLayerWidth, true);
				// cellToFontSize is not read from JSON and keeps its serialized value.
				_text.heightToWidth = ObnedorTools.GetDictionaryValue<float>(textData, "heightToWidth", _text.heightToWidth, true);
			}
		}

		/// <summary>
		/// テキストの表示行数を手動で設定する。
		/// </summary>
		public static void InitializeTextSetting(int line)
		{
			// Clamped to 16..25, so e.g. 30 becomes 25.
			if(line < Text.MIN_LINE) line = Text.MIN_LINE;
			if(line > Text.MAX_LINE) line = Text.MAX_LINE;

			float settingRatio = (((float)line - (float)Text.MIN_LINE) + 0.001f) / ((float)Text.MAX_LINE - (float)Text.MIN_LINE);
			int fontSizeDifference = Mathf.CeilToInt((Text.MIN_LINE_SIZE - Text.MAX_LINE_SIZE) * settingRatio);	
			InitializeTextSetting(line, Text.MIN_LINE_SIZE - fontSizeDifference);
		}

		/// <summary>
		/// テキスト入力行数とフォントサイズを手動で設定する
		/// </summary>
		private static void InitializeTextSetting(int line, int size)
		{
			// Width comes from the layer named exactly "Text" in the layer list; without one it
			// stays 0, which makes cellWidth and cellHeight 0.
			int width = 0;
			foreach(Layer se in layer)
			{
				if(se.name.Equals("Text"))
				{
					width = se.width;
					break;
				}
			}
			float cellWidth = (float)width / line;
			// Example: width 440 and 20 lines give cellWidth 22 and a factor 1.1 * 36 / 32 =
			// 1.2375, so cellHeight ≈ 27.2; at 16 lines the factor is exactly 1.1.
			float cellHeight = cellWidth * (Text.WIDTH_TO_HEIGHT * (((float)line+16.0f)/32.0f));	// 横と縦の大きさの差を滑らかにする
			Text text = instance._text;	// フォントや自動設定の情報はそのまま使う
			text.size = size;
			text.cellWidth = cellWidth;
			text.cellHeight = cellHeight;
			text.interval = 0.04f;
			// Setting previousNumOfLine after numOfLine stops the getter from recomputing and
			// overwriting these hand-set metrics from baseLayerWidth.
			text.numOfLine = line;
			text.previousNumOfLine = line;
			text.notPermittedAtStartCharacters = ",)]｝、〕〉》」』】〙〗〟’”｠»ゝゞァィゥェォッャュョヵヶぁぃぅぇぉっゃゅょゕゖ　‐゠–〜～?!‼⁇⁈⁉・:;/。.";		// 行頭禁則文字（長音記号を除く）
			text.notPermittedAtEndCharacters =   "([｛〔〈《「『【〘〖〝‘“｟«";													// 行末禁則文字

			// Text is a class, so this reassigns the same object that was already changed above.
			instance._text = text;
		}

		/// <summary>
		/// 画面サイズに応じて自動でテキストフォントや表示行数等を設定する
		/// </summary>
		public static void InitializeTextSetting()
		{
			int line = Text.MIN_LINE;	// 0除算回避用初期値を元に判定しているのでデバッグの時は値をここで替えると幸せになれるかも。
			int size = Text.MIN_LINE_SIZE;
			// Starts from the minimum so an unknown dpi of 0 falls back to 16 lines at size 30.
			float dpi = Screen.dpi;
			if(dpi > 0f)
			{
				float screenWidthInch = Screen.currentResolution.width / dpi;
				if(screenWidthInch >= Text.IPAD_WIDTH_INCH)
				{
					line = Text.MAX_LINE;
					size = Text.MAX_LINE_SIZE; 			
				}
				else if(screenWidthInch <= Text.IPHONE_WIDTH_INCH)
				{
					line = Text.MIN_LINE;
					size = Text.MIN_LINE_SIZE;
				}
				else
				{
					float settingRatio = (screenWidthInch - Text.IPHONE_WIDTH_INCH) / (Text.IPAD_WIDTH_INCH - Text.IPHONE_WIDTH_INCH);
					int lineDifference = Mathf.FloorToInt((Text.MAX_LINE - Text.MIN_LINE) * settingRatio);
					line = Text.MIN_LINE + lineDifference;
					int fontSizeDifference = Mathf.CeilToInt((Text.MIN_LINE_SIZE - Text.MAX_LINE_SIZE) * settingRatio);	
					size = Text.MIN_LINE_SIZE - fontSizeDifference;
				}
			}
			InitializeTextSetting(line, size);
		}

		#endregion PROTECTED FUNCTION
	}
}
