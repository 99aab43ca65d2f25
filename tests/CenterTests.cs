/*
 * Drives the FormMelvavelCenter launcher window through its startup checks, its menu buttons and
 * its admin-mode tasks, reading private controls with Gui.Field and invoking handlers by name with
 * Gui.Click. The constructor rewrites the HKCU EUDC\932 key so that a font in a fresh temporary
 * folder is linked to all fonts. Start then opens the form and pumps messages until the
 * management-file path box fills or the form closes. Message-box texts collect in Gui.Boxes and
 * are answered with the result given to Gui.Reset, so a test resets before each action whose boxes
 * it checks. Dispose kills the editor, waits until the commander stops reporting it busy, then
 * closes the form.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using MelvavelCenter;
using Microsoft.Win32;
using TorleVio.Dev.Common;
using Xunit;

public class CenterTests : IDisposable
{
	/// <summary>
	/// Used by the admin test as the Fonts path: it is created there, and EUDC.TTE and EUDC.EUF are
	/// deleted and rewritten in it to steer the standard-link and initialise buttons.
	/// </summary>
	static readonly string s_fonts = Path.Combine( Environment.GetEnvironmentVariable( "HOME" ), ".fonts" );
	/// <summary>
	/// A new folder name per test instance, so linked and copied files from one test never meet
	/// another's.
	/// </summary>
	readonly string m_dir = Path.Combine( Path.GetTempPath(), "center-" + Guid.NewGuid() );
	FormMelvavelCenter m_form;

	public CenterTests()
	{
		Directory.CreateDirectory( m_dir );
		// Every test starts with LINKED.TTE linked to all fonts, which Start needs to get past its
		// link checks; the file itself is never created, only its path is stored.
		Link( m_dir + "/LINKED.TTE" );
	}

	public void Dispose()
	{
		// The editor is killed first because the form refuses to close while it runs; the pump
		// then waits up to 3000 ms for m_commander's MelvavelEditorBusy to turn false before Close
		// is tried.
		Gui.Kill( "MelvavelEditor" );
		Gui.Pump( () => !(bool)Gui.Call( Gui.Field( m_form, "m_commander" ), "get_MelvavelEditorBusy" ), 3000 );
		// Tests that end with their own Close leave a disposed form, which must not be closed
		// again.
		if( !m_form.IsDisposed ) m_form.Close();
		Directory.Delete( m_dir, true );
	}

	/// <summary>HKCU\EUDC\932 with the font linked to all fonts, and per-font links for any others.</summary>
	public static void Link( string iFont, params string[] iOthers )
	{
		// The whole subtree is removed first, with false so a missing key is not an error, so no
		// value from an earlier call survives; a null iFont therefore leaves a key holding only
		// the per-font links, each naming EUDC.TTE.
		Registry.CurrentUser.DeleteSubKeyTree( @"EUDC\932", false );
		using( RegistryKey key = Registry.CurrentUser.CreateSubKey( @"EUDC\932" ) ) {
			if( iFont != null ) key.SetValue( "SystemDefaultEUDCFont", iFont );
			foreach( string other in iOthers ) key.SetValue( other, "EUDC.TTE" );
		}
	}

	string Text( string iBox )
	{
		return ( (TextBox)Gui.Field( m_form, iBox ) ).Text;
	}

	void Start( string iArg )
	{
		// Boxes are cleared before construction because the startup checks raise their boxes while
		// the form loads. The pump ends either on a filled path box or on a form that closed
		// itself after refusing the link setup.
		Gui.Reset();
		m_form = new FormMelvavelCenter( iArg );
		m_form.Show();
		Gui.Pump( () => m_form.IsDisposed || Text( "textBoxMelvavelPath" ) != "" );
	}

	static string DefaultFile()
	{
		// Joined with backslashes, so it compares exactly with the form's path box; the admin test
		// swaps them for slashes only to create the folder.
		return Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ) + "\\GZaurus2\\" + Def.DEFAULT_MELVAVEL_FILE;
	}

	[Fact]
	public void StartShowsTheLinkAndMakesTheDefaultFile()
	{
		// Deleted so that the start must create it; the one box is the notice of that, and the
		// file is then opened to check that beSet is true.
		File.Delete( DefaultFile() );
		Start( "" );
		Assert.Equal( m_dir + "/LINKED.TTE", Text( "textBoxEudcPath" ) );
		Assert.Equal( DefaultFile(), Text( "textBoxMelvavelPath" ) );
		Assert.Equal( new[] { "標準外字管理ファイルが存在ないので作成します。" }, Gui.Boxes );
		using( MelvavelStream s = new MelvavelStream( DefaultFile() ) ) Assert.True( s.beSet );
		// Started with an empty argument, so the admin group stays hidden.
		Assert.False( ( (GroupBox)Gui.Field( m_form, "groupBoxAdmin" ) ).Visible );
		m_form.Close();

		// One system-wide link plus one per-font link for Arial makes a count of 2, which the form
		// reports before closing.
		Link( m_dir + "/LINKED.TTE", "Arial" );
		Start( "" );
		Assert.True( Gui.Pump( () => m_form.IsDisposed ) );
		Assert.Contains( "フォントへの外字リンク数：2", Gui.Boxes[0] );
		foreach( string[] others in new[] { new string[0], new[] { "ＭＳ 明朝" }, null } ) {	// no link, a per-font one only, or no EUDC key at all
			// An empty array writes a key with no values at all.
			if( others != null ) Link( null, others );
			else Registry.CurrentUser.DeleteSubKeyTree( @"EUDC\932", false );
			Start( "" );
			Assert.True( Gui.Pump( () => m_form.IsDisposed ) );
			Assert.Contains( "全てのフォントに外字がリンクされていないと処理できません。", Gui.Boxes[0] );
		}
	}

	[Fact]
	public void MenuButtonsStartTheirPrograms()
	{
		Start( "" );
		// This call's result is thrown away, so the log built below only gathers what later calls
		// return.
		Gui.StandIns();
		Gui.Click( m_form, "buttonMenu3_Click" );
		// Yes answers the confirmation that menu 4 asks before it starts its program.
		Gui.Reset( DialogResult.Yes );
		Gui.Click( m_form, "buttonMenu4_Click" );
		Assert.Contains( "TTE/EUFファイルから外字管理ファイルを作成しますか？", Gui.Boxes[0] );
		string log = "";
		// Each entry ends in a newline, so two entries split into three pieces: "EudcViewer
		// \nEudc2MELVAVEL \n" gives three, passing the "> 2" check.
		Assert.True( Gui.Pump( () => ( log += Gui.StandIns() ).Split( '\n' ).Length > 2 ) );
		Assert.Contains( "EudcViewer \n", log );
		Assert.Contains( "Eudc2MELVAVEL \n", log );

		// 文字検索: the program that MelvavelConfig.xml names, or the reason it cannot start
		Gui.Reset();
		Gui.Click( m_form, "buttonMenu5_Click" );
		// With no program configured in Def.MOJIFINDER_PROGRAM, the button only reports why it
		// cannot start one.
		Assert.Contains( "文字検索のための外部プログラムが設定されていません。", Gui.Boxes[0] );
		Def.MOJIFINDER_PROGRAM = Gui.Bin + "/EudcViewer.exe";
		Gui.Click( m_form, "buttonMenu5_Click" );
		Def.MOJIFINDER_PROGRAM = "none";
		// Plain assignment, not +=, so the log holds only the entry from the finder button.
		Assert.True( Gui.Pump( () => ( log = Gui.StandIns() ) != "" ) );
		Assert.Equal( "EudcViewer \n", log );

		// 外字作成 asks first, then starts the generator on the default file
		Gui.Reset( DialogResult.No );
		Gui.Click( m_form, "buttonMenu2_Click" );
		Assert.Contains( "外字の作成を開始しますか？", Gui.Boxes[0] );
		// No to the question leaves no EudcGenerator process.
		Assert.Empty( Gui.Running( "EudcGenerator" ) );
		Gui.Reset( DialogResult.Yes );
		Gui.Click( m_form, "buttonMenu2_Click" );
		Assert.True( Gui.Pump( () => Gui.Running( "EudcGenerator" ).Count > 0 ) );
		// /proc/<pid>/cmdline holds the arguments separated by NUL bytes; turning them into spaces
		// lets Contains find the default file path among them.
		Assert.Contains( DefaultFile(), File.ReadAllText( "/proc/" + Gui.Running( "EudcGenerator" )[0].Id + "/cmdline" ).Replace( '\0', ' ' ) );
		// Dispose only kills MelvavelEditor, so the generator is ended here.
		Gui.Kill( "EudcGenerator" );
	}

	[Fact]
	public void TheEditorBlocksClosingAndGenerating()
	{
		Start( "" );
		Gui.Reset();	// without the box of a first start, which makes the default file
		Gui.Click( m_form, "buttonMenu1_Click" );
		Assert.True( Gui.Pump( () => Gui.Running( "MelvavelEditor" ).Count > 0 ) );
		// Close is cancelled while the editor runs; each of the three blocked actions adds one
		// box, in the order asserted below.
		m_form.Close();
		Assert.False( m_form.IsDisposed );
		Gui.Click( m_form, "buttonMenu2_Click" );
		Gui.Click( m_form, "buttonMenu1_Click" );
		Assert.Equal( new[] {
			"外字管理ファイル編集プログラムを終了してから本プログラムを終了して下さい。",
			"外字管理ファイル編集プログラムを終了してから外字を作成して下さい。",
			"既に外字管理ファイル編集プログラムは起動しています。" }, Gui.Boxes );
		Gui.Kill( "MelvavelEditor" );
		// Close is retried inside the pump because the form can still count the editor as busy for
		// a moment after the kill.
		Assert.True( Gui.Pump( () => { m_form.Close(); return m_form.IsDisposed; } ) );
	}

	[Fact]
	public void AdminModeAndItsLinks()
	{
		Start( "admin" );
		GroupBox admin = (GroupBox)Gui.Field( m_form, "groupBoxAdmin" );
		Assert.True( admin.Visible );
		// Posting the same message twice toggles the admin group off and on; the post is
		// asynchronous, so each result is awaited with a pump.
		Api.PostMessage( m_form.Handle, 0x0112, (IntPtr)0x9998, IntPtr.Zero );
		Assert.True( Gui.Pump( () => !admin.Visible ) );
		Api.PostMessage( m_form.Handle, 0x0112, (IntPtr)0x9998, IntPtr.Zero );
		Assert.True( Gui.Pump( () => admin.Visible ) );

		// リンクする外字変更: the picked font becomes the link
		File.WriteAllText( m_dir + "/OTHER.TTE", "" );
		// The queued path answers the file dialog that the link button opens.
		Gui.Files.Enqueue( m_dir + "/OTHER.TTE" );
		Gui.Click( m_form, "buttonLink_Click" );
		Assert.Equal( m_dir + "/OTHER.TTE", Text( "textBoxEudcPath" ) );
		// Read back through MelvavelUtility, which confirms that the registry link itself changed,
		// not just the text box.
		Assert.Equal( m_dir + "/OTHER.TTE", MelvavelUtility.GetNowEudcFile() );

		// Windows標準に戻す: warns for the missing standard files, then links EUDC.TTE
		Directory.CreateDirectory( s_fonts );
		File.Delete( s_fonts + "/EUDC.TTE" );
		File.Delete( s_fonts + "/EUDC.EUF" );
		// Yes answers the first box; the two boxes after it name each missing standard file, three
		// in all, yet the link still becomes the bare EUDC.TTE.
		Gui.Reset( DialogResult.Yes );
		Gui.Click( m_form, "buttonDefaultLink_Click" );
		Assert.Equal( 3, Gui.Boxes.Count );
		Assert.Contains( "「EUDC.TTE」が Fontsパスに存在しません", Gui.Boxes[1] );
		Assert.Contains( "「EUDC.EUF」が Fontsパスに存在しません", Gui.Boxes[2] );
		Assert.Equal( "EUDC.TTE", Text( "textBoxEudcPath" ) );

		// 外字を初期化後リンクする: copies the standard files into the folder and links the copy
		File.WriteAllText( s_fonts + "/EUDC.TTE", "tte" );
		File.WriteAllText( s_fonts + "/EUDC.EUF", "euf" );
		Gui.Reset();
		// The dialog actions run in order on each dialog shown: the first closes without OK, so
		// the first click leaves the link as it was.
		Gui.Dialogs.Enqueue( f => { f.Close(); } );
		Gui.Dialogs.Enqueue( f => {
			( (TextBox)Gui.Field( f, "textBoxFolder" ) ).Text = m_dir;
			Gui.Click( f, "buttonOK_Click" );
		} );
		Gui.Click( m_form, "buttonEudcInitial_Click" );
		Assert.Equal( "EUDC.TTE", Text( "textBoxEudcPath" ) );
		Gui.Click( m_form, "buttonEudcInitial_Click" );
		// The second dialog gets the folder and OK, so the files are copied and the link becomes
		// folder + "\EUDC.TTE"; the EUF copy keeps its "euf" content.
		Assert.Equal( m_dir + "\\EUDC.TTE", Text( "textBoxEudcPath" ) );
		Assert.Equal( "euf", File.ReadAllText( m_dir + "/EUDC.EUF" ) );
		Assert.Empty( Gui.Boxes );
	}

	[Fact]
	public void AdminFileAndProgramTasks()
	{
		Directory.CreateDirectory( Path.GetDirectoryName( DefaultFile().Replace( '\\', '/' ) ) );	// the launcher's start makes it, later
		// The default file starts with no glyph at E005.
		EditorTests.MakeFile( DefaultFile() );
		Start( "admin" );
		// コピーして規定外字管理ファイルを置換: No by default; Yes copies the picked file over it
		string src = m_dir + "/src.MELVAVEL";
		EditorTests.MakeFile( src, '\uE005' );
		Gui.Reset( DialogResult.No );
		Gui.Click( m_form, "buttonECMcopy_Click" );
		// Record returns GetBitmapData's result, which is 1 for a code written by MakeFile; with
		// No, the default file is left without that glyph.
		Assert.NotEqual( 1, EditorTests.Record( DefaultFile(), '\uE005' ) );
		Gui.Reset( DialogResult.Yes );
		Gui.Files.Enqueue( src );
		Gui.Click( m_form, "buttonECMcopy_Click" );
		Assert.Equal( 1, EditorTests.Record( DefaultFile(), '\uE005' ) );
		Assert.Contains( "今まで管理していた外字データは全て破棄されます", Gui.Boxes[0] );

		// Windows外字エディタ起動 asks, then starts eudcedit.exe
		Gui.Reset( DialogResult.Yes );
		// After Yes, the test waits for the window titled "コードの選択", posts messages to it and to
		// the editor's main window, then waits until no eudcedit process remains.
		Gui.Click( m_form, "buttonEudcEditLaunch_Click" );
		Assert.True( Gui.Pump( () => Api.FindWindow( null, "コードの選択" ) != IntPtr.Zero ) );
		Api.PostMessage( Api.FindWindow( null, "コードの選択" ), 0x0100, (IntPtr)0x0D, IntPtr.Zero );
		Api.PostMessage( Api.FindWindow( null, "外字エディタ " ), 0x0010, IntPtr.Zero, IntPtr.Zero );
		Assert.True( Gui.Pump( () => Gui.Running( "eudcedit" ).Count == 0 ) );

		// 外字管理ファイルを選択して編集 starts the editor with no file
		Gui.Click( m_form, "buttonChangeMelvavel_Click" );
		// The editor started here keeps running until Dispose kills it.
		Assert.True( Gui.Pump( () => Gui.Running( "MelvavelEditor" ).Count > 0 ) );

		// バージョン表示: a wrong code leaves it unregistered
		Gui.Reset();
		string license = null;
		// The action registers a wrong code and reads the licence label before closing the About
		// dialog, since the dialog's controls are gone afterwards.
		Gui.Dialogs.Enqueue( f => {
			( (TextBox)Gui.Field( f, "textBoxCode" ) ).Text = "0000";
			Gui.Click( f, "buttonRegist_Click" );
			license = ( (Label)Gui.Field( f, "labelLicense" ) ).Text;
			f.Close();
		} );
		Gui.Click( m_form, "buttonAbout_Click" );
		Assert.Equal( "試用版（ライセンス未登録）", license );
		Assert.Equal( new[] { "ライセンスコードが正しくありません。" }, Gui.Boxes );
		// The licence check in Def still fails for this install, so nothing was registered.
		Assert.False( Def.isLicense( new Def( Gui.Bin ).GetISBN() ) );

		// F1 on whichever control has the focus: the help page, or here, where no program opens HTML, why not
		Gui.Reset();
		Button button = (Button)Gui.Field( m_form, "buttonMenu3" );
		button.Focus();
		// The key-up goes to the focused button; the form's help handler shows a box whose text
		// starts with the reason help cannot be shown.
		Api.PostMessage( button.Handle, 0x0101, (IntPtr)Keys.F1, IntPtr.Zero );
		Assert.True( Gui.Pump( () => Gui.Boxes.Count > 0 ) );
		Assert.StartsWith( "ヘルプが表示できません。", Gui.Boxes[0] );
	}
}
