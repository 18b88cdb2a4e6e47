/*
 * Holds the counts, the rank and the rank list from a server response. SetData copies only the
 * keys that are present, so any absent key keeps its previous or default value.
 */
using UnityEngine;
using System.Collections.Generic;
using Obnedor.UniLib;

namespace Obnedor
{
	public class KusanoneRegist : ApiDataBase
	{
		public int kusanoneCount;
		public int kusanoneRank;
		public string kusanoneRankname;
		public int invitedCount;
		public bool isRankup;
		public int rankupCount;
		public Dictionary<string,object> rankList = new Dictionary<string, object>();

		public KusanoneRegist()
		{
		}

		public KusanoneRegist(MFRequestData requestData)
			: base(requestData)
		{
			SetData(data);
		}

		public void SetData(Dictionary<string, object> data)
		{
			if (data.ContainsKey("kusanone_count"))
			{
				kusanoneCount = data["kusanone_count"].ToInt();
			}
			if (data.ContainsKey("kusanone_rank"))
			{
				kusanoneRank = data["kusanone_rank"].ToInt();
			}
			if (data.ContainsKey("kusanone_rankname"))
			{
				kusanoneRankname = data["kusanone_rankname"].ToString();
			}
			if (data.ContainsKey("invited_count"))
			{
				invitedCount = data["invited_count"].ToInt();
			}
			if (data.ContainsKey("is_rankup"))
			{
				// The flag is true only when the value is exactly 1. Any other number gives false.
				isRankup = data["is_rankup"].ToInt() == 1;
			}
			if (data.ContainsKey("rankup_count"))
			{
				rankupCount = data["rankup_count"].ToInt();
			}
			if (data.ContainsKey("rank_list"))
			{
				rankList = data ["rank_list"].ToSimpleDictionary ();
			}
		}

		public void CreateTestData()
		{
			// Integer Random.Range excludes the maximum, so the count is 0 to 99 and the other
			// numbers are 0 to 9. isRankup is true about half the time.
			kusanoneCount = Random.Range( 0, 100 );
			kusanoneRank = Random.Range( 0, 10 );
			kusanoneRankname = "なかなかのファン";
			invitedCount = Random.Range( 0, 10 );
			isRankup = Random.value < 0.5f;
			rankupCount = Random.Range( 0, 10 );
			rankList = new Dictionary<string,object>() { { "aaa", "bbb" } };
		}
	}

}
