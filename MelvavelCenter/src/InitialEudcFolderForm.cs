/*
 * Copies EUDC.TTE and EUDC.EUF from the Windows fonts folder into a folder the user picks, then
 * runs EudcChanger.exe from the program folder to link the copied TTE. Every failure shows an
 * error and returns, so the dialog closes with OK only when every step succeeds.
 */
using System;
using System.IO;
using System.Windows.Forms;
using TorleVio.Dev.Common;

namespace MelvavelCenter
{
	/// <summary>
	/// 外字を初期化後リンクする：Windows 標準の EUDC.TTE / EUDC.EUF を指定フォルダにコピーし、
	/// コピーした EUDC.TTE を全てのフォントにリンクする
	/// </summary>
	public class InitialEudcFolderForm : Form
	{
		private Label		label1;
		private TextBox		textBoxFolder;
		private Button		buttonBrowse;
		private Button		buttonOK;
		private Button		buttonCancel;

		public InitialEudcFolderForm()
		{
			InitializeComponent();
			Icon = MelvavelUtility.GetMelvavelIcon1();
		}

		// フォルダ選択
		private void buttonBrowse_Click( object sender, EventArgs e )
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			dlg.Description = "外字を置くフォルダを選択してください";
			dlg.SelectedPath = textBoxFolder.Text;
			if( dlg.ShowDialog( this ) == DialogResult.OK ) {
				textBoxFolder.Text = dlg.SelectedPath;
			}
		}

		// 初期化してリンク
		private void buttonOK_Click( object sender, EventArgs e )
		{
			string folder = textBoxFolder.Text.Trim();
			// An empty box fails here too, since it is not an existing directory.
			if( !Directory.Exists( folder ) ) {
				MsgBox.Show( this, "[" + folder + "]\nフォルダが存在しません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error );
				return;
			}
			// Windows標準外字のコピー
			foreach( string fnm in new string[] { "EUDC.TTE", "EUDC.EUF" } ) {
				string src = MelvavelUtility.GetFontsFolderPath() + "\\" + fnm;
				// Each file is checked just before its copy, so a missing EUDC.EUF leaves an
				// already copied EUDC.TTE in place.
				if( !File.Exists( src ) ) {
					MsgBox.Show( this, src + "\nWindows標準外字が存在しません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error );
					return;
				}
				try {
					// Overwrites any EUDC file already in the folder.
					File.Copy( src, folder + "\\" + fnm, true );
				}
				catch( Exception ex ) {
					MsgBox.Show( this, src + "\n外字のコピーに失敗しました。\n" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error );
					return;
				}
			}
			// コピーした外字にリンク
			string cmd = Application.StartupPath + "\\EudcChanger.exe";
			try {
				// Waits for the linker to exit, so OK is set only after it has finished; its exit
				// code is not checked.
				System.Diagnostics.Process.Start( cmd, "/s: /e:" + MelvavelUtility.MakeLiteralPath( folder + "\\EUDC.TTE" ) ).WaitForExit();
			}
			catch( Exception ex ) {
				MsgBox.Show( this, cmd + "\nプログラムが起動出来ません。\n" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error );
				return;
			}
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxFolder = new System.Windows.Forms.TextBox();
			this.buttonBrowse = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.label1.Location = new System.Drawing.Point(12, 12);
			this.label1.Size = new System.Drawing.Size(360, 16);
			this.label1.Text = "Windows標準の外字をコピーしてリンクするフォルダ：";
			this.textBoxFolder.Location = new System.Drawing.Point(12, 32);
			this.textBoxFolder.Size = new System.Drawing.Size(280, 19);
			this.buttonBrowse.Location = new System.Drawing.Point(298, 30);
			this.buttonBrowse.Size = new System.Drawing.Size(74, 23);
			this.buttonBrowse.Text = "参照(&B)...";
			this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
			this.buttonOK.Location = new System.Drawing.Point(218, 64);
			this.buttonOK.Size = new System.Drawing.Size(74, 23);
			this.buttonOK.Text = "実行(&O)";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(298, 64);
			this.buttonCancel.Size = new System.Drawing.Size(74, 23);
			this.buttonCancel.Text = "キャンセル(&C)";
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(384, 99);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBoxFolder);
			this.Controls.Add(this.buttonBrowse);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "外字を初期化後リンクする";
			this.ResumeLayout(false);
		}
	}
}
