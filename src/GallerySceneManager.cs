/*
 * Drives the gallery scene. On start it requests the gallery list from the server and decides each
 * entry's lock state from saved ending flags. It then downloads missing or flagged thumbnail and
 * sample images under persistentDataPath and saves the entry list to gallery.dat, falling back to
 * that saved file if the response cannot be handled. Update then loads both image sets into
 * textures once, fills view0 with the thumbnails and stops the loading indicator. A tap opens a
 * GalleryPopup for the entry, and the popup's arrow callbacks step to neighbouring entries,
 * wrapping around the list.
 */
using UnityEngine;

using Obnedor;
using Obnedor.UniLib;

using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;


public class GallerySceneManager : GallerySceneManagerBase {

	[SerializeField]
	private GalleryView	view0;
	[SerializeField]
	private UITexture nodatathumTexture;
	[SerializeField]
	private UITexture	nodatasampTexture;

	/// <summary>
	/// Per-entry lock states, parallel to gallerysavedata; the view shows the lock icon for "1".
	/// </summary>
	private List<string>	textList;
	private List<string>	LockList;
	
	/// <summary>
	/// Thumbnail and large sample textures, both indexed like gallerysavedata. A file that fails to
	/// load is replaced by the matching no-data texture, so the indices stay aligned.
	/// </summary>
	public	List<Texture>	texList;
	public	List<Texture>	texList2;
	
	private string	applipath = string.Empty;	
	
	private string	galleryfilename = "gallery.dat";
	
	private List<Obnedor.GallerySavedata> gallerysavedata;

	/// <summary>
	/// Load-stage flags read by Update. galleryDL marks the entry list as ready and loadFinish
	/// marks the textures as loaded, while firstReadTexture and initview each limit their step to
	/// one run.
	/// </summary>
	private bool	loadFinish;
	private bool	loadWait;
	private bool	galleryDL;
	private bool	firstReadTexture;
	private bool	initview;

	private int length { get { if (gallerysavedata == null) { return 0; }	return gallerysavedata.Count; } }

	protected override void Start () {

		base.Start ();
		SendGalleryList();
	}

	/// <summary>
	/// Works as a small per-frame state machine because the list arrives asynchronously. Texture
	/// loading starts on the first frame after galleryDL is set, and the view is built on the next
	/// frame after LoadTexture has set loadFinish.
	/// </summary>
	private void Update() {
		
		if( galleryDL ){
			if( !loadFinish ){
				if( !firstReadTexture ){
					firstReadTexture = true;
					LoadTexture();
				}
			}else{
				if( !initview ){
					view0.Initialize(texList.ToArray(), LockList.ToArray(), 1);
					// This string tag comes back as the first element of the selection array in
					// OnMenuButton.
					view0.onSelectedParameter = "view0";
					view0.onSelected = OnMenuButton;
					initview = true;
					
					Obnedor.Indicator.Stop( );
				}
			}
		}
	}
	
	
	public override void UpdateView () {

		base.UpdateView ();
	}
	

	/**
	 * ギャラリーリスト作成
	 */
	private void CreateList(PresentList presentList) {
	}


	/**
	 * MenuButtonタップ時の処理
	 */
	protected override void OnMenuButton( object param ) {
		
		// Before the textures are ready, a tap starts a coroutine that only waits for loading, and
		// the tap itself is dropped.
		if( !loadFinish ){
			if( !loadWait ){
				StartCoroutine( WaitLoadFinish( param ) );
			}
			return;
		}

		// param is the object[] built by GalleryMenuViewBase: index 0 is the view tag and index 1
		// is the button index assigned in GalleryView.
		var param1 = param as object[];
		if (param1 == null || param1.Length < 2)
		{
			return;
		}

		string view = (string)param1[0];
		int button = (int)param1[1];

		Debug.Log(string.Format("Selected:{0}-{1}", view, button));
		
		if( button > gallerysavedata.Count ){
			return;
		}

		var popup = PopupBase.Create<GalleryPopup>();

		// The popup receives this entry's data, its large sample texture and the two arrow
		// handlers, which expect an object[] of {current index, view type}.
		popup.SetUp( button , gallerysavedata[button].UrlList , gallerysavedata[button].titleList , gallerysavedata[button].textList , gallerysavedata[button].opentextList , gallerysavedata[button].LockList, texList2[button], OnLeftArrowTap, OnRightArrowTap);
		popup.Show();
	}



