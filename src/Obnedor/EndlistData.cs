/*
 * Turns a parsed dictionary of end-list entries into a flat list of Data records, one per value of
 * the input dictionary in its enumeration order; the outer dictionary's keys are discarded.
 */
using UnityEngine;
using System.Collections.Generic;
using Obnedor;
using Obnedor.UniLib;

namespace Obnedor
{
	public class EndlistData
	{
		public class Data{
			public string type;
			public string title;
			public int chapter;
			public int page;
			public string filename;
			public string flag;
		}

		public List<Data> Lists { get; set;}
		public EndlistData(Dictionary<string, object> data)
		{
			Lists = new List<Data>();

			foreach (var entryObject in data.Values) {
				Data _data = new Data();

				var tmpData = entryObject.ToSimpleDictionary();
				// Absent keys leave fields at their defaults: null for the strings and 0 for
				// chapter and page.
				if(tmpData.ContainsKey("type")){
					_data.type = tmpData["type"].ToString();
				}
				if(tmpData.ContainsKey("title")){
					_data.title = tmpData["title"].ToString();
				}
				if(tmpData.ContainsKey("chapter")){
					 _data.chapter =  tmpData["chapter"].ToInt();
				}
				if(tmpData.ContainsKey("page")){
					_data.page = tmpData["page"].ToInt();
				}
				if(tmpData.ContainsKey("filename")){
					_data.filename = tmpData["filename"].ToString();
				}
				if(tmpData.ContainsKey("flag")){
					_data.flag = tmpData["flag"].ToString();
				}
				
				Lists.Add(_data);
			}
		}
	}
}
