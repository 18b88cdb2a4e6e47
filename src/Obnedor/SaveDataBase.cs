/*
 * Base for save sections. Each section maps its state to a string-keyed dictionary and restores it
 * from one, and initParameters does nothing by default.
 */
using System.Collections.Generic;

namespace Obnedor
{
	public abstract class SaveDataBase
	{
		protected SaveDataBase ()
		{
		}

		public virtual void initParameters() {
			// over Ride
		}

		public abstract Dictionary<string, object> getDictionaryObjects ();

		public abstract void setDictionaryObjects (Dictionary<string, object> dic);
	}
}
