// Parts of the plug-in that run without WPF or a drawing: command registration, the project-info text,
// a region parameter's number, the layer window's loading and the Sentry sink.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Alrato.DiG.CAD.Main.Cmds;
using Alrato.DiG.CAD.Main.LayerManage.ViewModels;
using Alrato.DiG.CAD.Main.Models.Parameters;
using Alrato.DiG.CAD.Main.SentrySerilogSink;
using Alrato.DiG.CAD.Public.LayerManage.Models;
using Alrato.DiG.CAD.Public.LayerManage.Utils;
using Alrato.DiG.Core.DiGConfigs;
using Alrato.DiG.Core.DiGProjects;
using Autodesk.AutoCAD.Runtime;
using Sentry;
using Serilog;
using Xunit;

namespace Alrato.DiG.Tests.Main;

public class PluginTests
{
    [Fact]
    public void Commands_ArePublicMethodsOfPublicTypes_AsAutoCadRegistersThem()
    {
        Type[] types;
        // GetTypes throws when some types cannot load; e.Types holds null for those, and OfType
        // drops the nulls.
        try { types = typeof(OutLineCommand).Assembly.GetTypes(); }
        catch (ReflectionTypeLoadException e) { types = e.Types.OfType<Type>().ToArray(); } // windows need WPF
        // Non-public methods are included so that hidden commands are found and fail the check;
        // DeclaredOnly keeps inherited methods from being counted twice.
        var commands = types.SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
            .Where(m => m.GetCustomAttribute<CommandMethodAttribute>() != null).ToArray();
        // Guards against an empty list making the next check pass trivially.
        Assert.Contains(commands, m => m.GetCustomAttribute<CommandMethodAttribute>()!.GlobalName == "DiGProjectConfigs");
        // The failure message names the declaring type.
        Assert.All(commands, m => Assert.True(m.IsPublic && m.DeclaringType!.IsVisible, m.DeclaringType!.FullName));
    }

    [Fact]
    public void ProjectInfo_Names单体OrDesigner_OneLineEach()
    {
        var project = new DiGProject { Name = "项目", ProjectId = "P1", DesignType = DesignType.Detail, Designer = "张三" };
        // The building is a 单体 under the project and has its own designer.
        var building = new DiGProject { Name = "1号楼", ProjectId = "B1", DesignType = DesignType.单体, Designer = "李四", Parent = project };
        var drawing = new DiGDrawing { Name = "平面", FileType = "dwg", Parent = building };
        var head = "项目类型:详图 项目名称:项目 项目Id:P1";
        var tail = "图纸名称:平面 图纸类型:dwg";
        // The last empty element makes Join end the text with a newline; the middle line names the
        // building and its designer.
        Assert.Equal(string.Join(Environment.NewLine, head, "单体名称:1号楼 单体Id:B1 设计人:李四", tail, ""),
            ShowProjectInfoToConsoleCommand.GetProjectInfoString(project, drawing).ToString());
        // With the drawing directly under the project, the middle line shows only the project's
        // designer.
        drawing.Parent = project;
        Assert.Equal(string.Join(Environment.NewLine, head, "设计人:张三", tail, ""),
            ShowProjectInfoToConsoleCommand.GetProjectInfoString(project, drawing).ToString());
    }

    [Fact]
    public void RegionParameter_SavedNumber_ShowsInTheNumberEditorUnchanged()
    {
        // The value "50" is read as a number; the model starts unchanged after loading.
        var model = new RegionParameterModel(new RegionParameter { Name = "管径", Value = "50", Shoubian = true }, null!);
        Assert.Equal(RegionParameterVelueType.Number, model.ValueType);
        Assert.Equal(50, model.NumberValue);
        Assert.False(model.IsChanged);
    }

    [Fact]
    public void SentrySink_SendsErrorsAsEvents_KeepsInformationAsBreadcrumbs()
    {
        var sent = new List<SentryEvent>();
        using (var logger = new LoggerConfiguration().WriteTo.Sentry(o =>
               {
                   // BeforeSend records each event and returns null, which drops it, so nothing
                   // leaves the machine.
                   o.Dsn = "http://key@127.0.0.1:9/1";
                   // Client reports are turned off, so the dropped events produce no report of
                   // their own.
                   o.SendClientReports = false;
                   o.SetBeforeSend((e, _) => { sent.Add(e); return null; });
               }).CreateLogger())
        {
            logger.Information("打开 {File}", "a.dwg");
            logger.Error(new InvalidOperationException("坏了"), "失败 {Count}", 2);
        }

        // Only the error becomes an event; the information line rides along as a breadcrumb.
        var e = Assert.Single(sent);
        Assert.Equal(SentryLevel.Error, e.Level);
        // Numbers render bare, while strings render quoted, as in the breadcrumb's "a.dwg".
        Assert.Equal("失败 2", e.Message!.Formatted);
        Assert.IsType<InvalidOperationException>(e.Exception);
        Assert.Equal("打开 \"a.dwg\"", Assert.Single(e.Breadcrumbs).Message);
    }
}

/// <summary>
/// Shares the "Console" collection because it rewrites the user sheet that other layer tests read.
/// </summary>
[Collection("Console")]
public class LayerViewModelTests
{
    [Fact]
    public void LayerViewModel_LoadsTheUserSheetWhenPresent_ElseTheDefault()
    {
        var user = LayerManager.CfgUserPath;
        Directory.CreateDirectory(Path.GetDirectoryName(user)!);
        // Any existing user sheet is kept as bytes and put back in finally.
        var saved = File.Exists(user) ? File.ReadAllBytes(user) : null;
        try
        {
            // With no user sheet, the view model falls back to the shipped sheet, showing its
            // groups and the rows of the selected group.
            File.Delete(user);
            var shipped = ConvertCSVUtil.GetLayerListFromSheet(LayerManager.CfgAppPath);
            var vm = new LayerManagerViewModel();
            Assert.Equal(shipped.Select(r => r.groupName).Distinct(), vm.GroupList);
            Assert.Equal(shipped.Where(r => r.groupName == vm.SelectGroup).Select(r => r.layerName), vm.ItemSource.Select(m => m.LayerName));

            // A one-row user sheet then replaces the shipped rows entirely in a new view model.
            ConvertCSVUtil.SetExcelFile([new LayerInfo { groupName = "用户组", layerTag = "PanelTag", layerName = "U_层", layerLabel = "", layerColor = "1",
                lineType = "Continuous", layerExplain = "", lineWidth = "0.25", isPrint = true }], user);
            vm = new LayerManagerViewModel();
            Assert.Equal(new[] { "用户组" }, vm.GroupList);
            Assert.Equal("U_层", Assert.Single(vm.ItemSource).LayerName);
        }
        finally
        {
            // Restores the earlier user sheet, or deletes it if there was none.
            if (saved is null) File.Delete(user);
            else File.WriteAllBytes(user, saved);
        }
    }
}
