/*
 * Base for server response models. The constructor flattens the request's data into a dictionary
 * for subclasses, throws ArgumentException when that conversion gives null, and keeps the raw data
 * serialized as JSON.
 */
using UnityEngine;
using System.Collections.Generic;
using Obnedor.UniLib;

namespace Obnedor
{
	public class ApiDataBase
	{
		public string JsonString
		{
			get;
			private set;
		}

		protected Dictionary<string, object> data;

		public ApiDataBase ()
		{
		}

		public ApiDataBase (MFRequestData requestData)
		{
			data = requestData.data.ToSimpleDictionary();
			if (data == null)
			{
				throw new System.ArgumentException();
			}
			JsonString = MiniJSON.Json.Serialize (requestData.data);
		}

	}
}
