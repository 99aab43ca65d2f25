/*
 * Exercises ClientPkMakeForm, which checks server settings, saves them, tests a connection and
 * writes a client package. Its settings are the assembly's Properties.Settings.Default, found by
 * reflection and reset before and after each test so that saved values never carry over.
 * Connection tests start a python3 server module on a free loopback port in the temporary folder.
 * That folder's EUDC.TTE has a fixed write time, so the date in the success box can be predicted.
 * Dispose stops the server, answers Yes to the closing question and deletes the folder.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using MelvavelCenter;
using Xunit;

public class ClientPackageTests : IDisposable
{
	readonly string m_dir = Path.Combine( Path.GetTempPath(), "pk-" + Guid.NewGuid() );
	readonly ApplicationSettingsBase m_settings = (ApplicationSettingsBase)typeof( ClientPkMakeForm ).Assembly
		.GetType( "MelvavelCenter.Properties.Settings" ).GetProperty( "Default" ).GetValue( null, null );
	ClientPkMakeForm m_form;
	Process m_server;

	public ClientPackageTests()
	{
		Directory.CreateDirectory( m_dir );
		File.WriteAllText( m_dir + "/EUDC.TTE", "tte" );
		// The success boxes print this time as the file's last update, so the assertions can build
		// the same string.
		File.SetLastWriteTime( m_dir + "/EUDC.TTE", new DateTime( 2020, 1, 2, 3, 4, 5 ) );
		m_settings.Reset();
	}

	public void Dispose()
	{
		// The server is stopped and awaited before the folder, its working directory, is deleted.
		if( m_server != null ) {
			m_server.Kill();
			m_server.WaitForExit();
		}
		if( m_form != null && !m_form.IsDisposed ) {
			// Closing the form asks a question, and Yes lets it close.
			Gui.Reset( DialogResult.Yes );
			m_form.Close();
		}
		m_settings.Reset();
		Directory.Delete( m_dir, true );
	}

	void Open()
	{
		Gui.Reset();
		m_form = new ClientPkMakeForm();
		m_form.Show();
		// A short pump lets the form's load code fill the boxes from the settings.
		Gui.Pump( 100 );
	}

	T Control<T>( string iName )
	{
		return (T)Gui.Field( m_form, iName );
	}

	void Type( string iBox, string iText )
	{
		Control<TextBox>( iBox ).Text = iText;
	}

	/// <summary>A server on 127.0.0.1 for the connection test; it ends with the test.</summary>
	int Serve( string iModule, string iArgs )
	{
		// Port 0 lets the system pick a free port; the listener is stopped at once so the python
		// server can bind the same number.
		TcpListener free = new TcpListener( IPAddress.Loopback, 0 );
		free.Start();
		int port = ( (IPEndPoint)free.LocalEndpoint ).Port;
		free.Stop();
		// The {0} in iArgs takes the port, and the working directory makes the served directory
		// the temporary folder.
		m_server = Process.Start( new ProcessStartInfo( "/usr/bin/python3", "-m " + iModule + " " + string.Format( iArgs, port ) ) { UseShellExecute = false, WorkingDirectory = m_dir } );
		// Connects over and over until the server accepts, so the test never clicks before it
		// listens.
		Assert.True( Gui.Pump( () => { try { new TcpClient( "127.0.0.1", port ).Close(); return true; } catch( SocketException ) { return false; } } ) );
		return port;
	}

	[Fact]
	public void LoadsTheSettingsAndSwitchesTheBoxes()
	{
		// Mode 1 comes back as the HTTP radio button, and an FtpPort left unset shows 21.
		m_settings["Mode"] = 1;
		m_settings["HttpServer"] = "eudc.example";
		m_settings["HttpPort"] = 8080;
		m_settings["ServerPath"] = "fonts/EUDC.TTE";
		m_settings.Save();
		Open();
		Assert.True( Control<RadioButton>( "radioButtonHttp" ).Checked );
		Assert.Equal( "eudc.example", Control<TextBox>( "textBoxHttpServer" ).Text );
		Assert.Equal( "8080", Control<TextBox>( "textBoxHttpPort" ).Text );
		Assert.Equal( "21", Control<TextBox>( "textBoxFtpPort" ).Text );
		// the boxes of the saved mode, then of each mode clicked
		Assert.True( Control<TextBox>( "textBoxHttpServer" ).Enabled );
		Assert.False( Control<TextBox>( "textBoxUserid" ).Enabled );
		// Each mode's click handler enables only that mode's boxes; UNC disables both server
		// boxes.
		Gui.Click( m_form, "radioButtonFtp_Click" );
		Assert.False( Control<TextBox>( "textBoxHttpPort" ).Enabled );
		Assert.True( Control<CheckBox>( "checkBoxFtpPassive" ).Enabled );
		Gui.Click( m_form, "radioButtonUnc_Click" );
		Assert.False( Control<TextBox>( "textBoxFtpServer" ).Enabled );
		Assert.False( Control<TextBox>( "textBoxHttpServer" ).Enabled );
	}

	[Fact]
	public void ChecksBeforeSaving()
	{
		Open();
		Type( "textBoxServerPath", "EUDC.TTE" );
		// The empty port is filled back with 21 even though the check fails on the missing FTP
		// server, and no setting is saved.
		Type( "textBoxFtpPort", "" );
		Gui.Click( m_form, "buttonTest_Click" );
		Assert.Equal( new[] { "FTPサーバアドレスは省略できません。" }, Gui.Boxes );
		Assert.Equal( "21", Control<TextBox>( "textBoxFtpPort" ).Text );
		Assert.Equal( "", m_settings["ServerPath"] );

		Gui.Reset();
		Type( "textBoxFtpServer", "127.0.0.1" );
		Type( "textBoxFtpPort", "ftp" );
		Gui.Click( m_form, "buttonMake_Click" );
		// A non-numeric port is refused once a server is given.
		Assert.Equal( new[] { "FTPポートは数値で指定して下さい。。" }, Gui.Boxes );

		Gui.Reset();
		// Setting Checked directly switches the mode without a click handler.
		Control<RadioButton>( "radioButtonHttp" ).Checked = true;
		Gui.Click( m_form, "buttonMake_Click" );
		Assert.Equal( new[] { "HTTPサーバアドレスは省略できません。" }, Gui.Boxes );
		Type( "textBoxHttpServer", "127.0.0.1" );
		// Empty HTTP port and EUDC path are filled with 80 and EUDC.TTE before the empty server
		// path is refused, and Mode is still not saved.
		Type( "textBoxHttpPort", "" );
		Type( "textBoxServerPath", "" );
		Type( "textBoxEudcPath", "" );
		Gui.Reset();
		Gui.Click( m_form, "buttonMake_Click" );
		Assert.Equal( new[] { "サーバ上のパスは省略できません。" }, Gui.Boxes );
		Assert.Equal( "80", Control<TextBox>( "textBoxHttpPort" ).Text );
		Assert.Equal( "EUDC.TTE", Control<TextBox>( "textBoxEudcPath" ).Text );
		Assert.Equal( 0, m_settings["Mode"] );

		// closing asks; いいえ keeps the dialog
		Gui.Reset( DialogResult.No );
		// No keeps the dialog open, with that one box shown.
		m_form.Close();
		Assert.False( m_form.IsDisposed );
		Assert.Equal( new[] { "外字クライアントパッケージの作成を終了します。" }, Gui.Boxes );
	}

	[Fact]
	public void TestsTheConnection()
	{
		Open();
		int port = Serve( "pyftpdlib", "-i 127.0.0.1 -p {0} -d ." );
		Type( "textBoxFtpServer", "127.0.0.1" );
		Type( "textBoxFtpPort", port.ToString() );
		Type( "textBoxUserid", "anonymous" );
		Type( "textBoxPasswrd", "guest" );
		Type( "textBoxServerPath", "EUDC.TTE" );
		Gui.Click( m_form, "buttonTest_Click" );
		// A successful FTP test saves the settings, including Mode 0 and the chosen port.
		Assert.StartsWith( "接続は正しく確認できました。\n\n最終更新日：" + new DateTime( 2020, 1, 2, 3, 4, 5 ).ToString(), Gui.Boxes[0] );
		Assert.Equal( 0, m_settings["Mode"] );
		Assert.Equal( port, m_settings["FtpPort"] );
		Type( "textBoxServerPath", "NONE.TTE" );
		Gui.Reset();
		Gui.Click( m_form, "buttonTest_Click" );
		// A missing file on a running server fails the FTP test.
		Assert.Contains( "FTP接続試験に失敗しました。", Gui.Boxes[0] );
		m_server.Kill();
		m_server.WaitForExit();

		port = Serve( "http.server", "--bind 127.0.0.1 {0}" );
		Control<RadioButton>( "radioButtonHttp" ).Checked = true;
		Type( "textBoxHttpServer", "127.0.0.1" );
		Type( "textBoxHttpPort", port.ToString() );
		Type( "textBoxServerPath", "EUDC.TTE" );
		Gui.Reset();
		Gui.Click( m_form, "buttonTest_Click" );
		// The HTTP box adds a line after the date, unlike the FTP and UNC boxes.
		Assert.StartsWith( "接続は正しく確認できました。\n\n最終更新日：" + new DateTime( 2020, 1, 2, 3, 4, 5 ).ToString() + "\nOK", Gui.Boxes[0] );
		m_server.Kill();
		m_server.WaitForExit();
		// Cleared so that Dispose does not try to kill the stopped server again.
		m_server = null;
		Gui.Reset();
		// With no server listening, the HTTP test fails.
		Gui.Click( m_form, "buttonTest_Click" );
		Assert.Contains( "HTTP接続試験に失敗しました。", Gui.Boxes[0] );

		Control<RadioButton>( "radioButtonUnc" ).Checked = true;
		// In UNC mode the server path is a file path read directly, and the success box has only
		// the date.
		Type( "textBoxServerPath", m_dir + "/EUDC.TTE" );
		Gui.Reset();
		Gui.Click( m_form, "buttonTest_Click" );
		Assert.Equal( "接続は正しく確認できました。\n\n最終更新日：" + new DateTime( 2020, 1, 2, 3, 4, 5 ).ToString(), Gui.Boxes[0] );
		Type( "textBoxServerPath", m_dir + "/NONE.TTE" );
		Gui.Reset();
		Gui.Click( m_form, "buttonTest_Click" );
		Assert.Contains( "指定のファイルが存在しません。", Gui.Boxes[0] );
	}

	[Fact]
	public void MakesThePackageOnTheDesktop()
	{
		// The package goes into GZaurus2Client on the desktop; an old EudcGetter.ini is put there
		// first so the test shows it gets overwritten.
		string package = Environment.GetFolderPath( Environment.SpecialFolder.DesktopDirectory ) + "/GZaurus2Client";
		Directory.CreateDirectory( package );
		File.WriteAllText( package + "/EudcGetter.ini", "old" );
		Open();
		Type( "textBoxFtpServer", "ftp.example" );
		Type( "textBoxUserid", "user" );
		Type( "textBoxPasswrd", "pass" );
		Control<CheckBox>( "checkBoxFtpPassive" ).Checked = true;
		Type( "textBoxServerPath", "fonts/EUDC.TTE" );
		Type( "textBoxEudcPath", "C:\\EUDC\\外字.TTE" );
		Gui.Click( m_form, "buttonMake_Click" );
		Assert.StartsWith( "パッケージの作成が完了しました。", Gui.Boxes[0] );
		// EudcGetter.exe and doc01__ from the program folder are copied, the latter as
		// クライアント設定.txt.
		Assert.Equal( File.ReadAllBytes( Gui.Bin + "/EudcGetter.exe" ), File.ReadAllBytes( package + "/EudcGetter.exe" ) );
		Assert.Equal( File.ReadAllText( Gui.Bin + "/doc01__" ), File.ReadAllText( package + "/クライアント設定.txt" ) );
		// The ini is read as Shift_JIS so the Japanese file name compares; the checked box writes
		// FTPpassive=1, the untouched port writes 21, and HTTPserver stays empty in FTP mode.
		Assert.Equal( new[] { "[Settings]", "FTPserver=ftp.example", "FTPpassive=1", "HTTPserver=", "Port=21", "UserID=user", "Password=pass",
			"ServerFileName=fonts/EUDC.TTE", "EudcFileName=C:\\EUDC\\外字.TTE" }, File.ReadAllLines( package + "/EudcGetter.ini", Encoding.GetEncoding( "Shift_JIS" ) ) );
		// Making the package also saves the settings.
		Assert.Equal( "ftp.example", m_settings["FtpServer"] );
	}
}
