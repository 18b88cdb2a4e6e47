/*----------------------------
    シナリオエンジン拡張用Parser
-----------------------------*/
using ScenarioEngine;

public class SampleParser : Parser
{
/*==========================================================================*/
	// 初期化

	// コンストラクタ
	public SampleParser()
	{
	}

	// initフック
	protected override void init()
	{
		// Runs the base init first, then replaces tagToTokenList with the comma-separated
		// Parser/SampleToToken table, so later tokenizing uses this mapping.
		base.init();
		// 基本TAG->ToKEN 変換テーブル
		tagToTokenList = GetConvertList("Parser/SampleToToken", ',');
	}


/*==========================================================================*/
}// class
