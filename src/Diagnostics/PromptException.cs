/*
 * Raised by the prompt helpers when a command-line prompt ends with any status other than OK
 * (cancel, none, error); the message is the prompt's own text.
 */
using Autodesk.AutoCAD.EditorInput;

namespace Alrato.DiG.CAD.Main.Diagnostics;

public class PromptException(PromptStatus status, string message) : Exception(message)
{
    public PromptStatus Status { get; } = status;
}
