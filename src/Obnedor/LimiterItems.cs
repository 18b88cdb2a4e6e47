/*
 * Keeps the player's feather counts, a free-feather flag, a one-time shop item flag and a slot
 * counter, and maps them to and from a save dictionary. The counts live in EntangledInt holders
 * created by initParameters, which must run before any count is read or set. The Add, Set and API
 * methods change values and then write the save through the data manager. Only AddFeatherNum
 * clamps its result, to the range 0 through FeatherNumMax.
 */
using MiniJSON;
using System.Collections.Generic;
using Obnedor;
using Obnedor.UniLib;

namespace Obnedor
{
	public class LimiterItems : SaveDataBase
	{
		public bool FreeFeather { get; private set;}

		private EntangledInt _FeatherNum;
		private EntangledInt _StockFeatherNum;

		public int FeatherNum {
			get {
				return this._FeatherNum.Value;
			}
			private set {
				this._FeatherNum.Value = value;
				DeviceConsole.Log ("-------------------------------- Set Feather num " + this._FeatherNum.Value);
			}
		}
	
		public int StockFeatherNum {
			get {
				return this._StockFeatherNum.Value;
			}
			private set {
				this._StockFeatherNum.Value = value;
			}
		}
		public bool OneTimeShopItem { get; private set;}

		private int SaveSlots;
		public const int FeatherNumMax = 4;

		public LimiterItems ()
		{
			
		}

		public override void initParameters ()
		{
			this.SaveSlots = 0;
			this.FreeFeather = false;
			this._FeatherNum = new EntangledInt();
			// A fresh save starts with the full 4 feathers and none in stock.
			this.FeatherNum = FeatherNumMax;
			this._StockFeatherNum = new EntangledInt();
			this.StockFeatherNum = 0;

			this.OneTimeShopItem = true;
		}

		public override Dictionary<string,object> getDictionaryObjects ()
		{
			Dictionary<string, object> dic = new Dictionary<string, object>();
	
			dic["SaveSlots"]= this.SaveSlots;
			dic ["FreeFeather"] = this.FreeFeather;
			dic ["FeatherNum"] = this.FeatherNum;
			dic ["StockFeatherNum"] = this.StockFeatherNum;
			dic["OneTimeShopItem"] = this.OneTimeShopItem;
			
			return dic;
		}

		public override void setDictionaryObjects (Dictionary<string,object> dic)
		{
			if (dic.ContainsKey ("SaveSlots")) {
				this.SaveSlots = ObnedorTools.ToInt(dic["SaveSlots"],0);
			}
			if (dic.ContainsKey ("FreeFeather")) {
				this.FreeFeather = ObnedorTools.ToBool(dic["FreeFeather"]);
			}
			if (dic.ContainsKey ("FeatherNum")) {
				this.FeatherNum = ObnedorTools.ToInt(dic["FeatherNum"],0);
			}
			if (dic.ContainsKey ("StockFeatherNum")) {
				this.StockFeatherNum = ObnedorTools.ToInt(dic["StockFeatherNum"],0);
			}
			if (dic.ContainsKey ("OneTimeShopItem")) {
				this.OneTimeShopItem = ObnedorTools.ToBool(dic["OneTimeShopItem"]);
			}
		}

		#region Contorl
		public void AddFeatherNum(int iNum) {
			// Adds first, then clamps, with every assignment going through the logging setter. For
			// example, 3 + 2 gives 5, which is cut to 4, and 1 - 3 gives -2, which is raised to 0.
			this.FeatherNum += iNum;

			if (this.FeatherNum < 0) this.FeatherNum = 0;
			if (this.FeatherNum > FeatherNumMax) this.FeatherNum = FeatherNumMax;

			DataManager.GetDataManager ().WriteSaveData ();
		}
		
		public void AddStockFeatherNum(int iNum) {
			// No bounds apply to the stock count, so it can go negative if iNum is large enough.
			this.StockFeatherNum += iNum;

			DataManager.GetDataManager ().WriteSaveData ();
		}

		public void SetOneTimeShopItem() {
			// Only ever cleared here. initParameters starts it true, and a loaded dictionary can
			// restore either value.
			this.OneTimeShopItem = false;
			
			DataManager.GetDataManager ().WriteSaveData ();
		}
		#endregion

		#region Application

		/// <summary>
		/// API読込したデータを登録
		/// </summary>
		/// <param name="data">Data.</param>
		public void SetDataFromAPIResult(APIUserDataResult data) {
			// Server values replace the local counts without clamping, and SaveSlots is reset to 0
			// before saving.
			this.FeatherNum = data.pocket_feather;
			this.StockFeatherNum = data.stock_feather;

			this.SaveSlots = 0;
			this.FreeFeather = data.free_feather;

			DataManager.GetDataManager ().WriteSaveData ();
		}
		#endregion

	}
}
