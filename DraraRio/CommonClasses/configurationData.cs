using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using Mono.Data.Sqlite;

namespace CommonClasses
{
    /// <summary>
    /// Holds the application's settings, read from the Configuration table of the SQLite file
    /// beside the program, and runs the SQL the screens and the PMS data reads give.
    /// </summary>
    public class configurationData
    {
        public static string AppName = "Quametec Payments";
        public static string PMSName = "PMS";
        public static string CustID = "";
        public static string SphereAccount = "";
        public static string SphereAggregatorID = "";
        public static string QuametecControllerID = "";
        public static string QuametecControllerPW = "";
        public static string PO3UserName = "";
        public static string MasterCustomerID = "";
        public static string SecreteKey = "";
        public static string UserEmail = "";
        public static string UserPass = "";
        public static string UserFName = "";
        public static string UserLName = "";
        public static string UserPhone = "";
        public static string PMSUserID = "";
        public static string PMSUserName = "";
        public static bool isMultiPracticeMode = false;
        public static bool isQAMode = false;

        /// <summary>
        /// When set, replaces the scheme, host and port of every vendor URL, and gives the SMTP host.
        /// </summary>
        public static string VendorBaseUrl = "";

        /// <summary>
        /// Path of the writeback utility's CommandLineRunner exe; a relative path is taken from the
        /// program's folder.
        /// </summary>
        public static string WritebackUtilityPath = "";

        /// <summary>
        /// The practices this install works for (IsSelected in the Practice table).
        /// </summary>
        public static List<PracticeModel> SelectedPractice = new List<PracticeModel>();

        /// <summary>
        /// The SQLite file that holds the configuration and the PMS extract.
        /// </summary>
        public static string DatabasePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QuametecPayments.db");

        public enum PaymentType
        {
            CreditCardSwipe,
            CreditCardLocal,
            SavedCard,
            ACH,
            Mobile
        }

        private static readonly string[] AppTables = new string[]
        {
            "create table if not exists Configuration(Key text primary key, Value text)",
            "create table if not exists RefundDetails(TransID text, RefundValue real)",
            "create table if not exists Practice(PracticeID text primary key, PracticeName text, Address1 text, Address2 text, City text, State text, Zip text, IsSelected integer default 1)",
            "create table if not exists Provider(ProviderID text primary key, ProviderName text)",
            "create table if not exists AdjustmentType(AdjustmentTypeID text primary key, AdjustmentTypeName text)",
            "create table if not exists PaymentType(PaymentTypeID text primary key, PaymentTypeDescription text)",
            "create table if not exists PMSUser(PMSUserID text primary key, PMSUserName text)",
            "create table if not exists Guarantor(GuarID text primary key, FirstName text, LastName text, Email text, Phone text)",
            "create table if not exists Patient(PatID text primary key, GuarID text, PracticeID text, ProviderID text, FirstName text, LastName text, BirthDate text, Zip text)",
            "create table if not exists Appointment(ApptID integer primary key, PatID text, ProviderID text, ApptStartTime text, ApptLength integer)"
        };

