using UnityEngine;
using System.Collections;
using System;

namespace Obnedor {

	/// <summary>
	/// ストアの購入アイテムの復元
	/// </summary>
	public class ShopRestoreController : MonoBehaviour {

		/// <summary>
		/// 復元を始める
		/// </summary>
		/// <param name="onRestored">復元できた時</param>
		/// <param name="onNotRestored">復元しなかった・できなかった時</param>
		public void StartRestoreStoreKit(Action onRestored, Action onNotRestored)
		{
			StartCoroutine(RestoreStoreKit(onRestored, onNotRestored));
		}

		private IEnumerator RestoreStoreKit(Action onRestored, Action onNotRestored)
		{
			RestorePopup RP = RestorePopup.Create(gameObject, false, false, false);
			while (!RP.isFinish())
			{
				yield return null;
			}

			var status = RP.status;
			RP.DestroyObject();

			if (status == RestorePopup.Status.RestoreSuccess)
			{
				onRestored();
			}
			else
			{
				onNotRestored();
			}
		}
	}
}
