using System.Collections.Generic;
using Obnedor.UniLib;

/// <summary>
/// main_statusで取得したユーザーデータ
/// </summary>
public class APIUserDataResult
{
	/// <summary>シークレットID</summary>
	public int member_id;
	/// <summary>招待コード</summary>
	public string invite_code = string.Empty;
	/// <summary>招待されたユーザーか</summary>
	public bool invitee_flg;
	/// <summary>招待した人数</summary>
	public int invited_count;
	/// <summary>くさのねランク</summary>
	public int kusanone_rank;
	/// <summary>くさのね獲得数</summary>
	public int kusanone_count;
	/// <summary>くさのねのランク名</summary>
	public string kusanone_rankname = string.Empty;
	/// <summary>最終充電時間</summary>
	public string lastChargeTime = string.Empty;
	/// <summary>カーテンコール解放</summary>
	public bool curtaincall;
	/// <summary>ポケット内の羽数</summary>
	public int pocket_feather;
	/// <summary>備蓄の羽数</summary>
	public int stock_feather;
	/// <summary>フリーパス</summary>
	public bool free_feather;
	/// <summary>コラム2の公開フラグ</summary>
	public string[] ccolumn2_flgs;
	/// <summary>復帰用セーブデータ（なければnull）</summary>
	public Dictionary<string, object> restore_savedata;

	public APIUserDataResult(Dictionary<string, object> dictionary)
	{
		object value;
		if(dictionary.TryGetValue("member_id", out value)) {
			member_id = ObnedorTools.ToInt(value, 0);
		}
		if(dictionary.TryGetValue("invite_code", out value) && value != null) {
			invite_code = value.ToString();
		}
		if(dictionary.TryGetValue("invitee_flg", out value)) {
			invitee_flg = ObnedorTools.ToBool(value);
		}
		if(dictionary.TryGetValue("invited_code", out value)) {
			invited_count = ObnedorTools.ToInt(value, 0);
		}
		if(dictionary.TryGetValue("kusanone_rank", out value)) {
			kusanone_rank = ObnedorTools.ToInt(value, 0);
		}
		if(dictionary.TryGetValue("kusanone_count", out value)) {
			kusanone_count = ObnedorTools.ToInt(value, 0);
		}
		if(dictionary.TryGetValue("kusanone_rankname", out value) && value != null) {
			kusanone_rankname = value.ToString();
		}
		if(dictionary.TryGetValue("last_charge_time", out value) && value != null) {
			lastChargeTime = value.ToString();
		}
		if(dictionary.TryGetValue("curtaincall", out value)) {
			curtaincall = ObnedorTools.ToInt(value, 0) == 1;
		}
		if(dictionary.TryGetValue("pocket", out value)) {
			pocket_feather = ObnedorTools.ToInt(value, 0);
		}
		if(dictionary.TryGetValue("stock", out value)) {
			stock_feather = ObnedorTools.ToInt(value, 0);
		}
		if(dictionary.TryGetValue("freepath", out value)) {
			free_feather = ObnedorTools.ToInt(value, 0) == 1;
		}
		if(dictionary.TryGetValue("column_data", out value)) {
			// {"clm_1":"1", "clm_2":...} のJSON文字列
			Dictionary<string, object> columnFlags = ObnedorTools.ToSimpleDictionary(value);
			if(columnFlags != null) {
				ccolumn2_flgs = new string[columnFlags.Count];
				for(int i = 0; i < ccolumn2_flgs.Length; i++) {
					object flag;
					if(columnFlags.TryGetValue(string.Format("clm_{0}", i + 1), out flag) && flag != null) {
						ccolumn2_flgs[i] = flag.ToString();
					}
				}
			}
		}
		if(dictionary.TryGetValue("restore_savedata", out value)) {
			// JSON文字列または辞書
			restore_savedata = ObnedorTools.ToSimpleDictionary(value);
		}
	}
}
