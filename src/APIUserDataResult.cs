/*
 * Wraps one main_status response dictionary. A MainStatus parses it, and most properties read
 * through that MainStatus, turning null strings into empty ones. Three further keys are read here
 * directly into public fields.
 */
using System.Collections.Generic;
using Obnedor;
using Obnedor.UniLib;

/// <summary>
/// main_statusで取得したユーザーデータ（MainStatus.SetData が読むキーはそちらから取る）
/// </summary>
public class APIUserDataResult
{
	/// <summary>
	/// Filled once in the constructor, so every forwarding property reflects that single SetData
	/// call.
	/// </summary>
	private readonly MainStatus status = new MainStatus();

	/// <summary>シークレットID</summary>
	public int member_id;
	/// <summary>招待コード</summary>
	public string invite_code { get { return status.InviteCode ?? string.Empty; } }
	/// <summary>招待されたユーザーか</summary>
	public bool invitee_flg;
	/// <summary>招待した人数</summary>
	public int invited_count { get { return status.InvitedCount; } }
	/// <summary>くさのねランク</summary>
	public int kusanone_rank { get { return status.KusanoneRank; } }
	/// <summary>くさのね獲得数</summary>
	public int kusanone_count { get { return status.KusanoneCount; } }
	/// <summary>くさのねのランク名</summary>
	public string kusanone_rankname { get { return status.KusanoneRankname ?? string.Empty; } }
	/// <summary>最終充電時間</summary>
	public string lastChargeTime { get { return status.LastChargeTime ?? string.Empty; } }
	/// <summary>カーテンコール解放</summary>
	public bool curtaincall { get { return status.Curtaincall; } }
	/// <summary>ポケット内の羽数</summary>
	public int pocket_feather { get { return status.Pocket; } }
	/// <summary>備蓄の羽数</summary>
	public int stock_feather { get { return status.Stock; } }
	/// <summary>フリーパス</summary>
	public bool free_feather { get { return status.Freepath; } }
	/// <summary>コラム2の公開フラグ</summary>
	public string[] ccolumn2_flgs { get { return status.CColumn2Flags; } }
	/// <summary>復帰用セーブデータ（なければnull）</summary>
	public Dictionary<string, object> restore_savedata;

	public APIUserDataResult(Dictionary<string, object> dictionary)
	{
		status.SetData(dictionary);
		object value;
		// Each of these keys is optional. When one is absent, its field keeps its default of 0,
		// false or null, so a member_id of 0 can also mean the key was missing.
		if(dictionary.TryGetValue("member_id", out value)) {
			member_id = ObnedorTools.ToInt(value, 0);
		}
		if(dictionary.TryGetValue("invitee_flg", out value)) {
			invitee_flg = ObnedorTools.ToBool(value);
		}
		// restore_savedata stays null unless the key exists. Otherwise, whatever
		// ToSimpleDictionary makes of the value is stored as it is.
		if(dictionary.TryGetValue("restore_savedata", out value)) {
			// JSON文字列または辞書
			restore_savedata = ObnedorTools.ToSimpleDictionary(value);
		}
	}
}
