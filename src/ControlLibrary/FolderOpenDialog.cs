/*
 * Shows the Windows Forms folder browser modal to a WPF window, by handing the WPF window's handle
 * over through the small OwnerWindow adapter. SelectedPath is both the starting folder and, only
 * on OK, the result; a cancel leaves it unchanged.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace ControlLibrary
{
	/// <summary>
	/// フォルダー選択ダイアログ (Windows Forms の FolderBrowserDialog を WPF のウィンドウに所有させる)。
	/// </summary>
	public class FolderOpenDialog
	{
		/// <summary>ダイアログに表示する説明。</summary>
		public string Title	{get;set;}	= string.Empty;
		/// <summary>最初に開くフォルダー。OK のときは選ばれたフォルダー。</summary>
		public string SelectedPath	{get;set;}	= string.Empty;

		public FolderResult ShowDialog(Window owner)
		{
			using( var dlg = new System.Windows.Forms.FolderBrowserDialog() )	{
				dlg.Description = Title;
				dlg.SelectedPath = SelectedPath;
				dlg.ShowNewFolderButton = true;
				var result = dlg.ShowDialog(new OwnerWindow(new WindowInteropHelper(owner).Handle));
				// An OK with an empty selection is reported as Cancel, so callers never receive an
				// empty path.
				if( System.Windows.Forms.DialogResult.OK != result || string.IsNullOrEmpty(dlg.SelectedPath) )	{
					return FolderResult.Cancel;
				}
				SelectedPath = dlg.SelectedPath;
				return FolderResult.OK;
			}
		}

		/// <summary>WPF ウィンドウのハンドルを Windows Forms のオーナーとして渡す。</summary>
		sealed class OwnerWindow : System.Windows.Forms.IWin32Window
		{
			public IntPtr Handle	{get;}
			public OwnerWindow(IntPtr handle)	{	Handle = handle;	}
		}
	}
}
