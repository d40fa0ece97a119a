using Eaglesoft.Writeback.Util;

/// <summary>
/// class for plugin command
/// </summary>
public sealed partial class ExternalCommandHandler
{
    /// <summary>
    /// executes the command
    /// </summary>
    /// <param name="nameCommand">command object</param>
    /// <returns> output </returns>
    public string BuildCommandResponse(ExternalWritebackUtilityCommand nameCommand)
    {
        // Always returns this fixed text; the command passed in is never read.
        return "command from plugin";
    }

}
