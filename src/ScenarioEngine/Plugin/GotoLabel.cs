/*
 * Jumps forward to a label. An opening GotoLabel pulls tokens until it reaches a GotoLabel whose
 * def matches and whose source command contains "/", or until the end token.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using static ScenarioEngine.Parser;

namespace ScenarioEngine.Plugin
{
	public class GotoLabel : Plugin
	{
		/// <summary>
		/// The label is kept between calls, so a tag without def reuses the previous label.
		/// </summary>
		private string label;
		
		public GotoLabel(Actor actor) : base(actor)
		{
			label = string.Empty;
		}

		public override void Skip(Dictionary<string, string> option, Actor.SystemOption systemOption){
			Do (option, systemOption);
		}

		public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption){
			if (option.ContainsKey ("def")) {
				label = option ["def"];
			}
			
			// A command containing "/" is the label marker itself and does nothing when reached.
			if (option ["sourceCommand"].Contains ("/")) {
				return;
			}
			
			List<Token> tokens = new List<Token> ();
			while (true) {
				List<Token> nextTokens = actor.GetNextTokensUntilTargetCommandWithChange ("GotoLabel");
				tokens = Enumerable.ToList (Enumerable.Concat (tokens, nextTokens));
				
				// Each batch ends with either the next GotoLabel or the end token.
				Token token = Enumerable.Last (nextTokens);//next @GotoLabel
				if (token.type == TokenType.End) {
					List<Token> nextTokens2 = new List<Token> ();
					nextTokens2.Add (token);

					// Only the end token is given back, so the script can still terminate; the
					// other pulled tokens are not reinserted.
					actor.InsertTokensNext (nextTokens2);
					break;
				}
				
				string nextLabel;
				if (token.option.ContainsKey ("def")) {
					nextLabel = token.option ["def"];
				} else {
					nextLabel = string.Empty;
				}
				
				// A matching label without "/" is another jump rather than a target, so the search
				// continues.
				if (label == nextLabel && token.option ["sourceCommand"].Contains ("/")) {
					break;
				}
			}
		}
	}
}
