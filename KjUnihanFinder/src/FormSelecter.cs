/*
 * Builds kanji search conditions from the user's choices and turns them into the join and WHERE
 * part of a query on mojiinfo, aliased mj. The conditions are a character block, radicals,
 * readings, stroke counts and a code range in one of several encodings. Load fills the radical
 * list with one numbered placeholder per busyu row, and each item is drawn on demand by fetching
 * its row, so list index i stands for busyu seq i+1. When the search button is pressed, each
 * enabled and filled-in condition is checked, wrapped in parentheses and joined with and; readings
 * become an inner join on a distinct subquery over yomi. The clause and a sort column go to the
 * owning FormList through findRequest, and the dialog then hides rather than closes, so its inputs
 * stay for the next search.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using System.Text.RegularExpressions;
using Microsoft.VisualBasic;
using TorleVio.Dev.Common;
using TorleVio.Dev.Common.DB;

namespace KjUnihanFinder {
    /// <summary>
    /// Search-condition dialog owned by a FormList; closing is turned into hiding, so the one
    /// instance and everything typed into it are reused across searches.
    /// </summary>
    public class FormSelecter : System.Windows.Forms.Form    {
        /// <summary>
        /// Created with the configured connection string. It supplies the radical row count at
        /// load, one busyu row each time a list item is painted, and the radical code for each
        /// selected item during a search.
        /// </summary>
        private DBUtility m_dbu = new DBUtility(Properties.Settings.Default.DBConnectString);

        private System.Windows.Forms.GroupBox groupBoxCodes;
        private System.Windows.Forms.ComboBox comboBoxCodes;
        private System.Windows.Forms.TextBox textBoxCodeFrom;
        private System.Windows.Forms.Label labelCodeKara;
        private System.Windows.Forms.TextBox textBoxCodeTo;
        private System.Windows.Forms.GroupBox groupBoxBusyu;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonYes;
        /// <summary>
        /// Owner-drawn, multi-select radical list. An item's own text is only its 1-based number;
        /// the icon and name shown come from listBoxBusyu_DrawItem.
        /// </summary>
        private System.Windows.Forms.ListBox listBoxBusyu;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxYomi;
        private System.Windows.Forms.GroupBox groupBoxYomiKaku;
        private System.Windows.Forms.TextBox textBoxKakuTo;
        private System.Windows.Forms.TextBox textBoxKakuFrom;
        private System.Windows.Forms.Label labelKakuKara;
        private System.Windows.Forms.Label label7;
        /// <summary>
        /// Read-only echo of the full SELECT statement assembled by buttonYes_Click; emptied by
        /// buttonClear_Click.
        /// </summary>
        private System.Windows.Forms.TextBox textBoxSql;
        /// <summary>
        /// Reading mode: radioButtonYomi1 matches both the hiragana and katakana forms of each
        /// word, radioButtonYomi2 only katakana, radioButtonYomi3 only hiragana.
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonYomi3;
        private System.Windows.Forms.RadioButton radioButtonYomi2;
        private System.Windows.Forms.RadioButton radioButtonYomi1;
        private System.Windows.Forms.Button buttonClear;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem busyuClearCToolStripMenuItem;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ComboBox comboBoxSyubetsu;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;

        /// <summary>
        /// Owning list form. Load places this dialog relative to it, and buttonYes_Click hands it
        /// the built clause through findRequest.
        /// </summary>
        FormList m_ListForm;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The parent must be non-null, because Load reads its Location and every successful search
        /// calls its findRequest.
        /// </summary>
        public FormSelecter(FormList iParent)        {
            m_ListForm = iParent;
            InitializeComponent();
        }
        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.groupBoxCodes = new System.Windows.Forms.GroupBox();
            this.labelCodeKara = new System.Windows.Forms.Label();
            this.textBoxCodeTo = new System.Windows.Forms.TextBox();
            this.comboBoxCodes = new System.Windows.Forms.ComboBox();
            this.textBoxCodeFrom = new System.Windows.Forms.TextBox();
            this.groupBoxBusyu = new System.Windows.Forms.GroupBox();
            this.listBoxBusyu = new System.Windows.Forms.ListBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.busyuClearCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxYomi = new System.Windows.Forms.TextBox();
            this.groupBoxYomiKaku = new System.Windows.Forms.GroupBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.radioButtonYomi3 = new System.Windows.Forms.RadioButton();
            this.radioButtonYomi2 = new System.Windows.Forms.RadioButton();
            this.radioButtonYomi1 = new System.Windows.Forms.RadioButton();
            this.textBoxKakuTo = new System.Windows.Forms.TextBox();
            this.textBoxKakuFrom = new System.Windows.Forms.TextBox();
            this.labelKakuKara = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.textBoxSql = new System.Windows.Forms.TextBox();
            this.buttonClear = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.comboBoxSyubetsu = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonYes = new System.Windows.Forms.Button();
            this.groupBoxCodes.SuspendLayout();
            this.groupBoxBusyu.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.groupBoxYomiKaku.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxCodes
            // 
            this.groupBoxCodes.Controls.Add(this.labelCodeKara);
            this.groupBoxCodes.Controls.Add(this.textBoxCodeTo);
            this.groupBoxCodes.Controls.Add(this.comboBoxCodes);
            this.groupBoxCodes.Controls.Add(this.textBoxCodeFrom);
            this.groupBoxCodes.Location = new System.Drawing.Point(11, 242);
            this.groupBoxCodes.Name = "groupBoxCodes";
            this.groupBoxCodes.Size = new System.Drawing.Size(364, 50);
            this.groupBoxCodes.TabIndex = 4;
            this.groupBoxCodes.TabStop = false;
            this.groupBoxCodes.Text = "各種コード指定";
            // 
            // labelCodeKara
            // 
            this.labelCodeKara.AutoSize = true;
            this.labelCodeKara.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelCodeKara.Location = new System.Drawing.Point(253, 21);
            this.labelCodeKara.Name = "labelCodeKara";
            this.labelCodeKara.Size = new System.Drawing.Size(17, 12);
            this.labelCodeKara.TabIndex = 2;
            this.labelCodeKara.Text = "～";
            this.toolTip1.SetToolTip(this.labelCodeKara, "クリックでFrom=To");
            this.labelCodeKara.Click += new System.EventHandler(this.labelCodeKara_Click);
            // 
            // textBoxCodeTo
            // 
            this.textBoxCodeTo.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.textBoxCodeTo.Location = new System.Drawing.Point(276, 18);
            this.textBoxCodeTo.Name = "textBoxCodeTo";
            this.textBoxCodeTo.Size = new System.Drawing.Size(83, 19);
            this.textBoxCodeTo.TabIndex = 3;
            // 
            // comboBoxCodes
            // 
            this.comboBoxCodes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCodes.FormattingEnabled = true;
            this.comboBoxCodes.Items.AddRange(new object[] {
            "",
            "UCS（ユニコード）",
            "JIS X 0213（面区点）",
            "JIS X 0212（区点）",
            "JIS X 0208（区点）",
            "IBMコード",
            "XEROXコード"});
            this.comboBoxCodes.Location = new System.Drawing.Point(6, 18);
            this.comboBoxCodes.Name = "comboBoxCodes";
            this.comboBoxCodes.Size = new System.Drawing.Size(152, 20);
            this.comboBoxCodes.TabIndex = 0;
            // 
            // textBoxCodeFrom
            // 
            this.textBoxCodeFrom.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.textBoxCodeFrom.Location = new System.Drawing.Point(164, 18);
            this.textBoxCodeFrom.Name = "textBoxCodeFrom";
            this.textBoxCodeFrom.Size = new System.Drawing.Size(83, 19);
            this.textBoxCodeFrom.TabIndex = 1;
            // 
            // groupBoxBusyu
            // 
            this.groupBoxBusyu.Controls.Add(this.listBoxBusyu);
            this.groupBoxBusyu.Location = new System.Drawing.Point(11, 40);
            this.groupBoxBusyu.Name = "groupBoxBusyu";
            this.groupBoxBusyu.Size = new System.Drawing.Size(176, 196);
            this.groupBoxBusyu.TabIndex = 2;
            this.groupBoxBusyu.TabStop = false;
            this.groupBoxBusyu.Text = "部首";
            // 
            // listBoxBusyu
            // 
            this.listBoxBusyu.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listBoxBusyu.ContextMenuStrip = this.contextMenuStrip1;
            this.listBoxBusyu.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.listBoxBusyu.FormattingEnabled = true;
            this.listBoxBusyu.ItemHeight = 32;
            this.listBoxBusyu.Location = new System.Drawing.Point(6, 18);
            this.listBoxBusyu.Name = "listBoxBusyu";
            this.listBoxBusyu.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.listBoxBusyu.Size = new System.Drawing.Size(164, 164);
            this.listBoxBusyu.TabIndex = 0;
            this.toolTip1.SetToolTip(this.listBoxBusyu, "部首はクリックで複数選択できます。");
            this.listBoxBusyu.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBoxBusyu_DrawItem);
            this.listBoxBusyu.SelectedIndexChanged += new System.EventHandler(this.listBoxBusyu_SelectedIndexChanged);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.busyuClearCToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(191, 26);
            // 
            // busyuClearCToolStripMenuItem
            // 
            this.busyuClearCToolStripMenuItem.Name = "busyuClearCToolStripMenuItem";
            this.busyuClearCToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.busyuClearCToolStripMenuItem.Text = "部首選択全クリア(&C)";
            this.busyuClearCToolStripMenuItem.Click += new System.EventHandler(this.busyuClearCToolStripMenuItem_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(284, 301);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(93, 31);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.TabStop = false;
            this.buttonCancel.Text = "キャンセル(&C)";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(30, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "読み:";
            // 
            // textBoxYomi
            // 
            this.textBoxYomi.ImeMode = System.Windows.Forms.ImeMode.Hiragana;
            this.textBoxYomi.Location = new System.Drawing.Point(41, 18);
            this.textBoxYomi.Name = "textBoxYomi";
            this.textBoxYomi.Size = new System.Drawing.Size(131, 19);
            this.textBoxYomi.TabIndex = 1;
            this.toolTip1.SetToolTip(this.textBoxYomi, "読みは空白で区切って複数指定できます。");
            // 
            // groupBoxYomiKaku
            // 
            this.groupBoxYomiKaku.Controls.Add(this.label8);
            this.groupBoxYomiKaku.Controls.Add(this.label9);
            this.groupBoxYomiKaku.Controls.Add(this.label5);
            this.groupBoxYomiKaku.Controls.Add(this.label4);
            this.groupBoxYomiKaku.Controls.Add(this.label3);
            this.groupBoxYomiKaku.Controls.Add(this.radioButtonYomi3);
            this.groupBoxYomiKaku.Controls.Add(this.radioButtonYomi2);
            this.groupBoxYomiKaku.Controls.Add(this.radioButtonYomi1);
            this.groupBoxYomiKaku.Controls.Add(this.textBoxKakuTo);
            this.groupBoxYomiKaku.Controls.Add(this.textBoxKakuFrom);
            this.groupBoxYomiKaku.Controls.Add(this.labelKakuKara);
            this.groupBoxYomiKaku.Controls.Add(this.label7);
            this.groupBoxYomiKaku.Controls.Add(this.textBoxYomi);
            this.groupBoxYomiKaku.Controls.Add(this.label1);
            this.groupBoxYomiKaku.Location = new System.Drawing.Point(194, 40);
            this.groupBoxYomiKaku.Name = "groupBoxYomiKaku";
            this.groupBoxYomiKaku.Size = new System.Drawing.Size(183, 196);
            this.groupBoxYomiKaku.TabIndex = 3;
            this.groupBoxYomiKaku.TabStop = false;
            this.groupBoxYomiKaku.Text = "読み／画数";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label8.ForeColor = System.Drawing.Color.Green;
            this.label8.Location = new System.Drawing.Point(10, 163);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(165, 12);
            this.label8.TabIndex = 14;
            this.label8.Text = "程度の範囲で調べてみてください。";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label9.ForeColor = System.Drawing.Color.Green;
            this.label9.Location = new System.Drawing.Point(10, 147);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(161, 12);
            this.label9.TabIndex = 13;
            this.label9.Text = "また、画数を利用する場合は±２";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label5.ForeColor = System.Drawing.Color.Green;
            this.label5.Location = new System.Drawing.Point(10, 125);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(147, 12);
            this.label5.TabIndex = 11;
            this.label5.Text = "されているわけではありません。";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label4.ForeColor = System.Drawing.Color.Green;
            this.label4.Location = new System.Drawing.Point(10, 106);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(167, 12);
            this.label4.TabIndex = 10;
            this.label4.Text = "は参考値です。全ての文字に設定";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label3.ForeColor = System.Drawing.Color.Green;
            this.label3.Location = new System.Drawing.Point(10, 90);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(166, 12);
            this.label3.TabIndex = 9;
            this.label3.Text = "Unihanデータベースで読み／画数";
            // 
            // radioButtonYomi3
            // 
            this.radioButtonYomi3.AutoSize = true;
            this.radioButtonYomi3.Location = new System.Drawing.Point(137, 43);
            this.radioButtonYomi3.Name = "radioButtonYomi3";
            this.radioButtonYomi3.Size = new System.Drawing.Size(35, 16);
            this.radioButtonYomi3.TabIndex = 4;
            this.radioButtonYomi3.TabStop = true;
            this.radioButtonYomi3.Text = "訓";
            this.radioButtonYomi3.UseVisualStyleBackColor = true;
            // 
            // radioButtonYomi2
            // 
            this.radioButtonYomi2.AutoSize = true;
            this.radioButtonYomi2.Location = new System.Drawing.Point(96, 43);
            this.radioButtonYomi2.Name = "radioButtonYomi2";
            this.radioButtonYomi2.Size = new System.Drawing.Size(35, 16);
            this.radioButtonYomi2.TabIndex = 3;
            this.radioButtonYomi2.TabStop = true;
            this.radioButtonYomi2.Text = "音";
            this.radioButtonYomi2.UseVisualStyleBackColor = true;
            // 
            // radioButtonYomi1
            // 
            this.radioButtonYomi1.AutoSize = true;
            this.radioButtonYomi1.Checked = true;
            this.radioButtonYomi1.Location = new System.Drawing.Point(43, 43);
            this.radioButtonYomi1.Name = "radioButtonYomi1";
            this.radioButtonYomi1.Size = new System.Drawing.Size(47, 16);
            this.radioButtonYomi1.TabIndex = 2;
            this.radioButtonYomi1.TabStop = true;
            this.radioButtonYomi1.Text = "音訓";
            this.radioButtonYomi1.UseVisualStyleBackColor = true;
            // 
            // textBoxKakuTo
            // 
            this.textBoxKakuTo.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.textBoxKakuTo.Location = new System.Drawing.Point(112, 64);
            this.textBoxKakuTo.Name = "textBoxKakuTo";
            this.textBoxKakuTo.Size = new System.Drawing.Size(42, 19);
            this.textBoxKakuTo.TabIndex = 8;
            this.textBoxKakuTo.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // textBoxKakuFrom
            // 
            this.textBoxKakuFrom.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.textBoxKakuFrom.Location = new System.Drawing.Point(41, 64);
            this.textBoxKakuFrom.Name = "textBoxKakuFrom";
            this.textBoxKakuFrom.Size = new System.Drawing.Size(42, 19);
            this.textBoxKakuFrom.TabIndex = 6;
            this.textBoxKakuFrom.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelKakuKara
            // 
            this.labelKakuKara.AutoSize = true;
            this.labelKakuKara.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelKakuKara.Location = new System.Drawing.Point(89, 68);
            this.labelKakuKara.Name = "labelKakuKara";
            this.labelKakuKara.Size = new System.Drawing.Size(17, 12);
            this.labelKakuKara.TabIndex = 7;
            this.labelKakuKara.Text = "～";
            this.toolTip1.SetToolTip(this.labelKakuKara, "クリックでFrom=To");
            this.labelKakuKara.Click += new System.EventHandler(this.labelKakuKara_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(7, 67);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(31, 12);
            this.label7.TabIndex = 5;
            this.label7.Text = "画数:";
            // 
            // textBoxSql
            // 
            this.textBoxSql.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxSql.Location = new System.Drawing.Point(11, 366);
            this.textBoxSql.Multiline = true;
            this.textBoxSql.Name = "textBoxSql";
            this.textBoxSql.ReadOnly = true;
            this.textBoxSql.Size = new System.Drawing.Size(365, 0);
            this.textBoxSql.TabIndex = 8;
            this.textBoxSql.TabStop = false;
            // 
            // buttonClear
            // 
            this.buttonClear.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClear.Location = new System.Drawing.Point(13, 301);
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.Size = new System.Drawing.Size(86, 31);
            this.buttonClear.TabIndex = 5;
            this.buttonClear.Text = "条件クリア(&R)";
            this.buttonClear.UseVisualStyleBackColor = true;
            this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
            // 
            // comboBoxSyubetsu
            // 
            this.comboBoxSyubetsu.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSyubetsu.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.comboBoxSyubetsu.FormattingEnabled = true;
            this.comboBoxSyubetsu.Items.AddRange(new object[] {
            "",
            "U+4E00  ～ U+9FA5  CJK統合（URO）",
            "U+9FA6  ～ U+9FCB  CJK統合追加",
            "U+3400  ～ U+4DB5  CJK統合拡張 A",
            "U+20000 ～ U+2A6D6 CJK統合拡張 B",
            "U+2A700 ～ U+2B734 CJK統合拡張 C",
            "U+2B740 ～ U+2B81D CJK統合拡張 D",
            "U+F900  ～ U+FAD9  CJK互換文字",
            "U+2F800 ～ U+2FA1D CJK互換拡張",
            "U+3000  ～ U+303F  CJKの記号、句読点（一部）",
            "U+31C0  ～ U+31E3  CJK字画",
            "U+3220  ～ U+32FE  CJK囲み文字、○字（一部）",
            "U+3300  ～ U+337F  CJK互換用文字",
            "U+2E80  ～ U+2EF3  部首補足",
            "U+2F00  ～ U+2FD5  康煕部首",
            "U+2FF0  ～ U+2FFB  漢字構成記述文字",
            "U+3041  ～ U+309F  ひらがな",
            "U+30A0  ～ U+30FF  カタカナ",
            "U+3190  ～ U+319F  漢文記号",
            "U+31F0  ～ U+31FF  カタカナ音声拡張",
            "UCS にマッピングされない文字"});
            this.comboBoxSyubetsu.Location = new System.Drawing.Point(60, 12);
            this.comboBoxSyubetsu.Name = "comboBoxSyubetsu";
            this.comboBoxSyubetsu.Size = new System.Drawing.Size(317, 20);
            this.comboBoxSyubetsu.TabIndex = 1;
            this.comboBoxSyubetsu.SelectedIndexChanged += new System.EventHandler(this.comboBoxSyubetsu_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(11, 15);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(43, 12);
            this.label2.TabIndex = 0;
            this.label2.Text = "文字種:";
            // 
            // buttonYes
            // 
            this.buttonYes.Image = global::KjUnihanFinder.Properties.Resources.musimegane;
            this.buttonYes.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonYes.Location = new System.Drawing.Point(184, 301);
            this.buttonYes.Name = "buttonYes";
            this.buttonYes.Size = new System.Drawing.Size(93, 31);
            this.buttonYes.TabIndex = 6;
            this.buttonYes.Text = "　検索(&F)";
            this.buttonYes.UseVisualStyleBackColor = true;
            this.buttonYes.Click += new System.EventHandler(this.buttonYes_Click);
            // 
            // FormSelecter
            // 
            this.AcceptButton = this.buttonYes;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(389, 341);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBoxSyubetsu);
            this.Controls.Add(this.buttonClear);
            this.Controls.Add(this.textBoxSql);
            this.Controls.Add(this.groupBoxCodes);
            this.Controls.Add(this.groupBoxBusyu);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonYes);
            this.Controls.Add(this.groupBoxYomiKaku);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSelecter";
            this.Text = "KjUnihanFinder [検索条件指定]";
            this.Load += new System.EventHandler(this.FormSelecter_Load);
            this.groupBoxCodes.ResumeLayout(false);
            this.groupBoxCodes.PerformLayout();
            this.groupBoxBusyu.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.groupBoxYomiKaku.ResumeLayout(false);
            this.groupBoxYomiKaku.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose( bool disposing ) {
            // Designer components such as the tooltip and context menu are released only on
            // explicit disposal; the base form then releases the controls.
            if( disposing ) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        private void FormSelecter_Load(object sender, System.EventArgs e) {
            // Sets the window icon from MelvavelUtility.GetMelvavelIcon1.
            this.Icon = MelvavelUtility.GetMelvavelIcon1();
            // Opens 40 pixels right of and below the list form's top-left corner, so the parent
            // stays partly visible.
            this.Location = new Point(m_ListForm.Location.X+40, m_ListForm.Location.Y+40);
            
            // 部首リスト作成
            int iRowCount = m_dbu.GetRowCount("busyu","seq is not NULL");
            for (int i=0; i<iRowCount; i++) {
                // Adds placeholder text "1".."N". It is never painted, because the list is
                // owner-drawn and only the number of items matters.
                listBoxBusyu.Items.Add((i+1).ToString());
            }
        }
        private void comboBoxSyubetsu_SelectedIndexChanged(object sender, System.EventArgs e) {
            // True only when the selected text starts with the unmapped-characters prefix, which
            // only the last entry does. Such characters have no UCS value, so the radical,
            // reading/stroke and code groups are disabled; the search then skips them and only the
            // ucs is null condition is applied.
            bool blFlag = (0 == comboBoxSyubetsu.Text.IndexOf("UCS にマッピングされない文"));
            this.groupBoxBusyu.Enabled = !blFlag;
            this.groupBoxYomiKaku.Enabled = !blFlag;
            this.groupBoxCodes.Enabled = !blFlag;
        }
        private void listBoxBusyu_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e) {
            // Paints the highlight or normal background first, so the icon and text below draw on
            // top of it.
            e.DrawBackground();
            // Index is -1 when an empty list is painted; only the background and focus rectangle
            // are drawn then.
            if (e.Index > -1) {
                Brush brush = null;
                // Unselected items use black text; selected items use the colour WinForms supplies
                // for selected text, so the name stays readable on the highlight.
                if ((e.State & DrawItemState.Selected) != DrawItemState.Selected) {
                    brush = new SolidBrush(Color.Black);
                } else {
                    brush = new SolidBrush(e.ForeColor);
                }

                // Queries the database on every repaint of an item, for example while scrolling,
                // rather than caching rows; item i is shown from busyu seq i+1.
                DataTable dt = m_dbu.EasySelectToDataTable("busyu", "seq="+(e.Index+1).ToString(), "seq");
                if (null != dt) {
                    Bitmap bmp = new Bitmap(32, 32);
                    // The image column holds base64 text. The decoded bytes are turned into a
                    // 32x32 bitmap by BmpUtil.TransformToMono, matching the list's ItemHeight of
                    // 32.
                    byte[] bytes = Convert.FromBase64String(dt.Rows[0]["image"].ToString());
                    BmpUtil.TransformToMono(32, ref bytes, ref bmp);
                    e.Graphics.DrawImage(bmp, new Point(e.Bounds.X, e.Bounds.Y));
                    Rectangle bounds = e.Bounds;
                    // Text starts 36 pixels in: 32 for the icon plus a 4-pixel gap.
                    bounds.X += 36;

                    StringFormat sformat = new StringFormat();
                    // Centres the text vertically in the 32-pixel row, so it lines up with the
                    // middle of the icon.
                    sformat.LineAlignment = StringAlignment.Center;
                    // Shows the radical name followed by its code in brackets. The code is the
                    // value later compared with mj.busyuNo.
                    e.Graphics.DrawString(dt.Rows[0]["name"] + " [" + dt.Rows[0]["code"] + "]", e.Font, brush, bounds, sformat);
                    bmp.Dispose();
                    dt.Dispose();
                    sformat.Dispose();
                }
                // The brush is disposed whether or not a row came back, since it is created before
                // the query.
                brush.Dispose();
            }
            // Draws the dotted focus box only when the item has focus; otherwise WinForms makes
            // this a no-op.
            e.DrawFocusRectangle();
        }
        private void listBoxBusyu_SelectedIndexChanged(object sender, System.EventArgs e) {
            if (listBoxBusyu.SelectedIndices.Count > 0) {
                // The group caption shows how many radicals are chosen, for example "部首 [選択:3]",
                // since a multi-simple list can hide selections scrolled out of view.
                this.groupBoxBusyu.Text = "部首 [選択:"+listBoxBusyu.SelectedIndices.Count.ToString() + "]";
            } else {
                this.groupBoxBusyu.Text = "部首 [未指定]";
            }
            // The clear-all menu entry is enabled only while at least one radical is selected.
            this.busyuClearCToolStripMenuItem.Enabled = (0 < this.listBoxBusyu.SelectedIndices.Count);
        }

        private void busyuClearCToolStripMenuItem_Click(object sender, System.EventArgs e) {
            // Deselects every radical at once; with MultiSimple selection, the user would
            // otherwise have to click each one again.
            this.listBoxBusyu.ClearSelected();
        }

        private void labelKakuKara_Click(object sender, System.EventArgs e) {
            // Clicking the "～" label copies From into To, turning the range into a single stroke
            // count; To is then focused and selected so it can be overtyped.
            this.textBoxKakuTo.Text = this.textBoxKakuFrom.Text;
            this.textBoxKakuTo.Focus();
            this.textBoxKakuTo.SelectAll();
        }

        private void labelCodeKara_Click(object sender, System.EventArgs e) {
            // Same as the stroke label, for the code range: To becomes equal to From and is
            // selected for editing.
            this.textBoxCodeTo.Text = this.textBoxCodeFrom.Text;
            this.textBoxCodeTo.Focus();
            this.textBoxCodeTo.SelectAll();
        }

        private void buttonClear_Click(object sender, System.EventArgs e) {
            // Setting the index to -1 raises comboBoxSyubetsu_SelectedIndexChanged with empty
            // text, which re-enables the three groups the unmapped-characters choice may have
            // disabled.
            this.comboBoxSyubetsu.SelectedIndex = -1;

            this.textBoxYomi.Text = "";
            this.textBoxYomi.Focus();
            // Returns the reading mode to both hiragana and katakana, the designer default.
            this.radioButtonYomi1.Checked = true;
            this.textBoxKakuFrom.Text = "";
            this.textBoxKakuTo.Text = "";

            this.listBoxBusyu.ClearSelected();
            // Scrolls the radical list back to its first item after clearing the selection.
            this.listBoxBusyu.TopIndex = 0;

            this.comboBoxCodes.SelectedIndex = -1;
            this.textBoxCodeFrom.Text = "";
            this.textBoxCodeTo.Text = "";

            this.textBoxSql.Text = "";
        }
        /// <summary>
        /// Builds the query tail in a fixed order: reading join, then block, radicals, strokes and
        /// code range. blFlag records whether a WHERE term has been written, so later terms are
        /// prefixed with and. Any input error shows a message, focuses the faulty box and returns
        /// before the list form is called.
        /// </summary>
        private void buttonYes_Click(object sender, System.EventArgs e) {
            string strSource = "";
            // Half-width and full-width (ideographic) spaces both count as separators, both for
            // trimming and for splitting several readings.
            char[] chDelimiter = {' ','　'};
            bool blFlag = false;
            // Default sort column. It is replaced by glyphName for unmapped characters, or by the
            // searched code column when a code range is given.
            string strOrder = "mj.ucs";

            // The trimmed values are written back, so the emptiness checks below and the user both
            // see the same text.
            this.textBoxYomi.Text = this.textBoxYomi.Text.Trim(chDelimiter);
            this.textBoxKakuFrom.Text = this.textBoxKakuFrom.Text.Trim(chDelimiter);
            this.textBoxKakuTo.Text = this.textBoxKakuTo.Text.Trim(chDelimiter);
            this.textBoxCodeFrom.Text = this.textBoxCodeFrom.Text.Trim(chDelimiter);
            this.textBoxCodeTo.Text = this.textBoxCodeTo.Text.Trim(chDelimiter);
            
            string strYomi = "";
            
            // 読み／画数
            if(this.groupBoxYomiKaku.Enabled) {
                strSource = this.textBoxYomi.Text;
                if (0 < strSource.Length) {
                    // Each separated word becomes its own match, and the words are ORed together,
                    // so "やま かわ" finds characters with either reading.
                    string[] strWords = strSource.Split(chDelimiter);
                    foreach(string strWord in strWords) {
                        if ("" != strYomi) {
                            strYomi += " or " ;
                        }
                        // Doubles single quotes so a quote typed by the user stays inside the SQL
                        // string literal.
                        string strWordSql = strWord.Replace("'", "''");
                        if (this.radioButtonYomi1.Checked) {
                            // In both-forms mode each word yields two terms. For example, "やま"
                            // gives yomi='やま' or yomi='ヤマ', so one word covers both the hiragana
                            // and the katakana spelling.
                            strYomi += "yomi='" + Strings.StrConv(strWordSql, VbStrConv.Hiragana, 0) + "' or ";
                            strYomi += "yomi='" + Strings.StrConv(strWordSql, VbStrConv.Katakana, 0) + "'";
                        } else if (this.radioButtonYomi2.Checked) {
                            strYomi += "yomi='" + Strings.StrConv(strWordSql, VbStrConv.Katakana, 0) + "'";
                        } else {
                            strYomi += "yomi='" + Strings.StrConv(strWordSql, VbStrConv.Hiragana, 0) + "'";
                        }
                    }
                }
            }
            {
                {
                    string strSql0 = "";
                    if (strYomi != "") {
                        // DISTINCT keeps a character that matches several of the words, or both
                        // forms of one word, from being joined to mj more than once.
                        strSql0 += "inner join (select DISTINCT ucs from yomi where " + strYomi;
                        strSql0 += ") as ym on mj.ucs = ym.ucs ";
                    }
                    
                    
                    // "where " is appended at once; if no WHERE term follows, these six characters
                    // are cut off again before the query is used.
                    string strSql = strSql0 + "where ";
                    strSource = "";
                    string strSourceFrom = "";
                    string strSourceTo = "";
                    {
                        {
                            {
                                {
                                    // 種別
                                    if (this.comboBoxSyubetsu.Text.Length > 0) {
                                        // 開始コードと終了コードを取得
                                        Regex r = new Regex(@"^U\+(?<ucs1>2?[0-9A-F]{4}).+～.+U\+(?<ucs2>2?[0-9A-F]{4})", RegexOptions.IgnoreCase|RegexOptions.Singleline);
                                        // Only the empty entry and the unmapped-characters entry
                                        // fail to match; the empty entry was already skipped
                                        // because its text has length 0.
                                        Match m = r.Match(this.comboBoxSyubetsu.Text);
                                        if (m.Success) {
                                            // 取得したらSQL生成
                                            strSourceFrom = string.Format("{0:x5}", Convert.ToInt32(m.Groups["ucs1"].Value, 16));
                                            strSourceTo = string.Format("{0:x5}", Convert.ToInt32(m.Groups["ucs2"].Value, 16));
                                            strSource = strSource + "mj.ucs between '" + strSourceFrom + "' and '" + strSourceTo + "'";
                                            strSql += "(" + strSource + ")";
                                            blFlag = true;
                                        } else {
                                            // UCS無しの文字を引く
                                            strSql += "(ucs is null)";
                                            
                                            strOrder = "mj.glyphName";
                                            blFlag = true;
                                        }
                                    }

                                    // 部首
                                    if (this.groupBoxBusyu.Enabled && (0 < this.listBoxBusyu.SelectedIndices.Count)) {
                                        strSource = "";
                                        {
                                            string strCode = "";
                                            string strCode0 = "";
                                            for (int i=0; i<this.listBoxBusyu.SelectedIndices.Count; i++) {
                                                // Maps each selected index to busyu seq index + 1
                                                // and fetches that row's code, the value stored in
                                                // mj.busyuNo.
                                                strCode = m_dbu.EasySelect("busyu", "code", "seq=" + (this.listBoxBusyu.SelectedIndices[i]+1).ToString());
                                                // Skips a code equal to the one just added. For
                                                // example, selecting seq 1 and 2 when both have code
                                                // 1 yields a single mj.busyuNo = 1 term.
                                                if (strCode0 != strCode) {
                                                    if (strSource != "") {
                                                        strSource += " or ";
                                                    }
                                                    // Selected radicals are ORed, so a character with
                                                    // any of them matches.
                                                    strSource += "mj.busyuNo = " + strCode;
                                                    strCode0 = strCode;
                                                }
                                            }
                                        }
                                    if (blFlag) {
                                        strSql += " and ";
                                    }
                                    strSql += "(" + strSource + ")";
                                        
                                blFlag = true;
                            }

                        if (this.groupBoxYomiKaku.Enabled) {
                                // 画数
                                if (this.textBoxKakuFrom.Text != "" || this.textBoxKakuTo.Text != "") {
                                    int iFrom = 0;
                                    // Defaults make a one-sided range: From 10 with To blank gives
                                    // mj.kakusuu between 10 and 99.
                                    int iTo = 99;
                                    try {
                                        // Non-numeric text throws from ToInt32; the catch reports
                                        // which bound is wrong and stops the search.
                                        iFrom = (this.textBoxKakuFrom.Text != "") ? System.Convert.ToInt32(this.textBoxKakuFrom.Text) : 0;
                                    } catch (Exception ex) {
                                        ex.GetHashCode();
                                        MsgBox.Show(this, "画数Fromは数値で入力して下さい。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                        this.textBoxKakuFrom.Focus();
                                        return;
                                    }
                                    
                                    try {
                                        iTo = (this.textBoxKakuTo.Text != "") ? System.Convert.ToInt32(this.textBoxKakuTo.Text) : 99;
                                    } catch (Exception ex) {
                                        ex.GetHashCode();
                                        MsgBox.Show(this, "画数Toは数値で入力して下さい。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                        this.textBoxKakuTo.Focus();
                                        return;
                                    }
                                    // Reversed bounds are rejected rather than swapped.
                                    if (iFrom > iTo) {
                                        MsgBox.Show(this, "画数FromがToより大きくなっています。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                        this.textBoxKakuFrom.Focus();
                                        return;
                                    }

                                    // Equal bounds become an equality test, so From 12, To 12
                                    // gives mj.kakusuu = 12.
                                    if (iFrom != iTo) {
                                        strSource = "mj.kakusuu between " + iFrom.ToString() + " and " + iTo.ToString();
                                    } else {
                                        strSource = "mj.kakusuu = " + iFrom.ToString();
                                    }
                                    
                                    if (blFlag) {
                                        strSql += " and ";
                                    }
                                    strSql += "(" + strSource + ")";
                                    
                                    blFlag = true;
                                }
                            }

                            // 各種コード
                            if (this.groupBoxCodes.Enabled && ( 0 < this.comboBoxCodes.SelectedIndex)) {
                                int iFrom = 0;
                                int iTo = 0;
                                strSourceFrom = this.textBoxCodeFrom.Text;
                                strSourceTo = this.textBoxCodeTo.Text;
                                
                                // An encoding with both bounds blank is rejected; unlike strokes,
                                // a code search needs at least one bound.
                                if (strSourceFrom == "" && strSourceTo == "") {
                                    MsgBox.Show(this, "対象コードを指定して下さい。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                    this.textBoxCodeFrom.Focus();
                                    return;
                                }
                                
                                bool blNumFlag = false;
                                string errMessage = "";
                                switch(this.comboBoxCodes.SelectedIndex) {
                                    // UCS bounds are hex text. Blanks become 00000 and fffff, and
                                    // valid values are normalised to five lower-case digits, for
                                    // example "4E00" to "04e00".
                                    case 1: // UCS
                                    {
                                        if (strSourceFrom == "") {
                                            strSourceFrom = "00000";
                                        }
                                        if (strSourceTo == "") {
                                            strSourceTo = "fffff";
                                        }
                                        
                                        try {
                                            strSourceFrom = string.Format("{0:x5}", Convert.ToInt32(strSourceFrom, 16));
                                            strSourceTo = string.Format("{0:x5}", Convert.ToInt32(strSourceTo, 16));
                                        } catch (Exception ex) {
                                            ex.GetHashCode();
                                            errMessage = "USCコードは１６進で４桁～５桁で指定して下さい。";
                                        }
                                        // Each encoding sets both the sort column and the column
                                        // tested, so results come back in the order of the code
                                        // searched.
                                        strOrder = "mj.ucs";
                                        strSource = "mj.ucs";
                                    }
                                        break;
                                    case 2: // JIS X 0213
                                    {
                                        // Five digits without a hyphen are split into
                                        // plane-row-cell, for example "11401" to "1-14-01"; text
                                        // that already contains hyphens is kept as typed.
                                        if (strSourceFrom.Length == 5 && -1 < strSourceFrom.IndexOf('-') == false) {
                                            strSourceFrom = strSourceFrom.Substring(0, 1) + "-" + strSourceFrom.Substring(1, 2) + "-" + strSourceFrom.Substring(3, 2);
                                        }
                                        if (strSourceTo.Length == 5 && -1 < strSourceTo.IndexOf('-') == false) {
                                            strSourceTo = strSourceTo.Substring(0, 1) + "-" + strSourceTo.Substring(1, 2) + "-" + strSourceTo.Substring(3, 2);
                                        }
                                        // Blank bounds default to the widest plane-row-cell
                                        // values, so a single bound is enough.
                                        if (strSourceFrom == "") {
                                            strSourceFrom = "0-00-00";
                                        }
                                        if (strSourceTo == "") {
                                            strSourceTo = "9-99-99";
                                        }
                                        
                                        try {
                                            string[] words1 = strSourceFrom.Split('-');
                                            string[] words2 = strSourceTo.Split('-');
                                            // The plane must be at most 9, and the row and cell at
                                            // most 99. An excess, a non-number or a missing part
                                            // throws, and the catch sets the format message.
                                            for (int j=0; j<3; j++) {
                                                switch (j) {
                                                    case 0:
                                                        if (9 < int.Parse(words1[j])) {throw new Exception("err");}
                                                        if (9 < int.Parse(words2[j])) {throw new Exception("err");}
                                                        break;
                                                    default:
                                                        if (99 < int.Parse(words1[j])) {throw new Exception("err");}
                                                        if (99 < int.Parse(words2[j])) {throw new Exception("err");}
                                                        break;
                                                }
                                            }
                                            
                                            // Rejoins the parts as one digit plus two plus two,
                                            // for example "1-4-1" to "10401", so string comparison
                                            // orders the codes correctly.
                                            strSourceFrom = string.Format("{0:d1}{1:d2}{2:d2}", int.Parse(words1[0]), int.Parse(words1[1]), int.Parse(words1[2]));
                                            strSourceTo = string.Format("{0:d1}{1:d2}{2:d2}", int.Parse(words2[0]), int.Parse(words2[1]), int.Parse(words2[2]));
                                        } catch (Exception ex) {
                                            ex.GetHashCode();
                                            errMessage = "JIS X 0213コードは数字５桁か「面(1桁)-区(2桁)-点(2桁)」で指定して下さい。";
                                        }
                                        strOrder = "mj.jisx0213";
                                        strSource = "mj.jisx0213";
                                    }
                                        break;
                                    case 3: // JIS X 0212
                                    {
                                        // Four digits without a hyphen are split into row-cell,
                                        // for example "1601" to "16-01".
                                        if (strSourceFrom.Length == 4 && -1 < strSourceFrom.IndexOf('-') == false) {
                                            strSourceFrom = strSourceFrom.Substring(0, 2) + "-" + strSourceFrom.Substring(2, 2);
                                        }
                                        if (strSourceTo.Length == 4 && -1 < strSourceTo.IndexOf('-') == false) {
                                            strSourceTo = strSourceTo.Substring(0, 2) + "-" + strSourceTo.Substring(2, 2);
                                        }
                                        if (strSourceFrom == "") {
                                            strSourceFrom = "00-00";
                                        }
                                        if (strSourceTo == "") {
                                            strSourceTo = "99-99";
                                        }
                                        
                                        try {
                                            string[] words1 = strSourceFrom.Split('-');
                                            string[] words2 = strSourceTo.Split('-');
                                            for (int j=0; j<2; j++) {
                                                // Row and cell must each be a number no greater than
                                                // 99; a missing part also throws into the catch.
                                                if (99 < int.Parse(words1[j])) {throw new Exception("err");}
                                                if (99 < int.Parse(words2[j])) {throw new Exception("err");}
                                            }
                                            
                                            // Normalised to four digits with zero-padded row and
                                            // cell, for example "16-1" to "1601".
                                            strSourceFrom = string.Format("{0:d2}{1:d2}", int.Parse(words1[0]), int.Parse(words1[1]));
                                            strSourceTo = string.Format("{0:d2}{1:d2}", int.Parse(words2[0]), int.Parse(words2[1]));
                                        } catch (Exception ex) {
                                            ex.GetHashCode();
                                            errMessage = "JIS X 0212コードは数字４桁か「区(2桁)-点(2桁)」で指定して下さい。";
                                        }
                                        strOrder = "mj.jisx0212";
                                        strSource = "mj.jisx0212";
                                    }
                                        break;
                                    case 4: // JIS X 0208
                                    {
                                        // Same row-cell handling as JIS X 0212, for example "3021"
                                        // to "30-21", but tested against the JIS X 0208 column.
                                        if (strSourceFrom.Length == 4 && -1 < strSourceFrom.IndexOf('-') == false) {
                                            strSourceFrom = strSourceFrom.Substring(0, 2) + "-" + strSourceFrom.Substring(2, 2);
                                        }
                                        if (strSourceTo.Length == 4 && -1 < strSourceTo.IndexOf('-') == false) {
                                            strSourceTo = strSourceTo.Substring(0, 2) + "-" + strSourceTo.Substring(2, 2);
                                        }
                                        if (strSourceFrom == "") {
                                            strSourceFrom = "00-00";
                                        }
                                        if (strSourceTo == "") {
                                            strSourceTo = "99-99";
                                        }
                                        
                                        try {
                                            string[] words1 = strSourceFrom.Split('-');
                                            string[] words2 = strSourceTo.Split('-');
                                            for (int j=0; j<2; j++) {
                                                if (99 < int.Parse(words1[j])) {throw new Exception("err");}
                                                if (99 < int.Parse(words2[j])) {throw new Exception("err");}
                                            }
                                            
                                            strSourceFrom = string.Format("{0:d2}{1:d2}", int.Parse(words1[0]), int.Parse(words1[1]));
                                            strSourceTo = string.Format("{0:d2}{1:d2}", int.Parse(words2[0]), int.Parse(words2[1]));
                                        } catch (Exception ex) {
                                            ex.GetHashCode();
                                            errMessage = "JIS X 0208コードは数字４桁か「区(2桁)-点(2桁)」で指定して下さい。";
                                        }
                                        strOrder = "mj.jisx0208";
                                        strSource = "mj.jisx0208";
                                    }
                                        break;
                                    case 5: // IBM
                                    {
                                        // IBM codes are hex text; blanks become 0000 and ffff.
                                        if (strSourceFrom == "") {
                                            strSourceFrom = "0000";
                                        }
                                        if (strSourceTo == "") {
                                            strSourceTo = "ffff";
                                        }
                                        
                                        try {
                                            // Normalised to four lower-case hex digits, for
                                            // example "FA40" to "fa40", to match the string
                                            // comparison below.
                                            strSourceFrom = string.Format("{0:x4}", Convert.ToInt32(strSourceFrom, 16));
                                            strSourceTo = string.Format("{0:x4}", Convert.ToInt32(strSourceTo, 16));
                                        } catch (Exception ex) {
                                            ex.GetHashCode();
                                            errMessage = "IBM文字コードは１６進で４桁で指定して下さい。";
                                        }
                                        strOrder = "mj.ibmCd";
                                        strSource = "mj.ibmCd";
                                    }
                                        break;
                                    case 6: // XEROX
                                    {
                                        // Six digits without a colon are split three and three,
                                        // for example "123456" to "123:456".
                                        if (strSourceFrom.Length == 6 && -1 < strSourceFrom.IndexOf(':') == false) {
                                            strSourceFrom = strSourceFrom.Substring(0, 3) + ":" + strSourceFrom.Substring(3, 3);
                                        }
                                        if (strSourceTo.Length == 6 && -1 < strSourceTo.IndexOf(':') == false) {
                                            strSourceTo = strSourceTo.Substring(0, 3) + ":" + strSourceTo.Substring(3, 3);
                                        }
                                        if (strSourceFrom == "") {
                                            strSourceFrom = "000:000";
                                        }
                                        if (strSourceTo == "") {
                                            strSourceTo = "999:999";
                                        }
                                        
                                        try {
                                            string[] words1 = strSourceFrom.Split(':');
                                            string[] words2 = strSourceTo.Split(':');
                                            for (int j=0; j<2; j++) {
                                                switch (j) {
                                                    case 0:
                                                        // Each colon-separated part must be exactly three
                                                        // characters and no greater than 999. Other lengths,
                                                        // non-numbers or a missing part throw into the
                                                        // catch.
                                                        if (999 < int.Parse(words1[j]) || words1[j].Length != 3) {throw new Exception("err");}
                                                        if (999 < int.Parse(words2[j]) || words2[j].Length != 3) {throw new Exception("err");}
                                                        break;
                                                    default:
                                                        if (999 < int.Parse(words1[j]) || words1[j].Length != 3) {throw new Exception("err");}
                                                        if (999 < int.Parse(words2[j]) || words2[j].Length != 3) {throw new Exception("err");}
                                                        break;
                                                }
                                            }
                                            
                                            // Rebuilt as two zero-padded three-digit groups
                                            // separated by a colon.
                                            strSourceFrom = string.Format("{0:d3}:{1:d3}", int.Parse(words1[0]), int.Parse(words1[1]));
                                            strSourceTo = string.Format("{0:d3}:{1:d3}", int.Parse(words2[0]), int.Parse(words2[1]));
                                        } catch (Exception ex) {
                                            ex.GetHashCode();
                                            errMessage = "XEROX番号は「999:999」で指定して下さい。";
                                        }
                                        strOrder = "mj.xeroxCd";
                                        strSource = "mj.xeroxCd";
                                    }
                                        break;
                                }
                                
                                // Any encoding's parse failure is reported only after the switch,
                                // always focusing From, because errMessage is set in whichever
                                // case failed.
                                if (errMessage != "") {
                                    MsgBox.Show(this, errMessage, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                    this.textBoxCodeFrom.Focus();
                                    return ;
                                }
                                
                                if (blNumFlag) {
                                    
                                    if (iFrom > iTo) {
                                        MsgBox.Show(this, "番号FromがToより大きくなっています。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                        this.textBoxCodeFrom.Focus();
                                        return;
                                    }
                                    
                                    if (iFrom != iTo) {
                                        strSource = strSource + " between " + iFrom + " and " + strSourceTo;
                                    } else {
                                        strSource = strSource + " = " + iFrom;
                                    }

                                    if (blFlag) {
                                        strSql += " and ";
                                    }
                                    strSql += "(" + strSource + ")";
                                    
                                    blFlag = true;
                                } else {
                                    // Both bounds now have the same fixed width, so ordinal order
                                    // matches code order; for example, "10401" to "11401" passes
                                    // and the reverse is rejected.
                                    if (strSourceFrom.CompareTo(strSourceTo) > 0) {
                                        MsgBox.Show(this, "コードFromがToより大きくなっています。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                        this.textBoxCodeFrom.Focus();
                                        return;
                                    }
                                    
                                    // Equal bounds give an equality test on the chosen column;
                                    // otherwise an inclusive between test on quoted strings.
                                    if (strSourceFrom != strSourceTo) {
                                        strSource = strSource + " between '" + strSourceFrom + "' and '" + strSourceTo + "'";
                                    } else {
                                        strSource += " = '" + strSourceFrom + "'";
                                    }

                                    if (blFlag) {
                                        strSql += " and ";
                                    }
                                    strSql += "(" + strSource + ")";
                                    
                                    blFlag = true;
                                }
                            } else if(this.textBoxCodeFrom.Text != "" || this.textBoxCodeTo.Text != "") {
                                MsgBox.Show(this, "対象コードを選択して下さい。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                this.comboBoxCodes.Focus();
                                return;
                            }
                        }
                    }

                    // Stops when there is neither a WHERE term nor a reading join, so an
                    // unrestricted query is never sent.
                    if (false == blFlag && "" == strYomi) {
                        MsgBox.Show(this, "検索条件が何も設定されていません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        this.textBoxYomi.Focus();
                        return;
                    }
                    if (!blFlag) {
                        // Only readings were given: drops the trailing "where " (six characters),
                        // leaving just the inner join.
                        strSql = strSql.Substring(0, strSql.Length - 6);
                    }
                    // Shows the complete statement the list form is expected to run; the TOP 100
                    // limit appears only in this echo text.
                    this.textBoxSql.Text = "select TOP 100 * from mojiinfo as mj " + strSql + " order by " + strOrder;
                    this.textBoxSql.SelectAll();
                    this.textBoxSql.Focus();

                    // The list form receives only the join and WHERE tail plus the sort column,
                    // without the select or order by keywords.
                    m_ListForm.findRequest(strSql, strOrder);
                    // Hidden rather than closed, so the same instance keeps every entered
                    // condition for the next search.
                    this.Hide();
                }
                    }
                }
            }
        }
        
        private void buttonCancel_Click(object sender, System.EventArgs e) {
            // Close is intercepted by OnClosing, so Cancel, Escape via CancelButton, and the
            // title-bar close button all only hide the dialog.
            this.Close();
        }
        protected override void OnClosing(CancelEventArgs e) {
            // Cancelling every close keeps the form and its controls alive for reuse; disposal has
            // to come from the owner, through Dispose.
            e.Cancel = true;
            base.OnClosing(e);
            this.Hide();
        }
    }
}
