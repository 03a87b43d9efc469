/*
 * A small button that draws an X from two diagonals of a unit square, stretched to the button's
 * size less a margin of 3. The stroke is bound to the button's Foreground, and the button is not
 * focusable, so clicking it does not take keyboard focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ControlLibrary
{
	/// <summary>
	/// ×印を描いた小さなボタン (最近使ったフォルダーの削除ボタン)。
	/// </summary>
	public class CrossButton : Button
	{
		public CrossButton()
		{
			Padding = new Thickness(0);
			Focusable = false;
			var cross = new Path()	{
				Data = Geometry.Parse("M0,0 L1,1 M0,1 L1,0"),
				Stretch = Stretch.Fill,
				StrokeThickness = 1.5,
				Margin = new Thickness(3),
				StrokeStartLineCap = PenLineCap.Round,
				StrokeEndLineCap = PenLineCap.Round,
			};
			// ×の色はボタンの文字色に従う。
			cross.SetBinding(Shape.StrokeProperty, new Binding(nameof(Foreground)) { Source = this });
			Content = cross;
		}
	}
}
