/*
 * Keeps a static name-to-texture pool shared by all callers. Textures are registered either under
 * an explicit name or under a name reserved beforehand with SetReservName. Removing entries also
 * destroys the textures, except in PhoneResource, where entries are only dropped from the pool.
 * ScenarioEngine runs Clear through its destroy delegate, which empties the pool.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ScenarioEngine
{
public class ResourcePoolManager
{
    /// <summary>
    /// Pending name for the next RegistTexture(Texture); only one reservation can be pending at a
    /// time.
    /// </summary>
    static string reservName = null;
    private static Dictionary<string, Texture> dic = new Dictionary<string, Texture>();

    public static void Initialize()
    {
        if (dic == null) { return; }
        if(dic.Count> 0) {
            if (Setting.location != Setting.DataLocation.PhoneResource) {
                foreach(KeyValuePair<string, Texture> pair in dic) {
                    // DestroyImmediate with true also allows asset objects to be destroyed.
                    Object.DestroyImmediate(pair.Value, true);
                }
            }
            dic.Clear();
        }
    }

    public static void Clear()
    {
        Initialize();
    }

    public static ScenarioEngine.OnDestroyDelegate GetScenarioEngineDestroyDelegate()
    {
        return new ScenarioEngine.OnDestroyDelegate(Clear);
    }

    public static void Clear(string[] list)
    {
        Debugger.Log("ResourcePoolManager:Clear");
        // A null or empty list returns without destroying anything; it does not clear the pool.
        if (list == null || list.Length == 0) { return; }
        if (dic == null || dic.Count == 0) { return; }
        // Works on a copy because _DestroyTexture removes entries from dic during the loop. Listed
        // names are kept and every other entry is destroyed: a pool of {a, b, c} with the list {a}
        // destroys b and c.
        Dictionary<string, Texture> bak = new Dictionary<string, Texture>(dic);
        foreach (string d in list) {
            if (bak.ContainsKey(d)) {
                bak.Remove(d);
            }
        }

        if (bak.Count>0) {
            foreach (KeyValuePair<string, Texture> pair in bak) {
                Debugger.Log("ResourcePoolManager:Destroy : " + pair.Key);
                _DestroyTexture(pair.Key);
            }
        }
    }

    public static Texture GetTexture(string name)
    {
        if (dic == null || dic.Count == 0) { return null; }
        if (dic.ContainsKey(name)) {
            return dic[name];
        } else {
            return null;
        }
    }

    public static bool RegistTexture(string name, Texture texture)
    {
        if (dic == null) {
            dic = new Dictionary<string, Texture>();
        }
        // A duplicate name is rejected and the existing texture is kept.
        if (dic.ContainsKey(name)) {
            return false;
        } else {
            dic.Add(name, texture);
            return true;
        }
    }

    public static bool RegistTexture(Texture texture)
    {
        if (dic == null) {
            dic = new Dictionary<string, Texture>();
        }
        if (string.IsNullOrEmpty(reservName)) { 
            return false;
        }
        // The reservation is used up whether or not registration succeeds.
        if (dic.ContainsKey(reservName)) {
            reservName = null;
            return false;
        }
        dic.Add(reservName, texture);
        reservName = null;
        return true;
    }

    public static bool SetReservName(string name)
    {
        // Fails while an earlier reservation is still unused, leaving it in place.
        if (!string.IsNullOrEmpty(reservName)) {
            return false;
        }
        reservName = name;
        return true;
    }
    
    public static bool DestroyTexture(string name)
    {
        if (dic == null) { return false; }
        if (!dic.ContainsKey(name)) { return false; }
        _DestroyTexture(name);
        return true;
    }

    public static bool DestroyTexture(Texture texture)
    {
        if (dic == null) { return false; }
        string targetKey = null;
        // Scans every entry; if the texture is pooled under several names, only the last name
        // matched is destroyed.
        foreach(KeyValuePair<string, Texture> pair in dic) {
            if(pair.Value == texture) {
                targetKey = pair.Key;
            }
        }
        if (string.IsNullOrEmpty(targetKey)) { return false; }
        _DestroyTexture(targetKey);
        return true;
    }
    
    private static void _DestroyTexture(string name)
    {
        if (Setting.location != Setting.DataLocation.PhoneResource) {
            // Expects the name to be present; both public callers check this first.
            Object.Destroy(dic[name]);
        }
        dic.Remove(name);
    }
}
}
