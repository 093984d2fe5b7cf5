/*
 * Asks a worker for a code and looks it up among the items of the 'Prac' list. On a match it hides
 * itself and opens FormSoupiska for that worker as a modal dialog. When that dialog closes, this
 * form comes back ready for the next code. Enter and the login button both go through login(), and
 * Escape and the end button close the form. Errors are shown in a message box and the form stays
 * open.
 */
#region

using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Windows.Forms;

#endregion

namespace DopravaBaliky
{
    public class FormLogin : Form
    {
        #region Fields

        private Label labelHeader;
        private Panel panel1;
        private TextBox textBoxLogin;
        private Label label1;
        private Button buttonEnd;
        private Button buttonLogin;
        private Label statusLabel;

        #endregion

        #region Constructors

        public FormLogin()
        {
            InitializeComponent();

            statusLabel.Text = "v" + Assembly.GetExecutingAssembly().GetName().Version.ToString().Substring(0, 3);

            // KeyPreview is set, so Enter and Escape reach this handler while the box has focus.
            KeyDown += FormLogin_KeyDown;
        }

        #endregion

        #region Methods

        private void FormLogin_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
                login();
            if (e.KeyCode == Keys.Escape)
                Close();
        }

        private void FormLogin_Load(object sender, EventArgs e)
        {
            FormsHelpers.SetFullScreen(this);
            // Focus is set after the form is fitted, so the code can be typed straight away.
            textBoxLogin.Focus();
        }

        private void buttonEnd_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void buttonLogin_Click(object sender, EventArgs e)
        {
            login();
        }

        private void login()
        {
            try
            {
                // Only null or empty text is rejected here; a code of spaces still goes to the
                // query and fails the lookup.
                if (string.IsNullOrEmpty(textBoxLogin.Text))
                {
                    MessageBox.Show("Musíte zadat kód pracovníka!", "Upozornění", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    textBoxLogin.Focus();
                    return;
                }

                // The worker is an item of the 'Prac' list.
                DataTable dt = SqlHelper.ExecuteQuery(@"SELECT sVPULpol.ID, sVPULpol.IDS, sVPULpol.Popis
                                                        FROM sVPULpol WITH(NOLOCK)
                                                        INNER JOIN sVPUL WITH(NOLOCK) ON sVPULpol.RefAg = sVPUL.ID
                                                        WHERE sVPUL.IDS = 'Prac' AND sVPULpol.IDS = @Login", new SqlParameter("@Login", textBoxLogin.Text));

                // A null table and an empty one both mean no such worker. The text is selected so
                // the next typed code replaces it.
                if (dt == null || dt.Rows.Count == 0)
                {
                    MessageBox.Show("Pracovník nenalezen!", "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    textBoxLogin.Focus();
                    textBoxLogin.SelectAll();
                    return;
                }

                // Only the first matching row is used. ID must come back as int, or the cast
                // throws and the catch below reports it.
                UserObject user = new UserObject(dt.Rows[0]["IDS"].ToString(), (int)dt.Rows[0]["ID"], dt.Rows[0]["Popis"].ToString());

                // The login screen comes back empty for the next worker once he logs out.
                Hide();
                // ShowDialog blocks until FormSoupiska closes, so the clearing and re-showing
                // below run only after that.
                new FormSoupiska(user).ShowDialog();
                textBoxLogin.Text = string.Empty;
                Show();
                textBoxLogin.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The tab order is code box, then login, then end. KeyPreview is set here, and the
        /// constructor's key handler depends on it.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelHeader = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.textBoxLogin = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonEnd = new System.Windows.Forms.Button();
            this.buttonLogin = new System.Windows.Forms.Button();
            this.statusLabel = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelHeader
            // 
            this.labelHeader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelHeader.BackColor = System.Drawing.Color.Black;
            this.labelHeader.Font = new System.Drawing.Font("Tahoma", 15F, System.Drawing.FontStyle.Regular);
            this.labelHeader.ForeColor = System.Drawing.Color.White;
            this.labelHeader.Location = new System.Drawing.Point(0, 0);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new System.Drawing.Size(240, 25);
            this.labelHeader.Text = "Přihlášení";
            this.labelHeader.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Controls.Add(this.textBoxLogin);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Location = new System.Drawing.Point(3, 29);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(232, 45);
            // 
            // textBoxLogin
            // 
            this.textBoxLogin.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxLogin.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.textBoxLogin.Location = new System.Drawing.Point(63, 9);
            this.textBoxLogin.Name = "textBoxLogin";
            this.textBoxLogin.Size = new System.Drawing.Size(163, 26);
            this.textBoxLogin.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(55, 20);
            this.label1.Text = "Kód";
            // 
            // buttonEnd
            // 
            this.buttonEnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.buttonEnd.Location = new System.Drawing.Point(3, 240);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.Size = new System.Drawing.Size(77, 32);
            this.buttonEnd.TabIndex = 2;
            this.buttonEnd.Text = "Konec";
            this.buttonEnd.Click += new System.EventHandler(this.buttonEnd_Click);
            // 
            // buttonLogin
            // 
            this.buttonLogin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonLogin.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.buttonLogin.Location = new System.Drawing.Point(143, 240);
            this.buttonLogin.Name = "buttonLogin";
            this.buttonLogin.Size = new System.Drawing.Size(92, 32);
            this.buttonLogin.TabIndex = 1;
            this.buttonLogin.Text = "Přihlásit";
            this.buttonLogin.Click += new System.EventHandler(this.buttonLogin_Click);
            // 
            // statusLabel
            // 
            this.statusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.statusLabel.BackColor = System.Drawing.Color.Black;
            this.statusLabel.ForeColor = System.Drawing.Color.White;
            this.statusLabel.Location = new System.Drawing.Point(0, 277);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(240, 18);
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // FormLogin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.buttonEnd);
            this.Controls.Add(this.buttonLogin);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.labelHeader);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "FormLogin";
            this.Text = "DopravaBaliky";
            this.Load += new System.EventHandler(this.FormLogin_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #endregion
    }
}
