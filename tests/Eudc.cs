using System;
using System.IO;

/// <summary>Test data: EUF files laid out as EufStream reads them.</summary>
public static class Eudc
{
	public const int TABLE = 128;

	/// <summary>An EUF mapping iStart..iEnd, with a glyph of side size filled with fill for each (code, size, fill).</summary>
	public static void MakeEuf( string iPath, int iStart, int iEnd, params Tuple<char, int, byte>[] iGlyphs )
	{
		using( BinaryWriter w = new BinaryWriter( File.Create( iPath ) ) ) {
			w.Write( System.Text.Encoding.ASCII.GetBytes( "Windows EUDC Editor Bitmap File (Uni-code)" ) );
			w.Seek( 98, SeekOrigin.Begin );
			w.Write( TABLE );
			w.Seek( TABLE - 6, SeekOrigin.Begin );
			w.Write( (ushort)iStart );
			w.Write( (ushort)iEnd );
			long glyph = 14 + 4 * ( iEnd - iStart + 1 );
			foreach( Tuple<char, int, byte> g in iGlyphs ) {
				w.Seek( TABLE + 14 + 4 * ( g.Item1 - iStart ), SeekOrigin.Begin );
				w.Write( (int)glyph );
				w.Seek( TABLE + (int)glyph, SeekOrigin.Begin );
				w.Write( 0 );
				w.Write( (ushort)g.Item2 );
				w.Write( (ushort)g.Item2 );
				for( int i = 0; i < g.Item2 * g.Item2 / 8; i++ ) w.Write( g.Item3 );
				glyph += 8 + g.Item2 * g.Item2 / 8;
			}
		}
	}

	public static Tuple<char, int, byte> Glyph( char iCode, byte iFill = 0x00, int iSize = 64 )
	{
		return Tuple.Create( iCode, iSize, iFill );
	}
}
