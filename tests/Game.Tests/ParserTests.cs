/*
 * Checks how the scenario parsers turn script text into tokens, each with a className, an option
 * dictionary and a type. The last token is always End, with an empty className. Before parsing,
 * each test writes a define file and runs ResourceManager.Initialize. The define file holds @
 * macros and /pattern/ rewrite rules, each paired with its replacement after a comma.
 */
using System.Collections.Generic;
using System.Linq;
using ScenarioEngine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ParserTests
	{
		// what the engine does before it parses: the scene's Setting, then the resource manager reads the define file
		static void LoadDefines(World world, string define)
		{
			world.Write("jp/util/define.txt", define);
			Host.CreateSceneObject("Setting", typeof(Setting));
			bool loaded = false;
			ResourceManager.Initialize(() => loaded = true);
			// Initialize reports completion through its callback, and the assert requires that to
			// happen before the call returns.
			Assert.True(loaded);
		}

		[Fact]
		public void ScriptBecomesTokensByTheTagTable()
		{
			using (var world = new World()) {
				// The define text has a comment line, a macro that replaces @ALICE with a name
				// tag, and a regex that rewrites wt tags into w tags.
				LoadDefines(world, "// macros\r\n@ALICE,<na=\"アリス\">\r\n/<wt=(\\d+)>/,<w=$1>\r\n");
				var tokens = new NightmareParser().Analyze(
					"@ALICE<p>こんにちは、<r>世界<cr>// comment\n</*>未使用<na=x><*/>"
					+ "<e2=stands/a.png p=1/4,b l=\"Chara L\"><wt=5><zzz=1><bgm=\"a b.ogg\" fade></bgm>");

				// Line comments, the block between the asterisk tags and the unknown zzz tag
				// produce no tokens. The r tag becomes LineBreak and cr becomes TouchController.
				Assert.Equal(new[] { "SetName", "PageClear", "Text", "LineBreak", "Text", "TouchController", "SetImageList", "BGM", "BGM", "" },
					tokens.Select(t => t.className).ToArray());
				Assert.Equal("アリス", tokens[0].option["def"]);
				// A tag produced by a macro keeps its own tag name as sourceCommand.
				Assert.Equal("na", tokens[0].option["sourceCommand"]);
				Assert.Equal("こんにちは、", tokens[2].option["def"]);
				Assert.Equal("世界", tokens[4].option["def"]);
				var image = tokens[6].option;
				Assert.Equal("stands/a.png", image["def"]);
				// Unquoted values may hold slashes and commas, quoted values may hold spaces, and
				// an attribute with no value, such as fade, is stored as an empty string.
				Assert.Equal("1/4,b", image["p"]);
				Assert.Equal("Chara L", image["l"]);
				Assert.Equal("a b.ogg", tokens[7].option["def"]);
				Assert.Equal("", tokens[7].option["fade"]);
				// A closing tag maps to the same class as its opening tag, and its sourceCommand
				// keeps the leading slash.
				Assert.Equal("/bgm", tokens[8].option["sourceCommand"]);
				Assert.Equal(Parser.TokenType.End, tokens.Last().type);
			}
		}

		[Fact]
		public void OreLinesAreConvertedToNightmareTags()
		{
			using (var world = new World()) {
				LoadDefines(world, "");
				// Ore lines use Japanese command names and a name-then-bracket form for dialogue.
				// The assertions below check the Nightmare tags these lines become.
				var tokens = new OreParser().Analyze("<キャラ左=アリス_笑>\nアリス「やあ@元気」\n<音楽=なし>\n<暗転=白>\n");
				var classes = tokens.Select(t => t.className).ToList();

				var chara = tokens.First(t => t.className == "SetImageList" && t.option["sourceCommand"] == "e2").option;
				// A character and an expression become a base image and an expression image,
				// listed together in def and shown on layer CharaL.
				Assert.Equal("stands/alice.png,stands/alice_smile.png", chara["def"]);
				Assert.Equal("CharaL", chara["l"]);
				var name = tokens.First(t => t.className == "SetName").option;
				Assert.Equal("アリス", name["def"]);
				// The dialogue text starts at the opening bracket and stops at the @ sign.
				Assert.Equal("「やあ", tokens.First(t => t.className == "Text").option["def"]);
				Assert.Contains("LineBreak", classes);
				Assert.Contains(tokens, t => t.className == "BGM" && t.option["sourceCommand"] == "/bgm");
				Assert.Contains(tokens, t => t.className == "ChapterController" && t.option["auto"] == "filename");
				// Besides the BGM stop, a ChapterController with auto=filename is produced, and a
				// single FadeOut carries c=0.
				Assert.Equal("0", tokens.Single(t => t.className == "FadeOut").option["c"]);
				Assert.Equal(Parser.TokenType.End, tokens.Last().type);
			}
		}

		[Fact]
		public void SampleParserReadsItsOwnTable()
		{
			using (var world = new World()) {
				LoadDefines(world, "");
				// SampleParser maps each tag name straight to a class of the same name.
				Assert.Equal(new[] { "PageClear", "Text", "SetImage", "" }, new SampleParser().Analyze("<PageClear>やあ<SetImage=a.png>").Select(t => t.className));
			}
		}

		[Fact]
		public void DoubleSpacesInQuotesAreKept()
		{
			using (var world = new World()) {
				// Double spaces survive inside double quotes in a macro and inside single quotes
				// in a tag, and the unquoted value Y stays intact.
				LoadDefines(world, "@A,<na=\"ア  リス\">\n");
				var tokens = new NightmareParser().Analyze("@A<e2='a  b.png' l=Y>二");

				Assert.Equal(new[] { "SetName", "SetImageList", "Text", "" }, tokens.Select(t => t.className).ToArray());
				Assert.Equal("ア  リス", tokens[0].option["def"]);
				Assert.Equal("a  b.png", tokens[1].option["def"]);
				Assert.Equal("Y", tokens[1].option["l"]);
			}
		}
	}
}
