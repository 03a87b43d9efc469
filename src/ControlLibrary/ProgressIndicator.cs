/*
 * Shows a small loading box, a progress bar over an optional line of text, centred over whatever
 * it is layered on. Changes to IsRunning and IsIndeterminate both call UpdateState, which sets the
 * control's visibility and the bar's animation. LoadingText goes straight to the text block. The
 * constructor builds the visual tree once and then runs UpdateState so the default values take
 * effect.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace ControlLibrary
{
	/// <summary>
	/// 読み込み中の表示。リストの上に重ねて中央に小さく表示し、IsRunning が false の間は畳んで
	/// (Collapsed) 下のリストを覆わない。
	/// </summary>
	public class ProgressIndicator : UserControl
	{
		/// <summary>
		/// Defaults to false, so a new indicator starts collapsed.
		/// </summary>
		public static readonly DependencyProperty IsRunningProperty = DependencyProperty.Register(
			nameof(IsRunning), typeof(bool), typeof(ProgressIndicator),
			new PropertyMetadata(false, (d, e) => ((ProgressIndicator)d).UpdateState()));
		public static readonly DependencyProperty IsIndeterminateProperty = DependencyProperty.Register(
			nameof(IsIndeterminate), typeof(bool), typeof(ProgressIndicator),
			new PropertyMetadata(true, (d, e) => ((ProgressIndicator)d).UpdateState()));
		/// <summary>
		/// A null value is shown as empty text.
		/// </summary>
		public static readonly DependencyProperty LoadingTextProperty = DependencyProperty.Register(
			nameof(LoadingText), typeof(string), typeof(ProgressIndicator),
			new PropertyMetadata(string.Empty, (d, e) => ((ProgressIndicator)d)._text.Text = e.NewValue as string ?? string.Empty));

		/// <summary>true の間だけ表示し、バーを動かす。</summary>
		public bool IsRunning	{
			get	{	return (bool)GetValue(IsRunningProperty);	}
			set	{	SetValue(IsRunningProperty, value);	}
		}
		/// <summary>バーを不確定 (流れる) 表示にする。</summary>
		public bool IsIndeterminate	{
			get	{	return (bool)GetValue(IsIndeterminateProperty);	}
			set	{	SetValue(IsIndeterminateProperty, value);	}
		}
		/// <summary>バーの下に表示する文字列 ("25%" など)。</summary>
		public string LoadingText	{
			get	{	return (string)GetValue(LoadingTextProperty);	}
			set	{	SetValue(LoadingTextProperty, value);	}
		}

		readonly ProgressBar _bar = new ProgressBar()	{
			Width = 160, Height = 12, Minimum = 0, Maximum = 100,
		};
		readonly TextBlock _text = new TextBlock()	{
			HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 6, 0, 0),
		};

		public ProgressIndicator()
		{
			HorizontalAlignment = HorizontalAlignment.Center;
			VerticalAlignment = VerticalAlignment.Center;
			// Lets clicks and mouse moves reach the controls beneath it while it is shown.
			IsHitTestVisible = false;

			// The background binding looks for the nearest Window ancestor, so the box has no
			// background until the control sits inside a window.
			var border = new Border()	{
				Padding = new Thickness(16, 12, 16, 12),
				CornerRadius = new CornerRadius(4),
				BorderThickness = new Thickness(1),
				BorderBrush = Brushes.Gray,
				Child = new StackPanel()	{	Children = { _bar, _text }	},
			};
			// 背景はウィンドウの背景 (ColorTheme が設定する) に合わせ、文字色はウィンドウから継承する。
			border.SetBinding(Border.BackgroundProperty, new Binding(nameof(Window.Background))	{
				RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Window), 1),
			});
			Content = border;
			// Property callbacks do not run for default values, so this call is what collapses a
			// new indicator.
			UpdateState();
		}

		void UpdateState()
		{
			Visibility = IsRunning ? Visibility.Visible : Visibility.Collapsed;
			// 止まっている間はアニメーションも止める。
			_bar.IsIndeterminate = IsRunning && IsIndeterminate;
		}
	}
}
