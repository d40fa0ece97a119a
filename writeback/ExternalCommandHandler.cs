using Eaglesoft.Writeback.Util;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.ServiceModel;

/// <summary>
/// The writeback utility.
/// </summary>
public sealed partial class ExternalCommandHandler
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ExternalCommandHandler"/> class.
    /// Create a new instance of the Eaglesoft 17 Writeback Utility.
    /// </summary>
    public ExternalCommandHandler()
    {
    }

    /// <summary>
    /// Returns the result of an external writeback command.
    /// </summary>
    /// <param name="command">A command to send to Eaglesoft.</param>
    /// <returns>The success result.</returns>
    public string GetCommandResult(ExternalWritebackUtilityCommand command)
    {
        return Constants.SUCCESS;
    }
}
