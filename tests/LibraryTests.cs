/*
 * Unit tests for the shared library's streams and bitmap helpers. MelvavelStreamTests creates a
 * management file and checks its byte layout, then round-trips records and their flag values.
 * BmpUtilTests checks how bits map to pixels and how colour bitmaps turn monochrome.
 * TTFStreamTests parses the text form of glyph path items and builds a GraphicsPath from a
 * DataTable of them.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using TorleVio.Dev.Common;
using Xunit;

public class MelvavelStreamTests : IDisposable
{
	/// <summary>
	/// A fresh path per test; File.Delete in Dispose does nothing if the file was never created.
	/// </summary>
	readonly string m_path = Path.Combine( Path.GetTempPath(), "lib-" + Guid.NewGuid() + ".MELVAVEL" );

	public void Dispose()
	{
		File.Delete( m_path );
	}

	[Fact]
	public void NewFileHasOneEmptyRecordPerCode()
	{
		// Opening with false creates the file: a header string, the bitmap size as a little-endian
		// 16-bit value, then one record per code.
		using( MelvavelStream s = new MelvavelStream( m_path, 64, false ) ) Assert.True( s.beSet );
		byte[] all = File.ReadAllBytes( m_path );
		int head = "MELVAVEL bitmap data.".Length;
		// 6400 codes, E000 through F8FF, each record being 2 flag bytes plus 512 bitmap bytes,
		// since 64x64 pixels at one bit each is 512 bytes.
		Assert.Equal( head + 2 + 6400 * ( 512 + 2 ), all.Length );
		Assert.Equal( "MELVAVEL bitmap data.", System.Text.Encoding.ASCII.GetString( all, 0, head ) );
		Assert.Equal( 64, all[head] + ( all[head + 1] << 8 ) );
		// Offset of the record for F8FF, code index 6399; its first flag byte is cons_NoUpdate,
		// its second cons_Invalid, and its last bitmap byte 0xFF.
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
			// GetBitmapData returns the record's flag value: 11 right after a write, 10 when the
			// data is all 0xFF, and 1 once the update flag is cleared.
			Assert.True( s.SetBitmapData( '\uE002', ref glyph ) );
			Assert.True( s.SetBitmapData( '\uE003', ref blank ) );
			Assert.Equal( 11, s.GetBitmapData( '\uE002', ref back ) );
			Assert.Equal( glyph, back );
			Assert.Equal( 10, s.GetBitmapData( '\uE003', ref back ) );
			Assert.True( s.AllClearUpdateFlg() );
			Assert.Equal( 1, s.GetBitmapData( '\uE002', ref back ) );
			Assert.True( s.SetUpdateFlg( '\uE002', true ) );
			Assert.Equal( 11, s.GetBitmapData( '\uE002', ref back ) );
			// Only E002 is counted, because E003 holds a blank bitmap.
			BaseEudcStream.Info info = s.GetStatus();
			Assert.Equal( 1, info.count );
			Assert.Equal( '\uE002', info.lastAddr );

			// A whole record is 514 bytes, the two flag bytes then the bitmap; saving it before
			// Delete and writing it back with SetRecord restores both the flag and the glyph.
			byte[] record = new byte[514];
			Assert.True( s.GetRecord( '\uE002', ref record ) );
			Assert.True( s.Delete( '\uE002' ) );
			Assert.Equal( 10, s.GetBitmapData( '\uE002', ref back ) );
			Assert.Equal( blank, back );
			Assert.True( s.SetRecord( '\uE002', ref record ) );
			Assert.Equal( 11, s.GetBitmapData( '\uE002', ref back ) );
			Assert.Equal( glyph, back );

			// refusals: a bitmap of another size, a code outside E000-F8FF
			byte[] small = new byte[8];
			// An 8-byte bitmap is refused with an error message, and the stored record keeps its
			// flag 11.
			Assert.False( s.SetBitmapData( '\uE002', ref small ) );
			Assert.Contains( "管理ビットマップサイズと書き込むサイズが異なります", s.ErrMessage );
			Assert.Equal( 11, s.GetBitmapData( '\uE002', ref back ) );
			Assert.False( s.SetUpdateFlg( 'A', true ) );
			Assert.False( s.ValidCode( 'A' ) );
		}
		// Overwriting the file with other text makes the reading constructor fail its header
		// check: beSet is false and reads return -1.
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
		// All bits start set; SetPixel with false clears one of them.
		byte[] bits = new byte[16 * 16 / 8];
		for( int i = 0; i < bits.Length; i++ ) bits[i] = 0xFF;
		BmpUtil.SetPixel( 3, 1, ref bits, false );		// 8 bytes a row: fits 64-wide glyphs only
		// Row 1 begins at byte 8, and x 3 is the fourth bit from the top, so 0xFF becomes 0xEF.
		Assert.Equal( 0xEF, bits[8] );
		bits = new byte[32];
		for( int i = 0; i < bits.Length; i++ ) bits[i] = 0xFF;
		bits[2] = 0x7F;		// row 1, x 0 is dark
		Bitmap mono = null;
		// For a 16-wide glyph each row is two bytes, so byte 2 starts row 1 and its high bit is x
		// 0; the cleared bit there becomes the dark pixel.
		BmpUtil.TransformToMono( 16, ref bits, ref mono );
		Assert.Equal( PixelFormat.Format1bppIndexed, mono.PixelFormat );
		Assert.True( mono.GetPixel( 0, 1 ).GetBrightness() < 0.5 );
		Assert.True( mono.GetPixel( 1, 1 ).GetBrightness() > 0.5 );
		Assert.True( mono.GetPixel( 0, 0 ).GetBrightness() > 0.5 );

		// a colour bitmap: brighter than BW_BRIGHTNESS is white; the first dark pixel, column first
		Bitmap colour = new Bitmap( 8, 8 );
		using( Graphics g = Graphics.FromImage( colour ) ) g.Clear( Color.White );
		// Grey 100 turns black; Get1StXY returns (5,2) rather than (6,0) because column 5 is
		// scanned before column 6.
		colour.SetPixel( 5, 2, Color.FromArgb( 100, 100, 100 ) );
		colour.SetPixel( 6, 0, Color.Black );
		BmpUtil.TransformToMono( colour, ref mono );
		Assert.True( mono.GetPixel( 5, 2 ).GetBrightness() < 0.5 );
		Assert.Equal( new Point( 5, 2 ), BmpUtil.Get1StXY( mono ) );
		Assert.Equal( new Point( 0, 0 ), BmpUtil.Get1StXY( new Bitmap( 4, 4 ) ) );
	}
}

public class TTFStreamTests
{
	[Fact]
	public void PathsAreReadFromTheirText()
	{
		// A path item's text is a mode letter, a colon, then the C1, C2 and P points; B gives
		// BEZIER.
		TTFStream.PATH_DATA item = new TTFStream.PATH_DATA( TTFStream.PATH_DATA.MODE.START, new PointF( 0, 0 ) );
		TTFStream.allotGlyphPath( "B:C1{X=1,Y=2}C2{X=3.5,Y=-4}P{X=5,Y=6}", ref item );
		Assert.Equal( TTFStream.PATH_DATA.MODE.BEZIER, item.mode );
		Assert.Equal( new PointF( 3.5f, -4 ), item.C2 );
		Assert.Equal( new PointF( 5, 6 ), item.P );
		// makeGlyphPath writes the text that allotGlyphPath reads, so a LINE item survives the
		// round trip.
		TTFStream.allotGlyphPath( TTFStream.makeGlyphPath( new TTFStream.PATH_DATA( TTFStream.PATH_DATA.MODE.LINE, new PointF( 7, 8 ) ) ), ref item );
		Assert.Equal( TTFStream.PATH_DATA.MODE.LINE, item.mode );
		Assert.Equal( new PointF( 7, 8 ), item.P );
		// An unknown mode letter throws a plain Exception.
		Assert.Throws<Exception>( () => TTFStream.allotGlyphPath( "X:C1{X=1,Y=2}", ref item ) );

		PointF min = new PointF(), max = new PointF();
		SizeF size = new SizeF();
		// allotGlyphAllHead reads min, max and the size; allotGlyphHead throws on the same form
		// with a 1 by 1 size.
		TTFStream.allotGlyphAllHead( "min{X=-1,Y=0}max{X=1000,Y=900}mjbox{Width=1024,Height=1000}", ref min, ref max, ref size );
		Assert.Equal( new SizeF( 1024, 1000 ), size );
		Assert.Throws<Exception>( () => TTFStream.allotGlyphHead( "min{X=-1,Y=0}max{X=1000,Y=900}mjbox{Width=1,Height=1}", ref min, ref max, ref size ) );

		// rows before the glyph header are passed over; each S starts a figure
		System.Data.DataTable dt = new System.Data.DataTable();
		// Row (0,0) is the glyph header that gives min, max and the offset.
		dt.Columns.Add( "seq1" );
		dt.Columns.Add( "seq2" );
		dt.Columns.Add( "params" );
		dt.Rows.Add( 1, 0, "L:C1{X=0,Y=0}C2{X=0,Y=0}P{X=9,Y=9}" );
		dt.Rows.Add( 0, 0, "min{X=0,Y=0}max{X=10,Y=10}off{Width=2,Height=3}" );
		dt.Rows.Add( 1, 1, "S:C1{X=0,Y=0}C2{X=0,Y=0}P{X=0,Y=0}" );
		dt.Rows.Add( 1, 2, "L:C1{X=0,Y=0}C2{X=0,Y=0}P{X=10,Y=0}" );
		dt.Rows.Add( 2, 1, "S:C1{X=0,Y=0}C2{X=0,Y=0}P{X=0,Y=5}" );
		dt.Rows.Add( 2, 2, "B:C1{X=1,Y=6}C2{X=2,Y=7}P{X=3,Y=8}" );
		SizeF offset = new SizeF();
		System.Drawing.Drawing2D.GraphicsPath path = TTFStream.MakeGlyphPath( ref dt, ref min, ref max, ref offset );
		Assert.Equal( new SizeF( 2, 3 ), offset );
		// Six points: a start and one line point for the first figure, then a start and three
		// Bézier points for the second; the L row before the header adds none.
		Assert.Equal( 6, path.PointCount );
		Assert.DoesNotContain( new PointF( 9, 9 ), path.PathPoints );
		// Without the header row no path is built, and null comes back.
		dt.Rows.RemoveAt( 1 );
		Assert.Null( TTFStream.MakeGlyphPath( ref dt, ref min, ref max, ref offset ) );
	}
}
