/*
 * Prints a console summary of an EUF, TTE or MELVAVEL file chosen by extension, and given a hex
 * code also draws that glyph as text rows. Exit code 2 means bad usage; 1 means a missing file,
 * unknown type, load error or missing glyph; 0 means success.
 */
using System;
using System.IO;
using TorleVio.Dev.Common;

namespace EudcInfo
{
	/// <summary>
	/// 外字ファイル（EUF / TTE / MELVAVEL）の情報表示：EudcInfo.exe file [code]
	/// </summary>
	static class Program
	{
		static int Main( string[] args )
		{
			if( args.Length < 1 ) {
				Console.WriteLine( "usage: EudcInfo.exe file.EUF|file.TTE|file.MELVAVEL [code]" );
				return 2;
			}
			if( !File.Exists( args[0] ) ) {
				Console.WriteLine( args[0] + ": ファイルがありません。" );
				return 1;
			}
			// 拡張子に合うストリームで開く
			BaseEudcStream stream;
			// The extension is upper-cased, so .euf and .Euf match too.
			switch( Path.GetExtension( args[0] ).ToUpper() ) {
				case ".EUF":		stream = new EufStream( args[0] );		break;
				case ".TTE":		stream = new TteStream( args[0] );		break;
				case ".MELVAVEL":	stream = new MelvavelStream( args[0] );	break;
				default:
					Console.WriteLine( args[0] + ": EUF / TTE / MELVAVEL ではありません。" );
					return 1;
			}
			using( stream ) {
				if( !stream.beSet ) {
					Console.WriteLine( stream.ErrMessage );
					return 1;
				}
				BaseEudcStream.Info info = stream.GetStatus();
				Console.WriteLine( "種類：" + stream.Extension );
				Console.WriteLine( "サイズ：" + stream.BitmapSize );
				Console.WriteLine( "コード：" + stream.StartAddr.ToString( "X4" ) + "～" + stream.EndAddr.ToString( "X4" ) );
				Console.WriteLine( "文字数：" + info.count + " ／ 最終文字コード：" + ( (int)info.lastAddr ).ToString( "X4" ) );
				if( args.Length < 2 ) {
					return 0;
				}
				// 指定コードのビットマップ（１ビット＝１ドット、立っているビットが白）
				char code = (char)Convert.ToInt32( args[1], 16 );
				// MELVAVEL は読み込み先を用意して渡し、EUF / TTE は null で渡す
				byte[] bits = stream is MelvavelStream ? new byte[stream.BitmapSize * stream.BitmapSize / 8] : null;
				int ret = stream.GetBitmapData( code, ref bits );
				// A result of zero or less, or exactly 10, is treated as no glyph for that code.
				if( ret <= 0 || ret == 10 ) {
					Console.WriteLine( args[1].ToUpper() + "：外字がありません。" );
					return 1;
				}
				for( int y = 0; y < stream.BitmapSize; y++ ) {
					char[] row = new char[stream.BitmapSize];
					for( int x = 0; x < stream.BitmapSize; x++ ) {
						// Bits run row by row, most significant bit first: on a 64-dot side, dot
						// (3,2) is index 131, byte 16, mask 0x80 >> 3 = 0x10.
						int dot = y * stream.BitmapSize + x;
						row[x] = ( bits[dot / 8] & ( 0x80 >> ( dot % 8 ) ) ) != 0 ? '.' : '#';
					}
					Console.WriteLine( new string( row ) );
				}
			}
			return 0;
		}
	}
}
