/*
 * Collects where the client gets its font file from: an FTP server, an HTTP server or a network
 * share. It checks and stores these settings, then either tests the source or builds a client
 * package on the desktop. On load, the saved settings are restored and the matching radio handler
 * is called so that the right boxes are enabled. The test and make buttons both call Check first,
 * which fills in defaults, validates the input and saves the settings. Only when Check passes do
 * DoTest or DoPackageMake run. Every step picks its branch from whichever radio button is checked,
 * and the controls themselves hold all shared state.
 */
#region -- using ---

using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

using TorleVio.Dev.Common;

#endregion

namespace MelvavelCenter
{
	/// <summary>
	/// クライアントパッケージ作成フォーム
	/// </summary>
	public class ClientPkMakeForm : Form
	{
		#region -- 定数 ---
		
		/// <summary>
		/// Name of the folder created on the desktop; it is also shown in the info text and in the
		/// completion message.
		/// </summary>
		private const string CLIENT_PATH_NAME	= "GZaurus2Client";

		#endregion

		#region -- コンストラクタ(ClientPkMakeForm) ---
		
		public ClientPkMakeForm()
		{
			InitializeComponent();
			// The icon comes from the shared utility rather than from the designer, which sets
			// none.
			Icon = MelvavelUtility.GetMelvavelIcon1();
		}
		
		#endregion

		#region -- Dispose ---

