/*
 * Drives the menu scenes on the test host. The helpers find every object of a type, read private
 * fields through base classes, run frames until a scene loads, and start a scene with flags set.
 * Each test builds a World (an app directory, and a server where one is given), loads scenes or
 * creates popups, and reads labels and sprites from private fields. It then calls the same
 * handlers a tap would, and checks the DataManager's autosave and flags, the next scene
 * parameters, and the scene that loads next.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using Obnedor;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Load, Flowchart, Endlist, the curtain-call popups, presents and the debug scenes.</summary>
	public class MenuSceneTests
	{
		static T[] All<T>() where T : Object
		{
			return Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		}

		static object Field(object target, string name)
		{
			// GetField with DeclaredOnly sees only one class's fields, so the loop climbs from the
			// runtime type through its bases. The first match wins. The result is null both when
			// no class declares the field and when the field holds null.
			for (System.Type t = target.GetType(); t != null; t = t.BaseType) {
				FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (f != null) {
					return f.GetValue(target);
				}
			}
			return null;
		}

		/// <summary>Frames until the scene is the named one (GameMain itself is not run here).</summary>
		static void FramesUntil(string scene)
		{
			// Runs at most 600 frames and stops as soon as the scene matches. The assert fails if
			// it never does.
			for (int i = 0; i < 600 && Application.loadedLevelName != scene; i++) {
				Host.Frame();
			}
			Assert.Equal(scene, Application.loadedLevelName);
		}

		/// <summary>A scene started with the given flags set (a first scene brings up the managers).</summary>
		static DataManager Start(World world, string scene, params string[] flags)
		{
			world.Load("Debug", 2);
			var data = DataManager.GetDataManager();
			foreach (string flag in flags) {
				data.gameRootData.Flags[flag] = "1";
			}
			Application.LoadLevel(scene);
			Host.Frames(200);
			// The DataManager is returned so tests can check the autosave that a selection writes.
			return data;
		}

		[Fact]
		public void LoadShowsTheFiveSlotsAndAFilledOneStartsGameMainAtItsSave()
		{
			using (var world = new World()) {
				world.Load("Debug", 2);
				// This fills save slot 2 with a file, page 7, a title and a Unix time in seconds.
				// The host reset and reload show that the Load scene reads it back.
				DataManager.GetDataManager().continueData[2].setSavePosition(1, 2, "ps_cp1/1002", 7, "穴の底へ", "1700000000", new Dictionary<string, string>());
				Host.Reset(null);
				world.Load("Load");

				// Frames are sorted by their slot number. Empty slots show "-----".
				MainMenuLoadFrame[] frames = All<MainMenuLoadFrame>().OrderBy(f => f.ContinueData.no).ToArray();
				Assert.Equal(5, frames.Length);
				Assert.Equal(new[] { "-----", "-----", "穴の底へ", "-----", "-----" }, frames.Select(f => ((UILabel)Field(f, "titleLabel")).text).ToArray());
				// The date label is the saved seconds as local time, in yyyy/MM/dd HH:mm format.
				Assert.Equal(System.DateTimeOffset.FromUnixTimeSeconds(1700000000).LocalDateTime.ToString("yyyy/MM/dd HH:mm"), ((UILabel)Field(frames[2], "dateLabel")).text);

				frames[0].OnFrame();
				Host.Frames(100);
				// Tapping an empty slot does nothing: after 100 frames the scene is still Load.
				Assert.Equal("Load", Application.loadedLevelName);
				frames[2].OnFrame();
				// A filled slot hands its ContinueData to the next scene under PlayContinueData,
				// with the file name and page it was saved with.
				var picked = (ContinueData)DataManager.GetDataManager().nextSceneParam["PlayContinueData"];
				Assert.Equal("ps_cp1/1002", picked.Filename);
				Assert.Equal(7, picked.Page);
				FramesUntil("GameMain");
			}
		}

		static FlowButton Node(string id)
		{
			return All<FlowButton>().Single(b => (string)Field(b, "id") == id);
		}

		[Fact]
		public void TheFlowchartIsBuiltFromTheChaptersFileAndAReadNodeJumpsToGameMain()
		{
			using (var world = new World()) {
				world.Load("Debug", 2);
				var data = DataManager.GetDataManager();
				// These two flags mark the scripts behind the first two nodes as read.
				data.gameRootData.Flags["ps_cp1/1001"] = "1";
				data.gameRootData.Flags["ps_cp1/1002"] = "1";
				data.nextSceneParam["chapter_id"] = "0";
				Application.LoadLevel("Flowchart");
				Host.Frames(200);

				Assert.Equal("fl_1", ((UISprite)Field(Object.FindObjectOfType(typeof(FlowchartSceneManager)), "chapterNoSprite")).spriteName);
				// The chapter has four nodes and one line between them.
				Assert.Equal(4, All<FlowButton>().Length);
				Assert.Single(All<FlowLine>());
				// A read node, a read normal-end node and an unread node each take their own
				// sprite. The unread node's title sprite is cp_hatena.
				Assert.Equal("selected_flowchart_button", Node("cp1_01").GetComponent<UISprite>().spriteName);
				Assert.Equal("cp1_01", ((UISprite)Field(Node("cp1_01"), "titleSprite")).spriteName);
				Assert.Equal("selected_nomalend_flowchart_button", Node("cp1_02").GetComponent<UISprite>().spriteName);
				Assert.Equal("cp_hatena", ((UISprite)Field(Node("cp1_03"), "titleSprite")).spriteName);
				Assert.Equal(new Vector3(200, 390, 0), Node("cp1_01").transform.localPosition);
				Assert.Equal(new Vector3(300, 30, 0), Node("cp1_03").transform.localPosition);

				// An unread node only opens the not-read popup.
				Node("cp1_03").OnFrame();
				Host.Frames(60);
				var notRead = (NoReadScenarioPopup)Object.FindObjectOfType(typeof(NoReadScenarioPopup));
				Assert.NotNull(notRead);
				notRead.OnClose();
				Host.Frames(60);

				Node("cp1_02").OnFrame();
				Host.Frames(60);
				var ask = All<AliceBasePopup>().Single(p => !(p is NoReadScenarioPopup));
				Assert.Equal("popup_flowchart_jump_title", ask.Title);
				// Confirming the jump writes the node's file, page 4 and last text to the autosave
				// before the scene changes to GameMain.
				ask.OnTwoButton();
				Assert.Equal("ps_cp1/1002", data.autoSaveData.Filename);
				Assert.Equal(4, data.autoSaveData.Page);
				Assert.Equal("穴の底", data.autoSaveData.LastText);
				FramesUntil("GameMain");
			}
		}

		[Fact]
		public void TheHostStartsTheFlowchartOnTheGivenChapterWithTheDownloadedAtlas()
		{
			using (var world = new World()) {
				string bundle = Path.Combine(world.dir, "userdata/cache/GameData/jp/flowchart/flowchart1titleatlas.unity3d");
				Directory.CreateDirectory(Path.GetDirectoryName(bundle));
				// An empty zip is enough to stand as the downloaded title atlas bundle.
				ZipFile.Open(bundle, ZipArchiveMode.Create).Dispose();
				// Program.Main reads its commands from standard input, so "frames 300" runs the
				// scene after starting it with the given scene and parameter.
				System.Console.SetIn(new StringReader("frames 300\n"));
				Example.Program.Main(new[] { "--scene", "Flowchart", "--param", "chapter_id=0" });

				Assert.Equal("Flowchart", Application.loadedLevelName);
				Assert.NotNull(world.Find<Flowchart>().TitleAtlas);
				// Nodes must draw their titles from the same downloaded atlas object, checked by
				// Assert.Same.
				Assert.Same(world.Find<Flowchart>().TitleAtlas, ((UISprite)Field(Node("cp1_end"), "titleSprite")).atlas);
			}
		}

		[Fact]
		public void TheFlowchartWithoutAChapterGoesBack()
		{
			using (var world = new World()) {
				world.Load("Flowchart", 2);
				// With no chapter_id in the scene parameters, Flowchart goes to Chapter.
				FramesUntil("Chapter");
			}
		}

		[Fact]
		public void TheEndingListComesFromTheDownloadedBundleAndAClearedEndingJumpsToGameMain()
		{
			using (var world = new World()) {
				string bundle = Path.Combine(world.dir, "userdata/cache/GameData/jp/scriptutility/ending_list.unity3d");
				Directory.CreateDirectory(Path.GetDirectoryName(bundle));
				using (var zip = ZipFile.Open(bundle, ZipArchiveMode.Create)) {
					using (var w = new StreamWriter(zip.CreateEntry("ending_list.txt").Open())) {
						// Two endings in the bundle's ending_list.txt. Only the second one's flag
						// is set by Start.
						w.Write("{\"0\":{\"type\":\"BAD END 1\",\"title\":\"森\",\"chapter\":3,\"page\":12,\"filename\":\"ps_cp3/be_01\",\"flag\":\"badend_01\"},"
							+ "\"1\":{\"type\":\"BAD END 9\",\"title\":\"沼\",\"chapter\":8,\"page\":30,\"filename\":\"ps_cp8/be_09\",\"flag\":\"badend_09\"}}");
					}
				}
				var data = Start(world, "Endlist", "badend_09");

				MainMenuEndListFrame[] frames = All<MainMenuEndListFrame>();
				// A locked ending shows its type but "?????" as its title. The cleared one shows
				// both.
				Assert.Equal(new[] { "BAD END 1", "?????", "BAD END 9", "沼" }, frames.SelectMany(f => new[] { ((UILabel)Field(f, "typeLabel")).text, ((UILabel)Field(f, "titleLabel")).text }).ToArray());
				Assert.Equal("selected_endlist_button", frames[1].GetComponent<UISprite>().spriteName);

				frames[0].OnFrame();
				Host.Frames(100);
				Assert.Equal("Endlist", Application.loadedLevelName);
				// Selecting the cleared ending writes its file, page and chapter to the autosave,
				// then GameMain follows.
				frames[1].OnFrame();
				Assert.Equal("ps_cp8/be_09", data.autoSaveData.Filename);
				Assert.Equal(30, data.autoSaveData.Page);
				Assert.Equal(8, data.autoSaveData.Chapter);
				FramesUntil("GameMain");
			}
		}

		[Fact]
		public void TheCommentaryPopupTurnsItsPagesAndShowsItsPicture()
		{
			using (var world = new World()) {
				world.Load("Debug", 2);
				var pages = new[] { "アリス", "帽子屋" };
				var shown = new List<int>();
				CCommentaryPopup popup = PopupBase.Create<CCommentaryPopup>();
				CCallButtonFrame.OnTapDelegate turn = (index, view) => {
					// The delegate flips between the two pages, records each page it shows, and
					// gives a picture only to page 1.
					int next = (index + 1) % pages.Length;
					shown.Add(next);
					CCommentaryPopup.popup.Change(next, pages[next], "解説" + next, next == 1 ? new Texture2D(4, 4) : null);
				};
				popup.SetUp(0, pages[0], "解説0", null, turn, turn);
				popup.Show();
				Host.Frames(60);
				Assert.Equal("アリス", ((UILabel)Field(popup, "titleA")).text);
				// Page 0 has no picture, so the character view button is hidden.
				Assert.False(((GameObject)Field(popup, "characterViewButton")).activeSelf);

				popup.OnRightArrow();
				Host.Frames(120);
				Assert.Equal(new[] { 1 }, shown);
				Assert.Equal("帽子屋", ((UILabel)Field(popup, "titleA")).text);
				Assert.Equal("解説1", ((UILabel)Field(popup, "bodyA")).text);
				Assert.True(((GameObject)Field(popup, "characterViewButton")).activeSelf);

				popup.OnShowImageButton();
				Host.Frames(120);
				// The image view is a state of the same popup. The first close returns to the
				// comment view, and only a second close removes the popup.
				Assert.Equal(CCommentaryPopup.ViewType.ImageView, Field(popup, "view"));
				popup.OnCloseButton();
				Host.Frames(120);
				Assert.Equal(CCommentaryPopup.ViewType.Comment, Field(popup, "view"));
				Assert.NotNull(CCommentaryPopup.popup);
				popup.OnCloseButton();
				Host.Frames(120);
				Assert.Null(CCommentaryPopup.popup);
				Assert.Null(Object.FindObjectOfType(typeof(CCommentaryPopup)));
			}
		}

		[Fact]
		public void TheCommentaryPopupTakesTapsAgainAfterAPageWithTheSameTextOrPicture()
		{
			using (var world = new World()) {
				world.Load("Debug", 2);
				var picture = new Texture2D(4, 4);
				int turns = 0;
				CCommentaryPopup popup = PopupBase.Create<CCommentaryPopup>();
				CCallButtonFrame.OnTapDelegate turn = (index, view) => {
					turns++;
					// Every turn passes the same title, text and picture, so the page does not
					// change visibly. The test checks that the arrows keep working anyway.
					CCommentaryPopup.popup.Change(index, "アリス", "", picture);
				};
				popup.SetUp(0, "アリス", "", picture, turn, turn);
				popup.Show();
				Host.Frames(60);
				popup.OnRightArrow();
				Host.Frames(120);
				popup.OnRightArrow();
				Host.Frames(120);
				Assert.Equal(2, turns);

				popup.OnShowImageButton();
				Host.Frames(120);
				Assert.Equal(CCommentaryPopup.ViewType.ImageView, Field(popup, "view"));
				popup.OnLeftArrow();
				Host.Frames(120);
				popup.OnLeftArrow();
				// The second left arrow is counted with no frames run after it, so the turn is
				// made at once.
				Assert.Equal(4, turns);
			}
		}

		[Fact]
		public void TheUnopenedPopupOpensAndClosesWithEscape()
		{
			using (var world = new World()) {
				world.Load("Debug", 2);
				var unopened = PopupBase.Create<CCallUnOpenPopup>();
				unopened.Show();
				Host.Frames(60);
				Assert.True(world.Find<CCallUnOpenPopup>().IsOpened);
				Host.Key(KeyCode.Escape);
				Host.Frames(60);
				Assert.Null(Object.FindObjectOfType(typeof(CCallUnOpenPopup)));
			}
		}

		[Fact]
		public void PresentsKusanoneAndInviteGoThroughTheServer()
		{
			using (var world = new World()) {
				world.Server(
					"present_list.json", "{\"0\":{\"present_id\":\"5\",\"item_id\":\"100\",\"item_type\":\"item\",\"quantity\":\"3\",\"subject\":\"お詫び\",\"message\":\"m\",\"regist_time\":\"20260101000000\",\"end_time\":\"20260201000000\",\"name\":\"緋色の羽\",\"is_received\":1}}",
					"present_history.json", "{\"0\":{\"id\":9,\"date\":\"20260102000000\",\"message\":\"h\",\"item_type\":\"item\",\"item_id\":\"100\",\"quantity\":\"2\"}}");
				world.Load("Debug", 2);
				var results = new Dictionary<string, MFRequestData>();
				CommunicationUtil.PresentList(r => results["list"] = r);
				CommunicationUtil.PresentHistory(r => results["history"] = r);
				CommunicationUtil.PresentSinglereceive(r => results["single"] = r, new Dictionary<string, object> { { "present_id", "5" } });
				CommunicationUtil.PresentAllreceive(r => results["all"] = r);
				CommunicationUtil.KusanoneRegist(3, "hello", r => results["kusanone"] = r);
				CommunicationUtil.MainInvite("ABCD", r => results["invite"] = r);
				Host.Frames(300);

				var present = new PresentList(results["list"]).PresentDatas.Single();
				Assert.Equal("緋色の羽", present.itemName);
				Assert.Equal("3", present.quantity);
				Assert.Equal(1, present.isReceived);
				var history = new PresentHistory(results["history"]).Historys.Single();
				Assert.Equal(9, history.id);
				Assert.Equal(2, history.quantity);
				Assert.True(results["all"].responseCode.isSuccess);

				// The present id dictionary is sent as one JSON string in the presentid parameter.
				Assert.Equal("{\"present_id\":\"5\"}", world.Param("present_singlereceive", "presentid"));
				Assert.Equal("3", world.Param("kusanone_regist", "count"));
				Assert.Equal("hello", world.Param("kusanone_regist", "comment"));
				Assert.Equal("ABCD", world.Param("main_invite", "invite_code"));
			}
		}

		[Fact]
		public void TheDebugSceneSetsAndClearsFlagsClearsChaptersResetsAndReturnsToTitle()
		{
			using (var world = new World()) {
				// MainStatus answers the main_status call that the Title scene makes after Return.
				world.Server("main_status.json", TitleTests.MainStatus);
				world.Load("DebugScene");
				var flags = DataManager.GetDataManager().gameRootData;

				Host.Click("ChangeChapter");
				Host.Click("FlagSet");
				Assert.True(flags.IsFlagExist("clear_cp01"));
				Host.Click("FlagClear");
				Assert.False(flags.IsFlagExist("clear_cp01"));
				// Program.Set switches the chapter list to cp1, so the next FlagSet sets the first
				// flag of that chapter.
				Assert.True(Example.Program.Set("ChapterPopupList cp1"));
				Host.Click("FlagSet");
				Assert.True(flags.IsFlagExist("ps_cp1/1001"));

				Host.Click("CP2Clear");
				Host.Click("EndingClear");
				Assert.Equal("1", flags.Flags["clear_cp02"]);
				Assert.True(flags.IsFlagExist("ps_cp2/2013"));
				Assert.True(flags.IsFlagExist("trueend_05"));
				// The chapter reset clears chapter and scenario flags but keeps the ending flag
				// trueend_05.
				Host.Click("CPAllReset");
				Assert.False(flags.IsFlagExist("clear_cp02"));
				Assert.False(flags.IsFlagExist("ps_cp2/2013"));
				Assert.True(flags.IsFlagExist("trueend_05"));

				Host.Reset(null);
				world.Load("DebugScene");
				// After a host reset the flags read back as they were left, so the debug changes
				// were saved.
				Assert.True(DataManager.GetDataManager().gameRootData.IsFlagExist("trueend_05"));
				Assert.False(DataManager.GetDataManager().gameRootData.IsFlagExist("clear_cp02"));
				Host.Click("Return");
				FramesUntil("Title");
				Assert.Contains("main_status", world.Codes());

				Host.Reset(null);
				world.Load("DebugResourcesScene");
				Host.Click("Return");
				// Return from the resources debug scene goes to the Debug scene, not to Title.
				Host.Frames(300);
				Assert.Equal("Debug", Application.loadedLevelName);
				Assert.NotNull(Object.FindObjectOfType(typeof(DebugSceneManager)));
			}
		}

		[Fact]
		public void ADownloadedBundleWithoutTheEndingListFallsBackToTheBuiltInOne()
		{
			using (var world = new World()) {
				string bundle = Path.Combine(world.dir, "userdata/cache/GameData/jp/scriptutility/ending_list.unity3d");
				Directory.CreateDirectory(Path.GetDirectoryName(bundle));
				ZipFile.Open(bundle, ZipArchiveMode.Create).Dispose();
				Start(world, "Endlist");
				// A bundle with no ending_list.txt in it falls back to the list built into the
				// game, which has three entries.
				Assert.Equal(3, All<MainMenuEndListFrame>().Length);
			}
		}
	}
}
