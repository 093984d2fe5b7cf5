/*
 * Runs the program's real start-up and login against a freshly reset database, driving each dialog
 * through timed Ui steps and checking how settings, worker lookup and FormSoupiska's button text
 * turn out.
 */
using System.Data.SqlClient;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DopravaBaliky.Tests
{
    public class StartTests
    {
        static void RunMain()
        {
            typeof(FormSoupiska).Assembly.EntryPoint.Invoke(null, null);
        }

        [Fact]
        public void StartReadsSettingsAndOpensLoginOnlyWhileWorkersListExists()
        {
            // A start whose settings query fails reads the settings again at the next start.
            Db.Reset();
            Db.Query("DROP TABLE CYBEREL_Config.dbo.BalikySettings");
            // Nulls the static _configInfo field, so the settings cannot come from an earlier
            // start in this process.
            typeof(ConfigInfo).GetField("_configInfo", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // The failed settings query shows a message naming BalikySettings; answering it lets
            // the start finish.
            Ui.Drive(RunMain, Ui.Answer("BalikySettings"));
            // Restores the dropped table before the second start.
            Db.Reset();
            Ui.Drive(RunMain, Ui.Press<FormLogin>("buttonEnd"));
            Assert.Equal("ERP", ConfigInfo.GetInstance().Database);
            Assert.Equal("VPrStorno", ConfigInfo.GetInstance().GetSettingValue("StornoCol", ""));

            // With the Prac row gone from sVPUL, the start shows FormSoupiska with Konec instead
            // of FormLogin.
            Db.Query("DELETE sVPUL WHERE IDS = @IDS", new SqlParameter("@IDS", "Prac"));
            Ui.Drive(RunMain, Ui.Shows<FormSoupiska>("buttonEnd", "Konec"), Ui.Press<FormSoupiska>("buttonEnd"));
        }

        [Fact]
        public void LoginOpensShippingListsForAKnownWorkerOnly()
        {
            Db.Reset();
            // An empty code and the unknown code 999 each give a message; worker 102 opens
            // FormSoupiska, and logging out returns to FormLogin with a cleared code box.
            Ui.Drive(() => new FormLogin().ShowDialog(),
                Ui.Press<FormLogin>("buttonLogin", "textBoxLogin", ""), Ui.Answer("Musíte zadat kód pracovníka!"),
                Ui.Press<FormLogin>("buttonLogin", "textBoxLogin", "999"), Ui.Answer("Pracovník nenalezen!"),
                Ui.Press<FormLogin>("buttonLogin", "textBoxLogin", "102"),
                Ui.Shows<FormSoupiska>("statusLabel", "Přihlášen: 102"), Ui.Shows<FormSoupiska>("buttonEnd", "Odhlásit"), Ui.Press<FormSoupiska>("buttonEnd"),
                f => f is FormLogin && Ui.Find<TextBox>(f, "textBoxLogin").Text == "", Ui.Press<FormLogin>("buttonEnd"));
        }
    }
}
