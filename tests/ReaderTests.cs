/*
 * Tests the EUF and TTE readers. EudcInfo.exe runs under mono as a child process and its standard
 * output is compared line by line. EufStream is opened on EUF files built by the Eudc helper, and
 * TteStream on copies of a test font patched byte by byte. Each test instance works in its own
 * temporary folder, which Dispose deletes.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using TorleVio.Dev.Common;
using Xunit;

public class ReaderTests : IDisposable
{
	readonly string m_dir = Path.Combine( Path.GetTempPath(), "rd-" + Guid.NewGuid() );

	public ReaderTests()
	{
		Directory.CreateDirectory( m_dir );
	}

	public void Dispose()
	{
		Directory.Delete( m_dir, true );
	}

	[Fact]
	public void TheExamplePrintsAFile()
	{
		Eudc.MakeEuf( m_dir + "/a.EUF", 0xE000, 0xE00F, Eudc.Glyph( '\uE000', 0xF0, 16 ), Eudc.Glyph( '\uE003', 0x00, 16 ) );
		// Each 0xF0 byte prints as four dots then four # signs, because set bits are light and
		// clear bits dark.
		Process p = Process.Start( new ProcessStartInfo( "mono", "EudcInfo.exe " + m_dir + "/a.EUF E000" ) { UseShellExecute = false, RedirectStandardOutput = true } );
		string[] lines = p.StandardOutput.ReadToEnd().Split( '\n' );
		p.WaitForExit();
		// E000 and E003 make up the count of 2, with E003 as the last code.
		Assert.Equal( new[] { "種類：EUF", "サイズ：16", "コード：E000～E00F", "文字数：2 ／ 最終文字コード：E003", "....####....####" }, new ArraySegment<string>( lines, 0, 5 ) );
		// Four header lines, sixteen glyph rows and the empty string after the final newline make
		// 21.
		Assert.Equal( 21, lines.Length );
		// a missing file: one line naming it
		p = Process.Start( new ProcessStartInfo( "mono", "EudcInfo.exe " + m_dir + "/missing.TTE" ) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } );
		// Standard output and standard error are joined, so the check holds whichever stream
		// carries the line; the exit code is 1.
		Assert.Equal( m_dir + "/missing.TTE: ファイルがありません。\n", p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd() );
		p.WaitForExit();
		Assert.Equal( 1, p.ExitCode );
	}

	[Fact]
	public void EufStreamReadsItsLayout()
	{
		string path = m_dir + "/a.EUF";
		// BitmapSize shows the default glyph is 64 wide; E004 is made 32 wide.
		Eudc.MakeEuf( path, 0xE000, 0xE00F, Eudc.Glyph( '\uE001', 0x0F ), Eudc.Glyph( '\uE002', 0xFF ), Eudc.Glyph( '\uE004', 0x00, 32 ) );
		using( EufStream s = new EufStream( path ) ) {
			Assert.True( s.beSet );
			Assert.Equal( 64, s.BitmapSize );
			Assert.Equal( 0xE00F, s.EndAddr );
			byte[] b = null;
			Assert.Equal( 64, s.GetBitmapData( '\uE001', ref b ) );
			Assert.Equal( EditorTests.Glyph( 0x0F ), b );
			b = null;
			// A code inside the range with no glyph returns 0 and is not valid; a code past
			// EndAddr returns -1.
			Assert.Equal( 0, s.GetBitmapData( '\uE000', ref b ) );
			Assert.False( s.ValidCode( '\uE000' ) );
			b = null;
			Assert.Equal( -1, s.GetBitmapData( '\uE010', ref b ) );
			// a glyph of another size is refused
			b = null;
			Assert.Equal( -1, s.GetBitmapData( '\uE004', ref b ) );
			Assert.Contains( "ビットマップサイズが一定ではありません。（X=32 OLD=64）", s.ErrMessage );
			// the blank glyph at E002 is counted out
			BaseEudcStream.Info info = s.GetStatus();
			Assert.Equal( 1, info.count );
			Assert.Equal( '\uE001', info.lastAddr );
			Bitmap bmp = null;
			Assert.Equal( 64, s.GetBitmap( '\uE001', ref bmp ) );
			// 0x0F leaves the first four pixels of each row dark and the next four light.
			Assert.True( bmp.GetPixel( 0, 0 ).GetBrightness() < 0.5 );
			Assert.True( bmp.GetPixel( 4, 0 ).GetBrightness() > 0.5 );
		}
		// The reader requires the range to start at E000.
		Eudc.MakeEuf( path, 0xE001, 0xE00F, Eudc.Glyph( '\uE001' ) );
		using( EufStream s = new EufStream( path ) ) {
			Assert.False( s.beSet );
			Assert.Contains( "外字の開始アドレスが E000 ではありません。 Start Addr[e001]", s.ErrMessage );
		}
		File.WriteAllText( path, "Windows EUDC Editor Bitmap File (Uni-cod)" );
		using( EufStream s = new EufStream( path ) ) Assert.Equal( "ファイルはEUFファイルではありません。", s.ErrMessage );
	}

	/// <summary>
	/// Copies the test font to iPath, first writing iBytes into table iTable. The table directory
	/// starts at byte 12, numTables is at bytes 4-5, and each entry is 16 bytes whose bytes 8-11
	/// hold the big-endian table offset. A negative iAt writes over the entry's length field at
	/// entry offset 12. Returns the ErrMessage of a TteStream opened on the result.
	/// </summary>
	static string Tte( string iPath, string iTable, int iAt, params byte[] iBytes )
	{
		byte[] font = File.ReadAllBytes( Path.Combine( Gui.Bin, "../tests/data/test.tte" ) );
		for( int i = 12; i < 12 + 16 * ( font[4] * 256 + font[5] ); i += 16 ) {
			if( System.Text.Encoding.ASCII.GetString( font, i, 4 ) == iTable ) {
				int at = iAt < 0 ? i + 12 : ( font[i + 8] << 24 | font[i + 9] << 16 | font[i + 10] << 8 | font[i + 11] ) + iAt;
				iBytes.CopyTo( font, at );
			}
		}
		File.WriteAllBytes( iPath, font );
		using( TteStream s = new TteStream( iPath ) ) return s.ErrMessage;
	}

	[Fact]
	public void TteStreamReadsItsCmapAndLoca()
	{
		string path = m_dir + "/a.TTE";
		// No table is named none, so the font is copied unchanged and opens without error.
		Assert.Equal( "", Tte( path, "none", 0 ) );
		using( TteStream s = new TteStream( path ) ) {
			Assert.True( s.beSet );
			Assert.Equal( 0xE000, s.StartAddr );
			Assert.Equal( 0xE002, s.EndAddr );
			BaseEudcStream.Info info = s.GetStatus();
			Assert.Equal( 2, info.count );
			Assert.Equal( '\uE002', info.lastAddr );
			Assert.True( s.ValidCode( '\uE000' ) );
			// E001 lies inside the range but has no glyph, so it is invalid and returns 0 with b
			// left null.
			Assert.False( s.ValidCode( '\uE001' ) );
			byte[] b = null;
			Assert.Equal( 0, s.GetBitmapData( '\uE001', ref b ) );
			Assert.Null( b );
			Assert.Equal( -1, s.GetBitmapData( '\uE003', ref b ) );
			// drawn through GDI+ (under Mono, libgdiplus draws no glyph of a private font's family)
			Assert.Equal( 64, s.GetBitmapData( '\uE000', ref b ) );
			Assert.Equal( 512, b.Length );
		}
		// Zeroing the platform ID at cmap offset 4, then the encoding ID at offset 6, gives a
		// distinct message for each.
		Assert.Equal( "cmapプラットフォームIDが Microsoft（3）ではありません。", Tte( path, "cmap", 4, 0, 0 ) );
		Assert.Equal( "cmapエンコーディングIDが Unicode BMP only（1）ではありません。", Tte( path, "cmap", 6, 0, 0 ) );
		Assert.Equal( "cmapで管理している外字コードが異常です。", Tte( path, "cmap", 20 + 20, 0xE0, 0x01 ) );
		// Setting loca's length to 4 leaves room for two entries against the three codes in cmap.
		Assert.Equal( "locaで管理している外字件数がcmapより少ないです。\ncmap=3件  loca=2件", Tte( path, "loca", -1, 0, 0, 0, 4 ) );
		// An EUF written over the path has none of the four tables.
		Eudc.MakeEuf( path, 0xE000, 0xE00F );
		using( TteStream s = new TteStream( path ) ) Assert.Equal( "cmap／head／loca／glyf のタグ情報が読み込めません。", s.ErrMessage );
	}
}
