/*
 * Adds an Apply button to the OK/Cancel dialog that saves changes without closing it. Overriding
 * Changed ties the button's enabled state to the dirty flag, so it is clickable only while there
 * is something to apply. A click runs the same Apply-then-clear sequence as the inherited OK
 * handler. The button has no DialogResult, so the form stays open.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LanmeVo.VelnoNex.CommonForms
{
    public class CommonOkCancelApplyForm : CommonOkCancelForm
    {
        private Boolean FChanged;
        private IContainer components;
        protected Button bApply;

        protected override Boolean Changed
        {
            get { return FChanged; }
            set
            {
                // Enabled follows the flag only when the value actually flips. On the first Load,
                // Changed=false meets false and does nothing, so the designer's Enabled=false
                // still holds.
                if (FChanged != value)
                {
                    FChanged = value;
                    bApply.Enabled = FChanged;
                }
            }
        }
        public CommonOkCancelApplyForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Skips Apply when nothing is dirty, then disables the button by clearing Changed.
        /// </summary>
        private void bApply_Click(object sender, EventArgs e)
        {
            if (Changed)
            {
                Apply();
                Changed = false;
            }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommonOkCancelApplyForm));
            this.bApply = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // bCancel
            // 
            this.bCancel.Location = new System.Drawing.Point(94, 88);
            // 
            // OkButton
            // 
            this.OkButton.Location = new System.Drawing.Point(13, 88);
            // 
            // bApply
            // 
            this.bApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bApply.Enabled = false;
            this.bApply.Image = ((System.Drawing.Image)(resources.GetObject("bApply.Image")));
            this.bApply.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.bApply.Location = new System.Drawing.Point(175, 88);
            this.bApply.Name = "bApply";
            this.bApply.Size = new System.Drawing.Size(75, 23);
            this.bApply.TabIndex = 2;
            this.bApply.Text = "Apply";
            this.bApply.Click += new System.EventHandler(this.bApply_Click);
            // 
            // CommonOkCancelApplyForm
            // 
            this.ClientSize = new System.Drawing.Size(262, 123);
            this.Controls.Add(this.bApply);
            this.MinimumSize = new System.Drawing.Size(270, 150);
            this.Name = "CommonOkCancelApplyForm";
            this.Text = "CommonOkCancelApplyForm";
            this.Controls.SetChildIndex(this.bCancel, 0);
            this.Controls.SetChildIndex(this.OkButton, 0);
            this.Controls.SetChildIndex(this.bApply, 0);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
