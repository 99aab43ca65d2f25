/*
 * Tests the generator form end to end. Each fact builds a management file and an EUF in a fresh
 * temporary folder, then runs FormEudcGenerator on them through Run, which pumps messages until
 * the form disposes itself. It then checks the EUF glyphs, the management records and the
 * message-box texts that Gui collected. The constructor calls CenterTests.Link with the folder's
 * EUDC.TTE and sets the program's registration flag the way its startup reads it. Dispose waits
 * for any eudcedit process to end before removing the folder.
 */
using System;
using System.IO;
using System.Windows.Forms;
using EudcGenerator;
using TorleVio.Dev.Common;
using Xunit;

public class GeneratorTests : IDisposable
{
	/// <summary>
	/// Each test instance gets its own folder, named with a new GUID, so facts never share files;
	/// Dispose deletes it recursively.
	/// </summary>
	readonly string m_dir = Path.Combine( Path.GetTempPath(), "gen-" + Guid.NewGuid() );
	readonly string m_melvavel;
	FormEudcGenerator m_form;

	public GeneratorTests()
	{
		Directory.CreateDirectory( m_dir );
		m_melvavel = m_dir + "/t.MELVAVEL";
		CenterTests.Link( m_dir + "/EUDC.TTE" );
		// unregistered, as Program.Main reads the licence: the trial limit E000-E01D applies
		typeof( FormEudcGenerator ).Assembly.GetType( "EudcGenerator.Program" ).GetField( "isReg" ).SetValue( null, Def.isLicense( new Def( Gui.Bin ).GetISBN() ) );
	}

	public void Dispose()
	{
		// Waits up to five seconds for eudcedit processes to exit before the folder is deleted;
		// the result of the wait is not checked.
		Gui.Pump( () => Gui.Running( "eudcedit" ).Count == 0, 5000 );
		Directory.Delete( m_dir, true );
	}

	/// <summary>
	/// Gui.Reset runs first, so Boxes holds only this run's message boxes. The call blocks until
	/// the form disposes itself, and the test fails if that takes more than a minute.
	/// </summary>
	void Run( string iPath, Action<Label> iWatch = null )
	{
		Gui.Reset();
		m_form = new FormEudcGenerator( iPath );
		m_form.Show();
		// a timer ticks inside the generator's own DoEvents, while it walks the codes
		Timer watch = new Timer { Interval = 5 };
		// The status label is read by field name on every tick; with no watcher the timer still
		// ticks and does nothing.
		watch.Tick += delegate { if( iWatch != null ) iWatch( (Label)Gui.Field( m_form, "labelStatus" ) ); };
		watch.Start();
		Assert.True( Gui.Pump( () => m_form.IsDisposed, 60000 ) );
		watch.Dispose();
	}

	/// <summary>
	/// Reads one glyph back from the folder's EUDC.EUF; b goes in as null and comes back filled by
	/// GetBitmapData.
	/// </summary>
	byte[] EufGlyph( char iCode )
	{
		using( EufStream euf = new EufStream( m_dir + "/EUDC.EUF" ) ) {
			byte[] b = null;
			euf.GetBitmapData( iCode, ref b );
			return b;
		}
	}

	[Fact]
	public void WritesTheDeletedGlyphsThenVerifies()
	{
		// E000, E001, E003 and E020 get records, and the last three are then deleted; only E001
		// and E003 lie inside the thirty-code trial range.
		EditorTests.MakeFile( m_melvavel, '\uE000', '\uE001', '\uE003', '\uE020' );
		using( MelvavelStream s = new MelvavelStream( m_melvavel, 64, true ) ) {
			s.Delete( '\uE001' );
			s.Delete( '\uE003' );
			s.Delete( '\uE020' );		// past the trial limit
		}
		// The EUF holds all five codes, so each deletion has a glyph to overwrite, and E002 exists
		// only here.
		Eudc.MakeEuf( m_dir + "/EUDC.EUF", 0xE000, 0xE03F, Eudc.Glyph( '\uE000' ), Eudc.Glyph( '\uE001' ), Eudc.Glyph( '\uE002' ), Eudc.Glyph( '\uE003' ), Eudc.Glyph( '\uE020' ) );
		Run( m_melvavel );

		// Deleted codes in range are written as the all-0xFF bitmap a deleted record holds, while
		// E020, past the limit, keeps its 0x00 glyph.
		Assert.Equal( EditorTests.Glyph( 0xFF ), EufGlyph( '\uE001' ) );
		Assert.Equal( EditorTests.Glyph( 0xFF ), EufGlyph( '\uE003' ) );
		Assert.Equal( EditorTests.Glyph( 0x00 ), EufGlyph( '\uE020' ) );
		// A written record's flag drops to 0, the untouched E000 keeps 1, and the skipped E020
		// keeps 10.
		Assert.Equal( 0, EditorTests.Record( m_melvavel, '\uE001' ) );
		Assert.Equal( 1, EditorTests.Record( m_melvavel, '\uE000' ) );
		// E002 is in the EUF but not in the management file: it stays different and flagged
		Assert.Equal( 10, EditorTests.Record( m_melvavel, '\uE002' ) );
		Assert.Equal( 10, EditorTests.Record( m_melvavel, '\uE020' ) );
		// Two boxes: the trial-mode notice first, then the summary of two glyphs made and one
		// mismatch found by verification.
		Assert.Equal( 2, Gui.Boxes.Count );
		Assert.StartsWith( "試用モードのため先頭から３０件のみ処理しました。", Gui.Boxes[0] );
		Assert.StartsWith( "2 件の外字作成が完了しました。\n照合の結果1 件の不整合があります。", Gui.Boxes[1] );
	}

