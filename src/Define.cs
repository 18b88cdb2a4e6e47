/// <summary>
/// 定義
/// </summary>
public static class Define
{
	/// <summary>
	/// シーン遷移時に次のシーンへ渡すパラメータ
	/// </summary>
	public enum SCENE_PARAMS
	{
		/// <summary>
		/// Passed to the next scene on transition. Each value names a loading step or a storage
		/// choice.
		/// </summary>
		LOADING_END,				// リソースのダウンロードが終わった
		LOADING_FORCE_DOWNLOAD,		// リソースを強制的にダウンロードする
		LOADING_EXTERNAL_STORAGE,	// ダウンロード先を外部ストレージにする
		LOADING_CACHE_STORAGE,		// ダウンロード先をキャッシュにする
	}
}
