/*
 * Lets the user enter a record or pallet number and opens the items form for the matching record
 * that is still open. load() queries the database by that number, takes the first row with no
 * closing date, builds a Typ from its joined filter columns when a type is set, and shows
 * FormSoupiskaPolozky modally with the record ID, number, type and user. Enter and Escape go
 * through the same load and close paths as the buttons. The Nová button opens FormNewSoupiska for
 * the same user.
 */
#region

using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

#endregion

namespace DopravaBaliky
{
    public class FormSoupiska : Form
    {
        #region Fields

        private System.ComponentModel.IContainer components;
        private Label labelHeader;
        private Button buttonCreateNew;
        private Panel panel1;
        private TextBox textBoxCislo;
        private Label label1;
        private Button buttonEnd;
        private Button buttonLoad;
        private Label statusLabel;
        /// <summary>
        /// May be null; the constructor then shows the version instead of a user name, and the
        /// value is passed on unchanged to both child forms.
        /// </summary>
        private UserObject _user;

        #endregion

        #region Constructors

        public FormSoupiska(UserObject user)
        {
            InitializeComponent();

            _user = user;

            if (user != null)
            {
                statusLabel.Text = "Přihlášen: " + _user.UserName;
                buttonEnd.Text = "Odhlásit";
            }
            else
            {
                statusLabel.Text = "v" + Assembly.GetExecutingAssembly().GetName().Version.ToString().Substring(0, 3);
            }

            // KeyPreview is set to true in InitializeComponent, so the form sees Enter and Escape
            // even while the text box has focus.
            KeyDown += FormSoupiska_KeyDown;
        }

        #endregion

        #region Methods

        private void FormSoupiska_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
                load();
            if (e.KeyCode == Keys.Escape)
                end();
        }

        private void FormSoupiska_Load(object sender, EventArgs e)
        {
            FormsHelpers.SetFullScreen(this);
            textBoxCislo.Focus();
        }

        private void end()
        {
            Close();
        }

        private void buttonEnd_Click(object sender, EventArgs e)
        {
            end();
        }

        private void buttonLoad_Click(object sender, EventArgs e)
        {
            load();
        }

        private void buttonCreateNew_Click(object sender, EventArgs e)
        {
            FormNewSoupiska frmNewSoupiska = new FormNewSoupiska(_user);
            frmNewSoupiska.ShowDialog();
            // Clears the input after the new-record dialog closes, so the next number is typed
            // into an empty box.
            textBoxCislo.Text = string.Empty;
            textBoxCislo.Focus();
        }

