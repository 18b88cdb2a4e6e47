/*
 * Holds the command names used as plugin class names and builds plugin objects by reflection.
 * Create first resolves className as a full type name, then as a type in the ScenarioEngine.Plugin
 * namespace, and passes actor to ReflectionUtility.CreateInstance for the first that resolves; if
 * neither does, it logs and returns null.
 */
using Obnedor.UniLib;
using System;

namespace ScenarioEngine
{
	public class PluginFactory
	{
		public PluginFactory()
		{
		}

		#region DEFINE
		/// <summary>
		/// Create resolves a name such as Wait as ScenarioEngine.Plugin.Wait when no type named
		/// Wait exists without a namespace.
		/// </summary>
		public const string TEXT = "Text";
		public const string SET_IMAGE = "SetImage";
		public const string ERASE_IMAGE = "EraseImage";
		public const string PAGE_CLEAR = "PageClear";
		public const string AUTO_SAVE = "AutoSave";
		public const string TOUCH_CONTROLLER = "TouchController";
		public const string LINE_BREAK = "LineBreak";
		public const string NEXT_SCRIPT = "NextScript";
		public const string SELECTION = "Selection";
		public const string FLAG_CHECKER = "FlagChecker";
		public const string FLAG_CONTROLLER = "FlagController";
		public const string FLAG_ELSE = "FlagElse";
		public const string FLAG_END = "FlagEnd";
		public const string CHAPTER_CONTROLLER = "ChapterController";
		public const string WAIT = "Wait";
		public const string FADE_OUT = "FadeOut";
		public const string FADE_IN = "FadeIn";
		public const string CROSS_FADE = "CrossFade";
		public const string SCROLL_FADE = "ScrollFade";
		public const string START_EFFECT = "StartEffect";
		public const string FINISH_EFFECT = "FinishEffect";
		public const string MULTI_TEXT = "MultiText";
		public const string TEXT_COLOR = "TextColor";
		public const string SET_NAME = "SetName";
		public const string TEXT_POSITION = "TextPosition";
		public const string TEXT_SET = "TextSet";
		public const string CHAPTER_NUMBER = "ChapterNumber";
		public const string PARAGRAPH_NUMBER = "ParagraphNumber";
		public const string FILENAME_FLAG = "FilenameFlag";
		public const string SAVE = "Save";
		public const string BGM = "BGM";
		public const string SE = "SE";
		public const string EPISODE_LINK = "EpisodeLink";
		public const string EXTERNAL_COMMAND = "ExternalCommand";
		public const string SET_IMAGE_LIST = "SetImageList";
		public const string GOTO_LABEL = "GotoLabel";
		public const string FOG = "Fog";
		public const string END = "End";
		public const string TEXT_EFFECT = "TextEffect";
		public const string TEXT_SIZE = "TextSize";
		
		#endregion
		
		/// <summary>
		/// Creates the plugin.
		/// </summary>
		/// <returns>
		/// The plugin.
		/// </returns>
		/// <param name='className'>
		/// Class name.
		/// </param>
		/// <param name='actor'>
		/// Actor.
		/// </param>
		public static Plugin.Plugin Create(string className, Actor actor)
		{
			Type type;
			string resolveTypeName = string.Empty;

			// commonのプラグイン
			resolveTypeName = className;
			// Type.GetType with no assembly name searches only the calling assembly and mscorlib.
			type = Type.GetType(resolveTypeName);
			if(type != null)
			{
				// The explicit cast throws InvalidCastException if the created object is not a
				// Plugin.Plugin.
				return (Plugin.Plugin)ReflectionUtility.CreateInstance(type, actor);
			}
			
			// configディレクトリ内で定義したプラグイン
			resolveTypeName = "ScenarioEngine.Plugin." + className;
			type = Type.GetType(resolveTypeName);
			if(type != null)
			{
				return (Plugin.Plugin)ReflectionUtility.CreateInstance(type, actor);
			}
			// Logs the namespaced name, which is the last one tried.
			Debugger.Log("undefined plugin created. name is", resolveTypeName);
			return null;
		}
	}
}
