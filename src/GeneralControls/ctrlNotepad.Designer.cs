namespace GeneralControls
{
    partial class ctrlNotepad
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.rtEdit = new System.Windows.Forms.RichTextBox();
            this.pbLnNum = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pbLnNum)).BeginInit();
            this.SuspendLayout();
            // 
            // rtEdit
            // 
            this.rtEdit.AcceptsTab = true;
            this.rtEdit.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtEdit.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rtEdit.Location = new System.Drawing.Point(40, 0);
            this.rtEdit.Name = "rtEdit";
            this.rtEdit.Size = new System.Drawing.Size(485, 311);
            this.rtEdit.TabIndex = 0;
            this.rtEdit.Text = "";
            this.rtEdit.WordWrap = false;
            // 
            // pbLnNum
            // 
            this.pbLnNum.BackColor = System.Drawing.SystemColors.Control;
            this.pbLnNum.Location = new System.Drawing.Point(0, 0);
            this.pbLnNum.Name = "pbLnNum";
            this.pbLnNum.Size = new System.Drawing.Size(40, 311);
            this.pbLnNum.TabIndex = 1;
            this.pbLnNum.TabStop = false;
            // 
            // ctrlNotepad
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pbLnNum);
            this.Controls.Add(this.rtEdit);
            this.Name = "ctrlNotepad";
            this.Size = new System.Drawing.Size(540, 339);
            ((System.ComponentModel.ISupportInitialize)(this.pbLnNum)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.RichTextBox rtEdit;
        private System.Windows.Forms.PictureBox pbLnNum;
    }
}
