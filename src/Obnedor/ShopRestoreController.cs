/*
 * Runs a store purchase restore as a coroutine: it creates a RestorePopup, polls it once per frame
 * until it reports finished, destroys it, then calls onFinished or onError depending on the final
 * status.
 */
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
		/// <param name="onFinished">復元が終わった時（復元するものが無かった時も）</param>
		/// <param name="onError">エラーで復元できなかった時</param>
		public void StartRestoreStoreKit(Action onFinished, Action onError)
		{
			StartCoroutine(RestoreStoreKit(onFinished, onError));
		}

		private IEnumerator RestoreStoreKit(Action onFinished, Action onError)
		{
			RestorePopup RP = RestorePopup.Create(gameObject, false, false, false);
			while (!RP.isFinish())
			{
				yield return null;
			}

			var status = RP.status;
			RP.DestroyObject();

			// Non is grouped with the success statuses, so a restore that did nothing still
			// reports finished.
			if (status == RestorePopup.Status.Non || status == RestorePopup.Status.NotNeedRestore || status == RestorePopup.Status.RestoreSuccess)
			{
				onFinished();
			}
			else
			{
				onError();
			}
		}
	}
}
