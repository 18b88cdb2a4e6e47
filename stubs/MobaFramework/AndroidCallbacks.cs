// Stand-in for the MobaFramework SDK (platform, sign-in and billing plugin): the Android callback interfaces its billing and sign-in calls answer through.
using UnityEngine;

namespace Obnedor
{
	/// <summary>Answers of MobaFramework.GetProductList.</summary>
	public interface IAndroidProductRequestCallback
	{
		void onProductRequestNotId(string message);
		void onProductRequestInvalid(string message);
		void onProductRequestInfo(string message);
		void onProductRequestException(string message);
	}

	/// <summary>Answers of MobaFramework.PaymentProduct.</summary>
	public interface IAndroidPaymentProductCallback
	{
		void onPaymentTransactionPurchasedRequestFailed(string message);
		void onPaymentTransactionPurchasedPrepareRequest(string message);
		void onPaymentTransactionPurchasedPostRequest(string message);
		void onPaymentTransactionPurchasedFinished(string message);
		void onPaymentTransactionCancel(string message);
	}

	/// <summary>Answers when the store's purchase flow starts.</summary>
	public interface IAndroidStartBillingCallback
	{
		void onStartBillingSuccess(string message);
		void onStartBillingItemAlreadyOwnerd(string message);
		void onStartBillingException(string message);
	}

	/// <summary>Answers of consuming a purchased item.</summary>
	public interface IAndroidConsumeCallback
	{
		void onConsumeSuccess(string message);
		void onConsumeFailed(string message);
		void onConsumeException(string message);
	}

	/// <summary>Answers of MobaFramework.RestorePayments.</summary>
	public interface IAndroidRestoreCallback
	{
		void onRestorePrepareRequest(string message);
		void onRestorePostRequest(string message);
		void onRestoreFinished(string message);
		void onRestoreFailed(string message);
		void onRestoreException(string message);
	}

	/// <summary>Answers of MobaFramework.GetRestoreItemNum.</summary>
	public interface IAndroidRestoreNumCallback
	{
		void onRestoreNum(string message);
		void onRestorePaymentNumException(string message);
	}

	/// <summary>Answers of the Google account calls (PickupAccount, ClearAccountHandover).</summary>
	public interface IAndroidGoogleAuthnationCallback
	{
		void onGoogleAuthnationFailed(string message);
	}

	/// <summary>The object the Google account calls answer to.</summary>
	public class AndroidGoogleAuthnationCallbackManager : MonoBehaviour, IAndroidGoogleAuthnationCallback
	{
		public void onGoogleAuthnationFailed(string message)
		{
			Debug.Log("MobaFramework: Google account: " + message);
		}
	}
}
