/*
 * Converts glyph images between GDI+ bitmaps and packed 1-bit data, one bit per pixel, most
 * significant bit first. The TransformToMono overloads create a Format1bppIndexed bitmap, lock it
 * and set each pixel through SetIndexedPixel. SetPixel packs into a plain byte array instead, and
 * Get1StXY finds the first dark pixel.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace TorleVio.Dev.Common
{
	//---> 　ビットマップ加工
	//--->　byte配列からBmpなどへの変換
	public class BmpUtil
	{
		//---> 高速化への変換
		public static unsafe void SetIndexedPixel( int x, int y, BitmapData bmd, bool pixel )
		{
			// Writes straight into locked memory, so bmd must come from LockBits on a 1bpp bitmap
			// that is still locked. Example: x=10 gives byte y*Stride+1 and mask 0x80>>2 = 0x20.
			byte*	scan0 = (byte*)bmd.Scan0.ToPointer();
			
			int index = y * bmd.Stride + (x >> 3);
			byte p = (byte)( 0x80 >> ( x & 0x7 ) );
			if( pixel )
			{
				scan0[index] |= p;
			}
			else
			{
				scan0[index] &= (byte)( p ^ 0xff );
			}
		}

		//---> Bitmapデータを形成１ビット＝白黒で表現出来る形に変形
		public static void TransformToMono( Bitmap bmp, ref Bitmap monoBmp )
		{
			if( monoBmp != null )
			{
				monoBmp.Dispose();
			}
			// The caller's previous bitmap is disposed and replaced by this new one.
			monoBmp = new Bitmap( bmp.Width, bmp.Height, PixelFormat.Format1bppIndexed );

			BitmapData	monoImage = monoBmp.LockBits( new Rectangle( 0, 0, monoBmp.Width, monoBmp.Height ), ImageLockMode.ReadWrite, PixelFormat.Format1bppIndexed );
			for( int x = 0 ; x < bmp.Width ; x++ )
			{
				for( int y = 0 ; y < bmp.Height ; y++ )
				{
					// Pixels brighter than the threshold set the bit, and all others clear it.
					if( bmp.GetPixel( x, y ).GetBrightness() > Def.BW_BRIGHTNESS )
					{
						SetIndexedPixel( x, y, monoImage, true );
					}
					else
					{
						SetIndexedPixel( x, y, monoImage, false );
					}
				}
			}
			monoBmp.UnlockBits( monoImage );
		}
		
		//---> byte配列データを形成１ビット＝白黒で表現出来る形に変形
		public static void TransformToMono( int iBitmapSize, ref byte[] bmpData, ref Bitmap monoBmp )
		{
			if( monoBmp != null )
			{
				monoBmp.Dispose();
			}
			monoBmp = new Bitmap( iBitmapSize, iBitmapSize, PixelFormat.Format1bppIndexed );

			BitmapData	monoImage = monoBmp.LockBits( new Rectangle( 0, 0, monoBmp.Width, monoBmp.Height ), ImageLockMode.ReadWrite, PixelFormat.Format1bppIndexed );

			int		cnt = 0;
			int		dp = 0, rsdu = 0;
			byte	cp;
			for( int y = 0 ; y < iBitmapSize ; y++ )
			{
				for( int x = 0 ; x < iBitmapSize ; x++ )
				{
					// Bits are read as one stream with no row padding. Example: size 24, x=3, y=1
					// gives cnt 27, byte 3, mask 0x10.
					dp = cnt / 8;
					rsdu = cnt % 8;
					cp = (byte)( 0x80 >> rsdu );
					if( ( bmpData[dp] & cp ) !=0 )
					{
						SetIndexedPixel( x, y, monoImage, true );
					}
					else
					{
						SetIndexedPixel( x, y, monoImage, false );
					}
					cnt++;
				}
			}
			monoBmp.UnlockBits( monoImage );
		}

		//---> 最初の黒点を探す
		public static Point Get1StXY( Bitmap bmp )
		{
			int		x = 0, y = 0;
			bool	b = false;
			// Scans column by column, so the result is the leftmost dark pixel, topmost in its
			// column, and (0,0) when there is none.
			for( int i = 0 ; i < bmp.Width ; i++ )
			{
				for( int j = 0 ; j < bmp.Height ; j++ )
				{
					if( bmp.GetPixel( i, j ).GetBrightness() <= 0.5 )
					{
						x = i;
						y = j;
						b = true;
						break;
					}
				}
				if( b )
				{
					break;
				}
			}
			
			return new Point( x, y );
		}
		
		//---> 1bitのpixelを形成
		public static void SetPixel( int x, int y, ref byte[] oBitmapData, bool pixel )
		{
			// Rows are always 8 bytes (64 pixels) apart, whatever the image width.
			int index = y * 8 + ( x >> 3 );
			byte p = (byte)( 0x80 >> ( x & 0x7 ) );
			if( pixel )
			{
				oBitmapData[index] |= p;
			}
			else
			{
				oBitmapData[index] &= (byte)( p ^ 0xff );
			}
		}
		//---> -----
	}
}