	[Fact]
	public void ANewGlyphGoesThroughTheClipboard()
	{
		// A record given real bitmap data is not a deletion, so the generator takes the clipboard
		// path; the box names the code in lower-case hex.
		EditorTests.MakeFile( m_melvavel );
		using( MelvavelStream s = new MelvavelStream( m_melvavel, 64, true ) ) {
			byte[] b = EditorTests.Glyph( 0x0F );
			s.SetBitmapData( '\uE002', ref b );
		}
		Eudc.MakeEuf( m_dir + "/EUDC.EUF", 0xE000, 0xE03F, Eudc.Glyph( '\uE000' ) );
		Run( m_melvavel );
		// Mono's clipboard takes no image (PLAN.md), so the run stops at that step
		Assert.StartsWith( "クリップボードへのコピーに失敗しました。\n外字コード：e002", Gui.Boxes[0] );
	}

	[Fact]
	public void StopsBetweenCodes()
	{
		EditorTests.MakeFile( m_melvavel );
		using( MelvavelStream s = new MelvavelStream( m_melvavel, 64, true ) ) {
			// Deletes all thirty codes of the trial range, E000 through E01D, so the run is still
			// walking codes when Stop is clicked.
			for( char c = '\uE000'; c <= '\uE01D'; c++ ) s.Delete( c );
		}
		Eudc.MakeEuf( m_dir + "/EUDC.EUF", 0xE000, 0xE03F, Eudc.Glyph( '\uE000' ), Eudc.Glyph( '\uE01D' ) );
		// Stop is clicked once the status shows E005; the generator may pass a few more codes
		// before it checks, so the box may report from 5 to 9.
		Run( m_melvavel, status => { if( status.Text == "外字：E005" ) Gui.Click( m_form, "buttonStop_Click" ); } );
		Assert.Matches( "^[5-9] 件で外字作成は中断しました。", Gui.Boxes[0] );
		// E01D, the last code, is never reached, so its 0x00 glyph survives.
		Assert.Equal( EditorTests.Glyph( 0x00 ), EufGlyph( '\uE01D' ) );
	}

	[Fact]
	public void RefusesWithoutItsFiles()
	{
		// no file chosen: closes without a word
		Gui.Reset();
		// A null answer cancels the file dialog that the empty path brings up.
		Gui.Files.Enqueue( null );
		Run( "" );
		Assert.Empty( Gui.Boxes );

		// The management file has not been made yet at this point.
		Run( m_melvavel );
		Assert.Contains( "外字管理ファイルが存在しません。", Gui.Boxes[0] );

		// The management file now exists, but no EUF has been made.
		EditorTests.MakeFile( m_melvavel );
		Run( m_melvavel );
		Assert.Contains( "対象外字のEUFファイルが存在しません。", Gui.Boxes[0] );
		// Removing the EUDC\932 key gives the same message as a missing EUF file; the link is
		// restored right after.
		Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree( @"EUDC\932", false );	// no link at all
		Run( m_melvavel );
		Assert.Contains( "対象外字のEUFファイルが存在しません。", Gui.Boxes[0] );
		CenterTests.Link( m_dir + "/EUDC.TTE" );

		// an EUF glyph of another size stops the verification, which names the EUF and why
		using( MelvavelStream s = new MelvavelStream( m_melvavel, 64, true ) ) s.Delete( '\uE000' );
		// E000's record is deleted so that there is work to verify. E005 is 32 wide while the
		// others are 64, and the read error names E005.
		Eudc.MakeEuf( m_dir + "/EUDC.EUF", 0xE000, 0xE03F, Eudc.Glyph( '\uE000' ), Eudc.Glyph( '\uE001' ), Eudc.Glyph( '\uE005', 0x00, 32 ) );
		Run( m_melvavel );
		Assert.StartsWith( "照合時、EUFファイル読込に失敗しました。\n詳細：コード[E005]", Gui.Boxes[0] );

		// an editor already running
		Eudc.MakeEuf( m_dir + "/EUDC.EUF", 0xE000, 0xE03F );
		// Starts the system editor on an empty EUF and confirms its code-selection dialog with
		// Enter (WM_KEYDOWN, VK_RETURN), so the editor is up when the generator checks.
		System.Diagnostics.Process.Start( "eudcedit.exe" );
		Assert.True( Gui.Pump( () => Api.FindWindow( null, "コードの選択" ) != IntPtr.Zero ) );
		Api.PostMessage( Api.FindWindow( null, "コードの選択" ), 0x0100, (IntPtr)0x0D, IntPtr.Zero );
		Run( m_melvavel );
		Assert.Contains( "外字エディタ EUDCEDI.EXE が既に起動しています。", Gui.Boxes[0] );
		// WM_CLOSE to the editor's main window; Dispose then waits for the process to exit.
		Api.PostMessage( Api.FindWindow( null, "外字エディタ " ), 0x0010, IntPtr.Zero, IntPtr.Zero );
	}
}
