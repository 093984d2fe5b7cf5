/*
 * One ID/Name/Value settings row, read from a DataRow or left as an ID -1 placeholder.
 */
using System.Data;

namespace DopravaBaliky
{
    public class DBConfigItem
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }

        public DBConfigItem(DataRow row)
        {
            this.ID = (int)row["ID"];
            // A NULL column becomes an empty string through DBNull.ToString.
            this.Name = row["Name"].ToString();
            this.Value = row["Value"].ToString();
        }


        //pro deserializaci
        public DBConfigItem()
        {
            ID = -1;
        }
    }
}
