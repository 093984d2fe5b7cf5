/*
 * Creates a new shipping list from a chosen parcel type and a pallet number, then opens
 * FormSoupiskaPolozky for it. On Load the type combo is filled with the 'TypBaliku' items joined
 * to their filter rows. create() checks both inputs and calls PROC_InsertVtbDopravaBal, which
 * reads back the new list's ID and number. It then builds a Typ from the selected row, shows the
 * items form modally and closes itself once that returns. The user may be null, in which case the
 * status shows the version and the procedure gets SQL NULL as user.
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
    public class FormNewSoupiska : Form
    {
        #region Fields

        private Label labelHeader;
        private Panel panel1;
        private ComboBox comboBoxTyp;
        private TextBox textBoxPaleta;
        private Label label1;
        private Label label2;
        private Button buttonBack;
        private Button buttonCreate;
        private Label statusLabel;
        private UserObject _user;

        #endregion

        #region Constructors

        public FormNewSoupiska(UserObject user)
        {
            InitializeComponent();

            _user = user;

            if (user != null)
                statusLabel.Text = "Přihlášen: " + _user.UserName;
            else
                statusLabel.Text = "v" + Assembly.GetExecutingAssembly().GetName().Version.ToString().Substring(0, 3);

            // KeyPreview is set, so Enter and Escape reach this handler whichever control has focus.
            KeyDown += FormNewSoupiska_KeyDown;
        }

        #endregion

        #region Methods

        private void FormNewSoupiska_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
                create();
            if (e.KeyCode == Keys.Escape)
                Close();
        }

        private void FormNewSoupiska_Load(object sender, EventArgs e)
        {
            FormsHelpers.SetFullScreen(this);
            try
            {
                // The parcel types with their filter row, joined as FormSoupiska joins them.
                comboBoxTyp.DisplayMember = "IDS";
                // DisplayMember is set before DataSource, so the combo shows IDS as soon as it is
                // bound. The LEFT JOIN keeps types that have no filter row, with NULL in its three
                // columns. COLLATE makes the cross-database comparison use a single
                // case-insensitive collation.
                comboBoxTyp.DataSource = SqlHelper.ExecuteQuery(@"SELECT sVPULpol.ID, sVPULpol.IDS, BalikyFilters.SQLWhere, BalikyFilters.Signature, BalikyFilters.SQLPackNumber
                                                        FROM sVPULpol WITH(NOLOCK)
                                                        INNER JOIN sVPUL WITH(NOLOCK) ON sVPULpol.RefAg = sVPUL.ID
                                                        LEFT JOIN CYBEREL_Config.dbo.BalikyFilters ON BalikyFilters.IDS collate Czech_CI_AS = sVPULpol.IDS
                                                        WHERE sVPUL.IDS = 'TypBaliku'");
                // Binding selects the first type. Clearing it forces a deliberate choice, which
                // create() enforces.
                comboBoxTyp.SelectedIndex = -1;
            }
            catch (Exception ex)
            {
                // On failure the combo stays empty and the form stays open, so create() then
                // refuses for lack of a type.
                MessageBox.Show(ex.Message, "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            textBoxPaleta.Focus();
        }

        private void buttonBack_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void buttonCreate_Click(object sender, EventArgs e)
        {
            create();
        }

        private void create()
        {
            try
            {
                // Items are DataRowViews of the bound table. The result is null when no type is
                // selected.
                DataRowView row = comboBoxTyp.SelectedItem as DataRowView;
                if (row == null)
                {
                    MessageBox.Show("Musíte vybrat typ soupisky!", "Upozornění", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    comboBoxTyp.Focus();
                    return;
                }
                // Only null or empty is rejected; a pallet number of spaces is passed on.
                if (string.IsNullOrEmpty(textBoxPaleta.Text))
                {
                    MessageBox.Show("Musíte zadat číslo palety!", "Upozornění", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    textBoxPaleta.Focus();
                    return;
                }

                // ADO.NET sends DBNull.Value as SQL NULL, whereas a parameter with a null Value is
                // not sent at all.
                object constID = System.DBNull.Value;
                if (_user != null)
                    constID = _user.ConstId;

                // The procedure returns the new list's ID through an OUTPUT parameter.
                DataTable dt = SqlHelper.ExecuteQuery(
                            "DECLARE @ID int\r\n" +
                            "EXEC PROC_InsertVtbDopravaBal @Paleta, @Typ, @User, @ID OUTPUT\r\n" +
                            "SELECT ID, Cislo FROM VTbDopravaBal WITH(NOLOCK) WHERE ID = @ID",
                            new SqlParameter("@Paleta", textBoxPaleta.Text),
                            new SqlParameter("@Typ", row["ID"]),
                            new SqlParameter("@User", constID));

                // No row comes back when @ID is left NULL, because WHERE ID = NULL matches
                // nothing.
                if (dt == null || dt.Rows.Count == 0)
                {
                    MessageBox.Show("Soupisku se nepodařilo vytvořit!", "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    return;
                }

                // Made as FormSoupiska makes it: a missing filter row reads as no signature and no
                // conditions.
                Typ typ = new Typ();
                // The type's ID must be an int column, or the cast throws into the catch below.
                typ.ID = (int)row["ID"];
                typ.IDS = row["IDS"].ToString();
                typ.SQLWhere = row["SQLWhere"].ToString();
                typ.Signature = row["Signature"] != DBNull.Value && Convert.ToBoolean(row["Signature"]);
                typ.SQLPackNumber = row["SQLPackNumber"].ToString();

                SoundHelper.Instance.PlayOK();
                // ID and Cislo come from the SELECT in the batch above. ShowDialog blocks, so
                // Close runs only after the items form returns, and the user then lands on
                // whichever form opened this one.
                FormSoupiskaPolozky frmSoupiskaPolozky = new FormSoupiskaPolozky((int)dt.Rows[0]["ID"], dt.Rows[0]["Cislo"].ToString(), typ, _user);
                frmSoupiskaPolozky.ShowDialog();
                Close();
            }
            catch (Exception ex)
            {
                // The form stays open with its inputs, so the user can retry.
                MessageBox.Show(ex.Message, "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The DropDownList style allows only bound types to be chosen, not typed text. KeyPreview
        /// is set here for the constructor's handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelHeader = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.comboBoxTyp = new System.Windows.Forms.ComboBox();
            this.textBoxPaleta = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonBack = new System.Windows.Forms.Button();
            this.buttonCreate = new System.Windows.Forms.Button();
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
            this.labelHeader.Text = "Nová soupiska";
            this.labelHeader.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Controls.Add(this.comboBoxTyp);
            this.panel1.Controls.Add(this.textBoxPaleta);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Location = new System.Drawing.Point(3, 29);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(232, 80);
            // 
            // comboBoxTyp
            // 
            this.comboBoxTyp.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxTyp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTyp.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.comboBoxTyp.Location = new System.Drawing.Point(80, 9);
            this.comboBoxTyp.Name = "comboBoxTyp";
            this.comboBoxTyp.Size = new System.Drawing.Size(146, 27);
            this.comboBoxTyp.TabIndex = 0;
            // 
            // textBoxPaleta
            // 
            this.textBoxPaleta.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxPaleta.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.textBoxPaleta.Location = new System.Drawing.Point(80, 44);
            this.textBoxPaleta.Name = "textBoxPaleta";
            this.textBoxPaleta.Size = new System.Drawing.Size(146, 26);
            this.textBoxPaleta.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(8, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(66, 20);
            this.label1.Text = "Typ";
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(8, 47);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(66, 20);
            this.label2.Text = "Paleta";
            // 
            // buttonBack
            // 
            this.buttonBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonBack.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.buttonBack.Location = new System.Drawing.Point(3, 240);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Size = new System.Drawing.Size(77, 32);
            this.buttonBack.TabIndex = 3;
            this.buttonBack.Text = "Zpět";
            this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
            // 
            // buttonCreate
            // 
            this.buttonCreate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCreate.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.buttonCreate.Location = new System.Drawing.Point(143, 240);
            this.buttonCreate.Name = "buttonCreate";
            this.buttonCreate.Size = new System.Drawing.Size(92, 32);
            this.buttonCreate.TabIndex = 2;
            this.buttonCreate.Text = "Vytvořit";
            this.buttonCreate.Click += new System.EventHandler(this.buttonCreate_Click);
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
            // FormNewSoupiska
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.buttonCreate);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.labelHeader);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "FormNewSoupiska";
            this.Text = "DopravaBaliky";
            this.Load += new System.EventHandler(this.FormNewSoupiska_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #endregion
    }
}
