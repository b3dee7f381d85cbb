using System.Windows.Forms;

namespace BelreTo.Forms
{
    partial class TwMessageBoxForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel table;
        private Label lblMessage;
        private PictureBox pbIcon;
        private FlowLayoutPanel buttonFlowPanel;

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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.table = new System.Windows.Forms.TableLayoutPanel();
            this.lblMessage = new System.Windows.Forms.Label();
            this.buttonFlowPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.pbIcon = new System.Windows.Forms.PictureBox();
            this.ContainterForm.SuspendLayout();
            this.table.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // ContainterForm
            // 
            this.ContainterForm.ClientSize = new System.Drawing.Size(233, 107);
            this.ContainterForm.Controls.Add(this.table);
            // 
            // table
            // 
            this.table.ColumnCount = 3;
            this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.table.Controls.Add(this.lblMessage, 1, 1);
            this.table.Controls.Add(this.buttonFlowPanel, 1, 2);
            this.table.Controls.Add(this.pbIcon, 0, 1);
            this.table.Dock = System.Windows.Forms.DockStyle.Fill;
            this.table.Location = new System.Drawing.Point(0, 0);
            this.table.Name = "table";
            this.table.RowCount = 3;
            this.table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 52F));
            this.table.Size = new System.Drawing.Size(233, 107);
            this.table.TabIndex = 0;
            // 
            // lblMessage
            // 
            this.lblMessage.AutoSize = true;
            this.lblMessage.BackColor = System.Drawing.Color.White;
            this.lblMessage.Location = new System.Drawing.Point(83, 25);
            this.lblMessage.Margin = new System.Windows.Forms.Padding(3, 5, 20, 0);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(120, 30);
            this.lblMessage.TabIndex = 1;
            this.lblMessage.Text = "message";
            // 
            // buttonFlowPanel
            // 
            this.buttonFlowPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonFlowPanel.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.buttonFlowPanel.Location = new System.Drawing.Point(80, 55);
            this.buttonFlowPanel.Margin = new System.Windows.Forms.Padding(0);
            this.buttonFlowPanel.Name = "buttonFlowPanel";
            this.buttonFlowPanel.Size = new System.Drawing.Size(143, 52);
            this.buttonFlowPanel.TabIndex = 3;
            // 
            // pbIcon
            // 
            this.pbIcon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pbIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pbIcon.Location = new System.Drawing.Point(38, 23);
            this.pbIcon.Margin = new System.Windows.Forms.Padding(3, 3, 10, 3);
            this.pbIcon.Name = "pbIcon";
            this.pbIcon.Size = new System.Drawing.Size(32, 29);
            this.pbIcon.TabIndex = 2;
            this.pbIcon.TabStop = false;
            // 
            // TwMessageBoxForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(235, 141);
            this.Name = "TwMessageBoxForm";
            this.Text = "TwMessageBoxForm";
            this.ContainterForm.ResumeLayout(false);
            this.table.ResumeLayout(false);
            this.table.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbIcon)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
