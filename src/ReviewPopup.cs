/*
 * Review request popup that resumes scenario script analysis once it has closed. UpdateView
 * chooses the clear or first-time body text and sets the given save flag to "1"; the two-button
 * action opens the review page after the close finishes.
 */
using UnityEngine;
using ScenarioEngine;
using Obnedor;

/// <summary>
/// ストアレビュー依頼ポップアップ
/// レビューする(2つボタンの方)：レビューページを開く
/// 閉じるとシナリオを再開する
/// </summary>
public class ReviewPopup : AliceBasePopup
{
	protected override void Start()
	{
		base.Start();
		window.onCloseFinish += (obj) =>
		{
			ScenarioEngine.ScenarioEngine.instance.actor.StartAnalyze();
		};
	}

	/// <summary>
	/// 表示内容の設定。一度出したら二度と出さないようにフラグを立てる
	/// </summary>
	/// <param name="isFinish">クリア時の依頼かどうか</param>
	/// <param name="flagName">表示済みフラグ名</param>
	public void UpdateView(bool isFinish, string flagName)
	{
		Body = Localization.Get(isFinish ? "popup_review_clear_body" : "popup_review_first_body");
		SaveData.system.flags[flagName] = "1";
	}

	/// <summary>
	/// レビューする
	/// </summary>
	public override void OnTwoButton()
	{
		OnTwoCloseFinish = () =>
		{
			OpenWebPage.ReviewPage();
		};
		base.OnTwoButton();
	}
}
