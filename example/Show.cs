// `show`: what the active scene shows, as text.
using System.Linq;
using System.Text;
using UnityEngine;

namespace Example
{
	public static class Show
	{
		/// <summary>
		/// Reports each active root in turn: engine layers first, then text layers and widgets
		/// outside the engine, then popups, choices and playing audio, one line per item.
		/// </summary>
		public static string Scene()
		{
			var sb = new StringBuilder();
			sb.AppendLine("scene: " + Application.loadedLevelName);
			foreach (GameObject root in Host.ActiveRoots()) {
				foreach (ScenarioEngine.Layer layer in root.GetComponentsInChildren<ScenarioEngine.Layer>()) {
					Engine(sb, layer);
				}
				foreach (ScenarioEngine.TextLayer layer in root.GetComponentsInChildren<ScenarioEngine.TextLayer>()) {
					// Text layers under a RootLayer are left to Engine, and a layer with no active
					// characters prints nothing.
					if (!InEngine(layer.transform) && Chars(layer).Length > 0) {
						sb.AppendLine("  text " + Path(layer.transform) + ": " + Chars(layer));
					}
				}
				foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>()) {
					// Widgets under a RootLayer or inside a text character are skipped, since
					// Engine and Chars already report them.
					if (InEngine(w.transform)) {
						continue;
					}
					var label = w as UILabel;
					var sprite = w as UISprite;
					var texture = w as UITexture;
					// A widget gives at most one line, from the first kind that has content, so a
					// bare widget, an empty label or sprite, or a texture with no image is not
					// listed.
					if (label != null && !string.IsNullOrEmpty(label.text)) {
						sb.AppendLine("  label " + Path(w.transform) + ": " + label.text.Replace("\n", "\\n"));
					} else if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName)) {
						sb.AppendLine("  sprite " + Path(w.transform) + ": " + sprite.spriteName);
					} else if (texture != null && texture.mainTexture != null) {
						Texture t = texture.mainTexture;
						sb.AppendLine("  texture " + Path(w.transform) + ": " + (t.name != "" ? t.name : t.width + "x" + t.height));
					}
				}
				foreach (PopupBase popup in root.GetComponentsInChildren<PopupBase>()) {
					sb.AppendLine("  popup " + popup.GetType().Name);
				}
				ChoicesAndSound(sb, root);
			}
			return sb.ToString();
		}

		// the choices on screen (text and colour: a visited one is yellow) and each playing AudioSource (clip, volume, loop)
		static void ChoicesAndSound(StringBuilder sb, GameObject root)
		{
			// Counts only choices that have a label, from 1 across the root; each colour channel
			// is rounded to 0..255, so r 1, g 1, b 0 gives #FFFF00.
			int number = 0;
			foreach (ScenarioEngine.Selection choice in root.GetComponentsInChildren<ScenarioEngine.Selection>()) {
				UILabel label = choice.GetComponentInChildren<UILabel>();
				if (label != null) {
					sb.AppendLine(string.Format("  choice {0} {1}: {2} #{3:X2}{4:X2}{5:X2}", choice.name.Replace("(Clone)", ""), ++number, label.text.Replace("\n", "\\n"),
						(int)(label.color.r * 255 + 0.5f), (int)(label.color.g * 255 + 0.5f), (int)(label.color.b * 255 + 0.5f)));
				}
			}
			foreach (AudioSource audio in root.GetComponentsInChildren<AudioSource>()) {
				if (audio.isPlaying) {
					// Invariant culture keeps the decimal point, so a volume of 0.5 prints 0.5 and
					// 1 prints 1.
					sb.AppendLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "  audio {0}: {1} volume {2:0.##}{3}{4}",
						audio.name, audio.clip != null ? audio.clip.name : "(none)", audio.volume, audio.loop ? " loop" : "", audio.mute ? " muted" : ""));
				}
			}
		}

		// a layer of the scenario engine: the text its characters show, or its texture
		static void Engine(StringBuilder sb, ScenarioEngine.Layer layer)
		{
			// Only a layer directly under RootLayer that is also the one LayerManager returns for
			// its name is reported, so each engine layer appears once.
			if (layer.transform.parent == null || layer.transform.parent.name != "RootLayer"
				|| ScenarioEngine.LayerManager.GetLayer<ScenarioEngine.Layer>(layer.name) != layer) {
				return;
			}
			string text = Chars(layer);
			if (text.Length > 0) {
				sb.AppendLine("  layer " + layer.name + ": " + text);
			}
			if (layer is ScenarioEngine.TextLayer) {
				return;
			}
			// its textures and sprites (images, covers, effects): name, size, position under RootLayer, depth, alpha; a run of like strips on one line
			string[] names = ScenarioEngine.StateController.GetTextureNames().Where(n => ScenarioEngine.StateController.EqualTextureName(layer.name, n)).Take(1)
				.SelectMany(n => n.Split(',')).ToArray();
			// i hands out the split names in depth order; after they run out, a texture's own name
			// or its object name in brackets is used. Each name is taken before the active check,
			// so an inactive texture also uses one up.
			int i = 0;
			string last = null, first = null;
			int count = 0;
			// The appended null passes the checks below with a null line, so the last pending run
			// gets written.
			foreach (UIWidget w in layer.GetComponentsInChildren<UIWidget>().OrderBy(w => w.depth).Append(null)) {
				string line = null, at = null;
				var texture = w as UITexture;
				var sprite = w as UISprite;
				string shown = texture != null && texture.mainTexture != null ? (i < names.Length ? names[i++] : texture.mainTexture.name != "" ? texture.mainTexture.name : "(" + w.name + ")")
					: sprite != null && !string.IsNullOrEmpty(sprite.spriteName) ? "sprite " + sprite.spriteName : null;
				if (w != null && (shown == null || !w.gameObject.activeInHierarchy)) {
					continue;
				}
				if (w != null) {
					// A colour is added for every sprite, and for a texture showing the engine's
					// white texture unless its name starts with #, since && binds before ||.
					if (texture != null && texture.mainTexture == ScenarioEngine.Utility.LoadWhiteTexture() && !shown.StartsWith("#") || sprite != null) {
						shown += string.Format(" #{0:X2}{1:X2}{2:X2}", (int)(w.color.r * 255 + 0.5f), (int)(w.color.g * 255 + 0.5f), (int)(w.color.b * 255 + 0.5f));
					}
					Vector3 pos = Vector3.zero, scale = Vector3.one;
					float alpha = 1;
					// Adds local positions unscaled by parents and multiplies scales and widget
					// alphas up to RootLayer: a widget at 10,0 in a layer at 100,50 gives 110,50.
					for (Transform t = w.transform; t != layer.transform.parent; t = t.parent) {
						pos += t.localPosition;
						scale = new Vector3(scale.x * t.localScale.x, scale.y * t.localScale.y, 1);
						foreach (UIWidget r in t.GetComponents<UIWidget>()) {
							alpha *= r.alpha;
						}
					}
					at = F("{0:0.#},{1:0.#}", pos.x, pos.y);
					line = F("{0} {1}x{2}{3} depth {4} alpha {5:0.##}", shown, w.width, w.height,
						scale.x != 1 || scale.y != 1 ? F(" scale {0:0.##},{1:0.##}", scale.x, scale.y) : "", w.depth, alpha);
				}
				// Widgets whose lines match apart from position form one run: three such strips
				// print as "3 x" and the first one's line, with its position.
				if (line == last && line != null) {
					count++;
					continue;
				}
				if (last != null) {
					sb.AppendLine("  layer " + layer.name + ": " + (count > 1 ? count + " x " : "") + last.Replace(" depth", " at " + first + " depth"));
				}
				last = line;
				first = at;
				count = 1;
			}
		}

		// the characters a text layer shows, `\n` where a line breaks
		static string Chars(Component layer)
		{
			var text = new StringBuilder();
			// A change in local y from the previous visible character starts a new line; inactive
			// characters leave y unchanged.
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
			return text.ToString();
		}

		static string F(string format, params object[] args)
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args);
		}

		// under the engine's RootLayer, or a text character
		static bool InEngine(Transform t)
		{
			for (; t != null; t = t.parent) {
				if (t.name == "RootLayer" || t.GetComponents<ScenarioEngine.Character>().Length > 0) {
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
