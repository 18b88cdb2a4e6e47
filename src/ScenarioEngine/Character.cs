/*
 * Each Character is one glyph of message-window text: a Layer holding a UILabel child plus
 * background and underline UISprite children, kept in two static pools. Create reuses the front of
 * unusedPool or builds a new one with _Create, moves it to usedPool and lays it out through
 * Initialize; Release resets it, moves it back to unusedPool and reparents it under the
 * PoolOfCharacter layer. Reserve fills the pool ahead of time, and Terminate, which
 * GetScenarioEngineDestroyDelegate chains after FontmapDestroy, empties both lists. A separate
 * fontmap Character holds a whole string under its own layer at y = -2000.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ScenarioEngine
{
    /// <summary>
    /// メッセージウインドウ上に表示される一文字
    /// Textを分割したもの
    /// </summary>
    public class Character : Layer
    {
        //フォントの格納場所
        const string FONT_PATH = "Fonts/FOT-NewCezannePro-M";

        /// <summary>
        /// ContinuousTextLayer sets this on fear-fade copies so that Update does not shake them.
        /// </summary>
        public bool isCopyObject = false;

        private Layer labelLayer;
        private Layer backgroundLayer;
        private Layer underlineLayer;

        #region Constant

        public const int DEFAULT_UNDERLINE_WIDTH = 2;
        public const int PADDING = 2;

        /// <summary>
        /// Parent for idle Characters, created by Reserve at y = -2000 and destroyed by Terminate;
        /// _Create and Release attach Characters to it only when it exists.
        /// </summary>
        private static Layer poolOfCharacter;
        public Font font;


        /// <summary>
        /// Create adds to usedPool and takes from the front of unusedPool first; Release moves a
        /// Character from usedPool to the end of unusedPool.
        /// </summary>
        static private LinkedList<Character> usedPool = new LinkedList<Character>();
        static private LinkedList<Character> unusedPool = new LinkedList<Character>();

        public static readonly Color DEFAULT_BACKGROUND = new Color(1f, 1f, 1f, 0f);
        public static readonly Color DEFAULT_UNDERLINE = new Color(1f, 1f, 1f, 0f);
        #endregion
        #region NGUI -Fon image method - 

        public static UIFont FontImage = null;

        /// <summary>
        /// Single Character holding the text given to CreateFontmap; FontmapDestroy only drops this
        /// reference and leaves its GameObject in place.
        /// </summary>
        static Character fontmap = null;

        #endregion

        /// <summary>
        /// Characters contained in this string get a narrower cell in Initialize when
        /// isAlphanumericHalf is true; it must be non-null then, because Initialize calls Contains
        /// on it.
        /// </summary>
        public static string alphanumeric { get; set; }
		public static bool isAlphanumericHalf { get; set; }
		/// <summary>
		/// Factor applied to cellWidth for those characters, e.g. 0.5 turns a cell of 24 into 12.
		/// </summary>
		public static float isAlphanumericHalfSize { get; set; }
		#region プロパティ

        /// <summary>
        /// 表示する値
        /// </summary>
        public string chara
        {
            get { return uiLabel.text; }
            set
            {
                // Unlike Initialize, which throws for any length but 1, this setter only logs and
                // still assigns the longer string.
                if (value.Length > 1)
                {
                    Debugger.Error("chara length is must 1");
                }
                uiLabel.text = value;
            }
        }

        /// <summary>
        /// フォントサイズ
        /// </summary>
        public int size { get; private set; }

        /// <summary>
        /// 文字送りの幅 
        /// </summary>
        public float cellWidth { get; private set; }

        /// <summary>
        /// 行送りの幅
        /// </summary>
        public float cellHeight { get; private set; }

        /// <summary>
        /// フォントを太くするかどうか
        /// </summary>
        public bool isBold { get; private set; }

        /// <summary>
        /// 文字の色
        /// </summary>
        public Color color
        {
            get { return uiLabel.color; }
            set { uiLabel.color = value; }
        }

        /// <summary>
        /// アルファ値
        /// </summary>
        public override float alpha
        {
            get
            {
                // With no UILabel attached yet, reads give 0 and writes are ignored.
                if (uiLabel != null)
                {
                    return uiLabel.alpha;
                }
                return 0;
            }
            set
            {
                if (uiLabel == null)
                {
                    return;
                }
                uiLabel.alpha = value;
            }
        }

        public override int depth
        {
            get { return uiLabel.depth; }
            set
            {
                // The label keeps the given depth, the underline sits one below and the background
                // two below, so the background is drawn under the underline and both under the
                // glyph; depth 0 gives -1 and -2.
                uiLabel.depth = value;
                underlineSprite.depth = value - 1;
                backgroundSprite.depth = value - 2;
            }
        }

        /// <summary>
        /// バックグラウンドカラー
        /// </summary>
        public Color background
        {
            get { return backgroundSprite.color; }
            set
            {
                // Setting a colour also shows the background layer, so Release deactivates it
                // again after resetting the colour.
                backgroundLayer.Activate();
                backgroundSprite.color = value;
            }
        }

        /// <summary>
        /// アンダーラインの色
        /// </summary>
        public Color underline
        {
            get { return underlineSprite.color; }
            set
            {
                underlineLayer.Activate();
                underlineSprite.color = value;
            }
        }

        /// <summary>
        /// アンダーラインの幅
        /// </summary>
        public int underlineWidth
        {
            get { return underlineSprite.height; }
            set
            {
                underlineLayer.Activate();
                // The sprite's y moves by half the height change: going from 2 to 6 gives delta 4
                // and y += 2.
                int delta = value - underlineSprite.height;
                underlineSprite.height = value;
                underlineLayer.y += delta / 2f;
            }
        }

        /// <summary>
        /// 文字ばらばら制御用
        /// 初期座標を取得
        /// </summary>
        public float initBaseX { get; set; }
		/// <summary>
		/// 文字ばらばら制御用
		/// 初期座標を取得
		/// </summary>
		public float initBaseY { get; set; }

		/// <summary>
		/// Created once in _Create on the "label" child layer and kept across every reuse from the
		/// pool.
		/// </summary>
		public UILabel uiLabel { get; private set; }

        public UISprite backgroundSprite { get; private set; }

        public UISprite underlineSprite { get; private set; }

        #endregion

        private static void FontmapDestroy()
        {
            fontmap = null;
        }

        public static ScenarioEngine.OnDestroyDelegate GetScenarioEngineDestroyDelegate()
        {
            // Clears the fontmap reference first, then runs Terminate.
            return new ScenarioEngine.OnDestroyDelegate(FontmapDestroy) + Terminate;
        }

        /// <summary>
        /// The first call creates fontmap and parents it under a new "FontMap" layer at y = -2000
        /// below the root; later calls only reset pivot, overflow, size and text. With no root
        /// layer on the first call, fontmap is created but not parented and its text is not set,
        /// and later calls skip parenting because fontmap is no longer null.
        /// </summary>
        static public void CreateFontmap(int fontsize, string characters)
        {
            if (fontmap == null)
            {
                fontmap = _Create();

                Layer root = LayerManager.GetRootLayer();
                if (root == null)
                {
                    return;
                }
                Layer poolOfFontmap = Layer.CreateLayer<Layer>("FontMap");
                root.AddChild(poolOfFontmap);

                poolOfFontmap.y = -2000;
                poolOfFontmap.AddChild(fontmap);
            }

            fontmap.uiLabel.pivot = UIWidget.Pivot.TopLeft;
            fontmap.uiLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
            fontmap.size = fontsize;
            fontmap.uiLabel.text = characters;
        }

        /// <summary>
        /// 必要数を一度に作っておく
        /// </summary>
        /// <param name="num">追加する個数</param>
        static public void Reserve(int num)
        {
            // num is treated as a target total: with 5 in use and 3 pooled, Reserve(10) builds 2
            // more; when the total already reaches num, none are built.
            num -= (usedPool.Count + unusedPool.Count);
            if (num < 0)
            {
                return;
            }

            Layer root = LayerManager.GetRootLayer();
            if (root == null)
            {
                return;
            }
            // The pool layer is created only here, so Characters built before the first Reserve
            // are not parented by _Create.
            if (poolOfCharacter == null)
            {
                poolOfCharacter = Layer.CreateLayer<Layer>("PoolOfCharacter");
                root.AddChild(poolOfCharacter);

                poolOfCharacter.y = -2000;
            }
            for (int i = 0; i < num; i++)
            {
                Character c = _Create();
                // Release gives new Characters the same reset state and parenting as returned
                // ones; its usedPool.Remove finds nothing for them and changes nothing.
                c.Release();
            }
        }

        static public Character Create(string chara, int size, float cellWidth, float cellHeight, bool isBold, Color color)
        {
            Character c = null;
            if (unusedPool.Count > 0)
            {
                c = unusedPool.First.Value;
                unusedPool.RemoveFirst();
            }

            if (c == null)
            {
                c = _Create();
            }

            usedPool.AddLast(c);

            // Initialize throws ScenarioEngineException for a string that is not one character
            // long, after c has already been added to usedPool.
            c.Initialize(chara, size, cellWidth, cellHeight, isBold, color);

            return c;
        }

        /// <summary>
        /// Textを表示する
        /// 表示数は深さ（SortOrder)を使って行っているので、深さの管理はTextMaskクラスが行う。
        /// </summary>
        public void LabelActivate()
        {
            // Shows only the label child; the Character layer itself is activated by Initialize.
            labelLayer.Activate();
        }

        public void MarkAsChanged()
        {
            uiLabel.MarkAsChanged();
            backgroundSprite.MarkAsChanged();
            underlineSprite.MarkAsChanged();
        }

        /// <summary>
        /// すべてのCharacterを削除する
        /// シーンのEND時に行っている
        /// </summary>
        static public void Terminate()
        {
            // Characters parented under poolOfCharacter are destroyed with its GameObject; ones
            // parented elsewhere are only dropped from the lists.
            usedPool.Clear();
            unusedPool.Clear();

            if (poolOfCharacter != null)
            {
                GameObject.Destroy(poolOfCharacter.gameObject);
                poolOfCharacter = null;
            }
        }

        /// <summary>
        /// Poolの中にCharacterを戻す
        /// </summary>
        public virtual void Release()
        {
            float ResetNum = 0f;
            //座標
			z = ResetNum;
            x = y = ResetNum;

			//深さ
            depth = 0;

            // These three setters each activate their layer, so the two Deactivate calls must come
            // after them.
            underlineWidth = DEFAULT_UNDERLINE_WIDTH;
            background = DEFAULT_BACKGROUND;
            underline = DEFAULT_UNDERLINE;

            backgroundLayer.Deactivate();
            underlineLayer.Deactivate();

            // Remove searches usedPool linearly.
            usedPool.Remove(this);
            unusedPool.AddLast(this);

            // Without a pool layer the Character stays under its current parent.
            if (poolOfCharacter != null)
            {
                poolOfCharacter.AddChild(this);
            }
        }

        public void StartAnimation()
        {
        }

        public void StopAnimation()
        {
        }

		private static Character _Create()
        {
            // Builds the Character with three child layers; the label font is loaded from
            // Resources at FONT_PATH and is null if the asset is missing or is not a Font.
            Character c = CreateLayer<Character>("Character");
            c.labelLayer = Layer.CreateLayer<Layer>("label");
            c.uiLabel = c.labelLayer.gameObject.AddComponent<UILabel>();
            c.uiLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
            c.uiLabel.trueTypeFont = Resources.Load(FONT_PATH) as Font;

            c.AddChild(c.labelLayer);

            c.backgroundLayer = Layer.CreateLayer<Layer>("background");
            c.backgroundSprite = c.backgroundLayer.gameObject.AddComponent<UISprite>();
            c.AddChild(c.backgroundLayer);

            // A white atlas lets the sprite colour alone tint it; the default colours have alpha
            // 0.
            Utility.AddWhiteAtlas(c.backgroundSprite);


            c.underlineLayer = Layer.CreateLayer<Layer>("underline");
            c.underlineSprite = c.underlineLayer.gameObject.AddComponent<UISprite>();
            c.AddChild(c.underlineLayer);

            Utility.AddWhiteAtlas(c.underlineSprite);

            // Both decorations start hidden; the background, underline and underlineWidth setters
            // show them.
            c.backgroundLayer.Deactivate();
            c.underlineLayer.Deactivate();

            if (poolOfCharacter != null)
            {
                poolOfCharacter.AddChild(c);
            }

            return c;
        }

        private void Initialize(string chara, int size, float cellWidth,
            float cellHeight, bool isBold, Color color)
        {
            if (chara.Length != 1)
            {
                throw new ScenarioEngineException("chara length is must 1");
            }

			if(isAlphanumericHalf && alphanumeric.Contains(chara))
			{
                cellWidth *= isAlphanumericHalfSize;
			}

            uiLabel.fontSize = size;
            if (isBold)
            {
                uiLabel.fontStyle = FontStyle.Bold;
            }
            else
            {
                uiLabel.fontStyle = FontStyle.Normal;
            }
            uiLabel.text = chara;

            // Centres the label in its cell: cellWidth 24 gives x = 12.
            labelLayer.x = cellWidth / 2;
            labelLayer.y = 0;                     //文字の下基準

            // The box extends PADDING past the label on each side: a 20 x 24 label gives a 24 x 28
            // sprite at (x - 2, y + 2), sized after the text is set so it follows the glyph under
            // ResizeFreely.
            backgroundLayer.x = labelLayer.x - PADDING;
            backgroundLayer.y = labelLayer.y + PADDING;

            backgroundSprite.width = uiLabel.width + PADDING + PADDING;
            backgroundSprite.height = uiLabel.height + PADDING + PADDING;

            underlineLayer.x = labelLayer.x - PADDING;
            // Placed from the label height: height 24 gives y = 0 + 2 - 12 - 1 = -11, with the
            // same width as the background.
            underlineLayer.y = labelLayer.y + PADDING - (uiLabel.height / 2f) - 1;

            underlineSprite.width = uiLabel.width + PADDING + PADDING;
            underlineSprite.height = DEFAULT_UNDERLINE_WIDTH;

            this.chara = chara;
            this.size = size;
            this.cellWidth = cellWidth;
            this.cellHeight = cellHeight;
            this.isBold = isBold;
            this.color = color;

			// The shake base is reset to the origin on every reuse.
			initBaseX = 0.0f;
			initBaseY = 0.0f;

            Activate();
        }

		public void Update()
		{
            // Shakes only while the parent layer's GameObject is named "Text" and this is not a
            // fear-fade copy; GetParentLayer must return a layer here.
            if (StateController.istextShake && GetParentLayer().gameObject.name == "Text" && !isCopyObject)
            {
				// A fresh random offset from the base each frame, between 0 and
				// StateController.textShakeWidth on each axis, makes the glyph jitter in place
				// rather than drift.
				x = initBaseX + UnityEngine.Random.Range(0, StateController.textShakeWidth);
				y = initBaseY + UnityEngine.Random.Range(0, StateController.textShakeWidth);
			}
		}
	}
}
