namespace RMSPaymentAddin
{
    partial class PaymentBridgeFrm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnForcePost = new System.Windows.Forms.Button();
            this.btnCloseBatch = new System.Windows.Forms.Button();
            this.btnLicense = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnConfig = new System.Windows.Forms.Button();
            this.btnFailedReceipts = new System.Windows.Forms.Button();
            this.btnPrintLastBatch = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.progressImg = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.btnGivexCfg = new System.Windows.Forms.Button();
            this.btnReprint = new System.Windows.Forms.Button();
            this.btnClearPreAuth = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.progressImg)).BeginInit();
            this.SuspendLayout();
            // 
            // btnForcePost
            // 
            this.btnForcePost.Location = new System.Drawing.Point(219, 54);
            this.btnForcePost.Name = "btnForcePost";
            this.btnForcePost.Size = new System.Drawing.Size(92, 38);
            this.btnForcePost.TabIndex = 2;
            this.btnForcePost.Text = "Force Post";
            this.btnForcePost.UseVisualStyleBackColor = true;
            this.btnForcePost.Click += new System.EventHandler(this.btnForcePost_Click);
            // 
            // btnCloseBatch
            // 
            this.btnCloseBatch.Location = new System.Drawing.Point(13, 54);
            this.btnCloseBatch.Name = "btnCloseBatch";
            this.btnCloseBatch.Size = new System.Drawing.Size(92, 38);
            this.btnCloseBatch.TabIndex = 3;
            this.btnCloseBatch.Text = "Close Batch";
            this.btnCloseBatch.UseVisualStyleBackColor = true;
            this.btnCloseBatch.Click += new System.EventHandler(this.btnCloseBatch_Click);
            // 
            // btnLicense
            // 
            this.btnLicense.Location = new System.Drawing.Point(295, 8);
            this.btnLicense.Name = "btnLicense";
            this.btnLicense.Size = new System.Drawing.Size(120, 38);
            this.btnLicense.TabIndex = 5;
            this.btnLicense.Text = "Software License";
            this.btnLicense.UseVisualStyleBackColor = true;
            this.btnLicense.Click += new System.EventHandler(this.btnLicense_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(295, 100);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(72, 38);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Close";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnConfig
            // 
            this.btnConfig.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.btnConfig.FlatAppearance.BorderSize = 2;
            this.btnConfig.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.btnConfig.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Green;
            this.btnConfig.Location = new System.Drawing.Point(13, 8);
            this.btnConfig.Name = "btnConfig";
            this.btnConfig.Size = new System.Drawing.Size(120, 38);
            this.btnConfig.TabIndex = 0;
            this.btnConfig.Text = "PIN Pad Settings";
            this.btnConfig.UseVisualStyleBackColor = true;
            this.btnConfig.Click += new System.EventHandler(this.btnConfig_Click);
            // 
            // btnFailedReceipts
            // 
            this.btnFailedReceipts.Location = new System.Drawing.Point(13, 100);
            this.btnFailedReceipts.Name = "btnFailedReceipts";
            this.btnFailedReceipts.Size = new System.Drawing.Size(120, 38);
            this.btnFailedReceipts.TabIndex = 1;
            this.btnFailedReceipts.Text = "&Failed Receipts";
            this.btnFailedReceipts.UseVisualStyleBackColor = true;
            this.btnFailedReceipts.Click += new System.EventHandler(this.btnFailedReceipts_Click);
            // 
            // btnPrintLastBatch
            // 
            this.btnPrintLastBatch.Location = new System.Drawing.Point(116, 54);
            this.btnPrintLastBatch.Name = "btnPrintLastBatch";
            this.btnPrintLastBatch.Size = new System.Drawing.Size(92, 38);
            this.btnPrintLastBatch.TabIndex = 4;
            this.btnPrintLastBatch.Text = "Print Previous &Batch\r\n";
            this.btnPrintLastBatch.UseVisualStyleBackColor = true;
            this.btnPrintLastBatch.Click += new System.EventHandler(this.btnPrintLastBatch_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.progressImg);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Location = new System.Drawing.Point(2, 2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(425, 143);
            this.panel1.TabIndex = 7;
            this.panel1.Visible = false;
            // 
            // progressImg
            // 
            this.progressImg.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.progressImg.Image = global::RMSPaymentAddin.Properties.Resources.turningBarIndicator;
            this.progressImg.Location = new System.Drawing.Point(375, 0);
            this.progressImg.Name = "progressImg";
            this.progressImg.Size = new System.Drawing.Size(50, 50);
            this.progressImg.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.progressImg.TabIndex = 3;
            this.progressImg.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(103, 61);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(203, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Please follow instructions on the PIN pad.";
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new System.Drawing.Point(375, 116);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(40, 13);
            this.lblVersion.TabIndex = 8;
            this.lblVersion.Text = "0.0.0.0";
            // 
            // btnGivexCfg
            // 
            this.btnGivexCfg.Location = new System.Drawing.Point(154, 8);
            this.btnGivexCfg.Name = "btnGivexCfg";
            this.btnGivexCfg.Size = new System.Drawing.Size(120, 38);
            this.btnGivexCfg.TabIndex = 26;
            this.btnGivexCfg.Text = "Givex Settings";
            this.btnGivexCfg.UseVisualStyleBackColor = true;
            this.btnGivexCfg.Click += new System.EventHandler(this.btnGivexCfg_Click);
            // 
            // btnReprint
            // 
            this.btnReprint.Location = new System.Drawing.Point(154, 100);
            this.btnReprint.Name = "btnReprint";
            this.btnReprint.Size = new System.Drawing.Size(120, 38);
            this.btnReprint.TabIndex = 4;
            this.btnReprint.Text = "Reprint Last Receipt";
            this.btnReprint.UseVisualStyleBackColor = true;
            this.btnReprint.Click += new System.EventHandler(this.btnReprint_Click);
            // 
            // btnClearPreAuth
            // 
            this.btnClearPreAuth.Location = new System.Drawing.Point(322, 54);
            this.btnClearPreAuth.Name = "btnClearPreAuth";
            this.btnClearPreAuth.Size = new System.Drawing.Size(92, 38);
            this.btnClearPreAuth.TabIndex = 27;
            this.btnClearPreAuth.Text = "Clear Pre-Auth\'s";
            this.btnClearPreAuth.UseVisualStyleBackColor = true;
            this.btnClearPreAuth.Click += new System.EventHandler(this.btnClearPreAuth_Click);
            // 
            // PaymentBridgeFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(428, 146);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnClearPreAuth);
            this.Controls.Add(this.btnReprint);
            this.Controls.Add(this.btnGivexCfg);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.btnPrintLastBatch);
            this.Controls.Add(this.btnFailedReceipts);
            this.Controls.Add(this.btnCloseBatch);
            this.Controls.Add(this.btnConfig);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnLicense);
            this.Controls.Add(this.btnForcePost);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PaymentBridgeFrm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RMS Payment Bridge";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PaymentBridgeFrm_FormClosing);
            this.Load += new System.EventHandler(this.PaymentBridgeFrm_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.progressImg)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnForcePost;
        private System.Windows.Forms.Button btnCloseBatch;
        private System.Windows.Forms.Button btnLicense;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnConfig;
        private System.Windows.Forms.Button btnFailedReceipts;
        private System.Windows.Forms.Button btnPrintLastBatch;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox progressImg;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Button btnGivexCfg;
        private System.Windows.Forms.Button btnReprint;
        private System.Windows.Forms.Button btnClearPreAuth;



    }
}
