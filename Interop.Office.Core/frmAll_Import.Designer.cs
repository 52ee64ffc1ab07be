namespace Interop.Office.Core
{
    partial class frmAll_Import
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.txt1TypeName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.label4 = new System.Windows.Forms.Label();
            this.cmb2TypeNames = new System.Windows.Forms.ComboBox();
            this.txt2SubTypeName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.btn3SelPart = new System.Windows.Forms.Button();
            this.txt3PartPath = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txt3Stand = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.cmb3SubTypeNames = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.cmb3TypeNames = new System.Windows.Forms.ComboBox();
            this.txt3Name = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Location = new System.Drawing.Point(3, 3);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(420, 233);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.txt1TypeName);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Location = new System.Drawing.Point(4, 21);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(412, 208);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = " 添加大类 ";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // txt1TypeName
            // 
            this.txt1TypeName.Location = new System.Drawing.Point(25, 59);
            this.txt1TypeName.Name = "txt1TypeName";
            this.txt1TypeName.Size = new System.Drawing.Size(343, 21);
            this.txt1TypeName.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(23, 35);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(83, 12);
            this.label1.TabIndex = 1;
            this.label1.Text = "输入大类名称:";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.label4);
            this.tabPage2.Controls.Add(this.cmb2TypeNames);
            this.tabPage2.Controls.Add(this.txt2SubTypeName);
            this.tabPage2.Controls.Add(this.label2);
            this.tabPage2.Location = new System.Drawing.Point(4, 21);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(412, 208);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = " 添加子类 ";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(25, 23);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(83, 12);
            this.label4.TabIndex = 7;
            this.label4.Text = "选择所属大类:";
            // 
            // cmb2TypeNames
            // 
            this.cmb2TypeNames.FormattingEnabled = true;
            this.cmb2TypeNames.Location = new System.Drawing.Point(27, 40);
            this.cmb2TypeNames.Name = "cmb2TypeNames";
            this.cmb2TypeNames.Size = new System.Drawing.Size(343, 20);
            this.cmb2TypeNames.TabIndex = 6;
            // 
            // txt2SubTypeName
            // 
            this.txt2SubTypeName.Location = new System.Drawing.Point(27, 115);
            this.txt2SubTypeName.Name = "txt2SubTypeName";
            this.txt2SubTypeName.Size = new System.Drawing.Size(343, 21);
            this.txt2SubTypeName.TabIndex = 5;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(25, 98);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(83, 12);
            this.label2.TabIndex = 4;
            this.label2.Text = "输入子类名称:";
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.btn3SelPart);
            this.tabPage3.Controls.Add(this.txt3PartPath);
            this.tabPage3.Controls.Add(this.label8);
            this.tabPage3.Controls.Add(this.txt3Stand);
            this.tabPage3.Controls.Add(this.label7);
            this.tabPage3.Controls.Add(this.label6);
            this.tabPage3.Controls.Add(this.cmb3SubTypeNames);
            this.tabPage3.Controls.Add(this.label5);
            this.tabPage3.Controls.Add(this.cmb3TypeNames);
            this.tabPage3.Controls.Add(this.txt3Name);
            this.tabPage3.Controls.Add(this.label3);
            this.tabPage3.Location = new System.Drawing.Point(4, 21);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(412, 208);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = " 添加零件 ";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // btn3SelPart
            // 
            this.btn3SelPart.Location = new System.Drawing.Point(300, 91);
            this.btn3SelPart.Name = "btn3SelPart";
            this.btn3SelPart.Size = new System.Drawing.Size(89, 23);
            this.btn3SelPart.TabIndex = 18;
            this.btn3SelPart.Text = "指定模型文件";
            this.btn3SelPart.UseVisualStyleBackColor = true;
            this.btn3SelPart.Click += new System.EventHandler(this.btn3SelPart_Click);
            // 
            // txt3PartPath
            // 
            this.txt3PartPath.Location = new System.Drawing.Point(25, 93);
            this.txt3PartPath.Name = "txt3PartPath";
            this.txt3PartPath.Size = new System.Drawing.Size(269, 21);
            this.txt3PartPath.TabIndex = 13;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(23, 78);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(59, 12);
            this.label8.TabIndex = 14;
            this.label8.Text = "模型文件:";
            // 
            // txt3Stand
            // 
            this.txt3Stand.Location = new System.Drawing.Point(210, 155);
            this.txt3Stand.Name = "txt3Stand";
            this.txt3Stand.Size = new System.Drawing.Size(179, 21);
            this.txt3Stand.TabIndex = 15;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(208, 140);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(71, 12);
            this.label7.TabIndex = 12;
            this.label7.Text = "标准(代号):";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(208, 16);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(83, 12);
            this.label6.TabIndex = 11;
            this.label6.Text = "选择所属子类:";
            // 
            // cmb3SubTypeNames
            // 
            this.cmb3SubTypeNames.FormattingEnabled = true;
            this.cmb3SubTypeNames.Location = new System.Drawing.Point(210, 31);
            this.cmb3SubTypeNames.Name = "cmb3SubTypeNames";
            this.cmb3SubTypeNames.Size = new System.Drawing.Size(179, 20);
            this.cmb3SubTypeNames.TabIndex = 12;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(23, 16);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(83, 12);
            this.label5.TabIndex = 9;
            this.label5.Text = "选择所属大类:";
            // 
            // cmb3TypeNames
            // 
            this.cmb3TypeNames.FormattingEnabled = true;
            this.cmb3TypeNames.Location = new System.Drawing.Point(25, 31);
            this.cmb3TypeNames.Name = "cmb3TypeNames";
            this.cmb3TypeNames.Size = new System.Drawing.Size(179, 20);
            this.cmb3TypeNames.TabIndex = 11;
            this.cmb3TypeNames.TextChanged += new System.EventHandler(this.cmb3TypeNames_TextChanged);
            // 
            // txt3Name
            // 
            this.txt3Name.Location = new System.Drawing.Point(25, 155);
            this.txt3Name.Name = "txt3Name";
            this.txt3Name.Size = new System.Drawing.Size(179, 21);
            this.txt3Name.TabIndex = 14;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(23, 140);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(35, 12);
            this.label3.TabIndex = 4;
            this.label3.Text = "名称:";
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(244, 242);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(325, 242);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // frmAll_Import
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(423, 274);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAll_Add";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "添加新项";
            this.Load += new System.EventHandler(this.frmAll_Add_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.TextBox txt1TypeName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox cmb2TypeNames;
        private System.Windows.Forms.TextBox txt2SubTypeName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txt3Name;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.TextBox txt3PartPath;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox txt3Stand;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox cmb3SubTypeNames;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cmb3TypeNames;
        private System.Windows.Forms.Button btn3SelPart;
    }
}
