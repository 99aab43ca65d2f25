/*
 * Automates the system's private-character editor (eudcedit.exe) so that glyph images stored in a
 * MELVAVEL management file are written into the current EUDC set, then checks the result. The
 * form's Load posts itself a message, and the whole job runs inside WndProc on the UI thread,
 * which keeps the window responsive through Application.DoEvents. MakeEudc starts the editor,
 * drives it with window messages code by code, pastes each image through the clipboard and saves.
 * VerifyEudc then compares the saved EUF data with the management file and sets an update flag on
 * each code that differs. The static editor handle, process and CodeGetter are shared between the
 * form and the nested class, so StartEudcEditor must run before a CodeGetter is built.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.IO;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using TorleVio.Dev.Common;
using KjUnihanFinder;		// for MyClipboardViewer

namespace EudcGenerator
{
	/// <summary>
	/// A borderless, topmost progress window with no control box, so the Stop button, which becomes
	/// "終了" at the end, is the only way to close it.
	/// </summary>
	public class FormEudcGenerator : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonStop;
		private System.Windows.Forms.Label labelInfo;
		private System.Windows.Forms.Label labelStatus;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Label labelTime;
		private System.Windows.Forms.Label labelVersion;

		/// <summary>
		/// The Load handler posts the first message so the job starts only after the window is
		/// shown; the second is posted by EndEudc or by an early failure, and its handler reports
		/// the outcome and closes the form.
		/// </summary>
		private const int WM_COMPLETED_TO_SHOW_WINDOW = 0x0410;	// 画面表示完了通知（Mono は WM_USER+1 を WM_MOUSE_ENTER に使う）
		private const int WM_FINISHED_TO_SHOW_WINDOW = 0x0402;	// 終了通知

		/// <summary>
		/// Filled by StartEudcEditor and read by CodeGetter, MakeEudc, MatchingCode and
		/// WaitEudcEdit; the getter and the stream are released and set back to null at the end of
		/// MakeEudc.
		/// </summary>
		private static System.Diagnostics.Process s_hProcess = null;	// 外字エディタ ProcessID
		private static IntPtr s_hWndEudcEdit = IntPtr.Zero;				// 外字エディタ ウインドウハンドル
		private static CodeGetter s_CodeGetter = null;					// 外字エディタ 外字コードゲッター
		private static MelvavelStream s_MelvavelStream = null;						// ECM外字管理ファイル

		/// <summary>
		/// 使用されているリソースを解放します
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナ生成コード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonStop = new System.Windows.Forms.Button();
			this.labelInfo = new System.Windows.Forms.Label();
			this.labelStatus = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.labelTime = new System.Windows.Forms.Label();
			this.labelVersion = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// buttonStop
			// 
			this.buttonStop.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.buttonStop.Cursor = System.Windows.Forms.Cursors.Hand;
			this.buttonStop.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonStop.ForeColor = System.Drawing.Color.White;
			this.buttonStop.Location = new System.Drawing.Point(72, 94);
			this.buttonStop.Name = "buttonStop";
			this.buttonStop.Size = new System.Drawing.Size(126, 21);
			this.buttonStop.TabIndex = 0;
			this.buttonStop.TabStop = false;
			this.buttonStop.Text = "処理中断";
			this.buttonStop.UseVisualStyleBackColor = true;
			this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
			// 
			// labelInfo
			// 
			this.labelInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labelInfo.ForeColor = System.Drawing.Color.Red;
			this.labelInfo.Location = new System.Drawing.Point(12, 10);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(246, 18);
			this.labelInfo.TabIndex = 1;
			this.labelInfo.Text = "外字データ作成中!!  PCの操作をしないで下さい";
			this.labelInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelStatus
			// 
			this.labelStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labelStatus.Font = new System.Drawing.Font("ＭＳ ゴシック", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.labelStatus.ForeColor = System.Drawing.Color.Turquoise;
			this.labelStatus.Location = new System.Drawing.Point(76, 51);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(119, 18);
			this.labelStatus.TabIndex = 2;
			this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// progressBar1
			// 
			this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.progressBar1.Location = new System.Drawing.Point(14, 73);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(244, 11);
			this.progressBar1.TabIndex = 3;
			this.progressBar1.Visible = false;
			// 
			// labelTime
			// 
			this.labelTime.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labelTime.ForeColor = System.Drawing.Color.White;
			this.labelTime.Location = new System.Drawing.Point(12, 28);
			this.labelTime.Name = "labelTime";
			this.labelTime.Size = new System.Drawing.Size(246, 18);
			this.labelTime.TabIndex = 4;
			this.labelTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelVersion
			// 
			this.labelVersion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labelVersion.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.labelVersion.ForeColor = System.Drawing.Color.White;
			this.labelVersion.Location = new System.Drawing.Point(12, 119);
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.Size = new System.Drawing.Size(246, 18);
			this.labelVersion.TabIndex = 5;
			this.labelVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// FormEudcGenerator
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(270, 140);
			this.ControlBox = false;
			this.Controls.Add(this.labelVersion);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.labelInfo);
			this.Controls.Add(this.buttonStop);
			this.Controls.Add(this.labelTime);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormEudcGenerator";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "外字作成処理 [EUDC版]";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.FormMain_Load);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.FormEudcGenerator_Paint);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 外字エディタの状態や外字コードを文字列や文字コードとして取得します
		/// </summary>
		public class CodeGetter : IDisposable
		{
			/// <summary>
			/// beSet:内容が有効であることのフラグ
			/// </summary>
			public bool beSet {
				get{
					return m_beSet;
				}
			}
			/// <summary>
			/// 内容が無効な時に設定されるエラーメッセージ
			/// </summary>
			public string ErrMessage {
				get{
					return m_ErrMessage;
				}
			}

			//-----------------------------------
			// ◆ 内部情報

			/// <summary>
			/// 外字エディタのステータスバーのハンドル
			/// </summary>
			protected IntPtr m_hWndStatusbar = IntPtr.Zero;
			/// <summary>
			/// バッファサイズ
			/// </summary>
			protected uint m_buffSize ;
			/// <summary>
			/// [共有メモリ] ステータスバー文字列格納 のインデックス
			/// </summary>
			protected IntPtr cons_staNo	= (IntPtr)1;
			/// <summary>
			/// [共有メモリ] プロセスハンドル
			/// </summary>
			protected IntPtr m_PrecRefH = IntPtr.Zero;
			/// <summary>
			/// [共有メモリ] プロセスハンドルアドレス
			/// </summary>
			protected IntPtr m_VirtualRet = IntPtr.Zero;
			/// <summary>
			/// [共有メモリ] バッファ
			/// </summary>
			protected byte[] m_memory;
			/// <summary>
			/// 内容が無効な時に設定されるエラーメッセージ
			/// </summary>
			protected string m_ErrMessage = "";
			/// <summary>
			/// 内容の有効フラグ
			/// </summary>
			private bool m_beSet = false;

			//-----------------------------------

			///<summary>構築子</summary>
			public CodeGetter()
			{
				// ステータスバーを探して、ステータスバー情報メッセージ取得準備

				// 外字編集画面のステータスバー検索
				m_hWndStatusbar = Api.FindWindowEx( s_hWndEudcEdit, IntPtr.Zero, "msctls_statusbar32", null );
				// Needs s_hWndEudcEdit to be set already; each failure stops the chain, leaves
				// beSet false and records ErrMessage, and callers must check beSet before using
				// the getter.
				if( m_hWndStatusbar == IntPtr.Zero )
					m_ErrMessage = "外字エディタのステータスバーが取得できません。";

				else {

					// ステータスバーに表示内容を更新させる
					Api.PostMessage( m_hWndStatusbar,0x000f, IntPtr.Zero, IntPtr.Zero );
					// A short pause after posting the refresh so the status bar can redraw before
					// its text length is queried.
					Thread.Sleep( 10 );

					// ステータスバーの文字列を取得するバッファサイズを問い合わせる
					m_buffSize	= (uint)(Int32)Api.SendMessage( m_hWndStatusbar, 0x0403 , cons_staNo, IntPtr.Zero );

					// 該当のプロセスを開く
					uint dwProcessID=0;
					Api.GetWindowThreadProcessId( m_hWndStatusbar, out dwProcessID);
					// The status bar is asked to copy its text to an address, and that address
					// must lie in the editor's process, so a block is allocated there with the
					// size returned just above.
					m_PrecRefH = Api.OpenProcess(0x0038, false, dwProcessID);	// VM_OPERATION|VM_READ|VM_WRITE

					if( m_PrecRefH == IntPtr.Zero )
						m_ErrMessage = "外字エディタのプロセスがオープンできません。";

					else {

						// 仮想メモリ領域をプロセス内に確保：MEM_COMMIT|MEM_RESERVE, PAGE_READWRITE
						m_VirtualRet=Api.VirtualAllocEx( m_PrecRefH, IntPtr.Zero,
							m_buffSize, 0x1000|0x2000, 0x04 );

						if( m_VirtualRet == IntPtr.Zero )
							m_ErrMessage = "外字エディタの共有エリアにメモリが確保できません。";

						else {
							// バッファ準備
							m_memory		= new byte[m_buffSize];

							// beSet becomes true only when the status bar, the process handle and
							// the remote block were all obtained.
							m_beSet			=true;
						}
					}
				}
			}

			/// <summary>
			/// 外字エディタの外字コードを取得し文字列として返す。
			/// </summary>
			/// <returns>取得した外字コードの文字列（ＨＥＸ表記） / エラー時は""</returns>
			public string GetNowCodeStr()
			{
				// Copies the local buffer into the remote block, asks the status bar to write its
				// text there and reads the block back. The bytes are decoded as code page 932, and
				// the first four hex digits that follow "コード" are taken. A failed step leaves the
				// result empty and sets ErrMessage.
				string ret ="";
				if( m_beSet ) {

					int nBytesWritten=0;
					if( Api.WriteProcessMemory( m_PrecRefH, m_VirtualRet, m_memory, m_buffSize, out nBytesWritten ) ) {

						// 外字４桁を、ステータスバーに中継バッファ上に取得するよう要求する
						Api.SendMessage( m_hWndStatusbar, 0x0402, cons_staNo, m_VirtualRet );

						// 中継バッファ上の情報をプロセス外の該当バッファに読み込む
						if( Api.ReadProcessMemory(m_PrecRefH, m_VirtualRet, m_memory,  m_buffSize, out nBytesWritten ) ) {

							// 先頭の４桁を取り出す
							string s=System.Text.Encoding.GetEncoding( 932 ).GetString( m_memory );

							// さらに'コ'で始まり４桁のHEX表記で終わる文字列を検索する
							Regex			p = new Regex( "コード.+?(?<gcd>[0-9A-Fa-f]{4})", RegexOptions.IgnoreCase );
							// The lazy ".+?" needs at least one character after "コード" and then
							// stops at the first four hex digits. For example, "コード: E005" yields
							// "E005".
							Match			m = p.Match( s );
							while( m.Success ) {
								ret = m.Groups["gcd"].Value;
								break;	// 単独に見つかるのはこれの一つだけ当てにしているので
							}
						}
						else
							m_ErrMessage = "外字エディタの共有情報を取得できません。";

					}
					else
						m_ErrMessage = "外字エディタの共有エリアが初期化できません。";

				}
				else
					m_ErrMessage = "外字エディタ情報取得の準備ができていません。";

				return ret;
			}

			/// <summary>
			/// 外字エディタの外字コードを取得し数値として返す。
			/// </summary>
			/// <returns>外字コード / エラー時は'0'</returns>
			public uint GetNowCode()
			{
				// Example: "E01D" parses to 0xE01D (57373). An empty or unparsable string gives 0,
				// which is below every target code, so MatchingCode then steps forward.
				uint	ret=0;
				string	buf = GetNowCodeStr();

				// 16進数表記を整数に変換
				if( buf!="" ) {
					try {
						ret = (uint) Convert.ToInt32(buf,16);
					}
					catch( Exception ) {
					}
				}

				return ret;
			}

			/// <summary>
			/// リソースの解放
			/// </summary>
			public void Dispose()
			{
				// 仮想メモリ領域を開放する：MEM_RELEASE
				if( m_PrecRefH != IntPtr.Zero && m_VirtualRet != IntPtr.Zero )
					Api.VirtualFreeEx( m_PrecRefH, m_VirtualRet ,0 ,0x8000 );
				// Frees the remote block before closing the process handle it belongs to, then
				// zeroes both so a second call does nothing.
				if( m_PrecRefH != IntPtr.Zero )
					Api.CloseHandle( m_PrecRefH );

				m_PrecRefH=IntPtr.Zero;
				m_VirtualRet=IntPtr.Zero;
			}

		}

		/// <summary>
		/// The clipboard viewer is attached before the controls are built; its change event is what
		/// ends the wait in BmpClipboardCopy.
		/// </summary>
		public FormEudcGenerator( string iMelvavelPath )
		{
			m_MelvavelPath = iMelvavelPath;
			m_viewer = new MyClipboardViewer( this );
			m_viewer.ClipboardHandler += new cbEventHandler( OnClipBoardChanged );
			InitializeComponent();
		}

		/************************************************************************/
		private string m_ErrMessage="";						// エラーメッセージ発生時の内容格納場所
		/// <summary>
		/// When empty, WndProc asks for the file with an open dialog.
		/// </summary>
		private string m_MelvavelPath="";							// MELVAVEL-EUDCデータファイル
		private string m_EufPath="";							// EUF-EUDC保存パス
		/// <summary>
		/// Taken from the management stream at the end of MakeEudc, after the stream is released,
		/// so that VerifyEudc can reopen the file and size its buffers.
		/// </summary>
		private int m_SaveBitmapSize;							// ベリファイ用の画像サイズ
		private State m_State;								// 実行状態
		private int m_count;									// 進行度・外字カウンタ
		private int m_UpdateCount;							// 実質作成された外字カウンタ
		private MyClipboardViewer m_viewer;					// クリップボード監視
		/// <summary>
		/// Set true just before the clipboard is written and cleared by OnClipBoardChanged.
		/// </summary>
		private bool m_viewerWait;								// クリップボード更新待ちフラグ
		/// <summary>
		/// Read by the finish handler to choose between the plain and the warning completion
		/// message.
		/// </summary>
		private int m_unMatchCnt;								// ベリファイ不整合件数

		/// <summary>
		/// A posted message rather than a direct call, so the job runs only after the window has
		/// been shown.
		/// </summary>
		private void FormMain_Load(object sender, System.EventArgs e)
		{
			// 画面表示後すぐに外字作成
			Api.PostMessage( Handle ,WM_COMPLETED_TO_SHOW_WINDOW ,IntPtr.Zero ,IntPtr.Zero);

			this.Icon = MelvavelUtility.GetMelvavelIcon1();
		}

		/// <summary>
		/// In the running state this only sets Cancel; MakeEudc sees it at the top of its next loop
		/// pass, since DoEvents lets this handler run during the loop.
		/// </summary>
		private void buttonStop_Click(object sender, System.EventArgs e)
		{
			if( buttonStop.Text=="終了" )
				this.Close();

			m_State  = State.Cancel;
		}

		// ClipboardViewerで画像取り込み検出用
		private void OnClipBoardChanged( object sender ,ClipboardEventArgs args )
		{
			// Runs on any clipboard change, not only the one made by BmpClipboardCopy.
			m_viewerWait = false;
		}

		// 親プロセスとのやりとり用INVOKE
		protected override void WndProc(ref Message m)
		{
			#region 外字作成 [CallBack]
			// Runs the whole job: choose and check the management file, derive and check the EUF
			// path, keep the machine awake, build, verify when the build completed, then post the
			// finish message through EndEudc.
			if( m.Msg == WM_COMPLETED_TO_SHOW_WINDOW ) {
				// 外字ＥＣＭデータファイルの検索

				HandleRef hwndFrom	= new HandleRef(this, this.Handle);

				// ECMファイルパス決定
				if( m_MelvavelPath=="" ) {
					// Cancelling the dialog sets Abort, and the finish handler shows no message
					// box for that state.
					OpenFileDialog oDlg=new OpenFileDialog();
					oDlg.Filter="外字管理ファイル(*.melvavel)|*.melvavel";
					oDlg.Title="外字管理ファイルを選択してください";
					if( oDlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK )
						m_MelvavelPath=oDlg.FileName;

					else {
						m_ErrMessage="ファイルが選択されませんでした。";
						m_State = State.Abort;
						Api.PostMessage( (IntPtr)hwndFrom	,WM_FINISHED_TO_SHOW_WINDOW ,IntPtr.Zero ,IntPtr.Zero);
						return;
					}
				}

				// ECMファイル確認
				if( !File.Exists( m_MelvavelPath ) ) {
					// Each early exit posts the finish message itself, because EndEudc is never
					// reached on these paths.
					m_State = State.Err;
					m_ErrMessage = m_MelvavelPath + "\n外字管理ファイルが存在しません。\n起動パラメタに正しいECMファイルを指定して下さい。";
					Api.PostMessage( (IntPtr)hwndFrom	,WM_FINISHED_TO_SHOW_WINDOW ,IntPtr.Zero ,IntPtr.Zero);
					return;
				}

				// EUFファイルパス決定
				m_EufPath = MelvavelUtility.GetNowEudcFile();	// *.TTE か *.EUF を返す
				// A bare "EUDC.TTE" is taken from the Fonts folder. Any other path has its
				// three-letter extension replaced, e.g. "D:\f\EUDC.TTE" becomes "D:\f\EUDC.EUF".
				// No link at all leaves no EUF, refused below.
				if( m_EufPath == null )
					m_EufPath = "";
				else if( m_EufPath.ToUpper()=="EUDC.TTE" )
					m_EufPath = MelvavelUtility.GetFontsFolderPath()+@"\EUDC.EUF";
				else
					m_EufPath= m_EufPath.Substring( 0 ,m_EufPath.Length-3 ) + "EUF";

				// EUFファイル確認
				if( !File.Exists( m_EufPath ) ) {
					m_State = State.Err;
					m_ErrMessage = m_EufPath+"\n対象外字のEUFファイルが存在しません。\n"
						+ MelvavelUtility.GetNowEudcFile() + "\n↑この外字を作成することは出来ません。";
					Api.PostMessage( (IntPtr)hwndFrom	,WM_FINISHED_TO_SHOW_WINDOW ,IntPtr.Zero ,IntPtr.Zero);
					return;
				}

				// プログレスバー
				Api.SetThreadExecutionState(Api.ExecutionState.SystemRequired | Api.ExecutionState.DisplayRequired | Api.ExecutionState.Continuous);
				// Stops sleep and display power-off for the length of the job; the call after
				// verification, with Continuous alone, clears those requirements again.
				this.Update();
				progressBar1.Visible = true;
				progressBar1.Minimum =0;
				progressBar1.Value 	 =0;
				// SetProgressBarMax adds 1, so the maximum equals the number of codes from 0xE000
				// to GAIJI_END_ADDR inclusive.
				this.SetProgressBarMax( Def.GAIJI_END_ADDR - 0xe000);
				this.labelTime.Text = DateTime.Now.ToString("処理開始 - HH:mm:ss");

				// 外字作成本体処理
				MakeEudc();

				// ベリファイ
				if( m_State == State.Completed ) {
					this.labelInfo.Text = "外字ベリファイ";
					this.Update();
					progressBar1.Visible = true;
					progressBar1.Minimum =0;
					progressBar1.Value 	 =0;
					// Only a build that reached Completed is verified, and verification may change
					// the state to Err.
					m_unMatchCnt = VerifyEudc();
				}

				// 休止禁止執行状態解除
				Api.SetThreadExecutionState( Api.ExecutionState.Continuous );

				// 終了処理
				EndEudc();
			}
			#endregion

			#region 終了処理 [CallBack]
			else if( m.Msg == WM_FINISHED_TO_SHOW_WINDOW ) {	// 終了通知

				HandleRef hwndFrom	= new HandleRef(this, this.Handle);

				// Outcome handling: Cancel reports how many glyphs were written, Abort shows
				// nothing, Completed shows the completion messages, and any other state shows
				// m_ErrMessage.
				Api.SetForegroundWindow( (IntPtr)hwndFrom );
				buttonStop.Text = "終了";
				if( m_State == State.Cancel ) {
					MsgBox.Show( this,m_UpdateCount.ToString() + " 件で外字作成は中断しました。\n"
						+"外字データは途中まで作成されてます。","作成中断",MessageBoxButtons.OK, MessageBoxIcon.Information);
				}

				else if( m_State != State.Abort && m_State != State.Completed ) {
					MsgBox.Show( this,m_ErrMessage,"エラー",MessageBoxButtons.OK, MessageBoxIcon.Error );
				}

				else if( m_State == State.Completed ) {
					progressBar1.Visible = false;
					this.labelTime.Text = this.labelTime.Text + DateTime.Now.ToString("　　終了 - HH:mm:ss");
					this.labelInfo.Text = "外字作成";

					// In trial mode both loops stop after 0xE01D, which is 30 codes (0xE000 to
					// 0xE01D).
					if( Program.isReg == false )
						MsgBox.Show( this, "試用モードのため先頭から３０件のみ処理しました。\n"
							+ "全ての外字を処理するにはライセンスの登録が必要です。", "通知"
							,MessageBoxButtons.OK, MessageBoxIcon.Information );
					// A mismatch count above zero means those codes were flagged for update, so
					// running the job again rewrites only them.
					if( m_unMatchCnt==0 )
						MsgBox.Show( this,m_UpdateCount.ToString() + " 件の外字作成が完了しました。","作成完了",MessageBoxButtons.OK, MessageBoxIcon.Information);
					else
						MsgBox.Show( this	,m_UpdateCount.ToString() + " 件の外字作成が完了しました。\n"
										+ "照合の結果" + m_unMatchCnt.ToString() + " 件の不整合があります。\n\n"
										+ "不整合を解消するために再度外字作成を行ってみてください。\n"
										+ "再処理では不整合の外字のみ再作成します。","作成完了",MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				this.Close();
			}
			#endregion

			// Both custom messages, and all others, still go through the base handler.
			base.WndProc(ref m);
		}

		// ステータスバー表示
		private void SetStatus( string text )
		{
			this.labelStatus.Text = text;
		}

		// 外字エディタのバージョン表示
		private void SetVersion( string text )
		{
			this.labelVersion.Text = "Eudcedt.exe Ver-" + text;
		}

		// プログレスバー 更新
		private void SetProgressBarUpdate()
		{
			this.progressBar1.Value += 1;
		}
		private void SetProgressBarMax( int cnt )
		{
			// Example: cnt 0x1FF gives a maximum of 0x200, one step for each code including the
			// last.
			this.progressBar1.Maximum = cnt + 1;
		}

		// クリップボードclear,set,check
		private bool BmpClipboardCopy(Bitmap bmp)
		{
			// Puts the glyph on the clipboard as a 1-bit DIB. A copy converted to mono is used
			// when the source is not 1bpp. Returns true only if the viewer reported a change and
			// the clipboard then offers a Bitmap format.
			bool ret = false;

			// Ｂｉｔｍａｐ Ｔｙｐｅ取得
			Bitmap convSrc=null;
			if( bmp.PixelFormat != PixelFormat.Format1bppIndexed ) {
				// 白黒１ｂｉｔ以外は白黒１ｂｉｔに変換
				BmpUtil.TransformToMono( bmp ,ref convSrc );
			}

			// Ｂｉｔｍａｐをクリップボードにコピー
			MemoryStream msTotal = new MemoryStream();
			MemoryStream msBmp = new MemoryStream();
			if( convSrc != null )	convSrc.Save(msTotal, ImageFormat.Bmp);	// 変換したBMPを使う
			else					bmp.Save(msTotal, ImageFormat.Bmp);		// 元データを使う

			// BITMAPFILEHEADER分カットしビットマップ情報のみ抽出
			byte[] totalMem	= msTotal.GetBuffer();
			// A saved BMP starts with the 14-byte BITMAPFILEHEADER, and a DIB clipboard entry
			// starts at the BITMAPINFOHEADER that follows it, so the first 14 bytes are skipped.
			msBmp.Write( totalMem   ,14      ,(int)msTotal.Length-14 );

			// クリップボードにBitmapデータを入れる
			int tryCnt=100;
			Clipboard.Clear();
			// The flag is raised after Clear and before SetData, so only the change made by
			// SetData, or a later one, can release the wait.
			m_viewerWait	= true;
			Clipboard.SetData("DeviceIndependentBitmap", msBmp);
			Application.DoEvents();

			// チェックしつつ、イベント通知を待つ≒クリップボードが更新されることを待つ
			for( ; m_viewerWait==true && tryCnt>0; tryCnt-=1 ) {
				Thread.Sleep(10);
				Application.DoEvents();
			}
			// The wait allows up to 100 × 10 ms, about one second, with messages pumped so the
			// viewer event can arrive.
			ret = !m_viewerWait;

			msTotal.Dispose();
			msBmp.Dispose();
			if( convSrc!=null )	convSrc.Dispose();

			if( ret == true ) {
				// さらにクリップボードに画像が取り込まれている事を確認しトドメを刺す
				IDataObject data = Clipboard.GetDataObject();
				// A final check that the clipboard holds a bitmap after the change event.
				if( !data.GetDataPresent( DataFormats.Bitmap ) )
					ret=false;
			}

			return ret;
		}

		// 外字製作本体処理
		private void MakeEudc()
		{
			// The state moves from Preapering to Working to Completed; Err or Cancel can replace
			// it at any step. Each preparation block runs only while the state is still
			// Preapering.
			m_State=State.Preapering;
			m_ErrMessage="";
			m_count	=0;
			m_UpdateCount=0;
			this.SetStatus("準備中");

			// 外字エディタの起動
			string message = this.StartEudcEditor();
			if( message!= "" ) {
				m_ErrMessage="外字エディタの準備に失敗しました。\n詳細："+ message;
				m_State = State.Err;
			}

			// 外字エディタ操作用にCodeGetter生成
			if( m_State == State.Preapering ) {
				// Must follow StartEudcEditor, because the constructor searches under
				// s_hWndEudcEdit.
				s_CodeGetter = new CodeGetter();
				if( s_CodeGetter.beSet == false ) {
					m_ErrMessage="外字エディタの準備に失敗しました。\n詳細："+ s_CodeGetter.ErrMessage;
					m_State = State.Err;
				}
			}

			// 外字ECMファイル生成
			if( m_State == State.Preapering ) {
				try {
					s_MelvavelStream = new MelvavelStream( m_MelvavelPath );
					if( s_MelvavelStream.beSet == false ) {
						m_ErrMessage="外字管理ファイル読込の準備に失敗しました。\n詳細："+ s_MelvavelStream.ErrMessage;
						m_State = State.Err;
					}
				}
				catch( Exception ex ) {
					m_ErrMessage=m_MelvavelPath + "\n外字管理ファイルが開けません。\n" + ex.Message.ToString();
					m_State = State.Err;
				}
			}

			if( m_State == State.Preapering ) {

				// The bitmap is allocated once at the stream's glyph size and refilled by
				// GetBitmap for each code.
				m_State=State.Working;

				// Update対象の外字情報をECMから取得　※新規外字のみを対象とする
				Bitmap bmp = new Bitmap( s_MelvavelStream.BitmapSize ,s_MelvavelStream.BitmapSize );
				// updateFlg=2 には外字画像をECMから復活してます
				s_MelvavelStream.GetStatus();

				this.SetProgressBarMax( Def.GAIJI_END_ADDR - 0xe000);
				// The loop walks every code and, before each, stops on Cancel or at the trial
				// limit. For each code it moves the editor to it, reads the glyph, resets the
				// editor for codes returned as 10 or more, pastes for 11, and saves.
				for( char code=(char)0xe000 ;code<=Def.GAIJI_END_ADDR ;code++ ) {

					// 中断、または試用モードの件数上限
					if(m_State == State.Cancel || (!Program.isReg && code > 0xe01d) ) break;

					// The editor has to show exactly this code before anything is pasted or saved,
					// otherwise the glyph would land on another code, so a failed match ends the
					// run with Err.
					if( MatchingCode( code ) ) {

						Application.DoEvents();
						this.SetStatus( "外字：" + Convert.ToString((int)code,16).ToUpper() );
						this.SetProgressBarUpdate();

						// 変更対象データを抽出
						int ret=s_MelvavelStream.GetBitmap( code, ref bmp );

						// 管理ファイルの中に　updateフラグのたっているものを探し外字登録
						if( ret >= 0 ) {
							// 対象外字以外はスキップ
							if( ret >= 10 ) {

								// '空白文字'をエディタに読ませて一旦リセット
								Api.PostMessage( s_hWndEudcEdit ,0x111, (IntPtr)32797, IntPtr.Zero ) ;	// '空白文字'にカレント移動
								// Waits up to 10 × 100 ms for the "文字のコピー" dialog opened by the
								// command above, then confirms it with Return.
								int tryCnt=10;
								IntPtr hwndSubCopy = IntPtr.Zero;
								for( ; hwndSubCopy==IntPtr.Zero && tryCnt>0; hwndSubCopy = Api.FindWindow( null, "文字のコピー") ,tryCnt-=1 ) {
									Thread.Sleep( 100 );
								}
								if( hwndSubCopy != IntPtr.Zero ) {
									Api.SetForegroundWindow( hwndSubCopy );
									Api.PostMessage( hwndSubCopy, 0x100, (IntPtr)(int)System.Windows.Forms.Keys.Return, IntPtr.Zero ) ;	// OKで閉じる
								}
								else {
									m_ErrMessage="外字エディタのクリア（空白文字コピー）に失敗しました。\n外字コード："+ Convert.ToString((int)code,16);
									m_State = State.Err;
									break;
								}
								// Waits for the editor to go idle after the dialog closes, before
								// the paste or the save.
								this.WaitEudcEdit();

								// 外字画像をクリップボード経由で貼り付け
								if( ret == 11 ) {
									// クリップボードにコピー
									if( !BmpClipboardCopy( bmp ) ) {
										m_ErrMessage="クリップボードへのコピーに失敗しました。\n外字コード："+ Convert.ToString((int)code,16);
										m_State = State.Err;
										break;
									}

									// 貼り付け;	'切り取り'
									for( int i=0; i<2; i++ ) {
										// The same editor command is sent twice, each time
										// followed by a wait for idle.
										Thread.Sleep(100);
										Api.SetForegroundWindow(s_hWndEudcEdit);
										Api.SendMessage( s_hWndEudcEdit ,0x111, (IntPtr)32779, IntPtr.Zero );
										this.WaitEudcEdit();	// 操作完了待ち
									}
								}

								// 保存；後は保存が行われる迄じっと待つ
								bool saved=false;
								// Each pass sends save and counts it done once the EUF file's
								// last-write time differs from the one taken before the first
								// pass; up to 5 passes are made, with 100 ms between failures.
								tryCnt=5;
								DateTime dt=File.GetLastWriteTime( m_EufPath );					// 保存前の日付を覚えておく
								for( ;saved==false && tryCnt>0; tryCnt-=1 ) {
									Api.SendMessage( s_hWndEudcEdit ,0x111, (IntPtr)32781, IntPtr.Zero );	// save
									TimeSpan ts = File.GetLastWriteTime( m_EufPath ) - dt;	// 保存後の日付 - 保存前の日付
									this.WaitEudcEdit();	// 保存指示に応答する時間
									if( ts==TimeSpan.Zero )
										Thread.Sleep(100);		// 保存が終わるまでしばし猶予
									else
										saved=true;
								}
								if( !saved ) {
									m_ErrMessage="外字の保存に失敗しました。\n外字コード："+ Convert.ToString((int)code,16);
									m_State = State.Err;
									break;
								}
								// Counts only the codes that were actually saved; codes returned
								// below 10 are skipped and not counted.
								m_UpdateCount++;
							}
							else
								Thread.Sleep(5);
						}
						else {
							m_ErrMessage="外字管理ファイル読込に失敗しました。(rinf="+ ret.ToString() +")\n詳細："+ s_MelvavelStream.ErrMessage;
							m_State = State.Err;
							break;
						}
						// Counts every code that matched, whether it was written or skipped.
						m_count+=1;
					}
					else {
						m_ErrMessage="外字エディタの外字コードとマッチできません。\n外字コード："+ Convert.ToString((int)code,16);
						m_State = State.Err;
						break;
					}
				}

				// The editor is closed and the resources released on every path, including errors
				// and cancel.
				bmp.Dispose();
			}

			// 起動した外字エディタを終了させる
			Api.PostMessage( s_hWndEudcEdit ,0x10 ,IntPtr.Zero ,IntPtr.Zero );

			// ベリファイ用に画像サイズを保存しておく
			m_SaveBitmapSize = s_MelvavelStream!=null ? s_MelvavelStream.BitmapSize : 0;

			// リソース解放
			if( s_CodeGetter!=null )	s_CodeGetter.Dispose();
			// Released and set to null here; VerifyEudc opens its own stream with
			// m_SaveBitmapSize.
			if( s_MelvavelStream!=null ) {
				s_MelvavelStream.Close();
				s_MelvavelStream.Dispose();
			}
			s_CodeGetter=null;
			s_MelvavelStream =null;

			// 命令結果
			if( m_State == State.Working ) {
				// Working becomes Completed only if the loop ended with no break for error or
				// cancel.
				m_State=State.Completed;
				this.SetStatus("処理終了");
			}
			else if( m_State == State.Cancel ) {
				this.SetStatus("処理中断");
			}
			else {
				this.SetStatus("エラー中止");
			}

		}

		// 親プロセスに終了通知する
		private void EndEudc()
		{
					// Posted rather than handled directly, so the finish handler runs after
					// WndProc returns from the current message.
					HandleRef hwndFrom	= new HandleRef(this, this.Handle);
					Api.PostMessage( (IntPtr)hwndFrom	,WM_FINISHED_TO_SHOW_WINDOW ,IntPtr.Zero ,IntPtr.Zero);
		}

		private string StartEudcEditor()
		{
			// Returns "" on success, or the first failure's message; each later step runs only
			// while the message is still empty. It refuses when an editor window is already open
			// under either title, including the trailing space.
			string ret="";

			// 外字エディタが既に起動していないか確認
			s_hWndEudcEdit = Api.FindWindow(null, "外字エディタ ");
			if( s_hWndEudcEdit != IntPtr.Zero ) {
				ret="外字エディタ EUDCEDI.EXE が既に起動しています。";
				s_hWndEudcEdit = IntPtr.Zero;
			}
			else {
				// 閲覧制限付きだと'外字エディタ'の表示が'外字エディター'に変わってた
				s_hWndEudcEdit = Api.FindWindow(null, "外字エディター ");
				if( s_hWndEudcEdit != IntPtr.Zero ) {
					ret="外字エディター EUDCEDI.EXE が既に起動しています。";
					s_hWndEudcEdit = IntPtr.Zero;
				}
			}

			// 外字エディタを起動し、コードの選択ダイアログを閉じる
			if( ret == "" ) {
				// After launch the code-selection dialog is awaited for up to 30 × 100 ms (about 3
				// s) and confirmed with Return.
				s_hProcess = System.Diagnostics.Process.Start("eudcedit.exe");
				if( s_hProcess == null )
					ret="外字エディタ EUDCEDI.EXE を起動できません。";

				else {
					// コード入力ボックス('コードの選択')が開かれるまで最大３秒間待つ
					IntPtr hwndSubCode=IntPtr.Zero;
					for( int tryCnt=30; hwndSubCode==IntPtr.Zero && tryCnt>0; hwndSubCode = Api.FindWindow( null, "コードの選択") ,tryCnt-=1 ) {
						Thread.Sleep( 100 );
					}
					if( hwndSubCode == IntPtr.Zero ) {
						ret="外字エディタ EUDCEDI.EXE を初期状態に設定できません。";
					}
					else {
						Api.SetForegroundWindow( hwndSubCode );
						Api.PostMessage( hwndSubCode, 0x100, (IntPtr)(int)System.Windows.Forms.Keys.Return, IntPtr.Zero ) ;	// OKで閉じる
					}
				}
			}

			// メインハンドラ
			if( ret=="" ) {
				// Polls for up to 20 × 100 ms for the main window under either title.
				for( int tryCnt=20; s_hWndEudcEdit == IntPtr.Zero && tryCnt>0; tryCnt-=1 ) {
					Thread.Sleep(100);
					s_hWndEudcEdit= Api.FindWindow( null, "外字エディタ " );
					if( s_hWndEudcEdit == IntPtr.Zero )
						s_hWndEudcEdit = Api.FindWindow( null, "外字エディター " ); // 閲覧制限付き
				}
				if(  s_hWndEudcEdit == IntPtr.Zero )
					ret="外字エディタ EUDCEDI.EXE の起動を確認できません。";
			}

			// 表示の為の一連の処理待ち
			if( ret == "" ) {
				WaitEudcEdit();
				try{
					// Shows the editor's file version; any failure to read it is ignored and does
					// not stop the run.
					this.SetVersion( System.Diagnostics.FileVersionInfo.GetVersionInfo(s_hProcess.MainModule.FileName).FileVersion.ToString() );
				}
				catch( Exception ) {
				}
			}

			// ステータスバー検索
			if( ret == "" ) {
				IntPtr hWndStatusbar = IntPtr.Zero;
				// The status bar and then its ComboBox are each polled for up to 2 s; CodeGetter
				// later relies on that status bar.
				for( int tryCnt=20; hWndStatusbar == IntPtr.Zero && tryCnt>0; tryCnt-=1 ) {
					Thread.Sleep(100);
					hWndStatusbar = Api.FindWindowEx( s_hWndEudcEdit, IntPtr.Zero, "msctls_statusbar32", null );
				}
				if( hWndStatusbar == IntPtr.Zero )
					ret="外字エディタ EUDCEDI.EXE のステータスバーが確認できません。";
				else {
					// ステータスバーのコンボボックス
					IntPtr hWndCombo = IntPtr.Zero;
					for( int tryCnt=20; hWndCombo == IntPtr.Zero && tryCnt>0; tryCnt-=1 ) {
						Thread.Sleep(100);
						hWndCombo = Api.FindWindowEx( hWndStatusbar, IntPtr.Zero, "ComboBox", null );
					}
					if( hWndCombo == IntPtr.Zero )
						ret="外字エディタ EUDCEDI.EXE のコード切り替えコンボボックスを確認できません。";
					else {
						// NO.85を選択させる
						Api.SetForegroundWindow( s_hWndEudcEdit );
						Api.SetFocus( hWndCombo );
						// Focus is set on the combo box before the key is posted, so the key
						// reaches it.
						Api.PostMessage( hWndCombo, 0x0100 ,(IntPtr)85 ,IntPtr.Zero ) ;	// NO.85
					}
				}
			}


			// 操作完了待ち
			if( ret == "" ) {
				WaitEudcEdit();
			}

			// MakeEudc treats any non-empty result as an error and builds no CodeGetter.
			return ret;
		}

		/// <summary>
		/// 外字エディタの外字を指定した数値コードに合致する様に開く
		/// </summary>
		/// <param name="iCode">目標数値</param>
		/// <returns>true:成功 / false:失敗</returns>
		private bool MatchingCode( uint iCode)
		{
			// Compares the editor's current code with the target and steps one code forward or
			// back per try, waiting for idle after each and reading the code again. It makes at
			// most 10 steps, so from 0xE003 it reaches 0xE005 in two advances but fails when the
			// editor is more than 10 codes away.
			uint nowCode = s_CodeGetter.GetNowCode();
			int tryCnt = 10;

			bool ret = nowCode==iCode;
			for( ; ret == false && tryCnt>0; tryCnt-- ) {
				// The editor is brought to the front before each command.
				Api.SetForegroundWindow( s_hWndEudcEdit );
				if( nowCode< iCode) {
					Api.PostMessage( s_hWndEudcEdit ,0x111, (IntPtr)32795, IntPtr.Zero );	// 1advance
				}
				else  {
					Api.PostMessage( s_hWndEudcEdit ,0x111, (IntPtr)32796, IntPtr.Zero );	// 1back
				}
				WaitEudcEdit();

				nowCode = s_CodeGetter.GetNowCode();
				ret =  nowCode==iCode;
			}

			return ret;
		}

		/// <summary>
		/// 外字エディタが入力待ち状態になる迄待つ
		/// </summary>
		private void WaitEudcEdit()
		{
			// Does nothing before the editor has been started; exceptions from WaitForInputIdle
			// are swallowed, so the wait is best effort.
			if( s_hProcess!=null ) {
				Thread.Sleep( 10 );

				try {
					// Blocks until the editor's message loop is idle, which is what orders each
					// posted command before the next read or action.
					s_hProcess.WaitForInputIdle();
				}
				catch( Exception  ) {
				}
			}
		}

		/// <summary>
		/// EUDC版で使うベリファイ ；　管理すべき外字を管理ファイルとEUFファイルの外字のビットデータで比較する
		/// </summary>
		/// <returns>不一致があった数</returns>
		private int VerifyEudc()
		{
			// Reopens the management file and the EUF file and walks the same codes as MakeEudc,
			// including the trial stop. Each code is compared bit by bit, and its update flag is
			// set on a mismatch and cleared on a match. Returns the number of mismatches; on an
			// error it sets Err and returns the count reached so far.
			int unMatchCount=0;

			// Eufファイル読込準備
			EufStream eufStream=null;
			if( m_State == State.Completed ) {
				eufStream = new EufStream( m_EufPath );
				if( eufStream.beSet == false ) {
					m_ErrMessage="照合時、EUFファイル読込の準備に失敗しました。\n詳細："+ eufStream.ErrMessage;
					m_State = State.Err;
				}
			}
			// Ecmファイル読込準備
			MelvavelStream melvavelStream=null;
			if( m_State == State.Completed ) {
				// Opened with the size saved by MakeEudc, since s_MelvavelStream has already been
				// released.
				melvavelStream = new MelvavelStream( m_MelvavelPath ,m_SaveBitmapSize ,true );
				if( melvavelStream.beSet == false ) {
					m_ErrMessage="照合時、外字管理ファイル読込の準備に失敗しました。\n詳細："+ melvavelStream.ErrMessage;
					m_State = State.Err;
				}
			}
			if( m_State == State.Completed ) {
				// One bit per pixel; for example, a size of 64 gives 64 × 64 / 8 = 512 bytes.
				int dataSize = m_SaveBitmapSize * m_SaveBitmapSize / 8;
				byte[] mapData = new byte[ dataSize ];

				// プログレスバー
				this.SetProgressBarMax( melvavelStream.MapSize );

				// 外字単位で比較
				for( char code=(char)0xe000 ;code<=Def.GAIJI_END_ADDR ;code++ ) {
					// Stays true for codes outside the EUF's start-to-end range, so their update
					// flag is cleared without a comparison.
					byte[] eufData=null;
					bool matched = true;

					// 試用モードの件数制限
					if( Program.isReg==false && code>0xe01d ) break;

					// ECMデータを取得
					int retu = melvavelStream.GetBitmapData( code ,ref mapData );
					// A negative return means a read error; other returns are compared below with
					// 1 and 11.
					if( retu < 0) {
						m_ErrMessage="照合時、外字管理ファイル読込に失敗しました。\n詳細："+ melvavelStream.ErrMessage;
						m_State = State.Err;
						break;
					}

					// Eufの対象外字データを取得
					if( eufStream.StartAddr <= code && eufStream.EndAddr >= code ) {
						// Returns 0 for a blank glyph, otherwise the glyph's size, which must
						// equal m_SaveBitmapSize for the byte comparison.
						int retc = eufStream.GetBitmapData( code ,ref eufData );
						if( retc < 0 ) {
							m_ErrMessage="照合時、EUFファイル読込に失敗しました。\n詳細："+ eufStream.ErrMessage;
							m_State = State.Err;
							break;
						}

						// ブランク
						if( retc == 0 ) {
							// A blank glyph in the EUF counts as a mismatch when the MELVAVEL returns 1
							// or 11.
							if( retu ==1 || retu ==11 )	// ブランク外字の場合のみOK
								matched = false;
						}

						// 同じサイズと前提
						else if( retc == m_SaveBitmapSize ) {
							// Stops at the first differing byte, since one difference is enough to
							// flag the code.
							for( int i=0; i<dataSize; i++ ) {
								if( mapData[i] != eufData[i] ) {
									matched = false;
									break;
								}
							}
						}
						else {
							m_ErrMessage="照合時、外字管理ファイルとEUF外字ファイルの管理ビットサイズが違います。";
							m_State = State.Err;
							break;
						}
					}

					// 照合結果を更新フラグに反映
					bool retf;
					// The MELVAVEL update flag is set only on a mismatch, so a rerun rewrites just
					// those codes.
					if( matched )	retf = melvavelStream.SetUpdateFlg( code ,false );	// 一致
					else {
						retf = melvavelStream.SetUpdateFlg( code ,true  );	// 不一致
						unMatchCount++;
					}
					// A failed flag write ends verification with Err.
					if( retf == false ) {
						m_ErrMessage="照合時、外字管理ファイル更新ステータスの変更に失敗しました。\n詳細："+ melvavelStream.ErrMessage;
						m_State = State.Err;
						break;
					}

					// Advances once per code walked.
					SetProgressBarUpdate();
				}
			}
			// リソース解放
			if( eufStream!=null ) {
				// Both streams are closed on every path, even when preparation failed part way.
				eufStream.Close();
				eufStream.Dispose();
			}
			if( melvavelStream!=null ) {
				melvavelStream.Close();
				melvavelStream.Dispose();
			}

			// Stored in m_unMatchCnt by WndProc and shown in the completion message.
			return unMatchCount;
		}

		private void FormEudcGenerator_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// 枠線
			Pen p = new Pen(Brushes.LightCoral,2);
			// Draws a 2-pixel border, since the form has no frame of its own.
			e.Graphics.DrawRectangle( p ,1 ,1 ,this.Size.Width -2 ,this.Size.Height -2 );
			p.Dispose();
		}
	}
}
