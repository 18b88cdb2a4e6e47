/*
 * Base for gallery scenes on top of MainMenuSceneBase. It gives shortcuts to the data and BGM
 * managers, a Unix-time string, an empty OnMenuButton hook for subclasses, object cloning helpers
 * and a return to the MainMenu scene.
 */
using UnityEngine;

using Obnedor.UniLib;


using System;
using System.Security.Cryptography;


//--------------------------------------------------------------
public class GallerySceneManagerBase : MainMenuSceneBase {

	protected	static DateTime	UNIX_TIME = new DateTime(1970, 1, 1, 0, 0, 0, 0);

	protected Obnedor.DataManager dataManager {
		get { return Obnedor.DataManager.GetDataManager(); }
	}

	protected BGMManager bgmManager {
		get { return commonManager.bgmManager; }
	}



	//--------------------------------------------------------------
	protected string GetTime() {
				
		// Returns whole seconds since the Unix epoch in UTC as a decimal string; the cast to long
		// drops the fractional part.
		DateTime utcTime = System.DateTime.Now.ToUniversalTime();
		
		TimeSpan baseTimeSpan = utcTime - UNIX_TIME;
		return ((long)baseTimeSpan.TotalSeconds).ToString();
	}

	//--------------------------------------------------------------
	protected virtual void OnMenuButton( object param ) {}

	//--------------------------------------------------------------
	public static GameObject Duplicate( GameObject source, GameObject parent ) {
		
		if (source == null) { return null; }
		
		var obj = GameObject.Instantiate( source );
		
		if (parent != null) {
			
			var trans = obj.transform;
			var src = source.transform;
			// Reparenting keeps the world position, so the source's local position, rotation and
			// scale are copied afterwards. This places the clone under the new parent the way the
			// source sits under its own.
			trans.parent	 = parent.transform;
			trans.localPosition = src.localPosition;
			trans.localRotation = src.localRotation;
			trans.localScale	= src.localScale;
		}
		
		return obj;
	}
	
	//--------------------------------------------------------------
	public static T Duplicate<T>( GameObject source, GameObject parent ) where T : Component {
		
		var obj = Duplicate( source , parent );
		if (obj == null) { return null; }
		return obj.GetComponent<T>();
	}

	protected void OpenMainMenu(){
		SceneChange( "MainMenu", FadeManager.FadeType.Normal );
	}

	public void OnMainMenuButton(){
		OpenMainMenu();
	}
}
