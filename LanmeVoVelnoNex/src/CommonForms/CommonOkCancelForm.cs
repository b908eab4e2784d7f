/*
 * Adds a Cancel button to the OK dialog. It carries DialogResult.Cancel and is registered as the
 * form's CancelButton, so both a click and Escape close a modal dialog with Cancel. No handler is
 * attached, so Apply is never run on this path.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LanmeVo.VelnoNex.CommonForms
{
    public class CommonOkCancelForm : CommonOkForm
    {
        private IContainer components;
        protected Button bCancel;

        public CommonOkCancelForm()
        {
            InitializeComponent();
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommonOkCancelForm));
            this.bCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // OkButton
            // 
            this.OkButton.Location = new System.Drawing.Point(139, 201);
            // 
            // bCancel
            // 
            this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Image = ((System.Drawing.Image)(resources.GetObject("bCancel.Image")));
            this.bCancel.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.bCancel.Location = new System.Drawing.Point(220, 201);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 1;
            this.bCancel.Text = "    Cancel";
            this.CancelButton = this.bCancel;
            // 
            // CommonOkCancelForm
            // 
            this.ClientSize = new System.Drawing.Size(307, 236);
            this.Controls.Add(this.bCancel);
            this.Name = "CommonOkCancelForm";
            this.Text = "CommonOkCancelForm";
            this.Controls.SetChildIndex(this.OkButton, 0);
            this.Controls.SetChildIndex(this.bCancel, 0);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
