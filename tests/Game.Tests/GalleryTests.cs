/*
 * Drives the Gallery scene on the test host and checks what it shows. A World serves the gallery
 * list and the PNG files. StartGallery loads the Debug scene so the data manager exists, sets the
 * given flags, loads Gallery and runs frames. The tests then read the buttons' textures and lock
 * icons, and read the popup title from a private label. The first test fetches online, checks the
 * cached files, then restarts with the server stopped and expects the same gallery. The second
 * test covers a run with no cache and a gallery.dat holding the wrong type.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obnedor;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GalleryTests
	{
		/// <summary>
		/// The list is a JSON object keyed "0" to "2". Its three openflg values are the cases the
		/// lock test needs: empty, a flag StartGallery sets, and galleryflg001.
		/// </summary>
		const string List = "{\"0\":{\"gallery_id\":\"1\",\"thumbnail_file\":\"thumb/g1.png\",\"sample_file\":\"sample/g1.png\",\"openflg\":\"\",\"dlflg\":\"0\",\"url\":\"u1\",\"title\":\"お茶会\",\"text\":\"t1\",\"opentext\":\"o1\"},"
			+ "\"1\":{\"gallery_id\":\"2\",\"thumbnail_file\":\"thumb/g2.png\",\"sample_file\":\"sample/g2.png\",\"openflg\":\"badend_01\",\"dlflg\":\"0\",\"url\":\"u2\",\"title\":\"森\",\"text\":\"t2\",\"opentext\":\"o2\"},"
			+ "\"2\":{\"gallery_id\":\"3\",\"thumbnail_file\":\"thumb/g3.png\",\"sample_file\":\"sample/g3.png\",\"openflg\":\"galleryflg001\",\"dlflg\":\"0\",\"url\":\"u3\",\"title\":\"目覚め\",\"text\":\"t3\",\"opentext\":\"o3\"}}";

		static GalleryButtonFrame[] Buttons()
		{
			// Sorting by name length gives a fixed order, and the tests expect it to follow the
			// list: the first button's thumbnail is 10 wide, the second 20 and the third 30.
			return Object.FindObjectsOfType(typeof(GalleryButtonFrame)).Cast<GalleryButtonFrame>().OrderBy(b => b.name.Length).ToArray();
		}

		static string PopupTitle()
		{
			// titleA is private, so it is read by reflection from the open popup. If no popup is
			// open, GetValue gets a null target and throws.
			return ((UILabel)typeof(GalleryPopup).GetField("titleA", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GalleryPopup.popup)).text;
		}

		static void StartGallery(World world, params string[] flags)
		{
			// Two frames of the Debug scene bring up the data manager, so the flags below have
			// somewhere to be written before Gallery starts.
			world.Load("Debug", 2);
			foreach (string flag in flags) {
				DataManager.GetDataManager().gameRootData.Flags[flag] = "1";
			}
			Application.LoadLevel("Gallery");
			Host.Frames(300);
		}

		[Fact]
		public void TheListIsFetchedWithItsPicturesKeptInGalleryDatAndUsedOffline()
		{
			using (var world = new World()) {
				var server = world.Server("gallery_list.json", List);
				for (int i = 1; i <= 3; i++) {
					// Each thumbnail is 10·i wide and each sample 20·i wide, so a texture's width
					// shows which file reached which button.
					world.Png("server/galleryinfo/thumb/g" + i + ".png", 10 * i, 5);
					world.Png("server/galleryinfo/sample/g" + i + ".png", 20 * i, 5);
				}
				StartGallery(world, "badend_01");

				Assert.Contains("gallery_list", world.Codes());
				Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "thumb/g3.png")));
				Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "gallery.dat")));
				var buttons = Buttons();
				// Widths of 10, 20 and 30 mean each button shows its own thumbnail, not the sample
				// picture.
				Assert.Equal(new[] { 10, 20, 30 }, buttons.Select(b => b.mainTexture.width).ToArray());
				// no flag: open; its flag set: open; galleryflg001 wants a true end: locked
				Assert.Equal(new[] { false, false, true }, buttons.Select(b => b.LockIcon.activeSelf).ToArray());

				// The third entry is locked, but selecting it still opens the popup on its title.
				buttons[2].OnSelected();
				Host.Frames(60);
				Assert.Equal("目覚め", PopupTitle());
				var popup = GalleryPopup.popup;
				// The arrows wrap around. From the third entry, right goes to the first. From the
				// first, two lefts go to the third and then the second.
				popup.OnRightArrow();
				Assert.Equal("お茶会", PopupTitle());
				popup.OnLeftArrow();
				popup.OnLeftArrow();
				Assert.Equal("森", PopupTitle());
				popup.OnCloseButton();
				Host.Frames(60);
				Assert.Null(GalleryPopup.popup);

				// With the server stopped and the host reset, the second run can only build the
				// gallery from gallery.dat and the cached thumbnails.
				server.Stop();
				Host.Reset(null);
				StartGallery(world, "badend_01");
				buttons = Buttons();
				Assert.Equal(new[] { false, false, true }, buttons.Select(b => b.LockIcon.activeSelf).ToArray());
				// A width of 30 means the third thumbnail was read from the persistent data path.
				Assert.Equal(30, buttons[2].mainTexture.width);
				buttons[0].OnSelected();
				Host.Frames(60);
				Assert.Equal("お茶会", PopupTitle());
				GalleryPopup.popup.OnCloseButton();
				Host.Frames(60);
				// Escape is sent after the popup has closed, so it acts on the gallery itself and
				// leads to MainMenu.
				Host.Key(KeyCode.Escape);
				Host.Frames(300);
				Assert.Equal("MainMenu", Application.loadedLevelName);
			}
		}

		[Fact]
		public void OfflineWithoutGalleryDatAsksToRetryAndAGalleryDatOfOtherTypesIsRefused()
		{
			using (var world = new World()) {
				// No server is set up and nothing is cached, so the list request fails.
				world.Load("Debug", 2);
				Application.LoadLevel("Gallery");
				Host.Frames(300);
				Assert.Contains(Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>(), l => l.text == "error_text_network_connection");
				// Buttons made from list entries are clones. With no "(Clone)" names, no entry was
				// built.
				Assert.DoesNotContain(Buttons(), b => b.name.EndsWith("(Clone)"));

				Host.Reset(null);
				// The file holds a Dictionary of strings, which the gallery must reject with a log
				// line and show no entries.
				GallerySceneManager.SaveToBinaryFile(new Dictionary<string, string> { { "a", "b" } }, Path.Combine(Application.persistentDataPath, "gallery.dat"));
				world.Load("Gallery", 300);
				Assert.Contains(Host.Log, l => l.Contains("Unexpected type in gallery data"));
				Assert.DoesNotContain(Buttons(), b => b.name.EndsWith("(Clone)"));
			}
		}
	}
}
