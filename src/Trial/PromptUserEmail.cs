/*
 * A small fixed-layout Windows Forms dialog with a prompt label, an email box and an OK button;
 * the caller reads EmailTextbox after it closes.
 */
using System.Windows.Forms;

namespace DimIQ.Trial
{
    /// <summary>
    /// Asks for the email that the trial licence is created for.
    /// </summary>
    public class PromptUserEmail : Form
    {
        /// <summary>
        /// Public so the caller can read the typed text once the dialog returns.
        /// </summary>
        public TextBox EmailTextbox = new TextBox { Left = 12, Top = 36, Width = 300 };

        public PromptUserEmail()
        {
            // With DialogResult.OK the button closes a modal dialog with that result, and
            // AcceptButton below lets Enter press it.
            var okButton = new Button { Text = "OK", Left = 237, Top = 66, DialogResult = DialogResult.OK };
            Text = "Dim IQ Trial";
            ClientSize = new System.Drawing.Size(324, 100);
            Controls.Add(new Label { Text = "Enter your email to start your free trial:", Left = 12, Top = 12, Width = 300 });
            Controls.Add(EmailTextbox);
            Controls.Add(okButton);
            AcceptButton = okButton;
        }
    }
}
