using UnityEngine;
using Obnedor;

/// <summary>
/// プレハブを保存するインスペクタクラス
/// </summary>
/// <remarks>
/// ScriptableObjectのアセットをResourcesからロードする
/// 汎用性を考えると、GameObject向けなので、GameObjectに変更した
/// </remarks>
public class OptionalManagerSettings : ScriptableObject {

	/// <summary>
	/// アセットの名前
	/// </summary>
	private const string settingsAssetName = "OptionalManagerSettings";
	
	/// <summary>
	/// 設定ファイルパス
	/// </summary>
	private const string settingsPath = "UniLibSettings/Resources";
	private const string settingsAssetExtension = ".asset";

	/// <summary>
	/// プレハブ群
	/// </summary>
	public GameObject[] prefabs;


	
	/// <summary>
	/// インスタンス
	/// </summary>
	private static OptionalManagerSettings instance;
	
	/// <summary>
	/// ロード処理
	/// </summary>
	/// <remarks>
	/// Resourcoesを使用してアセットをロードする
	/// なかったら空のインスタンスを作成する
	/// </remarks>
	private static OptionalManagerSettings Instance
	{
		get 
		{ 
			if( instance == null ) {
				// The asset is looked up once. When it is missing, an empty instance is cached
				// instead, so later calls do not retry the load.
				instance = Resources.Load( settingsAssetName ) as OptionalManagerSettings;
				
				if( instance == null ) {
					// Create the object
					Debug.Log("OptionalManagersSetting Not Found");
					instance = CreateInstance< OptionalManagerSettings >();
				}
			}
			return instance; 
		}
	}


	/// <summary>
	/// プレハブを取得
	/// </summary>
	/// <returns>プレハブ</returns>
	public static GameObject[] Prefabs
	{
		// prefabs is null on an instance created in code, so callers must check for null.
		get { return Instance.prefabs; }
	}

}
