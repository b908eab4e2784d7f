/*
 * Drives a CommonOkCancelApplyForm subclass through real dialogs. The buttons are clicked from the
 * Shown event, inside ShowDialog's message loop, and the test reads back the dialog result, the
 * Apply button's state and how often Apply ran. A second test closes a dialog at set bounds and
 * checks that a new one opens at them.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LanmeVo.VelnoNex.CommonForms;
using Xunit;

namespace LanmeVo.Tests
{
    /// <summary>
    /// The dialogs, shown for real (under Xvfb on Linux).
    /// </summary>
    public class FormTests
    {
        // The dialogs keep their state files in the sandbox.
        private readonly string FFolder = Sandbox.Folder;

        /// <summary>
        /// Counts Apply calls and records the Apply button's state at each step; Init sets Changed,
        /// yet the test expects Apply to be disabled once the dialog is shown.
        /// </summary>
        private class Dialog : CommonOkCancelApplyForm
        {
            public int ApplyCount;
            public List<string> Seen = new List<string>();

            protected override void Init()
            {
                Changed = true;
            }

            protected override void Apply()
            {
                ApplyCount++;
            }

            public void Edit()
            {
                Changed = true;
            }

            /// <summary>
            /// Notes the Apply button's state and the Apply count.
            /// </summary>
            public void Note(string aStep)
            {
                Seen.Add(aStep + ": " + (bApply.Enabled ? "enabled" : "disabled") + " " + ApplyCount);
            }

            public Button ApplyButton { get { return bApply; } }
            public Button CancelButtonControl { get { return bCancel; } }
            public Button OkButtonControl { get { return OkButton; } }
        }

        [Fact]
        public void ApplyOkAndCancelApplyOnlyWhatChanged()
        {
            Dialog lDialog = new Dialog();
            lDialog.Shown += delegate
            {
                lDialog.Note("shown");
                lDialog.Edit();
                lDialog.Note("edited");
                // Applying clears the change, so the Apply button goes back to disabled.
                lDialog.ApplyButton.PerformClick();
                lDialog.Note("applied");
                lDialog.Edit();
                // OK after a second edit applies once more, making two applies in all.
                lDialog.OkButtonControl.PerformClick();
            };
            Assert.Equal(DialogResult.OK, lDialog.ShowDialog());
            Assert.Equal(new[] { "shown: disabled 0", "edited: enabled 0", "applied: disabled 1" }, lDialog.Seen);
            Assert.Equal(2, lDialog.ApplyCount);

            Dialog lUnchanged = new Dialog();
            // OK with nothing edited since the dialog was shown must not call Apply.
            lUnchanged.Shown += delegate { lUnchanged.OkButtonControl.PerformClick(); };
            Assert.Equal(DialogResult.OK, lUnchanged.ShowDialog());
            Assert.Equal(0, lUnchanged.ApplyCount);

            Dialog lCancelled = new Dialog();
            lCancelled.Shown += delegate
            {
                lCancelled.Edit();
                // Cancel drops the edit without applying it.
                lCancelled.CancelButtonControl.PerformClick();
            };
            Assert.Equal(DialogResult.Cancel, lCancelled.ShowDialog());
            Assert.Equal(0, lCancelled.ApplyCount);
        }

        [Fact]
        public void DialogReopensWhereItWasClosed()
        {
            Rectangle lBounds = new Rectangle(123, 145, 410, 305);
            Dialog lDialog = new Dialog();
            lDialog.Shown += delegate
            {
                // The dialog is closed at these bounds, and they are saved as it closes.
                lDialog.Bounds = lBounds;
                lDialog.Close();
            };
            lDialog.ShowDialog();

            // A new dialog of the same class is expected to read back the state the first one
            // saved on closing.
            Dialog lReopened = new Dialog();
            Rectangle lReopenedBounds = Rectangle.Empty;
            lReopened.Shown += delegate
            {
                lReopenedBounds = lReopened.Bounds;
                lReopened.Close();
            };
            lReopened.ShowDialog();
            Assert.Equal(lBounds, lReopenedBounds);
        }
    }
}
