/*
 * Creates layers and changes an existing layer's group, depth, sort order and position from tag
 * options. Do first lets the fixed-layer and pair-layer checks handle the tag. It then stores the
 * options in fields that the Do_ helpers read. Finally it either creates a layer or edits the
 * layer named by def, running the edits in the order group, depth, sort, position.
 */
using UnityEngine;
using System.Collections.Generic;
using ScenarioEngine.Plugin;

namespace ScenarioEngine.Plugin{
public class LayerController : Plugin {

	private const string KEY_CREATE = "c";//真偽
	private const string KEY_TYPE = "t";//レイヤタイプ

	private const string KEY_FOREGROUND1 = "foreground";
	private const string KEY_FOREGROUND2 = "++";
	private const string KEY_BACKMOST1 = "backmost";
	private const string KEY_BACKMOST2 = "--";
	private const string KEY_FRONT1 = "front";
	private const string KEY_FRONT2 = "+";
	private const string KEY_REAR1 = "rear";
	private const string KEY_REAR2 = "-";

	/// <summary>
	/// Accepts an integer depth or one of the word/sign pairs below. Both forms of a pair lead to
	/// the same Layer call.
	/// </summary>
	public const string KEY_DEPTH = "dp";//<uint:0, "foreground":"++", "backmost":"--", "n":"+", "f":"-">

	public const string KEY_SORT = "st";//<int:MIN~MAX>+
	public const string KEY_SORT_PADDING = "pd";//<1,2,3,4...> ={10} | 指定場合は{st}より前指定が必須

	/// <summary>
	/// Used when pd is absent.
	/// </summary>
	private const int DEFAULT_SORT_PADDING = 10;

	private const string KEY_GROUP = "g";//lyrmng用途=mng { "mngbg":"mngbg" | "mngchara":"mngchara" }

	private const string KEY_POSITION = "p";//ピクセル位置<Text> " or "c"

	private const string KEY_POSITION_STAND = "n";
	private const string KEY_POSITION_CENTER = "c";

	private Dictionary<string, string> option;
	private Actor.SystemOption systemOption;

	public LayerController( Actor actor ) : base ( actor ){
		//nothing
	}

	/// <summary>
	/// Skip repeats the fixed and pair checks and then calls Do, which runs them again before
	/// applying the remaining options.
	/// </summary>
	public override void Skip(Dictionary<string, string> option, Actor.SystemOption systemOption){
		//固定描画レイヤ
		if (RegistFixedParam (option)) {
			return;
		}
		ApplyFixedParam (option);

		if (RegistPairParam (option)) {
			return;
		}
		ApplyPairParam (option);
		//pairの場合は以下を抜ける
		Do (option, systemOption);
	}

	public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption) {

		//固定描画レイヤは登録して終わる
		if (RegistFixedParam (option)) {
			return;
		}
		ApplyFixedParam (option);
		
		if (RegistPairParam (option)) {
			return;
		}
		ApplyPairParam (option);

		// Stored before the helpers run, because Do_Create and the other Do_ methods read
		// this.option rather than a parameter.
		this.option = option;
		this.systemOption = systemOption;

		//作成のみの場合は終了
		if (Do_Create ()) {
			return;
		}

		//デフォルトパラメータは、以降の操作全て。（省略忌避）
		string layerName = null;
		if (option.ContainsKey ("def")) {
			layerName = option ["def"];
		}

		// An empty or missing def, or an unknown layer below, ends the command with no change.
		if (string.IsNullOrEmpty (layerName)) {
			return;
		}
		
		Layer layer = LayerManager.GetLayer<Layer>(layerName);
		if (layer == null) {
			return;
		}

		Do_Group(layer);

		Do_Depth (layer);
		Do_DepthSort (layer);

		Do_Position (layer);
	}


	protected bool Do_Create()
	{
		string create = null;
		if (option.ContainsKey (KEY_CREATE)) {
			create = option [KEY_CREATE];
		}

		if (string.IsNullOrEmpty (create)) {
			return false;
		}

		string type = null;
		if (option.ContainsKey (KEY_TYPE)) {
			type = option [KEY_TYPE];
		}

		if (string.IsNullOrEmpty (type)) {
			return false;
		}

		Setting.LayerType layerType = Setting.LayerType.Normal;
		try {
			
			// Enum.Parse is case-sensitive here and also accepts numeric strings. A failure is
			// caught and reported as false.
			layerType = (Setting.LayerType) System.Enum.Parse(
				typeof(Setting.LayerType),type);
			
		}catch {

			return false;
		}

		LayerManager.instance.CreateLayer(create, layerType);
		return true;
	}

