/*
 * Drives the parcel list screens end to end under xUnit. Each test resets the database, opens
 * FormSoupiska as a modal dialog and feeds it a chain of steps that press buttons, answer message
 * boxes and check text boxes on the form type each step names, ending with buttonEnd. The
 * expectations lean on fixed test rows: list 5 is closed, pallet P100 belongs to list 2, parcel
 * 1003 is already on list 5 and 3001 is cancelled. Several tests then read VTbDopravaBal and
 * VTbDopravaBalpol directly to check what the screens stored.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DopravaBaliky.Tests
{
    public class SoupiskaTests
    {
        /// <summary>
        /// The user whose ConstId the tests expect in RefUser and RefUzavrel of the rows the
        /// screens write.
        /// </summary>
        static readonly UserObject User = new UserObject("101", 1, "Jan Dvořák");

        static void Run(params Func<Form, bool>[] steps)
        {
            Db.Reset();
            // buttonEnd is always appended as the last step, so every test ends by closing the
            // starting screen.
            Ui.Drive(() => new FormSoupiska(User).ShowDialog(), steps.Concat(new[] { Ui.Press<FormSoupiska>("buttonEnd") }).ToArray());
        }

        static Func<Form, bool> Open(string cislo)
        {
            return Ui.Press<FormSoupiska>("buttonLoad", "textBoxCislo", cislo);
        }

        static Func<Form, bool> Scan(string balik)
        {
            return Ui.Press<FormSoupiskaPolozky>("buttonLoad", "textBoxBalik", balik);
        }

        static Func<Form, bool> Status(string expected)
        {
            return Ui.Shows<FormSoupiskaPolozky>("textBoxStatus", expected);
        }

        static Func<Form, bool> Unlock(string button)
        {
            // Clicks checkBoxUnlock through its OnClick handler first, then presses the given
            // button on the list screen, as every close or back action in these tests needs.
            return Ui.Press<FormSoupiskaPolozky>(button, first: f => Ui.Raise(Ui.Find<CheckBox>(f, "checkBoxUnlock"), "OnClick", EventArgs.Empty));
        }

        /// <summary>Leaves the list screen with Escape once it shows the header.</summary>
        static Func<Form, bool> Leave(string header)
        {
            return f =>
            {
                // Returns false, without pressing Escape, while the header does not yet show the
                // expected text.
                if (!Ui.Shows<FormSoupiskaPolozky>("labelHeader", header)(f)) return false;
                Ui.Raise(f, "OnKeyDown", new KeyEventArgs(Keys.Escape));
                return true;
            };
        }

        static DataRow List(string cislo)
        {
            return Db.Query("SELECT * FROM VTbDopravaBal WHERE Cislo = @Cislo", new SqlParameter("@Cislo", cislo)).Rows[0];
        }

        [Fact]
        public void OpensOpenListsByNumberOrPalletOnly()
        {
            Run(Open(""), Ui.Answer("Musíte zadat číslo záznamu nebo číslo palety!"),
                Open("999"), Ui.Answer("Záznam nenalezen!"),
                Open("5"), Ui.Answer("Záznam je už uzavřený!"),
                Open("P100"), Leave("Soupiska č. 2"),
                Open("6"), Leave("Soupiska č. 6"),
                Open("4"), Leave("Soupiska č. 4"));
        }

        [Fact]
        public void ScansParcelsOntoTheListAndRemovesThem()
        {
            Run(Open("1"),
                Scan(""), Status("Číslo balíku je prázdné!"),
                Scan("9999"), Status("Balík nenalezen!"),
                Scan("1003"), Status("Balík byl již načten do soupisky č. 5!"),
                Scan("3001"), Status("Balík byl stornován!"),
                Scan("1001"), Status("Balík č. 1001\r\nbyl úspěšně načten."), Ui.Shows<FormSoupiskaPolozky>("textBoxInfo", "Načteno: 1"),
                Scan("1001"), Ui.Answer("Chcete ho odebrat?", "Yes"), Status("Balík č. 1001 byl odebrán ze soupisky."), Ui.Shows<FormSoupiskaPolozky>("textBoxInfo", "Načteno: 0"),
                Scan("1002"), Ui.Shows<FormSoupiskaPolozky>("textBoxInfo", "Načteno: 1"),
                f => Ui.Find<DataGrid>(f, "dataGridItems").Focus(),
                f => { Ui.Raise(f, "OnKeyDown", new KeyEventArgs(Keys.Enter)); return true; },
                Ui.Shows<FormSoupiskaPolozky>("textBoxInfo", "Načteno: 0"), Leave("Soupiska č. 1"));
        }

        [Fact]
        public void PrefixedNumberMustMeetItsTypesCondition()
        {
            Run(Open("3"),
                Scan("4001"), Status("Balík nenalezen!"),
                Scan("E1001"), Status("Balík nesplňuje podmínku pro typ EXPORT !"),
                Scan("E4001"), Status("Balík č. 4001\r\nbyl úspěšně načten."), Leave("Soupiska č. 3"));
            DataTable items = Db.Query("SELECT VPrCisloBal, RefUser FROM VTbDopravaBalpol WHERE RefAg = @ID", new SqlParameter("@ID", 3));
            // The item is stored under the number without its E prefix.
            Assert.Equal("4001", items.Rows.Cast<DataRow>().Single()["VPrCisloBal"]);
            Assert.Equal(User.ConstId, items.Rows[0]["RefUser"]);
        }

        [Fact]
        public void ClosesAListWithoutSignatureAndZrusitLeavesItOpen()
        {
            Run(Open("1"), Unlock("buttonClose"), Ui.Answer("Chcete soupisku opravdu uzavřít?", "Yes"),
                Open("1"), Ui.Answer("Záznam je už uzavřený!"),
                Open("3"), Unlock("buttonBack"), Ui.Answer("Chcete opravdu opustit", "Yes"),
                Open("3"), Leave("Soupiska č. 3"));
            Assert.Equal(User.ConstId, List("1")["RefUzavrel"]);
            Assert.Equal(DBNull.Value, List("3")["VPrDatUzavreno"]);
        }

        [Fact]
        public void NewListIsCreatedOpenedAndFoundAgain()
        {
            Func<Form, bool> create = Ui.Press<FormNewSoupiska>("buttonCreate", "textBoxPaleta", "", f =>
            {
                ComboBox typ = Ui.Find<ComboBox>(f, "comboBoxTyp");
                typ.SelectedItem = typ.Items.Cast<DataRowView>().First(r => (string)r["IDS"] == "STD");
            });
            Run(Ui.Press<FormSoupiska>("buttonCreateNew"),
                create, Ui.Answer("Musíte zadat číslo palety!"),
                Ui.Press<FormNewSoupiska>("buttonCreate", "textBoxPaleta", "P200"),
                Ui.Shows<FormSoupiskaPolozky>("labelHeader", "Soupiska č. 7"), Scan("1001"), Status("úspěšně načten"), Leave("Soupiska č. 7"),
                Open("P200"), Ui.Shows<FormSoupiskaPolozky>("textBoxInfo", "Načteno: 1"), Leave("Soupiska č. 7"));
            DataRow list = List("7");
            Assert.Equal("P200", list["VprPaleta"]);
            Assert.Equal(3, list["RefVPrTypBaliku"]);
            Assert.Equal(DBNull.Value, list["VPrDatUzavreno"]);
        }

        [Fact]
        public void SignatureTypeIsClosedWithTheSignatureImage()
        {
            Size panel = Size.Empty;
            Run(Open("P100"), Unlock("buttonClose"), Ui.Answer("Chcete soupisku opravdu uzavřít?", "Yes"),
                Ui.Press<FormSignature>("buttonSave"), Ui.Answer("Podpis je prázdný!"),
                f => List("2")["VPrDatUzavreno"] == DBNull.Value,
                Ui.Press<FormSignature>("buttonSave", first: f =>
                {
                    Panel signature = Ui.Find<Panel>(f, "panelSignature");
                    panel = signature.Size;
                    // A press and one move draw a stroke from (10,10) to (120,90), so the
                    // signature is no longer empty and can be saved.
                    Ui.Raise(signature, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0));
                    Ui.Raise(signature, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 120, 90, 0));
                }),
                Open("2"), Ui.Answer("Záznam je už uzavřený!"));
            using (Image podpis = Image.FromStream(new MemoryStream((byte[])List("2")["Podpis"])))
                Assert.Equal(panel, podpis.Size);
        }
    }
}
