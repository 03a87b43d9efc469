/*
 * Wraps an assembly's version together with dialog fields set by the caller; the two computed
 * properties format that version on every read.
 */
using System;
using System.Reflection;
using System.Windows.Media;

namespace ControlLibrary
{
	/// <summary>
	/// バージョン情報ダイアログに渡す内容。Title などは呼び出し側が設定する。
	/// </summary>
	public class VersionInfo
	{
		public string	Title		{get;set;}	= string.Empty;
		public string	VectorUrl	{get;set;}	= string.Empty;
		public string	Copyright	{get;set;}	= string.Empty;
		public ImageSource	IconImage	{get;set;}
		public bool		DarkMode	{get;set;}
		public bool		AutoMode	{get;set;}
		/// <summary>"1.7.0" のような、"Version " に続く文字列</summary>
		public string	VersionStr	{get	{
			return string.Format( "{0}.{1}.{2}", _version.Major, _version.Minor, _version.Build );
		}	}
		/// <summary>Major*10+Minor、1.7 は 17</summary>
		public int		VersionNum	{get	{
			// Minor is not bounded, so 1.12 gives 22, the same number as 2.2.
			return _version.Major * 10 + _version.Minor;
		}	}

		readonly Version _version;
		public VersionInfo( Assembly asm )
		{
			_version = asm.GetName().Version;
		}
	}
}
