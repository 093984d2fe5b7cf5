/*
 * Captures a handwritten signature on a panel and closes list pID with it. A mouse press starts a
 * stroke, and moves with the left button held extend it and repaint. Paint and save both draw
 * through drawStrokes, so the saved image matches the screen. Save renders the strokes on a white
 * bitmap the size of the panel and encodes it as PNG. It passes the bytes with the list ID and
 * user to PROC_CloseVtbDopravaBal, then closes. Clear empties the strokes, and Back closes without
 * saving.
 */
#region

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

#endregion

namespace DopravaBaliky
{
    public class FormSignature : Form
    {
        #region Fields

        private Label labelHeader;
        private Panel panelSignature;
        private Button buttonBack;
        private Button buttonClear;
        private Button buttonSave;
        private Label statusLabel;
        private UserObject _user;
        /// <summary>
        /// ID of the shipping list that the signature closes.
        /// </summary>
        private int pID;
        /// <summary>
        /// The stylus strokes, kept so that the panel can repaint them and they can be saved.
        /// </summary>
        private List<List<Point>> _strokes = new List<List<Point>>();

        #endregion

        #region Constructors

        /// <summary>
        /// ID selects the list to close; user may be null.
        /// </summary>
        public FormSignature(int ID, UserObject user)
        {
            InitializeComponent();

            pID = ID;
            _user = user;
            if (user != null)
                statusLabel.Text = "Přihlášen: " + _user.UserName;
            else
                statusLabel.Text = "v" + Assembly.GetExecutingAssembly().GetName().Version.ToString().Substring(0, 3);
        }

        #endregion

        #region Methods

        private void FormSignature_Load(object sender, EventArgs e)
        {
            FormsHelpers.SetFullScreen(this);
        }

        private void panelSignature_MouseDown(object sender, MouseEventArgs e)
        {
            // Any button press starts a new stroke, but only left-button moves extend it. A tap
            // leaves a one-point stroke that is never drawn.
            _strokes.Add(new List<Point> { e.Location });
        }

        private void panelSignature_MouseMove(object sender, MouseEventArgs e)
        {
            // The Count check keeps the index below from becoming -1 when no stroke has been
            // started.
            if (e.Button != MouseButtons.Left || _strokes.Count == 0)
                return;
            _strokes[_strokes.Count - 1].Add(e.Location);
            // Invalidate only queues a repaint, and the strokes are drawn in Paint. A panel that
            // was covered therefore redraws them too.
            panelSignature.Invalidate();
        }

        private void panelSignature_Paint(object sender, PaintEventArgs e)
        {
            drawStrokes(e.Graphics);
        }

        private void drawStrokes(Graphics g)
        {
            // DrawLines throws for fewer than two points, which is why one-point strokes are
            // filtered out.
            using (Pen pen = new Pen(Color.Black, 2))
                foreach (List<Point> stroke in _strokes.Where(s => s.Count > 1))
                    g.DrawLines(pen, stroke.ToArray());
        }

        private void buttonClear_Click(object sender, EventArgs e)
        {
            _strokes.Clear();
            panelSignature.Invalidate();
        }

        private void buttonBack_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            // Uses the same two-point rule as drawing, so a signature made only of taps counts as
            // empty.
            if (!_strokes.Any(s => s.Count > 1))
            {
                MessageBox.Show("Podpis je prázdný!", "Upozornění", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return;
            }

            try
            {
                byte[] podpis;
                // The panel is anchored on all sides, so the image takes the panel's size at the
                // moment of saving. Points outside it are clipped.
                using (Bitmap bitmap = new Bitmap(panelSignature.Width, panelSignature.Height))
                using (MemoryStream stream = new MemoryStream())
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        // A new Bitmap starts transparent, so it is filled white to match the
                        // panel's background.
                        g.Clear(Color.White);
                        drawStrokes(g);
                    }
                    bitmap.Save(stream, ImageFormat.Png);
                    // The bytes are copied out before the stream is disposed.
                    podpis = stream.ToArray();
                }

                object constID = System.DBNull.Value;
                if (_user != null)
                    constID = _user.ConstId;

                // The query result is not used. Close is reached only if no exception is thrown;
                // otherwise the strokes stay, so the user can save again.
                SqlHelper.ExecuteQuery("EXEC PROC_CloseVtbDopravaBal @ID, @User, @Podpis", new SqlParameter("@ID", pID), new SqlParameter("@User", constID), new SqlParameter("@Podpis", podpis));
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Save is first in the tab order. KeyPreview is not set and no key handler is attached, so
        /// there are no keyboard shortcuts here.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelHeader = new System.Windows.Forms.Label();
            this.panelSignature = new System.Windows.Forms.Panel();
            this.buttonBack = new System.Windows.Forms.Button();
            this.buttonClear = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.statusLabel = new System.Windows.Forms.Label();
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
            this.labelHeader.Text = "Podpis";
            this.labelHeader.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // panelSignature
            // 
            this.panelSignature.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelSignature.BackColor = System.Drawing.Color.White;
            this.panelSignature.Location = new System.Drawing.Point(0, 28);
            this.panelSignature.Name = "panelSignature";
            this.panelSignature.Size = new System.Drawing.Size(238, 207);
            this.panelSignature.Paint += new System.Windows.Forms.PaintEventHandler(this.panelSignature_Paint);
            this.panelSignature.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelSignature_MouseDown);
            this.panelSignature.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelSignature_MouseMove);
            // 
            // buttonBack
            // 
            this.buttonBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonBack.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.buttonBack.Location = new System.Drawing.Point(3, 240);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Size = new System.Drawing.Size(70, 32);
            this.buttonBack.TabIndex = 2;
            this.buttonBack.Text = "Zpět";
            this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
            // 
            // buttonClear
            // 
            this.buttonClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonClear.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.buttonClear.Location = new System.Drawing.Point(78, 240);
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.Size = new System.Drawing.Size(75, 32);
            this.buttonClear.TabIndex = 1;
            this.buttonClear.Text = "Smazat";
            this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
            // 
            // buttonSave
            // 
            this.buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSave.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.buttonSave.Location = new System.Drawing.Point(158, 240);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(77, 32);
            this.buttonSave.TabIndex = 0;
            this.buttonSave.Text = "Uložit";
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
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
            // FormSignature
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.buttonClear);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.panelSignature);
            this.Controls.Add(this.labelHeader);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FormSignature";
            this.Text = "DopravaBaliky";
            this.Load += new System.EventHandler(this.FormSignature_Load);
            this.ResumeLayout(false);
        }

        #endregion

        #endregion
    }
}
