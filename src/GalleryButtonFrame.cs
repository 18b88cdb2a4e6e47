/*
 * Wraps one gallery thumbnail button. It caches the Transform and UIWidget lookups and exposes the
 * button's texture, position and alpha through them. A tap is forwarded to the onTap delegate
 * together with the stored onTapParameter. The owning view assigns the thumbnail and toggles the
 * lock, new and menu-button child objects.
 */
using UnityEngine;

public class GalleryButtonFrame : MonoBehaviour {
	public UITexture thumTexture;
	public GameObject NewIcon;
	public GameObject LockIcon;
	public GameObject menubutton;

	private UILocalize		_labelLocalize;
	private Transform		_trans;
	private UIWidget		_widget;
	private bool			buttonEnable = true;

	public delegate void OnTapDelegate(object param);

	public	OnTapDelegate	onTap;
	public	object			onTapParameter;

	public bool isEnable { get { return buttonEnable; } }

	/// <summary>
	/// Reads and writes the UITexture's texture. With no thumTexture assigned, get returns null and
	/// set is ignored.
	/// </summary>
	public Texture mainTexture {
		get {
			if (thumTexture == null) { return null; }

			return thumTexture.mainTexture;
		}
		set {
			if (thumTexture == null) { return; }

			thumTexture.mainTexture = value;
		}
	}

	public Transform trans {
		get {
			if (_trans == null) {
				_trans = transform;
			}
			return _trans;
		}
	}

	public Vector3 lpos {
		get {
			return trans.localPosition;
		}
		set {
			trans.localPosition = value;
		}
	}

	public Vector3 wpos {
		get {
			return trans.position;
		}
		set {
			trans.position = value;
		}
	}

	/// <summary>
	/// Looks up the UIWidget on first use. With none on the object, reads give a fully opaque 1.0
	/// and writes do nothing.
	/// </summary>
	public float alpha {
		get {
			if (_widget == null) {
				_widget = GetComponent<UIWidget>();
			}
			if (_widget == null) {
				return 1.0f;
			}
			return _widget.alpha;
		}
		set {
			if (_widget == null) {
				_widget = GetComponent<UIWidget>();
			}
			if (_widget == null) {
				return;
			}
			_widget.alpha = value;
		}
	}

	public void OnSelected() {
		if (onTap == null) {
			return;
		}
		onTap(onTapParameter);
	}
	
	public void setNewIconActive(bool flg){
		NewIcon.SetActive(flg);
	}
	
	public void setLockIconActive(bool flg){
		LockIcon.SetActive(flg);
	}
	
	public void setMenuButtonActive(bool flg){
		menubutton.SetActive(flg);
	}
}
