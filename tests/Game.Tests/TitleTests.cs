/*
 * Checks the Title scene and a few helpers against scripted server answers. The tests cover the
 * start-up requests and labels, the back-key popup, and where a tap leads: the handover popup for
 * a new player, or a fade into MainMenu for a continuing one. They also cover the error popup for
 * a failing main_status, save data on disk, and small parsing and comparison helpers. MainStatus
 * is the base answer that ShopTests edits by text replacement, so its exact wording matters.
 */
using System.IO;
using System.Linq;
using Obnedor;
using Obnedor.UniLib;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TitleTests
	{
		/// <summary>
		/// Three pocket feathers and two stock. column_data is a JSON object stored as a string
		/// inside the JSON, hence the triple escaping. ShopTests replaces the "pocket":3,"stock":2
		/// text literally, so those two fields must stay next to each other and in that order.
		/// </summary>
		public const string MainStatus = "{\"member\":1,\"pocket\":3,\"stock\":2,\"gain_daily_pocket\":0,\"invite_code\":\"ABCD\","
			+ "\"column_data\":\"{\\\"clm_1\\\":\\\"0\\\",\\\"clm_2\\\":\\\"0\\\",\\\"clm_3\\\":\\\"0\\\",\\\"clm_4\\\":\\\"0\\\",\\\"clm_5\\\":\\\"0\\\",\\\"clm_6\\\":\\\"0\\\",\\\"clm_7\\\":\\\"0\\\","
			+ "\\\"clm_8\\\":\\\"0\\\",\\\"clm_9\\\":\\\"0\\\",\\\"clm_10\\\":\\\"0\\\",\\\"clm_11\\\":\\\"0\\\",\\\"clm_12\\\":\\\"0\\\",\\\"clm_13\\\":\\\"0\\\"}\"}";
		/// <summary>
		/// The first test looks for this message among the scene's labels.
		/// </summary>
		const string News = "{\"0\":{\"news_id\":1,\"subject\":\"s\",\"message\":\"配信開始\",\"release_time\":\"20261201100000\",\"url\":\"\"}}";

		static string[] Labels()
		{
			return Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>().Select(l => l.text).ToArray();
		}

		/// <summary>
		/// Returns null when no popup exists, which the tests use to check that a popup has closed.
		/// </summary>
		static PopupBase Popup()
		{
			return Object.FindObjectOfType(typeof(PopupBase)) as PopupBase;
		}

		[Fact]
		public void TitleStartsAndANewPlayerIsAskedForAHandoverCode()
		{
			using (var world = new World()) {
				world.Server("main_status.json", MainStatus, "main_news.json", News);
				world.Load("Title");

				var common = CommonManager.GetInstance();
				Assert.NotNull(common.GetOptionManager<TouchEffectManager>());
				Assert.True(common.bgmManager.GetComponent<AudioSource>().isPlaying);
				Assert.Equal(new[] { "main_status", "main_news" }, world.Codes());
				// The count comes from the pocket value 3 in MainStatus.
				Assert.Equal(3, DataManager.GetDataManager().limiterItems.FeatherNum);
				Assert.Contains("配信開始", Labels());
				Assert.Contains("ver." + ApplicationInfo.AppVersion, Labels());

				// Escape opens an AliceBasePopup; after it is closed and 60 frames pass, no popup
				// is left.
				Host.Key(KeyCode.Escape);
				Host.Frames(30);
				Assert.IsType<AliceBasePopup>(Popup());
				((AliceBasePopup)Popup()).OnClose();
				Host.Frames(60);
				Assert.Null(Popup());

				// Without the continue flag, a tap opens the handover input popup.
				Host.Click("TouchArea");
				Host.Frames(30);
				Assert.IsType<HandOverInputFirstPopup>(Popup());
			}
		}

		[Fact]
		public void AReturningPlayersTapFadesOutToTheMainMenu()
		{
			using (var world = new World()) {
				world.Server("main_status.json", MainStatus, "main_news.json", News);
				// Loading with only 2 frames lets the continue flag be set before the remaining
				// 200 frames run.
				world.Load("Title", 2);
				DataManager.GetDataManager().systemSaveData.SetContinueGameFlg(true);
				Host.Frames(200);

				Host.Click("TouchArea");
				Host.Frames(30);
				// Thirty frames after the tap, the scene is still Title and the veil is mid-fade.
				// After 500 more, MainMenu is loaded with a new veil that has not started fading
				// and is almost transparent.
				Assert.Equal("Title", Application.loadedLevelName);
				var veil = (FadeVeilBase)Object.FindObjectOfType(typeof(FadeVeilBase));
				Assert.InRange(veil.GetComponent<UITexture>().alpha, 0.1f, 0.9f);
				Host.Frames(500);
				Assert.Equal("MainMenu", Application.loadedLevelName);
				Assert.IsType<MainMenuSceneManager>(Object.FindObjectOfType(typeof(AliceSceneBase)));
				veil = (FadeVeilBase)Object.FindObjectOfType(typeof(FadeVeilBase));
				Assert.Equal(FadeVeilBase.State.FadeNotStarted, veil.state);
				Assert.True(veil.GetComponent<UITexture>().alpha < 0.1f);
			}
		}

		[Fact]
		public void AnErrorAnswerToMainStatusEndsInTheErrorPopup()
		{
			using (var world = new World()) {
				// The envelope file sets the response code itself, and a "5000" answer ends in the
				// system error popup.
				world.Server("main_status.envelope.json", "{\"response\":\"5000\"}");
				world.Load("Title");
				Assert.IsType<TwoButtonPopup>(Popup());
				Assert.Contains("system_error_message", Labels());
			}
		}

		[Fact]
		public void SaveDataIsScrambledOnDiskAndReadBackAndAnotherVersionIsNoSave()
		{
			using (var world = new World()) {
				world.Server("main_status.json", MainStatus, "main_news.json", News);
				world.Load("Title");
				var data = DataManager.GetDataManager();
				data.systemSaveData.SetContinueGameFlg(true);
				data.WriteSaveData();
				// Takes the first file longer than 4 bytes as the save file.
				string file = Directory.GetFiles(Application.persistentDataPath).First(f => File.ReadAllBytes(f).Length > 4);
				// The flag's name does not appear as UTF-16 text in the file.
				Assert.DoesNotContain("IsContinueGame", System.Text.Encoding.Unicode.GetString(File.ReadAllBytes(file)));

				// Reset(null) restarts on the same data folder, so the flag is read back from
				// disk.
				Host.Reset(null);
				world.Load("Title", 2);
				Assert.True(DataManager.GetDataManager().systemSaveData.IsContinueGame);

				foreach (string f in Directory.GetFiles(Application.persistentDataPath)) {
					byte[] bytes = File.ReadAllBytes(f);
					// Changing byte 3 of every file must make the save unreadable as this version:
					// the flag reads false and no exception is logged.
					bytes[3]++;
					File.WriteAllBytes(f, bytes);
				}
				Host.Reset(null);
				world.Load("Title", 2);
				Assert.False(DataManager.GetDataManager().systemSaveData.IsContinueGame);
				Assert.DoesNotContain(Host.Log, l => l.StartsWith("Exception"));
			}
		}

		[Fact]
		public void AMissingAnswerGivesTheConnectionMessageAndComparesUnequal()
		{
			Assert.Equal("error_text_network_connection_2", CommunicationUtil.GetConnectionErrorMessage(null));
			// A missing answer compares unequal to any code, with == giving false and != giving
			// true.
			Assert.False(new MFResponseCode("2000") == (MFResponseCode)null);
			Assert.True(new MFResponseCode("2000") != (MFResponseCode)null);
		}

		[Fact]
		public void AJsonArrayOfObjectsIsReadAsAListOfDictionaries()
		{
			var list = EtcFunctions.JSON_DeserializeL("[{\"id\":1},{\"id\":2}]");
			// The ids are converted with Convert so the test does not depend on the numeric type
			// the parser returns.
			Assert.Equal(new long[] { 1, 2 }, list.Select(d => System.Convert.ToInt64(d["id"])).ToArray());
		}

		[Fact]
		public void AMistypedFramesOrKeyCommandKeepsTheHostRunning()
		{
			using (new World()) {
				var output = new StringWriter();
				var oldOut = System.Console.Out;
				// The host reads commands from standard input: a bad frame count, an unknown key
				// name and a key command with no name must all leave it running, and Main returns
				// 0.
				System.Console.SetIn(new StringReader("frames x\nkey Nope\nkey\nframes 2\nshow\n"));
				System.Console.SetOut(output);
				try {
					Assert.Equal(0, Example.Program.Main(new[] { "--scene", "Debug" }));
				} finally {
					System.Console.SetOut(oldOut);
				}
				Assert.Contains("no key named Nope", output.ToString());
				Assert.Contains("scene: Debug", output.ToString());
			}
		}
	}
}
