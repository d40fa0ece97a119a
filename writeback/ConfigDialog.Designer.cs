using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

partial class ConfigDialog
{
    private Label label1;
    private TextBox txtAccountingService;
    private Label lblResults;
    private Label label3;
    private TextBox txtTranNum;
    private Button btnOpenTransaction;
    private IContainer components = null;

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
        this.label1 = new System.Windows.Forms.Label();
        this.txtAccountingService = new System.Windows.Forms.TextBox();
        this.lblResults = new System.Windows.Forms.Label();
        this.label3 = new System.Windows.Forms.Label();
        this.txtTranNum = new System.Windows.Forms.TextBox();
        this.btnOpenTransaction = new System.Windows.Forms.Button();
        this.SuspendLayout();
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(12, 11);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(68, 13);
        this.label1.TabIndex = 11;
        this.label1.Text = "Accounting Service URL:";
        // 
        // txtAccountingService
        // 
        this.txtAccountingService.Location = new System.Drawing.Point(13, 27);
        this.txtAccountingService.Name = "txtAccountingService";
        this.txtAccountingService.Size = new System.Drawing.Size(276, 20);
        this.txtAccountingService.TabIndex = 10;
        // 
        // lblResults
        // 
        this.lblResults.Location = new System.Drawing.Point(12, 90);
        this.lblResults.Name = "lblResults";
        this.lblResults.Size = new System.Drawing.Size(277, 111);
        this.lblResults.TabIndex = 9;
        // 
        // label3
        // 
        this.label3.AutoSize = true;
        this.label3.Location = new System.Drawing.Point(12, 58);
        this.label3.Name = "label3";
        this.label3.Size = new System.Drawing.Size(77, 13);
        this.label3.TabIndex = 8;
        this.label3.Text = "Transaction #:";
        // 
        // txtTranNum
        // 
        this.txtTranNum.Location = new System.Drawing.Point(95, 53);
        this.txtTranNum.Name = "txtTranNum";
        this.txtTranNum.Size = new System.Drawing.Size(100, 20);
        this.txtTranNum.TabIndex = 7;
        // 
        // btnOpenTransaction
        // 
        this.btnOpenTransaction.Location = new System.Drawing.Point(201, 53);
        this.btnOpenTransaction.Name = "btnOpenTransaction";
        this.btnOpenTransaction.Size = new System.Drawing.Size(88, 23);
        this.btnOpenTransaction.TabIndex = 6;
        this.btnOpenTransaction.Text = "Open Transaction";
        this.btnOpenTransaction.UseVisualStyleBackColor = true;
        this.btnOpenTransaction.Click += new System.EventHandler(this.btnOpenTransaction_Click);
        // 
        // TestSuite
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(304, 214);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.txtAccountingService);
        this.Controls.Add(this.lblResults);
        this.Controls.Add(this.label3);
        this.Controls.Add(this.txtTranNum);
        this.Controls.Add(this.btnOpenTransaction);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "TestSuite";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "Account Data Loader";
        this.Load += new System.EventHandler(this.TransactionLookupForm_Load);
        this.ResumeLayout(false);
        this.PerformLayout();

    }
}
