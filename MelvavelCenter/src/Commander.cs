/*
 * Routes the owner window's commands: each public method starts a helper program from the startup
 * folder, shows a modal form, or creates or replaces the default management file. Launch is the
 * shared way to start a process. It shows start failures in a message box and returns null, so
 * callers can skip waiting on it. One busy flag is set when the editor process starts and cleared
 * by its Exited event. While it is set, LaunchGenerator and CopyMELVAVEL refuse to run. An empty
 * path means launching without arguments; any other path is wrapped by
 * MelvavelUtility.MakeLiteralPath first.
 */
using System;
using System.IO;
using System.Windows.Forms;

using TorleVio.Dev.Common;

namespace MelvavelCenter
{
	public class Commander
	{
		//------------------------------------------------------------------------
		// 各画像外字化クライアント標準パッケージ
		//
		const string APPCOMMON_EMC = "\\GZaurus2";

		//------------------------------------------------------------------------
		IWin32Window	m_owner = null;

		/// <summary>
		/// Non-null only while ShowAbout's modal dialog is open; it is disposed and reset to null
		/// as soon as the dialog closes.
		/// </summary>
		AboutForm		m_about = null;

		// 標準外字取り込みフォームセットモジュール
		ClientPkMakeForm	m_cmake = null;

		// 外字フォルダコントロールモジュール
		InitialEudcFolderForm	m_inie = null;

		/// <summary>
		/// Set by LaunchMelvavelEditor only when a process object comes back, and cleared by
		/// ExecMelvavelEditor when that process exits.
		/// </summary>
		bool m_MelvavelEditorBusy = false;
		public bool MelvavelEditorBusy { get{ return m_MelvavelEditorBusy; } }

