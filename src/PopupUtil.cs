/*
 * Builds and shows modal error popups through AliceBasePopup, each with a localized title, a body
 * text and handlers for its buttons. OpenConnectionErrorPopup derives an error code and message
 * from a request result, turns the code into full-width digits via StringUtil, and formats both
 * into a localized template. OpenErrorPopup takes its body as given. The two-button variants pair
 * a retry callback with a handler that returns to the Title scene, while the one-button variant
 * only runs the supplied callback. All three disable outside touch and the back key, so a button
 * is the only way out.
 */
using UnityEngine;

/// <summary>
/// ポップアップユーティリティ
/// </summary>
public sealed class PopupUtil
{
    /// <summary>
    /// ボタン文言「おくる」ローカライズキー
    /// </summary>
    const string RESEND_BUTTON_LOCALIZE_KEY = "resend";

    /// <summary>
    /// ボタン文言「タイトルにもどる」ローカライズキー
    /// </summary>
    const string GO_TO_TITLE_BUTTON_LOCALIZE_KEY = "go_to_title";

    /// <summary>
    /// 接続エラーポップアップ生成処理
    /// </summary>
    /// <param name="result">リクエストデータ</param>
    /// <param name="resend">再送ハンドラ</param>
    public static void OpenConnectionErrorPopup(Obnedor.MFRequestData result, System.Action resend = null)
    {
        // Both values default to "-", and both keep it when result is null: the responseCode
        // access is caught by the inner handler and the errorMessage access by the outer one.
        string code = "-";
        string message = "-";

        try
        {
            // レスポンスコードが投げられればエラーコードを取得する
            try
            {
                code = result.responseCode.code;
            }
            catch(System.NullReferenceException)
            {
                // レスポンスコードが無ければ「-」のまま
            }

            // エラーメッセージが取得できていれば上書きする
            if (!string.IsNullOrEmpty(result.errorMessage))
            {
                message = result.errorMessage;
            }
        }
        catch(System.NullReferenceException)
        {
            // エラーメッセージの取得
            if (result != null) message = CommunicationUtil.GetErrorMessage(result.errorType);
        }

        // 生成
		AliceBasePopup popup = PopupBase.Create<AliceBasePopup>();

		// タイトル：接続エラー
		popup.Title = Localization.Get("connection_error");

        // 本文：エラーコードと理由
        popup.Body = string.Format(Localization.Get("error_text_network_connection_2"), StringUtil.HalfToFullWidthNumberChar(code), message);

		// ボタン名を変更
		popup.LeftButtonLocalizeKey = GO_TO_TITLE_BUTTON_LOCALIZE_KEY;
		popup.RightButtonLocalizeKey = RESEND_BUTTON_LOCALIZE_KEY;

		// 戻るボタンで戻ることも不可とする
		popup.IsDisableDisplayTouch = true; 
		popup.IsDisableBackKey = true;

		// ボタンアクション指定：OK（右）
		popup.OnTwoCloseFinish = () => 
		{
            if (resend != null)
            {
                // The callback is optional; when it is null, pressing the right button triggers no
                // retry.
                resend();
            }
        };

        // ボタンアクション指定：キャンセル（左）
        popup.OnCloseStart = () =>
        {
            // タイトル（図鑑）へシーン移動
            AliceSceneBase sceneBase = GameObject.FindObjectOfType<AliceSceneBase>();
            // The scene object is looked up only when the handler runs, so an AliceSceneBase must
            // exist in the loaded scene at the moment the left button is used.
            sceneBase.SceneChange("Title", FadeManager.FadeType.Normal, null);
        };

		// ポップアップ表示
		popup.Show();
    }

    /// <summary>
    /// 通信エラーポップアップ生成処理
    /// </summary>
    /// <param name="reaction">リアクションハンドラ</param>
    public static void OpenErrorPopup(System.Action reaction = null, string body = "")
    {
        // 生成処理
        AliceBasePopup popup = PopupBase.Create<AliceBasePopup>();

        // エラーポップアップ
        popup.Title = Localization.Get("error");

        // 本文：エラー
        popup.Body = body;

        // ボタン名を変更
        popup.LeftButtonLocalizeKey = GO_TO_TITLE_BUTTON_LOCALIZE_KEY;
        // Same button layout and handlers as the connection popup, but the body is shown verbatim,
        // so with the default empty body only the title carries text.
        popup.RightButtonLocalizeKey = RESEND_BUTTON_LOCALIZE_KEY;

        // 戻るボタンで戻ることも不可とする
        popup.IsDisableDisplayTouch = true;
        popup.IsDisableBackKey = true;

        // ボタンアクション指定：OK（右）
        popup.OnTwoCloseFinish = () =>
        {
            if (reaction != null)
            {
                reaction();
            }
        };

        // ボタンアクション指定：キャンセル（左）
        popup.OnCloseStart = () =>
        {
            // タイトル（図鑑）へシーン移動
            AliceSceneBase sceneBase = GameObject.FindObjectOfType<AliceSceneBase>();
            sceneBase.SceneChange("Title", FadeManager.FadeType.Normal, null);
        };

        // ポップアップ表示
        popup.Show();
    }

    /// <summary>
    /// 通信エラーポップアップ生成処理（ボタン1つ表示）
    /// </summary>
    /// <param name="reaction">リアクションハンドラ</param>
    public static void OpenOneButtonErrorPopup(System.Action reaction = null, string body = "")
    {
        // 生成処理
        AliceBasePopup popup = PopupBase.Create<AliceBasePopup>();

        // エラーポップアップ
        popup.Title = Localization.Get("error");

        // 本文：エラー
        popup.Body = body;

        // 戻るボタンで戻ることも不可とする
        popup.IsDisableDisplayTouch = true;
        popup.IsDisableBackKey = true;

        // ShowOneButton is called before the handler is assigned and before Show, and this variant
        // hooks OnCloseFinish instead of OnTwoCloseFinish.
        popup.ShowOneButton();

        // ボタンアクション指定
        popup.OnCloseFinish = () =>
        {
            if (reaction != null)
            {
                reaction();
            }
        };

        // ポップアップ表示
        popup.Show();
    }
}
