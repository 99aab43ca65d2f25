/*
 * Shows the caption, the version and whether the stored license code is valid, and lets the user
 * store a new code through Def.
 */
using System;
using System.Windows.Forms;
using TorleVio.Dev.Common;

namespace MelvavelCenter
{
	/// <summary>
	/// バージョン表示（ライセンスコードの登録）
	/// </summary>
	public class AboutForm : Form
	{
		private Commander	m_commander;
		private Def			m_def;

		private Label		labelCaption;
		private Label		labelVersion;
		private Label		labelLicense;
		private TextBox		textBoxCode;
		private Button		buttonRegist;
		private Button		buttonOK;

		public AboutForm( Commander iCommander )
		{
			m_commander = iCommander;
			m_def = new Def( Application.StartupPath );
			InitializeComponent();
			Icon = MelvavelUtility.GetMelvavelIcon2();
			labelCaption.Text = Def.CAPTION;
			labelVersion.Text = "Version " + Application.ProductVersion;
			ShowLicense();
		}

		// ライセンス状態の表示
		private void ShowLicense()
		{
			labelLicense.Text = Def.isLicense( m_def.GetISBN() ) ? "ライセンス登録済み" : "試用版（ライセンス未登録）";
		}

		// ライセンスコードの登録
		private void buttonRegist_Click( object sender, EventArgs e )
		{
			// The trimmed code is stored before it is checked, so an invalid code is saved too;
			// the status shown is rechecked from what Def returns.
			m_def.SetISBN( textBoxCode.Text.Trim() );
			ShowLicense();
			if( !Def.isLicense( m_def.GetISBN() ) ) {
				MsgBox.Show( this, "ライセンスコードが正しくありません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		private void InitializeComponent()
		{
			this.labelCaption = new System.Windows.Forms.Label();
			this.labelVersion = new System.Windows.Forms.Label();
			this.labelLicense = new System.Windows.Forms.Label();
			this.textBoxCode = new System.Windows.Forms.TextBox();
			this.buttonRegist = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.labelCaption.Location = new System.Drawing.Point(12, 12);
			this.labelCaption.Size = new System.Drawing.Size(260, 16);
			this.labelVersion.Location = new System.Drawing.Point(12, 34);
			this.labelVersion.Size = new System.Drawing.Size(260, 16);
			this.labelLicense.Location = new System.Drawing.Point(12, 56);
			this.labelLicense.Size = new System.Drawing.Size(260, 16);
			this.textBoxCode.Location = new System.Drawing.Point(12, 80);
			this.textBoxCode.Size = new System.Drawing.Size(180, 19);
			this.buttonRegist.Location = new System.Drawing.Point(198, 78);
			this.buttonRegist.Size = new System.Drawing.Size(74, 23);
			this.buttonRegist.Text = "登録(&R)";
			this.buttonRegist.Click += new System.EventHandler(this.buttonRegist_Click);
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(198, 110);
			this.buttonOK.Size = new System.Drawing.Size(74, 23);
			this.buttonOK.Text = "OK";
			this.AcceptButton = this.buttonOK;
			this.ClientSize = new System.Drawing.Size(284, 145);
			this.Controls.Add(this.labelCaption);
			this.Controls.Add(this.labelVersion);
			this.Controls.Add(this.labelLicense);
			this.Controls.Add(this.textBoxCode);
			this.Controls.Add(this.buttonRegist);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "バージョン情報";
			this.ResumeLayout(false);
		}
	}
}
