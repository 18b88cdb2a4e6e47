/*
 * Reads the handover code string from a server response, or builds a random code for testing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor
{
	public class HandoverCode : ApiDataBase
	{
		public string Code
		{
			get;
			private set;
		}
		
		public HandoverCode()
		{
		}
		
		public HandoverCode(MFRequestData requestData)
			: base(requestData)
		{
			SetData(data);
		}

		public void SetData(Dictionary<string, object> data)
		{
			Code = data[ "handover_code" ].ToString( );
		}

		public void CreateTestData()
		{
			// Integer Random.Range excludes its upper bound, so each half is 0 to 9998, padded to
			// four digits. For example, 42 and 7 give "0042-0007".
			Code = string.Format( "{0:D4}-{1:D4}", Random.Range( 0, 9999 ), Random.Range( 0, 9999 ) );
		}
	}
}
