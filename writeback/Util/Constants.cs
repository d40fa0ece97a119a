namespace Eaglesoft.Writeback.Util
{
    /// <summary>
    /// Fixed values shared by the commands.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The result of a command that only reports success.
        /// </summary>
        public const string SUCCESS = "SUCCESS";

        /// <summary>
        /// The appointment service address, {0} the host and {1} the port.
        /// </summary>
        public const string APPOINTMENT_DATA_SERVICE_ADDRESS = "net.tcp://{0}:{1}/Patterson/Eaglesoft/AppointmentService/services/sscappointmentservice";

        /// <summary>
        /// The appointment command that updates the confirmation status of an existing appointment.
        /// </summary>
        public const string WRITEBACK_COMMAND_DELETE = "delete";

        /// <summary>
        /// The appointment command that creates an appointment.
        /// </summary>
        public const string WRITEBACK_COMMAND_CHANGE = "change";
    }

    /// <summary>
    /// A command handed to the external command handlers; they are given none and read nothing from it.
    /// </summary>
    public sealed class ExternalWritebackUtilityCommand
    {
    }

    /// <summary>
    /// Conversions of command text.
    /// </summary>
    public static class ConversionUtil
    {
        /// <summary>
        /// Parses a whole number; text that is not one gives -1.
        /// </summary>
        public static int StringToInt(string value)
        {
            int result;
            return int.TryParse(value, out result) ? result : -1;
        }
    }
}