	/**
	 * 左右ボタン処理
	 */
	private void OnLeftArrowTap( object param ) {

		if (GalleryPopup.popup == null) { return; }

		var param1 = param as object[];
		var selectNumber = (int)param1[0];
		var viewType = (GalleryPopup.ViewType) (int)param1[1];

		// Steps backwards, wrapping from 0 to the last entry. In ImageView mode, entries whose
		// thumbnail texture is null are skipped; for example, with 4 entries starting at index 0
		// it tries 3, then 2.
		for (;;) {
			selectNumber--;
			if (selectNumber < 0)
			{
				selectNumber = length - 1;
			}
			if (texList[selectNumber] != null || viewType != GalleryPopup.ViewType.ImageView){
				break;
			}
		}
		
		GalleryPopup.popup.Change(
			selectNumber,
			gallerysavedata[selectNumber].UrlList,
			gallerysavedata[selectNumber].titleList,
			gallerysavedata[selectNumber].textList,
			gallerysavedata[selectNumber].opentextList,
			gallerysavedata[selectNumber].LockList,
			texList2[selectNumber]
		);
	}

	private void OnRightArrowTap( object param ) {

		if (GalleryPopup.popup == null) { return; }

		var param1 = param as object[];
		var selectNumber = (int)param1[0];
		var viewType = (GalleryPopup.ViewType) (int)param1[1];
		
		// Mirror of the left step: it moves forward and wraps from the last entry to 0.
		for (;;) {
			selectNumber++;
			if (selectNumber >= length){
				selectNumber = 0;
			}
			if (texList[selectNumber] != null || viewType != GalleryPopup.ViewType.ImageView){
				break;
			}
		}
		
		GalleryPopup.popup.Change(
			selectNumber,
			gallerysavedata[selectNumber].UrlList,
			gallerysavedata[selectNumber].titleList,
			gallerysavedata[selectNumber].textList,
			gallerysavedata[selectNumber].opentextList,
			gallerysavedata[selectNumber].LockList,
			texList2[selectNumber]
		);
	}


	/// <summary>
	/// Holds loadWait true only while loading continues, so repeated taps during loading start at
	/// most one waiter at a time.
	/// </summary>
	private IEnumerator WaitLoadFinish( object param ) {

		loadWait = true;

		while( !loadFinish ){ yield return null; }

		loadWait = false;

		yield break;
	}
	

	protected override void OnBack() {
		base.OnBack();
		
		SceneChange("MainMenu", FadeManager.FadeType.Normal);
	}






	/**
	 * ギャラリーファイル読み込み
	 */
	private void LoadTexture(){
		int num = 0;
		loadFinish = false;
		texList = new List<Texture>();
			
		// Reads each thumbnail from persistentDataPath. LoadImage decodes the file and resizes the
		// texture, so the 197x259 size applies only until then.
		for( num = 0; num < gallerysavedata.Count; num++ ){
			string path = string.Format("{0}/{1}",applipath , gallerysavedata[num].imageList);
			try {
		    	var fileBinary = File.ReadAllBytes(path);
		        var texture = new Texture2D(197, 259, TextureFormat.RGBA32, false);
				texture.LoadImage(fileBinary);
				texture.filterMode = FilterMode.Point;
			    texture.wrapMode = TextureWrapMode.Clamp;
				texList.Add(texture);
			}catch ( System.Exception e ) { 
				texList.Add(nodatathumTexture.mainTexture);
				Debug.Log(e);
			}
		}
		num = 0;

		// Same pass for the large sample images, appending to texList2 and falling back to
		// nodatasampTexture.
		for( num = 0; num < gallerysavedata.Count; num++ ){
			string path = string.Format("{0}/{1}",applipath , gallerysavedata[num].imageList2);
			try {
		    	var fileBinary = File.ReadAllBytes(path);
		        var texture = new Texture2D(658, 938, TextureFormat.RGBA32, false);
				texture.LoadImage(fileBinary);
				texture.filterMode = FilterMode.Point;
			    texture.wrapMode = TextureWrapMode.Clamp;
				texList2.Add(texture);
			}catch ( System.Exception e ) { 
				texList2.Add(nodatasampTexture.mainTexture);
				Debug.Log(e);
			}
		}
		// Setting loadFinish with initview false lets the next Update build the view.
		loadFinish = true;
		initview = false;
	}