        private SqliteConnection OpenConnection()
        {
            SqliteConnection connection = new SqliteConnection("Data Source=" + DatabasePath + ";Version=3;");
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Creates every table the app uses that is not there yet.
        /// </summary>
        public void CheckAppTables()
        {
            foreach (string sql in AppTables)
            {
                ExecuteSQL(sql, false);
            }
        }

        /// <summary>
        /// Loads the statics from the Configuration table: each key sets the static of the same name.
        /// Keys without a static are ignored, and statics without a key keep their value.
        /// </summary>
        public void SetConfigurationVariables()
        {
            foreach (DataRow row in GetTableSQL("select Key, Value from Configuration").Rows)
            {
                FieldInfo field = typeof(configurationData).GetField(row["Key"].ToString(), BindingFlags.Public | BindingFlags.Static);
                if (field != null && (field.FieldType == typeof(string) || field.FieldType == typeof(bool)))
                {
                    string value = row["Value"].ToString();
                    field.SetValue(null, field.FieldType == typeof(bool) ? (object)(value == "1" || value.ToLower() == "true") : value);
                }
            }
            SelectedPractice = new ETLManager.ETLManagement().GetAllPractices(true);
        }

        /// <summary>
        /// Writes one configuration value, adding the key when it is new.
        /// </summary>
        public void UpdateConfiguration(string Key, string Value)
        {
            using (SqliteConnection connection = OpenConnection())
            using (SqliteCommand command = new SqliteCommand("insert or replace into Configuration(Key, Value) values(@key, @value)", connection))
            {
                command.Parameters.AddWithValue("@key", Key);
                command.Parameters.AddWithValue("@value", Value);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Binds parameters given as name, value pairs to a new command on the connection.
        /// </summary>
        private static SqliteCommand CreateCommand(SqliteConnection connection, string sql, object[] parameters)
        {
            SqliteCommand command = new SqliteCommand(sql, connection);
            for (int i = 0; i + 1 < parameters.Length; i += 2)
            {
                command.Parameters.AddWithValue(parameters[i].ToString(), parameters[i + 1]);
            }
            return command;
        }

        /// <summary>
        /// Runs a statement and returns the number of rows it changed; parameters are given as name,
        /// value pairs. Errors are logged and give -1, unless throwError asks for them to reach the
        /// caller.
        /// </summary>
        public int ExecuteSQL(string sql, bool throwError, params object[] parameters)
        {
            try
            {
                using (SqliteConnection connection = OpenConnection())
                using (SqliteCommand command = CreateCommand(connection, sql, parameters))
                {
                    return command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                FileLogger.AppendLog("Error", "configurationData:ExecuteSQL", ex.Message);
                if (throwError)
                {
                    throw;
                }
                return -1;
            }
        }

        /// <summary>
        /// Runs a query and returns its rows; parameters are given as name, value pairs.
        /// </summary>
        public DataTable GetTableSQL(string sql, params object[] parameters)
        {
            DataTable table = new DataTable();
            using (SqliteConnection connection = OpenConnection())
            using (SqliteCommand command = CreateCommand(connection, sql, parameters))
            {
                using (SqliteDataAdapter adapter = new SqliteDataAdapter(command))
                {
                    adapter.Fill(table);
                }
            }
            return table;
        }

        /// <summary>
        /// The practice ID the vendor knows a patient's practice by: the practice itself in
        /// multi-practice mode, otherwise the customer ID.
        /// </summary>
        public static string GetPracticeIDForPatient(string PracticeID)
        {
            return isMultiPracticeMode ? PracticeID : CustID;
        }

        /// <summary>
        /// The value that marks a patient's transactions and saved cards at the gateway (ticket and
        /// custom field 5): patient, guarantor and vendor practice ID joined by '-'.
        /// </summary>
        public static string GetCustomFieldPatID(string PatID, string GuarID, string PracticeID)
        {
            return PatID + "-" + GuarID + "-" + GetPracticeIDForPatient(PracticeID);
        }

        /// <summary>
        /// The selected practice with this ID, or the first selected practice when none matches, or
        /// an empty practice when none is selected.
        /// </summary>
        public static PracticeModel GetSelectedPractice(string PracticeID)
        {
            foreach (PracticeModel practice in SelectedPractice)
            {
                if (practice.PracticeID.Trim().ToLower() == (PracticeID ?? "").Trim().ToLower())
                {
                    return practice;
                }
            }
            return SelectedPractice.Count > 0 ? SelectedPractice[0] : new PracticeModel();
        }

        /// <summary>
        /// Puts VendorBaseUrl's scheme, host and port in place of the URL's own; unset, the URL is
        /// returned as written.
        /// </summary>
        public static string VendorUrl(string URL)
        {
            if (string.IsNullOrEmpty(VendorBaseUrl))
            {
                return URL;
            }
            int pathStart = URL.IndexOf('/', URL.IndexOf("//") + 2);
            return VendorBaseUrl.TrimEnd('/') + (pathStart < 0 ? "" : URL.Substring(pathStart));
        }
    }
}
