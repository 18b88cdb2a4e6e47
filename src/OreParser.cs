/*----------------------------
    シナリオエンジン移行既存コード再利用用Parser
-----------------------------*/
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Obnedor.UniLib;
using ScenarioEngine;

/// <summary>
/// Turns old-format scenario scripts into Nightmare engine tags by overriding the analyze hook.
/// Message lines and tag lines are handled differently, and the lookup tables loaded in init drive
/// the conversion.
/// </summary>
public class OreParser : NightmareParser
{
	/*---------------------------
		シンプル演出用データテーブル
	----------------------------*/

	protected const string ORE_TO_NIGHTMARE_LIST = "Parser/OreToNightmare";

	/// <summary>
	/// Each entry is applied to every tag line by plain string replacement, in the dictionary's
	/// enumeration order.
	/// </summary>
	protected Dictionary <string, string> oreToNightmareList;
	protected Dictionary <string, string> oreBackGroundList;
	protected Dictionary <string, string> oreStandList;
	protected Dictionary <string, string> oreIndexColorList;
	protected Dictionary <string, string> oreNameColorList;


/*==========================================================================*/
	// 初期化

	// コンストラクタ
	public OreParser()
	{
	}

	// initフック
	protected override void init()
	{
		// The base tables load first. The background, stand and index color tables are read with
		// ',' as separator, and the other two use GetConvertList's default.
		base.init();
		// シンプル演出用データテーブル
		oreToNightmareList = GetConvertList( ORE_TO_NIGHTMARE_LIST );
		oreBackGroundList = GetConvertList( "Parser/backgrounds", ',' );
		oreStandList = GetConvertList( "Parser/stands" ,',' );
		oreIndexColorList = GetConvertList( "Parser/indexColor", ',' );
		oreNameColorList = GetConvertList( "Parser/nameColor" );
	}



	// トークンに分解
	override protected List<string> _StringToToken_TokenItemList(string str)
	{
		return base._StringToToken_TokenItemList(str);
	}
/*==========================================================================*/
	// シナリオスクリプト変換処理

	// 変換本体
	override protected string _Analyze_ConvertScript( string script ){
		// Every script analysed by this parser goes through the Ore-to-Nightmare conversion below.
		return ConvertScriptToNightmareFromOre( script );
	}

