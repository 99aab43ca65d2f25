using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using TorleVio.Dev.Common;
using Xunit;

public class MelvavelStreamTests : IDisposable
{
	readonly string m_path = Path.Combine( Path.GetTempPath(), "lib-" + Guid.NewGuid() + ".MELVAVEL" );

	public void Dispose()
	{
		File.Delete( m_path );
	}

	[Fact]
	public void NewFileHasOneEmptyRecordPerCode()
	{
		using( MelvavelStream s = new MelvavelStream( m_path, 64, false ) ) Assert.True( s.beSet );
		byte[] all = File.ReadAllBytes( m_path );
		int head = "MELVAVEL bitmap data.".Length;
		Assert.Equal( head + 2 + 6400 * ( 512 + 2 ), all.Length );
		Assert.Equal( "MELVAVEL bitmap data.", System.Text.Encoding.ASCII.GetString( all, 0, head ) );
		Assert.Equal( 64, all[head] + ( all[head + 1] << 8 ) );
		int last = head + 2 + 6399 * 514;
		Assert.Equal( new byte[] { MelvavelStream.cons_NoUpdate, MelvavelStream.cons_Invalid, 0xFF }, new[] { all[last], all[last + 1], all[last + 513] } );

		using( MelvavelStream s = new MelvavelStream( m_path ) ) {
			Assert.Equal( 64, s.BitmapSize );
			Assert.Equal( 0, s.GetStatus().count );
			Assert.Equal( 0xE000, s.StartAddr );
			Assert.Equal( 0xF8FF, s.EndAddr );
		}
	}

	[Fact]
	public void RecordsKeepTheirFlags()
	{
		EditorTests.MakeFile( m_path );
		using( MelvavelStream s = new MelvavelStream( m_path, 64, true ) ) {
			byte[] glyph = EditorTests.Glyph( 0x0F ), blank = EditorTests.Glyph( 0xFF ), back = new byte[512];
			Assert.True( s.SetBitmapData( '\uE002', ref glyph ) );
			Assert.True( s.SetBitmapData( '\uE003', ref blank ) );
			Assert.Equal( 11, s.GetBitmapData( '\uE002', ref back ) );
			Assert.Equal( glyph, back );
			Assert.Equal( 10, s.GetBitmapData( '\uE003', ref back ) );
			Assert.True( s.AllClearUpdateFlg() );
			Assert.Equal( 1, s.GetBitmapData( '\uE002', ref back ) );
			Assert.True( s.SetUpdateFlg( '\uE002', true ) );
			Assert.Equal( 11, s.GetBitmapData( '\uE002', ref back ) );
			BaseEudcStream.Info info = s.GetStatus();
			Assert.Equal( 1, info.count );
			Assert.Equal( '\uE002', info.lastAddr );

			byte[] record = new byte[514];
			Assert.True( s.GetRecode( '\uE002', ref record ) );
			Assert.True( s.Delete( '\uE002' ) );
			Assert.Equal( 10, s.GetBitmapData( '\uE002', ref back ) );
			Assert.Equal( blank, back );
			Assert.True( s.SetRecode( '\uE002', ref record ) );
			Assert.Equal( 11, s.GetBitmapData( '\uE002', ref back ) );
			Assert.Equal( glyph, back );

			// refusals: a bitmap of another size, a code outside E000-F8FF
			byte[] small = new byte[8];
			Assert.False( s.SetBitmapData( '\uE002', ref small ) );
			Assert.Contains( "管理ビットマップサイズと書き込むサイズが異なります", s.ErrMessage );
			Assert.Equal( 11, s.GetBitmapData( '\uE002', ref back ) );
			Assert.False( s.SetUpdateFlg( 'A', true ) );
			Assert.False( s.ValidCode( 'A' ) );
		}
		File.WriteAllText( m_path, "not a management file at all" );
		using( MelvavelStream s = new MelvavelStream( m_path ) ) {
			Assert.False( s.beSet );
			Assert.Equal( "ファイルは外字管理ファイルではありません。", s.ErrMessage );
			byte[] back = new byte[512];
			Assert.Equal( -1, s.GetBitmapData( '\uE000', ref back ) );
		}
	}
}

public class BmpUtilTests
{
	[Fact]
	public void BitsBecomePixelsRowByRowHighBitFirst()
	{
		byte[] bits = new byte[16 * 16 / 8];
		for( int i = 0; i < bits.Length; i++ ) bits[i] = 0xFF;
		BmpUtil.SetPixel( 3, 1, ref bits, false );		// 8 bytes a row: fits 64-wide glyphs only
		Assert.Equal( 0xEF, bits[8] );
		bits = new byte[32];
		for( int i = 0; i < bits.Length; i++ ) bits[i] = 0xFF;
		bits[2] = 0x7F;		// row 1, x 0 is dark
		Bitmap mono = null;
		BmpUtil.TransformToMono( 16, ref bits, ref mono );
		Assert.Equal( PixelFormat.Format1bppIndexed, mono.PixelFormat );
		Assert.True( mono.GetPixel( 0, 1 ).GetBrightness() < 0.5 );
		Assert.True( mono.GetPixel( 1, 1 ).GetBrightness() > 0.5 );
		Assert.True( mono.GetPixel( 0, 0 ).GetBrightness() > 0.5 );

		// a colour bitmap: brighter than BW_BRIGHTNESS is white; the first dark pixel, column first
		Bitmap colour = new Bitmap( 8, 8 );
		using( Graphics g = Graphics.FromImage( colour ) ) g.Clear( Color.White );
		colour.SetPixel( 5, 2, Color.FromArgb( 100, 100, 100 ) );
		colour.SetPixel( 6, 0, Color.Black );
		BmpUtil.TransformToMono( colour, ref mono );
		Assert.True( mono.GetPixel( 5, 2 ).GetBrightness() < 0.5 );
		Assert.Equal( new Point( 5, 2 ), BmpUtil.Get1StXY( mono ) );
		Assert.Equal( new Point( 0, 0 ), BmpUtil.Get1StXY( new Bitmap( 4, 4 ) ) );
	}
}
