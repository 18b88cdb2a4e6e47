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
		const string Script = "<p><na=アリス>こんにちは。<tc=255,0,0>赤い<tc>文字。<cr><p><na=>二ページ<r>目です。<cr><p>おわり<cr>";

		static Character[] Shown(string layer)
		{
			return LayerManager.GetLayer<Layer>(layer).GetComponentsInChildren<Character>().Where(c => c.gameObject.activeInHierarchy).ToArray();
		}

		[Fact]
		public void AScriptPlaysPageByPageOnTaps()
		{
			using (Play(Script)) {
				Assert.Contains("layer Text: こんにちは。赤い文字。", Show.Scene());
				Assert.Contains("layer Name: アリス", Show.Scene());
				Assert.Equal(new Color(1, 0, 0, 1), Shown("Text").First(c => c.chara == "赤").color);
				Assert.NotEqual(new Color(1, 0, 0, 1), Shown("Text").First(c => c.chara == "文").color);

				Host.Frames(300);
				Assert.Contains("layer Text: こんにちは。赤い文字。", Show.Scene());
				Tap();
				Assert.Contains("layer Text: 二ページ\\n目です。", Show.Scene());
				Assert.DoesNotContain("layer Name:", Show.Scene());
				Tap();
				Assert.Contains("layer Text: おわり", Show.Scene());
				Tap();
				Assert.True(ScenarioEngine.ScenarioEngine.instance.actor.isStopUntilTouch);
				Assert.Empty(ScenarioEngine.ScenarioEngine.instance.actor.GetTokenList());
			}
		}

		[Fact]
		public void EachPageIsSavedAndTheNextStartResumesThere()
		{
			using (Play(Script)) {
				Tap();
				Assert.Equal("cp1/0000.txt", Obnedor.DataManager.GetDataManager().autoSaveData.Filename);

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
				game.OnGameMenuButton();
				Host.Frames(30);
				((GameMenuPopup)Object.FindObjectOfType(typeof(GameMenuPopup))).OnBackLogButton();
				Host.Frames(60);
				var backlog = (Obnedor.BackLogPopup)Object.FindObjectOfType(typeof(Obnedor.BackLogPopup));
				Assert.NotNull(backlog);
				Assert.Contains(Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>(), l => l.text.Contains("アリス:\nこんにちは。赤い文字。"));

				Restart();
				Assert.Contains(ScenarioEngine.ScenarioEngine.instance.history.items, i => i.text == "こんにちは。赤い文字。");
			}
		}

		[Fact]
		public void AnExternalCommandReachesGameMain()
		{
			using (Play("<p>タイトルへ<cmd=title>")) {
				Host.Frames(400);
				Assert.Equal("Title", Application.loadedLevelName);
			}
		}

		[Fact]
		public void AnUnknownTagIsPassedOverAndAMissingScriptIsLogged()
		{
			using (Play("<p>前<zzz=1 k=v>後<cr><p><b_unknown>次<cr>")) {
				Assert.Contains("layer Text: 前後", Show.Scene());
				ScenarioEngine.ScenarioEngine.instance.actor.NextScript("nothing.txt");
				Host.Frames(60);
				Assert.Contains(Host.Log, l => l.Contains("File Not Found"));
				Assert.DoesNotContain(Host.Log, l => l.StartsWith("Exception"));
			}
		}
	}
}
