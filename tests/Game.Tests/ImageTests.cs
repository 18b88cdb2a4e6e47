/*
 * Plays image scripts in GameMain and reads each layer's line in Show.Scene: the file or colour,
 * the size, "at x,y", the depth, the alpha, and a scale while a cover animates. Pictures registers
 * PNGs of distinct sizes, so a size in a line shows which file was loaded. Lines, Line, Alpha and
 * Y cut these lines apart, and the tests compare them at set frames after each Tap. The tests
 * cover setting and erasing images with fades, image lists, the layer controller, every fade
 * operation, the screen effects, a large screen, and resumed games matching a play-through.
 */
using System;
using System.Globalization;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	/// <summary>Images, layers, fades and screen effects in GameMain scripts, read through the host's `show`.</summary>
	public class ImageTests
	{
		static void Pictures(World world)
		{
			world.Png("common/images/bg/room.png", 1280, 720);
			world.Png("common/images/chara/alice.png", 400, 700);
			world.Png("common/images/chara/small/alice_s.png", 150, 300);
			world.Png("common/images/chara/a1.png", 300, 600);
			world.Png("common/images/chara/a2.png", 100, 100);
		}

		/// <summary>The `show` lines of one engine layer, without the "  layer NAME: " head.</summary>
		static string[] Lines(string layer)
		{
			// Scene lines are indented by two spaces, and the head includes that indent.
			string head = "  layer " + layer + ": ";
			return Show.Scene().Split('\n').Where(l => l.StartsWith(head)).Select(l => l.Substring(head.Length)).ToArray();
		}

		static string Line(string layer)
		{
			// Returns null when the layer has no line, and throws when it has more than one.
			return Lines(layer).SingleOrDefault();
		}

		static float Alpha(string line)
		{
			// Parses the number after the last "alpha ". For example, "… alpha 0.8" gives 0.8.
			return float.Parse(line.Substring(line.LastIndexOf("alpha ") + 6), CultureInfo.InvariantCulture);
		}

		static float Y(string line)
		{
			// Takes the token after " at " and returns its second number. For example, "at 100,-50
			// depth …" gives -50.
			string at = line.Substring(line.IndexOf(" at ") + 4).Split(' ')[0];
			return float.Parse(at.Split(',')[1], CultureInfo.InvariantCulture);
		}

		[Fact]
		public void SetImageShowsABackgroundByFileColourNameAndHexAndACharacterFadingInAndOut()
		{
			using (Play("<p><e=bg/room.png>一<cr><p><e=black>二<cr><p><e=#336699>三<cr>"
				+ "<p><e=chara/alice.png p=100,50 op=2>四<cr><p></e=2>五<cr><p><e=chara/alice.png l=CharaC p=c,0 size=1>六<cr>", Pictures)) {
				Assert.Equal("bg/room.png 1280x720 at 0,0 depth 1 alpha 1", Line("BackGround"));
				Tap();
				Assert.Equal("black #000000 1280x720 at 0,0 depth 1 alpha 1", Line("BackGround"));
				Tap();
				Assert.Equal("#336699 1280x720 at 0,0 depth 1 alpha 1", Line("BackGround"));

				// Partway through the op=2 fade the character is half visible, and the text waits
				// for the fade to end.
				Tap(8);
				float half = Alpha(Line("Chara"));
				Assert.InRange(half, 0.05f, 0.95f);
				Assert.Null(Line("Text"));
				Host.Frames(30);
				// The script's y of 50 shows as -50, so the y axis is flipped between script and
				// scene.
				Assert.Equal("chara/alice.png 400x700 at 100,-50 depth 14 alpha 1", Line("Chara"));
				Assert.Equal("四", Line("Text"));

				Tap(8);
				Assert.InRange(Alpha(Line("Chara")), 0.05f, 0.95f);
				Assert.Null(Line("Text"));
				Host.Frames(30);
				// An erase with a fade leaves the image on its layer at alpha 0 rather than
				// removing it.
				Assert.Equal(0, Alpha(Line("Chara")));
				Assert.Equal("五", Line("Text"));

				// the screen (720 high) is small: the _s image at twice its size, centred
				Tap();
				// The small image is 150x300, doubled to 300x600, and centred at x = (1280 − 300)
				// / 2 = 490.
				Assert.Equal("chara/alice.png 300x600 at 490,0 depth 12 alpha 1", Line("CharaC"));
			}
		}

		[Fact]
		public void ElAndE2ShowTexturesInDepthOrderWhereThePositionsSayAndTheirClosingTagsHideThem()
		{
			using (Play("<p><el=chara/a1.png,chara/a2.png l=EffectEmit p=10,20><e2=chara/a1.png,chara/a2.png p=1/4,b l=CharaL>並べ<cr>"
				+ "<p></el l=EffectEmit></e2 l=CharaL>消す<cr>", Pictures)) {
				// Both list images take one position and consecutive depths, in the order listed.
				Assert.Equal(new[] { "chara/a1.png 300x600 at 10,-20 depth 16 alpha 1", "chara/a2.png 100x100 at 10,-20 depth 17 alpha 1" }, Lines("EffectEmit"));
				// The numbers match a1's size at p=1/4,b: 1280/4 − 300/2 = 170, and 720 − 600 =
				// 120 for the bottom, which shows as -120.
				Assert.Equal(new[] { "chara/a1.png 300x600 at 170,-120 depth 11 alpha 1", "chara/a2.png 100x100 at 170,-120 depth 12 alpha 1" }, Lines("CharaL"));
				Tap();
				// The closing tags </el> and </e2> each clear their whole list from the named
				// layer.
				Assert.Empty(Lines("EffectEmit"));
				Assert.Empty(Lines("CharaL"));
				Assert.Equal("消す", Line("Text"));
			}
		}

		[Fact]
		public void LayerControllerCreatesALayerAndSetsItsDepthSortAndPosition()
		{
			using (Play("<p><e=chara/alice.png p=0,0><lc c=New t=Texture><e=bg/room.png l=New><lc=New dp=5 p=30,40>作る<cr>"
				+ "<p><lc=New g=x><lc=Chara g=x><lc=New dp=++>前へ<cr><p><lc=Chara st=1 pd=3>並べ<cr><p><lc=New p=c,n>中央<cr>", Pictures)) {
				// The new layer comes from <lc c=New t=Texture> and gets the background image.
				// dp=5 and p=30,40 give depth 6 at 30,-40.
				Assert.Equal("bg/room.png 1280x720 at 30,-40 depth 6 alpha 1", Line("New"));
				Tap();
				// After g=x on New and Chara, their depths are 14 and 6, where they were 6 and 14
				// before.
				Assert.Contains("depth 14", Line("New"));
				Assert.Contains("depth 6", Line("Chara"));
				Tap();
				Assert.Contains("depth 6", Line("New"));
				Assert.Contains("depth 11", Line("Chara"));
				Tap();
				// p=c,n centres the 1280-wide image on the 1280-wide screen, giving x = 0, while n
				// keeps the earlier y of -40.
				Assert.StartsWith("bg/room.png 1280x720 at 0,-40 ", Line("New"));
			}
		}

		[Fact]
		public void EachFadeOperationBuildsItsCoverWaitsForItAndFadeInRemovesIt()
		{
			string[] colours = { "#FFFFFF", "#000000", "#FF0000", "#0000FF", "#FFFF00" };
			string script = "";
			for (int op = 0; op <= 6; op++) {
				// Ops 0 to 6 each get a close page and an open page. The colour is op % 5, so ops
				// 5 and 6 reuse white and black. The close time is 2 seconds for op 0 and op % 3
				// for the others.
				script += "<p><g1 op=" + op + " m=0 c=" + op % 5 + " s=" + (op == 0 ? 2 : op % 3) + ">閉" + op + "<cr>"
					+ "<p><g2 op=" + op + " m=0 c=" + op % 5 + " s=1>開" + op + "<cr>";
			}
			using (Play(script, frames: 10)) {
				for (int op = 0; op <= 6; op++) {
					if (op > 0) {
						// Op 0's cover starts with Play itself. Every later op needs a tap off the
						// previous open page.
						Tap(4);
					}
					string[] cover = Lines("FadeOut");
					Assert.NotEmpty(cover);
					Assert.All(cover, l => Assert.Contains("sprite white " + colours[op % 5], l));
					Assert.Null(Line("Text"));
					// Four frames in, a cover must be animating, either scaled or below full
					// alpha.
					Assert.True(cover.Any(l => l.Contains(" scale ")) || cover.Any(l => Alpha(l) < 1), "op " + op + " animates: " + string.Join("|", cover));
					// After 600 frames the cover has settled at full alpha with no scale, and only
					// then does the page text appear.
					Host.Frames(600);
					Assert.Equal("閉" + op, Line("Text"));
					Assert.All(Lines("FadeOut"), l => Assert.DoesNotContain(" scale ", l));
					Assert.All(Lines("FadeOut"), l => Assert.Equal(1, Alpha(l)));

					Tap(4);
					// The open operation removes the FadeOut cover and builds its own cover on
					// FadeIn.
					Assert.Empty(Lines("FadeOut"));
					Assert.NotEmpty(Lines("FadeIn"));
					Assert.Null(Line("Text"));
					Host.Frames(600);
					Assert.Empty(Lines("FadeIn"));
					Assert.Equal("開" + op, Line("Text"));
				}
			}
		}

		[Fact]
		public void ShakeFlashFogAndWarpingRunOverTheFramesAndEnd()
		{
			using (Play("<p><e=bg/room.png><ef=0 op=2,30>揺れ<cr><p><ef=1 op=1 c=2 a=80>光<cr><p><ef=1 op=1 c=0 w=1>消える光<cr>"
				+ "<p><ef=0 op=0,20>ずっと<cr><p><ef>止め<cr><p><a=60 c=#804020 t=1000>霧<cr><p><u op=5 s=15>歪み<cr><p></u=1 s=30>戻る<cr>", Pictures, 10)) {
				// two loops of 30 frames at the setting's 30 fps: two seconds of shaking while the script waits
				Host.Frames(20);
				Assert.NotEqual(0, Y(Line("BackGround")));
				Assert.Null(Line("Text"));
				// By 105 frames the two seconds of shaking have not ended, so the text is still
				// held back.
				Host.Frames(85);
				Assert.Null(Line("Text"));
				Host.Frames(60);
				Assert.Equal(0, Y(Line("BackGround")));
				Assert.Equal("揺れ", Line("Text"));
				Assert.Empty(Lines("Effect"));

				// one red flash that stays at its peak, then a white one that goes
				Tap(15);
				Assert.InRange(Alpha(Line("Effect")), 0.2f, 0.6f);
				Host.Frames(120);
				// a=80 gives alpha 0.8.
				Assert.Equal("sprite white #FF0000 960x1280 at 0,0 depth 25 alpha 0.8", Line("Effect"));
				Tap(150);
				Assert.Equal("sprite white #FF0000 960x1280 at 0,0 depth 25 alpha 0.8", Line("Effect"));
				Assert.Equal("消える光", Line("Text"));

				// an endless shake does not hold the script; <ef> without def stops it
				Tap(20);
				Assert.Equal("ずっと", Line("Text"));
				Host.Frames(7);
				Assert.NotEqual(0, Y(Line("BackGround")));
				Tap(5);
				Assert.Equal(0, Y(Line("BackGround")));
				Host.Frames(20);
				Assert.Equal(0, Y(Line("BackGround")));

				// t=1000 fades the fog in over a second, so 30 frames in it is only partway to
				// a=60.
				Tap(30);
				Assert.InRange(Alpha(Line("Fog")), 0.1f, 0.5f);
				Assert.Null(Line("Text"));
				Host.Frames(60);
				// A fog of a=60 settles at alpha 0.6, and the text waits for it.
				Assert.Equal("(Texture) #804020 1280x720 at 0,0 depth 23 alpha 0.6", Line("Fog"));
				Assert.Equal("霧", Line("Text"));

				// warping: after half a second it fades in over 15 frames; </u=1> fades it out over 30
				Tap(20);
				Assert.Null(Line("Warping"));
				Host.Frames(20);
				Assert.InRange(Alpha(Line("Warping")), 0.05f, 0.95f);
				Host.Frames(60);
				Assert.Equal(1, Alpha(Line("Warping")));
				Tap(30);
				Assert.InRange(Alpha(Line("Warping")), 0.05f, 0.95f);
				Host.Frames(60);
				Assert.Null(Line("Warping"));
			}
		}

		[Fact]
		public void OnALargeScreenTheFullImageIsReadAndAnNCoordinateKeepsThePreviousOne()
		{
			int height = Host.screenHeight;
			// Only the screen height changes to 1080. The finally block puts it back, so later
			// tests see the usual 720.
			Host.screenHeight = 1080;
			try {
				using (Play("<p><e=chara/alice.png l=CharaC p=c,0 size=1>一<cr><p><e=chara/a1.png l=CharaC p=n,70>二<cr>", Pictures)) {
					// On the taller screen the full image is used at its own 400x700, centred at
					// (1280 − 400) / 2 = 440.
					Assert.Equal("chara/alice.png 400x700 at 440,0 depth 12 alpha 1", Line("CharaC"));
					Tap();
					// p=n,70 keeps the x of 440 from before and sets y to 70, which shows as -70.
					Assert.Equal("chara/a1.png 300x600 at 440,-70 depth 12 alpha 1", Line("CharaC"));
				}
			} finally {
				Host.screenHeight = height;
			}
		}

		[Fact]
		public void TheSecondFadePairRunsOnItsOwnLayers()
		{
			// l=2 sends both covers to the FadeOut2 and FadeIn2 layers. Play runs 300 frames
			// first, so the two-second close has finished.
			using (Play("<p><g1 op=3 m=0 c=1 s=2 l=2>閉<cr><p><g2 op=3 m=0 c=1 s=2 l=2>開<cr>", frames: 300)) {
				Assert.NotEmpty(Lines("FadeOut2"));
				Assert.Equal("閉", Line("Text"));
				Tap(300);
				Assert.Empty(Lines("FadeOut2"));
				Assert.Empty(Lines("FadeIn2"));
				Assert.Equal("開", Line("Text"));
			}
		}

		[Fact]
		public void ACoverInFrontOfTheNameGoesAboveItAndOperationSevenOnlyClearsCovers()
		{
			using (Play("<p><g1 op=0 m=1 c=4 s=0>一<cr><p><g1 op=7 m=0 c=0 s=0>二<cr>")) {
				// m=1 puts the cover above the name, here at depth 51.
				Assert.Equal("sprite white #FFFF00 1040x1138 at -40,89 depth 51 alpha 1", Line("FadeOut"));
				Tap();
				// op=7 builds no cover; it only removes the one already there.
				Assert.Empty(Lines("FadeOut"));
				Assert.Equal("二", Line("Text"));
			}
		}

		[Fact]
		public void AResumedGameSkipsToItsPageWithTheSameImagesAsPlayingThrough()
		{
			const string Script = "<p><e=bg/room.png><e=chara/alice.png p=100,50 op=1>一<cr>"
				+ "<p><g1 op=0 m=0 c=1 s=1><e=black><e=chara/a1.png p=200,0><g2 op=0 m=0 c=1 s=1>二<cr>"
				+ "<p><el=chara/a1.png,chara/a2.png l=EffectEmit p=10,20><a=50 c=red><u op=3>三<cr>"
				+ "<p></e=1><lc=BackGround p=5,6><ef=0 op=1,10></u=0><g1 op=3 m=0 c=2 s=0>四<cr><p>五<cr>";
			// Play runs up to page five with 200 frames per tap, so each page's fades and effects
			// have ended.
			using (Play(Script, Pictures)) {
				Tap(200);
				Tap(200);
				string three = Show.Scene();
				Assert.Contains("layer Warping:", three);
				Tap(200);
				Tap(200);
				string five = Show.Scene();
				Assert.Contains("layer Chara: chara/a1.png 300x600 at 200,0 depth 14 alpha 0", five);
				// <lc=BackGround p=5,6> moved the black background to 5,-6.
				Assert.Contains("layer BackGround: black #000000 1280x720 at 5,-6", five);

				Restart();
				// Restart skips to page five. Its scene dump must equal the play-through's,
				// character for character.
				Assert.Equal(five, Show.Scene());
			}
		}

		[Fact]
		public void AResumeAfterAMoveWithoutAFileKeepsTheImageWhereItMoved()
		{
			// <g> with no file moves the background image from 30,40 back to 0,0.
			using (Play("<p><g=bg/room.png l=BackGround p=30,40>一<cr><p><g l=BackGround p=0,0>二<cr><p>三<cr>", Pictures)) {
				Tap();
				Tap();
				Restart();
				// After Restart the background must be at 0,0, where the fileless <g> left it, not
				// at 30,40.
				Assert.StartsWith("bg/room.png 1280x720 at 0,0 depth 1 alpha 1", Line("BackGround"));
				Assert.Equal("三", Line("Text"));
			}
		}

		/// <summary>A list set without a file (no value) and a centred place does not stop the script; a resume after an erase of 200 ms keeps the image erased.</summary>
		[Fact]
		public void AnEmptyListNameGoesOnAndAResumeAfterALongEraseMatches()
		{
			using (Play("<p><e2=chara/a1.png,chara/a2.png l=CharaL p=10,20><e=chara/alice.png p=100,50>一<cr>"
				+ "<p></e2 l=CharaL></e=200>二<cr><p><e2 l=CharaL p=c,b>三<cr>", Pictures)) {
				Tap();
				Tap();
				Assert.Equal("三", Line("Text"));
				Assert.Equal("chara/alice.png 400x700 at 100,-50 depth 14 alpha 0", Line("Chara"));

				Restart();
				// The 200 ms erase must still be at alpha 0 after Restart, as it was when played
				// through.
				Assert.Equal("chara/alice.png 400x700 at 100,-50 depth 14 alpha 0", Line("Chara"));
				Assert.Equal("三", Line("Text"));
			}
		}
	}
}
