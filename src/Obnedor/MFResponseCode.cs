/*
 * Wraps a response code string and classifies it by its first character. '2' means success and '5'
 * a server error that cannot be resent; an empty or null code counts as resendable but not
 * successful. Equality compares the code text against another MFResponseCode or a plain string,
 * with nulls handled, which MFRequest relies on for its code checks.
 */
namespace Obnedor
{
	/// <summary>レスポンスコードデータ</summary>
	public class MFResponseCode
	{
		public MFResponseCode(string c)
		{
			code = c;
		}
		public string		code		{ get; private set; }
		public bool			canResend	{get { return (string.IsNullOrEmpty(code) == false ? (code[0] != '5') : true); } }
		/// <summary>
		/// This is constant false, so MFRequest's retry cap always applies to server errors.
		/// </summary>
		public bool			isWait		{get { return false; }}
		public bool			isSuccess	{get { return (string.IsNullOrEmpty(code) == false ? (code[0] == '2') : false); } }
		public bool			isServerError	{get { return (string.IsNullOrEmpty(code) == false ? (code[0] == '5') : false); } }
		public char			matter		{ get { return (string.IsNullOrEmpty(code) == false ? code[0] : ' '); }}
		/// <summary>
		/// The first two characters are skipped, so "4110" yields "10".
		/// </summary>
		public string		reason		{ get { return (string.IsNullOrEmpty(code) == false ? code.Substring(2) : string.Empty); }}
		
		public override bool Equals(object obj)
		{
			var rc = obj as MFResponseCode;
			if ((object)rc != null) {
				return rc.code == code;
			}
			var str = obj as string;
			if (str != null) {
				return str == code;
			}
			return false;
		}
		public override int GetHashCode()
		{
			return (code != null ? code.GetHashCode() : 0);
		}
		public static bool operator ==(MFResponseCode rc1, MFResponseCode rc2)
		{
			// Two nulls compare equal, while one null against a non-null code compares unequal.
			return ((object)rc1 != null && (object)rc2 != null) ? rc1.code == rc2.code : (object)rc1 == (object)rc2;
		}
		public static bool operator !=(MFResponseCode rc1, MFResponseCode rc2)
		{
			return !(rc1 == rc2);
		}
		public static bool operator ==(MFResponseCode rc, string str)
		{
			return ((object)rc != null ? rc.code : null) == str;
		}
		public static bool operator !=(MFResponseCode rc, string str)
		{
			return ((object)rc != null ? rc.code : null) != str;
		}
		public static explicit operator string(MFResponseCode rc)
		{
			return rc.code;
		}
	}
}
