/*
 * Turns a scenario script into a list of tokens. Analyze strips tabs and comments, lets subclasses
 * rewrite the script, applies the define rules read by GetDefineList at construction, removes line
 * breaks, then calls NextToken until the end. Text outside angle brackets becomes a token of class
 * Text with the text under "def", and each tag is split by SepalateString into a command and
 * options, with the command looked up in tagToTokenList to get the token's class name. A subclass
 * must fill tagToTokenList because StringToToken reads it; unknown commands and empty tags give
 * disabled tokens, which Analyze drops.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Obnedor.UniLib;

namespace ScenarioEngine
{
    public abstract class Parser
    {
        public enum ResourceType { WindowsLocal, PhoneResource, PhoneSD, PhoneDownload };
        public enum TokenType { Command, End };

        /// <summary>
        /// One parsed item: class name, options keyed by name, and an enabled flag; End and
        /// disabled tokens carry a null option map.
        /// </summary>
        public class Token
        {
            // ######## PROPERTY ########
            public TokenType type { get; private set; }
            public string className { get; private set; }
            public Dictionary<string, string> option { get; private set; }
            public bool enabled { get; private set; }

            // ######## FOR DEBUG ########
            public void debugInfo()
            {
                Debug.Log(this.className  + " ---");
                Debug.Log("  enabled:" + this.enabled);
                Debug.Log("     type:" + this.type);
                Debug.Log("   option:");
                foreach(var pair in this.option) {
                    Debug.Log("    " + pair.Key + " / " + pair.Value);
                }
            }

            // ######## LAYER INFO ########
            public Token(TokenType type, string className, Dictionary<string, string> option) :
                this(type, className, option, true) { }

            public Token(TokenType type, string className, Dictionary<string, string> option, bool enabled)
            {
                this.type = type;
                this.className = className;
                this.option = option;
                this.enabled = enabled;
            }
        }

        public const string LAYER_BACKGROUND = "BackGround";
        public const string LAYER_CHARACTER = "Chara";
        public const string LAYER_TEXTBACK = "TextBack";
        public const string LAYER_FADEIN = "FadeIn";
        public const string LAYER_FADEOUT = "FadeOut";
        public const string LAYER_EFFECT = "Effect";
        public const string LAYER_FRONTCOVER = "FrontCover";
        /// <summary>
        /// Class name given to every text token, and the class Analyze looks for when it prints
        /// recent text after a parse error.
        /// </summary>
        public const string LAYER_TEXT = "Text";
        public const string LAYER_NAME = "Name";
        public const string LAYER_THESHALLOW = "Name";
        public const string LAYER_WARPING = "Warping";

        /// <summary>
        /// Key under which a tag's "=" value and a text token's body are stored.
        /// </summary>
        public const string OPTION_DEFAULT_KEY = "def";
		/// <summary>
		/// Holds the command word as written, before it is mapped to a class name.
		/// </summary>
		public const string OPTION_SOURCE_COMMAND_KEY = "sourceCommand";
		public const string OPTION_PAGE_COUNT_KEY = "pagecount";
		public const string OPTION_FORCE_SKIP_KEY = "forceskip";
		
        public const string LEFT_TAG = "<";
        public const string RIGHT_TAG = ">";

		/// <summary>
		/// Non-greedy, so two block comments are removed one by one instead of everything between
		/// the first opening and the last closing mark.
		/// </summary>
		public const string BLOCK_COMMENT_PATTERN = @"</\*>.*?<\*/>";



		/// <summary>
		/// Maps command words to token class names; null here, so a subclass must assign it before
		/// any tag is parsed.
		/// </summary>
		protected System.Collections.Generic.Dictionary<string, string> tagToTokenList = null;
		protected Dictionary<string, string> defineList;
        /// <summary>
        /// Read position in script, moved forward by NextToken.
        /// </summary>
        protected int scriptIndex = 0;
        protected string script = string.Empty;

		/// <summary>
		/// Singleline lets the dot cross line breaks, so a block comment may span lines.
		/// </summary>
		protected Regex trimBlockCommentRegex = new Regex(BLOCK_COMMENT_PATTERN, RegexOptions.Singleline);
		/// <summary>
		/// A line comment runs from // through the next newline or the end of text, and the newline
		/// itself is removed as well.
		/// </summary>
		protected Regex trimCommentRegex = new Regex(@"//.*?(\n|$)", RegexOptions.Singleline);

        public Parser()
        {
			// init is virtual and runs from the base constructor, so an override runs before the
			// subclass constructor body.
			init();
        }

		protected virtual void init()
		{
			defineList = GetDefineList();
		}


        public List<Token> Analyze(string script)
        {
			Analyzer analyzerParser = new Analyzer("Parser");

			// Order matters: comments go before define rules so rules never see comment text, and
			// line breaks go last so a // comment can still end at its newline.
			script = TrimTab(script);
			script = TrimComment(script);
			script = _Analyze_ConvertScript(script);
			script = ConvertScriptDefine(script);
			this.script = TrimEOL(script);
            // Each call starts reading from the beginning of the new script.
            scriptIndex = 0;
			Debugger.Log("**************************");
			Debugger.Log("Analyze script is", this.script);

            var tokens = new List<Token>();
			try
			{
        	    // Loops until the End token arrives; tokens with enabled false are skipped.
        	    while (true)
        	    {
        	        var token = this.NextToken();
        	        if (!token.enabled)
        	        {
        	            continue;
        	        }
        	        tokens.Add(token);
        	        if (token.type == TokenType.End)
        	        {
        	            break;
        	        }
        	    }
			}
			catch(Exception e)
			{
				// On failure it writes an error line and up to the last ten text tokens, in script
				// order, through TextVRAM, then reports through Debugger.Exception.
				TextVRAM.addText("script parse error!");
				var lastMessage = new List<string>();
				// Walks backwards to collect the newest ten text tokens; the second loop reverses
				// them back to script order.
				for(int i=tokens.Count-1; i>=0; i--)
				{
					if(tokens[i].className == LAYER_TEXT)
					{
						lastMessage.Add(tokens[i].option[OPTION_DEFAULT_KEY] + "\n");
						if(lastMessage.Count == 10)
						{
							break;
						}
					}
				}
				for(int i=lastMessage.Count-1; i>=0; i--)
				{
					TextVRAM.addText(lastMessage[i]);
				}
				Debugger.Exception("Parser Error!", e);
			}
			analyzerParser.Set("finish parse!");

			Debugger.Log("tokens length is", tokens.Count);
            return tokens;
        }

		/// <summary>
		/// Hook for subclasses, run after comment removal and before define rules; the base returns
		/// the script unchanged.
		/// </summary>
		virtual protected string _Analyze_ConvertScript(string script)
		{
			return script;
		}

		protected string ConvertScriptDefine(string str)
		{
			return ConvertScriptDefine(str, this.defineList);
		}
		
		protected string ConvertScriptDefine(string str, Dictionary<string, string> rulelist)
		{
			// Rules apply in dictionary order, each to the previous output. A key wrapped in
			// slashes is a regular expression, so "/a+b/" replaces matches of a+b; any other key
			// is replaced literally.
			foreach(var rule in rulelist)
			{
				if(rule.Key.StartsWith("/") && rule.Key.EndsWith("/"))
				{
					string regexPattern = rule.Key.Substring(1, rule.Key.Length-2);
					Debug.Log("replace: " + regexPattern);
					str = Regex.Replace(str, regexPattern, rule.Value);
				}
				else
				{
					str = str.Replace(rule.Key, rule.Value);
				}
			}
			return str;
		}

		protected string TrimComment(string text)
		{
			string blockRemovedText = this.trimBlockCommentRegex.Replace(text, string.Empty);
			string lineRemovedText = this.trimCommentRegex.Replace(blockRemovedText, string.Empty);
			return lineRemovedText;
		}

        /// <summary>
        /// With no '&lt;' left it returns End at the end of the script, or else the rest as one
        /// text token. If '&lt;' sits at the read position it reads a tag; otherwise it returns the
        /// text up to the next '&lt;'.
        /// </summary>
        protected Token NextToken()
        {
			// コマンドやテキストなどで分類
			if(this.script.IndexOf('<',scriptIndex) == -1)
			{
				if(this.script.Length == this.scriptIndex){	// エンド
					return new Token(TokenType.End, string.Empty, null);
				}else{	// 残り文字列を一つのレイヤとして返す
					string remain = this.script.Substring(this.scriptIndex);
					Token textToken = StringToTextToken(remain);
					this.scriptIndex = this.script.Length;
					return textToken;
				}
			}

			// find next tag
			int firstIndex = this.script.IndexOf(LEFT_TAG, this.scriptIndex);

			// pull token (命令タグ)
			if(firstIndex == this.scriptIndex)
			{
				// Finds the '>' that closes nested tags: each inner '<' before the current end
				// moves the end to the first '>' after that inner tag's own '>'. In "<a <b> c>"
				// the end starts at b's '>', and the inner '<' moves it to the '>' after c, giving
				// tag text "a <b> c".
				int last = this.script.IndexOf(RIGHT_TAG, this.scriptIndex);
				int left = firstIndex;
				int lastOfRightIndex = 0;
				while(true)
				{
					// When the tag name starts with 'i' and a '<' or '>' turns up within the six
					// characters after the '<', the end becomes the first '>' at least seven
					// characters past it, and nesting is not followed.
					if(this.script.IndexOf('i',firstIndex+1) == firstIndex+1)
					{
						if(this.script.IndexOf(LEFT_TAG, firstIndex+1) <= firstIndex+6 || this.script.IndexOf(RIGHT_TAG, firstIndex+1) <= firstIndex+6)
						{
							last = this.script.IndexOf(RIGHT_TAG, firstIndex+7);
							break;
						}
					}
					left = this.script.IndexOf(LEFT_TAG, left + 1);
					if(left == -1 || left > last)
					{
						break;
					}

					lastOfRightIndex = this.script.IndexOf(RIGHT_TAG, left+1);
					last = this.script.IndexOf(RIGHT_TAG, lastOfRightIndex + 1);
				}
				// Reading resumes after the closing '>', and the tag text excludes both brackets.
				scriptIndex = last + 1;
				string tag = this.script.Substring(firstIndex+1, last - firstIndex - 1);
				return StringToToken(tag);
			}else{ // pull textToken(文)
				// Text before the next tag; reading stops on that '<' so the next call parses the
				// tag.
				string text = this.script.Substring(this.scriptIndex, firstIndex-this.scriptIndex);
				this.scriptIndex = firstIndex;
				return StringToTextToken(text);
			}
		}

		protected Token StringToTextToken(string text)
		{		// textColor=00ff00 def="した"
			// Text tokens carry only the def option with the raw text, and no source command.
			var option = new Dictionary<string, string>();
			option.Add(OPTION_DEFAULT_KEY, text);
            return new Token(TokenType.Command, LAYER_TEXT, option);
		}

        public Token StringToToken(string str)
        {
            // An empty tag "<>" gives a disabled token.
            if (str == string.Empty)
            {
                return CreateDisableToken();
            }
            var tokenItemList = _StringToToken_TokenItemList(str);
			// +++++++++++++++ create Token ++++++++++++++
			var option = new Dictionary<string, string>();
			string commandName = tokenItemList[0];
			string command = string.Empty;
			string layerName = string.Empty;

			// Split('=') keeps only the first two parts, so a=b=c gives command a and a def value
			// of b.
			if(commandName.IndexOf("=") == -1)
			{
				// normal tag
				command = commandName;
			}
			else
			{
				// find tag exist parameter.
				// <setimage=BG_ROOM_NIGHT overlay=BG_ROOM_NIGHT path="Background" image=AAA>
				string[] commands = commandName.Split('=');
				command = commands[0];
				option[OPTION_DEFAULT_KEY] = commands[1];
			}
			// Stored before the lookup, under the unmapped command word.
			option[OPTION_SOURCE_COMMAND_KEY] = command;
			// remove command string.
			tokenItemList.RemoveAt(0);

			if(this.tagToTokenList.ContainsKey(command))
			{
				layerName = this.tagToTokenList[command];
			}
			else
			{	// Unidentified command. 不明なコマンドは見過ごしておく
				return CreateDisableToken();
			}

			// command L initialize.
			foreach(string t in tokenItemList)
			{
				// Options split at the first '=', so k=x=y gives key k and value x=y; a bare word
				// becomes a key with an empty value, and a repeated key keeps its last value.
				int index = t.IndexOf("=");
				if(index == -1)
				{
					// normal option
					option[t] = string.Empty;
				}else{
					option[t.Substring(0, index)] = t.Substring(index+1);
				}
			}
			return new Token(TokenType.Command, layerName, option);
        }

		/// <summary>
		/// Hook letting subclasses split a tag differently; the base uses SepalateString.
		/// </summary>
		protected virtual List<string> _StringToToken_TokenItemList(string str)
		{
            return SepalateString(str);
        }

        protected bool IsOperationString(string s)
        {
            return s.Equals("=") || s.Equals(">") || s.Equals("<") || s.Equals("+") || s.Equals("-");
        }

        protected Token CreateDisableToken()
        {
            return new Token(TokenType.Command, string.Empty, null, false);
        }

        protected List<string> SepalateString(string str)
        {
            // separate comand by space and kacko. When in kacko, ignore space splitter.
            var words = str.Split(' ');

            // A quote that opens in one word and closes at the end of a later word joins those
            // words back with single spaces in multiWord: kackoFlag tracks a double-quoted run,
            // quaterFlag a single-quoted one. Only the opening quote, at its index in the first
            // word, and the closing one are removed, so name="a b" gives name=a b.
            var commandItems = new List<string>();
            bool kackoFlag = false;
            bool quaterFlag = false;
			string multiWord = string.Empty;
			int kackoIndex = 0;
			int quaterIndex = 0;
			foreach (var word  in words)
			{
				if(quaterFlag)
				{
					int quaterEnd = word.LastIndexOf("'");
					if(quaterEnd != -1 && quaterEnd == word.Length - 1)
					{
						string newWord = multiWord.Remove(quaterIndex, 1) + word.Remove(quaterEnd, 1);
						commandItems.Add(newWord);
						multiWord = string.Empty;
						quaterEnd = 0;
						quaterFlag = false;
					}
					else
					{
						multiWord = multiWord + word + " ";
					}
					
				}
				else if(kackoFlag)
				{
					int kackoEnd = word.LastIndexOf("\"");
					if(kackoEnd != -1 && kackoEnd == word.Length-1)
					{
						string newWord = multiWord.Remove(kackoIndex, 1) + word.Remove(kackoEnd, 1);
						commandItems.Add(newWord.Replace("^[\"]",string.Empty).Replace("[\"]$",string.Empty));
						multiWord = string.Empty;
						kackoFlag = false;
					}
					else
					{
						multiWord = multiWord + word + " ";
					}
				}
				else
				{
					int firstKacko = word.IndexOf("\"");
					int firstQuater = word.IndexOf("'");
					
					if(firstKacko == -1 && firstQuater == -1)
					{
						commandItems.Add(word);
					}
					else
					{
						// The quote that appears first in a word decides which kind of run
						// applies.
						if(firstQuater != -1 && (firstKacko == -1 || firstQuater < firstKacko))
						{
							int lastQuater = word.LastIndexOf("'");
							// A word that opens and ends with the quote, like 'x', loses both
							// marks at once; the second Remove uses lastQuater - 1 because the
							// first removal shifted the text by one.
							if(lastQuater == word.Length-1 && lastQuater != firstQuater)
							{
								commandItems.Add(word.Remove(firstQuater, 1).Remove(lastQuater - 1, 1));
							}
							else
							{
								quaterFlag = true;
								multiWord = multiWord + word + " ";
								quaterIndex = firstQuater;
							}
							continue;
						}						
						if(firstKacko != -1)
						{
							int lastKacko = word.LastIndexOf("\"");
							if(lastKacko == word.Length-1 && lastKacko != firstKacko)
							{
								commandItems.Add(word.Remove(firstKacko, 1).Remove(lastKacko - 1, 1));
							}
							else
							{
								kackoFlag = true;
								multiWord = multiWord + word + " ";
								kackoIndex = firstKacko;
							}
						}
					}
				}
			}
			// Remove escape flag.
			var list = new List<string>();
			// Escaped \" and \' become plain quotes only after the splitting is done.
			foreach(var c in commandItems)
			{
				list.Add(c.Replace("\\\"","\"").Replace("\\\'","'"));
			}
            return list;
        }

		/// <summary>
		/// Reads a TextAsset from Resources, normalises line endings and maps the first field of
		/// each line to the second; extra fields are ignored, lines with fewer than two fields are
		/// skipped, and a later duplicate key overwrites an earlier one.
		/// </summary>
		protected System.Collections.Generic.Dictionary<string, string> GetConvertList(string resourceName, char split = ',')
		{
			var dic = new System.Collections.Generic.Dictionary<string,string>();
			
			// read convert setting file.
			var textAsset = Resources.Load(resourceName, typeof(TextAsset)) as TextAsset;
			string resourceText = textAsset.ToString();
			resourceText = resourceText.Replace("\r\n","\n");
			resourceText = resourceText.Replace("\r","\n");
			string[] records = resourceText.Split('\n');
			foreach (string r in records)
			{
				string[] items = r.Split(split);
				if (items.Length < 2)
				{
					continue;
				}
				dic[items[0]] = items[1];  
			}		
			Debugger.Log("convert file is", resourceName);
			Debugger.Log("convert list is", dic);
			return dic;
		}

		protected Dictionary<string, string> GetDefineList()
		{
			var dic = new System.Collections.Generic.Dictionary<string,string>();
			string resourceText = ResourceManager.GetDefine();
			resourceText = resourceText.Replace("\r\n","\n");
			string[] records = resourceText.Split('\n');
			foreach(string r in records)
			{
				// Empty lines, lines starting with // and lines without a comma are skipped; only
				// \r\n endings are normalised here.
				if (string.IsNullOrEmpty(r) || r.IndexOf("//") == 0 || r.IndexOf(",") == -1)
				{
					continue;
				}
				// Split at the first comma only, so the replacement text may itself contain
				// commas.
				int index = r.IndexOf(",");
				var searchStr = r.Substring(0, index);
				var newStr = r.Substring(index+1);
				dic[searchStr] = newStr;
			}
			Debugger.Log("define list is", dic);
			return dic;
		}

        protected string TrimEOL(string str)
        {
            // Removes every CR and LF, so tokens never contain the script's line breaks.
            return Regex.Replace(str, @"\r|\n", string.Empty);
        }

		protected string TrimTab(string str)
		{
			return str.Replace("\t", string.Empty);
		}

		protected string TrimDoublequotes(string str)
		{
			return str.Replace("\"", string.Empty);
		}
    }
}