		//------------------------------------------------------------------------
		public Commander( IWin32Window owner )
		{
			// Used as the parent for the message boxes and file dialogs; it is stored as given,
			// including null.
			m_owner = owner;
		}
		//------------------------------------------------------------
		// プログラム起動
		//
		System.Diagnostics.Process Launch( string pgm, string args )
		{
			System.Diagnostics.Process proc = null;
			try
			{
				// An empty args string picks the single-argument overload, so no argument string
				// reaches the program; a null args is not equal to "" and takes the two-argument
				// overload.
				if( args != "" )
					proc = System.Diagnostics.Process.Start(pgm, args );
				else
					proc = System.Diagnostics.Process.Start(pgm );
			}
			catch(Exception ex )
			{
				// On any start failure the user sees the program path and the exception text, and
				// the caller receives null.
				proc = null;
				MsgBox.Show(m_owner, pgm + "\nプログラムが起動出来ません。\n" + ex.Message.ToString(), "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error ); 
			}
			// Process.Start can also return null without throwing when it starts no new process,
			// so callers must test for null either way.
			return proc;
		}
		//------------------------------------------------------------
		// デフォルト外字ファイルパス取得
		//
		// [CommonApplicationData]\GZaurus2\MelvavelMgr.melvavel
		//
		public string GetDefaultMelvavelFile()
		{
			// 外字管理ファイルの標準設置場所
			string b = System.Environment.GetFolderPath( System.Environment.SpecialFolder.CommonApplicationData ) + APPCOMMON_EMC;
			// The resolved path is CommonApplicationData plus APPCOMMON_EMC plus
			// Def.DEFAULT_MELVAVEL_FILE. Only the folder is checked or created here; the file itself
			// may still be missing.
			if( Directory.Exists( b ) )
				return b + "\\" + Def.DEFAULT_MELVAVEL_FILE;

			// Reached only when the folder is missing: it tries to create the folder and falls
			// back to the startup folder if creation throws.
			try
			{
				 Directory.CreateDirectory( b );
				return b + "\\" + Def.DEFAULT_MELVAVEL_FILE;
			}
			catch( Exception )
			{
			}
			// Fallback path, e.g. when the shared folder cannot be created: the same file name
			// placed next to the executable.
			return System.Windows.Forms.Application.StartupPath + "\\" + Def.DEFAULT_MELVAVEL_FILE;

		}
		//------------------------------------------------------------
		// 標準外字管理ファイル動作確認
		//
		public string CheckDefaultMelvavelFile()
		{
			// An empty return means success or that the file already existed. Otherwise it holds
			// the error text reported by MelvavelStream.
			string result = "";
			// Calling this also creates the shared folder if needed, as a side effect of
			// GetDefaultMelvavelFile.
			string fnm = GetDefaultMelvavelFile();	// 外字管理ファイルパス

			// 外字管理ファイルが無い場合は空のファイルを作る
			if( !File.Exists( fnm ) )
			{
				// The notice appears before creation is tried, so the user sees it even if
				// creation then fails.
				MsgBox.Show(m_owner, "標準外字管理ファイルが存在ないので作成します。", "通知", MessageBoxButtons.OK, MessageBoxIcon.Information);

				// ストリームの作成
				MelvavelStream hMelvavelStream = new MelvavelStream( fnm, Def.DEFAULT_BITMAPSIZE, false );

				// 作成エラーチェック
				result = hMelvavelStream.ErrMessage;

				// ストリーム切断
				hMelvavelStream.Close();
				// Close and Dispose run whatever the error text is, so the stream is released
				// before the result is returned.
				hMelvavelStream.Dispose();
			}
			return result;
		}

		//------------------------------------------------------------
		// ファイル指定して実行
		//
		public void ChangeEudc()
		{
			OpenFileDialog hOpenDialog = new OpenFileDialog();
			hOpenDialog.Filter = "TTEファイル(*.tte)|*.tte";
			hOpenDialog.Title = "リンクする外字ファイルを選択してください";
			if( hOpenDialog.ShowDialog( m_owner ) == DialogResult.OK )
			{
				string	cmd = Application.StartupPath + "\\EudcChanger.exe";
				// The chosen .tte path is wrapped by MakeLiteralPath and appended after the fixed
				// switches passed to EudcChanger.exe.
				string	args = "/s: /e:" + MelvavelUtility.MakeLiteralPath( hOpenDialog.FileName );
				System.Diagnostics.Process proc = Launch( cmd, args );
				if( proc != null )
				{
					// Blocks the UI thread until EudcChanger exits, so the relink has finished
					// when this method returns.
					proc.WaitForExit();
				} 
			}
		}
		//------------------------------------------------------------
		// EUDC.TTE/EUDC.EUF で開く
		//
		public void ChangeDefaultEudc()
		{
			if( DialogResult.Yes != MsgBox.Show(m_owner, "全てのフォントにリンクする外字を Windows 標準の EUDC.TTE に戻しますか？\n\n外字作成は現在リンク中の外字に対して処理します。", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question ) )
				return;

			// 指定ファイル存在チェック
			string strTTEFilePath = MelvavelUtility.GetFontsFolderPath() + "\\EUDC.TTE";
			string strEUFFilePath = MelvavelUtility.GetFontsFolderPath() + "\\EUDC.EUF";

			// Missing files only produce warnings; the method still goes on to relink.
			if( !File.Exists(strTTEFilePath) )
				MsgBox.Show(m_owner, "Windows標準外字「EUDC.TTE」が Fontsパスに存在しません。\nWindows外字エディタを起動すると新規作成になります。", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning); 

			if( !File.Exists(strEUFFilePath) )
				MsgBox.Show(m_owner, "Windows標準外字「EUDC.EUF」が Fontsパスに存在しません。\n「EUDC.TTE」のみ存在する場合はWindows外字エディタで修正はできません。", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning); 

			// Windows標準外字にリンク
			string	cmd = Application.StartupPath + "\\EudcChanger.exe";
			// Only the bare file name is passed here; strTTEFilePath and strEUFFilePath serve just
			// the existence checks above.
			string	args = "/s: /e:" + MelvavelUtility.MakeLiteralPath( "EUDC.TTE" );
			System.Diagnostics.Process proc = Launch( cmd, args );
			if( proc != null )
			{
				proc.WaitForExit();
			} 

			return;
		}

		//------------------------------------------------------------
		// 外字管理ファイル編集プログラム起動
		//
		public void LaunchMelvavelEditor( string iPath )
		{
			if( this.MelvavelEditorBusy )
			{
				MsgBox.Show(m_owner, "既に外字管理ファイル編集プログラムは起動しています。", "通知", MessageBoxButtons.OK, MessageBoxIcon.Information); 
				return;
			}

			string	cmd = Application.StartupPath + "\\MelvavelEditor.exe";
			System.Diagnostics.Process proc = null;
			// An empty path starts the editor with no argument; any other value becomes a single
			// literal path argument.
			switch( iPath )
			{
				case "":	proc = Launch( cmd, "" );	break;
				default:	proc = Launch( cmd, MelvavelUtility.MakeLiteralPath( iPath ) );	break;
			}
			if( proc != null )
			{
				// Because the flag is set only when a process object exists, a failed launch
				// leaves the editor marked idle.
				this.m_MelvavelEditorBusy = true;
				// The handler is attached before EnableRaisingEvents, so an editor that has already
				// exited by then still raises Exited and clears the busy flag.
				proc.Exited += new EventHandler( this.ExecMelvavelEditor );
				proc.EnableRaisingEvents = true;
			} 

			return;
		}
		/// <summary>
		/// Exited handler for the editor process; it ignores its arguments and only clears the busy
		/// flag, which lets LaunchGenerator and CopyMELVAVEL run again.
		/// </summary>
		public void ExecMelvavelEditor( object sender, EventArgs e )
		{
			this.m_MelvavelEditorBusy = false;
		}

		//------------------------------------------------------------
		// 外字作成ジェネレータ起動
		//
		public void LaunchGenerator( string iGeneratorExe, string iPath )
		{
			// Generation needs the editor closed. While MelvavelEditorBusy is true this returns before
			// asking anything.
			if( this.MelvavelEditorBusy )
			{
				MsgBox.Show(m_owner, "外字管理ファイル編集プログラムを終了してから外字を作成して下さい。", "通知", MessageBoxButtons.OK, MessageBoxIcon.Information); 
				return;
			}

			// The prompt shows the currently linked font file from GetNowEudcFile; any answer
			// other than Yes cancels.
			if( DialogResult.Yes != MsgBox.Show(
				m_owner,
				TorleVio.Dev.Common.MelvavelUtility.GetNowEudcFile()
				+ "\n↑現在リンク中の外字に外字を作成します。"
				+ "\n外字作成中はＰＣの操作をしないで下さい。"
				+ "\n\n外字の作成を開始しますか？",
				"確認",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question ) )
				return;

			// The caller supplies the generator's file name, which is resolved in the startup
			// folder; the started process is neither tracked nor waited on.
			string	cmd = Application.StartupPath + "\\" + iGeneratorExe;
			switch( iPath )
			{
				case "":	Launch( cmd, "" );	break;
				default:	Launch( cmd, MelvavelUtility.MakeLiteralPath( iPath ) );	break;
			}
		}

		//------------------------------------------------------------
		// 外字ビュアー起動
		//
		public void LaunchViewer( string iPath )
		{
			// Fire-and-forget launch: the process result is discarded and start failures are
			// reported only by Launch.
			string	cmd = Application.StartupPath + "\\EudcViewer.exe";
			switch( iPath )
			{
				case "":	Launch( cmd, "" );	break;
				default:	Launch( cmd, MelvavelUtility.MakeLiteralPath( iPath ) );	break;
			}
		}

		//------------------------------------------------------------
		// 漢字ファインダー起動
		//
		public void KanjiFinder( string iPath )
		{
			// Same pattern as LaunchViewer, with a different executable in the startup folder.
			string	cmd = Application.StartupPath + "\\KanjiiFinder.exe";
			switch( iPath )
			{
				case "":	Launch( cmd, "" );	break;
				default:	Launch( cmd, MelvavelUtility.MakeLiteralPath( iPath ) );	break;
			}
		}

		//------------------------------------------------------------
		// 漢字ファインダー起動
		//
		public void KjUnihanFinder( string iPath )
		{
			// Same pattern as LaunchViewer, with a different executable in the startup folder.
			string	cmd = Application.StartupPath + "\\KjUnihanFinder.exe";
			switch( iPath )
			{
				case "":	Launch( cmd, "" );	break;
				default:	Launch( cmd, MelvavelUtility.MakeLiteralPath( iPath ) );	break;
			}
		}

		//------------------------------------------------------------
		// TTEからECM
		//
		public void LaunchConverter( string iPath )
		{
			if( DialogResult.Yes != MsgBox.Show(
				m_owner,
				"TTE/EUFファイルから外字管理ファイルを作成しますか？"
				+ "\n\n外字管理ファイルはTTE/EUFと同じファイル名で同じパスに拡張子[.MELVAVEL]として出力します。",
				"確認",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question ) )
				return;

			// Started without waiting, so this method returns before any conversion has finished.
			string	cmd = Application.StartupPath + "\\Eudc2MELVAVEL.exe";
			switch( iPath )
			{
				case "":	Launch( cmd, "" );	break;
				default:	Launch( cmd, MelvavelUtility.MakeLiteralPath( iPath ) );	break;
			}
		}
		//------------------------------------------------------------
		// moji2u起動
		//
		public void LaunchMojiFinder( string iProgramPath )
		{
			// Unlike the other launchers, the program path is used exactly as given and is not
			// resolved against the startup folder.
			this.Launch( iProgramPath, "" );
		}


		//------------------------------------------------------------
		// バージョン情報表示
		//
		public void ShowAbout()
		{
			if( m_about == null )
			{
				// バージョン情報フォーム起動
				m_about = new AboutForm( this );
				// ShowDialog is modal, so control returns here only after the form closes; it is
				// then disposed and the field cleared.
				m_about.ShowDialog();
				m_about.Dispose();
				m_about = null;
				return;
			}
			m_about.Activate();
		}
		//------------------------------------------------------------
		// 規定外字管理ファイル置換
		//
		public void CopyMELVAVEL()
		{
			if( this.MelvavelEditorBusy )
			{
				MsgBox.Show(m_owner, "外字管理ファイル編集プログラムが起動しています。\n終了してから処理して下さい。", "通知", MessageBoxButtons.OK, MessageBoxIcon.Information); 
				return;
			}
			// Button2 makes No the default, so pressing Enter cancels the replacement that
			// discards existing data.
			if( DialogResult.Yes != MsgBox.Show( m_owner, "規定の外字管理ファイルを置換すると今まで管理していた外字データは全て破棄されます。\nそれでも置換しますか？", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 ) )
				return;

			OpenFileDialog hOpenDialog = new OpenFileDialog();
			hOpenDialog.Filter = "ECMファイル(*.melvavel)|*.melvavel";
			hOpenDialog.Title = "「MELVAVEL」コピー元の外字管理ファイルを選択してください";
			if( hOpenDialog.ShowDialog( m_owner ) == DialogResult.OK )
			{
				try
				{
					// Overwrites whatever path GetDefaultMelvavelFile resolves, which may be the
					// startup-folder fallback; an existing file is replaced because overwrite is
					// true.
					File.Copy( hOpenDialog.FileName, GetDefaultMelvavelFile(), true );
				}
				catch( Exception ex )
				{
					MsgBox.Show(m_owner, hOpenDialog.FileName+"\n規定外字管理ファイルへの上書きができません。\n" + ex.Message.ToString(), "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error ); 
				}
			} 
		}
		//------------------------------------------------------------
		// クライアントパッケージ作成
		//
		public void MakeClientPackage()
		{
			if( m_cmake == null )
			{
				m_cmake = new ClientPkMakeForm();
				// Modal like ShowAbout; the form is disposed and the field reset once the dialog
				// closes.
				m_cmake.ShowDialog();
				m_cmake.Dispose();
				m_cmake = null;
				return;
			}
			m_cmake.Activate();
		}
		//------------------------------------------------------------
		// Windows外字エディタ起動
		//
		public void EudcEditLaunch()
		{
			if( DialogResult.Yes != MsgBox.Show( m_owner, "外字管理ファイルにて外字管理中は、Windows外字エディタを起動して編集しても外字作成すると変更外字は無効になります。\nWindwos外字エディタを起動しますか？", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 ) )
				return;

			// Started by bare name, so Process.Start resolves eudcedit.exe rather than the startup
			// folder.
			this.Launch( "eudcedit.exe", "" );
		}

		//------------------------------------------------------------
		// ヘルプ表示
		//
		public void ShowHelp()
		{
			try
			{
				string fnm = Application.StartupPath + "\\Readme.html";
				// Process.Start on an .html file relies on shell execution to open the associated
				// program; failures are shown in a message box and not rethrown.
				System.Diagnostics.Process.Start( fnm );
			}
			catch( Exception ex )
			{
				MsgBox.Show(m_owner, "ヘルプが表示できません。\n" + ex.Message.ToString(), "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error ); 
			}
		}
		//------------------------------------------------------------
		// 標準外字取り込みフォームセットモジュール起動
		//
		public void EudcInitial()
		{
			// 標準外字取り込みフォームセット
			if( m_inie == null )
			{
				m_inie = new InitialEudcFolderForm();
				// Modal like ShowAbout; disposal and reset follow as soon as the dialog closes.
				m_inie.ShowDialog();
				m_inie.Dispose();
				m_inie = null;
				return;
			}
			m_inie.Activate();
		}
	}
}
