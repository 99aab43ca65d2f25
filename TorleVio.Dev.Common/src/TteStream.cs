/*
 * Reads a TTE font file laid out as TrueType tables and renders its glyphs as square bitmaps.
 * InitialSetting parses the table directory and the cmap, head and loca tables to build m_GlyfTbl.
 * It then loads the file into a PrivateFontCollection and only after that sets m_beSet. ValidCode,
 * GetBitmap and GetBitmapData refuse to work until m_beSet is true. GetBitmap draws one code with
 * GDI+, and GetBitmapData packs that drawing into bytes through BmpUtil.SetPixel.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;

namespace TorleVio.Dev.Common
{
	public class TteStream : BaseEudcStream
	{
		//---> member argument
		private Int64[]	m_GlyfTbl = null;
		private PrivateFontCollection m_pfc = null;
		//---> -----
		
		//---> override property
		public override string	Extension
		{
			get { return "TTE"; }
		}
		public override int	BitmapSize
		{
			get { return Def.DEFAULT_BITMAPSIZE; }
		}
		//---> -----

		//---> constructor
		public TteStream( string path )
			: base( path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite )
		{
		}
		//---> -----
		
		
		
		//---> override method
		protected override void InitialSetting()
		{
			// On each failure below, only m_ErrMessage is set and m_beSet stays false, so the
			// stream cannot be used.
			if( this.CanRead == false || this.CanSeek == false )
			{
				m_ErrMessage = "ファイルを読み込めません。";
				return;
			}			

			Encoding	tagenc = Encoding.GetEncoding( "Shift_JIS" );
			String		tag = "";
			byte[]		bWork = new byte[8];
			
			byte[]		bTagName = new byte[4];
			int			cmapOfs, glyfOfs, locaOfs, headOfs;
			int			locaSize, glyfSize;

			// Offset 4 of the TrueType header holds the table count. The 16-byte directory records
			// start at 12 and hold tag, checksum (skipped), offset and length.
			this.Seek( 4, SeekOrigin.Begin );
			this.Read( bWork, 0, 2 );
			int tagcnt = Byte2Int( bWork, 2 );
			this.Seek( 12, SeekOrigin.Begin );
			cmapOfs = glyfOfs = locaOfs = headOfs = -1;
			glyfSize = locaSize = 0;
			for( int i = 0 ; i < tagcnt ; i++ )
			{
				this.Read( bTagName, 0, 4 );
				tag = tagenc.GetString( bTagName ).ToLower();
				this.Seek( 4, SeekOrigin.Current );
				this.Read( bWork, 0, 4 );
				if( tag == "cmap" )
				{
					cmapOfs = Byte2Int( bWork, 4 );
				}
				else if( tag == "glyf" )
				{
					glyfOfs = Byte2Int( bWork, 4 );
				}
				else if( tag == "loca" )
				{
					locaOfs = Byte2Int( bWork, 4 );
				}
				else if( tag == "head" )
				{
					headOfs = Byte2Int( bWork, 4 );
				}	
				this.Read( bWork, 0, 4 );
				if( tag == "loca" )
				{
					locaSize = Byte2Int( bWork, 4 );
				}
				else if( tag == "glyf" )
				{
					glyfSize = Byte2Int( bWork, 4 );
				}
			}

			//---> get encoding info ( cmap )
			if( cmapOfs < 0 || glyfOfs < 0 || locaOfs < 0 || headOfs < 0 )
			{
				m_ErrMessage = "cmap／head／loca／glyf のタグ情報が読み込めません。";
				return;
			}
			// Skips the cmap version and record count and checks only the first encoding record.
			// That record must be platform 3, encoding 1, and point to a format 4 subtable.
			this.Seek( cmapOfs + 4, SeekOrigin.Begin );
			this.Read( bWork, 0, 2 ); tagcnt = Byte2Int( bWork, 2 );
			if( tagcnt != 3 )
			{
				m_ErrMessage = "cmapプラットフォームIDが Microsoft（3）ではありません。";
				return;
			}
			this.Read( bWork, 0, 2 ); tagcnt = Byte2Int( bWork, 2 );
			if( tagcnt != 1 )
			{
				m_ErrMessage = "cmapエンコーディングIDが Unicode BMP only（1）ではありません。";
				return;
			}
			this.Read( bWork, 0, 4 ); tagcnt = Byte2Int( bWork, 4 );
			this.Seek( cmapOfs + tagcnt, SeekOrigin.Begin );
			this.Read( bWork, 0, 2 ); tagcnt = Byte2Int( bWork, 2 );
			if( tagcnt != 4 )
			{
				m_ErrMessage = "cmapフォーマットが４ではありません。";
				return;
			}
			// Skips length, language, segCountX2, searchRange, entrySelector and rangeShift to
			// reach the first end code. The next 4-byte skip passes one more end code and the
			// reserved pad, so the start code read pairs with the first end code when there are
			// two segments.
			this.Seek( 12, SeekOrigin.Current );
			this.Read( bWork, 0, 2 ); m_EndAddr = (char)Byte2Int( bWork, 2 );
			this.Seek( 4, SeekOrigin.Current );
			this.Read( bWork, 0, 2 ); m_StartAddr = (char)Byte2Int( bWork, 2 );
			// The range must begin exactly at Def.GAIJI_START_ADDR and not be reversed, and
			// MapSize must be 1 to 6400.
			if( m_StartAddr != Def.GAIJI_START_ADDR	|| m_StartAddr > m_EndAddr )
			{
				m_ErrMessage = "cmapで管理している外字コードが異常です。";
				return;
			}
			if( MapSize > 6400 || MapSize <= 0 )
			{
				m_ErrMessage = "cmapで管理している外字件数が異常です。\n" + MapSize.ToString() + "件";
				return;
			}
			//---> -----

			//---> 管理対象外字Loca情報を取得する
			this.Seek( headOfs + 50, SeekOrigin.Begin );
			// Offset 50 of head holds indexToLocFormat. A value of 0 means 2-byte loca entries
			// (unitbyte 2), and 1 means 4-byte entries (unitbyte 4).
			this.Read( bWork, 0, 2 );
			int indexToLocFormat = (ushort)Byte2Int( bWork, 2 );
			int unitbyte = 2 * ( indexToLocFormat + 1 );
			int locaSizeManaged = locaSize / unitbyte;
			if( MapSize > locaSizeManaged )
			{
				m_ErrMessage = "locaで管理している外字件数がcmapより少ないです。\ncmap=" + MapSize.ToString() + "件  loca=" + locaSizeManaged.ToString() + "件";
				return;
			}
			// m_GlyfTbl gets one entry per code from m_StartAddr: the absolute file position of
			// its glyph, or 0 when the code has no glyph.
			m_GlyfTbl = new Int64[MapSize];
			// Starts at the second-to-last loca entry, since the last one only marks the end of
			// glyf. It walks back so the last MapSize glyphs map to the codes, and lGlyfBase holds
			// the following glyph's offset, starting at the glyf length.
			Int64	lLocaOfs = locaOfs + ( locaSizeManaged - 2 ) * unitbyte;
			Int64	lGlyfBase = glyfSize;
			for( int i = MapSize - 1 ; i >= 0 ; i-- )
			{
				this.Seek( lLocaOfs, SeekOrigin.Begin );
				this.Read( bWork, 0, unitbyte );
				m_GlyfTbl[i] = Byte2Int( bWork, unitbyte );
				// 2-byte loca entries hold the offset divided by 2
				if( indexToLocFormat == 0 ) m_GlyfTbl[i] *= 2;
				// A glyph whose offset equals the next glyph's offset has zero length and is
				// marked 0. Example: with glyf length 1000 and offsets 600, 800, 800, the last 800
				// differs from 1000 and is kept. The earlier 800 equals it and becomes 0, and 600
				// is kept.
				if( lGlyfBase == m_GlyfTbl[i] )
				{
					m_GlyfTbl[i] = 0;
				}
				else
				{
					lGlyfBase = m_GlyfTbl[i];
				}
				if( m_GlyfTbl[i] != 0 )
				{
					// Nonzero entries become absolute file positions.
					m_GlyfTbl[i] += glyfOfs;
				}
				lLocaOfs -= unitbyte;
			}
			//---> -----
			
			m_pfc = new PrivateFontCollection();
			// Glyphs are drawn from this font collection by GDI+, not decoded from glyf.
			m_pfc.AddFontFile( this.Name );
			m_beSet = true;

			return;
		}
		
		public override bool ValidCode( char iUnicode )
		{
			//---> まずは準備完了状態か確認
			if( m_beSet == false || m_GlyfTbl == null )
			{
				return false;
			}
			//---> -----
			
			//---> check EndCodeSegments
			if( iUnicode < m_StartAddr || iUnicode > m_EndAddr )
			{
				return false;
			}
			//---> -----
			
			return ( m_GlyfTbl[iUnicode - m_StartAddr] > 0 );
		}
		
		public override int GetBitmapData( char iUnicode, ref byte[] oBitmapData )
		{
			//---> まずは準備完了状態か確認
			if( m_beSet == false || m_GlyfTbl == null )
			{
				return -1;
			}
			//---> -----
			
			//---> check EndCodeSegments
			if( iUnicode < m_StartAddr || iUnicode > m_EndAddr )
			{
				return -1;
			}
			//---> -----
			
			//---> 引数チェック
			if( oBitmapData != null )
			{
				// The caller must pass null, since this method allocates the array.
				throw new Exception( "oBitmapData値は null で呼び出すこと！！" );
			}
			//---> -----
			
			Bitmap	drawBmp = null;
			// Returns -1 when the stream is not ready or the code is out of range, and BitmapSize
			// after a drawing. Every other case returns 0, including GetBitmap failing to create
			// the font.
			int iRtn = GetBitmap( iUnicode, ref drawBmp );
			
			//---> バイナリに変換
			if( iRtn > 0 )
			{
				// The buffer holds BitmapSize²/8 bytes, e.g. 512 for 64, and bright pixels set
				// their bit.
				int iDataSize = BitmapSize * BitmapSize / 8;
				oBitmapData = new byte[iDataSize];
				for( int y = 0 ; y < BitmapSize ; y++ )
				{
					for( int x = 0 ; x < BitmapSize ; x++ )
					{
						if( drawBmp.GetPixel( x, y ).GetBrightness() > Def.BW_BRIGHTNESS )
						{
							BmpUtil.SetPixel( x, y, ref oBitmapData, true );
						}
						else
						{
							BmpUtil.SetPixel( x, y, ref oBitmapData, false );
						}
					}
				}
			}
			//---> -----
			
			//---> 作画リソース解放
			if( drawBmp != null )
			{
				drawBmp.Dispose();
			}
			//---> -----
			
			// 作画した場合は取得成功。作画出来てない場合は無効文字
			return ( iRtn > 0 ? BitmapSize : 0 );
		}
		
		public override int GetBitmap( char iUnicode, ref Bitmap ioBitmap )
		{
			//---> まずは準備完了状態か確認
			if( m_beSet == false || m_GlyfTbl == null )
			{
				return -1;
			}
			//---> -----
			
			//---> 定義範囲内であることを確認
			if( iUnicode < m_StartAddr || iUnicode > m_EndAddr )
			{
				return -1;
			}
			//---> -----
			
			//---> この文字は無効か？
			if( ValidCode( iUnicode ) == false )
			{
				return 0;
			}
			//---> -----
			
			// 外字の描画
			byte[]		bUnicode = new byte[2]{ (byte)(iUnicode % 256), (byte)(iUnicode / 256) };
			// The two bytes form little-endian UTF-16, so this yields the one-character string for
			// iUnicode.
			string		srcString = Encoding.Unicode.GetString( bUnicode );

			Font		usefont = null;
			// Only the first font family in the collection is used.
			foreach( FontFamily family in m_pfc.Families )
			{
				usefont = new Font( family, BitmapSize, GraphicsUnit.Pixel );
				break;
			}
			if( usefont == null )
			{
				m_ErrMessage = "外字作画フォントが作成できません。";
				return -1;
			}

			// The glyph is drawn centered, black on white, on a canvas twice BitmapSize wide and
			// high with an em size of BitmapSize pixels. A BitmapSize square starting at
			// Def.TTE_DRAW_CLIP_POINT is then cut out.
			Bitmap		fullBmp = new Bitmap( BitmapSize * 2, BitmapSize * 2 );
			Graphics	g = Graphics.FromImage( fullBmp );
			RectangleF	rectFull = new Rectangle( 0, 0, fullBmp.Width, fullBmp.Height );
			g.FillRectangle( Brushes.White, rectFull );
			StringFormat	format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;
			g.DrawString( srcString, usefont, Brushes.Black, rectFull, format );
			format.Dispose();
			usefont.Dispose();
			g.Dispose();
			
			Rectangle		useRect = new Rectangle( Def.TTE_DRAW_CLIP_POINT, new Size( BitmapSize, BitmapSize ) );
			// A bitmap passed in is disposed and replaced by the new crop, which the caller then
			// owns.
			if( ioBitmap != null )
			{
				ioBitmap.Dispose();
			}
			ioBitmap = fullBmp.Clone( useRect, fullBmp.PixelFormat );
			fullBmp.Dispose();
			
			// 1 means drawn, 0 means a code in range with no glyph, and -1 means not ready, out of
			// range or no font.
			return 1;
		}
		
		public override BaseEudcStream.Info GetStatus()
		{
			// Throws when InitialSetting has not built the table.
			if( m_GlyfTbl == null )
			{
				throw new Exception( "m_GlyfTblがまだ作成されてない！！" );
			}
			
			char	firstCode = m_StartAddr;
			int		validCount = 0;
			
			for( char i = m_StartAddr ; i <= m_EndAddr ; i++ )
			{
				Int64	glyfPos = m_GlyfTbl[i - m_StartAddr];
				if( glyfPos != 0 )
				{
					// firstCode is overwritten on every match, so it ends as the highest code with
					// a glyph, or m_StartAddr when there is none.
					firstCode = i;
					validCount++;
				}
			}
			
			return new BaseEudcStream.Info( firstCode, validCount );
		}
		//---> -----

		//---> override Dispose
		protected override void Dispose( bool disposing )
		{
			// Base resources are released first, and nulling the fields makes a second call skip
			// them.
			base.Dispose( disposing );
			
			//---> Managed resources.
			if( m_GlyfTbl != null )
			{
				m_GlyfTbl = null;
			}
			if( m_pfc != null )
			{
				m_pfc.Dispose();
				m_pfc = null;
			}
			//---> -----
		}
	}
}
