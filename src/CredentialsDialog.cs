/*
 * A fixed-size modal dialog that collects a user name and password for a site, read and written
 * through getter and setter pairs over its two text boxes.
 */
using System; 
using System.Windows.Forms;

sealed class CredentialsDialog : Form {
    private System.ComponentModel.IContainer components;
    private TextBox txtPassword;
    private TextBox txtUsername;
    private CheckBox chkShowPwd;
    private Button okButton;
    private Button cancelButton;
    private Label lblUsername;
    private Label lblPassword;

    public CredentialsDialog(string site) {
        InitializeComponent();
        // Replaces the designer's placeholder caption with a looked-up prefix, the site and a
        // fixed suffix.
        Text = StringTable.LookupString(1543884224) + site + " - Account Details";
    }

    protected override void Dispose(bool disposing) {
        if (disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent() {
        this.txtPassword = new System.Windows.Forms.TextBox();
        this.txtUsername = new System.Windows.Forms.TextBox();
        this.chkShowPwd = new System.Windows.Forms.CheckBox();
        this.okButton = new System.Windows.Forms.Button();
        this.cancelButton = new System.Windows.Forms.Button();
        this.lblUsername = new System.Windows.Forms.Label();
        this.lblPassword = new System.Windows.Forms.Label();
        this.SuspendLayout();
        // 
        // txtPassword
        // 
        this.txtPassword.Location = new System.Drawing.Point(114, 62);
        this.txtPassword.MaxLength = 50;
        this.txtPassword.Name = "upassword";
        this.txtPassword.Size = new System.Drawing.Size(205, 22);
        this.txtPassword.TabIndex = 1;
        this.txtPassword.UseSystemPasswordChar = true;
        // 
        // txtUsername
        // 
        this.txtUsername.Location = new System.Drawing.Point(114, 27);
        this.txtUsername.MaxLength = 50;
        this.txtUsername.Name = "uusername";
        this.txtUsername.Size = new System.Drawing.Size(205, 22);
        this.txtUsername.TabIndex = 0;
        // 
        // chkShowPwd
        // 
        this.chkShowPwd.AutoSize = true;
        this.chkShowPwd.Location = new System.Drawing.Point(118, 93);
        this.chkShowPwd.Name = "ushowPwd";
        this.chkShowPwd.Size = new System.Drawing.Size(129, 21);
        this.chkShowPwd.TabIndex = 2;
        this.chkShowPwd.Text = "Show Password";
        this.chkShowPwd.UseVisualStyleBackColor = true;
        this.chkShowPwd.CheckedChanged += new System.EventHandler(this.chkShowPwd_CheckedChanged);
        // 
        // okButton
        // 
        this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.okButton.Location = new System.Drawing.Point(96, 134);
        this.okButton.Name = "uokButton";
        this.okButton.Size = new System.Drawing.Size(84, 37);
        this.okButton.TabIndex = 3;
        this.okButton.Text = "&OK";
        this.okButton.UseVisualStyleBackColor = true;
        // 
        // cancelButton
        // 
        this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cancelButton.Location = new System.Drawing.Point(186, 134);
        this.cancelButton.Name = "ucancelButton";
        this.cancelButton.Size = new System.Drawing.Size(82, 37);
        this.cancelButton.TabIndex = 4;
        this.cancelButton.Text = "&Cancel";
        this.cancelButton.UseVisualStyleBackColor = true;
        // 
        // lblUsername
        // 
        this.lblUsername.AutoSize = true;
        this.lblUsername.Location = new System.Drawing.Point(22, 30);
        this.lblUsername.Name = "ulabel1";
        this.lblUsername.Size = new System.Drawing.Size(77, 17);
        this.lblUsername.TabIndex = 3;
        this.lblUsername.Text = "Username :";
        // 
        // lblPassword
        // 
        this.lblPassword.AutoSize = true;
        this.lblPassword.Location = new System.Drawing.Point(22, 65);
        this.lblPassword.Name = "ulabel2";
        this.lblPassword.Size = new System.Drawing.Size(69, 17);
        this.lblPassword.TabIndex = 3;
        this.lblPassword.Text = "Password :";
        // 
        // CredentialsDialog
        // 
        this.AcceptButton = this.okButton;
        this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.cancelButton;
        this.ClientSize = new System.Drawing.Size(365, 181);
        this.Controls.Add(this.lblPassword);
        this.Controls.Add(this.lblUsername);
        this.Controls.Add(this.cancelButton);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.chkShowPwd);
        this.Controls.Add(this.txtUsername);
        this.Controls.Add(this.txtPassword);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "EditForm";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "EditForm";
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// Checking the box shows the password as plain text, and focus returns to the password box so
    /// typing can continue.
    /// </summary>
    private void chkShowPwd_CheckedChanged(object sender, EventArgs e) { 
        txtPassword.UseSystemPasswordChar = !chkShowPwd.Checked; 
        txtPassword.Focus(); 
    }

    public string GetUserName() { 
        return txtUsername.Text; 
    }

    public void SetUserName(string v) { 
        txtUsername.Text = v; 
    }

    public string GetPassword() { 
        return txtPassword.Text; 
    }

    public void SetPassword(string v) { 
        txtPassword.Text = v; 
    }
}
