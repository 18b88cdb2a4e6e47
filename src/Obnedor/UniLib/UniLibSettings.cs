using UnityEngine;

namespace Obnedor.UniLib
{
	/// <summary>
	/// UniLibの設定（Resources/UniLibSettings から読み込む）
	/// </summary>
	public class UniLibSettings : ScriptableSingletonBase<UniLibSettings>
	{
		/// <summary>本番サーバーのURL（末尾の/なし）</summary>
		public string ProductionURL;

		/// <summary>Androidのパッケージ名</summary>
		public string AndroidPackageName;

		/// <summary>アプリバージョン</summary>
		public string AppVersion;

		/// <summary>リソースバージョン</summary>
		public string ResourceVersion;
	}
}
