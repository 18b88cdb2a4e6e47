/*
 * Maps each Col value and name to a fixed opaque colour, with non meaning fully transparent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ScenarioEngine
{
	public class ScriptsParameter
	{
		public enum Col
		{
			non = -1,
			white = 0,
			black,
			red,
			blue,
			yellow
		};
		
		List<Color> ColTable;
		System.Array ColArr;

		public ScriptsParameter()
		{
			// The order must match the enum values 0 to 4, because GetColor indexes this list by
			// the numeric value.
			this.ColTable = new List<Color>();
			this.ColTable.Add(new Color(1f, 1f, 1f, 1.0f));
			this.ColTable.Add(new Color(0f, 0f, 0f, 1.0f));
			this.ColTable.Add(new Color(1f, 0f, 0f, 1.0f));
			this.ColTable.Add(new Color(0f, 0f, 1f, 1.0f));
			this.ColTable.Add(new Color(1f, 1f, 0f, 1.0f));

			ColArr = System.Enum.GetValues(typeof(Col));
		}
		public Color GetColor(Col col)
		{
			if (col == Col.non)
			{
				return new Color(0f, 0f, 0f, 0f);
			}

			var c = ColTable[(int)col];
			return new Color(c.r, c.g, c.b, c.a);
		}

		public Col getColFromName(string col)
		{
			foreach (Col c in ColArr)
			{
				// The whole name must match case-sensitively, e.g. "red"; any unmatched string
				// gives Col.non.
				if (col.CompareTo(c.ToString())==0)
				{
					return c;
				}
			}

			return Col.non;
		}
	}
}