	// 旧形式を新エンジンの形式に変換
	protected string ConvertScriptToNightmareFromOre( string text )
	{
		// An empty input gives an empty result, and the end sequence is not appended to it.
		if( string.IsNullOrEmpty( text ) ){
			return string.Empty;
		}

		// Converts CRLF to LF before splitting; a lone CR stays inside the line.
		text = text.Replace( "\r\n", "\n" );
		string[] lines = text.Split( '\n' );
		string str;
		string ext;
		string[] strs;
		int i, j, k;
		string shadow_color = "dummy";
		string red_off_color = "dummy";
		string shadow_color_div = "dummy";
		string red_off_color_div = "dummy";
		// These flags carry state from one line to the next: the blackout color links 暗転 to 暗転戻り,
		// and centering affects all later message lines.
		int _sys_color_num;
		bool _sys_txt_align_center;
		bool _sys_nowait_at_end;

		_sys_color_num = 1;
		_sys_txt_align_center = false;
		_sys_nowait_at_end = false;

		// Each line is rewritten in place. The 選択肢 branch also rewrites the lines that follow it
		// before the loop reaches them.
		for( i = 0; i < lines.Length; i++ ){
			// 空行なら処理不要
			if( lines[i].Length == 0 ) continue;

			// コメント部を削除
			j = lines[i].IndexOf( "//");
			// Everything from the first "//" onward is removed, including a "//" that appears
			// inside message text.
			if( j >= 0 ){
				if( j == 0 ){
					lines[i] = string.Empty;
				}else{
					lines[i] = lines[i].Substring( 0, j );
				}
			}
			// セパレータを削除
			j = lines[i].IndexOf( "==");
			// Only a line that starts with "==" is blanked; an "==" elsewhere is left alone.
			if( j == 0 ){
				lines[i] = string.Empty;
			}else{
				lines[i] = lines[i].Trim();
				if( lines[i].Length == 0 ) continue;



				// Any trimmed line that does not start with "<" is a message line.
				if( !lines[i].StartsWith( "<" ) ){
					// メッセージ行
					lines[i] = lines[i].Replace( shadow_color, shadow_color_div );
					lines[i] = lines[i].Replace( red_off_color, red_off_color_div );
					// Text before 「 becomes the speaker name. If 「 is missing or at index 0, the
					// line has no name.
					j = lines[i].IndexOf( "「" );
					if( j > 0 ){
						str = lines[i].Substring(j);
						ext = lines[i].Substring( 0, j );
					}else{
						str = lines[i];
						ext = string.Empty;
					}
					// Each "@" becomes a <r> line break.
					str = str.Replace( "@", "<r>" );
					// With centering on, each <r> segment k gets its own centered <d> tag at y =
					// 530 + cellHeight*k, so a cellHeight of 40 gives 530, 570 and so on. The
					// matching closing tags follow the <cr>.
					if( _sys_txt_align_center ){
						strs = str.Split( new string[]{ "<r>" }, System.StringSplitOptions.None );
						lines[i] = string.Empty;
						j = 0;
						str = "<p>";// <p>で囲んだのはこのメッセージだけ左寄せ
						for( k = 0; k < strs.Length; k++ ){
							lines[i] += "<d=" + strs[k] + " id=" + k + " p=c," + (530 + (int)(Setting.text.cellHeight * k)) + " op=0>";
							str += "</d=0 id=" + k + ">";
						}
						lines[i] += "<cr>" + str;
					}else{
						lines[i] = "<p>" + str + "<cr>";
					}
					if( ext != string.Empty ){
						str = string.Empty;
						// A color from the name color table is added only when the speaker name is
						// a key in it.
						if( oreNameColorList.ContainsKey( ext ) ){
							str = " " + oreNameColorList[ ext ];
						}
						// Wraps the message in the NameBack layer, shows the name, then clears it
						// after the message.
						lines[i] = "<ex=\"\" op=0 l=\"NameBack\"><na=\"" + ext + "\" a=c" + str + ">" + lines[i] + "<na=\"\"></ex=0 l=\"NameBack\">";
					}
				}else{
					// Substitutions run before the command checks below, so those checks see the
					// substituted text.
					foreach( KeyValuePair<string, string> pair in oreToNightmareList ){
						lines[i] = lines[i].Replace( pair.Key, pair.Value );
					}

					// キャラ
					if( lines[i].StartsWith( "<キャラ" ) ){
						// 表示パーツ指定
						j = lines[i].IndexOf( "=" );
						if( j > 0 ){
							// The value is the text after the first '=', with '>' trimmed from
							// both ends.
							ext = lines[i].Substring( j + 1 ).Trim( '>' );
							if( lines[i].StartsWith( "<キャラ消し" ) ){
								// 全 clears all three slots. Otherwise 左, 右 and 中 each add their
								// own removal, so several can combine in one line.
								if( ext.Contains( "全" ) ){
									lines[i] =  "</e2 l=CharaL></e2 l=CharaC></e2 l=CharaR>";
								}else{
									lines[i] = string.Empty;
									if ( ext.Contains( "左" ) ){
										lines[i] += "</e2 l=CharaL>";
									}
									if ( ext.Contains( "右" ) ){
										lines[i] += "</e2 l=CharaR>";
									}
									if ( ext.Contains( "中" ) ){
										lines[i] += "</e2 l=CharaC>";
									}
								}
							}else{
								// A name with parts is split at the first "_": "A_b+c" gives base
								// "A" and parts "A_b" and "A+c". The stand paths for the base and
								// each found part are joined with commas.
								j = ext.IndexOf( "_" );
								if( j > 0 ){
									str = ext.Substring(j);
									strs = str.Split( '+' );
									ext = ext.Substring( 0, j );
									if( oreStandList.ContainsKey( ext ) ){
										str = "stands/" + oreStandList[ ext ];
										strs[0] = ext + strs[0];
										for( k = 1; k < strs.Length; k++ ){
											strs[k] = ext + "+" + strs[k];
										}
										for( k = 0; k < strs.Length; k++ ){
											if( oreStandList.ContainsKey( strs[k] ) ){
												str += ",stands/" + oreStandList[ strs[k] ];
											}else{
												Debugger.Error( "Parser : filename is not found ", strs[k] );
											}
										}
									}else{
										Debugger.Error( "Parser : filename is not found ", ext );
										str = string.Empty;
									}
								}else{
									if( oreStandList.ContainsKey( ext ) ){
										str = "stands/" + oreStandList[ ext ];
									}else{
										// The value なし clears the slot without logging an error.
										if( ext != "なし" ){
											Debugger.Error( "Parser : filename is not found ", ext );
										}
										if( lines[i].StartsWith( "<キャラ左" ) ){
											lines[i] =  "</e2 l=CharaL>";
										}else if( lines[i].StartsWith( "<キャラ右" ) ){
											lines[i] =  "</e2 l=CharaR>";
										}else if( lines[i].StartsWith( "<キャラ中" ) ){
											lines[i] =  "</e2 l=CharaC>";
										}
										str = string.Empty;
									}
								}
								// Left, right and center slots are placed at 1/4, 3/4 and 1/2 of
								// the width, each on its own layer.
								if( str.Length > 0 ){
									if( lines[i].StartsWith( "<キャラ左" ) ){
										lines[i] = "<e2=" + str + " p=1/4,b l=CharaL>";
									}else if( lines[i].StartsWith( "<キャラ右" ) ){
										lines[i] = "<e2=" + str + " p=3/4,b l=CharaR>";
									}else if( lines[i].StartsWith( "<キャラ中" ) ){
										lines[i] = "<e2=" + str + " p=1/2,b l=CharaC>";
									}
								}
							}
						}
					// 背景
					}else if( lines[i].StartsWith( "<背景" ) ){
						// 表示パーツ指定
						if( lines[i].StartsWith( "<背景移動" ) ){
							j = lines[i].IndexOf( "=" );
							if( j > 0 ){
								ext = lines[i].Substring( j + 1 ).Trim( '>' );
								// デフォルト moves the background to 0,0. Any other value needs at
								// least three comma-separated values (x, y and the wait), or the
								// line is kept unchanged.
								if( ext.Equals( "デフォルト" ) ){
									lines[i] = "<g l=BackGround p=0,0>";
								}else{
									strs = ext.Split( ',' );
									if( strs.Length >= 3 ){
										lines[i] = "<g l=BackGround p=" + strs[0] + "," + strs[1] + ">";
										lines[i] += "<w=" + strs[2] + ">";
									}
								}
							}
						}else{
							j = lines[i].IndexOf( "=" );
							if( j > 0 ){
								ext = lines[i].Substring( j + 1 ).Trim( '>' );
								// The color index defaults to 1 and is read from the index color
								// table when a second value is given.
								k = 1;
								if( ext.Contains( "," ) ){
									strs = ext.Split( ',' );
									ext = strs[0];
									if( oreIndexColorList.ContainsKey( strs[1] ) ){
										k = ObnedorTools.CheckToInt( oreIndexColorList[ strs[1] ], 1 );
									}else{
										Debugger.Error( "Parser : color is not found ", strs[1] );
										k = 1;
									}
								}

								// A name missing from the background table is kept if it is a
								// Setting.color key; otherwise an error is logged and 黒 is used
								// instead.
								if( oreBackGroundList.ContainsKey( ext ) ){
									ext = "backgrounds/" + oreBackGroundList[ ext ];
								}else if( !Setting.color.ContainsKey( ext ) ){
									Debugger.Error( "Parser : filename is not found ", ext );
									ext = "黒";
								}
								if( ext.Length > 0 ){
									// チェンジ switches at once. フェード and the default branch hide
									// TextBack, run the g1/g2 transition with the color index,
									// then restore it.
									if( lines[i].StartsWith( "<背景チェンジ" ) ){
										lines[i] = "<g=" + ext + ">";
									}else if( lines[i].StartsWith( "<背景フェード" ) ){
										lines[i] = "</ex=0 l=\"TextBack\">"
												+ "<g1 op=0 m=0 c=" + k + " s=2>"
												+ "<g=" + ext + ">"
												+ "<g2 op=0 m=0 c=" + k + " s=2>"
												+ "<ex=\"\" op=0 l=\"TextBack\">";
									}else{
										lines[i] = "</ex=0 l=\"TextBack\">"
												+ "<g1 op=3 m=0 c=" + k + " s=1>"
												+ "<g=" + ext + ">"
												+ "<g2 op=3 m=0 c=" + k + " s=1>"
												+ "<ex=\"\" op=0 l=\"TextBack\">";
									}
								}
							}
						}
					// 選択肢
					}else if( lines[i].StartsWith( "<選択肢>" ) ){
						// Up to three following lines are wrapped as choices, and k ends as their
						// count. The line after them is blanked; with two choices and then 選択肢終, k
						// is 2 and line i+3 is cleared.
						strs = new string[3];
						for( k = 0; k < 3 && i + 1 + k < lines.Length; k++ ){
							j = i + 1 + k;
							if( lines[j].StartsWith( "<選択肢終>" ) ){
								break;
							}else{
								lines[j] = lines[j].Replace( shadow_color, shadow_color_div );
								lines[j] = lines[j].Replace( red_off_color, red_off_color_div );
								lines[j] = "<b txt=\"" + lines[j] + "\">";
							}
						}
						lines[i] = "</ex=0 l=\"TextBack\">" + "<b=" + k + ">";
						j = i + 1 + k;
						if( j < lines.Length ) lines[j] = string.Empty;
					// フラグ
					}else if( lines[i].StartsWith( "<フラグ=" ) ){
						// Flag lines are dropped, and check lines become a fixed <i999=0>.
						lines[i] = string.Empty;
					}else if( lines[i].StartsWith( "<チェック=" ) ){
						lines[i] = "<i999=0>";
					}else if( lines[i].StartsWith( "<メールフラグ=" ) ){
						j = "<メールフラグ=".Length;
						str = lines[i].Substring( j );
						ext = str.Trim( '>' );
						// A mail flag becomes a three-digit j tag: 7 gives <j007=1>. Non-numeric
						// input counts as 0.
						k = ObnedorTools.ToInt( ext, 0 );
						lines[i] = string.Format("<j{0:D3}=1>", k );
					}else if( lines[i].StartsWith( "<スチルフラグ=" ) ){
						j = "<スチルフラグ=".Length;
						str = lines[i].Substring( j );
						ext = str.Trim( '>' );
						k = ObnedorTools.ToInt( ext, 0 );
						// A still flag is offset by 2000 and padded to four digits: 15 gives
						// <j2015=1>.
						lines[i] = string.Format("<j{0:D4}=1>", k + 2000 );
					// 溜め
					}else if( lines[i].StartsWith( "<フェードアウト" ) ){
						j = lines[i].IndexOf( "=" );
						if( j > 0 ){
							ext = lines[i].Substring( j + 1 ).Trim( '>' );
							strs = ext.Split( ',' );
							// An unknown color falls back to #FFFFFF. The second and third values
							// default to 100 and 2000, and without '=' the line becomes just
							// <a=100>.
							if( Setting.color.ContainsKey( strs[0] ) ){
								ext = strs[0];
							}else{
								ext = "#FFFFFF";
							}
							if( strs.Length >= 2 ){
								j = ObnedorTools.ToInt( strs[1], 0 );
							}else{
								j = 100;
							}
							if( strs.Length >= 3 ){
								k = ObnedorTools.ToInt( strs[2], 0 );
							}else{
								k = 2000;
							}
								lines[i] = "</ex=0 l=\"TextBack\">"
									+ "<a=" + j + " c=" + ext + " t=" + k + ">" 
									 + "<ex=\"\" op=0 l=\"TextBack\">";
Debugger.Log( "Parser : " + strs[0] + " comand -> fade is ", lines[i] );
						}else{
							lines[i] = "</ex=0 l=\"TextBack\">"
										+ "<a=100>" 
										 + "<ex=\"\" op=0 l=\"TextBack\">";
						}
					}else if( lines[i].StartsWith( "<フェードイン" ) ){
						j = lines[i].IndexOf( "=" );
						if( j > 0 ){
							ext = lines[i].Substring( j + 1 ).Trim( '>' );
							strs = ext.Split( ',' );
							// The first value goes into a=, and the second into t= with a default
							// of 2000; without '=' the line becomes <a=0>.
							j = ObnedorTools.ToInt( strs[0], 0 );
							if( strs.Length >= 2 ){
								k = ObnedorTools.ToInt( strs[1], 0 );
							}else{
								k = 2000;
							}
							lines[i] = "</ex=0 l=\"TextBack\">"
									+ "<a=" + j + " t=" + k + ">" 
									 + "<ex=\"\" op=0 l=\"TextBack\">";
						}else{
							lines[i] = "</ex=0 l=\"TextBack\">"
										+ "<a=0>" 
										 + "<ex=\"\" op=0 l=\"TextBack\">";
						}
					// 暗転
					}else if( lines[i].StartsWith( "<暗転=" ) ){
						j = "<暗転=".Length;
						// Resets to 1 before the table lookup. The value is kept so the next 暗転戻り
						// uses the same color, and it stays 1 if no 暗転 came before.
						_sys_color_num = 1;
						str = lines[i].Substring( j );
						ext = str.Trim( '>' );
						if( oreIndexColorList.ContainsKey( ext ) ){
							_sys_color_num = ObnedorTools.ToInt( oreIndexColorList[ ext ], 0 );
						}
						lines[i] 
									= "</ex=0 l=\"TextBack\">"
									+ "<g1 op=3 m=0 c="+ _sys_color_num + " s=2 l=2>" 
									 + "<ex=\"\" op=0 l=\"TextBack\">";
					}else if( lines[i].StartsWith( "<暗転戻り>" ) ){
						lines[i] = "</ex=0 l=\"TextBack\">"
									+ "<g2 op=3 m=0 c="+ _sys_color_num + " s=2 l=2>" 
									 + "<ex=\"\" op=0 l=\"TextBack\">";
					// 設定
					}else if( lines[i].StartsWith( "<会話文字=中央揃え>" ) ){
						// These two lines only switch centering for later message lines and leave
						// no output.
						_sys_txt_align_center = true;
						lines[i] = string.Empty;
					}else if( lines[i].StartsWith( "<会話文字=デフォルト>" ) ){
						_sys_txt_align_center = false;
						lines[i] = string.Empty;
					}else if( lines[i].StartsWith( "<会話窓=" ) ){
						j = "<会話窓=".Length;
						str = lines[i].Substring( j );
						ext = str.Trim( '>' );
						if( ext.Equals( "デフォルト" ) ){
							// デフォルト puts the text window at y 500; any other value is doubled, so
							// 120 gives 240.
							k = 500;
						}else{
							k = ObnedorTools.ToInt( ext, 0 ) * 2;
						}
						lines[i] = "<g l=TextBack p=0," + k + ">";
					}else if( lines[i].StartsWith( "<終了>" ) ){
						// Emits the end sequence here and stops it from being appended again after
						// the loop.
						_sys_nowait_at_end = true;
						lines[i] = "<cp auto=filename></e2 l=CharaL></e2 l=CharaC></e2 l=CharaR><a=0 t=0><end>";
					}else if( lines[i].StartsWith( "<中央窓=" ) ){
						j = "<中央窓=".Length;
						lines[i] = lines[i].Replace( shadow_color, shadow_color_div );
						lines[i] = lines[i].Replace( red_off_color, red_off_color_div );
						str = lines[i].Substring(j);
						ext = str.Trim( '>' );
						lines[i] = "</ex=0 l=TextBack>"
									+ "<d=\"" + ext + "\" id=0 p=c,320 op=1 d=1000>"
									+ "<e=\"com/waku_time.png\" p=c,290 op=1000 l=\"Popup\">"
									+ "<w=" + 1000 + ">"
									+ "<d=1 id=0 d=1000>"
									+ "</e=1000 l=\"Popup\">"
									+ "<ex=\"\" op=0 l=\"TextBack\">";
					// 制御
					}else if( lines[i].StartsWith( "<ウェイト=" ) ){
						lines[i] = lines[i].Replace( "<ウェイト=", "</ex=0 l=\"TextBack\"><w=" );
						lines[i] += "<ex=\"\" op=0 l=\"TextBack\">";
					// 音楽
					}else if( lines[i].StartsWith( "<音楽=" ) ){
						// Only the four removal words match exactly; any other value is renamed to
						// a bgm or se tag.
						if( Regex.IsMatch( lines[i], "<音楽=(消し|けし|無し|なし)>" ) ){
							lines[i] = "</bgm>";
						}else{
							lines[i] = lines[i].Replace( "<音楽=", "<bgm=" );
						}
					}else if( lines[i].StartsWith( "<効果音=" ) ){
						if( Regex.IsMatch( lines[i], "<効果音=(消し|けし|無し|なし)>" ) ){
							lines[i] = "</se>";
						}else{
							lines[i] = lines[i].Replace( "<効果音=", "<se=" );
						}
					}
				}
			}
		}

		// Lines are joined with no separator, so blank lines simply disappear.
		text = string.Empty;
		for( i = 0; i < lines.Length; i++ ){
			text += lines[i];
		}
		// The end sequence is appended unless 終了 already produced it or the result is empty.
		if( !_sys_nowait_at_end && text.Length > 0 ){
			text += "<cp auto=filename></e2 l=CharaL></e2 l=CharaC></e2 l=CharaR><a=0 t=0><end>";
		}

		return text;
	}

}
