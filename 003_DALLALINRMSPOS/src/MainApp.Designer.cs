namespace DALLALIN.RMS.POS
{
    partial class MainApp
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainApp));
            blazorWebView1 = new Microsoft.AspNetCore.Components.WebView.WindowsForms.BlazorWebView();
            lblMsg = new System.Windows.Forms.Label();
            SuspendLayout();
            // 
            // blazorWebView1
            // 
            blazorWebView1.Dock = System.Windows.Forms.DockStyle.Top;
            blazorWebView1.Location = new System.Drawing.Point(0, 0);
            blazorWebView1.Margin = new System.Windows.Forms.Padding(6, 5, 6, 5);
            blazorWebView1.Name = "blazorWebView1";
            blazorWebView1.Size = new System.Drawing.Size(1486, 214);
            blazorWebView1.TabIndex = 0;
            blazorWebView1.Text = "blazorWebView1";
            // 
            // lblMsg
            // 
            lblMsg.BackColor = System.Drawing.Color.Transparent;
            lblMsg.Font = new System.Drawing.Font("Microsoft YaHei UI", 15F);
            lblMsg.Location = new System.Drawing.Point(234, 320);
            lblMsg.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            lblMsg.Name = "lblMsg";
            lblMsg.Size = new System.Drawing.Size(912, 158);
            lblMsg.TabIndex = 2;
            lblMsg.Text = "label1";
            lblMsg.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // MainApp
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(13F, 28F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1486, 741);
            Controls.Add(lblMsg);
            Controls.Add(blazorWebView1);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Margin = new System.Windows.Forms.Padding(6, 5, 6, 5);
            Name = "MainApp";
            Text = "Form1";
            ResumeLayout(false);
        }

        private Microsoft.AspNetCore.Components.WebView.WindowsForms.BlazorWebView blazorWebView1;
        private System.Windows.Forms.Label lblMsg;
    }
}
