/*
 * Holds platform key and keychain configuration strings, loaded as a single cached asset through
 * ScriptableSingletonBase; the type itself only declares serialized fields.
 */
using UnityEngine;

namespace Obnedor.UniLib
{
	/// <summary>
	/// MobaFrameworkの設定（Resources/FrameworkSettings から読み込む）
	/// </summary>
	public class FrameworkSettings : ScriptableSingletonBase<FrameworkSettings>
	{
		public string AndroidAccessKey_crypt;
		public string AndroidAccessKey_iv;
		public string AndroidSharedkey_crypt;
		public string AndroidSharedkey_iv;
		public string ReleaseKeychainServiceName;
		public string KeychainGroup;
		public string AndroidSignature;
	}
}
