/*
 * Stores an int as the XOR of the value and a random mask; the mask is rerolled on every write,
 * and reading XORs them back.
 */
namespace Obnedor
{
	/// <summary>
	/// メモリ上で値をそのまま持たないint（書き換えツール対策）
	/// 値は毎回変わる乱数とのXORで持つ
	/// </summary>
	public class EntangledInt
	{
		private static readonly System.Random random = new System.Random();

		private int mask;
		private int entangled;

		public EntangledInt()
		{
			Value = 0;
		}

		/// <summary>値</summary>
		public int Value
		{
			get { return entangled ^ mask; }
			set
			{
				mask = random.Next(int.MinValue, int.MaxValue);
				entangled = value ^ mask;
			}
		}
	}
}
