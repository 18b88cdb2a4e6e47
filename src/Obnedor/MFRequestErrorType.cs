namespace Obnedor
{
	/// <summary>
	/// MFRequestで発生したエラーの種類（複数を組み合わせて持つ）
	/// </summary>
	[System.Flags]
	public enum MFRequestErrorType
	{
		/// <summary>エラーなし</summary>
		Non				= 0,
		/// <summary>HTTPのエラー</summary>
		Http			= 1 << 0,
		/// <summary>サーバーがエラーを返した</summary>
		SunServer		= 1 << 1,
		/// <summary>接続できない</summary>
		NotConnect		= 1 << 2,
		/// <summary>JSONが不正</summary>
		InvalidJSON		= 1 << 3,
		/// <summary>メンテナンス中</summary>
		Maintenance		= 1 << 4,
		/// <summary>アプリバージョンが古い</summary>
		AppVersion		= 1 << 5,
		/// <summary>リソースバージョンが古い</summary>
		ResourceVersion	= 1 << 6,
		/// <summary>中断</summary>
		Abort			= 1 << 7,
		/// <summary>すべて</summary>
		All				= Http | SunServer | NotConnect | InvalidJSON | Maintenance | AppVersion | ResourceVersion | Abort,
	}
}
