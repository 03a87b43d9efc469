/*
 * Keeps the application to a single instance with a named mutex. CheckCurrent either wins the
 * mutex and writes this process's ID to a temp file, or loses it. On losing, it can bring the
 * holder's window forward, found through SearchCurrent reading that file, and show a message.
 * Close deletes the file and releases the mutex. The Mutex class requires the release to happen on
 * the thread that acquired it, so Close must run on the same thread as CheckCurrent.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace ControlLibrary
{
	/// <summary>
	/// 名前付きミューテックスで起動を一つに限る。持ち主のプロセス ID は一時フォルダーの
	/// "名前.pid" に置き、SearchCurrent がそれを探す。
	/// </summary>
	public class CurrentApp
	{
		Mutex	_mutex;
		string	_pidFile = string.Empty;

		/// <summary>
		/// 名前を取れたら true。他が持っていれば false で、activate ならその窓を前に出し、
		/// message が空でなければ表示する。
		/// </summary>
		public bool CheckCurrent(string name, string message, bool activate)
		{
			// initiallyOwned is true, so when created is true this thread already holds the mutex;
			// when it is false, the mutex belongs to another instance.
			var mutex = new Mutex( true, name, out bool created );
			if( ! created )	{
				mutex.Dispose();
				if( activate )	{
					var p = SearchCurrent( name );
					if( null != p && IntPtr.Zero != p.MainWindowHandle )	{
						ShowWindow( p.MainWindowHandle, SW_RESTORE );
						SetForegroundWindow( p.MainWindowHandle );
					}
				}
				if( ! string.IsNullOrEmpty( message ) )	{
					MessageBox( IntPtr.Zero, message, AppDomain.CurrentDomain.FriendlyName, 0 );
				}
				return false;
			}
			_mutex = mutex;
			_pidFile = PidFile( name );
			try	{
				// A failed write is ignored; another instance's SearchCurrent then finds no file
				// and returns null.
				File.WriteAllText( _pidFile, Process.GetCurrentProcess().Id.ToString() );
			}	catch	{	}
			return true;
		}
		/// <summary>
		/// name を持っている実行中のプロセス。無ければ null。
		/// </summary>
		public Process SearchCurrent(string name)
		{
			try	{
				// If the mutex no longer exists, a stale pid file from an exited holder is not
				// read. A missing file, a bad number or an exited process ends up in the catch and
				// also gives null.
				if( ! Mutex.TryOpenExisting( name, out var m ) )	{
					return null;
				}
				m.Dispose();
				return Process.GetProcessById( int.Parse( File.ReadAllText( PidFile( name ) ) ) );
			}	catch	{	}
			return null;
		}
		public void Close()
		{
			// Calling Close after a failed CheckCurrent, or a second time, does nothing.
			if( null == _mutex )	return;
			try	{
				File.Delete( _pidFile );
			}	catch	{	}
			_mutex.ReleaseMutex();
			_mutex.Dispose();
			_mutex = null;
		}

		static string PidFile(string name)
		{
			return Path.Combine( Path.GetTempPath(), name + ".pid" );
		}

		const int SW_RESTORE = 9;
		[DllImport("user32.dll")]
		static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
		[DllImport("user32.dll")]
		static extern bool SetForegroundWindow(IntPtr hWnd);
		[DllImport("user32.dll", CharSet=CharSet.Unicode)]
		static extern int MessageBox(IntPtr hWnd, string text, string caption, uint type);
	}
}