        private void load()
        {
            try
            {
                if (!string.IsNullOrEmpty(textBoxCislo.Text))
                {
                    // One parameter serves both conditions of the WHERE clause, matching the text
                    // as a record number or as a pallet number.
                    var param = new[]
                    {
                        new System.Data.SqlClient.SqlParameter
                        {
                            ParameterName = "@Cislo",
                            Value = textBoxCislo.Text
                        }
                    };

                    // Can return several rows, because a value may match one record's number and
                    // another's pallet. The left joins keep records with no package type or no
                    // filter row, with those columns read as DBNull.
                    string sql = @"SELECT VTbDopravaBal.ID, Cislo, VprPaleta, VprDatum, sVPULpol.IDS as RefVPrTypBaliku, sVPULpol.ID as TypID, BalikyFilters.SQLWhere, BalikyFilters.Signature, BalikyFilters.SQLPackNumber, VPrDatUzavreno 
                                                        FROM VTbDopravaBal WITH(NOLOCK) 
                                                        LEFT JOIN sVPULpol WITH(NOLOCK) ON sVPULpol.ID = VTbDopravaBal.RefVPrTypBaliku
                                                        LEFT JOIN CYBEREL_Config.dbo.BalikyFilters ON BalikyFilters.IDS collate Czech_CI_AS = sVPULpol.IDS
                                                        WHERE (VTbDopravaBal.Cislo = @Cislo OR VTbDopravaBal.VprPaleta = @Cislo)";

                    var dt = SqlHelper.ExecuteQuery(sql, param);

                    Typ typ = null;
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // Rows with a null VPrDatUzavreno are the open ones. If every matching row
                        // is closed, the "already closed" warning is shown. Every later read
                        // repeats this Select and uses the first open row in table order.
                        if (dt.Select("VPrDatUzavreno is null").Length > 0)
                        {

                            // With no TypID, typ stays null and the items form receives null.
                            if (dt.Select("VPrDatUzavreno is null").First()["TypID"] != DBNull.Value)
                            {
                                typ = new Typ();
                                // The cast needs the column to come back boxed as an int.
                                typ.ID = (int)dt.Select("VPrDatUzavreno is null").First()["TypID"];
                                typ.IDS = dt.Select("VPrDatUzavreno is null").First()["RefVPrTypBaliku"].ToString();
                                typ.SQLWhere = dt.Select("VPrDatUzavreno is null").First()["SQLWhere"].ToString();
                                // A DBNull Signature reads as false, so a type with no filter row
                                // reads as "no signature". The string fields come through ToString
                                // as empty strings.
                                typ.Signature = dt.Select("VPrDatUzavreno is null").First()["Signature"] != DBNull.Value && Convert.ToBoolean(dt.Select("VPrDatUzavreno is null").First()["Signature"]);
                                typ.SQLPackNumber = dt.Select("VPrDatUzavreno is null").First()["SQLPackNumber"].ToString();
                            }


                            // The OK sound plays only on this success path, before the modal items
                            // form opens.
                            SoundHelper.Instance.PlayOK();
                            FormSoupiskaPolozky frmSoupiskaPolozky = new FormSoupiskaPolozky(Convert.ToInt32(dt.Select("VPrDatUzavreno is null").First()["ID"]), dt.Select("VPrDatUzavreno is null").First()["Cislo"].ToString(), typ, _user);
                            frmSoupiskaPolozky.ShowDialog();
                            textBoxCislo.Focus();
                            // The return skips the SelectAll below, so after a successful load the
                            // box is emptied rather than selected.
                            textBoxCislo.Text = string.Empty;
                            return;
                        }
                        else
                            MessageBox.Show("Záznam je už uzavřený!", "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    }
                    else
                        MessageBox.Show("Záznam nenalezen!", "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                }
                else
                    MessageBox.Show("Musíte zadat číslo záznamu nebo číslo palety!", "Upozornění", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

                // After any warning, the rejected text stays selected so the next entry replaces
                // it.
                textBoxCislo.Focus();
                textBoxCislo.SelectAll();
            }
            catch (Exception ex)
            {
                // Query and conversion errors show only their message; the input is left as it
                // was.
                MessageBox.Show(ex.Message, "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Disposes the designer container only when called from Dispose(), not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelHeader = new System.Windows.Forms.Label();
            this.buttonCreateNew = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.textBoxCislo = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonEnd = new System.Windows.Forms.Button();
            this.buttonLoad = new System.Windows.Forms.Button();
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
            this.labelHeader.Text = "Soupiska";
            this.labelHeader.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // buttonCreateNew
            // 
            this.buttonCreateNew.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.buttonCreateNew.Location = new System.Drawing.Point(3, 80);
            this.buttonCreateNew.Name = "buttonCreateNew";
            this.buttonCreateNew.Size = new System.Drawing.Size(77, 32);
            this.buttonCreateNew.TabIndex = 10;
            this.buttonCreateNew.Text = "Nová";
            this.buttonCreateNew.Click += new System.EventHandler(this.buttonCreateNew_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Controls.Add(this.textBoxCislo);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Location = new System.Drawing.Point(3, 29);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(232, 45);
            // 
            // textBoxCislo
            // 
            this.textBoxCislo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxCislo.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.textBoxCislo.Location = new System.Drawing.Point(63, 9);
            this.textBoxCislo.Name = "textBoxCislo";
            this.textBoxCislo.Size = new System.Drawing.Size(163, 26);
            this.textBoxCislo.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(55, 20);
            this.label1.Text = "Číslo";
            // 
            // buttonEnd
            // 
            this.buttonEnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.buttonEnd.Location = new System.Drawing.Point(3, 240);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.Size = new System.Drawing.Size(77, 32);
            this.buttonEnd.TabIndex = 13;
            this.buttonEnd.Text = "Konec";
            this.buttonEnd.Click += new System.EventHandler(this.buttonEnd_Click);
            // 
            // buttonLoad
            // 
            this.buttonLoad.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonLoad.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.buttonLoad.Location = new System.Drawing.Point(158, 240);
            this.buttonLoad.Name = "buttonLoad";
            this.buttonLoad.Size = new System.Drawing.Size(77, 32);
            this.buttonLoad.TabIndex = 12;
            this.buttonLoad.Text = "Načíst";
            this.buttonLoad.Click += new System.EventHandler(this.buttonLoad_Click);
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
            // FormSoupiska
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.buttonEnd);
            this.Controls.Add(this.buttonLoad);
            this.Controls.Add(this.buttonCreateNew);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.labelHeader);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "FormSoupiska";
            this.Text = "DopravaBaliky";
            this.Load += new System.EventHandler(this.FormSoupiska_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #endregion
    }
}
