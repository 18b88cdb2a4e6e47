/*
 * Plays scenario scripts in GameMain through the World helpers brought in by the static using:
 * Play, Tap and Restart. Each test then checks the result through Show.Scene's per-layer text, the
 * engine singleton's actor and history, and the layers that LayerManager finds. The tests cover
 * paging on taps, the autosave that a restart resumes from, the backlog, an external command,
 * unknown tags, layers made by a script, the strip fade, text settings, reuse of pooled
 * characters, and the continuous text layer's appending.
 */
using System.Linq;
using Example;
using ScenarioEngine;
using UnityEngine;
using Xunit;
using static Game.Tests.World;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	public class GameMainTests
	{
		/// <summary>
		/// Three pages, each closed by &lt;cr&gt;. &lt;na=…&gt; fills the Name layer and an empty
		/// &lt;na=&gt; clears it. &lt;tc=255,0,0&gt; colours text until &lt;tc&gt;, and &lt;r&gt;
		/// is a line break that Show.Scene writes as a backslash-n.
		/// </summary>
		const string Script = "<p><na=アリス>こんにちは。<tc=255,0,0>赤い<tc>文字。<cr><p><na=>二ページ<r>目です。<cr><p>おわり<cr>";

		static Character[] Shown(string layer)
		{
			// Inactive characters are left out, so pooled or hidden ones do not count.
			return LayerManager.GetLayer<Layer>(layer).GetComponentsInChildren<Character>().Where(c => c.gameObject.activeInHierarchy).ToArray();
		}

		[Fact]
		public void AScriptPlaysPageByPageOnTaps()
		{
			using (Play(Script)) {
				Assert.Contains("layer Text: こんにちは。赤い文字。", Show.Scene());
				Assert.Contains("layer Name: アリス", Show.Scene());
				// The colour 255,0,0 becomes (1,0,0,1). The next character, after <tc> closed it,
				// must not be red.
				Assert.Equal(new Color(1, 0, 0, 1), Shown("Text").First(c => c.chara == "赤").color);
				Assert.NotEqual(new Color(1, 0, 0, 1), Shown("Text").First(c => c.chara == "文").color);

				// With no tap, 300 frames leave the first page in place, because <cr> waits for a
				// touch.
				Host.Frames(300);
				Assert.Contains("layer Text: こんにちは。赤い文字。", Show.Scene());
				Tap();
				Assert.Contains("layer Text: 二ページ\\n目です。", Show.Scene());
				Assert.DoesNotContain("layer Name:", Show.Scene());
				Tap();
				Assert.Contains("layer Text: おわり", Show.Scene());
				Tap();
				// After the last page the actor waits for a touch with no tokens left.
				Assert.True(ScenarioEngine.ScenarioEngine.instance.actor.isStopUntilTouch);
				Assert.Empty(ScenarioEngine.ScenarioEngine.instance.actor.GetTokenList());
			}
		}

		[Fact]
		public void EachPageIsSavedAndTheNextStartResumesThere()
		{
			using (Play(Script)) {
				Tap();
				// One tap moves to page two, and the autosave already names the played script.
				Assert.Equal("cp1/0000.txt", Obnedor.DataManager.GetDataManager().autoSaveData.Filename);

				// Restart starts again from the autosave, so the run reopens on page two, not page
				// one.
				Restart();
				Assert.Contains("layer Text: 二ページ\\n目です。", Show.Scene());
				Tap();
				Assert.Contains("layer Text: おわり", Show.Scene());
			}
		}

		[Fact]
		public void TheBacklogHoldsThePagesReadAndIsKeptAcrossRuns()
		{
			using (Play(Script)) {
				Tap();
				var game = (GameMain)Object.FindObjectOfType(typeof(GameMain));
				// The backlog is reached the way a player does it: the game menu first, then its
				// backlog button, with frames between for each popup to open.
				game.OnGameMenuButton();
				Host.Frames(30);
				((GameMenuPopup)Object.FindObjectOfType(typeof(GameMenuPopup))).OnBackLogButton();
				Host.Frames(60);
				var backlog = (Obnedor.BackLogPopup)Object.FindObjectOfType(typeof(Obnedor.BackLogPopup));
				Assert.NotNull(backlog);
				// A backlog entry is the speaker's name, a colon, a line break and the page text.
				Assert.Contains(Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>(), l => l.text.Contains("アリス:\nこんにちは。赤い文字。"));

				Restart();
				// The history restored after Restart still holds page one, although this run began
				// on page two.
				Assert.Contains(ScenarioEngine.ScenarioEngine.instance.history.items, i => i.text == "こんにちは。赤い文字。");
			}
		}

		[Fact]
		public void AnExternalCommandReachesGameMain()
		{
			using (Play("<p>タイトルへ<cmd=title>")) {
				// The 400 frames give the scene change time to finish after GameMain gets the
				// title command.
				Host.Frames(400);
				Assert.Equal("Title", Application.loadedLevelName);
			}
		}

		[Fact]
		public void AnUnknownTagIsPassedOverAndAMissingScriptIsLogged()
		{
			// <zzz=1 k=v> is an unknown tag with attributes. Dropping it joins the text around it
			// into "前後".
			using (Play("<p>前<zzz=1 k=v>後<cr><p><b_unknown>次<cr>")) {
				Assert.Contains("layer Text: 前後", Show.Scene());
				// Asking for a missing script must log "File Not Found" and throw no exception.
				ScenarioEngine.ScenarioEngine.instance.actor.NextScript("nothing.txt");
				Host.Frames(60);
				Assert.Contains(Host.Log, l => l.Contains("File Not Found"));
				Assert.DoesNotContain(Host.Log, l => l.StartsWith("Exception"));
			}
		}

		[Fact]
		public void AScriptMakesTextCursorAndTextureListLayers()
		{
			// Each <lc c=… t=…> makes a layer of the named type. Text gives a ContinuousTextLayer,
			// PageCursor a CursorLayer, and TextureList a layer of five UITextures, counted with
			// the inactive ones included.
			using (Play("<p><lc c=Extra t=Text><lc c=Cur t=PageCursor><lc c=List t=TextureList>作った<cr>")) {
				Assert.Contains("layer Text: 作った", Show.Scene());
				Assert.NotNull(LayerManager.GetLayer<ContinuousTextLayer>("Extra"));
				Assert.NotNull(LayerManager.GetLayer<CursorLayer>("Cur"));
				Assert.Equal(5, LayerManager.GetLayer<Layer>("List").GetComponentsInChildren<UITexture>(true).Length);
			}
		}

		[Fact]
		public void TheStripFadeInRunsUntilItsLastStripHasClosed()
		{
			using (Play("<p>前<cr><p><g2 op=6 m=0 c=1 s=1>開<cr>")) {
				// two seconds (s=1) and the strips' stagger: the last strip closes after about 150 frames
				Tap(135);
				Assert.Contains("layer FadeIn:", Show.Scene());
				Host.Frames(60);
				Assert.DoesNotContain("layer FadeIn:", Show.Scene());
				Assert.Contains("layer Text: 開", Show.Scene());
			}
		}

		[Fact]
		public void TextSetupKeepsFontsAndSizesAndTheAutomaticOneReadsTheScreen()
		{
			using (Play("<p>一<cr>")) {
				// 1280 pixels at 160 dpi: a screen of 8 inches takes the most lines
				Setting.text.numOfLine = 0;
				Setting.text.ResetSetting();
				Assert.Equal(25, Setting.text.numOfLine);

				// Setting 20 lines changes only the line count. Size 25, cell width 50 and the jp/
				// path stay as they were.
				Setting.InitializeTextSetting(20);
				Assert.Equal(20, Setting.text.numOfLine);
				Assert.Equal(25, Setting.text.size);
				Assert.Equal(50f, Setting.text.cellWidth);
				Assert.Equal("jp/", Setting.text.languagePath);
			}
		}

		[Fact]
		public void APooledCharacterOnceBoldIsDrawnNormalAgain()
		{
			using (Play("<p>一<cr>")) {
				// The bold character goes back to the pool. Up to 500 plain characters are then
				// created until the same object comes back. First throws if it never does.
				var bold = Character.Create("太", 30, 50, 55, true, Color.white);
				bold.Release();
				var reused = Enumerable.Range(0, 500).Select(i => Character.Create("細", 30, 50, 55, false, Color.white)).First(c => c == bold);
				Assert.Equal(FontStyle.Normal, reused.uiLabel.fontStyle);
			}
		}

		[Fact]
		public void ContinuousTextChainsFromItsFinishAndDrawsAgainAfterAClearMidway()
		{
			using (Play("<p>一<cr>")) {
				var layer = LayerManager.GetCurrentTextLayer<ContinuousTextLayer>();
				layer.Clear();
				bool chained = false;
				// The first append's finish callback starts the second append, so "う" follows "あい"
				// only through the chain.
				layer.AppendLeftContinuously(StateController.CreateCharacters("あい"), 0.05f, () => {
					layer.AppendLeftContinuously(StateController.CreateCharacters("う"), 0.05f, () => chained = true);
				});
				Host.Frames(30);
				Assert.True(chained);
				Assert.Contains("layer Text: あいう", Show.Scene());

				layer.Clear();
				// At 0.5 seconds per character this run is still drawing when Clear cuts it off
				// after 10 frames.
				layer.AppendLeftContinuously(StateController.CreateCharacters("かきくけこ"), 0.5f, null);
				Host.Frames(10);
				layer.Clear();
				bool drawn = false;
				layer.AppendLeftContinuously(StateController.CreateCharacters("さ"), 0.05f, () => drawn = true);
				// The append after the clear does not finish at once, but it does within 10
				// frames: the cut-off run does not hold it back.
				Assert.False(drawn);
				Host.Frames(10);
				Assert.True(drawn);
				Assert.Contains("layer Text: さ", Show.Scene());
			}
		}

		[Fact]
		public void ANextLineAfterTextNarrowerThanTheBaseStartsANewLine()
		{
			using (Play("<p>一<cr>")) {
				var layer = LayerManager.GetCurrentTextLayer<ContinuousTextLayer>();
				layer.Clear();
				// The base X is 200 and the one character before NextLine is narrower than that,
				// yet the next character must still start a new line.
				layer.SetBaseX(200);
				layer.AppendLeft(StateController.CreateCharacters("あ"));
				layer.NextLine();
				layer.AppendLeft(StateController.CreateCharacters("い"));
				Assert.Contains("layer Text: あ\\nい", Show.Scene());
			}
		}
	}
}
