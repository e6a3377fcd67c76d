/*
 * Builds small modal input dialogs in code, plus a modeless text viewer, each behind its own
 * static Show method. A Show method constructs the private form with the caller's strings and
 * current values and shows it modally. It then copies the edited text or selected index back
 * through the ref parameters, disposes the form and returns the DialogResult. An optional
 * DialogBoxValidation callback keeps a text dialog open until the entered text passes. The
 * rich-text viewer is instead shown modelessly and disposes itself when it closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Com.CalriNo.Util
{
    internal static class DialogBoxes
    {
        /// <summary>
        /// Called with the current text when OK is clicked or Enter pressed; returning false keeps
        /// the dialog open and refocuses the text box, true closes it with DialogResult.OK.
        /// </summary>
        internal delegate Boolean DialogBoxValidation(string userInputValue);

        /// <summary>
        /// The ref text is copied back whatever the result, including after Cancel, so callers must
        /// check the returned DialogResult before using it.
        /// </summary>
        internal static DialogResult ShowTextInputDialog (Form owner, Icon icon, string formText, string textBoxLabelText, ref string textBoxText,
                                                            string okButtonText, string cancelButtonText, DialogBoxValidation validation)
        {
            TextInpuDialog dialog = new TextInpuDialog (owner, formText, textBoxLabelText, ref textBoxText, okButtonText, cancelButtonText, validation);
            // With a null icon the form keeps its default icon.
            if (icon != null)
                dialog.Icon = icon;
            // Blocks until the dialog closes through OK, Cancel, Esc, Enter or the close box;
            // closing with the close box yields DialogResult.Cancel.
            DialogResult dialogResult = dialog.ShowDialog();
            // Read before Dispose, which releases the dialog's controls.
            textBoxText = dialog.TextBoxText;
            // Forms shown with ShowDialog are not disposed when they close, so this call releases
            // the window handle and controls.
            dialog.Dispose();
            return dialogResult;
        }

        /// <summary>
        /// comboBoxSelectedIndex goes in as the preselected item, or a negative number for none,
        /// and comes back as the chosen index, -1 if nothing was chosen.
        /// </summary>
        internal static DialogResult ShowComboBoxInputDialog (Form owner, Icon icon, string formText, string comboBoxLabelText, object[] comboBoxChoices, 
                                                                ref int comboBoxSelectedIndex, string okButtonText, string cancelButtonText)
        {
            ComboBoxInputDialog dialog = new ComboBoxInputDialog (owner, formText, comboBoxLabelText, comboBoxChoices, ref comboBoxSelectedIndex,
                                                                    okButtonText, cancelButtonText);
            if (icon != null)
                dialog.Icon = icon;
            DialogResult dialogResult = dialog.ShowDialog();
            comboBoxSelectedIndex = dialog.ComboBoxSelectedIndex;
            dialog.Dispose();
            return dialogResult;
        }

        /// <summary>
        /// Combines both inputs; the validation callback sees only the text, so the combo box
        /// selection is returned unchecked.
        /// </summary>
        internal static DialogResult ShowTextComboBoxInputDialog (Form owner, Icon icon, string formText,
                                                                string textBoxLabelText, ref string textBoxText, 
                                                                string comboBoxLabelText, string[] comboBoxChoices, ref int comboBoxSelectedIndex,
                                                                string okButtonText, string cancelButtonText, DialogBoxValidation validation)
        {
            TextComboBoxInputDialog dialog = new TextComboBoxInputDialog (owner, formText, textBoxLabelText, ref textBoxText, 
                                                                        comboBoxLabelText, comboBoxChoices, ref comboBoxSelectedIndex, 
                                                                        okButtonText, cancelButtonText, validation);
            if (icon != null)
                dialog.Icon = icon;
            DialogResult dialogResult = dialog.ShowDialog();
            textBoxText = dialog.TextBoxText;
            comboBoxSelectedIndex = dialog.ComboBoxSelectedIndex;
            dialog.Dispose();
            return dialogResult;
        }

        /// <summary>
        /// Shown modelessly with Show, so this returns at once and the form stays open alongside
        /// the owner; it disposes itself in its FormClosing handler, so no reference is kept here.
        /// </summary>
        internal static void ShowSimpleRichTextAreaForm (Form owner, Icon icon, string textAreaText)
        {
            RichTextAreaFormSimple richTextAreaSimple = new RichTextAreaFormSimple (textAreaText);
            if (icon != null)
                richTextAreaSimple.Icon = icon;
            richTextAreaSimple.Show (owner);
        }


        /// <summary>
        /// Single-line text prompt whose OK behavior depends on whether a validation callback was
        /// supplied.
        /// </summary>
        private class TextInpuDialog : Form
        {
            private System.ComponentModel.IContainer components;
            private TextBox textBox;
            private Button okButton;
            private Button cancelButton;
            private Label textBoxLabel;

            /// <summary>
            /// textBoxText is only read to fill the box; the result is taken afterwards from
            /// TextBoxText.
            /// </summary>
            internal TextInpuDialog (Form owner, string formText, string textBoxLabelText, ref string textBoxText, 
                                        string okButtonText, string cancelButtonText, DialogBoxValidation validation)
            {
                InitializeComponent (owner, formText, textBoxLabelText, ref textBoxText, okButtonText, cancelButtonText, validation);
            }

            /// <summary>
            /// Reads the box live, so it reflects whatever the user typed up to the moment the
            /// dialog closed.
            /// </summary>
            internal string TextBoxText
            {
                get { return textBox.Text; }
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing && (components != null))
                    components.Dispose();
                base.Dispose(disposing);
            }

            /// <summary>
            /// Lays out the label, text box and buttons by hand in pixel coordinates, wires the
            /// accept and cancel keys, then sets how OK closes the dialog.
            /// </summary>
            private void InitializeComponent (Form owner, string formText, string textBoxLabelText, ref string textBoxText, 
                                                string okButtonText, string cancelButtonText, DialogBoxValidation validation)
            {
                this.textBox = new TextBox();
                this.okButton = new Button();
                this.cancelButton = new Button();
                this.textBoxLabel = new Label();

                // Layout is suspended while many properties change and resumed at the end, so the
                // controls are laid out once instead of after each change.
                this.SuspendLayout();

                // Anchoring left and right keeps the box's right edge in line with the buttons if
                // the form's width changes.
                this.textBox.Anchor = ((System.Windows.Forms.AnchorStyles)
                                        (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                                        | System.Windows.Forms.AnchorStyles.Right)));
                this.textBox.Location = new System.Drawing.Point(12, 26);
                this.textBox.Margin = new Padding(3, 3, 3, 13);
                this.textBox.Name = "textBox";
                this.textBox.Size = new Size(340, 20);
                this.textBox.TabIndex = 0;
                this.textBox.Text = textBoxText;

                this.okButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
                this.okButton.AutoSize = true;
                // Right edges line up: OK spans 196 to 271 and Cancel 277 to 352, matching the
                // text box's 12 + 340 = 352, and the 364-wide client area leaves a 12-pixel margin
                // on each side.
                this.okButton.Location = new Point(196, 62);
                this.okButton.Name = "okButton";
                this.okButton.Size = new Size(75, 23);
                this.okButton.TabIndex = 1;
                this.okButton.Text = okButtonText;
                this.okButton.UseVisualStyleBackColor = true;
                
                this.cancelButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
                this.cancelButton.AutoSize = true;
                // Clicking Cancel closes the modal dialog with DialogResult.Cancel without any
                // handler.
                this.cancelButton.DialogResult = DialogResult.Cancel;
                this.cancelButton.Location = new Point(277, 62);
                this.cancelButton.Name = "cancelButton";
                this.cancelButton.Size = new Size(75, 23);
                this.cancelButton.TabIndex = 2;
                this.cancelButton.Text = cancelButtonText;
                this.cancelButton.UseVisualStyleBackColor = true;

                this.textBoxLabel.AutoSize = true;
                this.textBoxLabel.Location = new Point(12, 9);
                this.textBoxLabel.Name = "textBoxLabel";
                this.textBoxLabel.Size = new Size(35, 13);
                this.textBoxLabel.TabIndex = 3;
                this.textBoxLabel.Text = textBoxLabelText;

                // AcceptButton makes Enter click OK, so Enter takes the same validation path as a
                // mouse click; CancelButton makes Esc click Cancel.
                this.AcceptButton = this.okButton;
                // Positions were chosen for a 6 by 13 font unit; with AutoScaleMode.Font the form
                // rescales them when the actual font differs.
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = AutoScaleMode.Font;
                this.CancelButton = this.cancelButton;
                this.ClientSize = new Size(364, 99);
                this.Controls.Add (this.textBoxLabel);
                this.Controls.Add (this.cancelButton);
                this.Controls.Add(this.okButton);
                this.Controls.Add(this.textBox);
                // A fixed dialog border stops the user from resizing the form.
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
                this.Name = "TextInpuDialog";
                // When owner is not null the dialog stays in front of it, and CenterParent centers
                // the dialog over that form.
                this.Owner = owner;
                this.StartPosition = FormStartPosition.CenterParent;
                this.Text = formText;

                this.ResumeLayout(false);
                this.PerformLayout();

                // Setting DialogResult on a modal form closes it, so the handler closes the dialog
                // only when validation passes; a failed check leaves it open with focus back in
                // the text box, while without a validator OK closes at once.
                if (validation != null)
                {
                    // Disassociate the OK button from closing the dialog and set up a validation handler

                    this.okButton.Click += (sender, e) => { if (!validation (this.textBox.Text)) { this.textBox.Focus(); } else { this.DialogResult = DialogResult.OK; } };
                }
                else
                    this.okButton.DialogResult = DialogResult.OK;

                // The text box also has TabIndex 0, which gives it first focus when the dialog
                // opens.
                this.textBox.Focus();
            }
        }
                
        /// <summary>
        /// Pick-one-item prompt; with no validation, OK closes immediately.
        /// </summary>
        private class ComboBoxInputDialog : Form
        {
            private System.ComponentModel.IContainer components;
            private ComboBox comboBox;
            private Button okButton;
            private Button cancelButton;
            private Label comboBoxLabel;

            internal ComboBoxInputDialog (Form owner, string formText, string comboBoxLabelText, 
                                            object[] comboBoxChoices, ref int comboBoxSelectedIndex,
                                            string okButtonText, string cancelButtonText)
            {
                InitializeComponent (owner, formText, comboBoxLabelText, comboBoxChoices, ref comboBoxSelectedIndex, okButtonText, cancelButtonText);
            }

            /// <summary>
            /// SelectedIndex is -1 when no item is selected.
            /// </summary>
            internal int ComboBoxSelectedIndex
            {
                get { return comboBox.SelectedIndex; }
            }

            protected override void Dispose (bool disposing)
            {
                if (disposing && (components != null))
                    components.Dispose();
                base.Dispose (disposing);
            }

            private void InitializeComponent (Form owner, string formText, string comboBoxLabelText, 
                                                object[] comboBoxChoices, ref int comboBoxSelectedIndex, 
                                                string okButtonText, string cancelButtonText)
            {
                this.comboBox = new ComboBox();
                this.okButton = new Button();
                this.cancelButton = new Button();
                this.comboBoxLabel = new Label();

                this.SuspendLayout();

                this.comboBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
                this.comboBox.FormattingEnabled = true;
                this.comboBox.Location = new Point(12, 26);
                this.comboBox.Margin = new Padding(3, 3, 3, 13);
                this.comboBox.Name = "comboBox";
                this.comboBox.Size = new Size(340, 21);
                this.comboBox.TabIndex = 0;
                // Items are shown by their ToString text in array order, so the returned index is
                // a position in comboBoxChoices.
                this.comboBox.Items.AddRange (comboBoxChoices);
                // A negative index leaves nothing selected; an index at or past the item count
                // makes the SelectedIndex setter throw ArgumentOutOfRangeException.
                if (comboBoxSelectedIndex >= 0)
                    this.comboBox.SelectedIndex = comboBoxSelectedIndex;
                // DropDownList allows only listed items to be chosen, so no free text can be
                // typed.
                this.comboBox.DropDownStyle = ComboBoxStyle.DropDownList;

                this.okButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
                this.okButton.AutoSize = true;
                // OK closes the dialog directly with DialogResult.OK.
                this.okButton.DialogResult = DialogResult.OK;
                this.okButton.Location = new Point(196, 63);
                this.okButton.Name = "okButton";
                this.okButton.Size = new Size(75, 23);
                this.okButton.TabIndex = 1;
                this.okButton.Text = okButtonText;
                this.okButton.UseVisualStyleBackColor = true;
                
                this.cancelButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
                this.cancelButton.AutoSize = true;
                this.cancelButton.DialogResult = DialogResult.Cancel;
                this.cancelButton.Location = new Point(277, 63);
                this.cancelButton.Name = "cancelButton";
                this.cancelButton.Size = new Size(75, 23);
                this.cancelButton.TabIndex = 2;
                this.cancelButton.Text = cancelButtonText;
                this.cancelButton.UseVisualStyleBackColor = true;

                this.comboBoxLabel.AutoSize = true;
                this.comboBoxLabel.Location = new Point(12, 9);
                this.comboBoxLabel.Name = "comboBoxLabel";
                this.comboBoxLabel.Size = new Size(35, 13);
                this.comboBoxLabel.TabIndex = 3;
                this.comboBoxLabel.Text = comboBoxLabelText;

                this.AcceptButton = this.okButton;
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = AutoScaleMode.Font;
                this.CancelButton = this.cancelButton;
                // Slightly taller than the text dialog's 99 because the combo box is 21 pixels
                // high and the buttons sit at y 63.
                this.ClientSize = new Size(364, 101);
                this.Controls.Add(this.comboBoxLabel);
                this.Controls.Add(this.cancelButton);
                this.Controls.Add(this.okButton);
                this.Controls.Add(this.comboBox);
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
                this.Name = "ComboBoxInputDialog";
                this.Owner = owner;
                this.StartPosition = FormStartPosition.CenterParent;
                this.Text = formText;

                this.ResumeLayout(false);
                this.PerformLayout();

                // The combo box has TabIndex 0 and gets first focus, so the arrow keys change the
                // choice right away.
                this.comboBox.Focus();
            }
        }

        /// <summary>
        /// Two-field prompt with a text box above and a drop-down list below, where only the text
        /// is validated.
        /// </summary>
        private class TextComboBoxInputDialog : Form
        {
            private System.ComponentModel.IContainer components;
            private TextBox textBox;
            private ComboBox comboBox;
            private Button okButton;
            private Button cancelButton;
            private Label textBoxLabel;
            private Label comboBoxLabel;

            internal TextComboBoxInputDialog (Form owner, string formText,
                                                string textBoxLabelText, ref string textBoxText,
                                                string comboBoxLabelText, string[] comboBoxChoices, ref int comboBoxSelectedIndex, 
                                                string okButtonText, string cancelButtonText, DialogBoxValidation validation)
            {
                InitializeComponent (owner, formText, textBoxLabelText, ref textBoxText, comboBoxLabelText, comboBoxChoices, ref comboBoxSelectedIndex, 
                                        okButtonText, cancelButtonText, validation);
            }

            internal string TextBoxText
            {
                get { return this.textBox.Text; }
            }

            internal int ComboBoxSelectedIndex
            {
                get { return this.comboBox.SelectedIndex; }
            }

            protected override void Dispose (bool disposing)
            {
                if (disposing && (components != null))
                    components.Dispose();
                base.Dispose (disposing);
            }

            /// <summary>
            /// Same layout approach as TextInpuDialog with a second row: a label at y 58 and the
            /// combo box at y 76, which pushes the buttons down to y 113 and the client height to
            /// 150.
            /// </summary>
            private void InitializeComponent (Form owner, string formText,
                                                string textBoxLabelText, ref string textBoxText,
                                                string comboBoxLabelText, string[] comboBoxChoices, ref int comboBoxSelectedIndex, 
                                                string okButtonText, string cancelButtonText, DialogBoxValidation validation)
            {
                this.textBox = new TextBox();
                this.comboBox = new ComboBox();
                this.okButton = new Button();
                this.cancelButton = new Button();
                this.textBoxLabel = new Label();
                this.comboBoxLabel = new Label();

                this.SuspendLayout();

                this.textBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
                this.textBox.Location = new Point(12, 26);
                this.textBox.Margin = new Padding(3, 3, 3, 13);
                this.textBox.Name = "textBox";
                this.textBox.Size = new Size(340, 20);
                this.textBox.TabIndex = 0;
                this.textBox.Text = textBoxText;

                this.comboBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
                this.comboBox.FormattingEnabled = true;
                this.comboBox.Location = new Point(12, 76);
                this.comboBox.Margin = new Padding(3, 3, 3, 13);
                this.comboBox.Name = "comboBox";
                this.comboBox.Size = new Size(340, 21);
                // TabIndex 1 puts the combo box after the text box in Tab order, with OK and
                // Cancel at 2 and 3; its selection follows the same negative-means-none rule as
                // the single combo box dialog.
                this.comboBox.TabIndex = 1;
                this.comboBox.Items.AddRange (comboBoxChoices);
                if (comboBoxSelectedIndex >= 0)
                    this.comboBox.SelectedIndex = comboBoxSelectedIndex;
                this.comboBox.DropDownStyle = ComboBoxStyle.DropDownList;

                this.okButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
                this.okButton.AutoSize = true;
                this.okButton.Location = new Point(196, 113);
                this.okButton.Name = "okButton";
                this.okButton.Size = new Size(75, 23);
                this.okButton.TabIndex = 2;
                this.okButton.Text = okButtonText;
                this.okButton.UseVisualStyleBackColor = true;

                this.cancelButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
                this.cancelButton.AutoSize = true;
                this.cancelButton.DialogResult = DialogResult.Cancel;
                this.cancelButton.Location = new Point(277, 113);
                this.cancelButton.Name = "cancelButton";
                this.cancelButton.Size = new Size(75, 23);
                this.cancelButton.TabIndex = 3;
                this.cancelButton.Text = cancelButtonText;
                this.cancelButton.UseVisualStyleBackColor = true;

                this.textBoxLabel.AutoSize = true;
                this.textBoxLabel.Location = new Point(12, 9);
                this.textBoxLabel.Name = "textBoxLabel";
                this.textBoxLabel.Size = new Size(35, 13);
                this.textBoxLabel.TabIndex = 4;
                this.textBoxLabel.Text = textBoxLabelText;

                this.comboBoxLabel.AutoSize = true;
                this.comboBoxLabel.Location = new Point(12, 58);
                this.comboBoxLabel.Name = "comboBoxLabel";
                this.comboBoxLabel.Size = new Size(35, 14);
                this.comboBoxLabel.TabIndex = 5;
                this.comboBoxLabel.Text = comboBoxLabelText;

                // Enter clicks OK and so runs the text validation regardless of which field is
                // being edited.
                this.AcceptButton = this.okButton;
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = AutoScaleMode.Font;
                this.CancelButton = this.cancelButton;
                this.ClientSize = new Size(364, 150);
                this.Controls.Add(this.comboBoxLabel);
                this.Controls.Add(this.textBoxLabel);
                this.Controls.Add(this.cancelButton);
                this.Controls.Add(this.okButton);
                this.Controls.Add(this.comboBox);
                this.Controls.Add(this.textBox);
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
                this.Name = "TextComboBoxInputDialog";
                this.Owner = owner;
                this.StartPosition = FormStartPosition.CenterParent;
                this.Text = formText;

                this.ResumeLayout(false);
                this.PerformLayout();

                // The validator is passed only textBox.Text; the combo selection plays no part in
                // whether OK closes.
                if (validation != null)
                {
                    // Disassociate the OK button from closing the dialog and set up a validation handler

                    this.okButton.Click += (sender, e) => { if (!validation (this.textBox.Text)) { this.textBox.Focus(); } else { this.DialogResult = DialogResult.OK; } };
                }
                else
                    this.okButton.DialogResult = DialogResult.OK;

                // Focus starts in the text box, matching its TabIndex of 0.
                this.textBox.Focus();
            }
        }
        
        /// <summary>
        /// Resizable window holding one rich text box that fills it, used to display a block of
        /// text; it is the only form here shown without ShowDialog.
        /// </summary>
        private class RichTextAreaFormSimple : System.Windows.Forms.Form
        {
            private System.ComponentModel.IContainer components;
            private System.Windows.Forms.RichTextBox richTextBox1;

            /// <summary>
            /// Creates the form with an empty text area; TextAreaText can fill it later.
            /// </summary>
            public RichTextAreaFormSimple ()
            {
                this.InitializeComponent();
            }

            public RichTextAreaFormSimple (string textAreaText)
            {
                this.InitializeComponent();
                this.TextAreaText = textAreaText;
            }

            /// <summary>
            /// Gets or sets the box's plain text, replacing any earlier content.
            /// </summary>
            public string TextAreaText
            {
                get { return this.richTextBox1.Text; }
                set { this.richTextBox1.Text = value; }
            }

            /// <summary>
            /// Disposes the form, its controls and its handle as soon as closing starts, so whoever
            /// showed it need not keep or dispose it.
            /// </summary>
            private void TextAreaForm_FormClosing (object sender, System.Windows.Forms.FormClosingEventArgs e)
            {
                this.Dispose(true);
            }

            protected override void Dispose (bool disposing)
            {
                if (disposing && (components != null))
                    components.Dispose();
                base.Dispose (disposing);
            }

            #region Windows Form Designer generated code
            /// <summary>
            /// Initializes the designer-generated components and all form and component properties for the text area form.
            /// </summary>
            private void InitializeComponent ()
            {
                this.richTextBox1 = new System.Windows.Forms.RichTextBox();
                this.SuspendLayout();
                // 
                // richTextBox1
                // 
                this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
                this.richTextBox1.Font = new System.Drawing.Font("Calibri", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                // Location and Size are overridden by the Fill docking, which makes the text box
                // follow the window's client area as it resizes.
                this.richTextBox1.Location = new System.Drawing.Point(0, 0);
                this.richTextBox1.Name = "richTextBox1";
                this.richTextBox1.Size = new System.Drawing.Size(1031, 923);
                this.richTextBox1.TabIndex = 0;
                this.richTextBox1.Text = "";
                // 
                // TextAreaForm
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
                // This form is scaled from a 9 by 20 font unit, larger than the 6 by 13 the
                // dialogs use.
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.ClientSize = new System.Drawing.Size(1031, 923);
                this.Controls.Add(this.richTextBox1);
                this.Name = "TextAreaForm";
                this.Text = "TextAreaForm";
                // Wires TextAreaForm_FormClosing so closing the window disposes it.
                this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TextAreaForm_FormClosing);
                this.ResumeLayout(false);

            }
            #endregion
        }
    }
}
