using System;

namespace Obnedor.UniLib
{
	/// <summary>
	/// リフレクションの補助
	/// </summary>
	public static class ReflectionUtility
	{
		/// <summary>
		/// 引数に合うコンストラクタでインスタンスを作る
		/// </summary>
		public static object CreateInstance(Type type, params object[] args)
		{
			// Throws MissingMethodException when no public constructor matches the argument types.
			return Activator.CreateInstance(type, args);
		}
	}
}
