/*
 * Drives the Option and Title scenes against a fake server with simulated clicks and frames. Each
 * test then checks which server calls were made, what they carried, which popup came up and what
 * the save holds. Each test builds a World, registers canned responses by file name, loads a scene
 * and advances frames so that requests and popup animations finish before the assertions run.
 * Persistence is checked by calling Host.Reset and then loading the scene again, so that the
 * values are read back from the save instead of from memory.
 */
using System.Linq;
using Obnedor;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The Option scene (serial code, inquiry, restore, links, text settings) and the handover flows.</summary>
	public class OptionTests
	{
		/// <summary>
		/// Canned campaign list with one enabled campaign. The serial-code test expects its id, c1,
		/// to be sent back in the registration payload.
		/// </summary>
		const string Campaigns = "{\"0\":{\"campaign_id\":\"c1\",\"campaign_name\":\"冬\",\"campaign_image\":\"\",\"enable_flg\":1,"
			+ "\"regist_time\":\"20261201000000\",\"start_time\":\"20261201000000\",\"end_time\":\"20261231000000\"}}";

		static T Popup<T>() where T : PopupBase
		{
			// Requires the exact type, so a popup of a derived type is never returned in place of
			// the requested one. The last match is taken, and null comes back when no such popup
			// is open, which some tests assert on.
			return Object.FindObjectsOfType(typeof(T)).Cast<T>().LastOrDefault(p => p.GetType() == typeof(T));
		}

		static void Click(string name, int frames = 60)
		{
			// Passing the name as the assert message makes a failed lookup report which object was
			// missing. The frames that follow let the click's request or scene change complete.
			Assert.True(Host.Click(name), name);
			Host.Frames(frames);
		}

		static World Option(params string[] files)
		{
			var world = new World();
			// The response list is a flat array of alternating file names and contents.
			// main_status always comes first, and the caller's extra pairs follow in the same
			// format.
			world.Server(new[] { "main_status.json", TitleTests.MainStatus }.Concat(files).ToArray());
			world.Load("Option", 60);
			return world;
		}

		[Fact]
		public void PublishingAHandoverCodeSavesAndShowsIt()
		{
			using (var world = Option("handover_code.json", "{\"handover_code\":\"1234-5678\"}")) {
				Click("HandoverButton");
				// The publish handler is called on the popup directly; the 120 frames that follow
				// let the handover_code request return before the checks.
				Popup<HandOverPopup>().OnPublishButton();
				Host.Frames(120);

				// Codes lists the server endpoints called, in order: here the status check, then
				// the single publish request.
				Assert.Equal(new[] { "main_status", "handover_code" }, world.Codes());
				var popup = Popup<HandOveringPopup>();
				Assert.Equal("1234-5678", popup.GetComponentsInChildren<UILabel>().Single(l => l.name == "codeLabel").text);

				// Resetting and reloading shows that both the lock flag and the code were written
				// to the save.
				Host.Reset(null);
				world.Load("Option", 2);
				var saved = DataManager.GetDataManager().systemSaveData;
				Assert.True(saved.HandoverLock);
				Assert.Equal("1234-5678", saved.HandoverCode);
			}
		}

		/// <summary>Title for a new player: the tap opens the first handover input popup; the code is typed and sent.</summary>
		static HandOverInputFirstPopup EnterCode(World world, string code)
		{
			world.Load("Title");
			Click("TouchArea");
			var input = Popup<HandOverInputFirstPopup>();
			// The code is typed into the object named codeInput before the send handler runs, and
			// 120 frames then give handover_regist time to answer.
			Assert.True(Example.Program.Set("codeInput " + code));
			input.OnTwoButton();
			Host.Frames(120);
			return input;
		}

		[Fact]
		public void EnteringAHandoverCodeWipesLocalDataAndReturnsToTitle()
		{
			using (var world = new World()) {
				world.Server("main_status.json", TitleTests.MainStatus, "handover_regist.json", TitleTests.MainStatus);
				world.Load("Title", 2);
				// Font lines are set to 20 first, so reading 18 afterwards shows that the local
				// settings were replaced.
				DataManager.GetDataManager().systemSaveData.SetFontNumOfLine(20);
				// Kept so the test can later prove that the Title scene was loaded anew rather
				// than left in place.
				var title = world.Find<TitleSceneManager>();
				EnterCode(world, "1111-2222");

				Assert.Equal("1111-2222", world.Param("handover_regist", "handover_code"));
				var data = DataManager.GetDataManager();
				Assert.Equal(18, data.systemSaveData.FontNumOfLine);
				Assert.True(data.nextSceneParam.ContainsKey("IsContinueGame"));
				var finish = Popup<AliceBasePopup>();
				Assert.Equal("handover", finish.Title);
				finish.OnClose();
				// 600 frames cover the scene reload that follows closing the finish popup.
				Host.Frames(600);
				Assert.Equal("Title", Application.loadedLevelName);
				Assert.NotSame(title, world.Find<TitleSceneManager>());
				Assert.NotNull(world.Find<TitleSceneManager>());
			}
		}

		[Fact]
		public void AnUnknownHandoverCodeReopensTheInputAndAConnectionErrorResendsTheSameCode()
		{
			using (var world = new World()) {
				world.Server("main_status.json", TitleTests.MainStatus,
					"handover_regist.envelope.json", "{\"response\":\"4141\",\"data\":\"no such code\"}");
				EnterCode(world, "0000-0000");
				var error = Popup<AliceBasePopup>();
				Assert.Equal("error", error.Title);
				Assert.Null(Popup<HandOverInputFirstPopup>());
				error.OnClose();
				Host.Frames(60);
				Assert.NotNull(Popup<HandOverInputFirstPopup>());

				// Response 5000 leads to a connection_error popup instead, whose two-button
				// resends the request.
				world.Write("server/handover_regist.envelope.json", "{\"response\":\"5000\",\"data\":\"busy\"}");
				Popup<HandOverInputFirstPopup>().GetComponentInChildren<UIInput>().value = "3333-4444";
				Popup<HandOverInputFirstPopup>().OnTwoButton();
				Host.Frames(120);
				var retry = Popup<AliceBasePopup>();
				Assert.Equal("connection_error", retry.Title);
				// Clearing the envelope and serving a normal body lets the retry succeed.
				world.Write("server/handover_regist.envelope.json", "{}");
				world.Write("server/handover_regist.json", TitleTests.MainStatus);
				retry.OnTwoButton();
				Host.Frames(120);
				// Three handover_regist calls are expected: the rejected one, the busy one and the
				// retry. The retry carries the second code, 3333-4444, not the first.
				Assert.Equal(new[] { "handover_regist", "handover_regist", "handover_regist" }, world.Codes().Where(c => c.StartsWith("handover")).ToArray());
				Assert.Equal("3333-4444", world.Param("handover_regist", "handover_code"));
				Assert.Equal("handover", Popup<AliceBasePopup>().Title);
			}
		}

		[Fact]
		public void ASerialCodeIsRegisteredForTheOpenCampaignAndItsErrorsShowInPlace()
		{
			using (var world = Option("present_campaignlist.json", Campaigns, "present_registcode.json", TitleTests.MainStatus)) {
				Click("SerialCodeButton", 120);
				var popup = Popup<SerialCodePopup>();
				popup.GetComponentInChildren<UIInput>().value = "SERIAL-1";
				popup.OnTwoButton();
				Host.Frames(60);
				// The campaign id from the campaign list and the typed code travel together as one
				// JSON string in the presentcode parameter.
				Assert.Equal("{\"campaign\":\"c1\",\"code\":\"SERIAL-1\"}", world.Param("present_registcode", "presentcode"));
				Assert.Equal("popup_success_present_code_title", Popup<AliceBasePopup>().Title);
				Popup<AliceBasePopup>().OnClose();
				Host.Frames(60);

				// Response 4163 turns the second attempt into an error popup while the player
				// stays on Option. Each press of the button fetches the campaign list again before
				// registering, which gives four calls in total.
				world.Write("server/present_registcode.envelope.json", "{\"response\":\"4163\",\"data\":\"used\"}");
				Click("SerialCodeButton", 120);
				Popup<SerialCodePopup>().OnTwoButton();
				Host.Frames(60);
				Assert.Equal("error", Popup<AliceBasePopup>().Title);
				Assert.Equal("Option", Application.loadedLevelName);
				Assert.Equal(new[] { "present_campaignlist", "present_registcode", "present_campaignlist", "present_registcode" }, world.Codes());
			}
		}

		[Fact]
		public void TheInquiryCodeOpensTheHelpPageAndLinksOpenTheirPages()
		{
			using (Option("user_inquirycode.json", "{\"inquirycode\":\"Q-77\"}")) {
				Click("InquiryButton");
				Click("OperationButton");
				Click("AgreementButton");
				Click("OfficialSiteButton");
				// Opened links are read back from the host log in click order, so index 0 is the
				// inquiry page.
				string[] urls = Host.Log.Where(l => l.Contains("OpenURL: ")).ToArray();
				Assert.Equal(4, urls.Length);
				// The inquiry link ends with the code fetched from user_inquirycode, passed as
				// support_usercode.
				Assert.EndsWith("support_usercode=Q-77", urls[0]);
				Assert.EndsWith("userguide/top.php", urls[1]);
				Assert.EndsWith("userguide/laws.php", urls[2]);
				Assert.EndsWith("alicehd/index.php", urls[3]);
			}
		}

		[Fact]
		public void RestoringPurchasesAndBackReturnToTheMainMenu()
		{
			using (var world = Option()) {
				// 600 frames let the restore run and the scene change. Every server call made in
				// that time must be shop_list.
				Click("RestoreItemButton", 600);
				Assert.Equal("MainMenu", Application.loadedLevelName);
				Assert.All(world.Codes(), c => Assert.Equal("shop_list", c));

				world.Load("Option", 60);
				// The Escape key acts as back and also leads to MainMenu.
				Host.Key(KeyCode.Escape);
				Host.Frames(600);
				Assert.Equal("MainMenu", Application.loadedLevelName);
			}
		}

		[Fact]
		public void TextSettingsArePreviewedAndSavedForTheGame()
		{
			using (var world = Option()) {
				var config = world.Find<ConfigPopup>();
				var sliders = config.GetComponentsInChildren<UISlider>();
				Assert.Equal(7f / 9, sliders[0].value, 3);
				// Moving the sliders previews at once: the scenario engine's text setting reaches
				// 25 lines and an interval of 0.001 before anything is saved.
				Assert.True(Example.Program.Set("FontSizeSlider 0"));
				Assert.True(Example.Program.Set("FontIntervalSlider 1"));
				Host.Frames(600);
				Assert.Equal(25, ScenarioEngine.Setting.text.numOfLine);
				Assert.Equal(0.001f, ScenarioEngine.Setting.text.interval, 4);

				// Closing the config saves; the reset and reload then read the values back from
				// the save.
				Click("ConfigCloseButton");
				Host.Reset(null);
				world.Load("Option", 2);
				var saved = DataManager.GetDataManager().systemSaveData;
				Assert.Equal(25, saved.FontNumOfLine);
				Assert.Equal(0.001f, saved.FontInterval, 4);

				// A one-line script lets GameMain start, showing that the saved values are applied
				// to the engine when a game scene loads.
				world.Write("jp/scripts/cp1/0000.txt", "<p>文<cr>");
				Host.Reset(null);
				world.Load("GameMain");
				Assert.Equal(25, ScenarioEngine.Setting.text.numOfLine);
				Assert.Equal(0.001f, ScenarioEngine.Setting.text.interval, 4);
			}
		}

		[Fact]
		public void AgreeingAsksForAHandoverCodeAndDisagreeingWarnsThenAsksAgain()
		{
			using (var world = new World()) {
				world.Server("main_status.json", TitleTests.MainStatus);
				world.Load("Title");
				world.Find<TitleSceneManager>().SendMessage("OpenAgreementPopup");
				Host.Frames(60);
				Assert.Equal("", Popup<AgreementPopup>().Body);
				// The agreement's two-button is pressed twice. After that, the continue flag is
				// set and exactly one handover input popup exists.
				Popup<AgreementPopup>().OnTwoButton();
				Popup<AgreementPopup>().OnTwoButton();
				Host.Frames(60);
				Assert.True(DataManager.GetDataManager().systemSaveData.IsContinueGame);
				Assert.Single(Object.FindObjectsOfType(typeof(HandOverInputFirstPopup)));

				world.Find<TitleSceneManager>().SendMessage("OpenAgreementPopup");
				Host.Frames(60);
				// Closing the agreement shows a warning, and closing the warning brings the
				// agreement back without a quit request.
				Popup<AgreementPopup>().OnClose();
				Host.Frames(60);
				var warning = Popup<AliceBasePopup>();
				Assert.Equal("warning", warning.Title);
				warning.OnClose();
				Host.Frames(60);
				Assert.NotNull(Popup<AgreementPopup>());
				Assert.False(Host.quitRequested);

				Popup<AgreementPopup>().OnClose();
				Host.Frames(60);
				// Disagreeing again and then pressing the warning's two-button sets the quit
				// request.
				Popup<AliceBasePopup>().OnTwoButton();
				Assert.True(Host.quitRequested);
			}
		}

		[Fact]
		public void TheLanguageIsReadBackFromTheSaveAndAnEmptySaveFileStartsFresh()
		{
			using (var world = Option()) {
				DataManager.GetDataManager().systemSaveData.SetLanguage("English");
				Host.Reset(null);
				world.Load("Option", 2);
				Assert.Equal("English", DataManager.GetDataManager().systemSaveData.Language);
				Assert.Equal("English", Localization.language);

				// the placeholder a failed first save leaves behind
				System.IO.File.WriteAllBytes(System.IO.Path.Combine(Application.persistentDataPath, "aliceHD_savedata.dat"), new byte[0]);
				// An empty save file must load as a fresh save whose language is Japanese, without
				// any exception line in the log.
				Host.Reset(null);
				world.Load("Option", 2);
				Assert.Equal("Japanese", DataManager.GetDataManager().systemSaveData.Language);
				Assert.DoesNotContain(Host.Log, l => l.StartsWith("Exception"));
			}
		}

		[Fact]
		public void ACommentReachesTheServerWhole()
		{
			using (var world = Option()) {
				// Param returning the full text shows that the ampersand was not taken as a
				// separator between parameters.
				CommunicationUtil.KusanoneRegist(1, "Tom & Jerry", null);
				Host.Frames(60);
				Assert.Equal("Tom & Jerry", world.Param("kusanone_regist", "comment"));
			}
		}
	}
}
