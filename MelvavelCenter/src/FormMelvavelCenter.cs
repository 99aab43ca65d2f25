/*
 * A launcher window with five tool buttons and a group of admin buttons, each of which hands its
 * work to a Commander. Load posts WM_MODE_DISP. Its WndProc handler saves the window size, applies
 * the starting mode and checks that exactly one linked EUDC file covers all fonts and that
 * Commander accepts the default management file. On failure it stores the text in m_ErrMessage and
 * posts WM_MENU_CLOSE, whose handler shows that text and calls Close. A system-menu item that
 * OnCreateControl adds toggles admin mode at any time.
 */
namespace MelvavelCenter {
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.IO;
	using TorleVio.Dev.Common;
	using Microsoft.Win32;
	/// <summary>
	/// Main launcher window. The startup checks run from a posted message after Load, and a failed
	/// check closes the window after showing its message.
	/// </summary>
	public class FormMelvavelCenter : System.Windows.Forms.Form {
		/// <summary>
		/// Zero-based position in the system menu for the admin switch item. The separator goes at
		/// the position before it.
		/// </summary>
		private const uint ADMIN_MENU_NO  = 6 ;
		private const uint MENU_ADMINSWITCH = 0x9998;  // とりあえず固めのIDを割り振る
		private const int WM_SYSCOMMAND = 0x0112;
		/// <summary>
		/// 0x0410 is WM_USER+0x10, and WM_MENU_CLOSE is WM_USER+2. Both are private messages that
		/// this window posts to itself.
		/// </summary>
		private const int WM_MODE_DISP = 0x0410;	// Mono uses WM_USER+1 as WM_MOUSE_ENTER
		private const int WM_MENU_CLOSE = 0x0402;
		/// <summary>
		/// Standard Win32 MENUITEMINFO mask and type flags. They tell InsertMenuItem which fields
		/// of the struct to read.
		/// </summary>
		private const uint MIIM_ID = 0x0002;
		private const uint MIIM_STRING = 0x0040;
		private const uint MIIM_FTYPE = 0x0100;
		private const uint MFT_STRING = 0x0000;
		private const uint MFT_SEPARATOR = 0x0800;


		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null ;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonLink;
		private System.Windows.Forms.Button buttonDefaultLink;
		private System.Windows.Forms.GroupBox groupBoxAdmin;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button buttonChangeMelvavel;
		private MenuButton buttonMenu1;
		private MenuButton buttonMenu2;
		private MenuButton buttonMenu3;
		private MenuButton buttonMenu4;
		private MenuButton buttonMenu5;
		private System.Windows.Forms.Button buttonAbout;
		private System.Windows.Forms.Button buttonEudcClientPk;
		private System.Windows.Forms.Button buttonECMcopy;
		private System.Windows.Forms.Button buttonEudcInitial;
		private System.Windows.Forms.Button buttonEudcEditLaunch;
		private System.Windows.Forms.TextBox textBoxEudcPath;
		private System.Windows.Forms.TextBox textBoxMelvavelPath;
		private System.Windows.Forms.ToolTip toolTip1;
		/// <summary>
		/// Set from the constructor argument and flipped by the system-menu switch. Nothing else
		/// writes it.
		/// </summary>
		private bool m_isAdmin = false;
		private Commander m_commander = null;
		/// <summary>
		/// Full window size with the admin group showing. It is stored once, in the WM_MODE_DISP
		/// handler, before any shrink happens.
		/// </summary>
		private System.Drawing.Size m_SaveSize;
		/// <summary>
		/// Empty means no error. It carries the startup error text from the WM_MODE_DISP handler to
		/// the WM_MENU_CLOSE handler.
		/// </summary>
		private string m_ErrMessage = "";

