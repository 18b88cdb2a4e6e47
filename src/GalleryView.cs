/*
 * Builds the gallery thumbnail grid from the template button. The template becomes the first cell
 * and is cloned for each further texture. Each cell gets its texture, position, tap index and lock
 * icon, and the cells carrying a GalleryScrollViewButton are handed to the
 * GalleryScrollViewManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class GalleryView : GalleryMenuViewBase {

	public override void Initialize(Texture[] texList, string[] lockList, int listno) {
		if (menuButtonBase == null || menuButtonBase.transform.childCount < 2) { return; }

		var framebt = menuButtonBase.GetComponent<GalleryButtonFrame>();
		if (framebt == null) { return; }

		menuButtons = new List<GalleryButtonFrame>();
		menuButtons.Add(framebt);

		var lpos = new Vector3(-210.0f, 0.0f, menuButtonBase.transform.localPosition.z);
		var parent = framebt.trans.parent.gameObject;

		for (var i = 0; i < texList.Length; i++) {
			var item = framebt;
			if (i > 0) {
				item = GallerySceneManagerBase.Duplicate<GalleryButtonFrame>(framebt.gameObject, parent);
				menuButtons.Add(item);
			}

			item.mainTexture = texList[i];
			item.lpos = lpos;
			
			// Lays cells out in three columns 215 apart. Starting from x -210, the cells go to 5
			// and 220; after the third cell, x resets to -210 and the next row moves down 277.
			int mod = i % 3;
			switch (mod){
				case 0:
					lpos.x += 215.0f;
					break;
				case 1:
					lpos.x += 215.0f;
					break;
				case 2:
					lpos.x -= 215.0f*2.0f;
					lpos.y -= 277.0f;
					break;
			}

			item.onTapParameter = i;
			item.onTap = OnMenuButton;
			// Only an exact "1" shows the lock icon; empty or other values leave it hidden.
			if (!string.IsNullOrEmpty(lockList[i])) {
				if (lockList[i].Equals("1")) {
					item.setLockIconActive(true);
				} else {
					item.setLockIconActive(false);
				}
			} else {
				item.setLockIconActive(false);
			}
			item.setMenuButtonActive(true);
	
		}

		var scrollViewManager = GetComponent<GalleryScrollViewManager>();
		if (scrollViewManager == null) { return; }

		var buttons = new List<GalleryScrollViewButton>();
		foreach (var b in menuButtons) {
			var button = b.GetComponent<GalleryScrollViewButton>();
			if (button != null) {	buttons.Add(button);	}
		}

		scrollViewManager.Initialize(buttons.ToArray());
	}
		
}
