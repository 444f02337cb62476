/*
 * Enter acts as OK and Esc as Cancel through AcceptButton and CancelButton. The dialog has a fixed
 * border, no minimize or maximize box, is centred on screen and stays off the taskbar.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SelvaTro.UI
{
    /// <summary>
    /// Asks whether to quit. OK answers DialogResult.OK, which makes MainFrm end the process;
    /// Cancel answers DialogResult.Cancel and SelvaTro keeps running.
    /// </summary>
    public class ConfirmExitFrm : Form
    {
        public ConfirmExitFrm()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblQuestion = new Label();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblQuestion
            // 
            this.lblQuestion.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblQuestion.Location = new Point(12, 20);
            this.lblQuestion.Name = "lblQuestion";
            this.lblQuestion.Size = new Size(336, 40);
            this.lblQuestion.TabIndex = 0;
            this.lblQuestion.Text = "Do you want to quit SelvaTro?";
            this.lblQuestion.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(92, 80);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(80, 30);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(188, 80);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(80, 30);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // ConfirmExitFrm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(360, 130);
            this.Controls.Add(this.lblQuestion);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfirmExitFrm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "SelvaTro";
            this.ResumeLayout(false);

        }

        #endregion

        private Label lblQuestion;
        private Button btnOK;
        private Button btnCancel;
    }
}
