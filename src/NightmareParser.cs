/*----------------------------
    シナリオエンジン標準Parser
-----------------------------*/
using ScenarioEngine;

/// <summary>
/// Parser subclass that only replaces the tag-to-token conversion table; the parsing behavior
/// itself comes from the base Parser.
/// </summary>
public class NightmareParser : Parser
{
/*==========================================================================*/
	// 初期化

	protected const string NIGHTMARE_TO_TOKEN_LIST = "Parser/NightmareToToken";

	// コンストラクタ
	public NightmareParser()
	{
	}

	// initフック
	protected override void init()
	{
		// Base setup runs first, then tagToTokenList is set from the Parser/NightmareToToken list,
		// passing ',' to GetConvertList.
		base.init();
		// 基本TAG->ToKEN 変換テーブル
		tagToTokenList = GetConvertList(NIGHTMARE_TO_TOKEN_LIST, ',');
	}


/*==========================================================================*/
}// class
