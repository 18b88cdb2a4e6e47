/*
 * Holds the shared logic for the flag commands. Update writes a flag, and DoIfElse pulls an
 * if/else/end block from the actor, evaluates the condition and hands back only the chosen branch.
 * Flags are stored as strings and read as "0" when absent. Subclasses choose which flag dictionary
 * is passed in. FlagElse and FlagEnd tokens are recognized here only by their class name.
 */
using System.Collections.Generic;
using System.Linq;
using ScenarioEngine.Plugin;
using static ScenarioEngine.Parser;
using ScenarioEngine;

namespace ScenarioEngine.Plugin{

	public class FlagBase : Plugin{
	public const string GLOBAL = "global";
	public const string SLOT = "slot";
	public const string EQUAL = "equal";
	public const string GT = "gt";
	public const string LT = "lt";
	public const string PLUS = "plus";
	public const string MINUS = "minus";
	protected const string DEFAULT_VALUE = "0";

	public FlagBase( Actor actor ) : base ( actor ){
		//nothing
	}

	public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption) {
		//nothing
	}

	protected void Update(Dictionary<string, string> option, Actor.SystemOption systemOption, Dictionary<string, string> flags){
		string name = option ["def"];
		string op = option ["op"];
		string value = option ["v"];

		string saveValue = DEFAULT_VALUE;
		if (flags.ContainsKey (name)) {
			saveValue = flags [name];
		}

		// Stored or given values that are not numbers count as 0 for plus and minus.
		int intSaveValue = GetInt (saveValue, 0);
		int intValue = GetInt (value, 0);
		switch (op) {
		case EQUAL:
			// equal stores the raw string, so non-numeric values can be kept. With plus and minus,
			// e.g. "3" plus "2" gives "5" and "3" minus "5" gives "-2".
			saveValue = value;
			break;
		case PLUS:
			intSaveValue += intValue;
			saveValue = intSaveValue.ToString ();
			break;
		case MINUS:
			intSaveValue -= intValue;
			saveValue = intSaveValue.ToString ();
			break;
		default:
			//不正値のときはエラーが発生する。
			throw new ScenarioEngineException("Error in FlagOperation. operator is undefined!");
		}
		// An unknown operator throws above, so the flag is left unchanged.
		flags[name] = saveValue;
	}

	protected void DoIfElse(Dictionary<string, string> option, Actor.SystemOption systemOption, Dictionary<string, string> flags){
		//ブロックを抽出する
		List<Token> tokens = new List<Token> ();

		// The count starts at 1 for the FlagChecker being run. Nested FlagChecker tokens add one
		// and FlagEnd tokens subtract one, so the loop stops only once the matching FlagEnd has
		// been pulled.
		int countOfChecker = 1;
		while (true) {
			List<Token> nextTokens = actor.GetNextTokensUntilTargetCommandWithChange ("FlagEnd");
			tokens = Enumerable.ToList (Enumerable.Concat (tokens, nextTokens));
			foreach (Token nextToken in nextTokens) {
				if (IsFlagCheckerClass (nextToken)) {
					countOfChecker++;
				} else if (IsFlagEndClass (nextToken)) {
					countOfChecker--;
				}
			}

			//引けばゼロの場合抜ける
			if (countOfChecker == 0) {
				break;
			}
		}

		//IFブロックを抽出する
		List<Token> ifBlockTokens = new List<Token> ();
		List<Token> elseBlockTokens = new List<Token> ();

		// The depth again starts at 1. A FlagElse at depth 1 ends the if branch just as the
		// matching FlagEnd does, while a FlagElse inside a nested block is kept. Example: [a,
		// FlagChecker, b, FlagEnd, FlagElse, c, FlagEnd] gives if [a, FlagChecker, b, FlagEnd] and
		// else [c, FlagEnd].
		int countOfChecker2 = 1;
		for (int i = 0; i < tokens.Count; i++) {
			Token token = tokens [i];
			if (IsFlagCheckerClass (token)) {
				countOfChecker2++;
			} else if (IsFlagEndClass (token)) {
				countOfChecker2--;
			} else if (IsFlagElseClass (token) && countOfChecker2 == 1) {
				countOfChecker2--;
			}

			if (countOfChecker2 == 0) {
				// The splitting token itself goes into neither list. With no FlagElse, the split
				// happens at the closing FlagEnd, and the else list holds whatever follows it.
				elseBlockTokens = tokens.GetRange (i + 1, tokens.Count - (i + 1));
				break;
			}
			ifBlockTokens.Add (token);
		}

		//条件判定
		if (Compare (option, systemOption, flags)) {
			// Only the chosen branch is given back through InsertTokensNext; the other branch's
			// tokens are not reinserted.
			actor.InsertTokensNext (ifBlockTokens);
		} else {
			actor.InsertTokensNext (elseBlockTokens);
		}
	}

	private bool Compare(Dictionary<string, string> option, Actor.SystemOption systemOption, Dictionary<string, string> flags){
		string name = option ["def"];
		string op = option ["op"];
		string value = option ["v"];

		string saveValue = DEFAULT_VALUE;
		if (flags.ContainsKey (name)) {
			saveValue = flags [name];
		}

		int intSaveValue = GetInt (saveValue, 0);
		int intValue = GetInt (value, 0);
		Debugger.Log("Compare in If statement. name is " + name + ". intSaveValue is " + intSaveValue + ". int value is " + intValue + ". oprator is " + op);

		switch (op) {
		case EQUAL:
			// equal compares strings, so "01" does not equal "1", and a missing flag matches only
			// "0". gt and lt compare integers, with non-numbers read as 0. plus and minus are not
			// valid here and throw.
			return saveValue.Equals(value);
		case GT:
			return intSaveValue > intValue;
		case LT:
			return intSaveValue < intValue;
		default:
			//不正値のときはエラーが発生する。
			throw new ScenarioEngineException("Error in FlagOperation. operator is undefined!");
		}
	}

	private bool IsFlagCheckerClass(Token token){
		return token.className == "FlagChecker";
	}

	private bool IsFlagElseClass(Token token){
		return token.className == "FlagElse";
	}

	private bool IsFlagEndClass(Token token){
		return token.className == "FlagEnd";	
	}

	/// <summary>
	/// Returns the parsed integer, or errorValue when str is null or not an int.
	/// </summary>
	private int GetInt(string str, int errorValue){
		int result = errorValue;
		if(int.TryParse(str,out result)){
			result = int.Parse(str);
		}else{
			result = errorValue;
		}
		return result;
	}
}

}