	/*
	 * ギャラリーファイルチェック＆ダウンロード
	 */	
	private IEnumerator CheckGalleryFile( Obnedor.GalleryList galleryList ){

		// Remote image files are fetched relative to the galleryinfo folder under
		// MFRequest.BaseURL.
		string URL = string.Format("{0}/{1}/", MFRequest.BaseURL, "galleryinfo");

		applipath = GetApplipath();

		galleryDL = false;

		int checkDLnum = galleryList.GallersDatas.Count;
		int downloadnum = 0;
		string wkLock = "0";
		
		gallerysavedata = new List<Obnedor.GallerySavedata>();
		LockList = new List<string>();
		
		Obnedor.DataManager DataMng = DataManager.GetDataManager();
		int badendnum = 0;
		int trueendnum = 0;
		// The first ten keys count bad endings and the last five count true endings. A flag counts
		// when it is present and not "0".
		string[] clearkey = new string[]{"badend_01","badend_02","badend_03","badend_04","badend_05","badend_06","badend_07","badend_08","badend_09","badend_10","trueend_01","trueend_02","trueend_03","trueend_04","trueend_05"};
		for(int i=0;i<15;i++){
			if(DataMng.gameRootData.Flags.ContainsKey(clearkey[i])) {
				if(!DataMng.gameRootData.Flags[clearkey[i]].Equals("0")) {
					if(i<10){
						badendnum++;
					}else{
						trueendnum++;
					}
				}
			}
		}
		
		// An entry with an empty openflg is unlocked. The four galleryflg keys unlock at 1, 2 and
		// 5 true endings, and at 5 true plus 10 bad endings. Any other openflg unlocks when that
		// saved flag exists and is not "0"; otherwise the entry is locked.
		foreach( var gallerydata in  galleryList.GallersDatas){
			if(!string.IsNullOrEmpty( gallerydata.openflg )){
				if(gallerydata.openflg.Equals("galleryflg001")){
					if(trueendnum >= 1){
						wkLock = "0";
					}else{
						wkLock = "1";
					}
				}else
				if(gallerydata.openflg.Equals("galleryflg002")){
					if(trueendnum >= 2){
						wkLock = "0";
					}else{
						wkLock = "1";
					}
				}else
				
				if(gallerydata.openflg.Equals("galleryflg003")){
					if(trueendnum >= 5){
						wkLock = "0";
					}else{
						wkLock = "1";
					}
				}else
				
				if(gallerydata.openflg.Equals("galleryflg004")){
					if(trueendnum >= 5 && badendnum >=10){
						wkLock = "0";
					}else{
						wkLock = "1";
					}
				}else
				
				if( DataMng.gameRootData.Flags.ContainsKey( gallerydata.openflg ) ){
					if(!DataMng.gameRootData.Flags[ gallerydata.openflg ].Equals("0")){
						wkLock = "0";
					}else{
						wkLock = "1";
					}
				}else{
					wkLock = "1";
				}
			}
			else
			{
				wkLock = "0";
			}
			
			LockList.Add(wkLock);
			// The saved record copies the server fields and the computed lock state, so the
			// offline path can restore both.
			Obnedor.GallerySavedata wkitem = new Obnedor.GallerySavedata();
			wkitem.titleList = gallerydata.title;
			wkitem.textList = gallerydata.text;
			wkitem.opentextList = gallerydata.opentext;
			wkitem.imageList = (gallerydata.thumbnail_file);
			wkitem.imageList2 = (gallerydata.sample_file);
			wkitem.UrlList = gallerydata.url;
			wkitem.LockList = wkLock;
			gallerysavedata.Add( wkitem );
			
			//Thumbnail
			string path = string.Format("{0}/{1}",applipath , gallerydata.thumbnail_file);
			string url_thum = string.Format("{0}/{1}", URL, gallerydata.thumbnail_file);

			// Downloads only when the target resolves inside applipath and the file is missing or
			// the entry's dlflg is "1". A failed request leaves any existing file untouched.
			if( IsInsideFolder( applipath, path ) && ( !File.Exists( path ) || gallerydata.dlflg.Equals("1") ) ){
				WWW www  = new WWW(url_thum);
				yield return www;
                if( www.error == null ) { 
                        string dirpath = Path.GetDirectoryName( path ); 
                        ObnedorResourceTools.CreateDirectory( dirpath );
                        File.WriteAllBytes(path, www.bytes); 
                } 
			}
			
			//Sample
			string path2 = string.Format("{0}/{1}",applipath , gallerydata.sample_file);
			string url_sample = string.Format("{0}/{1}", URL, gallerydata.sample_file);
			if( IsInsideFolder( applipath, path2 ) && ( !File.Exists( path2 ) || gallerydata.dlflg.Equals("1") ) ){
				WWW www2  = new WWW(url_sample);
				yield return www2;
                if( www2.error == null ) { 
                        string dirpath = Path.GetDirectoryName( path2 ); 
                        ObnedorResourceTools.CreateDirectory( dirpath );
                        File.WriteAllBytes(path2, www2.bytes); 
                } 
				
				// downloadnum counts handled entries. On the last of checkDLnum entries the list
				// is saved to gallery.dat and galleryDL lets Update continue. Both branches repeat
				// this so it runs whether or not the sample was downloaded.
				if( downloadnum < checkDLnum-1 ){
					downloadnum++;
				}else {
					if (gallerysavedata != null){
						GalleryFileWrite( gallerysavedata );
					}
					galleryDL = true;
				}
            }else {
				if( downloadnum < checkDLnum-1 ){
					downloadnum++;
				}else {
					if (gallerysavedata != null){
						GalleryFileWrite( gallerysavedata );
					}
					galleryDL = true;
				}
            }
		}
	}
	
