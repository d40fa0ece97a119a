/*
 * Works as a command-line entry point: the first argument picks an action, and that action's
 * result or error text is written to the console. Before any action runs, Main loads service
 * addresses from stored settings into the static fields and copies required files. The "service"
 * action opens a dialog instead of printing output. The start and end of each run are logged.
 */
using System;
using Eaglesoft.Writeback.Util;

public sealed class ServerConfig
{
    /// <summary>
    /// Main replaces this field and LedgerServiceUrl with stored values when any exist, so code
    /// reading them should run after Main's settings step.
    /// </summary>
    public static string AppointmentServiceUrl = "net.tcp://localhost:3020/Patterson/Eaglesoft/AppointmentService/services/sscappointmentservice";
    public static string LedgerServiceUrl = "net.tcp://localhost:990/LedgerSocket";
    public static string ServerName = "localhost";
    public static string ServerPort = "3020";
    public static string PortName = "990";
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        // This call sits outside the try, so if it fails, Main ends without printing the console
        // error message or logging the end-of-process entry.
        AssemblyResolver.RegisterResolver();
        try
        {
            LogWriter.WriteLog("Begin process EagleSoft17Writeback Main.");
            if (args.Length > 0)
            {
                //Store eaglesoft services address
                try
                {
                    // A non-empty value from GetIp is stored under the AppointmentService key and
                    // then read straight back below, so it becomes AppointmentServiceUrl for this
                    // run.
                    var ip = Util.GetIp();
                    if (!string.IsNullOrWhiteSpace(ip))
                    {
                        SscSettingsHelper.SaveSettings("Services_Setting", "AppointmentService", ip);
                    }


                    // When nothing is stored, the default is saved for later runs and AppointmentServiceUrl
                    // keeps its initializer.
                    var appointmentService = SscSettingsHelper.ReadSettings("Services_Setting", "AppointmentService");
                    if (!string.IsNullOrWhiteSpace(appointmentService))
                    {
                        AppointmentServiceUrl = appointmentService;
                    }
                    else
                    {
                        SscSettingsHelper.SaveSettings("Services_Setting", "AppointmentService", "net.tcp://localhost:3020/Patterson/Eaglesoft/AppointmentService/services/sscappointmentservice");
                    }


                    // This follows the same pattern as the appointment address, using the key
                    // spelled exactly as here; ReadSettings and SaveSettings must use the same
                    // spelling.
                    var ledgercontroller_service = SscSettingsHelper.ReadSettings("Services_Setting", "LedgerContrllerService");
                    if (!string.IsNullOrWhiteSpace(ledgercontroller_service))
                    {
                        LedgerServiceUrl = ledgercontroller_service;
                    }
                    else
                    {
                        SscSettingsHelper.SaveSettings("Services_Setting", "LedgerContrllerService", "net.tcp://localhost:990/LedgerSocket");
                    }
                    
                }
                catch(Exception ex)
                {
                    // Only the message is logged, and the run continues with whatever addresses
                    // were set before the failure.
                    LogWriter.WriteError("Reading or saving the service settings failed:", ex.Message);
                }
                
                // This runs after the settings step even if that step failed, and before every
                // action, including the test form.
                Util.CopyRequiredFiles();

                //Open the service test form
                if(args[0].ToLower() == "service")
                {
                    new TransactionLookupForm().ShowDialog();
                    // Returning inside the try still runs the finally block, so the end entry is
                    // logged, but nothing is printed.
                    return;
                }
                string output = "";
                // Matching is case-insensitive, so "ProcLog" and "PROCLOG" both reach the proclog
                // case.
                switch (args[0].ToLower())
                {
                    case "proclog":
                        Proclog proclog = CommandFormatter.ReadCommandData<Proclog>(args, new Proclog());
                        // When parsing gives an invalid object, the handler is not called and the
                        // object's Message is printed instead.
                        if (proclog.isvalidObject)
                        {
                            output = new WritebackCallbackHandler().ProcessProcedure(proclog);
                        }
                        else
                        {
                            output = proclog.Message;
                        }
                        break;
                    case "appointmentdata":
                        Appointment appointment = CommandFormatter.ReadCommandData<Appointment>(args, new Appointment());

                        if (appointment.isvalidObject)
                        {
                            output = new AppointmentSyncClient().SyncAppointment(appointment);
                        }
                        else
                        {
                            output = appointment.Message;
                        }

                        break;
                    case "patientdata":
                        // These two actions pass null and ignore any further arguments.
                        output = new ExternalCommandHandler().GetCommandDescription(null);
                        break;

                    case "paymentdata":
                        output = new ExternalCommandHandler().GetCommandResult(null);
                        break;

                    default:
                        output = "Incorrect Input";
                        break;
                }
                Console.WriteLine(output);
            }
            else
            {
                // With no arguments, the settings step and the file copy are also skipped.
                Console.WriteLine("Incorrect Input");
            }
        }
        catch (Exception ex)
        {                
            // When there is no inner exception, ?. yields null, which adds nothing to the string,
            // so the text ends with the label.
            Console.WriteLine("Error in Program.cs: " + ex.Message + "Inner exception message: " + ex.InnerException?.Message);
        }
        finally
        {
            LogWriter.WriteLog("End of Main process");
        }
    }
}
