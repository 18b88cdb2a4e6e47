/*
 * Plays short scripts in GameMain through World.Play and checks the scene dump from Show.Scene,
 * the flags kept in SaveData.autosave and SaveData.system, and the audio sources. Tap advances the
 * script, and Restart reloads it so a test can check how it resumes. Click presses a named choice
 * through Example.Program and then waits. Flags turns a flag dictionary into text so two runs can
 * be compared, and Playing returns the audio sources that are currently playing.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using ScenarioEngine;
using UnityEngine;
using Xunit;
using static Game.Tests.World;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>Flags, labels, choices and sound in scripts played by GameMain.</summary>
	public class ScriptFlowTests
	{
		static void Click(string name)
		{
			Assert.True(Example.Program.Click(name), name);
			Host.Frames(120);
		}

		static string Flags(Dictionary<string, string> flags)
		{
			// Sorting by key makes the text independent of dictionary order: {b=1, a=8} gives
			// a=8,b=1.
			return string.Join(",", flags.OrderBy(f => f.Key).Select(f => f.Key + "=" + f.Value));
		}

		static AudioSource[] Playing()
		{
			return Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>().Where(a => a.isPlaying).ToArray();
		}

		[Fact]
		public void FlagsAreSetAddedAndSubtractedAndBranchesFollowThem()
		{
			using (Play("<p><f=a op=equal v=3><f=a op=plus v=4><f=a op=minus v=2><f=g op=plus v=2 global><f=g op=minus v=1 global>"
				+ "<if=a op=equal v=5>等<else>不等</if>"
				+ "<if=a op=gt v=9>大<else><if=a op=lt v=9>小<if=g op=gt v=0 global>G</if><if=g op=gt v=0>L</if></if></if>"
				+ "<if=a op=lt v=5>無</if>終<cr>")) {
				// Trace: a is set to 3, then 3+4=7, then 7-2=5, and the global g ends at 2-1=1.
				// The branches then give 等 (a is 5) and 小 (a is not above 9 but is below 9). The
				// global g gives G, while the local g is absent from autosave, so L does not show.
				Assert.Contains("layer Text: 等小G終", Show.Scene());
				Assert.Equal("5", SaveData.autosave.flags["a"]);
				Assert.Equal("1", SaveData.system.flags["g"]);
				Assert.False(SaveData.autosave.flags.ContainsKey("g"));
			}
		}

		[Fact]
		public void FilenameFlagRecordsThePageAndGotoJumpsToItsLabelOrTheEnd()
		{
			using (Play("<p>一<ps><cr><p>二<ps><go=skip>飛<cr></go=skip>着<cr><p>三<go=nowhere>見えない<cr><p>四<cr>")) {
				// ps stores a page count for this script under ps_cp1/0000 in the system flags: 2
				// after page one and 3 after page two.
				Assert.Equal("2", SaveData.system.flags["ps_cp1/0000"]);
				Tap();
				Assert.Contains("layer Text: 二着", Show.Scene());
				Assert.Equal("3", SaveData.system.flags["ps_cp1/0000"]);
				Tap();
				// go=nowhere has no matching label, so the rest of the script is dropped. Tapping
				// leaves 三 on screen, and the actor's token list is empty.
				Assert.Contains("layer Text: 三", Show.Scene());
				Tap();
				Assert.Contains("layer Text: 三", Show.Scene());
				Assert.Empty(ScenarioEngine.ScenarioEngine.instance.actor.GetTokenList());
			}
		}

		[Fact]
		public void ChoicesWaitForATapThatLoadsTheChosenScriptAndAVisitedOneIsMarked()
		{
			// b=2 declares two choices. The first loads cp1/0001.txt; the second has no script and
			// jumps to the /go=- label.
			using (Play("<p>どうする？<b=2><b txt=行く script=cp1/0001.txt><b txt=残る></go=->残った<cr>",
				w => w.Write("jp/scripts/cp1/0001.txt", "<p>行った先<ps><cr><p>戻る？<b=1><b txt=戻る script=cp1/0000.txt>"))) {
				Assert.Contains("choice Choice 1: 行く #FFFFFF", Show.Scene());
				Assert.Contains("choice Choice 2: 残る #FFFFFF", Show.Scene());
				// Waiting and tapping do not pick a choice; the question page stays on screen.
				Host.Frames(300);
				Tap();
				Assert.Contains("layer Text: どうする？", Show.Scene());

				Click("Choice 1");
				Assert.Contains("layer Text: 行った先", Show.Scene());
				Assert.DoesNotContain("choice", Show.Scene());
				Tap();
				// Choosing to go back returns to the first script. The choice already visited is
				// now drawn in #FFEB04, while the other one stays white.
				Click("Choice 1");
				Assert.Contains("layer Text: どうする？", Show.Scene());
				Assert.Contains("choice Choice 1: 行く #FFEB04", Show.Scene());
				Assert.Contains("choice Choice 2: 残る #FFFFFF", Show.Scene());
			}
		}

		/// <summary>A choice without a script jumps to its label (-, *, / by its order); a resume later replays the same choice.</summary>
		[Fact]
		public void AChoiceJumpsToItsLabelAndIsReplayedOnResume()
		{
			using (Play("<p>どうする？<b=2><b txt=A><b txt=B></go=->Aだ<cr><go=end></go=*>Bだ<cr><p>Bの二<cr></go=end><p>次<cr><p>終<cr>")) {
				Click("Choice 2");
				// Choice 2 jumps to the second label, /go=*, and its text is added to the current
				// page.
				Assert.Contains("layer Text: どうする？Bだ", Show.Scene());
				Tap();
				Assert.Contains("layer Text: Bの二", Show.Scene());
				Tap();
				Assert.Contains("layer Text: 次", Show.Scene());

				// After Restart, the same page 次 is shown again rather than the choice.
				Restart();
				Assert.Contains("layer Text: 次", Show.Scene());
			}
		}

		[Fact]
		public void BgmStartsCrossFadesAndFadesOut()
		{
			using (Play("<p><bgm=bgm01.wav>一<cr><p><bgm=bgm02.wav f=2>二<cr><p></bgm fade>三<cr>",
				w => { w.Write("common/sound/bgm01.wav", ""); w.Write("common/sound/bgm02.wav", ""); })) {
				Assert.Contains("audio BGMPlayer: bgm01 volume 1 loop", Show.Scene());
				// 60 frames into the f=2 change, both tracks play with volumes between 0.3 and
				// 0.7. Once the fade ends, only bgm02 remains, at volume 1.
				Tap(60);
				var playing = Playing();
				Assert.Equal(new[] { "bgm01", "bgm02" }, playing.Select(a => a.clip.name).OrderBy(n => n));
				Assert.All(playing, a => Assert.InRange(a.volume, 0.3f, 0.7f));
				Host.Frames(120);
				Assert.Contains("audio BGMPlayer: bgm02 volume 1 loop", Show.Scene());
				Assert.DoesNotContain("bgm01", Show.Scene());
				// The fade out stops all playing audio within 150 frames.
				Tap(150);
				Assert.Empty(Playing());
			}
		}

		[Fact]
		public void SoundOffInTheSettingsMutesMusicAndSoundEffects()
		{
			using (Play("<p><bgm=bgm01.wav>一<cr>", w => w.Write("common/sound/bgm01.wav", ""))) {
				Assert.Contains("audio BGMPlayer: bgm01 volume 1 loop\n", Show.Scene().Replace("\r", ""));
				var dataManager = Obnedor.DataManager.GetDataManager();
				// The sound-off setting is written to disk before Restart so that the reloaded
				// scene reads it. BGM then shows as muted, and the SE player's source is muted
				// too.
				dataManager.systemSaveData.setSound(false);
				dataManager.WriteSaveData();

				Restart();
				Assert.Contains("audio BGMPlayer: bgm01 volume 1 loop muted", Show.Scene());
				Assert.True(((SEPlayer)Object.FindObjectOfType(typeof(SEPlayer))).GetComponent<AudioSource>().mute);
			}
		}

		/// <summary>
		/// Played through, a goes 1, then 11 (page two's branch sees 1), then 8, and the global g
		/// reaches 2.
		/// </summary>
		const string Pages = "<p>一<f=a op=equal v=1><f=g op=plus v=1 global><cr>"
			+ "<p>二<if=a op=equal v=1><f=a op=plus v=10>真<else>偽</if><cr>"
			+ "<p>三<f=a op=minus v=3><f=g op=plus v=1 global><cr><p>四<cr>";

		[Fact]
		public void ResumingAtALaterPageGivesTheSameFlagsAsPlayingThrough()
		{
			string local, global;
			using (Play(Pages)) {
				Tap();
				Tap();
				Tap();
				Assert.Contains("layer Text: 四", Show.Scene());
				local = Flags(SaveData.autosave.flags);
				global = Flags(SaveData.system.flags);
			}
			using (Play(Pages)) {
				Tap();
				// The second run restarts on page two, where the branch must still see a=1 and
				// show 真. The flags it ends with must equal those of the first run.
				Restart();
				Assert.Contains("layer Text: 二真", Show.Scene());
				Tap();
				Tap();
				Assert.Contains("layer Text: 四", Show.Scene());
				Assert.Equal("a=8", local);
				Assert.Equal(local, Flags(SaveData.autosave.flags));
				Assert.Equal(global, Flags(SaveData.system.flags));
			}
		}

		/// <summary>equal compares the text; gt/lt and plus/minus read a missing flag as 0 and a non-number as 0.</summary>
		[Fact]
		public void FlagValuesAreTextForEqualAndNumbersOtherwise()
		{
			using (Play("<p><f=s op=equal v=abc><if=s op=equal v=abc>文</if><if=s op=gt v=-1>零</if><if=n op=equal v=0>無</if>"
				+ "<if=n op=equal v=00>x</if><f=s op=plus v=2><if=s op=equal v=2>二</if><cr>")) {
				// Trace: abc equals abc gives 文, and abc read as 0 is above -1, giving 零. The
				// missing n equals 0 and gives 無, but it does not equal the text 00. abc plus 2
				// gives 2, so 二 shows.
				Assert.Contains("layer Text: 文零無二", Show.Scene());
			}
		}

		[Fact]
		public void FilenameFlagKeepsTheFurthestPageUnderItsNumber()
		{
			using (Play("<p>一<ps num=1><cr><p>二<ps num=1><ps><cr>")) {
				// With num=1, the flag key gains the suffix _1. Set to 9, it stays 9 on page two,
				// while the plain key moves to 3.
				Assert.Equal("2", SaveData.system.flags["ps_cp1/0000_1"]);
				SaveData.system.flags["ps_cp1/0000_1"] = "9";
				Tap();
				Assert.Equal("9", SaveData.system.flags["ps_cp1/0000_1"]);
				Assert.Equal("3", SaveData.system.flags["ps_cp1/0000"]);
			}
		}

		[Fact]
		public void AnUnknownFlagOperatorOrChoiceSetStopsTheScript()
		{
			using (Play("<p>前<f=a op=times v=2>後<cr>")) {
				Host.Frames(60);
				// The unknown operator times stops the script after 前. Below, a choice set named
				// nothing also stops it, with no choice shown.
				Assert.Contains("layer Text: 前\n", Show.Scene().Replace("\r", ""));
			}
			using (Play("<p>前<b=1 name=nothing><b txt=A>後<cr>")) {
				Host.Frames(60);
				Assert.Contains("layer Text: 前\n", Show.Scene().Replace("\r", ""));
				Assert.DoesNotContain("choice", Show.Scene());
			}
		}

		/// <summary>An if inside an if (with or without its own else) leaves the outer else to the outer if.</summary>
		[Fact]
		public void AnInnerIfLeavesTheOuterElseToTheOuterIf()
		{
			const string Block = "真<if=b op=equal v=1>入</if><if=b op=equal v=0>零<else>非</if><else>偽</if><cr>";
			using (Play("<p><f=a op=equal v=1><if=a op=equal v=1>" + Block + "<p><if=a op=equal v=2>" + Block)) {
				// Trace on page one: b is missing, so 入 is skipped, while b equal to 0 shows 零 and
				// the outer else is skipped, giving 真零. On page two, a is not 2, so only 偽 shows.
				Assert.Contains("layer Text: 真零\n", Show.Scene().Replace("\r", ""));
				Tap();
				Assert.Contains("layer Text: 偽\n", Show.Scene().Replace("\r", ""));
			}
		}

		[Fact]
		public void StartSkipUndoesStopSkip()
		{
			using (Play("<p>一<cr><p>二<cr>")) {
				var actor = ScenarioEngine.ScenarioEngine.instance.actor;
				actor.StopSkip();
				actor.StartSkip();
				// After StopSkip followed by StartSkip, a tap must still reach page two.
				Tap();
				Assert.Contains("layer Text: 二", Show.Scene());
			}
		}

		[Fact]
		public void TheSameBgmPlayedAgainDuringItsFadeOutIsBackAtFullVolume()
		{
			using (Play("<p><bgm=bgm01.wav>一<cr><p></bgm fade>二<cr><p><bgm=bgm01.wav>三<cr>", w => w.Write("common/sound/bgm01.wav", ""))) {
				Tap(60);
				// Page two's fade out is still running when page three plays the same track, which
				// must come back at volume 1.
				Tap(60);
				Assert.Contains("audio BGMPlayer: bgm01 volume 1 loop", Show.Scene());
			}
		}
	}
}
