using System.Windows.Forms;
using Eaglesoft.Writeback.Util;

/// <summary>
/// Provides the description for an external writeback command.
/// </summary>
public sealed partial class ExternalCommandHandler
{
    /// <summary>
    /// Gets the command description.
    /// </summary>
    /// <param name="externalWritebackUtilityCommand">The external writeback utility command.</param>
    /// <returns>The command description.</returns>
    public string GetCommandDescription(ExternalWritebackUtilityCommand externalWritebackUtilityCommand)
    {
        return ResourceStrings.GetString(-879523730);
    }
}
