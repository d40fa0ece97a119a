/*
 * Reads the PMS data held in the app's SQLite tables and records payments and adjustments in the
 * PMS through an external utility. Each read runs one query through configurationData.GetTableSQL,
 * which opens its own connection, and maps rows to model objects, so nothing is cached between
 * calls. Both writebacks turn a model into quoted Name=Value arguments and hand them to
 * RunWriteback. RunWriteback starts the utility, waits for it, logs the arguments and output, and
 * judges success only from what the utility prints. The writeback utility's path comes from
 * configurationData's statics, so SetConfigurationVariables must have run first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using CommonClasses;

namespace ETLManager
{
    /// <summary>
    /// Reads the PMS data that the extract keeps in the app's tables, and records payments and
    /// adjustments in the PMS through the writeback utility.
    /// </summary>
    public class ETLManagement
    {
        /// <summary>
        /// The writeback utility's command that writes one Proclog record.
        /// </summary>
        private const string ProclogCommand = "1417934302";

        /// <summary>
        /// The Proclog CommandName that the account writeback handles.
        /// </summary>
        private const string AccountWritebackCommandName = "1417936317";

        /// <summary>
        /// The text the account writeback prints right before the TranNum.
        /// </summary>
        private const string TranNumPrefix = "1417934505";

        /// <summary>
        /// Holds no state of its own; the database path it uses is static, so every call here opens
        /// and closes a new connection.
        /// </summary>
        private configurationData objConfig = new configurationData();

        /// <summary>
        /// All practices, or only the ones selected for this install.
        /// </summary>
        public List<PracticeModel> GetAllPractices(bool isSelectedOnly)
        {
            List<PracticeModel> practices = new List<PracticeModel>();
            // The Practice schema defaults IsSelected to 1, so a practice counts as selected
            // unless cleared. PracticeID is text, so "10" sorts before "9", and that order decides
            // which practice GetSelectedPractice falls back to.
            string sql = "select * from Practice" + (isSelectedOnly ? " where IsSelected = 1" : "") + " order by PracticeID";
            foreach (DataRow row in objConfig.GetTableSQL(sql).Rows)
            {
                // ToString on a null column gives an empty string, so the models never hold null.
                practices.Add(new PracticeModel
                {
                    PracticeID = row["PracticeID"].ToString(),
                    PracticeName = row["PracticeName"].ToString(),
                    Address1 = row["Address1"].ToString(),
                    Address2 = row["Address2"].ToString(),
                    City = row["City"].ToString(),
                    State = row["State"].ToString(),
                    Zip = row["Zip"].ToString()
                });
            }
            return practices;
        }

        public List<ProviderModel> GetProviderData()
        {
            List<ProviderModel> providers = new List<ProviderModel>();
            foreach (DataRow row in objConfig.GetTableSQL("select * from Provider order by ProviderName").Rows)
            {
                providers.Add(new ProviderModel { ProviderID = row["ProviderID"].ToString(), ProviderName = row["ProviderName"].ToString() });
            }
            return providers;
        }

        public List<AdjustmentTypeModel> GetAdjustmentTypesData()
        {
            List<AdjustmentTypeModel> types = new List<AdjustmentTypeModel>();
            // AdjustmentTypeID is text, so this is string order, not numeric order.
            foreach (DataRow row in objConfig.GetTableSQL("select * from AdjustmentType order by AdjustmentTypeID").Rows)
            {
                types.Add(new AdjustmentTypeModel { AdjustmentTypeID = row["AdjustmentTypeID"].ToString(), AdjustmentTypeName = row["AdjustmentTypeName"].ToString() });
            }
            return types;
        }

        public List<PaymentTypeModel> GetPaymentTypesData()
        {
            List<PaymentTypeModel> types = new List<PaymentTypeModel>();
            foreach (DataRow row in objConfig.GetTableSQL("select * from PaymentType order by PaymentTypeID").Rows)
            {
                types.Add(new PaymentTypeModel { PaymentTypeID = row["PaymentTypeID"].ToString(), PaymentTypeDescription = row["PaymentTypeDescription"].ToString() });
            }
            return types;
        }

        public List<PMSUserModel> GetPMSUsers()
        {
            List<PMSUserModel> users = new List<PMSUserModel>();
            foreach (DataRow row in objConfig.GetTableSQL("select * from PMSUser order by PMSUserName").Rows)
            {
                users.Add(new PMSUserModel { PMSUserID = row["PMSUserID"].ToString(), PMSUserName = row["PMSUserName"].ToString() });
            }
            return users;
        }

        /// <summary>
        /// The guarantor with this ID; empty members when there is none.
        /// </summary>
        public GaurantorModel GetGaurantorInformation(string GuarID)
        {
            GaurantorModel guarantor = new GaurantorModel();
            // GuarID is the table's primary key, so at most one row can match.
            DataTable table = objConfig.GetTableSQL("select * from Guarantor where GuarID = @guarID", "@guarID", GuarID);
            if (table.Rows.Count > 0)
            {
                DataRow row = table.Rows[0];
                guarantor.GuarID = row["GuarID"].ToString();
                guarantor.FirstName = row["FirstName"].ToString();
                guarantor.LastName = row["LastName"].ToString();
                guarantor.Email = row["Email"].ToString();
                guarantor.Phone = row["Phone"].ToString();
            }
            return guarantor;
        }

        /// <summary>
        /// The patients with an appointment today, in time order, with the appointment's provider,
        /// start and length.
        /// </summary>
        public List<PatientModel> GetTodaysAppointments()
        {
            List<PatientModel> patients = new List<PatientModel>();
            // Start times are stored as fixed-width "yyyy-MM-dd HH:mm:ss" text, so the LIKE
            // pattern matches a start whose first ten characters are today's local date. Sorting
            // that text is also time order.
            string sql = "select p.*, a.ProviderID as ApptProviderID, a.ApptStartTime, a.ApptLength from Appointment a join Patient p on p.PatID = a.PatID where a.ApptStartTime like @today order by a.ApptStartTime";
            foreach (DataRow row in objConfig.GetTableSQL(sql, "@today", DateTime.Today.ToString("yyyy-MM-dd") + "%").Rows)
            {
                DateTime birthDate;
                patients.Add(new PatientModel
                {
                    PatID = row["PatID"].ToString(),
                    GuarID = row["GuarID"].ToString(),
                    PracticeID = row["PracticeID"].ToString(),
                    ProviderID = string.IsNullOrEmpty(row["ApptProviderID"].ToString()) ? row["ProviderID"].ToString() : row["ApptProviderID"].ToString(),
                    FirstName = row["FirstName"].ToString(),
                    LastName = row["LastName"].ToString(),
                    BirthDate = DateTime.TryParseExact(row["BirthDate"].ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out birthDate) ? birthDate : DateTime.MinValue,
                    Zip = row["Zip"].ToString(),
                    ApptStartTime = DateTime.ParseExact(row["ApptStartTime"].ToString(), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    ApptLength = Convert.ToInt32(row["ApptLength"])
                });
            }
            return patients;
        }

        /// <summary>
        /// Records a payment in the PMS; true only when the writeback utility reports a new TranNum.
        /// </summary>
        public bool PerformPaymentWriteback(WritebackModel wb)
        {
            // Amount is always written with two decimals and a '.' separator, e.g. 12.5 becomes
            // "12.50". ProcDate keeps the date only, and IsApplyWalkout becomes "True" or "False".
            return RunWriteback(new string[]
            {
                "PatId=" + wb.PatID,
                "GuarId=" + wb.GuarID,
                "Prov=" + wb.ProviderID,
                "PaytypeId=" + wb.PaymentTypeID,
                "Amount=" + wb.Amount.ToString("0.00", CultureInfo.InvariantCulture),
                "ProcDate=" + wb.PaymentDate.ToString("yyyy-MM-dd"),
                "ProcNote=" + wb.PaymentNote,
                "PracticeId=" + wb.PracticeID,
                "UserId=" + wb.UserID,
                "IsApplyWalkout=" + wb.AddtoWalkout
            });
        }

        /// <summary>
        /// Records an adjustment (a refund) in the PMS; true only when the writeback utility reports
        /// a new TranNum.
        /// </summary>
        public bool PerformAdjustmentWriteback(AdjustMentWritebackModel awb)
        {
            // Uses the same argument layout as the payment writeback, but sends AdjustmentType in
            // place of PaytypeId and has no walkout flag.
            return RunWriteback(new string[]
            {
                "PatId=" + awb.PatID,
                "GuarId=" + awb.GuarID,
                "Prov=" + awb.ProviderID,
                "AdjustmentType=" + awb.AdjustmentTypeID,
                "Amount=" + awb.Amount.ToString("0.00", CultureInfo.InvariantCulture),
                "ProcDate=" + awb.AdjustmentDate.ToString("yyyy-MM-dd"),
                "ProcNote=" + awb.AdjustmentNote,
                "PracticeId=" + awb.PracticeID,
                "UserId=" + awb.UserID
            });
        }

        /// <summary>
        /// Runs the writeback utility's Proclog command with these Name=Value fields and reads the
        /// TranNum it prints.
        /// </summary>
        private bool RunWriteback(string[] fields)
        {
            string output = "";
            try
            {
                string arguments = ProclogCommand + " \"CommandName=" + AccountWritebackCommandName + "\"";
                foreach (string field in fields)
                {
                    // Each field goes in double quotes so a note with spaces stays one argument.
                    // Inner quotes are escaped: ProcNote=Paid "cash" becomes "ProcNote=Paid
                    // \"cash\"".
                    arguments += " \"" + field.Replace("\"", "\\\"") + "\"";
                }
                // Path.Combine returns the second path unchanged when it is rooted, so an absolute
                // WritebackUtilityPath is used as is. A relative one is resolved from the
                // program's folder.
                string utilityPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, configurationData.WritebackUtilityPath);
                ProcessStartInfo startInfo = new ProcessStartInfo(utilityPath, arguments)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true,
                    WorkingDirectory = Path.GetDirectoryName(utilityPath)
                };
                using (Process process = Process.Start(startInfo))
                {
                    // The output is read to the end before waiting. Waiting first could leave the
                    // utility blocked on a full output pipe while this process waits for it to
                    // exit.
                    output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                }
                // Every run is logged to the Access log with its full arguments, whether it
                // succeeds or fails.
                FileLogger.AppendLog("Access", "ETLManagement:Writeback", arguments + " Output:" + output);
                string result = output.Trim();
                int tranNum;
                // The trimmed output must be TranNumPrefix followed by a positive integer;
                // int.TryParse also accepts leading whitespace after the prefix. For example,
                // TranNumPrefix + "57" gives true, while TranNumPrefix + "0", extra text, or an
                // error message gives false.
                return result.StartsWith(TranNumPrefix) && int.TryParse(result.Substring(TranNumPrefix.Length), out tranNum) && tranNum > 0;
            }
            catch (Exception ex)
            {
                // A missing or unstartable utility lands here. The error and any output read so
                // far are logged, and false tells the caller the PMS record was not made.
                FileLogger.AppendLog("Error", "ETLManagement:Writeback", ex.Message + " Output:" + output);
                return false;
            }
        }
    }
}
