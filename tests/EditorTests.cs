/*
 * Drives FormMelvavelEditor, the paged grid of glyphs in a management file, over a temporary file
 * built with MelvavelStream; CenterTests reuses MakeFile and Record. Open sets the editor's static
 * backup and undo names, shows the form and pumps until m_undo is set or the form has closed.
 * Cells sit 66 pixels apart across and 84 down, eight per row starting at the page's first code:
 * in the page bitmap a glyph starts 18 pixels below the row top, under its label. Edits are
 * checked by reopening the file with Record after F5 writes the stream's buffer.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MelvavelEditor;
using TorleVio.Dev.Common;
using Xunit;

public class EditorTests : IDisposable
{
	readonly string m_path = Path.Combine( Path.GetTempPath(), "editor-" + Guid.NewGuid() + ".MELVAVEL" );
	FormMelvavelEditor m_form;

	public static byte[] Glyph( byte iFill )
	{
		// 512 bytes hold 4096 bits, one per pixel of a 64 by 64 glyph.
		byte[] b = new byte[512];
		for( int i = 0; i < b.Length; i++ ) b[i] = iFill;
		return b;
	}

	/// <summary>A management file with glyphs at the given codes, update flags cleared.</summary>
	public static void MakeFile( string iPath, params char[] iCodes )
	{
		// Every code gets an all-zero glyph, which the grid shows dark.
		using( MelvavelStream s = new MelvavelStream( iPath, 64, false ) ) {
			foreach( char c in iCodes ) {
				byte[] b = Glyph( 0x00 );
				s.SetBitmapData( c, ref b );
			}
			s.AllClearUpdateFlg();
		}
	}

	public static int Record( string iPath, char iCode )
	{
		// The result of GetBitmapData is returned as is: the tests see 1 for a glyph written by
		// MakeFile and 10 once the editor deletes it.
		using( MelvavelStream s = new MelvavelStream( iPath, 64, true ) ) {
			byte[] b = new byte[512];
			return s.GetBitmapData( iCode, ref b );
		}
	}

	FormMelvavelEditor Open( string iPath )
	{
		Gui.Reset();
		// one load a process names the backup and undo files
		typeof( FormMelvavelEditor ).GetField( "BACKUP_FILENAME", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static ).SetValue( null, ".bak" );
		typeof( FormMelvavelEditor ).GetField( "UNDO_FILENAME", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static ).SetValue( null, ".undo" );
		// Set before construction because the form uses them while it loads.
		m_form = new FormMelvavelEditor( iPath );
		m_form.Show();
		// A missing file closes the form instead of setting m_undo, so both ends stop the pump.
		Gui.Pump( () => m_form.IsDisposed || Gui.Field( m_form, "m_undo" ) != null );
		return m_form;
	}

	string Info()
	{
		return ( (Label)Gui.Field( m_form, "labelInfo" ) ).Text;
	}

	/// <summary>Right-click on the cell at column, row of the page, then 削除.</summary>
	void Delete( int iCol, int iRow )
	{
		// Delete(1, 0) presses at (76, 28), inside the second cell of the first row, which holds
		// E001 on the first page.
		Gui.Call( m_form, "pictureBox1_MouseDown", null, new MouseEventArgs( MouseButtons.Right, 1, iCol * 66 + 10, iRow * 84 + 28, 0 ) );
		( (ToolStripMenuItem)Gui.Field( m_form, "ToolStripMenuItemDel" ) ).PerformClick();
		( (ContextMenuStrip)Gui.Field( m_form, "contextMenuStrip1" ) ).Close();
	}

	void Key( Keys iKeys )
	{
		Message msg = new Message();
		// An empty Message is enough for the form's shortcut handling, which only reads the key.
		Gui.Call( m_form, "ProcessCmdKey", msg, iKeys );
		// F5 reads the file again, which also writes out what the edit left in the stream's buffer
		Gui.Call( m_form, "OnKeyUp", new KeyEventArgs( Keys.F5 ) );
	}

	bool Dark( int iX, int iY )
	{
		// Brightness below 0.5 counts as dark, which is how a drawn glyph tells itself from an
		// empty cell.
		return ( (Bitmap)Gui.Field( m_form, "m_bitmap" ) ).GetPixel( iX, iY ).GetBrightness() < 0.5;
	}

	public void Dispose()
	{
		if( m_form != null && !m_form.IsDisposed ) {
			// Queued so the confirm-on-close question gets Yes and the form closes.
			Gui.Answers.Enqueue( DialogResult.Yes );
			m_form.Close();
		}
		File.Delete( m_path );
	}

	[Fact]
	public void OpensTheFileGivenOrSaysItIsMissing()
	{
		MakeFile( m_path, '\uE001', '\uE003' );
		Open( m_path );
		Assert.Contains( "文字数：2 ／ サイズ：64pix ／ 最終文字コード：E003", Info() );
		Assert.Contains( m_path, m_form.Text );
		// E001 sits in column 1, so its cell is dark, while column 0, empty E000, stays light.
		Assert.True( Dark( 66 + 10, 18 + 10 ) );
		Assert.False( Dark( 10, 18 + 10 ) );

		// A missing file gives a box and closes the form.
		Open( m_path + ".none" );
		Assert.True( Gui.Pump( () => m_form.IsDisposed ) );
		Assert.Contains( "外字管理ファイルが存在しません。", Gui.Boxes[0] );
	}

	[Fact]
	public void DeleteUndoRedoThenCloseDiscarding()
	{
		MakeFile( m_path, '\uE001', '\uE003' );
		Open( m_path );
		Delete( 1, 0 );
		Assert.Equal( 10, Record( m_path, '\uE001' ) );
		Assert.Contains( "文字数：1", Info() );
		// The leading * in the title marks unsaved changes.
		Assert.StartsWith( "*", m_form.Text );

		Key( Keys.Control | Keys.Z );
		Assert.Equal( 1, Record( m_path, '\uE001' ) );
		Key( Keys.Control | Keys.Y );
		Assert.Equal( 10, Record( m_path, '\uE001' ) );
		// the system menu's 元に戻す
		Api.PostMessage( m_form.Handle, 0x0112, (IntPtr)0x9998, IntPtr.Zero );
		// The posted message is handled later, so F5 is pressed in each pass of the pump until
		// E001 reads back as 1, within 3000 ms.
		Assert.True( Gui.Pump( () => { Key( Keys.F5 ); return Record( m_path, '\uE001' ) == 1; }, 3000 ) );

		// a new edit after undo drops the redo
		Delete( 3, 0 );
		// Redo finds nothing after the new delete: E001 stays at 1 and only E003 is deleted.
		Key( Keys.Control | Keys.Y );
		Assert.Equal( 1, Record( m_path, '\uE001' ) );
		Assert.Equal( 10, Record( m_path, '\uE003' ) );

		// No on the closing question discards the edits, so E003 reads 1 again.
		Gui.Reset( DialogResult.No );
		m_form.Close();
		Assert.True( m_form.IsDisposed );
		Assert.Contains( "修正内容を確定しますか？", Gui.Boxes[0] );
		Assert.Equal( 1, Record( m_path, '\uE003' ) );
	}

	[Fact]
	public void CloseKeepingChanges()
	{
		MakeFile( m_path, '\uE001' );
		Open( m_path );
		Delete( 1, 0 );
		// Cancel keeps the form open, and a second close with Yes keeps the deletion in the file.
		Gui.Reset( DialogResult.Cancel );
		m_form.Close();
		Assert.False( m_form.IsDisposed );
		Gui.Reset( DialogResult.Yes );
		m_form.Close();
		Assert.True( m_form.IsDisposed );
		Assert.Equal( 10, Record( m_path, '\uE001' ) );
	}

	[Fact]
	public void PagesLabelsAndRefresh()
	{
		MakeFile( m_path, '\uE320' );
		Open( m_path );
		( (ComboBox)Gui.Field( m_form, "comboBoxPage" ) ).SelectedIndex = 1;
		Assert.True( Dark( 10, 18 + 10 ) );
		Assert.False( Dark( 66 + 10, 18 + 10 ) );

		// F5 reads the file again
		using( MelvavelStream s = new MelvavelStream( m_path, 64, true ) ) {
			byte[] b = Glyph( 0x00 );
			s.SetBitmapData( '\uE321', ref b );
		}
		Gui.Call( m_form, "OnKeyUp", new KeyEventArgs( Keys.F5 ) );
		Assert.True( Dark( 66 + 10, 18 + 10 ) );

		// Tab: Unicode labels are green, Shift-JIS labels red
		Func<bool> red = () => {
			Bitmap bmp = (Bitmap)Gui.Field( m_form, "m_bitmap" );
			for( int x = 0; x < 64; x++ ) for( int y = 0; y < 18; y++ ) {
				Color c = bmp.GetPixel( x, y );
				if( c.R > c.G + 20 ) return true;
			}
			return false;
		};
		Assert.False( red() );
		Gui.Call( m_form, "OnKeyUp", new KeyEventArgs( Keys.Tab ) );
		Assert.True( red() );
	}

	[Fact]
	public void DoubleClickStartsTheGlyphEditor()
	{
		MakeFile( m_path, '\uE001' );
		Open( m_path );
		Gui.StandIns();
		PictureBox box = (PictureBox)Gui.Field( m_form, "pictureBox1" );
		// The double-click handler takes the cell from the cursor: column 2 of row 1 is E000 + 8 +
		// 2 = E00A.
		Cursor.Position = box.PointToScreen( new Point( 66 * 2 + 10, 84 + 28 ) );
		Gui.Click( m_form, "pictureBox1_DoubleClick" );
		string log = "";
		Assert.True( Gui.Pump( () => ( log += Gui.StandIns() ) != "" ) );
		// The logged line is the program name, then the file and code joined by "|".
		Assert.Equal( "EudcEditor " + m_path + "|E00A\n", log );
	}
}