	/// <summary>
	/// Rebuilds the entry list and lock states from the records stored in gallery.dat. galleryDL is
	/// set only when the file yields a list.
	/// </summary>
	private void CheckGalleryFile_offline(){

		applipath = GetApplipath();
		string path = string.Format("{0}/{1}",applipath , galleryfilename);

		galleryDL = false;
		
		string wkLock = "0";

		gallerysavedata = new List<Obnedor.GallerySavedata>();
		LockList = new List<string>();
		
		Obnedor.DataManager DataMng = DataManager.GetDataManager();
		int badendnum = 0;
		int trueendnum = 0;
		string[] clearkey = new string[]{"badend_01","badend_02","badend_03","badend_04","badend_05","badend_06","badend_07","badend_08","badend_09","badend_10","trueend_01","trueend_02","trueend_03","trueend_04","trueend_05"};
		for(int i=0;i<15;i++){
			if(DataMng.gameRootData.Flags.ContainsKey(clearkey[i])) {
				if(DataMng.gameRootData.Flags[clearkey[i]].Equals("1")) {
					if(i<10){
						badendnum++;
					}else{
						trueendnum++;
					}
				}
			}
		}
				
		var savedata = (List<Obnedor.GallerySavedata>)LoadFromBinaryFile(path);
		
		if( savedata != null ){
			for(int i =0; i<savedata.Count; i++){
				gallerysavedata.Add( savedata[i] );
				LockList.Add(gallerysavedata[i].LockList);
			}
			
			galleryDL = true;
		}
	}
	
	
	/*
	 * 端末読み込み権限パス取得
	 */
	private string GetApplipath(){
		applipath = Application.persistentDataPath;
		
		return applipath;
	}

