using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;

namespace ControlLibrary
{
	/// <summary>
	/// バージョン情報ダイアログ。VersionInfo のアイコン、Title、Copyright、VectorUrl (ブラウザーで
	/// 開くリンク) を、VersionInfo のダーク/ライト/自動の配色で表示する。
	/// </summary>
	public class AboutDialog : Window
	{
		readonly VersionInfo _info;
		readonly ColorTheme _theme = new ColorTheme();
		Hyperlink _link;

		public AboutDialog(VersionInfo info)
		{
			// A null info throws here, before any of its properties are read.
			_info = info ?? throw new ArgumentNullException(nameof(info));
			Title = info.Title;
			SizeToContent = SizeToContent.WidthAndHeight;
			ResizeMode = ResizeMode.NoResize;
			ShowInTaskbar = false;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;
			if( null != info.IconImage )	{
				Icon = info.IconImage;
			}

			var text = new StackPanel()	{	VerticalAlignment = VerticalAlignment.Center	};
			text.Children.Add(new TextBlock()	{
				Text = info.Title, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 4),
			});
			text.Children.Add(new TextBlock()	{	Text = info.Copyright, Margin = new Thickness(0, 0, 0, 4)	});
			// With no URL, _link stays null and no link row is added; the Loaded handler checks
			// for that null.
			if( ! string.IsNullOrEmpty(info.VectorUrl) )	{
				_link = new Hyperlink(new Run(info.VectorUrl))	{	ToolTip = info.VectorUrl	};
				_link.Click += Link_Click;
				text.Children.Add(new TextBlock(_link));
			}

			var top = new StackPanel()	{	Orientation = Orientation.Horizontal	};
			top.Children.Add(new Image()	{
				Source = info.IconImage, Width = 48, Height = 48,
				Margin = new Thickness(0, 0, 16, 0), VerticalAlignment = VerticalAlignment.Top,
			});
			top.Children.Add(text);

			var ok = new Button()	{
				Content = "OK", MinWidth = 80, IsDefault = true, IsCancel = true,
				HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 16, 0, 0),
			};
			// IsCancel のボタンは押されると (Enter/Esc でも) モーダルのダイアログを閉じる。

			var panel = new StackPanel()	{	Margin = new Thickness(16)	};
			panel.Children.Add(top);
			panel.Children.Add(ok);
			Content = panel;

			// Setup runs here rather than in the constructor because, before the window is shown,
			// it has no handle and Setup would skip the title bar. The link colour must be set
			// after Setup because it reads the DarkMode that Setup has just stored.
			Loaded += (s, e) =>	{
				_theme.Setup(this, _info.DarkMode, _info.AutoMode);
				if( null != _link )	{
					// 既定のリンク色は暗い背景では読みにくい。
					_link.Foreground = _theme.DarkMode ? Brushes.LightSkyBlue : Brushes.Blue;
				}
			};
		}

		/// <summary>
		/// owner (ウィンドウハンドル) を親にしてモーダル表示する。second は使わない
		/// (呼び出し側は null を渡す)。
		/// </summary>
		public void Show3(nint owner, object second)
		{
			// This lets a plain window handle, not only a WPF Window, own the dialog, so
			// CenterOwner and modality follow it. It has to be set before ShowDialog.
			new WindowInteropHelper(this).Owner = owner;
			ShowDialog();
		}

		void Link_Click(object sender, RoutedEventArgs e)
		{
			try	{
				// UseShellExecute lets the URL go to the system's default handler rather than
				// being run as a program.
				Process.Start(new ProcessStartInfo(_info.VectorUrl)	{	UseShellExecute = true	});
			}	catch( Exception ex )	{
				MsgBox.Show(this, ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
	}
}
