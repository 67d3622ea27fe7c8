/*
 * Defines an AutoCAD command that looks up the layer configured for the panel tag, makes sure that
 * layer exists, and then draws one line on it in model space. If the tag has no layer info, it
 * reports this in the editor and an alert box and stops. Otherwise it builds and commits the line
 * in a single transaction, and on failure it reports the error and aborts.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Alrato.DiG.CAD.Main.Cmds.Base; // 引用 IFsCommand 接口
using Alrato.DiG.CAD.Public.LayerManage;
using Alrato.DiG.CAD.Public.LayerManage.Models;
using Alrato.DiG.CAD.Public.LayerManage.Utils;
using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

public class LayerManageTestCmd : IFsCommand
{
    /// <summary>
    /// One constant feeds both the registered command name and the CommandName property, so the two
    /// always match.
    /// </summary>
    private const string CmdName = "DiGLayerManagTest";

    // 实现命令名称属性
    public string CommandName => CmdName;

    // 实现测试场景1：LayerManage 图层管理测试
    [CommandMethod("DiGGroup", CmdName, CommandFlags.Modal)]
    public void Run()
    {
        Document doc = Application.DocumentManager.MdiActiveDocument;
        Editor editor = doc.Editor;
        Database db = doc.Database;

        editor.WriteMessage("\n检查 LayerTags 图层是否存在...");

        // 通过 LayerTags 接口获取图层信息（需确保 LayerTags 中已有对应枚举和配置）
        LayerInfo layerInfo = LayerManager.GetLayerInfoByTag(LayerTags.PanelTag);
        if (layerInfo != null)
        {
            // This runs before the transaction so the layer name assigned to the line later refers
            // to an existing layer.
            LayerManager.EnsureLayerExist(layerInfo);

            editor.WriteMessage("\nDimTag 图层已存在或已创建.");
        }
        else
        {
            editor.WriteMessage("\nDimTag 图层信息未找到.");
            Application.ShowAlertDialog("LayerTags 图层信息未找到");
            return;
        }

        // 在固定坐标创建直线实体
        Point3d startPoint = new Point3d(0, 0, 0);
        // The fixed endpoints give a line from the origin to (10000, 1000, 0), about 10050 drawing
        // units long.
        Point3d endPoint = new Point3d(10000, 1000, 0);

        using (Transaction tr = db.TransactionManager.StartTransaction())
        {
            try
            {
                editor.WriteMessage("\n开始创建直线...");
                BlockTable blockTable = tr.GetObject(db.BlockTableId, OpenMode.ForWrite) as BlockTable;
                BlockTableRecord blockTableRecord = tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                Line line = new Line(startPoint, endPoint);
                // Applies the database's current defaults first, and the next line then overrides
                // only the layer.
                line.SetDatabaseDefaults();
                line.Layer = layerInfo.layerName;

                blockTableRecord.AppendEntity(line);
                // Registers the new line with the transaction so the commit below writes it.
                tr.AddNewlyCreatedDBObject(line, true);
                tr.Commit();
                editor.WriteMessage("\n直线创建成功.");
            }
            catch (System.Exception ex)
            {
                editor.WriteMessage($"\n创建直线失败：{ex.Message}");
                Application.ShowAlertDialog($"创建直线失败：{ex.Message}");
                // Rolls back anything appended before the exception, so no partial line stays in
                // the drawing.
                tr.Abort();
            }
        }
    }
}
