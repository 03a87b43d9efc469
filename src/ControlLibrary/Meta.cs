/*
 * Rasterises a metafile through GDI+ onto a bitmap scaled by rate (e.g. 800x600 at 0.5 gives
 * 400x300), then converts it to an ImageSource.
 */
using System;
using System.Windows.Media;

namespace ControlLibrary
{
	internal class Meta
	{
		public static ImageSource Convert(string path, double rate = 1.0)
		{
			using( var mf = System.Drawing.Image.FromFile( path ) )
			using( var img = new System.Drawing.Bitmap( (int)(mf.Size.Width*rate), (int)(mf.Size.Height*rate) ) )
			using( var g = System.Drawing.Graphics.FromImage( img ) )	{
				g.DrawImage( mf, 0, 0, (int)(mf.Size.Width*rate), (int)(mf.Size.Height*rate) );
				return ImageConv.ToImageSource( img );
			}
		}
	}
}
