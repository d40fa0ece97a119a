using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Eaglesoft.Writeback.Util
{
    /// <summary>
    /// Reads the arguments after the command, as Name=Value pairs, into a command object.
    /// </summary>
    public static class CommandFormatter
    {
        /// <summary>
        /// Sets each named property of target (names ignore case, numbers and dates in invariant
        /// culture). A pair that is not Name=Value, a value that does not parse or a missing required
        /// field leaves isvalidObject false and a Message naming it.
        /// </summary>
        public static T ReadCommandData<T>(string[] args, T target) where T : CommandData
        {
            target.isvalidObject = false;
            foreach (string arg in args.Skip(1))
            {
                int equals = arg.IndexOf('=');
                PropertyInfo property = equals > 0 ? typeof(T).GetProperty(arg.Substring(0, equals).Trim(), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) : null;
                if (property == null || !property.CanWrite)
                {
                    target.Message = "Invalid argument: " + arg;
                    return target;
                }
                try
                {
                    property.SetValue(target, Convert.ChangeType(arg.Substring(equals + 1), property.PropertyType, CultureInfo.InvariantCulture));
                }
                catch (Exception ex) when (ex is FormatException || ex is OverflowException)
                {
                    target.Message = "Invalid value for " + property.Name + ": " + arg.Substring(equals + 1);
                    return target;
                }
            }
            foreach (string name in target.RequiredFields.Where(n => !args.Skip(1).Any(a => a.StartsWith(n + "=", StringComparison.OrdinalIgnoreCase))))
            {
                target.Message = "Missing required field: " + name;
                return target;
            }
            target.isvalidObject = true;
            return target;
        }
    }

    /// <summary>
    /// What every command object carries: whether it was read whole, and why not.
    /// </summary>
    public abstract class CommandData
    {
        public bool isvalidObject { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// The fields the command cannot run without.
        /// </summary>
        internal abstract string[] RequiredFields { get; }
    }

    /// <summary>
    /// A ledger entry to write back: a payment (PaytypeId) or an adjustment (AdjustmentType, PaytypeId -1).
    /// </summary>
    public sealed class Proclog : CommandData
    {
        public string CommandName { get; set; }

        public string PatId { get; set; }

        public string GuarId { get; set; }

        public string Prov { get; set; }

        public string UserId { get; set; }

        public int PaytypeId { get; set; } = -1;

        public int AdjustmentType { get; set; } = -1;

        public decimal Amount { get; set; }

        public DateTime ProcDate { get; set; }

        public string ProcNote { get; set; }

        public short PracticeId { get; set; }

        public bool IsApplyWalkout { get; set; }

        internal override string[] RequiredFields
        {
            get { return new[] { "CommandName", "PatId", "GuarId", "Prov", "Amount", "ProcDate" }; }
        }
    }

    /// <summary>
    /// An appointment to create, or whose confirmation status to update (SrNo is its id).
    /// </summary>
    public sealed class Appointment : CommandData
    {
        public string CommandName { get; set; }

        public string SrNo { get; set; }

        public string ConfirmationStatus { get; set; }

        public string PatId { get; set; }

        public string Provider { get; set; }

        public string PracticeId { get; set; }

        public string ApptDate { get; set; }

        public string ApptTime { get; set; }

        public string ApptLength { get; set; }

        public string ApptDesc { get; set; }

        public int LocationId { get; set; }

        public int ApptTypeId { get; set; }

        internal override string[] RequiredFields
        {
            get { return new[] { "CommandName" }; }
        }
    }
}
