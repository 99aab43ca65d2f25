/*
 * Runs KjUnihanFinder's list, search dialog and detail forms in this process against the sample
 * database, plus a second-start check in separate processes and direct calls to its glyph drawing,
 * MjListBox and DBUtility. The FinderTests constructor shows FormList and takes the FormSelecter
 * it creates. Search brings the dialog back, clears it, sets each criterion by control type,
 * empties the list, confirms, and returns the listed names. Dispose disposes every open form from
 * a copied list. FinderStartTests works through xdotool on the screen, and FinderLibraryTests
 * opens DSN CJK directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using KjUnihanFinder;
using TorleVio.Dev.Common;
using TorleVio.Dev.Common.DB;
using Xunit;

/// <summary>KjUnihanFinder on the sample database (KjUnihanFinder/db, DSN CJK).</summary>
public class FinderTests : IDisposable
{
	FormList m_list;
	FormSelecter m_selecter;

	public FinderTests()
	{
		Gui.Reset();
		m_list = new FormList();
		m_list.Show();
		// The selecter is only read after the shown list has set it.
		Gui.Pump( () => Gui.Field( m_list, "m_selecter" ) != null );
		m_selecter = (FormSelecter)Gui.Field( m_list, "m_selecter" );
	}

	public void Dispose()
	{
		// Copied first because disposing a form removes it from Application.OpenForms during the
		// loop.
		foreach( Form f in new List<Form>( OpenForms() ) ) f.Dispose();
	}

	static IEnumerable<Form> OpenForms()
	{
		foreach( Form f in Application.OpenForms ) yield return f;
	}

	static T Find<T>() where T : Form
	{
		// Keeps the last match, which is how a newly opened FormList is told from m_list.
		T last = null;
		foreach( Form f in OpenForms() ) if( f is T ) last = (T)f;
		return last;
	}

	static string Names( FormList iList )
	{
		List<string> names = new List<string>();
		foreach( ListViewItem item in ( (ListView)Gui.Field( iList, "listView1" ) ).Items ) names.Add( item.Text );
		return string.Join( " ", names );
	}

	void Set( string iControl, object iValue )
	{
		object c = Gui.Field( m_selecter, iControl );
		// Only the control's type picks the action; for a radio button the value is ignored.
		if( c is TextBox ) ( (TextBox)c ).Text = (string)iValue;
		else if( c is ComboBox ) ( (ComboBox)c ).SelectedIndex = (int)iValue;
		else if( c is RadioButton ) ( (RadioButton)c ).Checked = true;
		else ( (ListBox)c ).SetSelected( (int)iValue, true );
	}

	/// <summary>Sets the criteria (control, value, …), searches, and gives the listed names.</summary>
	string Search( params object[] iCriteria )
	{
		Gui.Click( m_list, "buttonFind_Click" );		// 検索条件 shows the dialog again
		Gui.Click( m_selecter, "buttonClear_Click" );
		// Criteria come as name, value pairs, so Search() with none only clears the dialog and
		// confirms.
		for( int i = 0; i < iCriteria.Length; i += 2 ) Set( (string)iCriteria[i], iCriteria[i + 1] );
		// Boxes and list items are cleared so that a refused search leaves both holding only its
		// own result.
		Gui.Reset();
		( (ListView)Gui.Field( m_list, "listView1" ) ).Items.Clear();
		Gui.Click( m_selecter, "buttonYes_Click" );
		return Names( m_list );
	}

	[Fact]
	public void SearchesByEachCriterion()
	{
		Assert.Equal( "A-04E00 A-058F1", Search( "textBoxYomi", "いち" ) );
		Assert.Equal( "A-04E00 A-058F1", Search( "textBoxYomi", "いち", "radioButtonYomi2", true ) );
		Assert.Equal( "A-04E00", Search( "textBoxYomi", "ひと", "radioButtonYomi3", true ) );
		// The range 3 to 3 gives the four 3-stroke glyphs.
		Assert.Equal( "B-0571F B-058EB B-05C71 B-05DDD", Search( "textBoxKakuFrom", "3", "textBoxKakuTo", "3" ) );
		Assert.Equal( "B-0571F B-058EB A-058F1", Search( "listBoxBusyu", 1, "listBoxBusyu", 2 ) );
		Assert.Equal( "A-04E00 A-04E02 B-0571F B-058EB A-058F1 B-05C71 B-05DDD", Search( "comboBoxSyubetsu", 1 ) );
		ComboBox block = (ComboBox)Gui.Field( m_selecter, "comboBoxSyubetsu" );
		// The last kind in the combo box matches only B-90001.
		Assert.Equal( "B-90001", Search( "comboBoxSyubetsu", block.Items.Count - 1 ) );
		Assert.Equal( "A-04E00 A-04E02", Search( "comboBoxCodes", 1, "textBoxCodeFrom", "4E00", "textBoxCodeTo", "4E02" ) );
		// Both code forms are accepted: 1-16-76 with dashes and 11677 as five digits.
		Assert.Equal( "A-04E00 A-058F1", Search( "comboBoxCodes", 2, "textBoxCodeFrom", "1-16-76", "textBoxCodeTo", "11677" ) );
		Assert.Equal( "A-04E02", Search( "comboBoxCodes", 3, "textBoxCodeFrom", "1601", "textBoxCodeTo", "1601" ) );
		Assert.Equal( "B-0571F", Search( "comboBoxCodes", 4, "textBoxCodeFrom", "3758", "textBoxCodeTo", "37-58" ) );
		Assert.Equal( "A-04E00 A-058F1", Search( "comboBoxCodes", 5, "textBoxCodeFrom", "88ea", "textBoxCodeTo", "88eb" ) );
		// 002015 and 002:016 both end up as ddd:ddd in the query text checked next, which also
		// caps results at 100.
		Assert.Equal( "B-0571F B-058EB", Search( "comboBoxCodes", 6, "textBoxCodeFrom", "002015", "textBoxCodeTo", "002:016" ) );
		Assert.Equal( "select TOP 100 * from mojiinfo as mj where (mj.xeroxCd between '002:015' and '002:016') order by mj.xeroxCd",
			( (TextBox)Gui.Field( m_selecter, "textBoxSql" ) ).Text );
		Assert.Equal( "2 件", ( (Label)Gui.Field( m_list, "labelCount" ) ).Text );
	}

	[Fact]
	public void RefusesBadCriteria()
	{
		Search();
		Assert.Equal( new[] { "検索条件が何も設定されていません。" }, Gui.Boxes );
		// Each refusal shows one box, so each search resets and checks a single message.
		Search( "textBoxKakuFrom", "a" );
		Assert.Equal( new[] { "画数Fromは数値で入力して下さい。" }, Gui.Boxes );
		Search( "textBoxKakuFrom", "5", "textBoxKakuTo", "3" );
		Assert.Equal( new[] { "画数FromがToより大きくなっています。" }, Gui.Boxes );
		Search( "comboBoxCodes", 1, "textBoxCodeFrom", "xyz" );
		Assert.Equal( new[] { "USCコードは１６進で４桁～５桁で指定して下さい。" }, Gui.Boxes );
		Search( "comboBoxCodes", 2, "textBoxCodeFrom", "1-100-1" );
		Assert.Equal( new[] { "JIS X 0213コードは数字５桁か「面(1桁)-区(2桁)-点(2桁)」で指定して下さい。" }, Gui.Boxes );
		Search( "textBoxCodeFrom", "4E00" );
		Assert.Equal( new[] { "対象コードを選択して下さい。" }, Gui.Boxes );
	}

	FormDetails Open( int iIndex )
	{
		ListView view = (ListView)Gui.Field( m_list, "listView1" );
		view.Items[iIndex].Selected = true;
		// Calls the activate handler directly after selecting the row; the newest FormDetails is
		// then taken.
		Gui.Call( m_list, "listView1_ItemActivate", null, EventArgs.Empty );
		FormDetails details = Find<FormDetails>();
		Gui.Pump( 100 );
		return details;
	}

	static string Shown( FormDetails iDetails )
	{
		return ( (Label)Gui.Field( iDetails, "labelGlyphName" ) ).Text;
	}

	[Fact]
	public void DetailsPageThroughTheResult()
	{
		Search( "textBoxKakuFrom", "3", "textBoxKakuTo", "3" );
		// Opening row 1 of the four 3-stroke results pages through three of them, 058EB to 05DDD,
		// so the status shows 1/3 and toTop returns to 058EB, not 0571F.
		FormDetails details = Open( 1 );
		Assert.Equal( "B-058EB", Shown( details ) );
		ListBox info = (ListBox)Gui.Field( details, "listBox1" );
		Assert.Contains( "UCSコード(Unicode)\tU+58EB", info.Items.Cast<object>() );
		Assert.Contains( "JIS X 0213:2004\t1-27-46", info.Items.Cast<object>() );
		Assert.Equal( 1, ( (System.Collections.IList)Gui.Field( info, "m_busyuList" ) ).Count );
		Bitmap glyph = (Bitmap)( (PictureBox)Gui.Field( details, "pictureBox1" ) ).Image;
		Assert.True( glyph.GetPixel( glyph.Width / 2, glyph.Height / 2 ).A > 0 );	// the stroke through the middle
		Assert.Equal( "1/3 頁", ( (ToolStripStatusLabel)Gui.Field( details, "toolStripStatusLabelPage" ) ).Text );
		// a click on a row shows that row's hint (the pointer kept off the list, which a tip shown under it would leave)
		Cursor.Position = new Point( 1023, 767 );
		// The tip's window is found through GetToolTip so its text can be read.
		Control tip = (Control)Gui.Field( Gui.Call( details, "GetToolTip" ), "tooltip_window" );
		// Each pair is a list row and the start of the hint that a click on that row shows.
		foreach( Tuple<int, string> row in new[] { Tuple.Create( 1, "部首名：" ), Tuple.Create( 2, "UCSコード" ), Tuple.Create( 8, "音読みは片仮名" ) } ) {
			info.SelectedIndex = row.Item1;
			Gui.Call( info, "OnMouseClick", new MouseEventArgs( MouseButtons.Left, 1, 0, 0, 0 ) );
			Assert.StartsWith( row.Item2, tip.Text );
		}

		// the radical row is last drawn with the page's own radical
		string drawn = null;
		// Records the radical names each time row 1 is drawn, so the last drawing after paging is
		// what gets checked.
		info.DrawItem += ( s, e ) => { if( e.Index == 1 ) drawn = string.Join( " ", (List<string>)Gui.Field( info, "m_busyNameList" ) ); };
		Gui.Click( details, "buttonNext_Click" );
		Assert.Equal( "B-05C71", Shown( details ) );
		Gui.Pump( 100 );
		Assert.Equal( "やま", drawn );
		Gui.Click( details, "toLastToolStripMenuItem_Click" );
		Assert.Equal( "B-05DDD", Shown( details ) );
		Gui.Click( details, "buttonBack_Click" );
		Assert.Equal( "B-05C71", Shown( details ) );
		Gui.Click( details, "toTopToolStripMenuItem_Click" );
		Assert.Equal( "B-058EB", Shown( details ) );

		// 漢字情報をコピー: the lines the detail shows, as text
		Gui.Click( details, "CopyToolStripMenuItem_Click" );
		Assert.Contains( "UCSコード(Unicode)\tU+58EB", Clipboard.GetText() );
		// 漢字イメージをコピー: another program takes the image while this one goes on
		Gui.Click( details, "ImgCopyToolStripMenuItem_Click" );
		// The read runs as a task so that Gui.Pump can keep this process's message loop going
		// until xclip exits.
		Process reader = Process.Start( new ProcessStartInfo( "xclip", "-o -selection clipboard -t BITMAP" ) { UseShellExecute = false, RedirectStandardOutput = true } );
		System.Threading.Tasks.Task<string> image = reader.StandardOutput.ReadToEndAsync();
		Assert.True( Gui.Pump( () => reader.HasExited ) );
		Assert.Contains( "System.Drawing.Bitmap", image.Result );
		Clipboard.Clear();
	}

	[Fact]
	public void SimilarAndSameReading()
	{
		Search( "textBoxKakuFrom", "3", "textBoxKakuTo", "3" );
		FormDetails details = Open( 0 );
		// The split button opens a second FormList holding the similar glyphs.
		Gui.Click( details, "toolStripSplitButton1_ButtonClick" );
		FormList similar = Find<FormList>();
		Assert.Equal( "KjUnihanFinder [類似文字表示]", similar.Text );
		Gui.Pump( 100 );
		Assert.Equal( "B-0571F B-058EB", Names( similar ) );
		// Two steps forward reach a glyph with no similar entries.
		Gui.Click( details, "buttonNext_Click" );
		Gui.Click( details, "buttonNext_Click" );
		Gui.Reset();
		Gui.Click( details, "ruijiToolStripMenuItem_Click" );
		Assert.Equal( new[] { "類似の文字は見つかりません。" }, Gui.Boxes );

		// 同じ読みの文字: none checked is refused, then イチ
		Search( "textBoxYomi", "いち" );
		details = Open( 0 );
		Gui.Reset();
		// The first OK with nothing checked is refused; checking the first reading and pressing OK
		// again opens the list.
		Gui.Dialogs.Enqueue( f => {
			Gui.Click( f, "buttonOK_Click" );
			( (CheckedListBox)Gui.Field( f, "checkedListBox1" ) ).SetItemChecked( 0, true );
			Gui.Click( f, "buttonOK_Click" );
		} );
		Gui.Click( details, "yomiOnajiToolStripMenuItem_Click" );
		Assert.Equal( new[] { "読みを選択して下さい。" }, Gui.Boxes );
		FormList same = Find<FormList>();
		Assert.Equal( "KjUnihanFinder [同じ読みの文字表示]", same.Text );
		Gui.Pump( 100 );
		Assert.Equal( "A-04E00 A-058F1", Names( same ) );
	}
}

public class FinderStartTests
{
	static Process Start()
	{
		// bin/KjUnihanFinder is Mono's runtime under the program's name (see its project file)
		return Process.Start( new ProcessStartInfo( Gui.Bin + "/KjUnihanFinder", "KjUnihanFinder.exe" ) { UseShellExecute = false } );
	}

	static string Xdotool( string iArgs )
	{
		// Only standard output is returned; standard error is redirected so it stays off the
		// test's output.
		Process p = Process.Start( new ProcessStartInfo( "xdotool", iArgs ) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } );
		string output = p.StandardOutput.ReadToEnd();
		p.WaitForExit();
		return output;
	}

	[Fact]
	public void ASecondStartSaysSoAndExits()
	{
		Gui.Pump( 100 );		// the windows the tests before left in this process go first
		Process first = Start();
		// both its windows shown (the list and the search dialog), so that none covers the second's box later
		Assert.True( Gui.Pump( () => Xdotool( "search --onlyvisible --name ^KjUnihanFinder" ).Split( '\n' ).Length > 2, 20000 ) );
		Process second = Start();
		// its message box (KjUnihanFinderは既に起動しています。) has the only OK button on the screen;
		// the box is centred a moment after the button shows, so the button is clicked once it stays put
		string ok = "", at = "", was = null;
		Assert.True( Gui.Pump( () => ( ok = Xdotool( "search --onlyvisible --name ^OK$" ).Trim() ) != "", 20000 ) );
		// Starting with at "" and was null makes the loop run at least twice; it stops once two
		// readings 300 ms apart agree.
		while( at != was ) {
			was = at;
			Gui.Pump( 300 );
			at = Xdotool( "getwindowgeometry " + ok );
		}
		// The second start stays alive until its box is answered.
		Assert.False( second.HasExited );
		// Clicks five pixels inside the OK button's window, then gives the second process 10 s to
		// exit while the first runs on.
		Xdotool( "mousemove --window " + ok + " 5 5 click 1" );
		Assert.True( second.WaitForExit( 10000 ) );
		Assert.False( first.HasExited );
		first.Kill();
	}
}

public class FinderLibraryTests
{
	/// <summary>
	/// Program is reached by name through reflection, as are its members below.
	/// </summary>
	static readonly Type s_program = typeof( FormList ).Assembly.GetType( "KjUnihanFinder.Program" );
	readonly DBUtility m_dbu = new DBUtility( "dsn=CJK;UID=;PWD=;" );

	Bitmap Glyph( string iName, Brush iBack )
	{
		return (Bitmap)s_program.GetMethod( "makeGlyphImg" ).Invoke( null, new object[] { m_dbu, iName, 64, new SizeF( 1000, 1000 ), false, iBack } );
	}

	[Fact]
	public void GlyphImagesCarryTheSampleStampUnregistered()
	{
		Bitmap plain = Glyph( "A-04E00", null );
		// the bar of 一 fills y 450-550 of 1000, drawn upside down: rows 28-35 of 64
		Assert.True( plain.GetPixel( 8, 30 ).A > 0 );
		Assert.Equal( 0, plain.GetPixel( 32, 10 ).A );
		Assert.Equal( 0, plain.GetPixel( 2, 32 ).A );
		// outlines cross without holes: 山's middle stroke over its bottom bar, 1000 - 135 of 1000 high
		Assert.True( Glyph( "B-05C71", null ).GetPixel( 32, 55 ).A > 200 );

		// isReg takes the licence check's result, which fails here, so images drawn on a
		// background carry the stamp.
		s_program.GetField( "isReg" ).SetValue( null, Def.isLicense( new Def( Gui.Bin ).GetISBN() ) );
		Bitmap white = Glyph( "A-04E00", Brushes.White );
		Assert.Equal( Color.White.ToArgb(), white.GetPixel( 8, 30 ).ToArgb() );		// the stamp covers the bar
		Assert.Equal( Color.White.ToArgb(), white.GetPixel( 32, 10 ).ToArgb() );

		// An unknown glyph name gives the 16-pixel-wide noimage bitmap.
		Assert.Equal( 16, Glyph( "X-NONE", null ).Width );		// the noimage placeholder
	}

	[Fact]
	public void MjListBoxFormatsTheCodes()
	{
		DataTable dt = new DataTable();
		foreach( string c in new[] { "jisx0213", "jisx0212", "jisx0208", "ucs", "kakusuu", "busyuNo", "ibmCd", "xeroxCd", "yomiList" } ) dt.Columns.Add( c );
		dt.Rows.Add( "11676", "1601", "1676", "04e00", "1", "1", "88ea", "001:001", "イチ" );
		dt.Rows.Add( "2345", "123", "", "2a6d6", "", "", "", "", "" );
		dt.Rows.Add( "", "", "", "", "", "", "", "", "" );
		MjListBox box = new MjListBox();
		// Codes are formatted: 04e00 becomes U+4E00, the five digits 11676 become 1-16-76, the
		// four digits 1601 become 16-01, and the IBM code is upper-cased.
		box.SetDatas( dt.Rows[0] );
		Assert.Equal( new object[] { "文字総画数\t1", "部首コード\t1", "UCSコード(Unicode)\tU+4E00", "JIS X 0213:2004\t1-16-76",
			"JIS X 0212:1990\t16-01", "JIS X 0208:1990\t16-76", "IBMコード\t88EA", "XEROXコード\t001:001", "読み\tイチ" }, box.Items.Cast<object>() );
		box.SetDatas( dt.Rows[1] );
		// A five-digit UCS code keeps all its digits, while 0213 and 0212 codes of other lengths
		// are shown as given.
		Assert.Equal( "UCSコード(Unicode)\tU+2A6D6", box.Items[2] );
		Assert.Equal( "JIS X 0213:2004\t2345", box.Items[3] );
		Assert.Equal( "JIS X 0212:1990\t123", box.Items[4] );
		box.SetDatas( dt.Rows[2] );
		// An empty UCS field leaves the label with no U+.
		Assert.Equal( "UCSコード(Unicode)\t", box.Items[2] );
		box.SetDatas( null );
		Assert.Equal( new object[] { "UCS\t割り当て無し", "文字情報\t---" }, box.Items.Cast<object>() );
	}

	[Fact]
	public void DBUtilitySelects()
	{
		Assert.Equal( "イチ イツ ひと ひと.つ", m_dbu.EasySelect( "mojiinfo", "yomiList", "glyphName='A-04E00'" ) );
		Assert.Equal( "7", m_dbu.GetMaxValue( "mojiinfo", "kakusuu" ) );
		Assert.Equal( 4, m_dbu.GetRowCount( "mojiinfo", "kakusuu=3" ) );
		Assert.Equal( 8, m_dbu.GetRowCount( "select count(*) as cnt from mojiinfo" ) );
		Assert.Equal( "05c71", m_dbu.GetOneRow( "mojiinfo", "glyphName='B-05C71'" )["ucs"] );
		// GetOneRow gives null when more than one row matches, and says so in ErrorMsg.
		Assert.Null( m_dbu.GetOneRow( "mojiinfo", "kakusuu=3" ) );
		Assert.StartsWith( "検索結果が1件以上あります。", m_dbu.ErrorMsg );
		Assert.True( m_dbu.ExistenceCheck( "mojiinfo", "glyphName", "B-90001", true ) );
		// With quoting on, the apostrophe is doubled, so the search runs and simply finds no row.
		Assert.False( m_dbu.ExistenceCheck( "mojiinfo", "glyphName", "O'x", true ) );
		Assert.True( m_dbu.ExistenceCheck( "mojiinfo", "kakusuu", "7", false ) );
		Assert.Null( m_dbu.EasySelectToDataTable( "mojiinfo", "kakusuu=99", null ) );
		Assert.Equal( 2, m_dbu.EasySelectToDataTable( "ruiji", "ucs<>''", "ucs" ).Rows.Count );
		Assert.Equal( "'O''x'", DBUtility.DbVal( "O'x", true ) );
		// An empty quoted value and false both become the SQL word null.
		Assert.Equal( "null", DBUtility.DbVal( "", true ) );
		Assert.Equal( "null", DBUtility.DbVal( false, false ) );
		Assert.Equal( 0, DBUtility.GetIntNullSafe( DBNull.Value ) );

		// not open: the error, not a crash; a failed open leaves the next one free
		Database db = new Database();
		Assert.Null( db.Select( "select 1" ) );
		Assert.Equal( "DBがオープンされていません。", db.ErrorMsg );
		Assert.False( db.Open( "dsn=NONE;" ) );
		Assert.True( db.Open( "dsn=CJK;UID=;PWD=;" ) );
	}

	[Fact]
	public void DBUtilityTransactions()
	{
		DBUtility dbu = new DBUtility( "dsn=CJK;UID=;PWD=;", "test" );
		// outside a transaction, and read-only, nothing is written
		Assert.Equal( -1, dbu.Insert( "ruiji", "'0aaaa', '0bbbb'" ) );
		Assert.Equal( "トランザクションが開始されていません。", dbu.ErrorMsg );
		Assert.Equal( -1, m_dbu.Insert( "ruiji", "'0aaaa', '0bbbb'" ) );

		Gui.Reset();		// a failed statement shows its box
		dbu.BeginTransaction();
		Assert.Equal( 1, dbu.Insert( "ruiji", "'0aaaa', '0bbbb'" ) );
		Assert.Equal( 1, dbu.Insert( "ruiji", "ucs2, ucs", "'0bbbb', '0aaaa'" ) );
		// Both inserts put 0aaaa in ucs, one through the column list, so the update matches 2
		// rows.
		Assert.Equal( 2, dbu.Update( "ruiji", "ucs2='0cccc'", "ucs='0aaaa'" ) );
		Assert.Equal( 2, dbu.GetRowCount( "ruiji", "ucs2='0cccc'" ) );
		// The rollback removes both rows and the update.
		dbu.Rollback();
		Assert.Equal( 0, dbu.GetRowCount( "ruiji", "ucs='0aaaa'" ) );

		dbu.BeginTransaction();
		Assert.Equal( 1, dbu.Insert( "ruiji", "'0aaaa', '0bbbb'" ) );
		// an update that changes no row rolls the transaction back
		Assert.Equal( 0, dbu.Update( "ruiji", "ucs2='0cccc'", "ucs='0none'" ) );
		Assert.Equal( "アップデートに失敗しました。", dbu.ErrorMsg );
		// The failed update rolled the transaction back, so the earlier insert is gone too.
		Assert.Equal( 0, dbu.GetRowCount( "ruiji", "ucs='0aaaa'" ) );

		dbu.BeginTransaction();
		dbu.Insert( "ruiji", "'0aaaa', '0bbbb'" );
		dbu.Commit();
		Assert.Equal( 1, dbu.GetRowCount( "ruiji", "ucs='0aaaa'" ) );
		dbu.BeginTransaction();
		Assert.Equal( 1, dbu.Delete( "ruiji", "ucs='0aaaa'" ) );
		dbu.Commit();
		// Read through m_dbu, the other DBUtility, after the delete is committed, leaving the
		// table as the test found it.
		Assert.Equal( 0, m_dbu.GetRowCount( "ruiji", "ucs='0aaaa'" ) );
	}
}
