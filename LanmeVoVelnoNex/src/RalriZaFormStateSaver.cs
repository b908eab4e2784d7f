using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using LanmeVo.VelnoNex.Global;

namespace LanmeVo.VelnoNex
{
    /// <summary>
    /// Restores a form's position, size and window state when it loads, and saves them when it
    /// closes, in &lt;GlobalFilesSettings.Path&gt;/&lt;FileNamePrefix&gt;&lt;form's Name&gt;.xml.
    /// </summary>
    public class RalriZaFormStateSaver : Component
    {
        private const string SectionName = "FormState";
        private string FFileNamePrefix;
        private Form FParentControl;

        public RalriZaFormStateSaver(IContainer aContainer)
        {
            FFileNamePrefix = "";
            aContainer.Add(this);
        }

        public string FileNamePrefix
        {
            get { return FFileNamePrefix; }
            set { FFileNamePrefix = value; }
        }

        /// <summary>
        /// The form whose state is kept; setting it hooks the form's Load and FormClosed events.
        /// </summary>
        public Form ParentControl
        {
            get { return FParentControl; }
            set
            {
                if (FParentControl != null)
                {
                    FParentControl.Load -= ParentControl_Load;
                    FParentControl.FormClosed -= ParentControl_FormClosed;
                }
                FParentControl = value;
                if (FParentControl != null)
                {
                    FParentControl.Load += ParentControl_Load;
                    FParentControl.FormClosed += ParentControl_FormClosed;
                }
            }
        }

        private string FileName
        {
            get { return Path.Combine(AppGlobals.GlobalFilesSettings.Path, FFileNamePrefix + FParentControl.Name + ".xml"); }
        }

        /// <summary>
        /// With no saved file the form keeps the position and size its designer gives it.
        /// </summary>
        private void ParentControl_Load(object sender, EventArgs e)
        {
            if (!File.Exists(FileName))
            {
                return;
            }

            TmitoXmlSettings lXmlSettings = new TmitoXmlSettings(FileName);
            lXmlSettings.Load();

            FParentControl.StartPosition = FormStartPosition.Manual;
            FParentControl.Bounds = new System.Drawing.Rectangle(
                lXmlSettings.GetInteger(SectionName, "Left", FParentControl.Left),
                lXmlSettings.GetInteger(SectionName, "Top", FParentControl.Top),
                lXmlSettings.GetInteger(SectionName, "Width", FParentControl.Width),
                lXmlSettings.GetInteger(SectionName, "Height", FParentControl.Height));
            FParentControl.WindowState = (FormWindowState)lXmlSettings.GetInteger(SectionName, "WindowState", (Int32)FParentControl.WindowState);
        }

        /// <summary>
        /// A maximized or minimized form keeps the bounds it is restored to.
        /// </summary>
        private void ParentControl_FormClosed(object sender, FormClosedEventArgs e)
        {
            TmitoXmlSettings lXmlSettings = new TmitoXmlSettings(FileName);
            System.Drawing.Rectangle lBounds = (FParentControl.WindowState == FormWindowState.Normal) ? FParentControl.Bounds : FParentControl.RestoreBounds;

            lXmlSettings.SetInteger(SectionName, "Left", lBounds.Left);
            lXmlSettings.SetInteger(SectionName, "Top", lBounds.Top);
            lXmlSettings.SetInteger(SectionName, "Width", lBounds.Width);
            lXmlSettings.SetInteger(SectionName, "Height", lBounds.Height);
            lXmlSettings.SetInteger(SectionName, "WindowState", (Int32)FParentControl.WindowState);
            lXmlSettings.Save();
        }
    }
}
