/// <summary>
/// main_statusでサーバー側のセーブデータを要求して、端末のデータをそれで上書きする
/// </summary>
public class APICallForceMainStatus : APICallMainStatus
{
	// 復帰用セーブデータに加えて、サーバーのセーブデータを要求（有効化値は1）
	protected override string AddSaveDataParam(string parm_string)
	{
		// Appends to whatever the base builds: a base result of "x" becomes
		// "x&request_savedata=1".
		return base.AddSaveDataParam(parm_string) + "&request_savedata=1";
	}
}
