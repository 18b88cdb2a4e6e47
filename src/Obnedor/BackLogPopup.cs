/*
 * Back-log dialog: SetLogText loads text into a label, sizes it by line count and hides it. Start
 * flags the next Update to make the label visible. OK or the back key clears the text, closes the
 * popup and reloads the GameMain scene.
 */
using System;
using ScenarioEngine;
using UnityEngine;

namespace Obnedor
{
	public class BackLogPopup : PopupBase
	{
	
		private bool isFinishedLoadTexture = false;
		[SerializeField]
		private UILabel LogText;	// ログテキスト用
	
		/// <summary>
		// Use this for initialization.
		/// </summary>
		void Start()
		{
			isFinishedLoadTexture = true;
			if( LogText != null )
			{
				LogText.ResizeCollider();
			}
		}
	
		
		/// <summary>
		// Update is called once per frame.
		/// </summary>
		void Update()
		{
			if (isFinishedLoadTexture)
			{
				isFinishedLoadTexture = false;
				// alpha値を変更しないと見えてしまう。
				LogText.alpha = 1.0f;

				// テキストが画面オーバーしてなかったら終了。
				if (LogText.height <= 860)
				{
					// This return skips the back-key check for that one frame only.
					return;
				}
				
				// テキストのサイズをオーバーしてたらスクロールが必要になる。
				isFinishedLoadTexture = false;
			}
			
			if (Input.GetKeyDown(KeyCode.Escape) )
			{
				OnOK();
			}
		}
	
		/// <summary>
		/// OKボタン
		/// </summary>
		public void OnOK()
		{
			LogText.text = string.Empty;
			this.Close();
			
			var scenario = FindObjectOfType<GameMain>();
			scenario.SceneChange( "GameMain", FadeManager.FadeType.Normal, null );
		}
		
		public void SetLogText( string Text, int fontSize)
		{
			int LineNum=0;
			
			// テキスト内の改行数を調べる
			for (int i = 0; i < Text.Length; i++)
			{
				// Each one-character substring is compared with a newline to count line breaks.
				if (Text.Substring (i,1).CompareTo("\n") == 0 )
				{
					LineNum++;
				}
			}
			
			LogText.fontSize = fontSize;
			LogText.text = Text;
			
			// Height is newline count times font size: 3 newlines at size 30 give 90; text without
			// a newline gets height 0.
			LogText.height = LineNum * LogText.fontSize;
			LogText.alpha = 0.0f;
		}
	}
}
