namespace DALLALIN.RMS.POS.WinForms.Controls
{
    partial class UCKeyboards
    {
        private void InitializeKeyboardLayout()
        {
            tlpNumberKeyBoarder = new();
            btnBack1 = new();
            label12 = new();
            label11 = new();
            label14 = new();
            label8 = new();
            label9 = new();
            label10 = new();
            label15 = new();
            label7 = new();
            label6 = new();
            label5 = new();
            label4 = new();
            label3 = new();
            label2 = new();
            label1 = new();
            btnEnter1 = new();
            tlpHandInputKeyBoarder = new();
            exTableLayoutPanel1 = new();
            btnTopWord = new();
            btnNormalWord1 = new();
            btnNormalWord2 = new();
            exLabel6 = new();
            btnNormalWord3 = new();
            btnNormalWord4 = new();
            exLabel9 = new();
            btnNormalWord5 = new();
            btnNormalWord6 = new();
            exLabel12 = new();
            exLabel13 = new();
            lblHandWriteSpec = new();
            btnEnter2 = new();
            btnBack2 = new();
            pbWriter = new();
            tlpCharInputKeyBoarder = new();
            label36 = new();
            label37 = new();
            btnBack3 = new();
            label23 = new();
            label21 = new();
            label22 = new();
            label29 = new();
            label30 = new();
            label28 = new();
            label26 = new();
            label27 = new();
            lblHandWrite = new();
            label16 = new();
            label17 = new();
            label18 = new();
            label19 = new();
            label20 = new();
            label24 = new();
            label31 = new();
            label32 = new();
            label34 = new();
            label38 = new();
            label39 = new();
            label40 = new();
            label41 = new();
            label42 = new();
            label43 = new();
            label44 = new();
            label45 = new();
            label46 = new();
            label47 = new();
            label48 = new();
            label49 = new();
            label50 = new();
            label51 = new();
            btnEnter3 = new();
            tlpPyInputKeyBoarder = new();
            exLabel18 = new();
            exLabel19 = new();
            exLabel20 = new();
            exLabel21 = new();
            exLabel22 = new();
            exLabel23 = new();
            exLabel24 = new();
            exLabel25 = new();
            exLabel26 = new();
            exLabel27 = new();
            exLabel28 = new();
            exLabel29 = new();
            exLabel30 = new();
            exLabel31 = new();
            exLabel32 = new();
            exLabel33 = new();
            exLabel34 = new();
            exLabel35 = new();
            exLabel36 = new();
            exLabel37 = new();
            exLabel39 = new();
            exLabel40 = new();
            btnEnter4 = new();
            exLabel16 = new();
            exLabel11 = new();
            exLabel10 = new();
            exLabel8 = new();
            exLabel7 = new();
            exLabel5 = new();
            exLabel4 = new();
            exLabel1 = new();
            exLabel38 = new();
            btnBack4 = new();
            exTableLayoutPanel2 = new();
            pyWords = new();
            lblPinyin = new();
            tlpNumberKeyBoarder.SuspendLayout();
            tlpHandInputKeyBoarder.SuspendLayout();
            exTableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pbWriter).BeginInit();
            tlpCharInputKeyBoarder.SuspendLayout();
            tlpPyInputKeyBoarder.SuspendLayout();
            exTableLayoutPanel2.SuspendLayout();
            SuspendLayout();
            // 
            // tlpNumberKeyBoarder
            // 
            tlpNumberKeyBoarder.BackColor = System.Drawing.Color.FromArgb(232, 232, 232);
            tlpNumberKeyBoarder.ColumnCount = 4;
            tlpNumberKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            tlpNumberKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            tlpNumberKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            tlpNumberKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            tlpNumberKeyBoarder.Controls.Add(btnBack1, 2, 3);
            tlpNumberKeyBoarder.Controls.Add(label12, 1, 3);
            tlpNumberKeyBoarder.Controls.Add(label11, 0, 3);
            tlpNumberKeyBoarder.Controls.Add(label14, 3, 2);
            tlpNumberKeyBoarder.Controls.Add(label8, 2, 2);
            tlpNumberKeyBoarder.Controls.Add(label9, 1, 2);
            tlpNumberKeyBoarder.Controls.Add(label10, 0, 2);
            tlpNumberKeyBoarder.Controls.Add(label15, 3, 1);
            tlpNumberKeyBoarder.Controls.Add(label7, 2, 1);
            tlpNumberKeyBoarder.Controls.Add(label6, 1, 1);
            tlpNumberKeyBoarder.Controls.Add(label5, 0, 1);
            tlpNumberKeyBoarder.Controls.Add(label4, 3, 0);
            tlpNumberKeyBoarder.Controls.Add(label3, 2, 0);
            tlpNumberKeyBoarder.Controls.Add(label2, 1, 0);
            tlpNumberKeyBoarder.Controls.Add(label1, 0, 0);
            tlpNumberKeyBoarder.Controls.Add(btnEnter1, 3, 3);
            tlpNumberKeyBoarder.Location = new System.Drawing.Point(8, 8);
            tlpNumberKeyBoarder.Margin = new System.Windows.Forms.Padding(0);
            tlpNumberKeyBoarder.Name = "tlpNumberKeyBoarder";
            tlpNumberKeyBoarder.RowCount = 4;
            tlpNumberKeyBoarder.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            tlpNumberKeyBoarder.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            tlpNumberKeyBoarder.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            tlpNumberKeyBoarder.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            tlpNumberKeyBoarder.Size = new System.Drawing.Size(300, 240);
            tlpNumberKeyBoarder.TabIndex = 6;
            // 
            // btnBack1
            // 
            btnBack1.BackColor = System.Drawing.Color.White;
            btnBack1.BorderColor = System.Drawing.Color.White;
            btnBack1.BorderWidth = 1;
            btnBack1.Dock = System.Windows.Forms.DockStyle.Fill;
            btnBack1.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            btnBack1.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            btnBack1.Location = new System.Drawing.Point(150, 181);
            btnBack1.Margin = new System.Windows.Forms.Padding(0, 1, 1, 1);
            btnBack1.Name = "btnBack1";
            btnBack1.Radius = 5;
            btnBack1.Size = new System.Drawing.Size(74, 58);
            btnBack1.TabIndex = 3;
            btnBack1.Tag = "{BACKSPACE}";
            btnBack1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            btnBack1.UseBorder = false;
            btnBack1.MouseDown += HandleHandWriteInputAsync;
            // 
            // label12
            // 
            label12.BackColor = System.Drawing.Color.White;
            label12.BorderColor = System.Drawing.Color.White;
            label12.BorderWidth = 1;
            label12.Dock = System.Windows.Forms.DockStyle.Fill;
            label12.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label12.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label12.Location = new System.Drawing.Point(75, 181);
            label12.Margin = new System.Windows.Forms.Padding(0, 1, 1, 1);
            label12.Name = "label12";
            label12.Radius = 5;
            label12.Size = new System.Drawing.Size(74, 58);
            label12.TabIndex = 3;
            label12.Tag = ".";
            label12.Text = ".";
            label12.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label12.UseBorder = false;
            label12.MouseDown += OnNumKeyClick;
            // 
            // label11
            // 
            label11.BackColor = System.Drawing.Color.White;
            label11.BorderColor = System.Drawing.Color.White;
            label11.BorderWidth = 1;
            label11.Dock = System.Windows.Forms.DockStyle.Fill;
            label11.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label11.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label11.Location = new System.Drawing.Point(1, 181);
            label11.Margin = new System.Windows.Forms.Padding(1);
            label11.Name = "label11";
            label11.Radius = 5;
            label11.Size = new System.Drawing.Size(73, 58);
            label11.TabIndex = 3;
            label11.Tag = "0";
            label11.Text = "0";
            label11.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label11.UseBorder = false;
            label11.MouseDown += OnNumKeyClick;
            // 
            // label14
            // 
            label14.BackColor = System.Drawing.Color.White;
            label14.BorderColor = System.Drawing.Color.White;
            label14.BorderWidth = 1;
            label14.Dock = System.Windows.Forms.DockStyle.Fill;
            label14.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label14.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label14.Location = new System.Drawing.Point(225, 121);
            label14.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label14.Name = "label14";
            label14.Radius = 5;
            label14.Size = new System.Drawing.Size(74, 59);
            label14.TabIndex = 3;
            label14.Tag = "{ENTER}";
            label14.Text = "拼音";
            label14.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label14.UseBorder = false;
            label14.MouseDown += OnPinyinModeClick;
            // 
            // label8
            // 
            label8.BackColor = System.Drawing.Color.White;
            label8.BorderColor = System.Drawing.Color.White;
            label8.BorderWidth = 1;
            label8.Dock = System.Windows.Forms.DockStyle.Fill;
            label8.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label8.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label8.Location = new System.Drawing.Point(150, 121);
            label8.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label8.Name = "label8";
            label8.Radius = 5;
            label8.Size = new System.Drawing.Size(74, 59);
            label8.TabIndex = 3;
            label8.Tag = "9";
            label8.Text = "9";
            label8.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label8.UseBorder = false;
            label8.MouseDown += OnNumKeyClick;
            // 
            // label9
            // 
            label9.BackColor = System.Drawing.Color.White;
            label9.BorderColor = System.Drawing.Color.White;
            label9.BorderWidth = 1;
            label9.Dock = System.Windows.Forms.DockStyle.Fill;
            label9.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label9.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label9.Location = new System.Drawing.Point(75, 121);
            label9.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label9.Name = "label9";
            label9.Radius = 5;
            label9.Size = new System.Drawing.Size(74, 59);
            label9.TabIndex = 3;
            label9.Tag = "8";
            label9.Text = "8";
            label9.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label9.UseBorder = false;
            label9.MouseDown += OnNumKeyClick;
            // 
            // label10
            // 
            label10.BackColor = System.Drawing.Color.White;
            label10.BorderColor = System.Drawing.Color.White;
            label10.BorderWidth = 1;
            label10.Dock = System.Windows.Forms.DockStyle.Fill;
            label10.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label10.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label10.Location = new System.Drawing.Point(1, 121);
            label10.Margin = new System.Windows.Forms.Padding(1, 1, 1, 0);
            label10.Name = "label10";
            label10.Radius = 5;
            label10.Size = new System.Drawing.Size(73, 59);
            label10.TabIndex = 3;
            label10.Tag = "7";
            label10.Text = "7";
            label10.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label10.UseBorder = false;
            label10.MouseDown += OnNumKeyClick;
            // 
            // label15
            // 
            label15.BackColor = System.Drawing.Color.White;
            label15.BorderColor = System.Drawing.Color.White;
            label15.BorderWidth = 1;
            label15.Dock = System.Windows.Forms.DockStyle.Fill;
            label15.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label15.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label15.Location = new System.Drawing.Point(225, 61);
            label15.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label15.Name = "label15";
            label15.Radius = 5;
            label15.Size = new System.Drawing.Size(74, 59);
            label15.TabIndex = 5;
            label15.Tag = "ABC";
            label15.Text = "ABC";
            label15.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label15.UseBorder = false;
            label15.MouseDown += OnLetterModeClick;
            // 
            // label7
            // 
            label7.BackColor = System.Drawing.Color.White;
            label7.BorderColor = System.Drawing.Color.White;
            label7.BorderWidth = 1;
            label7.Dock = System.Windows.Forms.DockStyle.Fill;
            label7.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label7.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label7.Location = new System.Drawing.Point(150, 61);
            label7.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label7.Name = "label7";
            label7.Radius = 5;
            label7.Size = new System.Drawing.Size(74, 59);
            label7.TabIndex = 3;
            label7.Tag = "6";
            label7.Text = "6";
            label7.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label7.UseBorder = false;
            label7.MouseDown += OnNumKeyClick;
            // 
            // label6
            // 
            label6.BackColor = System.Drawing.Color.White;
            label6.BorderColor = System.Drawing.Color.White;
            label6.BorderWidth = 1;
            label6.Dock = System.Windows.Forms.DockStyle.Fill;
            label6.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label6.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label6.Location = new System.Drawing.Point(75, 61);
            label6.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label6.Name = "label6";
            label6.Radius = 5;
            label6.Size = new System.Drawing.Size(74, 59);
            label6.TabIndex = 3;
            label6.Tag = "5";
            label6.Text = "5";
            label6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label6.UseBorder = false;
            label6.MouseDown += OnNumKeyClick;
            // 
            // label5
            // 
            label5.BackColor = System.Drawing.Color.White;
            label5.BorderColor = System.Drawing.Color.White;
            label5.BorderWidth = 1;
            label5.Dock = System.Windows.Forms.DockStyle.Fill;
            label5.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label5.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label5.Location = new System.Drawing.Point(1, 61);
            label5.Margin = new System.Windows.Forms.Padding(1, 1, 1, 0);
            label5.Name = "label5";
            label5.Radius = 5;
            label5.Size = new System.Drawing.Size(73, 59);
            label5.TabIndex = 3;
            label5.Tag = "4";
            label5.Text = "4";
            label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label5.UseBorder = false;
            label5.MouseDown += OnNumKeyClick;
            // 
            // label4
            // 
            label4.BackColor = System.Drawing.Color.White;
            label4.BorderColor = System.Drawing.Color.White;
            label4.BorderWidth = 1;
            label4.Dock = System.Windows.Forms.DockStyle.Fill;
            label4.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label4.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label4.Location = new System.Drawing.Point(225, 1);
            label4.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label4.Name = "label4";
            label4.Radius = 5;
            label4.Size = new System.Drawing.Size(74, 59);
            label4.TabIndex = 3;
            label4.Tag = "";
            label4.Text = "手写";
            label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label4.UseBorder = false;
            label4.MouseDown += OnHandWriteModeClick;
            // 
            // label3
            // 
            label3.BackColor = System.Drawing.Color.White;
            label3.BorderColor = System.Drawing.Color.White;
            label3.BorderWidth = 1;
            label3.Dock = System.Windows.Forms.DockStyle.Fill;
            label3.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label3.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label3.Location = new System.Drawing.Point(150, 1);
            label3.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label3.Name = "label3";
            label3.Radius = 5;
            label3.Size = new System.Drawing.Size(74, 59);
            label3.TabIndex = 3;
            label3.Tag = "3";
            label3.Text = "3";
            label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label3.UseBorder = false;
            label3.MouseDown += OnNumKeyClick;
            // 
            // label2
            // 
            label2.BackColor = System.Drawing.Color.White;
            label2.BorderColor = System.Drawing.Color.White;
            label2.BorderWidth = 1;
            label2.Dock = System.Windows.Forms.DockStyle.Fill;
            label2.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label2.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label2.Location = new System.Drawing.Point(75, 1);
            label2.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label2.Name = "label2";
            label2.Radius = 5;
            label2.Size = new System.Drawing.Size(74, 59);
            label2.TabIndex = 3;
            label2.Tag = "2";
            label2.Text = "2";
            label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label2.UseBorder = false;
            label2.MouseDown += OnNumKeyClick;
            // 
            // label1
            // 
            label1.BackColor = System.Drawing.Color.White;
            label1.BorderColor = System.Drawing.Color.White;
            label1.BorderWidth = 1;
            label1.Dock = System.Windows.Forms.DockStyle.Fill;
            label1.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label1.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label1.Location = new System.Drawing.Point(1, 1);
            label1.Margin = new System.Windows.Forms.Padding(1, 1, 1, 0);
            label1.Name = "label1";
            label1.Radius = 5;
            label1.Size = new System.Drawing.Size(73, 59);
            label1.TabIndex = 2;
            label1.Tag = "1";
            label1.Text = "1";
            label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label1.UseBorder = false;
            label1.MouseDown += OnNumKeyClick;
            // 
            // btnEnter1
            // 
            btnEnter1.BackColor = System.Drawing.Color.White;
            btnEnter1.BorderColor = System.Drawing.Color.White;
            btnEnter1.BorderWidth = 1;
            btnEnter1.Dock = System.Windows.Forms.DockStyle.Fill;
            btnEnter1.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            btnEnter1.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            btnEnter1.Location = new System.Drawing.Point(225, 181);
            btnEnter1.Margin = new System.Windows.Forms.Padding(0, 1, 1, 1);
            btnEnter1.Name = "btnEnter1";
            btnEnter1.Radius = 5;
            btnEnter1.Size = new System.Drawing.Size(74, 58);
            btnEnter1.TabIndex = 3;
            btnEnter1.Tag = "{ENTER}";
            btnEnter1.Text = "确定";
            btnEnter1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            btnEnter1.UseBorder = false;
            btnEnter1.MouseDown += OnEnterKeyClick;
            // 
            // tlpHandInputKeyBoarder
            // 
            tlpHandInputKeyBoarder.ColumnCount = 2;
            tlpHandInputKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tlpHandInputKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 250F));
            tlpHandInputKeyBoarder.Controls.Add(exTableLayoutPanel1, 1, 0);
            tlpHandInputKeyBoarder.Controls.Add(pbWriter, 0, 0);
            tlpHandInputKeyBoarder.Location = new System.Drawing.Point(327, 5);
            tlpHandInputKeyBoarder.Name = "tlpHandInputKeyBoarder";
            tlpHandInputKeyBoarder.RowCount = 1;
            tlpHandInputKeyBoarder.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tlpHandInputKeyBoarder.Size = new System.Drawing.Size(600, 280);
            tlpHandInputKeyBoarder.TabIndex = 7;
            // 
            // exTableLayoutPanel1
            // 
            exTableLayoutPanel1.BackColor = System.Drawing.Color.FromArgb(232, 232, 232);
            exTableLayoutPanel1.ColumnCount = 3;
            exTableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            exTableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            exTableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            exTableLayoutPanel1.Controls.Add(btnTopWord, 0, 0);
            exTableLayoutPanel1.Controls.Add(btnNormalWord1, 0, 1);
            exTableLayoutPanel1.Controls.Add(btnNormalWord2, 1, 1);
            exTableLayoutPanel1.Controls.Add(exLabel6, 2, 1);
            exTableLayoutPanel1.Controls.Add(btnNormalWord3, 0, 2);
            exTableLayoutPanel1.Controls.Add(btnNormalWord4, 1, 2);
            exTableLayoutPanel1.Controls.Add(exLabel9, 2, 2);
            exTableLayoutPanel1.Controls.Add(btnNormalWord5, 0, 3);
            exTableLayoutPanel1.Controls.Add(btnNormalWord6, 1, 3);
            exTableLayoutPanel1.Controls.Add(exLabel12, 2, 3);
            exTableLayoutPanel1.Controls.Add(exLabel13, 0, 4);
            exTableLayoutPanel1.Controls.Add(lblHandWriteSpec, 1, 4);
            exTableLayoutPanel1.Controls.Add(btnEnter2, 2, 4);
            exTableLayoutPanel1.Controls.Add(btnBack2, 2, 0);
            exTableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            exTableLayoutPanel1.Location = new System.Drawing.Point(350, 1);
            exTableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            exTableLayoutPanel1.Name = "exTableLayoutPanel1";
            exTableLayoutPanel1.RowCount = 5;
            exTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            exTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            exTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            exTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            exTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            exTableLayoutPanel1.Size = new System.Drawing.Size(250, 279);
            exTableLayoutPanel1.TabIndex = 7;
            // 
            // btnTopWord
            // 
            btnTopWord.BackColor = System.Drawing.Color.White;
            btnTopWord.BorderColor = System.Drawing.Color.White;
            btnTopWord.BorderWidth = 1;
            exTableLayoutPanel1.SetColumnSpan(btnTopWord, 2);
            btnTopWord.Dock = System.Windows.Forms.DockStyle.Fill;
            btnTopWord.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            btnTopWord.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            btnTopWord.Location = new System.Drawing.Point(0, 1);
            btnTopWord.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            btnTopWord.Name = "btnTopWord";
            btnTopWord.Radius = 5;
            btnTopWord.Size = new System.Drawing.Size(165, 54);
            btnTopWord.TabIndex = 0;
            btnTopWord.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            btnTopWord.UseBorder = false;
            btnTopWord.MouseDown += OnWordLabelClick;
            // 
            // btnNormalWord1
            // 
            btnNormalWord1.BackColor = System.Drawing.Color.White;
            btnNormalWord1.BorderColor = System.Drawing.Color.White;
            btnNormalWord1.BorderWidth = 1;
            btnNormalWord1.Dock = System.Windows.Forms.DockStyle.Fill;
            btnNormalWord1.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            btnNormalWord1.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            btnNormalWord1.Location = new System.Drawing.Point(0, 56);
            btnNormalWord1.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            btnNormalWord1.Name = "btnNormalWord1";
            btnNormalWord1.Radius = 5;
            btnNormalWord1.Size = new System.Drawing.Size(82, 54);
            btnNormalWord1.TabIndex = 0;
            btnNormalWord1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            btnNormalWord1.UseBorder = false;
            btnNormalWord1.MouseDown += OnWordLabelClick;
            // 
            // btnNormalWord2
            // 
            btnNormalWord2.BackColor = System.Drawing.Color.White;
            btnNormalWord2.BorderColor = System.Drawing.Color.White;
            btnNormalWord2.BorderWidth = 1;
            btnNormalWord2.Dock = System.Windows.Forms.DockStyle.Fill;
            btnNormalWord2.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            btnNormalWord2.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            btnNormalWord2.Location = new System.Drawing.Point(83, 56);
            btnNormalWord2.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            btnNormalWord2.Name = "btnNormalWord2";
            btnNormalWord2.Radius = 5;
            btnNormalWord2.Size = new System.Drawing.Size(82, 54);
            btnNormalWord2.TabIndex = 0;
            btnNormalWord2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            btnNormalWord2.UseBorder = false;
            btnNormalWord2.MouseDown += OnWordLabelClick;
            // 
            // exLabel6
            // 
            exLabel6.BackColor = System.Drawing.Color.White;
            exLabel6.BorderColor = System.Drawing.Color.White;
            exLabel6.BorderWidth = 1;
            exLabel6.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel6.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel6.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel6.Location = new System.Drawing.Point(166, 56);
            exLabel6.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            exLabel6.Name = "exLabel6";
            exLabel6.Radius = 5;
            exLabel6.Size = new System.Drawing.Size(83, 54);
            exLabel6.TabIndex = 0;
            exLabel6.Tag = "";
            exLabel6.Text = "ABC";
            exLabel6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel6.UseBorder = false;
            exLabel6.MouseDown += OnLetterModeClick;
            // 
            // btnNormalWord3
            // 
            btnNormalWord3.BackColor = System.Drawing.Color.White;
            btnNormalWord3.BorderColor = System.Drawing.Color.White;
            btnNormalWord3.BorderWidth = 1;
            btnNormalWord3.Dock = System.Windows.Forms.DockStyle.Fill;
            btnNormalWord3.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            btnNormalWord3.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            btnNormalWord3.Location = new System.Drawing.Point(0, 111);
            btnNormalWord3.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            btnNormalWord3.Name = "btnNormalWord3";
            btnNormalWord3.Radius = 5;
            btnNormalWord3.Size = new System.Drawing.Size(82, 54);
            btnNormalWord3.TabIndex = 0;
            btnNormalWord3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            btnNormalWord3.UseBorder = false;
            btnNormalWord3.MouseDown += OnWordLabelClick;
            // 
            // btnNormalWord4
            // 
            btnNormalWord4.BackColor = System.Drawing.Color.White;
            btnNormalWord4.BorderColor = System.Drawing.Color.White;
            btnNormalWord4.BorderWidth = 1;
            btnNormalWord4.Dock = System.Windows.Forms.DockStyle.Fill;
            btnNormalWord4.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            btnNormalWord4.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            btnNormalWord4.Location = new System.Drawing.Point(83, 111);
            btnNormalWord4.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            btnNormalWord4.Name = "btnNormalWord4";
            btnNormalWord4.Radius = 5;
            btnNormalWord4.Size = new System.Drawing.Size(82, 54);
            btnNormalWord4.TabIndex = 0;
            btnNormalWord4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            btnNormalWord4.UseBorder = false;
            btnNormalWord4.MouseDown += OnWordLabelClick;
            // 
            // exLabel9
            // 
            exLabel9.BackColor = System.Drawing.Color.White;
            exLabel9.BorderColor = System.Drawing.Color.White;
            exLabel9.BorderWidth = 1;
            exLabel9.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel9.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel9.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel9.Location = new System.Drawing.Point(166, 111);
            exLabel9.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            exLabel9.Name = "exLabel9";
            exLabel9.Radius = 5;
            exLabel9.Size = new System.Drawing.Size(83, 54);
            exLabel9.TabIndex = 0;
            exLabel9.Text = "拼音";
            exLabel9.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel9.UseBorder = false;
            exLabel9.MouseDown += OnPinyinModeClick;
            // 
            // btnNormalWord5
            // 
            btnNormalWord5.BackColor = System.Drawing.Color.White;
            btnNormalWord5.BorderColor = System.Drawing.Color.White;
            btnNormalWord5.BorderWidth = 1;
            btnNormalWord5.Dock = System.Windows.Forms.DockStyle.Fill;
            btnNormalWord5.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            btnNormalWord5.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            btnNormalWord5.Location = new System.Drawing.Point(0, 166);
            btnNormalWord5.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            btnNormalWord5.Name = "btnNormalWord5";
            btnNormalWord5.Radius = 5;
            btnNormalWord5.Size = new System.Drawing.Size(82, 54);
            btnNormalWord5.TabIndex = 0;
            btnNormalWord5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            btnNormalWord5.UseBorder = false;
            btnNormalWord5.MouseDown += OnWordLabelClick;
            // 
            // btnNormalWord6
            // 
            btnNormalWord6.BackColor = System.Drawing.Color.White;
            btnNormalWord6.BorderColor = System.Drawing.Color.White;
            btnNormalWord6.BorderWidth = 1;
            btnNormalWord6.Dock = System.Windows.Forms.DockStyle.Fill;
            btnNormalWord6.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            btnNormalWord6.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            btnNormalWord6.Location = new System.Drawing.Point(83, 166);
            btnNormalWord6.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            btnNormalWord6.Name = "btnNormalWord6";
            btnNormalWord6.Radius = 5;
            btnNormalWord6.Size = new System.Drawing.Size(82, 54);
            btnNormalWord6.TabIndex = 0;
            btnNormalWord6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            btnNormalWord6.UseBorder = false;
            btnNormalWord6.MouseDown += OnWordLabelClick;
            // 
            // exLabel12
            // 
            exLabel12.BackColor = System.Drawing.Color.White;
            exLabel12.BorderColor = System.Drawing.Color.White;
            exLabel12.BorderWidth = 1;
            exLabel12.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel12.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel12.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel12.Location = new System.Drawing.Point(166, 166);
            exLabel12.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            exLabel12.Name = "exLabel12";
            exLabel12.Radius = 5;
            exLabel12.Size = new System.Drawing.Size(83, 54);
            exLabel12.TabIndex = 0;
            exLabel12.Text = "数字";
            exLabel12.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel12.UseBorder = false;
            exLabel12.MouseDown += OnNumberModeClick;
            // 
            // exLabel13
            // 
            exLabel13.BackColor = System.Drawing.Color.White;
            exLabel13.BorderColor = System.Drawing.Color.White;
            exLabel13.BorderWidth = 1;
            exLabel13.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel13.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel13.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel13.Location = new System.Drawing.Point(0, 221);
            exLabel13.Margin = new System.Windows.Forms.Padding(0, 1, 1, 1);
            exLabel13.Name = "exLabel13";
            exLabel13.Radius = 5;
            exLabel13.Size = new System.Drawing.Size(82, 57);
            exLabel13.TabIndex = 0;
            exLabel13.Tag = "空格";
            exLabel13.Text = "空格";
            exLabel13.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel13.UseBorder = false;
            exLabel13.MouseDown += OnFunctionKeyClick;
            // 
            // lblHandWriteSpec
            // 
            lblHandWriteSpec.BackColor = System.Drawing.Color.White;
            lblHandWriteSpec.BorderColor = System.Drawing.Color.White;
            lblHandWriteSpec.BorderWidth = 1;
            lblHandWriteSpec.Dock = System.Windows.Forms.DockStyle.Fill;
            lblHandWriteSpec.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            lblHandWriteSpec.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            lblHandWriteSpec.Location = new System.Drawing.Point(83, 221);
            lblHandWriteSpec.Margin = new System.Windows.Forms.Padding(0, 1, 1, 1);
            lblHandWriteSpec.Name = "lblHandWriteSpec";
            lblHandWriteSpec.Radius = 5;
            lblHandWriteSpec.Size = new System.Drawing.Size(82, 57);
            lblHandWriteSpec.TabIndex = 0;
            lblHandWriteSpec.Text = ",";
            lblHandWriteSpec.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            lblHandWriteSpec.UseBorder = false;
            lblHandWriteSpec.MouseDown += OnCommaKeyClick;
            // 
            // btnEnter2
            // 
            btnEnter2.BackColor = System.Drawing.Color.White;
            btnEnter2.BorderColor = System.Drawing.Color.White;
            btnEnter2.BorderWidth = 1;
            btnEnter2.Dock = System.Windows.Forms.DockStyle.Fill;
            btnEnter2.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            btnEnter2.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            btnEnter2.Location = new System.Drawing.Point(166, 221);
            btnEnter2.Margin = new System.Windows.Forms.Padding(0, 1, 1, 1);
            btnEnter2.Name = "btnEnter2";
            btnEnter2.Radius = 5;
            btnEnter2.Size = new System.Drawing.Size(83, 57);
            btnEnter2.TabIndex = 0;
            btnEnter2.Text = "确定";
            btnEnter2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            btnEnter2.UseBorder = false;
            btnEnter2.MouseDown += OnEnterKeyClick;
            // 
            // btnBack2
            // 
            btnBack2.BackColor = System.Drawing.Color.White;
            btnBack2.BorderColor = System.Drawing.Color.White;
            btnBack2.BorderWidth = 1;
            btnBack2.Dock = System.Windows.Forms.DockStyle.Fill;
            btnBack2.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            btnBack2.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            btnBack2.Location = new System.Drawing.Point(166, 1);
            btnBack2.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            btnBack2.Name = "btnBack2";
            btnBack2.Radius = 5;
            btnBack2.Size = new System.Drawing.Size(83, 54);
            btnBack2.TabIndex = 0;
            btnBack2.Tag = "{BACKSPACE}";
            btnBack2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            btnBack2.UseBorder = false;
            btnBack2.MouseDown += HandleHandWriteInputAsync;
            // 
            // pbWriter
            // 
            pbWriter.BackColor = System.Drawing.Color.White;
            pbWriter.Dock = System.Windows.Forms.DockStyle.Fill;
            pbWriter.Location = new System.Drawing.Point(1, 1);
            pbWriter.Margin = new System.Windows.Forms.Padding(1);
            pbWriter.Name = "pbWriter";
            pbWriter.Size = new System.Drawing.Size(348, 278);
            pbWriter.TabIndex = 8;
            pbWriter.TabStop = false;
            // 
            // tlpCharInputKeyBoarder
            // 
            tlpCharInputKeyBoarder.BackColor = System.Drawing.Color.FromArgb(232, 232, 232);
            tlpCharInputKeyBoarder.ColumnCount = 11;
            tlpCharInputKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9.090908F));
            tlpCharInputKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9.090908F));
            tlpCharInputKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9.090908F));
            tlpCharInputKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9.090908F));
            tlpCharInputKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9.090908F));
            tlpCharInputKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9.090908F));
            tlpCharInputKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9.090908F));
            tlpCharInputKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9.090908F));
            tlpCharInputKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9.090908F));
            tlpCharInputKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9.090908F));
            tlpCharInputKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9.090908F));
            tlpCharInputKeyBoarder.Controls.Add(label36, 1, 3);
            tlpCharInputKeyBoarder.Controls.Add(label37, 0, 3);
            tlpCharInputKeyBoarder.Controls.Add(btnBack3, 8, 2);
            tlpCharInputKeyBoarder.Controls.Add(label23, 7, 2);
            tlpCharInputKeyBoarder.Controls.Add(label21, 6, 2);
            tlpCharInputKeyBoarder.Controls.Add(label22, 5, 2);
            tlpCharInputKeyBoarder.Controls.Add(label29, 4, 2);
            tlpCharInputKeyBoarder.Controls.Add(label30, 3, 2);
            tlpCharInputKeyBoarder.Controls.Add(label28, 2, 2);
            tlpCharInputKeyBoarder.Controls.Add(label26, 1, 2);
            tlpCharInputKeyBoarder.Controls.Add(label27, 0, 2);
            tlpCharInputKeyBoarder.Controls.Add(lblHandWrite, 9, 1);
            tlpCharInputKeyBoarder.Controls.Add(label16, 8, 1);
            tlpCharInputKeyBoarder.Controls.Add(label17, 7, 1);
            tlpCharInputKeyBoarder.Controls.Add(label18, 6, 1);
            tlpCharInputKeyBoarder.Controls.Add(label19, 5, 1);
            tlpCharInputKeyBoarder.Controls.Add(label20, 4, 1);
            tlpCharInputKeyBoarder.Controls.Add(label24, 3, 1);
            tlpCharInputKeyBoarder.Controls.Add(label31, 2, 1);
            tlpCharInputKeyBoarder.Controls.Add(label32, 1, 1);
            tlpCharInputKeyBoarder.Controls.Add(label34, 0, 1);
            tlpCharInputKeyBoarder.Controls.Add(label38, 9, 0);
            tlpCharInputKeyBoarder.Controls.Add(label39, 8, 0);
            tlpCharInputKeyBoarder.Controls.Add(label40, 7, 0);
            tlpCharInputKeyBoarder.Controls.Add(label41, 6, 0);
            tlpCharInputKeyBoarder.Controls.Add(label42, 5, 0);
            tlpCharInputKeyBoarder.Controls.Add(label43, 4, 0);
            tlpCharInputKeyBoarder.Controls.Add(label44, 3, 0);
            tlpCharInputKeyBoarder.Controls.Add(label45, 2, 0);
            tlpCharInputKeyBoarder.Controls.Add(label46, 1, 0);
            tlpCharInputKeyBoarder.Controls.Add(label47, 0, 0);
            tlpCharInputKeyBoarder.Controls.Add(label48, 2, 3);
            tlpCharInputKeyBoarder.Controls.Add(label49, 10, 0);
            tlpCharInputKeyBoarder.Controls.Add(label50, 10, 1);
            tlpCharInputKeyBoarder.Controls.Add(label51, 10, 2);
            tlpCharInputKeyBoarder.Controls.Add(btnEnter3, 10, 3);
            tlpCharInputKeyBoarder.Location = new System.Drawing.Point(7, 292);
            tlpCharInputKeyBoarder.Margin = new System.Windows.Forms.Padding(0);
            tlpCharInputKeyBoarder.Name = "tlpCharInputKeyBoarder";
            tlpCharInputKeyBoarder.RowCount = 4;
            tlpCharInputKeyBoarder.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            tlpCharInputKeyBoarder.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            tlpCharInputKeyBoarder.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            tlpCharInputKeyBoarder.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            tlpCharInputKeyBoarder.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            tlpCharInputKeyBoarder.Size = new System.Drawing.Size(690, 220);
            tlpCharInputKeyBoarder.TabIndex = 8;
            // 
            // label36
            // 
            label36.BackColor = System.Drawing.Color.White;
            label36.BorderColor = System.Drawing.Color.White;
            label36.BorderWidth = 1;
            label36.Dock = System.Windows.Forms.DockStyle.Fill;
            label36.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label36.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label36.Location = new System.Drawing.Point(62, 166);
            label36.Margin = new System.Windows.Forms.Padding(0, 1, 1, 1);
            label36.Name = "label36";
            label36.Radius = 5;
            label36.Size = new System.Drawing.Size(61, 53);
            label36.TabIndex = 2;
            label36.Tag = "0";
            label36.Text = ".";
            label36.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label36.UseBorder = false;
            label36.MouseDown += OnFunctionKeyClick;
            // 
            // label37
            // 
            label37.BackColor = System.Drawing.Color.White;
            label37.BorderColor = System.Drawing.Color.White;
            label37.BorderWidth = 1;
            label37.Dock = System.Windows.Forms.DockStyle.Fill;
            label37.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label37.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label37.Location = new System.Drawing.Point(1, 166);
            label37.Margin = new System.Windows.Forms.Padding(1);
            label37.Name = "label37";
            label37.Radius = 5;
            label37.Size = new System.Drawing.Size(60, 53);
            label37.TabIndex = 2;
            label37.Tag = "abc.";
            label37.Text = "?123";
            label37.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label37.UseBorder = false;
            label37.MouseDown += OnFunctionKeyClick;
            // 
            // btnBack3
            // 
            btnBack3.BackColor = System.Drawing.Color.White;
            btnBack3.BorderColor = System.Drawing.Color.White;
            btnBack3.BorderWidth = 1;
            tlpCharInputKeyBoarder.SetColumnSpan(btnBack3, 2);
            btnBack3.Dock = System.Windows.Forms.DockStyle.Fill;
            btnBack3.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            btnBack3.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            btnBack3.Location = new System.Drawing.Point(496, 111);
            btnBack3.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            btnBack3.Name = "btnBack3";
            btnBack3.Radius = 5;
            btnBack3.Size = new System.Drawing.Size(123, 54);
            btnBack3.TabIndex = 2;
            btnBack3.Tag = "{BACKSPACE}";
            btnBack3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            btnBack3.UseBorder = false;
            btnBack3.MouseDown += HandleHandWriteInputAsync;
            // 
            // label23
            // 
            label23.BackColor = System.Drawing.Color.White;
            label23.BorderColor = System.Drawing.Color.White;
            label23.BorderWidth = 1;
            label23.Dock = System.Windows.Forms.DockStyle.Fill;
            label23.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label23.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label23.Location = new System.Drawing.Point(434, 111);
            label23.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label23.Name = "label23";
            label23.Radius = 5;
            label23.Size = new System.Drawing.Size(61, 54);
            label23.TabIndex = 2;
            label23.Tag = "`";
            label23.Text = "m";
            label23.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label23.UseBorder = false;
            label23.MouseDown += OnFunctionKeyClick;
            // 
            // label21
            // 
            label21.BackColor = System.Drawing.Color.White;
            label21.BorderColor = System.Drawing.Color.White;
            label21.BorderWidth = 1;
            label21.Dock = System.Windows.Forms.DockStyle.Fill;
            label21.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label21.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label21.Location = new System.Drawing.Point(372, 111);
            label21.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label21.Name = "label21";
            label21.Radius = 5;
            label21.Size = new System.Drawing.Size(61, 54);
            label21.TabIndex = 2;
            label21.Tag = "'";
            label21.Text = "n";
            label21.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label21.UseBorder = false;
            label21.MouseDown += OnFunctionKeyClick;
            // 
            // label22
            // 
            label22.BackColor = System.Drawing.Color.White;
            label22.BorderColor = System.Drawing.Color.White;
            label22.BorderWidth = 1;
            label22.Dock = System.Windows.Forms.DockStyle.Fill;
            label22.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label22.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label22.Location = new System.Drawing.Point(310, 111);
            label22.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label22.Name = "label22";
            label22.Radius = 5;
            label22.Size = new System.Drawing.Size(61, 54);
            label22.TabIndex = 2;
            label22.Tag = "!";
            label22.Text = "b";
            label22.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label22.UseBorder = false;
            label22.MouseDown += OnFunctionKeyClick;
            // 
            // label29
            // 
            label29.BackColor = System.Drawing.Color.White;
            label29.BorderColor = System.Drawing.Color.White;
            label29.BorderWidth = 1;
            label29.Dock = System.Windows.Forms.DockStyle.Fill;
            label29.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label29.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label29.Location = new System.Drawing.Point(248, 111);
            label29.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label29.Name = "label29";
            label29.Radius = 5;
            label29.Size = new System.Drawing.Size(61, 54);
            label29.TabIndex = 2;
            label29.Tag = ":";
            label29.Text = "v";
            label29.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label29.UseBorder = false;
            label29.MouseDown += OnFunctionKeyClick;
            // 
            // label30
            // 
            label30.BackColor = System.Drawing.Color.White;
            label30.BorderColor = System.Drawing.Color.White;
            label30.BorderWidth = 1;
            label30.Dock = System.Windows.Forms.DockStyle.Fill;
            label30.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label30.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label30.Location = new System.Drawing.Point(186, 111);
            label30.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label30.Name = "label30";
            label30.Radius = 5;
            label30.Size = new System.Drawing.Size(61, 54);
            label30.TabIndex = 2;
            label30.Tag = "3";
            label30.Text = "c";
            label30.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label30.UseBorder = false;
            label30.MouseDown += OnFunctionKeyClick;
            // 
            // label28
            // 
            label28.BackColor = System.Drawing.Color.White;
            label28.BorderColor = System.Drawing.Color.White;
            label28.BorderWidth = 1;
            label28.Dock = System.Windows.Forms.DockStyle.Fill;
            label28.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label28.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label28.Location = new System.Drawing.Point(124, 111);
            label28.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label28.Name = "label28";
            label28.Radius = 5;
            label28.Size = new System.Drawing.Size(61, 54);
            label28.TabIndex = 2;
            label28.Tag = "2";
            label28.Text = "x";
            label28.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label28.UseBorder = false;
            label28.MouseDown += OnFunctionKeyClick;
            // 
            // label26
            // 
            label26.BackColor = System.Drawing.Color.White;
            label26.BorderColor = System.Drawing.Color.White;
            label26.BorderWidth = 1;
            label26.Dock = System.Windows.Forms.DockStyle.Fill;
            label26.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label26.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label26.Location = new System.Drawing.Point(62, 111);
            label26.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label26.Name = "label26";
            label26.Radius = 5;
            label26.Size = new System.Drawing.Size(61, 54);
            label26.TabIndex = 2;
            label26.Tag = "1";
            label26.Text = "z";
            label26.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label26.UseBorder = false;
            label26.MouseDown += OnFunctionKeyClick;
            // 
            // label27
            // 
            label27.BackColor = System.Drawing.Color.White;
            label27.BorderColor = System.Drawing.Color.White;
            label27.BorderWidth = 1;
            label27.Dock = System.Windows.Forms.DockStyle.Fill;
            label27.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label27.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label27.Location = new System.Drawing.Point(1, 111);
            label27.Margin = new System.Windows.Forms.Padding(1, 1, 1, 0);
            label27.Name = "label27";
            label27.Radius = 5;
            label27.Size = new System.Drawing.Size(60, 54);
            label27.TabIndex = 2;
            label27.Tag = ".";
            label27.Text = "大写";
            label27.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label27.UseBorder = false;
            label27.MouseDown += OnFunctionKeyClick;
            // 
            // lblHandWrite
            // 
            lblHandWrite.BackColor = System.Drawing.Color.White;
            lblHandWrite.BorderColor = System.Drawing.Color.White;
            lblHandWrite.BorderWidth = 1;
            lblHandWrite.Dock = System.Windows.Forms.DockStyle.Fill;
            lblHandWrite.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            lblHandWrite.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            lblHandWrite.Location = new System.Drawing.Point(558, 56);
            lblHandWrite.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            lblHandWrite.Name = "lblHandWrite";
            lblHandWrite.Radius = 5;
            lblHandWrite.Size = new System.Drawing.Size(61, 54);
            lblHandWrite.TabIndex = 2;
            lblHandWrite.Tag = "?";
            lblHandWrite.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            lblHandWrite.UseBorder = false;
            // 
            // label16
            // 
            label16.BackColor = System.Drawing.Color.White;
            label16.BorderColor = System.Drawing.Color.White;
            label16.BorderWidth = 1;
            label16.Dock = System.Windows.Forms.DockStyle.Fill;
            label16.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label16.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label16.Location = new System.Drawing.Point(496, 56);
            label16.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label16.Name = "label16";
            label16.Radius = 5;
            label16.Size = new System.Drawing.Size(61, 54);
            label16.TabIndex = 2;
            label16.Tag = "/";
            label16.Text = "l";
            label16.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label16.UseBorder = false;
            label16.MouseDown += OnFunctionKeyClick;
            // 
            // label17
            // 
            label17.BackColor = System.Drawing.Color.White;
            label17.BorderColor = System.Drawing.Color.White;
            label17.BorderWidth = 1;
            label17.Dock = System.Windows.Forms.DockStyle.Fill;
            label17.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label17.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label17.Location = new System.Drawing.Point(434, 56);
            label17.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label17.Name = "label17";
            label17.Radius = 5;
            label17.Size = new System.Drawing.Size(61, 54);
            label17.TabIndex = 2;
            label17.Tag = "\\";
            label17.Text = "k";
            label17.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label17.UseBorder = false;
            label17.MouseDown += OnFunctionKeyClick;
            // 
            // label18
            // 
            label18.BackColor = System.Drawing.Color.White;
            label18.BorderColor = System.Drawing.Color.White;
            label18.BorderWidth = 1;
            label18.Dock = System.Windows.Forms.DockStyle.Fill;
            label18.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label18.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label18.Location = new System.Drawing.Point(372, 56);
            label18.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label18.Name = "label18";
            label18.Radius = 5;
            label18.Size = new System.Drawing.Size(61, 54);
            label18.TabIndex = 2;
            label18.Tag = ",";
            label18.Text = "j";
            label18.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label18.UseBorder = false;
            label18.MouseDown += OnFunctionKeyClick;
            // 
            // label19
            // 
            label19.BackColor = System.Drawing.Color.White;
            label19.BorderColor = System.Drawing.Color.White;
            label19.BorderWidth = 1;
            label19.Dock = System.Windows.Forms.DockStyle.Fill;
            label19.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label19.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label19.Location = new System.Drawing.Point(310, 56);
            label19.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label19.Name = "label19";
            label19.Radius = 5;
            label19.Size = new System.Drawing.Size(61, 54);
            label19.TabIndex = 2;
            label19.Tag = "*";
            label19.Text = "h";
            label19.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label19.UseBorder = false;
            label19.MouseDown += OnFunctionKeyClick;
            // 
            // label20
            // 
            label20.BackColor = System.Drawing.Color.White;
            label20.BorderColor = System.Drawing.Color.White;
            label20.BorderWidth = 1;
            label20.Dock = System.Windows.Forms.DockStyle.Fill;
            label20.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label20.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label20.Location = new System.Drawing.Point(248, 56);
            label20.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label20.Name = "label20";
            label20.Radius = 5;
            label20.Size = new System.Drawing.Size(61, 54);
            label20.TabIndex = 2;
            label20.Tag = ";";
            label20.Text = "g";
            label20.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label20.UseBorder = false;
            label20.MouseDown += OnFunctionKeyClick;
            // 
            // label24
            // 
            label24.BackColor = System.Drawing.Color.White;
            label24.BorderColor = System.Drawing.Color.White;
            label24.BorderWidth = 1;
            label24.Dock = System.Windows.Forms.DockStyle.Fill;
            label24.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label24.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label24.Location = new System.Drawing.Point(186, 56);
            label24.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label24.Name = "label24";
            label24.Radius = 5;
            label24.Size = new System.Drawing.Size(61, 54);
            label24.TabIndex = 2;
            label24.Tag = "6";
            label24.Text = "f";
            label24.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label24.UseBorder = false;
            label24.MouseDown += OnFunctionKeyClick;
            // 
            // label31
            // 
            label31.BackColor = System.Drawing.Color.White;
            label31.BorderColor = System.Drawing.Color.White;
            label31.BorderWidth = 1;
            label31.Dock = System.Windows.Forms.DockStyle.Fill;
            label31.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label31.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label31.Location = new System.Drawing.Point(124, 56);
            label31.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label31.Name = "label31";
            label31.Radius = 5;
            label31.Size = new System.Drawing.Size(61, 54);
            label31.TabIndex = 2;
            label31.Tag = "5";
            label31.Text = "d";
            label31.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label31.UseBorder = false;
            label31.MouseDown += OnFunctionKeyClick;
            // 
            // label32
            // 
            label32.BackColor = System.Drawing.Color.White;
            label32.BorderColor = System.Drawing.Color.White;
            label32.BorderWidth = 1;
            label32.Dock = System.Windows.Forms.DockStyle.Fill;
            label32.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label32.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label32.Location = new System.Drawing.Point(62, 56);
            label32.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label32.Name = "label32";
            label32.Radius = 5;
            label32.Size = new System.Drawing.Size(61, 54);
            label32.TabIndex = 2;
            label32.Tag = "4";
            label32.Text = "s";
            label32.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label32.UseBorder = false;
            label32.MouseDown += OnFunctionKeyClick;
            // 
            // label34
            // 
            label34.BackColor = System.Drawing.Color.White;
            label34.BorderColor = System.Drawing.Color.White;
            label34.BorderWidth = 1;
            label34.Dock = System.Windows.Forms.DockStyle.Fill;
            label34.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label34.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label34.Location = new System.Drawing.Point(1, 56);
            label34.Margin = new System.Windows.Forms.Padding(1, 1, 1, 0);
            label34.Name = "label34";
            label34.Radius = 5;
            label34.Size = new System.Drawing.Size(60, 54);
            label34.TabIndex = 2;
            label34.Tag = "+";
            label34.Text = "a";
            label34.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label34.UseBorder = false;
            label34.MouseDown += OnFunctionKeyClick;
            // 
            // label38
            // 
            label38.BackColor = System.Drawing.Color.White;
            label38.BorderColor = System.Drawing.Color.White;
            label38.BorderWidth = 1;
            label38.Dock = System.Windows.Forms.DockStyle.Fill;
            label38.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label38.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label38.Location = new System.Drawing.Point(558, 1);
            label38.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label38.Name = "label38";
            label38.Radius = 5;
            label38.Size = new System.Drawing.Size(61, 54);
            label38.TabIndex = 2;
            label38.Tag = ")";
            label38.Text = "p";
            label38.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label38.UseBorder = false;
            label38.MouseDown += OnFunctionKeyClick;
            // 
            // label39
            // 
            label39.BackColor = System.Drawing.Color.White;
            label39.BorderColor = System.Drawing.Color.White;
            label39.BorderWidth = 1;
            label39.Dock = System.Windows.Forms.DockStyle.Fill;
            label39.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label39.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label39.Location = new System.Drawing.Point(496, 1);
            label39.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label39.Name = "label39";
            label39.Radius = 5;
            label39.Size = new System.Drawing.Size(61, 54);
            label39.TabIndex = 2;
            label39.Tag = "(";
            label39.Text = "o";
            label39.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label39.UseBorder = false;
            label39.MouseDown += OnFunctionKeyClick;
            // 
            // label40
            // 
            label40.BackColor = System.Drawing.Color.White;
            label40.BorderColor = System.Drawing.Color.White;
            label40.BorderWidth = 1;
            label40.Dock = System.Windows.Forms.DockStyle.Fill;
            label40.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label40.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label40.Location = new System.Drawing.Point(434, 1);
            label40.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label40.Name = "label40";
            label40.Radius = 5;
            label40.Size = new System.Drawing.Size(61, 54);
            label40.TabIndex = 2;
            label40.Tag = "_";
            label40.Text = "i";
            label40.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label40.UseBorder = false;
            label40.MouseDown += OnFunctionKeyClick;
            // 
            // label41
            // 
            label41.BackColor = System.Drawing.Color.White;
            label41.BorderColor = System.Drawing.Color.White;
            label41.BorderWidth = 1;
            label41.Dock = System.Windows.Forms.DockStyle.Fill;
            label41.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label41.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label41.Location = new System.Drawing.Point(372, 1);
            label41.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label41.Name = "label41";
            label41.Radius = 5;
            label41.Size = new System.Drawing.Size(61, 54);
            label41.TabIndex = 2;
            label41.Tag = "%";
            label41.Text = "u";
            label41.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label41.UseBorder = false;
            label41.MouseDown += OnFunctionKeyClick;
            // 
            // label42
            // 
            label42.BackColor = System.Drawing.Color.White;
            label42.BorderColor = System.Drawing.Color.White;
            label42.BorderWidth = 1;
            label42.Dock = System.Windows.Forms.DockStyle.Fill;
            label42.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label42.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label42.Location = new System.Drawing.Point(310, 1);
            label42.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label42.Name = "label42";
            label42.Radius = 5;
            label42.Size = new System.Drawing.Size(61, 54);
            label42.TabIndex = 2;
            label42.Tag = "#";
            label42.Text = "y";
            label42.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label42.UseBorder = false;
            label42.MouseDown += OnFunctionKeyClick;
            // 
            // label43
            // 
            label43.BackColor = System.Drawing.Color.White;
            label43.BorderColor = System.Drawing.Color.White;
            label43.BorderWidth = 1;
            label43.Dock = System.Windows.Forms.DockStyle.Fill;
            label43.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label43.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label43.Location = new System.Drawing.Point(248, 1);
            label43.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label43.Name = "label43";
            label43.Radius = 5;
            label43.Size = new System.Drawing.Size(61, 54);
            label43.TabIndex = 2;
            label43.Tag = "@";
            label43.Text = "t";
            label43.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label43.UseBorder = false;
            label43.MouseDown += OnFunctionKeyClick;
            // 
            // label44
            // 
            label44.BackColor = System.Drawing.Color.White;
            label44.BorderColor = System.Drawing.Color.White;
            label44.BorderWidth = 1;
            label44.Dock = System.Windows.Forms.DockStyle.Fill;
            label44.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label44.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label44.Location = new System.Drawing.Point(186, 1);
            label44.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label44.Name = "label44";
            label44.Radius = 5;
            label44.Size = new System.Drawing.Size(61, 54);
            label44.TabIndex = 2;
            label44.Tag = "9";
            label44.Text = "r";
            label44.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label44.UseBorder = false;
            label44.MouseDown += OnFunctionKeyClick;
            // 
            // label45
            // 
            label45.BackColor = System.Drawing.Color.White;
            label45.BorderColor = System.Drawing.Color.White;
            label45.BorderWidth = 1;
            label45.Dock = System.Windows.Forms.DockStyle.Fill;
            label45.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label45.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label45.Location = new System.Drawing.Point(124, 1);
            label45.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label45.Name = "label45";
            label45.Radius = 5;
            label45.Size = new System.Drawing.Size(61, 54);
            label45.TabIndex = 2;
            label45.Tag = "8";
            label45.Text = "e";
            label45.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label45.UseBorder = false;
            label45.MouseDown += OnFunctionKeyClick;
            // 
            // label46
            // 
            label46.BackColor = System.Drawing.Color.White;
            label46.BorderColor = System.Drawing.Color.White;
            label46.BorderWidth = 1;
            label46.Dock = System.Windows.Forms.DockStyle.Fill;
            label46.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label46.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label46.Location = new System.Drawing.Point(62, 1);
            label46.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label46.Name = "label46";
            label46.Radius = 5;
            label46.Size = new System.Drawing.Size(61, 54);
            label46.TabIndex = 2;
            label46.Tag = "7";
            label46.Text = "w";
            label46.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label46.UseBorder = false;
            label46.MouseDown += OnFunctionKeyClick;
            // 
            // label47
            // 
            label47.BackColor = System.Drawing.Color.White;
            label47.BorderColor = System.Drawing.Color.White;
            label47.BorderWidth = 1;
            label47.Dock = System.Windows.Forms.DockStyle.Fill;
            label47.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label47.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label47.Location = new System.Drawing.Point(1, 1);
            label47.Margin = new System.Windows.Forms.Padding(1, 1, 1, 0);
            label47.Name = "label47";
            label47.Radius = 5;
            label47.Size = new System.Drawing.Size(60, 54);
            label47.TabIndex = 2;
            label47.Tag = "-";
            label47.Text = "q";
            label47.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label47.UseBorder = false;
            label47.MouseDown += OnFunctionKeyClick;
            // 
            // label48
            // 
            label48.BackColor = System.Drawing.Color.White;
            label48.BorderColor = System.Drawing.Color.White;
            label48.BorderWidth = 1;
            tlpCharInputKeyBoarder.SetColumnSpan(label48, 8);
            label48.Dock = System.Windows.Forms.DockStyle.Fill;
            label48.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label48.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label48.Location = new System.Drawing.Point(124, 166);
            label48.Margin = new System.Windows.Forms.Padding(0, 1, 1, 1);
            label48.Name = "label48";
            label48.Radius = 5;
            label48.Size = new System.Drawing.Size(495, 53);
            label48.TabIndex = 2;
            label48.Tag = "空格";
            label48.Text = "空格";
            label48.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label48.UseBorder = false;
            label48.MouseDown += OnFunctionKeyClick;
            // 
            // label49
            // 
            label49.BackColor = System.Drawing.Color.White;
            label49.BorderColor = System.Drawing.Color.White;
            label49.BorderWidth = 1;
            label49.Dock = System.Windows.Forms.DockStyle.Fill;
            label49.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label49.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label49.Location = new System.Drawing.Point(620, 1);
            label49.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label49.Name = "label49";
            label49.Radius = 5;
            label49.Size = new System.Drawing.Size(69, 54);
            label49.TabIndex = 2;
            label49.Tag = "";
            label49.Text = "手写";
            label49.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label49.UseBorder = false;
            label49.MouseDown += OnHandWriteModeClick;
            // 
            // label50
            // 
            label50.BackColor = System.Drawing.Color.White;
            label50.BorderColor = System.Drawing.Color.White;
            label50.BorderWidth = 1;
            label50.Dock = System.Windows.Forms.DockStyle.Fill;
            label50.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label50.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label50.Location = new System.Drawing.Point(620, 56);
            label50.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label50.Name = "label50";
            label50.Radius = 5;
            label50.Size = new System.Drawing.Size(69, 54);
            label50.TabIndex = 2;
            label50.Tag = "";
            label50.Text = "数字";
            label50.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label50.UseBorder = false;
            label50.MouseDown += OnNumberModeClick;
            // 
            // label51
            // 
            label51.BackColor = System.Drawing.Color.White;
            label51.BorderColor = System.Drawing.Color.White;
            label51.BorderWidth = 1;
            label51.Dock = System.Windows.Forms.DockStyle.Fill;
            label51.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            label51.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            label51.Location = new System.Drawing.Point(620, 111);
            label51.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            label51.Name = "label51";
            label51.Radius = 5;
            label51.Size = new System.Drawing.Size(69, 54);
            label51.TabIndex = 2;
            label51.Tag = "";
            label51.Text = "拼音";
            label51.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label51.UseBorder = false;
            label51.MouseDown += OnPinyinModeClick;
            // 
            // btnEnter3
            // 
            btnEnter3.BackColor = System.Drawing.Color.White;
            btnEnter3.BorderColor = System.Drawing.Color.White;
            btnEnter3.BorderWidth = 1;
            btnEnter3.Dock = System.Windows.Forms.DockStyle.Fill;
            btnEnter3.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            btnEnter3.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            btnEnter3.Location = new System.Drawing.Point(620, 166);
            btnEnter3.Margin = new System.Windows.Forms.Padding(0, 1, 1, 1);
            btnEnter3.Name = "btnEnter3";
            btnEnter3.Radius = 5;
            btnEnter3.Size = new System.Drawing.Size(69, 53);
            btnEnter3.TabIndex = 2;
            btnEnter3.Tag = "";
            btnEnter3.Text = "确定";
            btnEnter3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            btnEnter3.UseBorder = false;
            btnEnter3.MouseDown += OnEnterKeyClick;
            // 
            // tlpPyInputKeyBoarder
            // 
            tlpPyInputKeyBoarder.BackColor = System.Drawing.Color.FromArgb(232, 232, 232);
            tlpPyInputKeyBoarder.ColumnCount = 11;
            tlpPyInputKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9.090908F));
            tlpPyInputKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9.090908F));
            tlpPyInputKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9.090908F));
            tlpPyInputKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9.090908F));
            tlpPyInputKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9.090908F));
            tlpPyInputKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9.090908F));
            tlpPyInputKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9.090908F));
            tlpPyInputKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9.090908F));
            tlpPyInputKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9.090908F));
            tlpPyInputKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9.090908F));
            tlpPyInputKeyBoarder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9.090908F));
            tlpPyInputKeyBoarder.Controls.Add(exLabel18, 9, 2);
            tlpPyInputKeyBoarder.Controls.Add(exLabel19, 8, 2);
            tlpPyInputKeyBoarder.Controls.Add(exLabel20, 7, 2);
            tlpPyInputKeyBoarder.Controls.Add(exLabel21, 6, 2);
            tlpPyInputKeyBoarder.Controls.Add(exLabel22, 5, 2);
            tlpPyInputKeyBoarder.Controls.Add(exLabel23, 4, 2);
            tlpPyInputKeyBoarder.Controls.Add(exLabel24, 3, 2);
            tlpPyInputKeyBoarder.Controls.Add(exLabel25, 2, 2);
            tlpPyInputKeyBoarder.Controls.Add(exLabel26, 1, 2);
            tlpPyInputKeyBoarder.Controls.Add(exLabel27, 0, 2);
            tlpPyInputKeyBoarder.Controls.Add(exLabel28, 9, 1);
            tlpPyInputKeyBoarder.Controls.Add(exLabel29, 8, 1);
            tlpPyInputKeyBoarder.Controls.Add(exLabel30, 7, 1);
            tlpPyInputKeyBoarder.Controls.Add(exLabel31, 6, 1);
            tlpPyInputKeyBoarder.Controls.Add(exLabel32, 5, 1);
            tlpPyInputKeyBoarder.Controls.Add(exLabel33, 4, 1);
            tlpPyInputKeyBoarder.Controls.Add(exLabel34, 3, 1);
            tlpPyInputKeyBoarder.Controls.Add(exLabel35, 2, 1);
            tlpPyInputKeyBoarder.Controls.Add(exLabel36, 1, 1);
            tlpPyInputKeyBoarder.Controls.Add(exLabel37, 0, 1);
            tlpPyInputKeyBoarder.Controls.Add(exLabel39, 10, 1);
            tlpPyInputKeyBoarder.Controls.Add(exLabel40, 10, 2);
            tlpPyInputKeyBoarder.Controls.Add(btnEnter4, 10, 3);
            tlpPyInputKeyBoarder.Controls.Add(exLabel16, 0, 3);
            tlpPyInputKeyBoarder.Controls.Add(exLabel11, 1, 3);
            tlpPyInputKeyBoarder.Controls.Add(exLabel10, 2, 3);
            tlpPyInputKeyBoarder.Controls.Add(exLabel8, 3, 3);
            tlpPyInputKeyBoarder.Controls.Add(exLabel7, 4, 3);
            tlpPyInputKeyBoarder.Controls.Add(exLabel5, 5, 3);
            tlpPyInputKeyBoarder.Controls.Add(exLabel4, 6, 3);
            tlpPyInputKeyBoarder.Controls.Add(exLabel1, 7, 3);
            tlpPyInputKeyBoarder.Controls.Add(exLabel38, 8, 3);
            tlpPyInputKeyBoarder.Controls.Add(btnBack4, 9, 0);
            tlpPyInputKeyBoarder.Controls.Add(exTableLayoutPanel2, 0, 0);
            tlpPyInputKeyBoarder.Location = new System.Drawing.Point(12, 537);
            tlpPyInputKeyBoarder.Margin = new System.Windows.Forms.Padding(0);
            tlpPyInputKeyBoarder.Name = "tlpPyInputKeyBoarder";
            tlpPyInputKeyBoarder.RowCount = 4;
            tlpPyInputKeyBoarder.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            tlpPyInputKeyBoarder.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            tlpPyInputKeyBoarder.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            tlpPyInputKeyBoarder.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            tlpPyInputKeyBoarder.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            tlpPyInputKeyBoarder.Size = new System.Drawing.Size(690, 240);
            tlpPyInputKeyBoarder.TabIndex = 9;
            // 
            // exLabel18
            // 
            exLabel18.BackColor = System.Drawing.Color.White;
            exLabel18.BorderColor = System.Drawing.Color.White;
            exLabel18.BorderWidth = 1;
            exLabel18.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel18.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel18.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel18.Location = new System.Drawing.Point(558, 121);
            exLabel18.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            exLabel18.Name = "exLabel18";
            exLabel18.Radius = 5;
            exLabel18.Size = new System.Drawing.Size(61, 59);
            exLabel18.TabIndex = 2;
            exLabel18.Tag = "";
            exLabel18.Text = "数字";
            exLabel18.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel18.UseBorder = false;
            exLabel18.MouseDown += OnNumberModeClick;
            // 
            // exLabel19
            // 
            exLabel19.BackColor = System.Drawing.Color.White;
            exLabel19.BorderColor = System.Drawing.Color.White;
            exLabel19.BorderWidth = 1;
            exLabel19.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel19.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel19.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel19.Location = new System.Drawing.Point(496, 121);
            exLabel19.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            exLabel19.Name = "exLabel19";
            exLabel19.Radius = 5;
            exLabel19.Size = new System.Drawing.Size(61, 59);
            exLabel19.TabIndex = 2;
            exLabel19.Tag = "";
            exLabel19.Text = "l";
            exLabel19.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel19.UseBorder = false;
            exLabel19.MouseDown += AppendPinyinLetter;
            // 
            // exLabel20
            // 
            exLabel20.BackColor = System.Drawing.Color.White;
            exLabel20.BorderColor = System.Drawing.Color.White;
            exLabel20.BorderWidth = 1;
            exLabel20.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel20.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel20.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel20.Location = new System.Drawing.Point(434, 121);
            exLabel20.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            exLabel20.Name = "exLabel20";
            exLabel20.Radius = 5;
            exLabel20.Size = new System.Drawing.Size(61, 59);
            exLabel20.TabIndex = 2;
            exLabel20.Tag = "";
            exLabel20.Text = "k";
            exLabel20.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel20.UseBorder = false;
            exLabel20.MouseDown += AppendPinyinLetter;
            // 
            // exLabel21
            // 
            exLabel21.BackColor = System.Drawing.Color.White;
            exLabel21.BorderColor = System.Drawing.Color.White;
            exLabel21.BorderWidth = 1;
            exLabel21.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel21.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel21.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel21.Location = new System.Drawing.Point(372, 121);
            exLabel21.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            exLabel21.Name = "exLabel21";
            exLabel21.Radius = 5;
            exLabel21.Size = new System.Drawing.Size(61, 59);
            exLabel21.TabIndex = 2;
            exLabel21.Tag = "";
            exLabel21.Text = "j";
            exLabel21.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel21.UseBorder = false;
            exLabel21.MouseDown += AppendPinyinLetter;
            // 
            // exLabel22
            // 
            exLabel22.BackColor = System.Drawing.Color.White;
            exLabel22.BorderColor = System.Drawing.Color.White;
            exLabel22.BorderWidth = 1;
            exLabel22.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel22.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel22.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel22.Location = new System.Drawing.Point(310, 121);
            exLabel22.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            exLabel22.Name = "exLabel22";
            exLabel22.Radius = 5;
            exLabel22.Size = new System.Drawing.Size(61, 59);
            exLabel22.TabIndex = 2;
            exLabel22.Tag = "";
            exLabel22.Text = "h";
            exLabel22.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel22.UseBorder = false;
            exLabel22.MouseDown += AppendPinyinLetter;
            // 
            // exLabel23
            // 
            exLabel23.BackColor = System.Drawing.Color.White;
            exLabel23.BorderColor = System.Drawing.Color.White;
            exLabel23.BorderWidth = 1;
            exLabel23.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel23.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel23.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel23.Location = new System.Drawing.Point(248, 121);
            exLabel23.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            exLabel23.Name = "exLabel23";
            exLabel23.Radius = 5;
            exLabel23.Size = new System.Drawing.Size(61, 59);
            exLabel23.TabIndex = 2;
            exLabel23.Tag = "";
            exLabel23.Text = "g";
            exLabel23.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel23.UseBorder = false;
            exLabel23.MouseDown += AppendPinyinLetter;
            // 
            // exLabel24
            // 
            exLabel24.BackColor = System.Drawing.Color.White;
            exLabel24.BorderColor = System.Drawing.Color.White;
            exLabel24.BorderWidth = 1;
            exLabel24.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel24.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel24.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel24.Location = new System.Drawing.Point(186, 121);
            exLabel24.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            exLabel24.Name = "exLabel24";
            exLabel24.Radius = 5;
            exLabel24.Size = new System.Drawing.Size(61, 59);
            exLabel24.TabIndex = 2;
            exLabel24.Tag = "";
            exLabel24.Text = "f";
            exLabel24.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel24.UseBorder = false;
            exLabel24.MouseDown += AppendPinyinLetter;
            // 
            // exLabel25
            // 
            exLabel25.BackColor = System.Drawing.Color.White;
            exLabel25.BorderColor = System.Drawing.Color.White;
            exLabel25.BorderWidth = 1;
            exLabel25.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel25.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel25.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel25.Location = new System.Drawing.Point(124, 121);
            exLabel25.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            exLabel25.Name = "exLabel25";
            exLabel25.Radius = 5;
            exLabel25.Size = new System.Drawing.Size(61, 59);
            exLabel25.TabIndex = 2;
            exLabel25.Tag = "";
            exLabel25.Text = "d";
            exLabel25.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel25.UseBorder = false;
            exLabel25.MouseDown += AppendPinyinLetter;
            // 
            // exLabel26
            // 
            exLabel26.BackColor = System.Drawing.Color.White;
            exLabel26.BorderColor = System.Drawing.Color.White;
            exLabel26.BorderWidth = 1;
            exLabel26.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel26.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel26.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel26.Location = new System.Drawing.Point(62, 121);
            exLabel26.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            exLabel26.Name = "exLabel26";
            exLabel26.Radius = 5;
            exLabel26.Size = new System.Drawing.Size(61, 59);
            exLabel26.TabIndex = 2;
            exLabel26.Tag = "";
            exLabel26.Text = "s";
            exLabel26.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel26.UseBorder = false;
            exLabel26.MouseDown += AppendPinyinLetter;
            // 
            // exLabel27
            // 
            exLabel27.BackColor = System.Drawing.Color.White;
            exLabel27.BorderColor = System.Drawing.Color.White;
            exLabel27.BorderWidth = 1;
            exLabel27.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel27.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel27.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel27.Location = new System.Drawing.Point(1, 121);
            exLabel27.Margin = new System.Windows.Forms.Padding(1, 1, 1, 0);
            exLabel27.Name = "exLabel27";
            exLabel27.Radius = 5;
            exLabel27.Size = new System.Drawing.Size(60, 59);
            exLabel27.TabIndex = 2;
            exLabel27.Tag = "";
            exLabel27.Text = "a";
            exLabel27.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel27.UseBorder = false;
            exLabel27.MouseDown += AppendPinyinLetter;
            // 
            // exLabel28
            // 
            exLabel28.BackColor = System.Drawing.Color.White;
            exLabel28.BorderColor = System.Drawing.Color.White;
            exLabel28.BorderWidth = 1;
            exLabel28.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel28.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel28.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel28.Location = new System.Drawing.Point(558, 61);
            exLabel28.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            exLabel28.Name = "exLabel28";
            exLabel28.Radius = 5;
            exLabel28.Size = new System.Drawing.Size(61, 59);
            exLabel28.TabIndex = 2;
            exLabel28.Tag = "";
            exLabel28.Text = "p";
            exLabel28.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel28.UseBorder = false;
            exLabel28.MouseDown += AppendPinyinLetter;
            // 
            // exLabel29
            // 
            exLabel29.BackColor = System.Drawing.Color.White;
            exLabel29.BorderColor = System.Drawing.Color.White;
            exLabel29.BorderWidth = 1;
            exLabel29.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel29.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel29.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel29.Location = new System.Drawing.Point(496, 61);
            exLabel29.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            exLabel29.Name = "exLabel29";
            exLabel29.Radius = 5;
            exLabel29.Size = new System.Drawing.Size(61, 59);
            exLabel29.TabIndex = 2;
            exLabel29.Tag = "";
            exLabel29.Text = "o";
            exLabel29.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel29.UseBorder = false;
            exLabel29.MouseDown += AppendPinyinLetter;
            // 
            // exLabel30
            // 
            exLabel30.BackColor = System.Drawing.Color.White;
            exLabel30.BorderColor = System.Drawing.Color.White;
            exLabel30.BorderWidth = 1;
            exLabel30.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel30.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel30.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel30.Location = new System.Drawing.Point(434, 61);
            exLabel30.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            exLabel30.Name = "exLabel30";
            exLabel30.Radius = 5;
            exLabel30.Size = new System.Drawing.Size(61, 59);
            exLabel30.TabIndex = 2;
            exLabel30.Tag = "";
            exLabel30.Text = "i";
            exLabel30.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel30.UseBorder = false;
            exLabel30.MouseDown += AppendPinyinLetter;
            // 
            // exLabel31
            // 
            exLabel31.BackColor = System.Drawing.Color.White;
            exLabel31.BorderColor = System.Drawing.Color.White;
            exLabel31.BorderWidth = 1;
            exLabel31.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel31.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel31.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel31.Location = new System.Drawing.Point(372, 61);
            exLabel31.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            exLabel31.Name = "exLabel31";
            exLabel31.Radius = 5;
            exLabel31.Size = new System.Drawing.Size(61, 59);
            exLabel31.TabIndex = 2;
            exLabel31.Tag = "";
            exLabel31.Text = "u";
            exLabel31.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel31.UseBorder = false;
            exLabel31.MouseDown += AppendPinyinLetter;
            // 
            // exLabel32
            // 
            exLabel32.BackColor = System.Drawing.Color.White;
            exLabel32.BorderColor = System.Drawing.Color.White;
            exLabel32.BorderWidth = 1;
            exLabel32.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel32.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel32.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel32.Location = new System.Drawing.Point(310, 61);
            exLabel32.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            exLabel32.Name = "exLabel32";
            exLabel32.Radius = 5;
            exLabel32.Size = new System.Drawing.Size(61, 59);
            exLabel32.TabIndex = 2;
            exLabel32.Tag = "";
            exLabel32.Text = "y";
            exLabel32.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel32.UseBorder = false;
            exLabel32.MouseDown += AppendPinyinLetter;
            // 
            // exLabel33
            // 
            exLabel33.BackColor = System.Drawing.Color.White;
            exLabel33.BorderColor = System.Drawing.Color.White;
            exLabel33.BorderWidth = 1;
            exLabel33.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel33.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel33.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel33.Location = new System.Drawing.Point(248, 61);
            exLabel33.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            exLabel33.Name = "exLabel33";
            exLabel33.Radius = 5;
            exLabel33.Size = new System.Drawing.Size(61, 59);
            exLabel33.TabIndex = 2;
            exLabel33.Tag = "";
            exLabel33.Text = "t";
            exLabel33.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel33.UseBorder = false;
            exLabel33.MouseDown += AppendPinyinLetter;
            // 
            // exLabel34
            // 
            exLabel34.BackColor = System.Drawing.Color.White;
            exLabel34.BorderColor = System.Drawing.Color.White;
            exLabel34.BorderWidth = 1;
            exLabel34.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel34.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel34.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel34.Location = new System.Drawing.Point(186, 61);
            exLabel34.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            exLabel34.Name = "exLabel34";
            exLabel34.Radius = 5;
            exLabel34.Size = new System.Drawing.Size(61, 59);
            exLabel34.TabIndex = 2;
            exLabel34.Tag = "";
            exLabel34.Text = "r";
            exLabel34.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel34.UseBorder = false;
            exLabel34.MouseDown += AppendPinyinLetter;
            // 
            // exLabel35
            // 
            exLabel35.BackColor = System.Drawing.Color.White;
            exLabel35.BorderColor = System.Drawing.Color.White;
            exLabel35.BorderWidth = 1;
            exLabel35.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel35.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel35.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel35.Location = new System.Drawing.Point(124, 61);
            exLabel35.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            exLabel35.Name = "exLabel35";
            exLabel35.Radius = 5;
            exLabel35.Size = new System.Drawing.Size(61, 59);
            exLabel35.TabIndex = 2;
            exLabel35.Tag = "";
            exLabel35.Text = "e";
            exLabel35.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel35.UseBorder = false;
            exLabel35.MouseDown += AppendPinyinLetter;
            // 
            // exLabel36
            // 
            exLabel36.BackColor = System.Drawing.Color.White;
            exLabel36.BorderColor = System.Drawing.Color.White;
            exLabel36.BorderWidth = 1;
            exLabel36.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel36.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel36.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel36.Location = new System.Drawing.Point(62, 61);
            exLabel36.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            exLabel36.Name = "exLabel36";
            exLabel36.Radius = 5;
            exLabel36.Size = new System.Drawing.Size(61, 59);
            exLabel36.TabIndex = 2;
            exLabel36.Tag = "";
            exLabel36.Text = "w";
            exLabel36.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel36.UseBorder = false;
            exLabel36.MouseDown += AppendPinyinLetter;
            // 
            // exLabel37
            // 
            exLabel37.BackColor = System.Drawing.Color.White;
            exLabel37.BorderColor = System.Drawing.Color.White;
            exLabel37.BorderWidth = 1;
            exLabel37.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel37.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel37.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel37.Location = new System.Drawing.Point(1, 61);
            exLabel37.Margin = new System.Windows.Forms.Padding(1, 1, 1, 0);
            exLabel37.Name = "exLabel37";
            exLabel37.Radius = 5;
            exLabel37.Size = new System.Drawing.Size(60, 59);
            exLabel37.TabIndex = 2;
            exLabel37.Tag = "";
            exLabel37.Text = "q";
            exLabel37.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel37.UseBorder = false;
            exLabel37.MouseDown += AppendPinyinLetter;
            // 
            // exLabel39
            // 
            exLabel39.BackColor = System.Drawing.Color.White;
            exLabel39.BorderColor = System.Drawing.Color.White;
            exLabel39.BorderWidth = 1;
            exLabel39.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel39.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel39.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel39.Location = new System.Drawing.Point(620, 61);
            exLabel39.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            exLabel39.Name = "exLabel39";
            exLabel39.Radius = 5;
            exLabel39.Size = new System.Drawing.Size(69, 59);
            exLabel39.TabIndex = 2;
            exLabel39.Tag = "";
            exLabel39.Text = "手写";
            exLabel39.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel39.UseBorder = false;
            exLabel39.MouseDown += OnHandWriteModeClick;
            // 
            // exLabel40
            // 
            exLabel40.BackColor = System.Drawing.Color.White;
            exLabel40.BorderColor = System.Drawing.Color.White;
            exLabel40.BorderWidth = 1;
            exLabel40.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel40.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel40.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel40.Location = new System.Drawing.Point(620, 121);
            exLabel40.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            exLabel40.Name = "exLabel40";
            exLabel40.Radius = 5;
            exLabel40.Size = new System.Drawing.Size(69, 59);
            exLabel40.TabIndex = 2;
            exLabel40.Tag = "";
            exLabel40.Text = "ABC";
            exLabel40.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel40.UseBorder = false;
            exLabel40.MouseDown += OnLetterModeClick;
            // 
            // btnEnter4
            // 
            btnEnter4.BackColor = System.Drawing.Color.White;
            btnEnter4.BorderColor = System.Drawing.Color.White;
            btnEnter4.BorderWidth = 1;
            btnEnter4.Dock = System.Windows.Forms.DockStyle.Fill;
            btnEnter4.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            btnEnter4.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            btnEnter4.Location = new System.Drawing.Point(620, 181);
            btnEnter4.Margin = new System.Windows.Forms.Padding(0, 1, 1, 1);
            btnEnter4.Name = "btnEnter4";
            btnEnter4.Radius = 5;
            btnEnter4.Size = new System.Drawing.Size(69, 58);
            btnEnter4.TabIndex = 2;
            btnEnter4.Tag = "";
            btnEnter4.Text = "确定";
            btnEnter4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            btnEnter4.UseBorder = false;
            btnEnter4.MouseDown += OnEnterKeyClick;
            // 
            // exLabel16
            // 
            exLabel16.BackColor = System.Drawing.Color.White;
            exLabel16.BorderColor = System.Drawing.Color.White;
            exLabel16.BorderWidth = 1;
            exLabel16.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel16.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel16.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel16.Location = new System.Drawing.Point(1, 181);
            exLabel16.Margin = new System.Windows.Forms.Padding(1);
            exLabel16.Name = "exLabel16";
            exLabel16.Radius = 5;
            exLabel16.Size = new System.Drawing.Size(60, 58);
            exLabel16.TabIndex = 2;
            exLabel16.Tag = "";
            exLabel16.Text = "z";
            exLabel16.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel16.UseBorder = false;
            exLabel16.MouseDown += AppendPinyinLetter;
            // 
            // exLabel11
            // 
            exLabel11.BackColor = System.Drawing.Color.White;
            exLabel11.BorderColor = System.Drawing.Color.White;
            exLabel11.BorderWidth = 1;
            exLabel11.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel11.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel11.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel11.Location = new System.Drawing.Point(62, 181);
            exLabel11.Margin = new System.Windows.Forms.Padding(0, 1, 1, 1);
            exLabel11.Name = "exLabel11";
            exLabel11.Radius = 5;
            exLabel11.Size = new System.Drawing.Size(61, 58);
            exLabel11.TabIndex = 2;
            exLabel11.Tag = "";
            exLabel11.Text = "x";
            exLabel11.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel11.UseBorder = false;
            exLabel11.MouseDown += AppendPinyinLetter;
            // 
            // exLabel10
            // 
            exLabel10.BackColor = System.Drawing.Color.White;
            exLabel10.BorderColor = System.Drawing.Color.White;
            exLabel10.BorderWidth = 1;
            exLabel10.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel10.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel10.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel10.Location = new System.Drawing.Point(124, 181);
            exLabel10.Margin = new System.Windows.Forms.Padding(0, 1, 1, 1);
            exLabel10.Name = "exLabel10";
            exLabel10.Radius = 5;
            exLabel10.Size = new System.Drawing.Size(61, 58);
            exLabel10.TabIndex = 2;
            exLabel10.Tag = "";
            exLabel10.Text = "c";
            exLabel10.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel10.UseBorder = false;
            exLabel10.MouseDown += AppendPinyinLetter;
            // 
            // exLabel8
            // 
            exLabel8.BackColor = System.Drawing.Color.White;
            exLabel8.BorderColor = System.Drawing.Color.White;
            exLabel8.BorderWidth = 1;
            exLabel8.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel8.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel8.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel8.Location = new System.Drawing.Point(186, 181);
            exLabel8.Margin = new System.Windows.Forms.Padding(0, 1, 1, 1);
            exLabel8.Name = "exLabel8";
            exLabel8.Radius = 5;
            exLabel8.Size = new System.Drawing.Size(61, 58);
            exLabel8.TabIndex = 2;
            exLabel8.Tag = "";
            exLabel8.Text = "v";
            exLabel8.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel8.UseBorder = false;
            exLabel8.MouseDown += AppendPinyinLetter;
            // 
            // exLabel7
            // 
            exLabel7.BackColor = System.Drawing.Color.White;
            exLabel7.BorderColor = System.Drawing.Color.White;
            exLabel7.BorderWidth = 1;
            exLabel7.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel7.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel7.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel7.Location = new System.Drawing.Point(248, 181);
            exLabel7.Margin = new System.Windows.Forms.Padding(0, 1, 1, 1);
            exLabel7.Name = "exLabel7";
            exLabel7.Radius = 5;
            exLabel7.Size = new System.Drawing.Size(61, 58);
            exLabel7.TabIndex = 2;
            exLabel7.Tag = "";
            exLabel7.Text = "b";
            exLabel7.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel7.UseBorder = false;
            exLabel7.MouseDown += AppendPinyinLetter;
            // 
            // exLabel5
            // 
            exLabel5.BackColor = System.Drawing.Color.White;
            exLabel5.BorderColor = System.Drawing.Color.White;
            exLabel5.BorderWidth = 1;
            exLabel5.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel5.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel5.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel5.Location = new System.Drawing.Point(310, 181);
            exLabel5.Margin = new System.Windows.Forms.Padding(0, 1, 1, 1);
            exLabel5.Name = "exLabel5";
            exLabel5.Radius = 5;
            exLabel5.Size = new System.Drawing.Size(61, 58);
            exLabel5.TabIndex = 2;
            exLabel5.Tag = "";
            exLabel5.Text = "n";
            exLabel5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel5.UseBorder = false;
            exLabel5.MouseDown += AppendPinyinLetter;
            // 
            // exLabel4
            // 
            exLabel4.BackColor = System.Drawing.Color.White;
            exLabel4.BorderColor = System.Drawing.Color.White;
            exLabel4.BorderWidth = 1;
            exLabel4.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel4.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel4.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel4.Location = new System.Drawing.Point(372, 181);
            exLabel4.Margin = new System.Windows.Forms.Padding(0, 1, 1, 1);
            exLabel4.Name = "exLabel4";
            exLabel4.Radius = 5;
            exLabel4.Size = new System.Drawing.Size(61, 58);
            exLabel4.TabIndex = 2;
            exLabel4.Tag = "";
            exLabel4.Text = "m";
            exLabel4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel4.UseBorder = false;
            exLabel4.MouseDown += AppendPinyinLetter;
            // 
            // exLabel1
            // 
            exLabel1.BackColor = System.Drawing.Color.White;
            exLabel1.BorderColor = System.Drawing.Color.White;
            exLabel1.BorderWidth = 1;
            exLabel1.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel1.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel1.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel1.Location = new System.Drawing.Point(434, 181);
            exLabel1.Margin = new System.Windows.Forms.Padding(0, 1, 1, 1);
            exLabel1.Name = "exLabel1";
            exLabel1.Radius = 5;
            exLabel1.Size = new System.Drawing.Size(61, 58);
            exLabel1.TabIndex = 2;
            exLabel1.Tag = ".";
            exLabel1.Text = ".";
            exLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel1.UseBorder = false;
            exLabel1.MouseDown += OnNumKeyClick;
            // 
            // exLabel38
            // 
            exLabel38.BackColor = System.Drawing.Color.White;
            exLabel38.BorderColor = System.Drawing.Color.White;
            exLabel38.BorderWidth = 1;
            tlpPyInputKeyBoarder.SetColumnSpan(exLabel38, 2);
            exLabel38.Dock = System.Windows.Forms.DockStyle.Fill;
            exLabel38.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            exLabel38.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            exLabel38.Location = new System.Drawing.Point(496, 181);
            exLabel38.Margin = new System.Windows.Forms.Padding(0, 1, 1, 1);
            exLabel38.Name = "exLabel38";
            exLabel38.Radius = 5;
            exLabel38.Size = new System.Drawing.Size(123, 58);
            exLabel38.TabIndex = 2;
            exLabel38.Tag = "空格";
            exLabel38.Text = "空格";
            exLabel38.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            exLabel38.UseBorder = false;
            exLabel38.MouseDown += OnFunctionKeyClick;
            // 
            // btnBack4
            // 
            btnBack4.BackColor = System.Drawing.Color.White;
            btnBack4.BorderColor = System.Drawing.Color.White;
            btnBack4.BorderWidth = 1;
            tlpPyInputKeyBoarder.SetColumnSpan(btnBack4, 2);
            btnBack4.Dock = System.Windows.Forms.DockStyle.Fill;
            btnBack4.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            btnBack4.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            btnBack4.Location = new System.Drawing.Point(558, 1);
            btnBack4.Margin = new System.Windows.Forms.Padding(0, 1, 1, 0);
            btnBack4.Name = "btnBack4";
            btnBack4.Radius = 5;
            btnBack4.Size = new System.Drawing.Size(131, 59);
            btnBack4.TabIndex = 2;
            btnBack4.Tag = "{BACKSPACE}";
            btnBack4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            btnBack4.UseBorder = false;
            btnBack4.MouseDown += DeletePinyinLetter;
            // 
            // exTableLayoutPanel2
            // 
            exTableLayoutPanel2.BackColor = System.Drawing.Color.White;
            exTableLayoutPanel2.ColumnCount = 1;
            tlpPyInputKeyBoarder.SetColumnSpan(exTableLayoutPanel2, 9);
            exTableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            exTableLayoutPanel2.Controls.Add(pyWords, 0, 1);
            exTableLayoutPanel2.Controls.Add(lblPinyin, 0, 0);
            exTableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            exTableLayoutPanel2.Location = new System.Drawing.Point(1, 1);
            exTableLayoutPanel2.Margin = new System.Windows.Forms.Padding(1, 1, 1, 0);
            exTableLayoutPanel2.Name = "exTableLayoutPanel2";
            exTableLayoutPanel2.RowCount = 2;
            exTableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            exTableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            exTableLayoutPanel2.Size = new System.Drawing.Size(556, 59);
            exTableLayoutPanel2.TabIndex = 3;
            // 
            // pyWords
            // 
            pyWords.Dock = System.Windows.Forms.DockStyle.Fill;
            pyWords.ItemTextFunc = null;
            pyWords.Location = new System.Drawing.Point(1, 23);
            pyWords.Margin = new System.Windows.Forms.Padding(1, 3, 0, 3);
            pyWords.MaxItemTextLength = 10;
            pyWords.MinWidth = 94;
            pyWords.Name = "pyWords";
            pyWords.Size = new System.Drawing.Size(555, 33);
            pyWords.TabIndex = 5;
            // 
            // lblPinyin
            // 
            lblPinyin.BackColor = System.Drawing.Color.White;
            lblPinyin.BorderColor = System.Drawing.Color.White;
            lblPinyin.BorderWidth = 1;
            lblPinyin.Dock = System.Windows.Forms.DockStyle.Fill;
            lblPinyin.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            lblPinyin.ForeColor = System.Drawing.Color.FromArgb(38, 38, 38);
            lblPinyin.Location = new System.Drawing.Point(0, 0);
            lblPinyin.Margin = new System.Windows.Forms.Padding(0);
            lblPinyin.Name = "lblPinyin";
            lblPinyin.Radius = 5;
            lblPinyin.Size = new System.Drawing.Size(556, 20);
            lblPinyin.TabIndex = 0;
            lblPinyin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            lblPinyin.UseBorder = false;
            // 
            // UCKeyboards
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            Controls.Add(tlpPyInputKeyBoarder);
            Controls.Add(tlpCharInputKeyBoarder);
            Controls.Add(tlpHandInputKeyBoarder);
            Controls.Add(tlpNumberKeyBoarder);
            Name = "UCKeyboards";
            Size = new System.Drawing.Size(971, 820);
            tlpNumberKeyBoarder.ResumeLayout(false);
            tlpHandInputKeyBoarder.ResumeLayout(false);
            exTableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pbWriter).EndInit();
            tlpCharInputKeyBoarder.ResumeLayout(false);
            tlpPyInputKeyBoarder.ResumeLayout(false);
            exTableLayoutPanel2.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
