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
				foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>()) {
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
