/*
 * Holds the application's connection and settings configuration as a lazily built, cached shared
 * instance. GetInstance first deserializes the connection fields from CYBEREL.config beside the
 * executing assembly through Load. It then fills DBSettings from the BalikySettings table and
 * takes the working database name from the row whose Name equals DatabaseVariable. If any step
 * throws, the cache is cleared and the exception is rethrown. GetSettingValue looks up a setting
 * by name and converts its string value to the requested type, falling back to a default.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Globalization;
using System.Data.SqlClient;

namespace DopravaBaliky
{
    [Serializable]
    public class ConfigInfo
    {
        /// <summary>
        /// Cached instance shared by all callers; it stays null until GetInstance completes without
        /// an exception.
        /// </summary>
        private static ConfigInfo _configInfo;
        /// <summary>
        /// Filled from the database table, not from the file; XmlIgnore keeps it out of
        /// serialization.
        /// </summary>
        private List<DBConfigItem> _dbSettings;
        private string _server;
        private string _databaseVariable;
        private string _user;
        private string _password;
        private bool _winCEEmbedded;

        [XmlIgnore]
        public List<DBConfigItem> DBSettings
        {
            get
            {
                return this._dbSettings;
            }
            set
            {
                this._dbSettings = value;
            }
        }

        public string Server
        {
            get
            {
                return _server;
            }
            set
            {
                _server = value;
            }
        }

        public string DatabaseVariable
        {
            get
            {
                return _databaseVariable;
            }
            set
            {
                _databaseVariable = value;
            }
        }

        public string User
        {
            get
            {
                return _user;
            }
            set
            {
                _user = value;
            }
        }

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
            }
        }

        public bool WinCEEmbedded
        {
            get
            {
                return _winCEEmbedded;
            }
            set
            {
                _winCEEmbedded = value;
            }
        }

        /// <summary>
        /// Serialized like the other public properties, but GetInstance overwrites it right after
        /// Load, so a value stored in the file has no effect through GetInstance.
        /// </summary>
        public string Database { get; set; }

        /// <summary>
        /// Database stays null here; only GetInstance assigns it.
        /// </summary>
        public ConfigInfo(string server, string configDatabase, string user, string password)
        {
            this._server = server;
            this._databaseVariable = configDatabase;
            this._user = user;
            this._password = password;
            this._dbSettings = new List<DBConfigItem>();
        }

        //pro deserializaci
        public ConfigInfo()
        {
            // XmlSerializer calls this constructor, so elements absent from the file leave empty
            // strings rather than null.
            this._server = String.Empty;
            this._databaseVariable = String.Empty;
            this._user = String.Empty;
            this._password = String.Empty;
            this._dbSettings = new List<DBConfigItem>();
        }

        private static ConfigInfo Load()
        {
            string filePath = Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase),
                "CYBEREL.config");
            // CodeBase is a URI-style path, so the "file:\" prefix ("file:" under Mono) is stripped
            // to leave a plain file path FileStream can open.
            filePath = filePath.Replace(@"file:\", "").Replace("file:", "");
            XmlSerializer ser = new XmlSerializer(typeof(ConfigInfo));
            // FileMode.Open throws if the file is missing; the exception escapes Load and
            // GetInstance rethrows it.
            using (Stream reader = new FileStream(filePath, FileMode.Open))
                return (ConfigInfo)ser.Deserialize(reader);
        }
    
        public static ConfigInfo GetInstance()
        {
            if (_configInfo == null)
            {
                // Set before the settings query, as SqlHelper.Connect reads it for the connection;
                // cleared again when the query fails, so the next call reads the file and table anew.
                try
                {
                    //inic config info
                    _configInfo = Load();
                    // Default used when no settings row matches DatabaseVariable.
                    _configInfo.Database = "CYBEREL_Config";

                    // The leading item (ID -1, null Name and Value) is a separate object, and
                    // DBConfigItem defines no equality, so Union keeps every row from the table.
                    _configInfo.DBSettings = new[] { new DBConfigItem() }
                    .Union(SqlHelper.ExecuteQuery(@"SELECT ID, Name, Value
                                                                                            FROM CYBEREL_Config.dbo.BalikySettings").AsEnumerable().Select(x => new DBConfigItem(x)))
                    .ToList();
                    // For example, with DatabaseVariable "DB" and a row with Name "DB" and Value
                    // "Sklad", Database becomes "Sklad"; when names repeat, the first match wins.
                    if (_configInfo.DBSettings.Any(p => p.Name == _configInfo.DatabaseVariable))
                    { 
                        _configInfo.Database = _configInfo.DBSettings.First(p => p.Name == _configInfo.DatabaseVariable).Value;
                    }
                }
                catch
                {
                    _configInfo = null;
                    throw;
                }
               
            }
            return _configInfo;
        }

        /// <summary>
        /// Takes the first setting whose Name matches and converts its string with the invariant
        /// culture, so "1.5" becomes 1.5 as a double on any locale. Text that does not convert
        /// throws instead of returning the default, which is used only when DBSettings is null or
        /// no name matches.
        /// </summary>
        public T GetSettingValue<T>(string name, T defaultValue) where T : IConvertible
        {
            if (this.DBSettings != null && this.DBSettings.Exists(p => p.Name == name))
            {
                return (T)Convert.ChangeType(this.DBSettings.First(p => p.Name == name).Value, typeof(T), CultureInfo.InvariantCulture);
            }
            return defaultValue;
        }
    }
}
