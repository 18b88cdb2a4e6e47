// `show`: what the active scene shows, as text.
using System.Text;
using UnityEngine;

namespace Example
{
	public static class Show
	{
		public static string Scene()
		{
			var sb = new StringBuilder();
			sb.AppendLine("scene: " + Application.loadedLevelName);
			foreach (GameObject root in Host.ActiveRoots()) {
				foreach (ScenarioEngine.Layer layer in root.GetComponentsInChildren<ScenarioEngine.Layer>()) {
					Engine(sb, layer);
				}
				foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>()) {
					if (InEngine(w.transform)) {
						continue;
					}
					var label = w as UILabel;
					var sprite = w as UISprite;
					var texture = w as UITexture;
					if (label != null && !string.IsNullOrEmpty(label.text)) {
						sb.AppendLine("  label " + Path(w.transform) + ": " + label.text.Replace("\n", "\\n"));
					} else if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName)) {
						sb.AppendLine("  sprite " + Path(w.transform) + ": " + sprite.spriteName);
					} else if (texture != null && texture.mainTexture != null) {
						sb.AppendLine("  texture " + Path(w.transform) + ": " + texture.mainTexture.name);
					}
				}
				foreach (PopupBase popup in root.GetComponentsInChildren<PopupBase>()) {
					sb.AppendLine("  popup " + popup.GetType().Name);
				}
			}
			return sb.ToString();
		}

		// a layer of the scenario engine: the text its characters show, or its texture
		static void Engine(StringBuilder sb, ScenarioEngine.Layer layer)
		{
			if (layer.transform.parent == null || layer.transform.parent.name != "RootLayer"
				|| !ScenarioEngine.Setting.layer.Exists(l => l.name == layer.name)) {
				return;
			}
			var text = new StringBuilder();
			float? y = null;
			foreach (ScenarioEngine.Character c in layer.GetComponentsInChildren<ScenarioEngine.Character>()) {
				if (!c.gameObject.activeInHierarchy) {
					continue;
				}
				if (y != null && y != c.transform.localPosition.y) {
					text.Append("\\n");
				}
				y = c.transform.localPosition.y;
				text.Append(c.chara);
			}
			if (text.Length > 0) {
				sb.AppendLine("  layer " + layer.name + ": " + text);
			}
		}

		static bool InEngine(Transform t)
		{
			for (; t != null; t = t.parent) {
				if (t.name == "RootLayer") {
					return true;
				}
			}
			return false;
		}

		static string Path(Transform t)
		{
			string path = t.name;
			for (t = t.parent; t != null; t = t.parent) {
				path = t.name + "/" + path;
			}
			return path;
		}
	}
}
