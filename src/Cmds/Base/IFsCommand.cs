/*
 * A plug-in command: its command-line name and the work it runs.
 */
namespace Alrato.DiG.CAD.Main.Cmds.Base;

public interface IFsCommand
{
    string CommandName { get; }

    void Run();
}
