/*
 * Request named "FileClosedInCad" carrying a CadFileClosedMessage. It serializes under the
 * property name CadFileColoedMessage as spelled, so the receiving side must use that spelling.
 */
using Alrato.DiG.Core.Messages;
using H.IpcGenerators;

namespace Alrato.DiG.CAD.Main.Services;

public class FileClosedInCadClientMethod : RunMethodRequest
{
    public FileClosedInCadClientMethod(CadFileClosedMessage cadFileColoedMessage)
    {
        Name = "FileClosedInCad";

        CadFileColoedMessage = cadFileColoedMessage ?? throw new ArgumentNullException(nameof(cadFileColoedMessage));
    }

    public CadFileClosedMessage CadFileColoedMessage { get; set; }
}
