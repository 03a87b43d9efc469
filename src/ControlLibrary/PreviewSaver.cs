/*
 * A window that hosts a native static child through PreviewHost and, once loaded, starts the
 * screen saver with "/p" and that child's handle so it draws inside it. On close, the host window
 * is destroyed first. A background task then waits up to two seconds for the saver to exit and
 * kills it if it is still running. GetWallpaper and SetWallpaper wrap SystemParametersInfo and do
 * not depend on the window. StoreCmd is only stored here for other code to read.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace ControlLibrary
{
	/// <summary>
	/// スクリーンセーバーの組み込みプレビュー。ダイアログ内の子ウィンドウのハンドルを
	/// "/p &lt;handle&gt;" で saverFile に渡してプレビューモードで動かし、ダイアログを閉じたら終わらせる。
	/// 壁紙の取得・設定もここに置く。
	/// </summary>
	public class PreviewSaver : Window
	{
		const uint SPI_SETDESKWALLPAPER = 0x0014;
		const uint SPI_GETDESKWALLPAPER = 0x0073;
		const uint SPIF_UPDATEINIFILE = 0x01;
		const uint SPIF_SENDCHANGE = 0x02;
		const int MAX_PATH = 260;
		/// <summary>
		/// The width is fixed; the height follows the primary screen's aspect ratio.
		/// </summary>
		const double PreviewWidth = 480;

		/// <summary>ストア版のスクリーンセーバー更新コマンドのパス (App.SaverCopy が設定する)。</summary>
		public static string StoreCmd	{get;set;}	= string.Empty;

		readonly string _saverFile;
		readonly bool _dark;
		readonly bool _auto;
		readonly ColorTheme _theme = new ColorTheme();
		readonly PreviewHost _host = new PreviewHost();
		Process _process;

		public PreviewSaver(string saverFile, bool dark, bool auto)
		{
			_saverFile = saverFile;
			_dark = dark;
			_auto = auto;

			Title = "Screen Saver Preview";
			SizeToContent = SizeToContent.WidthAndHeight;
			ResizeMode = ResizeMode.NoResize;
			ShowInTaskbar = false;

			// プレビューの縦横比は主モニターに合わせる (1920x1080 なら 480x270)。
			double ratio = (0 < SystemParameters.PrimaryScreenWidth)
				? SystemParameters.PrimaryScreenHeight / SystemParameters.PrimaryScreenWidth : 9.0 / 16.0;
			// If the primary width reads as zero, a 16:9 ratio is used, giving 480x270.
			var screen = new Border()	{
				Width = PreviewWidth,
				Height = Math.Round(PreviewWidth * ratio),
				Background = Brushes.Black,
				BorderBrush = Brushes.Gray,
				BorderThickness = new Thickness(1),
				Child = _host,
			};
			var close = new Button()	{
				Content = "Close", MinWidth = 80, IsDefault = true, IsCancel = true,
				HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0),
			};
			var panel = new StackPanel()	{	Margin = new Thickness(12)	};
			panel.Children.Add(screen);
			panel.Children.Add(close);
			Content = panel;

			// The host's handle exists only once it sits in a shown window, so the preview starts
			// in Loaded rather than in the constructor.
			Loaded += PreviewSaver_Loaded;
		}

		void PreviewSaver_Loaded(object sender, RoutedEventArgs e)
		{
			_theme.Setup(this, _dark, _auto);
			StartPreview();
		}

		/// <summary>子ウィンドウのハンドルを渡してスクリーンセーバーをプレビューモードで起動する。</summary>
		void StartPreview()
		{
			// Without a handle or a saver file, no process is started and no message is shown.
			if( IntPtr.Zero == _host.Handle || string.IsNullOrEmpty(_saverFile) )	return;
			// 起動された側は子ウィンドウのクライアント領域の大きさで表示するので、先に大きさを合わせる。
			_host.UpdateWindowPos();
			try	{
				// The handle is passed as a decimal number. UseShellExecute is false so the file
				// is started directly and a Process is returned for OnClosed to wait on or kill.
				_process = Process.Start(new ProcessStartInfo(_saverFile)	{
					Arguments = "/p " + _host.Handle.ToInt64(),
					UseShellExecute = false,
				});
			}	catch( Exception ex )	{
				// After a failed start _process stays null, so OnClosed has nothing to end.
				_process = null;
				MsgBox.Show(this, ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			// 子ウィンドウを壊すとプレビュー側も終わる。少し待っても残っていれば終了させる。
			_host.Dispose();
			// The field is cleared so that only the background task holds the process and disposes
			// it.
			var process = _process;
			_process = null;
			if( null != process )	{
				// The up-to-two-second wait runs on a worker thread so closing the window does not
				// block the UI.
				Task.Run(() =>	{
					try	{
						if( ! process.WaitForExit(2000) )	{
							process.Kill();
						}
					}	catch( Exception )	{
						// 既に終わっている。
					}	finally	{
						process.Dispose();
					}
				});
			}
			base.OnClosed(e);
		}

		/// <summary>現在のデスクトップの壁紙ファイル。取得できなければ空文字列。</summary>
		public static string GetWallpaper()
		{
			// The buffer holds MAX_PATH (260) characters, and its capacity is passed as the size.
			var sb = new StringBuilder(MAX_PATH);
			if( ! SystemParametersInfo(SPI_GETDESKWALLPAPER, (uint)sb.Capacity, sb, 0) )	{
				return string.Empty;
			}
			return sb.ToString();
		}

		/// <summary>壁紙を path にし、保存してシステムに通知する。"" なら壁紙なし。</summary>
		public static bool SetWallpaper(string path)
		{
			// A null path is treated as empty. The flags write the setting to the user profile and
			// broadcast the change.
			return SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, path ?? string.Empty, SPIF_UPDATEINIFILE | SPIF_SENDCHANGE);
		}

		/// <summary>プレビューを描かせる子ウィンドウ ("static" クラス)。</summary>
		sealed class PreviewHost : HwndHost
		{
			protected override HandleRef BuildWindowCore(HandleRef hwndParent)
			{
				// The window is created as a 1x1 child at the origin; HwndHost then moves and
				// sizes it to its layout slot. WS_CHILD is what lets it sit inside hwndParent.
				var hwnd = CreateWindowEx(0, "static", string.Empty, (int)(Win32API.WindowStyles.WS_CHILD | Win32API.WindowStyles.WS_VISIBLE | Win32API.WindowStyles.WS_CLIPCHILDREN),
					0, 0, 1, 1, hwndParent.Handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
				if( IntPtr.Zero == hwnd )	{
					// A failed creation throws with the Win32 error code that CreateWindowEx left
					// behind.
					throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
				}
				return new HandleRef(this, hwnd);
			}

			protected override void DestroyWindowCore(HandleRef hwnd)
			{
				DestroyWindow(hwnd.Handle);
			}

			[DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
			static extern IntPtr CreateWindowEx(int exStyle, string className, string windowName, int style,
				int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);
			[DllImport("user32.dll", SetLastError = true)]
			[return: MarshalAs(UnmanagedType.Bool)]
			static extern bool DestroyWindow(IntPtr hwnd);
		}

		/// <summary>
		/// Two overloads: the StringBuilder version receives the wallpaper path, and the string
		/// version sends one.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		static extern bool SystemParametersInfo(uint action, uint param, StringBuilder value, uint winIni);
		[DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		static extern bool SystemParametersInfo(uint action, uint param, string value, uint winIni);
	}
}