	/// <summary>
	/// Compares fully resolved paths, with the base forced to end in exactly one separator. For
	/// example, base /data and path /data/../x.png resolve to /x.png, which does not start with
	/// /data/, so the result is false. The trailing separator also keeps /data2/x.png from matching
	/// /data.
	/// </summary>
	private static bool IsInsideFolder( string baseDir, string path ){
		string root = Path.GetFullPath( baseDir ).TrimEnd( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar ) + Path.DirectorySeparatorChar;
		string full = Path.GetFullPath( path );
		return full.StartsWith( root, StringComparison.Ordinal );
	}

	/*
	 * 初回起動チェック
	 */
	private bool CheckFirstDL(){

		applipath = GetApplipath();
		
		string path = string.Format( "{0}/{1}",applipath , galleryfilename);
		
		if( File.Exists( path ) ){
			return true;
		}
		
		return false;		
	}
	
	/*
	 * ギャラリーinfoファイル書き出し
	 */
	private void GalleryFileWrite( List<Obnedor.GallerySavedata> gallerysavedata ){
		applipath = GetApplipath();
		string path = string.Format("{0}/{1}",applipath , galleryfilename);
		SaveToBinaryFile( gallerysavedata , path );
	}
	
	
	/*
	 * ギャラリーリスト通信
	 */
	private void SendGalleryList(){
		// The indicator shown here is stopped by Update once view0 is built.
		Obnedor.Indicator.Show( 90 );
		CommunicationUtil.GalleryList(result => {
		    try {
		        Obnedor.GalleryList galleryList = new Obnedor.GalleryList( result );
		        StartCoroutine( CheckGalleryFile( galleryList ) );
			}catch ( System.Exception e ) { 
				if( !CheckFirstDL( ) ){
					PopupUtil.OpenErrorPopup(() => SendGalleryList() , Localization.Get("error_text_network_connection") );
				}else{
					CheckGalleryFile_offline();
			    }
				Obnedor.DeviceConsole.Log("-SH-:Exception " + e);
			}
		});
	}
	
	//シリアライズ
	public static object LoadFromBinaryFile( string path ){

		using var file = new FileStream(path, FileMode.Open, FileAccess.Read);
		
		var binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		// The binder limits deserialized types to strings, primitives, arrays of those, the
		// GallerySavedata list and types from GallerySavedata's assembly. Any other type throws
		// SerializationException.
		binaryFormatter.Binder = new GallerySavedataBinder();
		
		var obj = binaryFormatter.Deserialize(file);
		
		file.Close();
		
		return  obj;
	}
	
	//シリアライズ
	public static void SaveToBinaryFile( object obj, string path ) {

		var file = new FileStream(path, FileMode.Create, FileAccess.Write);
		
		var binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		
		binaryFormatter.Serialize( file, obj );

		file.Close();
	}

	private sealed class GallerySavedataBinder : System.Runtime.Serialization.SerializationBinder {
		public override Type BindToType( string assemblyName, string typeName ) {
			var type = Type.GetType( string.Format( "{0}, {1}", typeName, assemblyName ) );
			// A type name that does not resolve returns null instead of throwing.
			if (type == null) { return null; }
			var element = type.IsArray ? type.GetElementType() : type;
			if (element == typeof(string) || element.IsPrimitive
				|| element == typeof(List<Obnedor.GallerySavedata>)
				|| element.Assembly == typeof(Obnedor.GallerySavedata).Assembly) {
				return type;
			}
			throw new System.Runtime.Serialization.SerializationException( "Unexpected type in gallery data: " + typeName );
		}
	}

}
