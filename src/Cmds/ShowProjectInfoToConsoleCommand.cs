/*
 * Writes the active drawing's project details to the command line. After the main-thread check and
 * the pre-check, it parses the project tree from the drawing's path. It then finds the drawing
 * node whose file path equals the drawing's name and formats project and drawing details into
 * text. If no node matches, a warning is shown instead.
 */
using System;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using Exception = System.Exception;
using Alrato.DiG.CAD.Main.Cmds.Base;
using Alrato.DiG.CAD.Main.Services;
using Alrato.DiG.Core.DiGProjects;
using Alrato.DiG.Service;

namespace Alrato.DiG.CAD.Main.Cmds;

public sealed class ShowProjectInfoToConsoleCommand : FsCommand
{
    private const string GlobalName = "DiGProjectInfo";
    public override string CommandName => GlobalName;

    /// <summary>
    /// 获取项目的结构
    /// </summary>
    /// <exception cref="System.Exception"></exception>
    [CommandMethod("DiGGroup", GlobalName, CommandFlags.Session)]
    public override void Run()
    {
        var logger = Services.GetRequiredService<ILogger>();
        try
        {
            ThrowIfNotMainThread();
            if (!PreCheck()) return;
            var weaker = Services.GetRequiredService<DesktopWeaker>();
            var diGProjectProvider = Services.GetRequiredService<IDiGProjectProvider>();
            // Checked even after a successful pre-check; a null workspace shows a warning and ends
            // the command.
            if (weaker.Workspace is null)
            {
                Utils.AcadTaskDialogUtils.ShowWarning("客户端", "无法获取客户端工作区！");
                return;
            }

            var doc = Application.DocumentManager.MdiActiveDocument;
            // Result blocks until parsing finishes and wraps a failure in an AggregateException,
            // which the catch below unwraps one level through InnerException.
            var project = diGProjectProvider.ParseFromDrawingAsync(doc.Name, true).Result;
            // Exact, case-sensitive match of FilePath against doc.Name over all nodes; the first
            // match wins, and none means the server has no node for this drawing.
            var drawing = DiGProject.GetAllNodesRecursive(project).OfType<DiGDrawing>().FirstOrDefault(p => p.FilePath == doc.Name);
            if (drawing is null)
            {
                Utils.AcadTaskDialogUtils.ShowWarning("图纸无法对应服务器", "图纸在项目目录下，但未在服务器找到对应！" + doc.Name);
                return;
            }

            var sb = GetProjectInfoString(project, drawing);

            doc.Editor.WriteMessage(sb.ToString());
            
        }
        catch (Exception e)
        {
            ProcessCommandExeception(e.InnerException ?? e, logger, true);
        }
    }

    internal static StringBuilder GetProjectInfoString(DiGProject project, DiGDrawing drawing)
    {
        // For a drawing under a DesignType.单体 parent, the output is the project line, then the 单体
        // line, then the drawing line. Otherwise it is the project line, then the root designer
        // line, then the drawing line.
        StringBuilder sb = new("项目类型:" + project.DesignType.ToChinese() + " 项目名称:" + project.Name + " 项目Id:" + project.ProjectId);
        // Only the drawing's direct parent is tested: a 单体 parent contributes its own name, id and
        // designer, and any other parent gets the root project's designer.
        if (drawing.Parent is DiGProject p && p.DesignType == DesignType.单体)
        {
            sb.AppendLine();
            sb.Append("单体名称:" + p.Name + " 单体Id:" + p.ProjectId + " 设计人:" + p.Designer);
        }
        else
        {
            sb.AppendLine();
            sb.Append("设计人:" + project.Designer);
        }
        sb.AppendLine();
        sb.Append("图纸名称:" + drawing.Name + " 图纸类型:" + drawing.FileType);
        sb.AppendLine();
        return sb;
    }
}
