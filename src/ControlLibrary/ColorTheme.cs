/*
 * Switches WPF windows between dark and light. Setup paints the background and text with shared
 * frozen brushes and asks DWM to darken or lighten the title bar. CheckTheme lets a window
 * procedure react to the system's theme-change broadcast by running Setup again in automatic mode.
 * DllHook and DllFree set a process-wide preferred app mode through an ordinal export of
 * uxtheme.dll. The loaded module stays in a static field until DllFree releases it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.Win32;

namespace ControlLibrary
{
	/// <summary>
	/// ウィンドウのダーク/ライト表示。背景・文字色とタイトルバー (DWM) を切り替える。
	/// </summary>
	public class ColorTheme
	{
		/// <summary>
		/// Window message whose lParam names the setting area that changed; CheckTheme looks for
		/// it.
		/// </summary>
		const int WM_SETTINGCHANGE = 0x001A;
		const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;
		/// <summary>Windows 10 2004 より前のビルドでの同じ属性の番号。</summary>
		const int DWMWA_USE_IMMERSIVE_DARK_MODE_OLD = 19;
		const string PersonalizeKey = @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";

		/// <summary>
		/// Frozen brushes can be shared by every window and thread, so one instance of each serves
		/// all themes.
		/// </summary>
		static readonly Brush DarkBackground = Freeze(new SolidColorBrush(Color.FromRgb(0x20, 0x20, 0x20)));
		static readonly Brush DarkForeground = Freeze(new SolidColorBrush(Colors.White));
		static readonly Brush LightBackground = Freeze(new SolidColorBrush(Colors.White));
		static readonly Brush LightForeground = Freeze(new SolidColorBrush(Colors.Black));

		/// <summary>
		/// Module handle shared by all instances and both static methods; zero means it is not
		/// loaded.
		/// </summary>
		static IntPtr _uxtheme = IntPtr.Zero;

		/// <summary>最後に適用したのがダークなら true。</summary>
		public bool DarkMode	{get;private set;}

		/// <summary>
		/// w にダークまたはライトの配色を適用する。auto のときは dark を使わず、システムのアプリの
		/// 配色 (AppsUseLightTheme) に従う。
		/// </summary>
		public void Setup(Window w, bool dark, bool auto = false)
		{
			// In automatic mode the dark argument is overridden by the registry value.
			if( auto )	{
				dark = IsSystemDark();
			}
			// DarkMode is stored before the null check, so Setup(null, x, true) can be used just
			// to read the system setting.
			DarkMode = dark;
			if( null == w )	return;
			w.Background = dark ? DarkBackground : LightBackground;
			w.Foreground = dark ? DarkForeground : LightForeground;

			var hwnd = new WindowInteropHelper(w).Handle;
			// Before the window is shown the handle is zero, so only the brushes are applied and
			// the title bar is left alone.
			if( IntPtr.Zero == hwnd )	return;
			int value = dark ? 1 : 0;
			try	{
				// DwmSetWindowAttribute returns an HRESULT, where zero is success. Any other
				// result retries with the older attribute number.
				if( 0 != DwmSetWindowAttribute(hwnd, DWMWA_USE_IMMERSIVE_DARK_MODE, ref value, sizeof(int)) )	{
					DwmSetWindowAttribute(hwnd, DWMWA_USE_IMMERSIVE_DARK_MODE_OLD, ref value, sizeof(int));
				}
			}	catch( DllNotFoundException )	{
			}	catch( EntryPointNotFoundException )	{
			}
		}

		/// <summary>
		/// msg がシステムの配色変更 (WM_SETTINGCHANGE, "ImmersiveColorSet") なら true。
		/// apply のときはその前にシステムの配色を w に適用する。
		/// </summary>
		public bool CheckTheme(Window w, int msg, IntPtr lParam, bool apply)
		{
			// lParam points to a Unicode string naming the changed area; a zero lParam carries no
			// name and is ignored.
			if( WM_SETTINGCHANGE != msg || IntPtr.Zero == lParam )	return false;
			if( "ImmersiveColorSet" != Marshal.PtrToStringUni(lParam) )	return false;
			if( apply )	{
				// DarkMode is passed only to fill the argument; auto = true makes Setup replace it
				// with the system value.
				Setup(w, DarkMode, true);
			}
			return true;
		}

		/// <summary>
		/// uxtheme.dll の SetPreferredAppMode (序数 135) でプロセスのアプリモードを設定し、
		/// ネイティブのメニューなどをダーク/ライト/システムに合わせる。
		/// </summary>
		public static void DllHook(bool dark, bool auto)
		{
			// 序数 135 が SetPreferredAppMode なのは Windows 10 1903 (18362) 以降。
			if( GetBuildNumber() < 18362 )	return;
			// The library is loaded once, and later calls reuse the handle until DllFree.
			if( IntPtr.Zero == _uxtheme )	{
				_uxtheme = LoadLibrary("uxtheme.dll");
				if( IntPtr.Zero == _uxtheme )	return;
			}
			// Passing 135 as a pointer-sized value with a zero high word makes GetProcAddress look
			// it up as an ordinal rather than a name.
			var proc = GetProcAddress(_uxtheme, (IntPtr)135);
			if( IntPtr.Zero == proc )	return;
			// The mode follows from the arguments. For example, auto = true gives 1 whatever dark
			// is, and auto = false with dark = true gives 2.
			var setPreferredAppMode = Marshal.GetDelegateForFunctionPointer<SetPreferredAppModeProc>(proc);
			// 1: AllowDark (システムに従う), 2: ForceDark, 3: ForceLight
			setPreferredAppMode( auto ? 1 : dark ? 2 : 3 );
		}

		/// <summary>DllHook が読み込んだ uxtheme.dll を解放する。</summary>
		public static void DllFree()
		{
			// The handle is reset so that a later DllHook loads the library again.
			if( IntPtr.Zero != _uxtheme )	{
				FreeLibrary(_uxtheme);
				_uxtheme = IntPtr.Zero;
			}
		}

		/// <summary>システムのアプリの配色がダークなら true (値が無ければライト)。</summary>
		static bool IsSystemDark()
		{
			try	{
				using( var key = Registry.CurrentUser.OpenSubKey(PersonalizeKey) )	{
					// A value of 0 means dark. A missing key, a missing value or a value that is
					// not an int all count as light.
					return key?.GetValue("AppsUseLightTheme") is int light && 0 == light;
				}
			}	catch( Exception )	{
				return false;
			}
		}

		/// <summary>
		/// 本当の OS ビルド番号。Environment.OSVersion はマニフェストが無いと 9200 を返すので、
		/// レジストリから読む。
		/// </summary>
		static int GetBuildNumber()
		{
			try	{
				using( var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion") )	{
					// The build is stored as a string. If it is missing or cannot be parsed, 0 is
					// returned, and DllHook then stops at its version check.
					if( int.TryParse(key?.GetValue("CurrentBuildNumber") as string, out int build) )	{
						return build;
					}
				}
			}	catch( Exception )	{
			}
			return 0;
		}

		/// <summary>
		/// Returns the same brush, so it can be frozen inside a static field initializer.
		/// </summary>
		static Brush Freeze(Brush brush)
		{
			brush.Freeze();
			return brush;
		}

		[UnmanagedFunctionPointer(CallingConvention.Winapi)]
		delegate int SetPreferredAppModeProc(int mode);

		[DllImport("dwmapi.dll")]
		static extern int DwmSetWindowAttribute(IntPtr hwnd, int attribute, ref int value, int size);
		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		static extern IntPtr LoadLibrary(string fileName);
		[DllImport("kernel32.dll", SetLastError = true)]
		static extern IntPtr GetProcAddress(IntPtr module, IntPtr ordinal);
		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		static extern bool FreeLibrary(IntPtr module);
	}
}