	protected void Do_Group(Layer layer)
	{
		string setname = null;
		if (option.ContainsKey (KEY_GROUP)) {
			setname = option [KEY_GROUP];
		}

		if (string.IsNullOrEmpty (setname)) {
			return;
		}

		layer.SetGroup (setname);
	}
	
	protected void Do_Depth(Layer layer)
	{
		string depth = null;
		if (option.ContainsKey (KEY_DEPTH)) {
			depth = option [KEY_DEPTH];
		}

		if (string.IsNullOrEmpty (depth)) {
			return;
		}

		switch (depth) {
		case KEY_FOREGROUND1:
		case KEY_FOREGROUND2:
			layer.SetForeground ();
			break;
		case KEY_BACKMOST1:
		case KEY_BACKMOST2:
			layer.SetBackmost ();
			break;

		case KEY_FRONT1:
		case KEY_FRONT2:
			layer.SetFront ();
			break;
		case KEY_REAR1:
		case KEY_REAR2:
			layer.SetRear ();
			break;
		
		default:
			// The result is truncated to int, and SetDepth is skipped when it equals the current
			// depth.
			int intDepth = (int)Plugin.ParseFloat(depth, layer.depth);

			if(intDepth != layer.depth){
				layer.SetDepth(intDepth);
			}
			break;
		}
	}
	
	protected void Do_DepthSort(Layer layer)
	{
		string sort = null;
		if (option.ContainsKey (KEY_SORT)) {
			sort = option [KEY_SORT];
		}

		if (string.IsNullOrEmpty (sort)) {
			return;
		}

		// int.MinValue serves as the no-value marker, so a sort value that yields int.MinValue is
		// ignored.
		int intSort = (int)Plugin.ParseFloat(sort, int.MinValue);
		if (intSort <= int.MinValue) {
			return;
		}

		int padding = DEFAULT_SORT_PADDING;
		if (option.ContainsKey (KEY_SORT_PADDING)) {
			
			// E.g. st=3 with pd absent calls SetDepthSort(3, 10).
			padding = (int)Plugin.ParseFloat(option[KEY_SORT_PADDING], DEFAULT_SORT_PADDING);
		}
		layer.SetDepthSort (intSort, padding);
	}

	protected void Do_Position(Layer layer)
	{
		string position = null;
		if (option.ContainsKey (KEY_POSITION)) {
			position = option [KEY_POSITION];
		}

		if (string.IsNullOrEmpty (position)) {
			return;
		}

		// Expects exactly "x,y"; any other number of parts leaves the position unchanged. y is
		// measured downward and is negated when stored.
		string [] ary = position.Split (',');
		if (ary == null || ary.Length != 2) {
			return;
		}

		float x = Plugin.ParseFloat(ary[0], layer.x);
		float y = Plugin.ParseFloat(ary[1], -layer.y);

		CombinationLayer combinationLayer = layer as CombinationLayer;

		UITexture uitex = null;
		if (layer.transform.childCount > 0) {
			uitex = layer.transform.GetChild (0).GetComponent<UITexture> ();
		}
		// A CombinationLayer's own uitex takes precedence over the first child's texture.
		if (combinationLayer) {
			uitex = combinationLayer.uitex;
		}
		if (uitex) {
			if (ary[0].Equals(KEY_POSITION_CENTER)) {
				// With Setting.width 1280 and a texture 400 wide, "c" gives x = 640 - 200 = 440,
				// and "n" keeps the current coordinate. Without a texture, these words are left to
				// ParseFloat.
				x = Setting.width / 2 - uitex.width / 2;
			} else if(ary[0].Equals(KEY_POSITION_STAND)) {
				x = layer.x;
			}
			if(ary[1].Equals(KEY_POSITION_CENTER)) {
				y = Setting.height / 2 - uitex.height / 2;
			}else if(ary[1].Equals(KEY_POSITION_STAND)) {
				y = -layer.y;
			}
		}

		// E.g. "440,100" stores vec2 (440, -100).
		layer.vec2 = new Vector2 (x, -y);
	}
}

}
