namespace MelroLia.PatchForm
{
    partial class frmPatch
    {
        private void InitializeComponent()
        {
            this.plBack = new System.Windows.Forms.Panel();
            this.lblInfo = new System.Windows.Forms.Label();
            this.lblPerc = new System.Windows.Forms.Label();
            this.pbProg = new System.Windows.Forms.PictureBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.plBack.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbProg)).BeginInit();
            this.SuspendLayout();
            // 
            // plBack
            // 
            this.plBack.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.plBack.Controls.Add(this.btnCancel);
            this.plBack.Controls.Add(this.lblInfo);
            this.plBack.Controls.Add(this.lblPerc);
            this.plBack.Controls.Add(this.pbProg);
            this.plBack.Dock = System.Windows.Forms.DockStyle.Fill;
            this.plBack.Location = new System.Drawing.Point(0, 0);
            this.plBack.Name = "plBack";
            this.plBack.Size = new System.Drawing.Size(369, 129);
            this.plBack.TabIndex = 0;
            // 
            // lblInfo
            // 
            this.lblInfo.AutoEllipsis = true;
            this.lblInfo.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.lblInfo.Location = new System.Drawing.Point(3, 36);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(361, 13);
            this.lblInfo.TabIndex = 12;
            this.lblInfo.Text = "Downloading patch n/a ( 0% )";
            this.lblInfo.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblPerc
            // 
            this.lblPerc.AutoSize = true;
            this.lblPerc.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPerc.Location = new System.Drawing.Point(256, 36);
            this.lblPerc.Name = "lblPerc";
            this.lblPerc.Size = new System.Drawing.Size(44, 13);
            this.lblPerc.TabIndex = 11;
            this.lblPerc.Text = "( 0% )";
            this.lblPerc.Visible = false;
            // 
            // pbProg
            // 
            this.pbProg.BackColor = System.Drawing.Color.White;
            this.pbProg.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbProg.Location = new System.Drawing.Point(85, 85);
            this.pbProg.Name = "pbProg";
            this.pbProg.Size = new System.Drawing.Size(196, 5);
            this.pbProg.TabIndex = 10;
            this.pbProg.TabStop = false;
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.SystemColors.ControlLight;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancel.Location = new System.Drawing.Point(289, 101);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 13;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = false;
            // 
            // frmPatch
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(369, 129);
            this.Controls.Add(this.plBack);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmPatch";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Solvolia Online:: Patcher";
            this.plBack.ResumeLayout(false);
            this.plBack.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbProg)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel plBack;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.Label lblPerc;
        private System.Windows.Forms.PictureBox pbProg;
        private System.Windows.Forms.Button btnCancel;
    }
}