		public FormMelvavelCenter( string arg ) {
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			// These replace the designer's placeholder MenuID of -1 on each menu button.
			buttonMenu1.MenuID = (int)MelvavelCenterMenuItem.MelvavelEditor;
			buttonMenu2.MenuID = (int)MelvavelCenterMenuItem.Generator;
			buttonMenu3.MenuID = (int)MelvavelCenterMenuItem.Viewer;
			buttonMenu4.MenuID = (int)MelvavelCenterMenuItem.Converter;
			buttonMenu5.MenuID = (int)MelvavelCenterMenuItem.MojiFinder;
			// Only an argument that starts with "admin" (in any case) turns admin mode on, so
			// "administrator" also counts. A null argument throws here.
			m_isAdmin = (0==arg.ToLower().IndexOf("admin")) ? true : false;	// 文字列がadminで始まったら管理者モードで起動する
			// Every button handler and FormClosing call m_commander, so it must exist before the
			// form is shown.
			m_commander = new Commander( this );
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonLink = new System.Windows.Forms.Button();
			this.buttonDefaultLink = new System.Windows.Forms.Button();
			this.groupBoxAdmin = new System.Windows.Forms.GroupBox();
			this.buttonEudcInitial = new System.Windows.Forms.Button();
			this.buttonEudcEditLaunch = new System.Windows.Forms.Button();
			this.buttonEudcClientPk = new System.Windows.Forms.Button();
			this.buttonECMcopy = new System.Windows.Forms.Button();
			this.buttonAbout = new System.Windows.Forms.Button();
			this.buttonChangeMelvavel = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxEudcPath = new System.Windows.Forms.TextBox();
			this.textBoxMelvavelPath = new System.Windows.Forms.TextBox();
			this.buttonMenu5 = new MelvavelCenter.MenuButton();
			this.buttonMenu4 = new MelvavelCenter.MenuButton();
			this.buttonMenu3 = new MelvavelCenter.MenuButton();
			this.buttonMenu2 = new MelvavelCenter.MenuButton();
			this.buttonMenu1 = new MelvavelCenter.MenuButton();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.groupBoxAdmin.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 88);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(81, 12);
			this.label1.TabIndex = 5;
			this.label1.Text = "リンク中の外字：";
			// 
			// buttonLink
			// 
			this.buttonLink.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(255)));
			this.buttonLink.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonLink.ForeColor = System.Drawing.Color.White;
			this.buttonLink.Location = new System.Drawing.Point(17, 18);
			this.buttonLink.Name = "buttonLink";
			this.buttonLink.Size = new System.Drawing.Size(324, 23);
			this.buttonLink.TabIndex = 0;
			this.buttonLink.TabStop = false;
			this.buttonLink.Text = "リンクする外字変更";
			this.buttonLink.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buttonLink.UseVisualStyleBackColor = false;
			this.buttonLink.Click += new System.EventHandler(this.buttonLink_Click);
			// 
			// buttonDefaultLink
			// 
			this.buttonDefaultLink.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(255)));
			this.buttonDefaultLink.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonDefaultLink.ForeColor = System.Drawing.Color.White;
			this.buttonDefaultLink.Location = new System.Drawing.Point(17, 45);
			this.buttonDefaultLink.Name = "buttonDefaultLink";
			this.buttonDefaultLink.Size = new System.Drawing.Size(324, 23);
			this.buttonDefaultLink.TabIndex = 1;
			this.buttonDefaultLink.TabStop = false;
			this.buttonDefaultLink.Text = "リンクする外字をWindows標準に戻す...";
			this.buttonDefaultLink.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buttonDefaultLink.UseVisualStyleBackColor = false;
			this.buttonDefaultLink.Click += new System.EventHandler(this.buttonDefaultLink_Click);
			// 
			// groupBoxAdmin
			// 
			this.groupBoxAdmin.Controls.Add(this.buttonEudcInitial);
			this.groupBoxAdmin.Controls.Add(this.buttonEudcEditLaunch);
			this.groupBoxAdmin.Controls.Add(this.buttonEudcClientPk);
			this.groupBoxAdmin.Controls.Add(this.buttonECMcopy);
			this.groupBoxAdmin.Controls.Add(this.buttonAbout);
			this.groupBoxAdmin.Controls.Add(this.buttonChangeMelvavel);
			this.groupBoxAdmin.Controls.Add(this.buttonDefaultLink);
			this.groupBoxAdmin.Controls.Add(this.buttonLink);
			this.groupBoxAdmin.ForeColor = System.Drawing.Color.Red;
			this.groupBoxAdmin.Location = new System.Drawing.Point(14, 132);
			this.groupBoxAdmin.Name = "groupBoxAdmin";
			this.groupBoxAdmin.Size = new System.Drawing.Size(360, 246);
			this.groupBoxAdmin.TabIndex = 9;
			this.groupBoxAdmin.TabStop = false;
			this.groupBoxAdmin.Text = "管理者処理メニュー";
			// 
			// buttonEudcInitial
			// 
			this.buttonEudcInitial.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(255)));
			this.buttonEudcInitial.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonEudcInitial.ForeColor = System.Drawing.Color.White;
			this.buttonEudcInitial.Location = new System.Drawing.Point(17, 180);
			this.buttonEudcInitial.Name = "buttonEudcInitial";
			this.buttonEudcInitial.Size = new System.Drawing.Size(324, 23);
			this.buttonEudcInitial.TabIndex = 6;
			this.buttonEudcInitial.TabStop = false;
			this.buttonEudcInitial.Text = "外字を初期化後リンクする...";
			this.buttonEudcInitial.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buttonEudcInitial.UseVisualStyleBackColor = false;
			this.buttonEudcInitial.Click += new System.EventHandler(this.buttonEudcInitial_Click);
			// 
			// buttonEudcEditLaunch
			// 
			this.buttonEudcEditLaunch.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(255)));
			this.buttonEudcEditLaunch.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonEudcEditLaunch.ForeColor = System.Drawing.Color.White;
			this.buttonEudcEditLaunch.Location = new System.Drawing.Point(17, 153);
			this.buttonEudcEditLaunch.Name = "buttonEudcEditLaunch";
			this.buttonEudcEditLaunch.Size = new System.Drawing.Size(324, 23);
			this.buttonEudcEditLaunch.TabIndex = 5;
			this.buttonEudcEditLaunch.TabStop = false;
			this.buttonEudcEditLaunch.Text = "Windows外字エディタ起動";
			this.buttonEudcEditLaunch.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buttonEudcEditLaunch.UseVisualStyleBackColor = false;
			this.buttonEudcEditLaunch.Click += new System.EventHandler(this.buttonEudcEditLaunch_Click);
			// 
			// buttonEudcClientPk
			// 
			this.buttonEudcClientPk.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(255)));
			this.buttonEudcClientPk.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonEudcClientPk.ForeColor = System.Drawing.Color.White;
			this.buttonEudcClientPk.Location = new System.Drawing.Point(17, 126);
			this.buttonEudcClientPk.Name = "buttonEudcClientPk";
			this.buttonEudcClientPk.Size = new System.Drawing.Size(324, 23);
			this.buttonEudcClientPk.TabIndex = 4;
			this.buttonEudcClientPk.TabStop = false;
			this.buttonEudcClientPk.Text = "外字クライアントパッケージ作成";
			this.buttonEudcClientPk.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buttonEudcClientPk.UseVisualStyleBackColor = false;
			this.buttonEudcClientPk.Click += new System.EventHandler(this.buttonEudcClientPk_Click);
			// 
			// buttonECMcopy
			// 
			this.buttonECMcopy.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(255)));
			this.buttonECMcopy.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonECMcopy.ForeColor = System.Drawing.Color.White;
			this.buttonECMcopy.Location = new System.Drawing.Point(17, 99);
			this.buttonECMcopy.Name = "buttonECMcopy";
			this.buttonECMcopy.Size = new System.Drawing.Size(324, 23);
			this.buttonECMcopy.TabIndex = 3;
			this.buttonECMcopy.TabStop = false;
			this.buttonECMcopy.Text = "コピーして規定外字管理ファイルを置換";
			this.buttonECMcopy.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buttonECMcopy.UseVisualStyleBackColor = false;
			this.buttonECMcopy.Click += new System.EventHandler(this.buttonECMcopy_Click);
			// 
			// buttonAbout
			// 
			this.buttonAbout.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(255)));
			this.buttonAbout.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonAbout.ForeColor = System.Drawing.Color.White;
			this.buttonAbout.Location = new System.Drawing.Point(17, 207);
			this.buttonAbout.Name = "buttonAbout";
			this.buttonAbout.Size = new System.Drawing.Size(324, 23);
			this.buttonAbout.TabIndex = 7;
			this.buttonAbout.TabStop = false;
			this.buttonAbout.Text = "バージョン表示";
			this.buttonAbout.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buttonAbout.UseVisualStyleBackColor = false;
			this.buttonAbout.Click += new System.EventHandler(this.buttonAbout_Click);
			// 
			// buttonChangeMelvavel
			// 
			this.buttonChangeMelvavel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(255)));
			this.buttonChangeMelvavel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonChangeMelvavel.ForeColor = System.Drawing.Color.White;
			this.buttonChangeMelvavel.Location = new System.Drawing.Point(17, 72);
			this.buttonChangeMelvavel.Name = "buttonChangeMelvavel";
			this.buttonChangeMelvavel.Size = new System.Drawing.Size(324, 23);
			this.buttonChangeMelvavel.TabIndex = 2;
			this.buttonChangeMelvavel.TabStop = false;
			this.buttonChangeMelvavel.Text = "外字管理ファイルを選択して編集";
			this.buttonChangeMelvavel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buttonChangeMelvavel.UseVisualStyleBackColor = false;
			this.buttonChangeMelvavel.Click += new System.EventHandler(this.buttonChangeMelvavel_Click);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 108);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(93, 12);
			this.label2.TabIndex = 7;
			this.label2.Text = "外字管理ファイル：";
			// 
			// textBoxEudcPath
			// 
			this.textBoxEudcPath.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxEudcPath.Location = new System.Drawing.Point(111, 88);
			this.textBoxEudcPath.Name = "textBoxEudcPath";
			this.textBoxEudcPath.ReadOnly = true;
			this.textBoxEudcPath.Size = new System.Drawing.Size(261, 12);
			this.textBoxEudcPath.TabIndex = 6;
			this.textBoxEudcPath.TabStop = false;
			// 
			// textBoxMelvavelPath
			// 
			this.textBoxMelvavelPath.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxMelvavelPath.Location = new System.Drawing.Point(111, 108);
			this.textBoxMelvavelPath.Name = "textBoxMelvavelPath";
			this.textBoxMelvavelPath.ReadOnly = true;
			this.textBoxMelvavelPath.Size = new System.Drawing.Size(261, 12);
			this.textBoxMelvavelPath.TabIndex = 8;
			this.textBoxMelvavelPath.TabStop = false;
			// 
			// buttonMenu5
			// 
			this.buttonMenu5.Location = new System.Drawing.Point(308, 12);
			this.buttonMenu5.MenuID = -1;
			this.buttonMenu5.Name = "buttonMenu5";
			this.buttonMenu5.Size = new System.Drawing.Size(64, 64);
			this.buttonMenu5.TabIndex = 4;
			this.buttonMenu5.TabStop = false;
			this.buttonMenu5.Text = "文字検索";
			this.buttonMenu5.UseVisualStyleBackColor = false;
			this.buttonMenu5.Click += new System.EventHandler(this.buttonMenu5_Click);
			// 
			// buttonMenu4
			// 
			this.buttonMenu4.Location = new System.Drawing.Point(234, 12);
			this.buttonMenu4.MenuID = -1;
			this.buttonMenu4.Name = "buttonMenu4";
			this.buttonMenu4.Size = new System.Drawing.Size(64, 64);
			this.buttonMenu4.TabIndex = 3;
			this.buttonMenu4.TabStop = false;
			this.buttonMenu4.Text = "外字変換";
			this.buttonMenu4.UseVisualStyleBackColor = false;
			this.buttonMenu4.Click += new System.EventHandler(this.buttonMenu4_Click);
			// 
			// buttonMenu3
			// 
			this.buttonMenu3.Location = new System.Drawing.Point(160, 12);
			this.buttonMenu3.MenuID = -1;
			this.buttonMenu3.Name = "buttonMenu3";
			this.buttonMenu3.Size = new System.Drawing.Size(64, 64);
			this.buttonMenu3.TabIndex = 2;
			this.buttonMenu3.TabStop = false;
			this.buttonMenu3.Text = "外字照会";
			this.buttonMenu3.UseVisualStyleBackColor = false;
			this.buttonMenu3.Click += new System.EventHandler(this.buttonMenu3_Click);
			// 
			// buttonMenu2
			// 
			this.buttonMenu2.Location = new System.Drawing.Point(86, 12);
			this.buttonMenu2.MenuID = -1;
			this.buttonMenu2.Name = "buttonMenu2";
			this.buttonMenu2.Size = new System.Drawing.Size(64, 64);
			this.buttonMenu2.TabIndex = 1;
			this.buttonMenu2.TabStop = false;
			this.buttonMenu2.Text = "外字作成";
			this.buttonMenu2.UseVisualStyleBackColor = false;
			this.buttonMenu2.Click += new System.EventHandler(this.buttonMenu2_Click);
			// 
			// buttonMenu1
			// 
			this.buttonMenu1.Location = new System.Drawing.Point(12, 12);
			this.buttonMenu1.MenuID = -1;
			this.buttonMenu1.Name = "buttonMenu1";
			this.buttonMenu1.Size = new System.Drawing.Size(64, 64);
			this.buttonMenu1.TabIndex = 0;
			this.buttonMenu1.TabStop = false;
			this.buttonMenu1.Text = "外字編集";
			this.buttonMenu1.UseVisualStyleBackColor = false;
			this.buttonMenu1.Click += new System.EventHandler(this.buttonMenu1_Click);
			// 
			// FormMelvavelCenter
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(387, 386);
			this.Controls.Add(this.textBoxMelvavelPath);
			this.Controls.Add(this.textBoxEudcPath);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonMenu5);
			this.Controls.Add(this.buttonMenu4);
			this.Controls.Add(this.buttonMenu3);
			this.Controls.Add(this.buttonMenu2);
			this.Controls.Add(this.buttonMenu1);
			this.Controls.Add(this.groupBoxAdmin);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.KeyPreview = true;
			this.Location = new System.Drawing.Point(40, 40);
			this.MaximizeBox = false;
			this.Name = "FormMelvavelCenter";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "MelvavelCenter";
			this.Load += new System.EventHandler(this.FormMelvavelCenter_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMelvavelCenter_FormClosing);
			this.groupBoxAdmin.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private void FormMelvavelCenter_Load(object sender, System.EventArgs e) {
			// 管理者モードにするかどうかだと、情報表示の前に画面描画をしないとiconが２つになる
			HandleRef hwnd = new HandleRef( this, this.Handle );
			// The mode switch and startup checks are posted so that they run after Load returns
			// and the window has been drawn. Calling them here gives the icon problem described
			// above.
			Api.PostMessage( hwnd.Handle, (uint)WM_MODE_DISP, (IntPtr)0, (IntPtr)0 );
			// The title set here is soon replaced by SetAdminMode when the posted WM_MODE_DISP
			// message is handled.
			Icon = MelvavelUtility.GetMelvavelIcon2();
			Text = "外字ザウルス２";
		}

		/// <summary>
		/// Adds a separator and the admin switch item to this window's system menu. Passing false
		/// to GetSystemMenu returns the window's own editable copy of the menu.
		/// </summary>
		protected override void OnCreateControl() {
			base.OnCreateControl();
			IntPtr hSystemMenu = Api.GetSystemMenu( this.Handle, false );
			Api.MENUITEMINFO menuItemInfo = new Api.MENUITEMINFO();
			// Win32 requires cbSize to hold the struct size, or InsertMenuItem rejects the struct.
			menuItemInfo.cbSize = (uint)Marshal.SizeOf(menuItemInfo);
			menuItemInfo.fMask = MIIM_FTYPE;
			menuItemInfo.fType = MFT_SEPARATOR;
			menuItemInfo.wID = 0;	// ここでは不要だけど、念のためマニュアルに記載されているようにしておきます
			menuItemInfo.dwTypeData = "";
			// Positions are taken by index (true), so the separator goes in at 5 and the switch
			// item at 6, right after it.
			Api.InsertMenuItem( hSystemMenu, ADMIN_MENU_NO-1, true, ref menuItemInfo );
			// The same struct is reused for the second item. With the mask now naming only the
			// string and the ID, InsertMenuItem reads the menu text and MENU_ADMINSWITCH.
			menuItemInfo.fMask = MIIM_STRING | MIIM_ID;
			menuItemInfo.fType = MFT_STRING ;
			menuItemInfo.wID = MENU_ADMINSWITCH;
			menuItemInfo.dwTypeData = "管理モードの切替(&A)";
			Api.InsertMenuItem( hSystemMenu, ADMIN_MENU_NO, true, ref menuItemInfo );
		}

		/// <summary>
		/// Shows or hides the admin group and resizes the window to match. Starting in normal mode,
		/// height H becomes H-246. Switching to admin restores H from m_SaveSize, and switching
		/// back gives H-246 again.
		/// </summary>
		private void SetAdminMode( bool isAdmin ) {
			// This replaces the title set in Load, because the posted mode message runs later.
			Text = "MojiraManager2";
			groupBoxAdmin.Enabled = isAdmin;
			groupBoxAdmin.Visible = isAdmin;
			if( !isAdmin ) {
				Size size = this.Size;
				// This shrinks the window by the group box height (246 from the designer). It is
				// only reached when switching between modes, so it never shrinks twice in a row.
				this.Size = new Size( size.Width, size.Height - groupBoxAdmin.Height );
			}
			else {
				Text += "- 管理者モード";
				// Relies on m_SaveSize having been stored in the WM_MODE_DISP handler before the
				// first call.
				this.Size = m_SaveSize;	// ここでSize.Widthが変わると表示が汚いので保存しておいた状態に戻す
			}
		}
		/// <summary>
		/// Handles the system-menu switch and the two posted startup messages. Every message is
		/// then passed on to the base handler.
		/// </summary>
		protected override void WndProc(ref Message m) {
			if( m.Msg == WM_SYSCOMMAND ) {
				// The low word of wParam is compared with the ID that OnCreateControl inserted.
				if( ((int)m.WParam & 0xffff) == MENU_ADMINSWITCH ) {
					m_isAdmin = !m_isAdmin;
					SetAdminMode( m_isAdmin );
				}
			}
			else if( m.Msg == WM_MODE_DISP ) {
				// The size must be saved before SetAdminMode, because normal mode shrinks the
				// window and the full size would be lost.
				HandleRef hwnd = new HandleRef( this, this.Handle );
				// 表示モードの切替
				m_SaveSize = this.Size;	// 通常サイズを保存
				SetAdminMode( m_isAdmin );
				int iEuCount = 0;
				// Fills iEuCount with the number of font links and returns the file linked for all
				// fonts.
				string strEudcName = MelvavelUtility.GetNowEudcFile( ref iEuCount );
				// Startup needs exactly one link, covering all fonts, and a non-empty file name.
				if( 1!=iEuCount || string.IsNullOrEmpty( strEudcName ) ) {
					m_ErrMessage = "全てのフォントに外字がリンクされていないか、特定のフォントに外字がリンクされています。";
					m_ErrMessage += "\n全てのフォントに外字がリンクされていないと処理できません。\n";
					m_ErrMessage += "\n" + "全フォントへのリンク外字：" + strEudcName + "\n" + "フォントへの外字リンク数：" + iEuCount;
					// Closing is posted so that the message box and Close() run after this handler
					// returns.
					Api.PostMessage( hwnd.Handle, (uint)WM_MENU_CLOSE, (IntPtr)0, (IntPtr)0 );
					return;
				}
				else {
					textBoxEudcPath.Text = strEudcName;
					toolTip1.SetToolTip( label1, textBoxEudcPath.Text );
					// 規定の外字管理ファイルチェック
					m_ErrMessage = m_commander.CheckDefaultMelvavelFile();
					if( m_ErrMessage != "" )	{
						Api.PostMessage( hwnd.Handle, (uint)WM_MENU_CLOSE, (IntPtr)0, (IntPtr)0 );
						return;
					}
					else {
						// This path is the one the editor and generator buttons pass to Commander.
						textBoxMelvavelPath.Text = m_commander.GetDefaultMelvavelFile();
						toolTip1.SetToolTip( label2, textBoxMelvavelPath.Text );
					}
				}
			}
			else if( m.Msg == WM_MENU_CLOSE ) {
				// ここで起動チェックエラーの表示と終了処理
				if( m_ErrMessage != "" )	MsgBox.Show( this, m_ErrMessage, "エラー" , MessageBoxButtons.OK, MessageBoxIcon.Error );	// 表示
				// FormClosing can still cancel this close while the editor is busy.
				Close();	// 終了処理
			}
			// Every message, including the custom ones, still reaches the default handler.
			base.WndProc(ref m);
		}
		/// <summary>
		/// Opens the management file path that the startup check showed in textBoxMelvavelPath.
		/// </summary>
		private void buttonMenu1_Click(object sender, System.EventArgs e) {
			m_commander.LaunchMelvavelEditor( textBoxMelvavelPath.Text );
		}
		private void buttonMenu2_Click(object sender, System.EventArgs e) {
			m_commander.LaunchGenerator( Def.DEFAULT_GENERATOR, textBoxMelvavelPath.Text );
		}
		/// <summary>
		/// The viewer and the converter are always started with an empty string argument.
		/// </summary>
		private void buttonMenu3_Click(object sender, System.EventArgs e) {
			m_commander.LaunchViewer( "" );
		}
		private void buttonMenu4_Click(object sender, System.EventArgs e) {
			m_commander.LaunchConverter( "" );
		}
		private void buttonMenu5_Click(object sender, System.EventArgs e) {
			// A missing program gets a message that shows its configured path, instead of a launch
			// attempt.
			if( File.Exists( Def.MOJIFINDER_PROGRAM ) ) {
				m_commander.LaunchMojiFinder( Def.MOJIFINDER_PROGRAM );
			}
			else {
				MsgBox.Show( this, "[" + Def.MOJIFINDER_PROGRAM + "]" + "\n" + "文字検索のための外部プログラムが設定されていません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}
		/// <summary>
		/// Each linking button re-reads the linked file after Commander has acted.
		/// </summary>
		private void buttonLink_Click(object sender, System.EventArgs e) {
			m_commander.ChangeEudc();
			// The linked file is read again so that the path and tooltip match the result of the
			// change.
			textBoxEudcPath.Text = MelvavelUtility.GetNowEudcFile();
			toolTip1.SetToolTip( label1, textBoxEudcPath.Text );
		}
		/// <summary>
		/// Refreshes the path and tooltip in the same way as buttonLink_Click.
		/// </summary>
		private void buttonDefaultLink_Click(object sender, System.EventArgs e) {
			m_commander.ChangeDefaultEudc();
			textBoxEudcPath.Text = MelvavelUtility.GetNowEudcFile();
			toolTip1.SetToolTip( label1, textBoxEudcPath.Text );
		}
		/// <summary>
		/// Unlike buttonMenu1, this passes an empty path rather than the default management file.
		/// </summary>
		private void buttonChangeMelvavel_Click(object sender, System.EventArgs e) {
			m_commander.LaunchMelvavelEditor( "" );
		}
		private void buttonECMcopy_Click(object sender, System.EventArgs e) {
			m_commander.CopyMELVAVEL();
		}
		private void buttonEudcClientPk_Click(object sender, System.EventArgs e) {
			m_commander.MakeClientPackage();
		}
		private void buttonEudcEditLaunch_Click(object sender, System.EventArgs e) {
			m_commander.EudcEditLaunch();
		}
		/// <summary>
		/// Refreshes the linked-file display after the initialise-and-link step.
		/// </summary>
		private void buttonEudcInitial_Click(object sender, System.EventArgs e) {
			m_commander.EudcInitial();
			textBoxEudcPath.Text = MelvavelUtility.GetNowEudcFile();
			toolTip1.SetToolTip( label1, textBoxEudcPath.Text );
		}
		private void buttonAbout_Click(object sender, System.EventArgs e) {
			m_commander.ShowAbout();
		}

		/// <summary>
		/// Runs for every close, including the close that a startup error posts. A busy editor
		/// blocks it even then.
		/// </summary>
		private void FormMelvavelCenter_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e) {
			if( m_commander.MelvavelEditorBusy ) {
				MsgBox.Show( this, "外字管理ファイル編集プログラムを終了してから本プログラムを終了して下さい。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Information );
				e.Cancel = true;	// 起動中止
				return;
			}
		}

		/// <summary>
		/// KeyPreview is true, so the form sees F1 even when a child control has focus.
		/// </summary>
		protected override void OnKeyUp( KeyEventArgs e ) {
			base.OnKeyUp (e);
			if( e.KeyValue == (int)Keys.F1 )	m_commander.ShowHelp();
		}
	}
}
