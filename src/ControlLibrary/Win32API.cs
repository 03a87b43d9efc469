/*
 * Holds user32 declarations plus three window helpers. GetWindowPosition writes a five-field
 * invariant-culture string, and SetWindowPosition parses that same format back, so a change to one
 * format must be matched in the other. SystemMenu takes a message and its wParam as a message hook
 * receives them, and it sets the hook's handled flag.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;

namespace ControlLibrary
{
	/// <summary>
	/// Win32 API の宣言と、ウィンドウ位置の保存・復元、システムメニューの置き換え。
	/// </summary>
	public static class Win32API
	{
		public const uint	WM_SYSCOMMAND	= 0x0112;
		public const int	SC_MOVE		= 0xF010;
		public const int	GA_ROOT		= 2;
		const int	SC_MOUSEMENU	= 0xF090;
		const int	SC_KEYMENU		= 0xF100;
		const int	WM_NCRBUTTONUP	= 0x00A5;
		const int	HTCAPTION		= 2;

		public enum WindowMessages : uint	{
			WM_CLOSE	= 0x0010,
		}
		[Flags]
		public enum WindowStyles : uint	{
			WS_CLIPCHILDREN	= 0x02000000,
			WS_VISIBLE		= 0x10000000,
			WS_CHILD		= 0x40000000,
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct RECT	{
			public int Left, Top, Right, Bottom;
			public int Width()	{	return Right - Left;	}
			public int Height()	{	return Bottom - Top;	}
		}

		[DllImport("user32.dll")]
		public static extern IntPtr GetDesktopWindow();
		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool IsWindow(IntPtr hWnd);
		[DllImport("user32.dll")]
		public static extern IntPtr GetAncestor(IntPtr hWnd, int gaFlags);
		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool GetClientRect(IntPtr hWnd, ref RECT lpRect);
		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// "Left,Top,Width,Height,Maximized" の文字列にする。最大化中は元の位置を保存する。
		/// </summary>
		public static string GetWindowPosition(Window wnd)
		{
			// RestoreBounds holds the normal-state rectangle even while the window is maximized;
			// when it is empty, the live position and actual size are used instead.
			Rect rc = wnd.RestoreBounds;
			if( rc.IsEmpty )	{
				rc = new Rect( wnd.Left, wnd.Top, wnd.ActualWidth, wnd.ActualHeight );
			}
			// The flag formats as "True" or "False", which bool.TryParse reads back.
			return string.Format( CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4}",
				rc.Left, rc.Top, rc.Width, rc.Height, WindowState.Maximized == wnd.WindowState );
		}
		/// <summary>
		/// GetWindowPosition の文字列で位置を戻す。空や読めない文字列は false。
		/// </summary>
		public static bool SetWindowPosition(string pos, Window wnd)
		{
			if( string.IsNullOrEmpty( pos ) )	return false;
			var v = pos.Split(',');
			// Needs exactly five fields, e.g. "10,20,800,600,False".
			if( v.Length != 5 )	return false;
			var d = new double[4];
			for( int i = 0; i < 4; i++ )	{
				if( ! double.TryParse( v[i], NumberStyles.Float, CultureInfo.InvariantCulture, out d[i] ) )	return false;
			}
			// A zero or negative width or height rejects the whole string before any window
			// property is changed.
			if( ! bool.TryParse( v[4], out bool max ) || d[2] <= 0 || d[3] <= 0 )	return false;
			// Manual makes the window use Left and Top instead of its startup location setting.
			wnd.WindowStartupLocation = WindowStartupLocation.Manual;
			wnd.Left = d[0];
			wnd.Top = d[1];
			wnd.Width = d[2];
			wnd.Height = d[3];
			if( max )	wnd.WindowState = WindowState.Maximized;
			return true;
		}
		/// <summary>
		/// システムメニューを出すメッセージなら、代わりに show を呼んで処理済みにする。
		/// </summary>
		public static void SystemMenu(Action show, int msg, IntPtr wParam, ref bool handled)
		{
			// The low four bits of wParam are masked off before it is compared with the SC_
			// values.
			int cmd = (int)(wParam.ToInt64() & 0xFFF0);
			if( ( WM_SYSCOMMAND == msg && ( SC_KEYMENU == cmd || SC_MOUSEMENU == cmd ) )
				|| ( WM_NCRBUTTONUP == msg && HTCAPTION == wParam.ToInt64() ) )	{
				show();
				handled = true;
			}
		}
	}
}
