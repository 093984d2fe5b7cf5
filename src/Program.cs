/*
 * Hides the taskbar and checks whether sVPUL has a row with IDS 'Prac'. If it does, it runs the
 * login form; otherwise it runs FormSoupiska with null. Errors are shown in a message box, and the
 * finally block always releases SqlHelper and restores the taskbar.
 */
using System;
using System.Windows.Forms;

namespace DopravaBaliky
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            try
            {
                FormsHelpers.HideTaskBar();
                var terminalBalicky = SqlHelper.ExecuteQuery("SELECT 1 FROM sVPUL WITH(NOLOCK)WHERE sVPUL.IDS = 'Prac'", null);

                // A null result, no rows or a DBNull first cell all choose FormSoupiska.
                if (terminalBalicky != null &&
                    terminalBalicky.Rows.Count != 0 && terminalBalicky.Rows[0][0] != DBNull.Value)
                {
                    Application.Run(new FormLogin());
                }
                else
                {
                   Application.Run(new FormSoupiska(null));
                
                }


             
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);

            }
            finally
            {
                SqlHelper.Dispose();
                FormsHelpers.ShowTaskBar();
            }            
        }
    }
}
