/*
 * Collects static helpers for arguments, stored settings, package detection, video memory, fonts,
 * the visual tree and monitors. The monitor helpers all go through Monitor, which picks a monitor
 * for a window handle, and Info, which fills MONITORINFOEX for it. GetScreenRect returns WPF units
 * by dividing by the primary screen's scale, while GetScreen returns raw device pixels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;

namespace ControlLibrary
{
	/// <summary>
	/// 共通の小物: 引数、設定値、ストア、GPU、フォント、モニター。
	/// </summary>
	public static class Libs
	{
		#region 引数・設定値
		/// <summary>
		/// 起動オプション。url で始まる引数があれば、その後ろを URL デコードして空白で区切る。
		/// </summary>
		public static string[] ArgumentSplit(string[] args, string url, out string arg)
		{
			arg = string.Empty;
			// Only the first argument with the prefix is used; the match ignores case.
			var found = args.FirstOrDefault( s => s.StartsWith( url, StringComparison.OrdinalIgnoreCase ) );
			if( null == found )	{
				return args;
			}
			// For example, with url "app:" and an argument "app:a%20b", arg becomes "a b" and the
			// result is { "a", "b" }.
			arg = Uri.UnescapeDataString( found.Substring( url.Length ) );
			return arg.Split( new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
		}
		/// <summary>
		/// 保存された文字列を T に変換する。空か変換できないときは def。
		/// </summary>
		public static T CheckValue<T>(string value, T def)
		{
			// A null or empty value, a failed conversion, or a bad cast all return def. For
			// example, CheckValue("abc", 3) gives 3.
			if( string.IsNullOrEmpty( value ) )	return def;
			try	{
				// The invariant culture is used, so "1.5" converts to a double the same way
				// whatever the user's locale.
				return (T)TypeDescriptor.GetConverter( typeof(T) ).ConvertFromInvariantString( value );
			}	catch	{	}
			return def;
		}
		#endregion

		#region 環境
		/// <summary>
		/// exe がストアパッケージ packageName から起動されていれば true、folder はその LocalState。
		/// インストール先は ...\WindowsApps\Name_Version_Arch_ResourceId_PublisherId\ 。
		/// </summary>
		public static bool GetStoreLocal(string exe, string packageName, out string folder)
		{
			folder = string.Empty;
			try	{
				// Walks up from the exe's folder. The first folder whose parent is WindowsApps is
				// taken as the package folder, and reaching the root without one returns false.
				for( var dir = new FileInfo( exe ).Directory; null != dir?.Parent; dir = dir.Parent )	{
					if( ! dir.Parent.Name.Equals( "WindowsApps", StringComparison.OrdinalIgnoreCase ) )	continue;
					var part = dir.Name.Split('_');
					if( part.Length < 2 || part[0] != packageName )	return false;
					string local = Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData );
					folder = Path.Combine( local, "Packages", part[0] + "_" + part[part.Length - 1], "LocalState" );
					return true;
				}
			}	catch	{	}
			return false;
		}
		/// <summary>
		/// 最も大きいディスプレイアダプターのビデオメモリ (GB)。不明なら 0。
		/// </summary>
		public static double GetGPUMemory()
		{
			// Each subkey of this class key is read as one adapter; the largest memory size found
			// wins.
			const string key = @"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}";
			long max = 0;
			try	{
				using var cls = Registry.LocalMachine.OpenSubKey( key );
				// If the class key is missing, cls is null and the outer catch returns 0.
				foreach( var name in cls.GetSubKeyNames() )	{
					try	{
						using var sub = cls.OpenSubKey( name );
						// qwMemorySize は 64bit、古いドライバは MemorySize (DWORD かバイナリ) のみ
						object v = sub?.GetValue( "HardwareInformation.qwMemorySize" ) ?? sub?.GetValue( "HardwareInformation.MemorySize" );
						// A DWORD comes back as int, so it goes through uint to avoid a negative
						// size: 0xC0000000 becomes 3221225472 rather than negative. Binary values
						// of 8 or more bytes are read as 64-bit, 4 to 7 bytes as unsigned 32-bit,
						// and anything else counts as 0.
						long size = v switch	{
							long l => l,
							int i => (uint)i,
							byte[] b when b.Length >= 8 => BitConverter.ToInt64( b, 0 ),
							byte[] b when b.Length >= 4 => BitConverter.ToUInt32( b, 0 ),
							_ => 0,
						};
						// An error on one subkey only skips that adapter.
						max = Math.Max( max, size );
					}	catch	{	}
				}
			}	catch	{	}
			// Bytes are converted to GiB; for example, 8589934592 gives 8.0.
			return max / (1024.0 * 1024.0 * 1024.0);
		}
		/// <summary>
		/// インストールされているフォントファミリー (名前順)。
		/// </summary>
		public static IEnumerable<KeyValuePair<string, FontFamily>> GetFontFamilies()
		{
			// Keyed by the family's Source name and sorted case-insensitively by the current
			// culture.
			return Fonts.SystemFontFamilies
				.Select( f => new KeyValuePair<string, FontFamily>( f.Source, f ) )
				.OrderBy( p => p.Key, StringComparer.CurrentCultureIgnoreCase );
		}
		public static Uri MediaUri(string file)
		{
			// A relative path is resolved against the process's current directory.
			return new Uri( Path.GetFullPath( file ), UriKind.Absolute );
		}
		/// <summary>
		/// element 自身か、型 T の一番近いビジュアル上の親。
		/// </summary>
		public static T FindAncestor<T>(DependencyObject element) where T : class
		{
			// Returns element itself when it is already a T, and null when no ancestor is.
			while( null != element && ! ( element is T ) )	{
				element = VisualTreeHelper.GetParent( element );
			}
			return element as T;
		}
		#endregion

		#region モニター
		/// <summary>
		/// 全モニターの範囲 (WPF 単位) とプライマリーかどうか。
		/// </summary>
		public static List<Tuple<Rect, bool>> GetScreenRect()
		{
			var scale = GetPrimaryScreenScale();
			var list = new List<Tuple<Rect, bool>>();
			// The callback runs synchronously inside EnumDisplayMonitors, so the list is complete
			// when the call returns. The rectangle it is given is not used; each monitor's
			// rectangle comes from Info.
			EnumDisplayMonitors( IntPtr.Zero, IntPtr.Zero, (IntPtr mon, IntPtr hdc, ref Win32API.RECT rc, IntPtr data) => {
				var info = Info( mon );
				var r = info.rcMonitor;
				// Every monitor is divided by the primary scale. For example, at scale 1.5 a
				// monitor 2880 pixels wide becomes 1920 units wide.
				list.Add( Tuple.Create( new Rect( r.Left / scale.DpiScaleX, r.Top / scale.DpiScaleY,
					r.Width() / scale.DpiScaleX, r.Height() / scale.DpiScaleY ),
					0 != ( info.dwFlags & MONITORINFOF_PRIMARY ) ) );
				return true;
			}, IntPtr.Zero );
			return list;
		}
		public static Rect GetPrimaryScreenRect()
		{
			// First throws if no monitor in the list is flagged as primary.
			return GetScreenRect().First( s => s.Item2 ).Item1;
		}
		/// <summary>
		/// ウィンドウに一番近いモニターのデバイス名 (hwnd が 0 ならプライマリー)。
		/// </summary>
		public static string GetScreenName(IntPtr hwnd)
		{
			return Info( Monitor( hwnd ) ).szDevice;
		}
		/// <summary>
		/// ウィンドウに一番近いモニターの範囲 (デバイスピクセル)。
		/// </summary>
		public static Rect GetScreen(IntPtr hwnd)
		{
			var r = Info( Monitor( hwnd ) ).rcMonitor;
			return new Rect( r.Left, r.Top, r.Width(), r.Height() );
		}
		public static DpiScale GetDpi(IntPtr hwnd)
		{
			// GetDpiForMonitor は Windows 8.1 から。無いときはプライマリーの値
			try	{
				// Type 0 asks for the effective DPI, and 0 means success. For example, 144 DPI
				// gives a scale of 1.5. If shcore.dll or the function is missing, the exception is
				// caught and the primary scale is used.
				if( 0 == GetDpiForMonitor( Monitor( hwnd ), 0, out uint x, out uint y ) )	{
					return new DpiScale( x / 96.0, y / 96.0 );
				}
			}	catch	{	}
			return GetPrimaryScreenScale();
		}
		public static DpiScale GetPrimaryScreenScale()
		{
			IntPtr hdc = GetDC( IntPtr.Zero );
			try	{
				// The scale comes from the screen DC's logical pixels per inch over 96. For
				// example, 120 gives 1.25.
				return new DpiScale( GetDeviceCaps( hdc, LOGPIXELSX ) / 96.0, GetDeviceCaps( hdc, LOGPIXELSY ) / 96.0 );
			}	finally	{
				ReleaseDC( IntPtr.Zero, hdc );
			}
		}
		static IntPtr Monitor(IntPtr hwnd)
		{
			// A zero handle means the primary monitor; otherwise the nearest monitor is used, even
			// for a window that is off every screen.
			return MonitorFromWindow( hwnd, IntPtr.Zero == hwnd ? MONITOR_DEFAULTTOPRIMARY : MONITOR_DEFAULTTONEAREST );
		}
		static MONITORINFOEX Info(IntPtr monitor)
		{
			// cbSize must hold the size of the extended structure so that GetMonitorInfo also
			// fills szDevice; the call's result is not checked.
			var info = new MONITORINFOEX() { cbSize = Marshal.SizeOf( typeof(MONITORINFOEX) ) };
			GetMonitorInfo( monitor, ref info );
			return info;
		}
		#endregion

		#region Win32
		const int	MONITOR_DEFAULTTOPRIMARY	= 1;
		const int	MONITOR_DEFAULTTONEAREST	= 2;
		const int	MONITORINFOF_PRIMARY		= 1;
		const int	LOGPIXELSX	= 88;
		const int	LOGPIXELSY	= 90;

		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
		struct MONITORINFOEX	{
			public int	cbSize;
			public Win32API.RECT	rcMonitor;
			public Win32API.RECT	rcWork;
			public int	dwFlags;
			/// <summary>
			/// 32 characters is the fixed length of the Win32 device-name field.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=32)]
			public string	szDevice;
		}
		delegate bool MonitorEnumProc(IntPtr hMonitor, IntPtr hdc, ref Win32API.RECT rect, IntPtr data);

		[DllImport("user32.dll")]
		static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr clip, MonitorEnumProc proc, IntPtr data);
		[DllImport("user32.dll")]
		static extern IntPtr MonitorFromWindow(IntPtr hwnd, int flags);
		[DllImport("user32.dll", CharSet=CharSet.Unicode)]
		static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFOEX info);
		[DllImport("shcore.dll")]
		static extern int GetDpiForMonitor(IntPtr hMonitor, int dpiType, out uint dpiX, out uint dpiY);
		[DllImport("user32.dll")]
		static extern IntPtr GetDC(IntPtr hwnd);
		[DllImport("user32.dll")]
		static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);
		[DllImport("gdi32.dll")]
		static extern int GetDeviceCaps(IntPtr hdc, int index);
		#endregion
	}
}
