/*
 * DiGOutline: defines outlines from lines. The builder picks the drawing's lines, ensures the
 * layer configured for LayerTags.OutlineTag and moves the lines onto it, then reports how many.
 * With no line picked it writes a message and changes nothing.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Serilog;
using Alrato.DiG.CAD.Main.Cmds.Base;
using Alrato.DiG.CAD.Public.LayerManage;
using Alrato.DiG.CAD.Public.LayerManage.Utils;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Alrato.DiG.CAD.Main.Cmds;

public sealed partial class OutLineCommand
{
    [CommandMethod("DiGGroup", GlobalName, CommandFlags.Modal)]
    public override void Run()
    {
        try
        {
            new OutlineBuilder(Application.DocumentManager.MdiActiveDocument).Build();
        }
        catch (System.Exception e)
        {
            ProcessCommandExeception(e, Log.Logger, true);
        }
    }

    /// <summary>
    /// 选择直线并放到轮廓线图层
    /// </summary>
    internal sealed class OutlineBuilder(Document document) : PromptBuilder(document)
    {
        public override bool Build()
        {
            var ids = PromptSelection(new SelectionFilter([new TypedValue((int)DxfCode.Start, "LINE")]));
            if (ids.Count == 0)
            {
                Document.Editor.WriteMessage("\n未选择直线，轮廓线未改变。");
                return false;
            }

            var layerInfo = LayerManager.GetLayerInfoByTag(LayerTags.OutlineTag)
                ?? throw new InvalidOperationException("轮廓线图层信息未找到");
            LayerManager.EnsureLayerExist(layerInfo);
            using (var tr = Document.Database.TransactionManager.StartTransaction())
            {
                foreach (var id in ids)
                {
                    ((Entity)tr.GetObject(id, OpenMode.ForWrite)).Layer = layerInfo.layerName;
                }
                tr.Commit();
            }

            Document.Editor.WriteMessage($"\n已将{ids.Count}条直线定义为轮廓线。");
            return true;
        }
    }
}