		/// <summary>
		/// The designer container is released here, and it owns toolTip1 because the tooltip was
		/// built with it; the base call disposes the child controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( components != null ) { components.Dispose(); }
			}
			base.Dispose( disposing );
		}

		#endregion

		#region -- Windows フォーム デザイナオブジェクト ---
		
		/// <summary>
		/// Container that owns the non-control components created by the designer; here that is
		/// only toolTip1.
		/// </summary>
		private System.ComponentModel.IContainer	components;
		private TextBox								textBoxInfo1;
		private RadioButton							radioButtonUnc;
		private RadioButton							radioButtonFtp;
		private RadioButton							radioButtonHttp;
		private Label								label1;
		private Label								label2;
		private TextBox								textBoxFtpServer;
		private TextBox								textBoxHttpServer;
		private Label								label3;
		private CheckBox							checkBoxFtpPassive;
		private TextBox								textBoxFtpPort;
		private Label								label4;
		private TextBox								textBoxHttpPort;
		private Label								label5;
		private TextBox								textBoxUserid;
		private Label								label6;
		private TextBox								textBoxPasswrd;
		private Label								label7;
		private TextBox								textBoxServerPath;
		private Label								label8;
		private TextBox								textBoxEudcPath;
		private Label								label9;
		private Button								buttonMake;
		private Button								buttonTest;
		private Button								buttonCancel;
		private ToolTip								toolTip1;
		/// <summary>
		/// Hidden waiting message that sits over textBoxInfo1 and is shown only while DoTest runs.
		/// </summary>
		private TextBox								textBoxInfo2;

		#endregion

		#region -- InitializeComponent ---

		/// <summary>
		/// In the designer state, radioButtonFtp starts checked and the HTTP boxes start disabled,
		/// which matches radioButtonFtp_Click. AcceptButton makes Enter run buttonMake. Escape
		/// triggers buttonCancel, whose Cancel result still passes through the FormClosing
		/// confirmation.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.textBoxInfo1 = new System.Windows.Forms.TextBox();
			this.radioButtonUnc = new System.Windows.Forms.RadioButton();
			this.radioButtonFtp = new System.Windows.Forms.RadioButton();
			this.radioButtonHttp = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxFtpServer = new System.Windows.Forms.TextBox();
			this.textBoxHttpServer = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.checkBoxFtpPassive = new System.Windows.Forms.CheckBox();
			this.textBoxFtpPort = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.textBoxHttpPort = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.textBoxUserid = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.textBoxPasswrd = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.textBoxServerPath = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.textBoxEudcPath = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.buttonMake = new System.Windows.Forms.Button();
			this.buttonTest = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.textBoxInfo2 = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// textBoxInfo1
			// 
			this.textBoxInfo1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxInfo1.BackColor = System.Drawing.Color.White;
			this.textBoxInfo1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxInfo1.Location = new System.Drawing.Point(13, 13);
			this.textBoxInfo1.Margin = new System.Windows.Forms.Padding(4);
			this.textBoxInfo1.Multiline = true;
			this.textBoxInfo1.Name = "textBoxInfo1";
			this.textBoxInfo1.ReadOnly = true;
			this.textBoxInfo1.Size = new System.Drawing.Size(465, 58);
			this.textBoxInfo1.TabIndex = 0;
			this.textBoxInfo1.TabStop = false;
			this.textBoxInfo1.Text = "外字を利用するクライアント用のパッケージを作成します。\r\n各設定後「作成」ボタンを押下するとデ" +
    "スクトップに「%path%」フォルダを作成します。\r\nこのフォルダを外字を利用するクライアントＰＣへコ" +
    "ピーし使用します。\r\n設定方法は作成されたパッケージの「クライアント設定.txt」を参照して下さい。";
			// 
			// radioButtonUnc
			// 
			this.radioButtonUnc.AutoSize = true;
			this.radioButtonUnc.Location = new System.Drawing.Point(214, 96);
			this.radioButtonUnc.Name = "radioButtonUnc";
			this.radioButtonUnc.Size = new System.Drawing.Size(148, 16);
			this.radioButtonUnc.TabIndex = 4;
			this.radioButtonUnc.Text = "同じネットワーク上のサーバ";
			this.radioButtonUnc.UseVisualStyleBackColor = true;
			this.radioButtonUnc.Click += new System.EventHandler(this.radioButtonUnc_Click);
			// 
			// radioButtonFtp
			// 
			this.radioButtonFtp.AutoSize = true;
			this.radioButtonFtp.Checked = true;
			this.radioButtonFtp.Location = new System.Drawing.Point(38, 96);
			this.radioButtonFtp.Name = "radioButtonFtp";
			this.radioButtonFtp.Size = new System.Drawing.Size(74, 16);
			this.radioButtonFtp.TabIndex = 2;
			this.radioButtonFtp.TabStop = true;
			this.radioButtonFtp.Text = "FTPサーバ";
			this.radioButtonFtp.UseVisualStyleBackColor = true;
			this.radioButtonFtp.Click += new System.EventHandler(this.radioButtonFtp_Click);
			// 
			// radioButtonHttp
			// 
			this.radioButtonHttp.AutoSize = true;
			this.radioButtonHttp.Location = new System.Drawing.Point(122, 96);
			this.radioButtonHttp.Name = "radioButtonHttp";
			this.radioButtonHttp.Size = new System.Drawing.Size(82, 16);
			this.radioButtonHttp.TabIndex = 3;
			this.radioButtonHttp.Text = "HTTPサーバ";
			this.radioButtonHttp.UseVisualStyleBackColor = true;
			this.radioButtonHttp.Click += new System.EventHandler(this.radioButtonHttp_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 81);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(138, 12);
			this.label1.TabIndex = 1;
			this.label1.Text = "外字配布元の場所を選択：";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(14, 129);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(98, 12);
			this.label2.TabIndex = 5;
			this.label2.Text = "FTPサーバアドレス：";
			// 
			// textBoxFtpServer
			// 
			this.textBoxFtpServer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxFtpServer.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.textBoxFtpServer.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.textBoxFtpServer.Location = new System.Drawing.Point(131, 127);
			this.textBoxFtpServer.Name = "textBoxFtpServer";
			this.textBoxFtpServer.Size = new System.Drawing.Size(257, 19);
			this.textBoxFtpServer.TabIndex = 6;
			this.toolTip1.SetToolTip(this.textBoxFtpServer, "FPTのサーバアドレスを入力します。\r\n「ftp://」は入力しません。");
			// 
			// textBoxHttpServer
			// 
			this.textBoxHttpServer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxHttpServer.Enabled = false;
			this.textBoxHttpServer.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.textBoxHttpServer.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.textBoxHttpServer.Location = new System.Drawing.Point(131, 208);
			this.textBoxHttpServer.Name = "textBoxHttpServer";
			this.textBoxHttpServer.Size = new System.Drawing.Size(257, 19);
			this.textBoxHttpServer.TabIndex = 15;
			this.toolTip1.SetToolTip(this.textBoxHttpServer, "HTTPのサーバアドレスを入力します。\r\n「http://」は入力しません。");
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(14, 210);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(106, 12);
			this.label3.TabIndex = 14;
			this.label3.Text = "HTTPサーバアドレス：";
			// 
			// checkBoxFtpPassive
			// 
			this.checkBoxFtpPassive.AutoSize = true;
			this.checkBoxFtpPassive.Location = new System.Drawing.Point(300, 153);
			this.checkBoxFtpPassive.Name = "checkBoxFtpPassive";
			this.checkBoxFtpPassive.Size = new System.Drawing.Size(88, 16);
			this.checkBoxFtpPassive.TabIndex = 13;
			this.checkBoxFtpPassive.Text = "パッシブモード";
			this.toolTip1.SetToolTip(this.checkBoxFtpPassive, "FTPパッシブモードのときにチェックします。");
			this.checkBoxFtpPassive.UseVisualStyleBackColor = true;
			// 
			// textBoxFtpPort
			// 
			this.textBoxFtpPort.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxFtpPort.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.textBoxFtpPort.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.textBoxFtpPort.Location = new System.Drawing.Point(442, 127);
			this.textBoxFtpPort.Name = "textBoxFtpPort";
			this.textBoxFtpPort.Size = new System.Drawing.Size(36, 19);
			this.textBoxFtpPort.TabIndex = 8;
			this.toolTip1.SetToolTip(this.textBoxFtpPort, "FTPのポートを入力します。既定値は 21");
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(394, 129);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(39, 12);
			this.label4.TabIndex = 7;
			this.label4.Text = "ポート：";
			// 
			// textBoxHttpPort
			// 
			this.textBoxHttpPort.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxHttpPort.Enabled = false;
			this.textBoxHttpPort.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.textBoxHttpPort.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.textBoxHttpPort.Location = new System.Drawing.Point(442, 208);
			this.textBoxHttpPort.Name = "textBoxHttpPort";
			this.textBoxHttpPort.Size = new System.Drawing.Size(36, 19);
			this.textBoxHttpPort.TabIndex = 17;
			this.toolTip1.SetToolTip(this.textBoxHttpPort, "HTTPのポートを入力します。既定値は 80");
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(394, 210);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(39, 12);
			this.label5.TabIndex = 16;
			this.label5.Text = "ポート：";
			// 
			// textBoxUserid
			// 
			this.textBoxUserid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxUserid.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.textBoxUserid.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.textBoxUserid.Location = new System.Drawing.Point(131, 152);
			this.textBoxUserid.Name = "textBoxUserid";
			this.textBoxUserid.Size = new System.Drawing.Size(114, 19);
			this.textBoxUserid.TabIndex = 10;
			this.toolTip1.SetToolTip(this.textBoxUserid, "FTPサーバのユーザーIDを入力します。\r\n匿名接続の場合は省略");
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(14, 154);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(62, 12);
			this.label6.TabIndex = 9;
			this.label6.Text = "ユーザーID：";
			// 
			// textBoxPasswrd
			// 
			this.textBoxPasswrd.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxPasswrd.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.textBoxPasswrd.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.textBoxPasswrd.Location = new System.Drawing.Point(131, 177);
			this.textBoxPasswrd.Name = "textBoxPasswrd";
			this.textBoxPasswrd.Size = new System.Drawing.Size(114, 19);
			this.textBoxPasswrd.TabIndex = 12;
			this.toolTip1.SetToolTip(this.textBoxPasswrd, "FTPサーバのパスワードを入力します。\r\n匿名接続の場合は省略");
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(14, 179);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(58, 12);
			this.label7.TabIndex = 11;
			this.label7.Text = "パスワード：";
			// 
			// textBoxServerPath
			// 
			this.textBoxServerPath.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxServerPath.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.textBoxServerPath.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.textBoxServerPath.Location = new System.Drawing.Point(131, 239);
			this.textBoxServerPath.Name = "textBoxServerPath";
			this.textBoxServerPath.Size = new System.Drawing.Size(347, 19);
			this.textBoxServerPath.TabIndex = 19;
			this.toolTip1.SetToolTip(this.textBoxServerPath, "FTP/HTTPの場合は接続時の相対パスで指定します。\r\n同じネットワークサーバの場合はネットワークパス" +
            "もしくはUNCパスで指定します。");
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(14, 241);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(82, 12);
			this.label8.TabIndex = 18;
			this.label8.Text = "サーバ上のパス：";
			// 
			// textBoxEudcPath
			// 
			this.textBoxEudcPath.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxEudcPath.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.textBoxEudcPath.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.textBoxEudcPath.Location = new System.Drawing.Point(131, 270);
			this.textBoxEudcPath.Name = "textBoxEudcPath";
			this.textBoxEudcPath.Size = new System.Drawing.Size(257, 19);
			this.textBoxEudcPath.TabIndex = 21;
			this.toolTip1.SetToolTip(this.textBoxEudcPath, "置換される外字フォントのローカルパスを指定します。\r\nEUDC.TTEのみ指定するとWindows規定の" +
            "外字フォントとなります。");
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(14, 272);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(102, 12);
			this.label9.TabIndex = 20;
			this.label9.Text = "外字フォントの場所：";
			// 
			// buttonMake
			// 
			this.buttonMake.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonMake.Location = new System.Drawing.Point(16, 305);
			this.buttonMake.Name = "buttonMake";
			this.buttonMake.Size = new System.Drawing.Size(104, 23);
			this.buttonMake.TabIndex = 22;
			this.buttonMake.Text = "作成(&M)";
			this.buttonMake.UseVisualStyleBackColor = true;
			this.buttonMake.Click += new System.EventHandler(this.buttonMake_Click);
			// 
			// buttonTest
			// 
			this.buttonTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonTest.Location = new System.Drawing.Point(131, 305);
			this.buttonTest.Name = "buttonTest";
			this.buttonTest.Size = new System.Drawing.Size(104, 23);
			this.buttonTest.TabIndex = 23;
			this.buttonTest.Text = "接続試験(&T)";
			this.buttonTest.UseVisualStyleBackColor = true;
			this.buttonTest.Click += new System.EventHandler(this.buttonTest_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(374, 305);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(104, 23);
			this.buttonCancel.TabIndex = 24;
			this.buttonCancel.Text = "キャンセル(&C)";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// textBoxInfo2
			// 
			this.textBoxInfo2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxInfo2.BackColor = System.Drawing.Color.White;
			this.textBoxInfo2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxInfo2.Font = new System.Drawing.Font("MS UI Gothic", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.textBoxInfo2.Location = new System.Drawing.Point(75, 18);
			this.textBoxInfo2.Margin = new System.Windows.Forms.Padding(4);
			this.textBoxInfo2.Multiline = true;
			this.textBoxInfo2.Name = "textBoxInfo2";
			this.textBoxInfo2.ReadOnly = true;
			this.textBoxInfo2.Size = new System.Drawing.Size(340, 47);
			this.textBoxInfo2.TabIndex = 25;
			this.textBoxInfo2.TabStop = false;
			this.textBoxInfo2.Text = "接続試験中！！\r\nしばらくお待ち下さい。";
			this.textBoxInfo2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.textBoxInfo2.Visible = false;
			// 
			// ClientPkMakeForm
			// 
			this.AcceptButton = this.buttonMake;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(490, 340);
			this.Controls.Add(this.textBoxInfo2);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonTest);
			this.Controls.Add(this.buttonMake);
			this.Controls.Add(this.textBoxEudcPath);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.textBoxServerPath);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.textBoxPasswrd);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.textBoxUserid);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.textBoxHttpPort);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.textBoxFtpPort);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.checkBoxFtpPassive);
			this.Controls.Add(this.textBoxHttpServer);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.textBoxFtpServer);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.radioButtonHttp);
			this.Controls.Add(this.radioButtonFtp);
			this.Controls.Add(this.radioButtonUnc);
			this.Controls.Add(this.textBoxInfo1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ClientPkMakeForm";
			this.Text = "外字クライアントパッケージ作成";
			this.Load += new System.EventHandler(this.ClientPkMakeForm_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ClientPkMakeForm_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region -- 画面 ---

		// 画面ロード
		private void ClientPkMakeForm_Load( object sender, EventArgs e )
		{
			// The designer text holds a %path% placeholder that is swapped for the desktop folder
			// name.
			textBoxInfo1.Text = textBoxInfo1.Text.Replace( "%path%", CLIENT_PATH_NAME );
			// 設定値
			if ( Properties.Settings.Default.Mode == 0 ) { radioButtonFtp.Checked = true; radioButtonFtp_Click( sender, e ); }
			else if ( Properties.Settings.Default.Mode == 1 ) { radioButtonHttp.Checked = true; radioButtonHttp_Click( sender, e ); }
			else { radioButtonUnc.Checked = true; radioButtonUnc_Click( sender, e ); }
			// Field values are filled after the mode handler has set which boxes are enabled; the
			// two ports are stored as integers and are turned back into text here.
			textBoxFtpServer.Text	= Properties.Settings.Default.FtpServer;
			textBoxFtpPort.Text		= Properties.Settings.Default.FtpPort.ToString();
			checkBoxFtpPassive.Checked	= Properties.Settings.Default.FtpPassive;
			textBoxUserid.Text		= Properties.Settings.Default.Userid;
			textBoxPasswrd.Text		= Properties.Settings.Default.Passwrd;
			textBoxHttpServer.Text	= Properties.Settings.Default.HttpServer;
			textBoxHttpPort.Text	= Properties.Settings.Default.HttpPort.ToString();
			textBoxServerPath.Text	= Properties.Settings.Default.ServerPath;
			textBoxEudcPath.Text	= Properties.Settings.Default.EudcPath;
		}

		// ラジオボタン切り替え
		#region -- ラジオボタンFTP_Click
		private void radioButtonFtp_Click( object sender, EventArgs e )
		{
			// In FTP mode the FTP boxes and credentials are enabled. The server path and font path
			// boxes are never disabled by any handler, so they stay usable in every mode.
			textBoxFtpServer.Enabled	= true;
			textBoxHttpServer.Enabled	= false;
			checkBoxFtpPassive.Enabled	= true;
			textBoxFtpPort.Enabled		= true;
			textBoxHttpPort.Enabled		= false;
			textBoxUserid.Enabled		= true;
			textBoxPasswrd.Enabled		= true;
			// Focus moves to the first box the chosen mode needs.
			textBoxFtpServer.Focus();
		}
		// ラジオボタンHTTP_Click
		private void radioButtonHttp_Click( object sender, EventArgs e )
		{
			// HTTP mode disables the user ID and password because the HTTP test sends an empty
			// credential and the ini leaves them blank.
			textBoxFtpServer.Enabled	= false;
			textBoxHttpServer.Enabled	= true;
			checkBoxFtpPassive.Enabled	= false;
			textBoxFtpPort.Enabled		= false;
			textBoxHttpPort.Enabled		= true;
			textBoxUserid.Enabled		= false;
			textBoxPasswrd.Enabled		= false;
			textBoxHttpServer.Focus();
		}
		// ラジオボタンUNC_Click
		private void radioButtonUnc_Click( object sender, EventArgs e )
		{
			// Network share mode disables every server, port and credential box, leaving only the
			// two path boxes; the server path holds the full file path here.
			textBoxFtpServer.Enabled	= false;
			textBoxHttpServer.Enabled	= false;
			checkBoxFtpPassive.Enabled	= false;
			textBoxFtpPort.Enabled		= false;
			textBoxHttpPort.Enabled		= false;
			textBoxUserid.Enabled		= false;
			textBoxPasswrd.Enabled		= false;
			textBoxServerPath.Focus();
		}
		#endregion

		// 接続試験
		private void buttonTest_Click( object sender, EventArgs e )
		{
			// Check runs and saves the settings before the test starts, so inputs that pass
			// validation are kept even when the connection then fails.
			if ( Check() ) { DoTest(); }
		}

		// パッケージ作成
		private void buttonMake_Click( object sender, EventArgs e )
		{
			// Same gate as the test button, so the package is always built from input that has
			// just been checked and saved.
			if ( Check() ) { DoPackageMake(); }
		}

		// 画面閉じ
		#region -- 画面FormClosing
		private void ClientPkMakeForm_FormClosing( object sender, FormClosingEventArgs e )
		{
			// Every close, including the cancel button, asks for confirmation, and answering No
			// keeps the dialog open.
			e.Cancel = ( DialogResult.Yes != MsgBox.Show( this, "外字クライアントパッケージの作成を終了します。", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question ) );
		}
		#endregion

		#endregion

		#region -- ロジック ---

		// 入力チェック
		private bool Check()
		{
			// Starts true and turns false at the first failed check; later checks test it so that
			// at most one error message appears.
			bool check = true;
			// FTP
			if ( radioButtonFtp.Checked )
			{
				// Each check runs only while no earlier one has failed, so only the first error is
				// shown and focus stays on that box.
				if ( check && textBoxFtpServer.Text == "" )
				{
					MsgBox.Show( this, "FTPサーバアドレスは省略できません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand );
					textBoxFtpServer.Focus();
					check = false;
				}
				// A blank port is filled in before the numeric check, so blank never fails and the
				// default also reaches the ini file.
				if ( textBoxFtpPort.Text == "" ) { textBoxFtpPort.Text = "21"; }
				// Since a blank port became 21 just above, only text that the utility does not
				// accept as numeric is rejected here.
				if ( check && !MelvavelUtility.IsNumeric( textBoxFtpPort.Text ) )
				{
					MsgBox.Show( this, "FTPポートは数値で指定して下さい。。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand );
					textBoxFtpPort.Focus();
					check = false;
				}
			}
			// HTTP
			else if ( radioButtonHttp.Checked )
			{
				if ( check && textBoxHttpServer.Text == "" )
				{
					MsgBox.Show( this, "HTTPサーバアドレスは省略できません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand );
					textBoxHttpServer.Focus();
					check = false;
				}
				// Blank HTTP port becomes 80 before its check, mirroring the FTP case.
				if ( textBoxHttpPort.Text == "" ) { textBoxHttpPort.Text = "80"; }
				if ( check && !MelvavelUtility.IsNumeric( textBoxHttpPort.Text ) )
				{
					MsgBox.Show( this, "HTTPポートは数値で指定して下さい。。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand );
					textBoxHttpPort.Focus();
					check = false;
				}
			}
			// サーバパス
			if ( check && textBoxServerPath.Text == "" )
			{
				// The server path is required in all three modes and is checked after the
				// protocol-specific fields.
				MsgBox.Show( this, "サーバ上のパスは省略できません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				textBoxServerPath.Focus();
				check = false;
			}
			// This default is written back even when validation fails.
			if ( textBoxEudcPath.Text == "" ) { textBoxEudcPath.Text = "EUDC.TTE"; }

			#region -- 設定保存
			// Settings are saved only when every check passes, and this happens before both the
			// test and the package build.
			if ( check )
			{
				// These numbers must match the mapping in the load handler, where any value other
				// than 0 or 1 selects the network share.
				if ( radioButtonFtp.Checked ){ Properties.Settings.Default.Mode = 0; }
				else if ( radioButtonHttp.Checked ) { Properties.Settings.Default.Mode = 1; }
				else { Properties.Settings.Default.Mode = 2; }
				// The fields of both protocols are stored whatever the mode, so switching modes
				// later still brings back the other protocol's last values.
				Properties.Settings.Default.FtpServer = textBoxFtpServer.Text;
				// Port boxes of the unselected protocol are never validated, so parsing can throw
				// here and the default port is stored instead.
				try { Properties.Settings.Default.FtpPort = int.Parse( textBoxFtpPort.Text ); }
				catch ( Exception ) { Properties.Settings.Default.FtpPort = 21; }
				Properties.Settings.Default.FtpPassive = checkBoxFtpPassive.Checked;
				Properties.Settings.Default.Userid = textBoxUserid.Text;
				Properties.Settings.Default.HttpServer = textBoxHttpServer.Text;
				try { Properties.Settings.Default.HttpPort = int.Parse( textBoxHttpPort.Text ); }
				catch ( Exception ) { Properties.Settings.Default.HttpPort = 80; }
				Properties.Settings.Default.ServerPath = textBoxServerPath.Text;
				Properties.Settings.Default.EudcPath = textBoxEudcPath.Text;
				// Save writes the values so that the next load of this form restores them.
				Properties.Settings.Default.Save();
			}
			#endregion

			// True only when no check failed, and only then have the settings been saved.
			return check;
		}

		// 接続試験
		#region -- Test
		private void DoTest()
		{
			// 待機カーソルに変更
			Cursor oldCursor = Cursor.Current;
			// The old cursor is kept so it can be put back once the test finishes.
			Cursor.Current = Cursors.WaitCursor;

			// 画面切替
			textBoxInfo1.Visible	= false;
			// The waiting message takes the info box's place while the request runs.
			textBoxInfo2.Visible	= true;
			// Disabling the form and pumping messages lets the waiting text paint before the
			// synchronous request blocks the UI thread.
			Enabled = false;
			Application.DoEvents();

			// 接続試験開始
			string msg1 = "";
			// An empty msg1 means success, and msg2 then carries the date and status shown with
			// the success message.
			string msg2 = "";

			// FTPサーバの場合
			if ( radioButtonFtp.Checked )
			{
				#region -- FTP
				string ftpurl = "ftp://" + textBoxFtpServer.Text +":" + textBoxFtpPort.Text + "/" + textBoxServerPath.Text;
				try
				{
					// A malformed URL throws here and is reported through the catch below,
					// together with the URL that was built.
					Uri uri = new Uri( ftpurl );
					FtpWebRequest ftpReq = (FtpWebRequest)WebRequest.Create( uri );
					// Empty user ID and password boxes give a credential with empty strings.
					ftpReq.Credentials = new NetworkCredential( textBoxUserid.Text, textBoxPasswrd.Text );
					// GetDateTimestamp asks only for the modification time, so the test never
					// downloads the file.
					ftpReq.Method = WebRequestMethods.Ftp.GetDateTimestamp;
					// Failures such as refusal or a missing file throw a WebException, which
					// becomes the error text.
					FtpWebResponse ftpResp = (FtpWebResponse)ftpReq.GetResponse();
					msg2 = "\n\n最終更新日：" + ftpResp.LastModified.ToString() + "\n" + ftpResp.StatusCode.ToString() + " - " + ftpResp.StatusDescription.ToString();
					ftpResp.Close();
				}
				catch ( Exception ex )
				{
					msg1 = ftpurl + "\nFTP接続試験に失敗しました。\n" + ex.Message.ToString();
				}
				#endregion
			}
			// HTTPサーバの場合
			else if ( radioButtonHttp.Checked )
			{
				#region -- HTTP
				// Built the same way as the FTP URL, using the HTTP server and port boxes.
				string httpurl = "http://" + textBoxHttpServer.Text +":" + textBoxHttpPort.Text + "/" + textBoxServerPath.Text;
				try
				{
					Uri uri = new Uri( httpurl );
					HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create( uri );
					// The request carries an empty credential because HTTP mode takes no user ID
					// or password.
					httpReq.Credentials = new NetworkCredential();
					// HEAD returns headers only; LastModified comes from the response header, not
					// from the body.
					httpReq.Method = WebRequestMethods.Http.Head;
					// Error statuses from the server throw a WebException, so reaching the next
					// line means the header request succeeded.
					HttpWebResponse httpRep = ( HttpWebResponse )httpReq.GetResponse();
					msg2 = "\n\n最終更新日：" + httpRep.LastModified.ToString() + "\n" + httpRep.StatusCode.ToString();
					httpRep.Close();
				}
				catch ( Exception ex )
				{
					msg1 = httpurl + "\nHTTP接続試験に失敗しました。\n" + ex.Message.ToString();
				}
				#endregion
			}
			// UNCの場合
			else
			{
				#region -- UNC
				// File.Exists is false for a folder as well as for a missing or unreachable file,
				// so this mode needs a full path to a file.
				if ( !File.Exists( textBoxServerPath.Text ) )
				{
					msg1 = textBoxServerPath.Text + "\n指定のファイルが存在しません。\nネットワークパス、もしくはUNCパスで正しいサーバファイルを指定して下さい。";
					textBoxServerPath.Focus();
				}
				else
				{
					// The file's last write time is shown as the proof of access.
					try { msg2 = "\n\n最終更新日：" + File.GetLastWriteTime( textBoxServerPath.Text ).ToString() ; }
					catch ( Exception ex ) { msg1 = textBoxServerPath.Text + "\n接続試験に失敗しました。\n" + ex.Message.ToString(); }
				}
				#endregion
			}
			// 画面に戻す
			Cursor.Current = oldCursor;
			// Each branch catches its own exceptions, so the screen is always restored before the
			// result message appears.
			textBoxInfo1.Visible = true;
			textBoxInfo2.Visible = false;
			Enabled = true;
			// メッセージ表示
			if ( msg1 == "" )
			{
				// On success the message gets msg2 appended, which starts with two line breaks and
				// gives the last-modified time, plus the status for FTP and HTTP.
				MsgBox.Show( this, "接続は正しく確認できました。" + msg2, "通知", MessageBoxButtons.OK, MessageBoxIcon.Information );
			}
			else
			{
				MsgBox.Show( this, msg1, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand );
			}
		}
		#endregion

		// パッケージ作成
		#region -- CreatePackage
		private void DoPackageMake()
		{
			// Any exception from creating the folder, copying files or writing the ini is shown in
			// one error message; files already copied stay in place.
			try
			{
				// 作業パス
				string path = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\" + CLIENT_PATH_NAME;
				// Copies below overwrite, so running this again refreshes an existing package in
				// place.
				if ( !Directory.Exists( path ) ) { Directory.CreateDirectory( path ); }
	
				// パッケージ作成
				File.Copy( Application.StartupPath + "\\EudcGetter.exe", path + "\\EudcGetter.exe", true );
				// The guide ships under the name that the dialog's info text points users to.
				File.Copy( Application.StartupPath + "\\doc01__", path + "\\クライアント設定.txt", true );
				// The ini is written in Shift_JIS rather than StreamWriter's default UTF-8.
				System.Text.Encoding enc = Encoding.GetEncoding("Shift_JIS");
				// Passing false as the append flag replaces any earlier ini file.
				StreamWriter sw = new StreamWriter( path + "\\EudcGetter.ini", false, enc);
				// Section header that the ini keys below are written under.
				sw.WriteLine( "[Settings]" );
				// FTPの場合
				if ( radioButtonFtp.Checked )
				{
					// Every branch writes the same six keys in the same order, leaving unused ones
					// empty, and Port is shared by FTP and HTTP.
					sw.WriteLine( "FTPserver=" + textBoxFtpServer.Text );
					// Passive mode is written as 1 or 0.
					sw.WriteLine( "FTPpassive=" + ( checkBoxFtpPassive.Checked ? "1" : "0" ) );
					sw.WriteLine( "HTTPserver=" );
					sw.WriteLine( "Port=" + textBoxFtpPort.Text );
					sw.WriteLine( "UserID=" + textBoxUserid.Text );
					sw.WriteLine( "Password=" + textBoxPasswrd.Text );
				}
				// HTTPの場合
				else if ( radioButtonHttp.Checked )
				{
					sw.WriteLine( "FTPserver=" );
					sw.WriteLine( "FTPpassive=0" );
					sw.WriteLine( "HTTPserver=" + textBoxHttpServer.Text );
					sw.WriteLine( "Port=" + textBoxHttpPort.Text );
					sw.WriteLine( "UserID=" );
					sw.WriteLine( "Password=" );
				}
				// UNCの場合
				else
				{
					sw.WriteLine( "FTPserver=" );
					sw.WriteLine( "FTPpassive=0" );
					sw.WriteLine( "HTTPserver=" );
					sw.WriteLine( "Port=" );
					sw.WriteLine( "UserID=" );
					sw.WriteLine( "Password=" );
				}
				// ServerFileName is written in every mode: for FTP and HTTP it is the relative
				// path, and for a network share it is the full path.
				sw.WriteLine( "ServerFileName=" + textBoxServerPath.Text );
				// EudcFileName is never empty here because Check put in EUDC.TTE when the box was
				// blank.
				sw.WriteLine( "EudcFileName=" + textBoxEudcPath.Text );
				// Closing flushes the writer, so the ini is complete before the success message is
				// shown.
				sw.Close();
				// The message repeats the folder name so users can find it on the desktop.
				MsgBox.Show( this, "パッケージの作成が完了しました。\nデスクトップにある「" + CLIENT_PATH_NAME + "」フォルダを確認して下さい。", "通知", MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
			}
			catch ( Exception ex )
			{
				MsgBox.Show( this, "パッケージの作成に失敗しました。\n" + ex.Message.ToString(), "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand );
			}
		}
		#endregion

		#endregion
	}
}
