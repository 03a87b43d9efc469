/*
 * Reads command-line switches to pick a start mode (settings dialog, full-screen saver, preview
 * inside a host window, or a normal window), then sets culture, theme, font and colour lists and
 * dispatches on that mode. The mode lives in the static _optionSwitch: SaverParam sets it from the
 * first argument containing a slash, and OnStartup turns None into Window. A per-mode name is
 * passed to CheckCurrent, and the app exits when that check fails. In saver mode, a click, touch,
 * focus loss or large mouse move shuts the app down, but only after a one-second delay has set
 * isReady.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Interop;
using System.Windows.Media;
using System.Runtime.InteropServices;
using ControlLibrary;

namespace SpotlightView
{
	/// <summary>
	/// App.xaml の相互作用ロジック
	/// </summary>
	public partial class App : System.Windows.Application
	{
		/// <summary>
		/// Prefix of every instance name; the suffixes are "App", "Saver", "Config", or the preview
		/// handle plus "App", which CloseWall rebuilds for the desktop handle.
		/// </summary>
		private const string MxKey = "SpotlightView_GALRERO";
		public const string ArgsURL = "spotlightview-args:";
		static CurrentApp _currentApp = new();
		static List<SaverWindow> vScreen = new();
		public static string WorkPath	{get;private set;}	= string.Empty;
		public static List<FontFamily>		FontList	{get;private set;}	= new();
		public static List<ColorData>		ColorList	{get;private set;}	= new();
		public static bool		isWallpaper	{get;private set;}	= false;
		public static bool		isWinMode	{	get {
			return _optionSwitch == StartType.Window;
		}	}
		public static bool		isSaver	{	get {
			return _optionSwitch == StartType.Saver;
		}	}
		public static bool		isPreview	{	get {
			return _optionSwitch == StartType.Preview;
		}	}
		public static bool		StoreApp	{get;private set;}	= false;
		public static bool		DarkMode	{	get;private set;}	= true;
		public static bool		AutoMode	{	get;private set;}	= false;
		public static bool		OutSaver	{	get;private set;}	= false;
		public static HwndSourceParameters	PreviewWnd = new HwndSourceParameters("SpotlightView", 0, 0);
		public static VersionInfo	VerInfo	{	get;private set;	} = new(Assembly.GetExecutingAssembly());
		static StartType _optionSwitch = StartType.None;
		/// <summary>
		/// Called for arguments not otherwise recognised. The first one containing '/' fixes the
		/// mode: the text is cut from that slash, so "x/c:1234" becomes "/c:1234"; /c, /p and /win
		/// pick Config, Preview and Window, and anything else picks Saver and returns without
		/// reading a number. Once a mode is set, the first run of digits becomes option, e.g. "/p
		/// 4567" gives 4567. The only false result is for digits that do not fit in an int.
		/// </summary>
		bool SaverParam(string str, ref nint option)
		{
			if( StartType.None == _optionSwitch )	{
				int n = str.IndexOf("/");
				if(0 <= n)	{
					str = str.Remove(0, n);
					if(str.StartsWith("/c"))	{
						_optionSwitch = StartType.Config;
					}	else if(str.StartsWith("/p"))	{
						_optionSwitch = StartType.Preview;
					}	else if(str.StartsWith("/win"))	{
						_optionSwitch = StartType.Window;
					}	else	{
						_optionSwitch = StartType.Saver;
						return true;
					}
				}
			}
			if( StartType.None != _optionSwitch )	{
				var reg = new System.Text.RegularExpressions.Regex("(?<s>\\d+)",System.Text.RegularExpressions.RegexOptions.Compiled);
				if(reg.Match(str).Success)	{
					if( ! int.TryParse( reg.Match(str).Result("${s}"), out int val ) )
						return false;
					option = val;
					if( StartType.Preview == _optionSwitch )	{
						// In preview mode the value 65552 is replaced by the desktop window
						// handle, and isWallpaper is set.
						if( 65552 == option )	{
							option = Win32API.GetDesktopWindow();
							isWallpaper = true;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Stays None until an argument selects a mode; OnStartup then treats None as Window.
		/// </summary>
		enum StartType	{
			None,
			Config,
			Saver,
			Preview,
			Window,
		}

		// アプリケーション起動時
		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			// Besides the store flag, this yields the folder value that WorkPath is built from,
			// and SaverCopy uses WorkPath as its target.
			StoreApp = Libs.GetStoreLocal( Environment.GetCommandLineArgs()[0], "21568MelvoLia.SpotlightView", out var bspace );
			WorkPath = AssemblyData.GetFilePath( Assembly.GetExecutingAssembly(), bspace );
			string loc = string.Empty;
			nint option = 0;
			int lcid = 0;

			foreach( var str in Libs.ArgumentSplit( e.Args, ArgsURL, out var arg ) )	{
				// Every '-' becomes '/' and the text is lowercased, so "-P 123" is read as "/p
				// 123".
				var p = str.Replace("-","/").ToLower();
				switch(p)	{
					case "/ja":
						loc = "ja-JP";	break;
					case "/en":
						loc = "en-US";	break;
					case "/auto":
						AutoMode = true;
						DarkMode = false;	break;
					case "/dark":
						AutoMode = false;
						DarkMode = true;	break;
					case "/light":
						AutoMode = false;
						DarkMode = false;	break;
					default:
						if( p.StartsWith( "lcid:" ) )	{
							// "lcid:1041" gives 1041; an unparsable value resets lcid to 0, which
							// means no override later.
							if( int.TryParse( p.Substring(5), out lcid ) )	{
								break;
							}	else	{
								lcid = 0;	break;
							}
						}
						if( ! SaverParam( p, ref option ) )	{
							exit();
							return;
						}
						break;
				}
				// Parsing stops at the first argument that selects Saver, so later arguments are
				// ignored.
				if( StartType.Saver == _optionSwitch )	break;
			}
			//カルチャ情報を取得し、値を設定する
			CultureInfo ci = Lang.SetCultureInfo(loc);
			SpotlightView.Properties.Resources.Culture = ci;
			SpotlightView.Properties.Settings.Default.LangCode = ci.LCID;

			// Only when GetGPUMemory returns at least 4.0 do non-primary screens get their own
			// saver window.
			bool sv = 4.0 <= Libs.GetGPUMemory();
			string mutexName = MxKey+"App";
			switch( _optionSwitch )	{
				case StartType.Saver:	mutexName = MxKey+"Saver";	break;
				case StartType.Config:	mutexName = MxKey+"Config";	break;
				// The host handle is part of the name, so previews in different host windows get
				// separate names; with the desktop handle this is the name CloseWall searches for.
				case StartType.Preview:	mutexName = MxKey + option + "App";	break;
			}
			if( ! _currentApp.CheckCurrent( mutexName, "", StartType.Saver != _optionSwitch ) )	{
				exit();
				return;
			}

			//	ダークモード
			ColorTheme.DllHook( DarkMode, AutoMode );
			
			foreach (var item in Libs.GetFontFamilies() )	{
				FontList.Add( item.Value );
			}
			// Every public static property of Colors becomes a named ColorData; Transparent is
			// then removed from the list.
			foreach (var item in typeof(Colors).GetProperties())	{
				ColorList.Add(new ColorData((Color)item.GetValue(null, null), item.Name));
			}
			ColorList.RemoveAll( x => "Transparent" == x.Name );

			// True when the OS major version is below 10.
			OutSaver = (Environment.OSVersion.Version.Major < 10);
			try	{
				SpotlightView.Properties.Settings.Default.LoadSetting();
				// A positive lcid from the command line replaces the LangCode that LoadSetting
				// just loaded.
				if( 0 < lcid )	{
					SpotlightView.Properties.Settings.Default.LangCode = lcid;
				}
				if( StartType.None == _optionSwitch )	{
					_optionSwitch = StartType.Window;
				}
				switch(_optionSwitch)	{
					case StartType.Config:	{
						nint hwnd = IntPtr.Zero;
						// A handle given with Config must be an existing window, and its root
						// ancestor owns the dialog; an invalid handle exits without a dialog, and
						// 0 shows an unowned one.
						if( IntPtr.Zero != option )	{
							if( Win32API.IsWindow( option ) )	{
								hwnd = Win32API.GetAncestor( option, Win32API.GA_ROOT );
							}	else	{
								exit();
								return;
							}
						}
						ShowConfiguration( hwnd );
						exit();
						break;
					}
					case StartType.Saver:	//	-s !!
						// 解像度の変更
						SystemEvents.DisplaySettingsChanged += (s, ex) => exit();
						if( sv )	{
							foreach( var scr in Libs.GetScreenRect() )	{	//	プライマリーを後に処理する。
								// Item2 marks the primary screen.
								if( ! scr.Item2 )	{	// プライマリー以外	
									ShowScreensaver(scr.Item1);
								}
							}
						}
						ShowScreensaver( Libs.GetPrimaryScreenRect() );
						break;
					case StartType.Preview:
						if( ! ShowPreview( option ) )	{
							exit();
							return;
						}
						break;
					case StartType.Window:
						// The returned path is not used here; the call only refreshes the copied
						// screensaver files for store installs.
						SaverCopy();
						MainWindow main = new MainWindow();
						main.Show();
						break;
				}
			}	catch	(Exception)	{
				exit();
			}
		}

		/// <summary>プログラム終了時</summary>
		protected override void OnExit(ExitEventArgs e)
		{
			// Releases the instance handle and the theme hook before the base shutdown runs.
			_currentApp.Close();
			ColorTheme.DllFree();
			base.OnExit(e);
		}

		/// <summary>スクリーンセーバーの画面を更新</summary>
		public static void UpdateScreen(string deviceName)
		{
			// Windows are matched by ScreenName; an unknown device name does nothing.
			SaverWindow sv = vScreen.Find( n => n.ScreenName == deviceName );
			if( null == sv )	{
				return;
			}
			sv.UpdateScreen();
		}
		/// <summary>スクリーンセーバーをコピー</summary>
		public static string SaverCopy()
		{
			string my = Assembly.GetEntryAssembly().Location;
			string mydir = System.IO.Path.GetDirectoryName( my );
			string[] fileNames = { "SpotlightView.scr", "ControlLibrary.dll", @"ja\SpotlightView.resources.dll" };
			try	{
				var dstPath = System.IO.Path.Combine( mydir, fileNames[0] );
				if( StoreApp )	{
					PreviewSaver.StoreCmd = System.IO.Path.Combine(WorkPath, "SaverUpdate.cmd");
					dstPath = System.IO.Path.Combine(WorkPath, fileNames[0]);
					Version current = new();			//	0.0.0.0
					if ( System.IO.File.Exists( dstPath ) )	{	//	DestinationはScreenSaverの存在ファイル名
						current = new( System.Diagnostics.FileVersionInfo.GetVersionInfo( dstPath ).FileVersion );
					}
					Version thisVer = new( System.Diagnostics.FileVersionInfo.GetVersionInfo( my ).FileVersion );
					if( current < thisVer )	{
						System.IO.File.Copy( my, dstPath, true );
						var srcPath = System.IO.Path.Combine( mydir, fileNames[1] );
						var libPath = System.IO.Path.Combine(WorkPath, fileNames[1]);
						System.IO.File.Copy( srcPath, libPath, true );
						string dlldir = System.IO.Path.Combine( WorkPath, "ja" );
						if( ! System.IO.Directory.Exists( dlldir ) )	{
							System.IO.Directory.CreateDirectory( dlldir );
						}
						srcPath = System.IO.Path.Combine( mydir, fileNames[2] );
						libPath = System.IO.Path.Combine(WorkPath, fileNames[2]);
						System.IO.File.Copy( srcPath, libPath, true );
					}
				}
				return dstPath;	//	destPath
			}	catch( Exception)	{	}
			return string.Empty;
		}
		/// <summary>スクリーンセーバー表示</summary>
		/// <param name="scr">表示する画面の位置とサイズ Rect</param>
		private void ShowScreensaver(Rect scr)
		{
			// Each window is borderless and topmost, placed on its monitor's rectangle, and
			// maximised after Show so it fills that monitor.
			SaverWindow screensaver = new SaverWindow();
			screensaver.WindowStyle = WindowStyle.None;
			screensaver.Topmost = true;
			screensaver.Left = scr.Left;
			screensaver.Top = scr.Top;
			screensaver.Width = scr.Width;
			screensaver.Height = scr.Height;
			screensaver.Show();
			screensaver.WindowState = WindowState.Maximized;
			screensaver.Cursor = System.Windows.Input.Cursors.None;
			screensaver.LostFocus += new RoutedEventHandler(screensaver_LostFocus);
			screensaver.MouseMove += new System.Windows.Input.MouseEventHandler(screensaver_MouseMove);
			screensaver.MouseDown += new System.Windows.Input.MouseButtonEventHandler(screensaver_MouseDown);
			screensaver.TouchDown += new EventHandler<System.Windows.Input.TouchEventArgs>(screensaver_TouchDown);
			// isReady becomes true one second later; until then every exit handler ignores input.
			_ = Dispatcher.InvokeAsync(async () => {
				await System.Threading.Tasks.Task.Delay(1000);	//	アニメ表示ができなかったため。
				isReady = true;
				return;
			} );
			vScreen.Add(screensaver);
		}

		/// <summary>
		/// Hosts the saver's grid as a visible child of the given window, sized to its client area,
		/// or 200x100 when GetClientRect fails; returns false if the handle is not a window. The
		/// SaverWindow itself is never shown, and it closes when the HwndSource is disposed.
		/// </summary>
		bool ShowPreview(nint hWnd)
		{
			if( ! Win32API.IsWindow( hWnd ) )	{
				return false;
			}

			Win32API.RECT rc = new();
			var get = Win32API.GetClientRect( hWnd, ref rc);
			PreviewWnd.PositionX = 0;
			PreviewWnd.PositionY = 0;
			PreviewWnd.Width = ( get ) ? rc.Width() : 200;
			PreviewWnd.Height = ( get ) ? rc.Height() : 100;
			PreviewWnd.ParentWindow = hWnd;
			PreviewWnd.WindowStyle = (int)(Win32API.WindowStyles.WS_VISIBLE | Win32API.WindowStyles.WS_CHILD | Win32API.WindowStyles.WS_CLIPCHILDREN);

			SaverWindow pre = new SaverWindow();
			pre.Left = PreviewWnd.PositionX;
			pre.Top = PreviewWnd.PositionY;
			pre.Width = PreviewWnd.Width;
			pre.Height = PreviewWnd.Height;

			HwndSource hsource = new HwndSource(PreviewWnd);
			hsource.Disposed += (s, e) => pre.Close();
			hsource.RootVisual = pre.myGrid;
			return true;
		}

		/// <summary>設定ダイアログを表示する</summary>
		private void ShowConfiguration(nint hWnd)
		{
			SettingDlg setting = new(string.Empty);
			setting.Topmost = true;
			WindowInteropHelper wih = new WindowInteropHelper(setting);
			// Setting the owner through the interop helper lets a native handle, possibly zero,
			// own the WPF dialog; ShowDialog blocks until it closes.
			wih.Owner = hWnd;
			setting.ShowDialog();
		}

		/// <summary>
		/// A single flag shared by every saver window, since the handlers are members of the
		/// application.
		/// </summary>
		private bool isReady = false;
		/// <summary>終了する</summary>
		void exit()
		{
			System.Windows.Application.Current?.Shutdown();
		}
		/// <summary>
		/// Sends WM_CLOSE to the main window of the instance registered under the desktop-handle
		/// preview name, and does nothing when no such instance is found.
		/// </summary>
		public static void CloseWall()
		{
			var hwnd = Win32API.GetDesktopWindow();
			var p = _currentApp.SearchCurrent( MxKey + hwnd + "App");
			if( null == p )	{
				return;
			}
			Win32API.SendMessage(p.MainWindowHandle, (uint)Win32API.WindowMessages.WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
		}

		private void screensaver_LostFocus(object sender, RoutedEventArgs e)
		{
			if(isReady == true)	{
				exit();
			}
		}

		private void screensaver_MouseDown(object sender,
				System.Windows.Input.MouseButtonEventArgs e)
		{
			// Mouse events promoted from stylus or touch input carry a StylusDevice and are
			// skipped; touch is handled by TouchDown.
			if( null != e.StylusDevice )	return;
			if(isReady == true)	{
				exit();
			}
		}
		private void screensaver_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
		{
			if(isReady == true)	{
				exit();
			}
		}

		/// <summary>
		/// 最後にマウスが移動した位置を保存するためのPoint構造体型の値。
		/// マウスの移動距離が20ピクセル以下の場合はスクリーンセーバーを
		/// 終了しないようにするためのもの。
		/// </summary>
		private System.Windows.Point? lastMousePosition = null;
		/// <summary>
		/// The first move only records a position, and every later move is compared with that same
		/// first point, not with the previous one. The saver exits once the pointer is more than 20
		/// units away on either axis, e.g. from (100,100) to (121,100). Window mode never exits
		/// here.
		/// </summary>
		private void screensaver_MouseMove(object sender,
				System.Windows.Input.MouseEventArgs e)
		{
			if( null != e.StylusDevice )	return;
			System.Windows.Point now = e.MouseDevice.GetPosition(null);
			if (lastMousePosition != null)
			{
				if(!isWinMode )	{
					//最後にマウスが移動した座標と20ピクセルより離れているか
					if (20 < Math.Abs(lastMousePosition.Value.X - now.X) ||
						20 < Math.Abs(lastMousePosition.Value.Y - now.Y))
					{
						if(isReady == true)	{
							exit();
						}
					}
				}
			}
			else	{
				lastMousePosition = now;
			}
		}

		/// <summary>
		/// For ja-JP, a year adds the year and 年 before the month-day-weekday pattern; other
		/// cultures get the full weekday, month name and day, with the year appended only when
		/// requested. Without a year, a space is left at the start (ja-JP) or at the end (other
		/// cultures).
		/// </summary>
		public static string DisplayDate( DateTime date, CultureInfo ci,  bool year )
		{
			string yyyy = year ? "yyyy" : string.Empty;
			if( ci.Name.Equals( "ja-jp", StringComparison.OrdinalIgnoreCase ) )	{
				if( year )	yyyy += "年";
				return date.ToString( yyyy + " M月d日(ddd)", ci );
			}
			return date.ToString( "dddd, MMMM d " + yyyy, ci );
		}

		/// <summary>
		/// Fills the shared VerInfo with title, link (chosen by StoreApp), icon and theme flags,
		/// then shows the about dialog for the given owner handle.
		/// </summary>
		public static void AboutDlg( nint hwnd,bool dark )
		{
			string url = StoreApp ? "https://blog.example/article/SpotlightView.html"
				: "https://download.example/soft/SpotlightView.html";
			VerInfo.Title = SpotlightView.Properties.Resources.T_APPNAME + " Version " + VerInfo.VersionStr;
			VerInfo.VectorUrl = url;
			VerInfo.Copyright = "Copyright 2020-2025.";
			VerInfo.IconImage = new System.Windows.Media.Imaging.BitmapImage( new Uri( @"pack://application:,,,/Resources/Spotlight.ico" ) );
			VerInfo.DarkMode = dark;
			VerInfo.AutoMode = AutoMode;
			var dlg = new AboutDialog( VerInfo );
			dlg.Show3( hwnd, null );
		}
	}
}
