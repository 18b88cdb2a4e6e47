/*
 * Provides one lazily found or created instance per MonoBehaviour type T. The getter first
 * searches the scene, then creates a GameObject named after T. Awake overwrites the cached
 * reference with the most recently awakened object.
 */
using UnityEngine;

namespace ScenarioEngine
{
/// <summary>
/// MonoBehaviourのシングルトン。
/// シーン上に無ければ型名のGameObjectを作って付ける。
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
    private static T _instance;

    public static T instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<T>();
            }
            if (_instance == null) {
                _instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Subclasses that override Awake must call the base method so that instance points at them.
    /// </summary>
    protected virtual void Awake() {
        _instance = this as T;
    }
}
}
