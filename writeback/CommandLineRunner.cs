/*
 * Console entry point that logs its start, checks configuration, then dispatches on the lowercased
 * first argument. One command opens a modal configuration dialog. The others either parse the
 * arguments into a command object for a handler or call an external command handler. The resulting
 * string, or a fallback text, is printed to the console. Any exception is logged and printed, and
 * a closing log entry is written on every path.
 */
using System;
using Eaglesoft.Writeback.Util;
using System.Windows.Forms;

public sealed class CommandLineRunner
{
    //This variable maintains the path of the Eaglesoft PMS configuration file
    public static string ConfigFilePath = string.Empty;


    /// <summary>
    /// The main entry point for the application.
    /// Common code is invoked for all commands
    /// Command specific routines are invoked depending on arguments.
    /// </summary>
    [STAThread]
    private static void Main(string[] args)
    {

        // The finally is executed no matter what happens on the internals of the try.
        // This allows us to report on various functions being invoked.
        try
        {
            string output = null;
            LogWriter.WriteLog(ResourceStrings.Get(1417934101));

            // With no arguments, the configuration check is skipped and the same fallback text as
            // an unrecognised command is printed.
            if (args.Length > 0)
            {
                // Runs before any command, including the dialog, so the static path is set before
                // any handler is constructed.
                Util.CheckConfigFile();
                ConfigFilePath = Util.GetEagleSoftPmsConfigFilePath();


                if (args[0].ToLower() == ResourceStrings.Get(1417934283))
                {
                    ConfigDialog configObj = new ConfigDialog();
                    configObj.ShowDialog();
                    // Returning here skips the console output, but the finally block still writes
                    // the closing log entry.
                    return;
                }
                else
                {
                    string command = args[0].ToLower();
                    if (command == ResourceStrings.Get(1417934302))
                    {
                        // The parser fills the fresh instance from the arguments and reports
                        // success through isvalidObject, with the reason in Message when parsing
                        // fails.
                        Proclog commandData = CommandFormatter.ReadCommandData<Proclog>(args, new Proclog());
                        // Valid data whose CommandName matches goes to the account handler, any
                        // other valid data goes to the walkout processor, and invalid data prints
                        // the parser's message.
                        if (commandData.isvalidObject && commandData.CommandName.ToLower() == ResourceStrings.eg(1417936317))
                        {
                            output = new AccountWritebackHandler().ProcessLog(commandData);
                        }
                        else if (commandData.isvalidObject)
                        {
                            output = new WalkoutProcessor().ProcessWalkoutTransaction(commandData);
                        }
                        else
                        {
                            output = commandData.Message;
                        }
                    }
                    else if (command == ResourceStrings.Get(1417934288))
                    {
                        Appointment commandData = CommandFormatter.ReadCommandData<Appointment>(args, new Appointment());
                        if (commandData.isvalidObject)
                        {
                            output = new AppointmentDataCallbackHandler().ProcessCommand(commandData);
                        }
                        else
                        {
                            output = commandData.Message;
                        }
                    }
                    else if (command == ResourceStrings.Get(1417934334))
                    {
                        // This branch and the next pass null rather than parsed arguments.
                        output = new ExternalCommandHandler().BuildCommandResponse(null);
                    }
                    else if (command == ResourceStrings.Get(1417934320))
                    {
                        output = new ExternalCommandHandler().GetCommandResult(null);
                    }
                    else
                    {
                        output = ResourceStrings.Get(1417934212);
                    }
                }
                System.Console.WriteLine(output);
            }
            else
            {
                System.Console.WriteLine(ResourceStrings.Get(1417934212));
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteError(ResourceStrings.Get(1417934266), ex?.Message);
            // When there is no inner exception, the null-conditional yields null, and string
            // concatenation turns it into empty text.
            System.Console.WriteLine(ResourceStrings.Get(1417933396) + ex?.Message + ResourceStrings.Get(1417934354) + ex?.InnerException?.Message);
        }
        finally
        {
            LogWriter.WriteLog(ResourceStrings.Get(1417933315));
        }
    }
}
