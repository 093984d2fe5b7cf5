/*
 * Lets a user scan or type package numbers into one packing list (pID), checks each against the
 * database, records it, and can close the list. insert() looks the package up and may check it
 * against the list type's SQL condition. It then rejects duplicates and cancelled packages, calls
 * the insert procedure and reloads the grid through loadDataToGridView(). Enter in the grid
 * deletes the selected row, and Escape or Back leaves through end(). Feedback goes through error,
 * ok and storno, which set the status text and play a sound; error and storno also start the red
 * panel blink, which the next insert stops.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;
using System.Drawing;
using System.Reflection;

namespace DopravaBaliky
{
    public partial class FormSoupiskaPolozky : Form
    {
        /// <summary>
        /// Ticks every 500 ms while a failure is shown, and each tick flips the panel colour, so
        /// one red-and-grey cycle takes a second.
        /// </summary>
        Timer _timer = new Timer();
        /// <summary>
        /// Rows of the list as last loaded; the Enter handler checks the grid's current row against
        /// this table's view count.
        /// </summary>
        DataTable pItems;
        int pID;
        string pCislo;
        /// <summary>
        /// Optional list type: when set, SQLPackNumber replaces the default lookup condition,
        /// SQLWhere adds a second check, and Signature sends closing through the signature form.
        /// </summary>
        Typ pTyp;
        /// <summary>
        /// Null when no one is logged in; inserts and closing then pass DBNull as the user.
        /// </summary>
        private UserObject _user = null;

        public FormSoupiskaPolozky(int ID, string cislo, Typ typ, UserObject user)
        {
            InitializeComponent();

            _user = user;
            if (user != null)
                statusLabel.Text = "Přihlášen: " + _user.UserName;
            else
                statusLabel.Text = "v" + Assembly.GetExecutingAssembly().GetName().Version.ToString().Substring(0, 3); 

            pID = ID;
            pCislo = cislo;
            pTyp = typ;

            labelHeader.Text = "Soupiska č. " + cislo;

            this.KeyDown += new KeyEventHandler(FormSoupiskaPolozky_KeyDown);
            _timer.Interval = 500;
            _timer.Enabled = false;
            _timer.Tick += new EventHandler(_timer_Tick);

            // Back and Close start disabled; checkBoxUnlock_CheckStateChanged turns both on or off
            // together.
            buttonClose.Enabled = false;
            buttonBack.Enabled = false;
            checkBoxUnlock.Checked = false;
        }
        
        void FormSoupiskaPolozky_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Enter in the package box submits it; the designer sets KeyPreview, so the form
                // sees the key before the focused control does.
                if (textBoxBalik.Focused) insert();                
                else if (dataGridItems.Focused && dataGridItems.CurrentRowIndex >= 0 && dataGridItems.CurrentRowIndex < pItems.DefaultView.Count)
                {
                    // The currency manager's Current is the selected row through the grid's
                    // binding, and its ID is the VTbDopravaBalpol row to delete.
                    CurrencyManager cm = (CurrencyManager)dataGridItems.BindingContext[dataGridItems.DataSource];
                    delete((int)((DataRowView)cm.Current).Row["ID"]);
                    loadDataToGridView();
                }
            }
            else if (e.KeyCode == Keys.Escape) end();
        }
        private void insert()
        {
            //schovani chybove zpravy
            try
            {
                DateTime startTime = DateTime.Now;
                // Clears any blink left from a previous failed scan before this one is judged.
                StopPanelBlink();

                if (!string.IsNullOrEmpty(textBoxBalik.Text))
                {
                    // Optional VTbPPLPack column that marks a cancelled package; when empty, the
                    // column is neither selected nor checked.
                    string stornoCol = ConfigInfo.GetInstance().GetSettingValue<string>("StornoCol", string.Empty);

                    string query = "SELECT VTbPPLPackpol.ID as packID, VtbPPlPackpol.VprPackNumber" +
                                    (string.IsNullOrEmpty(stornoCol) ? string.Empty : ", VtbPPLPack." + stornoCol) +
                                    " FROM VTbPPLPackpol WITH(NOLOCK) INNER JOIN VTbPPLPack WITH(NOLOCK) ON VTbPPLPack.ID = VTbPPLPackpol.RefAg " +
                                    "WHERE ";

                    // A type-specific condition replaces the default match on package number;
                    // @Cislo is still passed, so that condition can use the typed text.
                    if (pTyp != null && !string.IsNullOrEmpty(pTyp.SQLPackNumber))
                        query += pTyp.SQLPackNumber;
                    else
                        query += "VTbPPLPackpol.VPrPackNumber = @Cislo";

                    DataTable dt = SqlHelper.ExecuteQuery(query, new SqlParameter("@Cislo", textBoxBalik.Text));
                    
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        if (pTyp != null && !string.IsNullOrEmpty(pTyp.SQLPackNumber)) //pokud se zadava cislo s prefixem, pak od sebe nejsou balíkyod sebe, potřeba check
                        {
                            // Only the first matching row is used from here on; its packID must
                            // also satisfy the type's SQLWhere.
                            DataTable dtTyp = SqlHelper.ExecuteQuery("SELECT 1 FROM VTbPPLPackpol WITH(NOLOCK) INNER JOIN VTbPPLPack WITH(NOLOCK) ON VTbPPLPack.ID = VTbPPLPackpol.RefAg WHERE VTbPPLPackpol.ID = @ID AND " + pTyp.SQLWhere, new SqlParameter("@ID", dt.Rows[0]["packID"]));

                            if (dtTyp == null || dtTyp.Rows.Count == 0)
                            {
                                error("Balík nesplňuje podmínku pro typ " + pTyp.IDS + " !");
                                textBoxBalik.Focus();
                                textBoxBalik.SelectAll();
                                return;
                            }
                        }

                        // Looks in all lists, this one and others, for a line already pointing at
                        // this package through VprRefBal.
                        DataTable dt1 = SqlHelper.ExecuteQuery("SELECT VTbDopravaBal.Cislo, VTbDopravaBal.ID, VTbDopravaBalpol.ID as polID FROM VTbDopravaBalpol WITH(NOLOCK) INNER JOIN VtbDopravaBal  WITH(NOLOCK) ON VtbDopravaBal.ID = VTbDopravaBalpol.RefAg WHERE VprRefBal = @ID", new SqlParameter("@ID", dt.Rows[0]["packID"]));
                        // Duplicates are checked before the cancellation flag, so a cancelled
                        // package that was already loaded reports the duplicate instead.
                        if (dt1 != null && dt1.Rows.Count > 0)    
                        {
                            error("Balík byl již načten do soupisky č. " + dt1.Rows[0]["Cislo"].ToString() + "!");
                            // When the duplicate is in this same list the user may remove it;
                            // otherwise the scan is only rejected.
                            if ((int)dt1.Rows[0]["ID"] == pID)
                            {
                                if (MessageBox.Show("Balík už byl načten do této soupisky! Chcete ho odebrat?", "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                                {
                                    delete((int)dt1.Rows[0]["polID"]);
                                    loadDataToGridView();
                                    ok("Balík č. " + dt.Rows[0]["VprPackNumber"].ToString() + " byl odebrán ze soupisky.");
                                    textBoxBalik.Focus();
                                    textBoxBalik.Text = string.Empty;
                                    return;
                                }
                                else
                                {
                                    textBoxBalik.Focus();
                                    textBoxBalik.SelectAll();
                                }
                            }
                            textBoxBalik.Focus();
                            textBoxBalik.SelectAll();
                            return;
                        }
                        else if (!string.IsNullOrEmpty(stornoCol) && Convert.ToBoolean(dt.Rows[0][stornoCol])) //kontrola storna balíku
                        {
                            storno("Balík byl stornován!");
                            textBoxBalik.Focus();
                            textBoxBalik.SelectAll();
                            return;
                        }

                        //nacteni balíku do soupisky
                        object constID = System.DBNull.Value;
                        // ConstId of the logged-in user, or DBNull so the procedure receives SQL
                        // NULL.
                        if (_user != null)
                            constID = _user.ConstId;


                        // The procedure returns the new row ID through an output parameter,
                        // selected back as a one-row table; any returned row counts as success,
                        // whatever its value.
                        DataTable dt2 = SqlHelper.ExecuteQuery(
                                    "DECLARE @ID int\r\n" +
                                    "                                                                     EXEC PROC_InsertVtbDopravaBalpol @RefAg, @PackID, @User, @ID OUTPUT\r\n" +
                                    "                                                                     SELECT @ID"
                                    , 
                                    new SqlParameter("@RefAg", pID),
                                    new SqlParameter("@PackID", dt.Rows[0]["packID"]),
                                    new SqlParameter("@User", constID)
                        );
                        
                        DateTime stopTime = DateTime.Now;

                        if (dt2 != null && dt2.Rows.Count > 0)
                        {
                            // With Debug on, the message gets start and stop times in 12-hour
                            // form, e.g. "Start: 02:15:07.123".
                            ok((ConfigInfo.GetInstance().GetSettingValue<bool>("Debug", false) ? "Start: " + startTime.ToString("hh:mm:ss.fff") + "\r\n" + "Stop: " + stopTime.ToString("hh:mm:ss.fff") + "\r\n" : string.Empty) + "Balík č. " + dt.Rows[0]["VprPackNumber"] + "\r\nbyl úspěšně načten.");

                            textBoxBalik.Text = string.Empty;
                            textBoxBalik.Focus();
                        }
                        else
                        {
                            error("Balík se nepodařilo vložit do soupisky!");
                            return;
                        }

                        loadDataToGridView();
                    }
                    else
                    {
                        error("Balík nenalezen!");
                        textBoxBalik.Focus();
                        textBoxBalik.SelectAll();
                        return;
                    }
                }
                else
                {
                    error("Číslo balíku je prázdné!");
                    textBoxBalik.Focus();
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a database error rethrown by SqlHelper, ends as a red
                // status with its message.
                error(ex.Message);
                textBoxBalik.Focus();
                textBoxBalik.SelectAll();
            }
        }
        private void delete(int ID)
        {
            // Removes one line of the list by its VTbDopravaBalpol ID; callers reload the grid
            // afterwards.
            SqlHelper.ExecuteQuery("DELETE VtbDopravaBalpol WHERE ID = @ID", new SqlParameter("@ID", ID));
        }

        void _timer_Tick(object sender, EventArgs e)
        {
            // After StopPanelBlink the panel is Control, so the first tick turns it red.
            panel1.BackColor = panel1.BackColor == SystemColors.Control ? Color.Red : SystemColors.Control;
        }

        private void StartPanelBlink()
        {
            _timer.Enabled = true;
        }

        public void StopPanelBlink()
        {
            _timer.Enabled = false;
            panel1.BackColor = SystemColors.Control;
        }

        private void end()
        {
            // Every way out of the list comes here; the blink timer would tick on after Close.
            _timer.Dispose();
            this.Close();
        }

        private void buttonLoad_Click(object sender, EventArgs e)
        {
            insert();
        }

        private void buttonBack_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Chcete opravdu opustit načítání balíků do soupisky?", "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                end();
        }

        private void FormSoupiskaPolozky_Load(object sender, EventArgs e)
        {
            FormsHelpers.SetFullScreen(this);
            textBoxBalik.Focus();
            loadDataToGridView();
        }

        private void loadDataToGridView()
        {
            try
            {
                // Reloads the whole list each time; with no rows the grid is unbound and the count
                // shows 0.
                pItems = SqlHelper.ExecuteQuery("SELECT VTbDopravaBalpol.ID, VTbDopravaBalpol.VPrCisloBal, ISNULL(VPrFirma, VPrJmeno) as VprFirma FROM VTbDopravaBalpol WHERE RefAg = @ID", new SqlParameter("@ID", pID));

                if (pItems == null || pItems.Rows.Count < 1)
                {
                    dataGridItems.DataSource = null;
                    textBoxInfo.Text = "Načteno: 0";
                    return;
                }

                dataGridItems.DataSource = pItems;

                DataGridTableStyle ts1 = new DataGridTableStyle();
                // A DataGrid applies a table style only when its MappingName equals the bound
                // table's name.
                ts1.MappingName = pItems.TableName;

                DataGridTextBoxColumn col = new DataGridTextBoxColumn();
                // ID stays in the bound data so the Enter handler can read it, but it gets width
                // -1 rather than a share of the grid.
                col.Width = -1;
                col.MappingName = "ID";
                col.HeaderText = "ID";
                ts1.GridColumnStyles.Add(col);

                col = new DataGridTextBoxColumn();
                // The two shown columns split the grid width less 25 pixels; at the designed 226
                // pixels each gets (226-25)/2 = 100.
                col.Width = (dataGridItems.Width - 25) / 2;
                col.MappingName = "VPrCisloBal";
                col.HeaderText = "Číslo";
                ts1.GridColumnStyles.Add(col);


                col = new DataGridTextBoxColumn();
                col.Width = (dataGridItems.Width - 25) / 2;
                col.MappingName = "VPrFirma";
                col.HeaderText = "Firma";
                ts1.GridColumnStyles.Add(col);

                // Old styles are cleared first so repeated reloads do not stack styles for the
                // same table.
                dataGridItems.TableStyles.Clear();
                dataGridItems.TableStyles.Add(ts1);

                textBoxInfo.Text = "Načteno: " + pItems.Rows.Count;
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message, "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
        }

        private void error(string error)
        {
            // Failure feedback blinks the panel and plays the first error sound; storno differs
            // only in its sound, while ok is green and starts no blink.
            StartPanelBlink();
            textBoxStatus.Text = error;
            textBoxStatus.ForeColor = Color.Red;
            SoundHelper.Instance.PlayError();
        }

        private void ok(string info)
        {
            textBoxStatus.Text = info;
            textBoxStatus.ForeColor = Color.Green;
            SoundHelper.Instance.PlayOK();
        }

        private void storno(string error)
        {
            StartPanelBlink();
            textBoxStatus.Text = error;
            textBoxStatus.ForeColor = Color.Red;
            SoundHelper.Instance.PlayStorno();
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            try
            {
                if (MessageBox.Show("Chcete soupisku opravdu uzavřít?", "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    // With a signing type, FormSignature handles the list and the form ends
                    // whatever that dialog returns; otherwise the close procedure runs directly
                    // with the user or DBNull.
                    if (pTyp != null && pTyp.Signature) //pokud typ to vyzaduje, proved podpis
                    {
                        FormSignature frmSignature = new FormSignature(pID, _user);
                        frmSignature.ShowDialog();
                        end();
                    }
                    else
                    {
                        object constID = System.DBNull.Value;
                        if (_user != null)
                            constID = _user.ConstId;

                        SqlHelper.ExecuteQuery("EXEC PROC_CloseVtbDopravaBal @ID, @User, null", new SqlParameter("@ID", pID), new SqlParameter("@User", constID));
                        end();
                    }
                }
            }
            catch (Exception ex)
            {
                error(ex.Message);
            }
        }

        private void checkBoxUnlock_CheckStateChanged(object sender, EventArgs e)
        {
            if (checkBoxUnlock.Checked)
            {
                buttonBack.Enabled = true;
                buttonClose.Enabled = true;
            }
            else
            {
                buttonBack.Enabled = false;
                buttonClose.Enabled = false;
            }
        }
    }
}
