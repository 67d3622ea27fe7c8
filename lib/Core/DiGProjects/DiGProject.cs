/*
 * A DiG project as a tree: the project, its 单体 (single buildings, themselves projects) and the
 * drawings under each. Every node knows its parent; drawings carry the local file they stand for.
 */
using System.Collections.Generic;
using System.Linq;

namespace Alrato.DiG.Core.DiGProjects;

public abstract class DiGNode
{
    public string Name { get; set; } = string.Empty;
    public DiGProject? Parent { get; set; }
}

public class DiGProject : DiGNode
{
    public string ProjectId { get; set; } = string.Empty;
    public DesignType DesignType { get; set; }
    public string Designer { get; set; } = string.Empty;
    public List<DiGNode> Children { get; } = new();

    /// <summary>The project and every node under it, depth first.</summary>
    public static IEnumerable<DiGNode> GetAllNodesRecursive(DiGProject project) =>
        new DiGNode[] { project }.Concat(project.Children.SelectMany(c =>
            c is DiGProject p ? GetAllNodesRecursive(p) : new[] { c }));
}

public class DiGDrawing : DiGNode
{
    /// <summary>Full path of the local file this drawing stands for.</summary>
    public string FilePath { get; set; } = string.Empty;
    public string FileType { get; set; } = string.Empty;
    public FileItem? FileItem { get; set; }
}

/// <summary>The server's record of a drawing file; Path is relative to the project folder.</summary>
public class FileItem
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string FileType { get; set; } = string.Empty;
    public string Path { get; set; } = string.Empty;
}

public enum DesignType
{
    Budget,
    Detail,
    单体,
}

public static class DesignTypeExtensions
{
    public static string ToChinese(this DesignType type) => type switch
    {
        DesignType.Budget => "预算",
        DesignType.Detail => "详图",
        _ => type.ToString(),
    };
}
