using System.Globalization;
using System.Threading;

namespace ControlLibrary
{
	/// <summary>
	/// 表示言語の切り替え。
	/// </summary>
	public static class Lang
	{
		/// <summary>
		/// name ("ja-JP", "en-US") のカルチャ、空ならシステムの UI カルチャをスレッドに設定して返す。
		/// </summary>
		public static CultureInfo SetCultureInfo(string name)
		{
			var ci = string.IsNullOrEmpty( name ) ? CultureInfo.CurrentUICulture : new CultureInfo( name );
			Thread.CurrentThread.CurrentCulture = ci;
			Thread.CurrentThread.CurrentUICulture = ci;
			return ci;
		}
	}
}
