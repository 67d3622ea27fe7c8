/*
 * Finds the drawing's project by its folder: the nearest ancestor folder named as a project the
 * server lists is the project folder. The project tree then comes from the server; drawing paths are
 * relative to the project folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alrato.DiG.Core.DiGProjects;
using Alrato.DiG.OcpApi;

namespace Alrato.DiG.Service.Projects;

public class DiGProjectProvider(IOcpApiClient client) : IDiGProjectProvider
{
    public async Task<DiGProject> ParseFromDrawingAsync(string drawingPath, bool includeDrawings)
    {
        var projects = await client.GetAsync<List<ProjectNode>>("api/projects").ConfigureAwait(false);
        for (var dir = Path.GetDirectoryName(Path.GetFullPath(drawingPath)); dir != null; dir = Path.GetDirectoryName(dir))
        {
            var match = projects.FirstOrDefault(p => p.Name == Path.GetFileName(dir));
            if (match == null) continue;
            var tree = await client.GetAsync<ProjectNode>(
                $"api/projects/{Uri.EscapeDataString(match.Id)}/tree?drawings={includeDrawings.ToString().ToLowerInvariant()}")
                .ConfigureAwait(false);
            return ToProject(tree, null, dir);
        }

        throw new InvalidOperationException($"图纸不在任何项目目录下：{drawingPath}");
    }

    private static DiGProject ToProject(ProjectNode node, DiGProject? parent, string projectFolder)
    {
        var project = new DiGProject
        {
            Name = node.Name, ProjectId = node.Id, DesignType = node.DesignType, Designer = node.Designer, Parent = parent,
        };
        project.Children.AddRange(node.Children.Select(c => ToProject(c, project, projectFolder)));
        project.Children.AddRange(node.Drawings.Select(f => new DiGDrawing
        {
            Name = f.Name,
            FileType = f.FileType,
            FileItem = f,
            Parent = project,
            FilePath = Path.GetFullPath(Path.Combine(projectFolder, f.Path.Replace('/', Path.DirectorySeparatorChar))),
        }));
        return project;
    }

    /// <summary>A project or 单体 as the server sends it.</summary>
    private sealed class ProjectNode
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public DesignType DesignType { get; set; }
        public string Designer { get; set; } = string.Empty;
        public List<ProjectNode> Children { get; set; } = new();
        public List<FileItem> Drawings { get; set; } = new();
    }
}
