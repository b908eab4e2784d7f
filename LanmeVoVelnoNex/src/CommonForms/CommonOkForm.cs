/*
 * Base dialog with an OK button that is both the AcceptButton and a DialogResult.OK button, plus a
 * form-state component owned by the components container. On Load the form calls Init, then clears
 * Changed. On OK it calls Apply only when Changed is set. Subclasses override Init, Apply and
 * Changed to supply their own data and dirty tracking.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LanmeVo.VelnoNex.CommonForms
{
    public class CommonOkForm : Form
    {
        private Boolean FChanged;
        private IContainer components;
        protected Button OkButton;
        private RalriZaFormStateSaver FSS;

        /// <summary>
        /// Virtual so subclasses can react to dirty-state changes. The Apply form uses this to
        /// enable its button.
        /// </summary>
        protected virtual Boolean Changed
        {
            get { return FChanged; }
            set  
            { 
                FChanged = value; 
            }
        }

        public CommonOkForm()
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommonOkForm));
            this.OkButton = new System.Windows.Forms.Button();
            this.FSS = new LanmeVo.VelnoNex.RalriZaFormStateSaver(this.components);
            this.SuspendLayout();
            // 
            // OkButton
            // 
            this.OkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkButton.Image = ((System.Drawing.Image)(resources.GetObject("bOk.Image")));
            this.OkButton.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.OkButton.Location = new System.Drawing.Point(220, 201);
            this.OkButton.Name = "bOk";
            this.OkButton.Size = new System.Drawing.Size(75, 23);
            this.OkButton.TabIndex = 0;
            this.OkButton.Text = "OK";
            this.OkButton.Click += new System.EventHandler(this.bOk_Click);
            // 
            // FSS
            // 
            this.FSS.FileNamePrefix = "fss_";
            this.FSS.ParentControl = this;
            // 
            // CommonOkForm
            // 
            this.AcceptButton = this.OkButton;
            this.ClientSize = new System.Drawing.Size(307, 236);
            this.Controls.Add(this.OkButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CommonOkForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "CommonOkForm";
            this.Load += new System.EventHandler(this.CommonOkForm_Load);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Hook for filling the controls. It runs from Load before Changed is reset.
        /// </summary>
        protected virtual void Init()
        {
        }

        /// <summary>
        /// Hook for storing edits. It is called only while Changed is true, and Changed is cleared
        /// afterwards.
        /// </summary>
        protected virtual void Apply()
        {
        }

        /// <summary>
        /// When nothing changed, Apply is skipped. The button's DialogResult still closes a modal
        /// form either way.
        /// </summary>
        private void bOk_Click(object sender, EventArgs e)
        {
            if (Changed)
            {
                Apply();
                Changed = false;
            }
        }

        /// <summary>
        /// Init runs first, so any Changed=true raised while controls are populated is wiped, and
        /// the dialog starts clean.
        /// </summary>
        private void CommonOkForm_Load(object sender, EventArgs e)
        {
            Init();
            Changed = false;
        }

    }
}
