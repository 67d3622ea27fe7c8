/*
 * What the plug-in reads about the user's projects: the project tree of a drawing from the OCP
 * server, and the standard library the desktop client syncs into the workspace folder.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Alrato.DiG.Core.DiGProjects;

namespace Alrato.DiG.Service;

public interface IDiGProjectProvider
{
    /// <summary>
    /// The project whose folder holds the drawing, as the server lists it (with its drawings when
    /// includeDrawings), each drawing's FilePath the local file it stands for.
    /// </summary>
    Task<DiGProject> ParseFromDrawingAsync(string drawingPath, bool includeDrawings);
}

public interface ILibraryInfoProvider
{
    /// <summary>The items of type T of the standard library synced into the workspace; none when not synced.</summary>
    IReadOnlyList<T> LoadLibsFile<T>(string localDirectory);
}
