/*
 * On the first GetRootObject call, loads the prefab at prefabPanelPath from Resources,
 * instantiates it and caches the copy. When a UIRoot exists, the copy is parented under it with
 * that root's layer and unit scale.
 */
using UnityEngine;

public class RootPanelData
{
	private GameObject rootPanelObject;
	public string prefabPanelPath = string.Empty;
	public RootPanelData( string path )
	{
		prefabPanelPath = path;
	}

	public GameObject GetRootObject()
	{
		if ( rootPanelObject == null ) {
			Debug.Log( prefabPanelPath );
			var obj = Resources.Load( prefabPanelPath ) as GameObject;
			rootPanelObject = GameObject.Instantiate( obj );
			var root = GameObject.FindObjectOfType<UIRoot>();
			if ( root != null ) {
				rootPanelObject.gameObject.layer = root.gameObject.layer;
				rootPanelObject.transform.parent = root.transform;
				rootPanelObject.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
			}
		}
		return rootPanelObject;
	}
}
