/*
 * An empty class whose constructor does nothing and keeps no state.
 */
using System.Data.SqlClient;

namespace DopravaBaliky
{
    class Database
    {
        public Database()
        {
        }
    }
}
