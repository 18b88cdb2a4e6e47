/*
 * Base MonoBehaviour that adds shorthand accessors for the transform's local position, a
 * get-or-add component helper and activation toggles.
 */
using UnityEngine;

namespace ScenarioEngine
{
/// <summary>
/// 座標とコンポーネント取得を簡単にするための基底クラス
/// </summary>
public class BaseComponent : MonoBehaviour {
    public Transform trans {
        get { return transform; }
    }

    public float x {
        get { return trans.localPosition.x; }
        // localPosition returns a struct copy, so the vector is read, edited and written back; a
        // single component of the property cannot be assigned directly.
        set { var p = trans.localPosition; p.x = value; trans.localPosition = p; }
    }

    public float y {
        get { return trans.localPosition.y; }
        set { var p = trans.localPosition; p.y = value; trans.localPosition = p; }
    }

    public float z {
        get { return trans.localPosition.z; }
        set { var p = trans.localPosition; p.z = value; trans.localPosition = p; }
    }

    /// <summary>
    /// x, y (zはそのまま)
    /// </summary>
    public Vector2 vec2 {
        get { return new Vector2(x, y); }
        set { trans.localPosition = new Vector3(value.x, value.y, z); }
    }

    public Vector3 vec3 {
        get { return trans.localPosition; }
        set { trans.localPosition = value; }
    }

    /// <summary>
    /// コンポーネントを取得する。無ければ追加する。
    /// </summary>
    public T getComponent<T>() where T : Component {
        // The existing component is returned when present, so repeated calls add no second copy of
        // T.
        T t = GetComponent<T>();
        if (t == null) {
            t = gameObject.AddComponent<T>();
        }
        return t;
    }

    public void Activate() {
        gameObject.SetActive(true);
    }

    public void Deactivate() {
        // Deactivating also stops Update on this object and its children until it is activated
        // again.
        gameObject.SetActive(false);
    }
}
}
