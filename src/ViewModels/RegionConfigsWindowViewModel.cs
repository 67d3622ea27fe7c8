/*
 * Backs a WPF window that edits the region configurations of the project that owns the active
 * AutoCAD drawing. Loaded runs first and in a fixed order: it resolves the project and drawing,
 * loads the project's region configs, reads system names from the local standard library, and
 * finds or creates the drawing config that records which region config is active. The new, copy,
 * delete and activate commands change only the in-memory collection and mark each model with a
 * pending action. Ok then sends those actions to the config service one by one and saves the
 * drawing config, while Cancel asks before discarding pending actions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Alrato.DiG.CAD.Main.Models.Configs;
using Alrato.DiG.CAD.Main.Utils;
using Alrato.DiG.CAD.Main.Views;
using Alrato.DiG.Core.DiGConfigs;
using Alrato.DiG.Core.DiGProjects;
using Alrato.DiG.Core.MessageBars;
using Alrato.DiG.OcpApi;
using Alrato.DiG.OcpApi.Models;
using Alrato.DiG.Service;
using Alrato.DiG.Service.DiGConfigs;
using Serilog;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using DiGDrawing = Alrato.DiG.Core.DiGProjects.DiGDrawing;
using DiGProject = Alrato.DiG.Core.DiGProjects.DiGProject;

namespace Alrato.DiG.CAD.Main.ViewModels;

public sealed partial class RegionConfigsWindowViewModel : ObservableObject
{
    private readonly Services.DesktopWeaker _desktopWeaker;
    private readonly IOcpCADApiClient _ocpCADApiClient;
    private readonly IOcpDiGConfigsService _ocpDiGRegionConfigsService;
    private readonly IDiGProjectProvider _projectProvider;
    private readonly ILibraryInfoProvider _libraryInfoProvider;
    private readonly ILogger _logger;

    [ObservableProperty] private bool _isWorking;
    [ObservableProperty] private string? _workingMsg;
    [ObservableProperty] private DiGProject? _project;
    /// <summary>
    /// Replaced as a whole by GetAllConfigs during Loaded, so commands that read it depend on
    /// Loaded having run.
    /// </summary>
    [ObservableProperty] private ObservableCollection<DiGRegionConfigModel> _regionConfigs;

    [ObservableProperty]
    private DiGRegionConfigModel? _selectedDiGRegionConfigModel;

    /// <summary>
    /// Distinct system names from the standard library, filled by GetLibraryInfo and offered as
    /// choices in the new-config dialog.
    /// </summary>
    [ObservableProperty] private List<string>? _systemNames;
    public ObservableCollection<MessageBar> MessageBars { get; } = new();

    public RegionConfigsWindowViewModel(Services.DesktopWeaker desktopWeaker, IOcpCADApiClient ocpCADApiClient,
        IOcpDiGConfigsService ocpDiGRegionConfigsService, IDiGProjectProvider projectProvider,
        ILibraryInfoProvider libraryInfoProvider, ILogger logger)
    {
        _desktopWeaker = desktopWeaker;
        _ocpCADApiClient = ocpCADApiClient;
        _ocpDiGRegionConfigsService = ocpDiGRegionConfigsService;
        _projectProvider = projectProvider;
        _libraryInfoProvider = libraryInfoProvider;
        _logger = logger;
    }

    /// <summary>
    /// Set only when Cancel closes the window after confirmation; Ok and load failures leave it
    /// false.
    /// </summary>
    public bool UserCancel { get; private set; }
    public DiGDrawingConfig? DrawingConfig { get; private set; }
    public DiGDrawing? Drawing { get; private set; }

    /// <summary>
    /// Deleted models that already exist on the server; they leave RegionConfigs, so Ok and
    /// PromptUserCancel merge this list back in to see their Delete action.
    /// </summary>
    private readonly List<DiGRegionConfigModel> _configToDelete = new();

    [RelayCommand]
    private void DeleteMessageBar(MessageBar messageBar) => MessageBars.Remove(messageBar);

    [RelayCommand]
    private async Task Loaded(Window window)
    {
        // Stays true until the finally block, including on the early-return paths.
        IsWorking = true;
        try
        {
            // GetLibraryInfo, GetDrawingConfig and GetRegionConfig dereference Workspace with the
            // null-forgiving operator, so loading stops here when it is missing.
            if (_desktopWeaker.Workspace == null)
            {
                window.Close();
                Application.ShowAlertDialog("无法获取客户端工作区！");
                return;
            }

            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
            {
                window.Close();
                Application.ShowAlertDialog("当前未打开文档！");
                return;
            }

            WorkingMsg = "获取项目信息...";
            // GetProject closes the window and shows its own message on failure, so a false result
            // only needs a return.
            if (!await GetProject(window, doc)) return;
            WorkingMsg = "加载所有项目配置...";
            // Must run before GetDrawingConfig, which picks the active model from RegionConfigs.
            await GetAllConfigs(Project!);
            WorkingMsg = "加载系统信息...";
            // Like GetProject, a false result means the window was already closed.
            if (!GetLibraryInfo(window)) return;
            WorkingMsg = "确定活动配置...";
            await GetDrawingConfig(Project!, Drawing!);
        }
        catch (Exception e)
        {
            // Any failure in the load steps ends the session: the error is logged, shown, and the
            // window closed.
            _logger?.Error("加载项目配置信息错误：{@Exception}", e);
            Application.ShowAlertDialog(e.Message);
            window.Close();
        }
        finally
        {
            IsWorking = false;
        }
    }

    /// <summary>
    ///  新建一个区域配置
    /// </summary>
    [RelayCommand]
    private async Task NewConfig(Window window)
    {
        try
        {
            // The dialog receives the current config names along with the system names.
            var dialog = new NewRegionConfigDialog(SystemNames!,
                RegionConfigs.Select(p => p.Name).ToList())
            {
                Owner = window
            };
            // A false or null dialog result leaves the collection unchanged.
            if (!dialog.ShowDialog().GetValueOrDefault()) return;
            var config = await GetRegionConfig(dialog.Vm);

            // The new config is active only when it is the first one in the list.
            var model = new DiGRegionConfigModel(config, this)
            {
                //设为新建
                Action = DiGRegionAction.Add,
                IsChanged = true,
                IsActive = RegionConfigs.Count == 0
            };
            RegionConfigs.Add(model);
            // The first config becomes the drawing's active one, as ActiveSelectedConfig does.
            if (model.IsActive) DrawingConfig!.ActiveRegionInfoConfigId = config.CadConfigurationData.ConfigId;
        }
        catch (Exception e)
        {
            _logger.Error("新建区域配置发生错误：{@Exception}", e);
            MessageBars.AddError("新建区域配置错误: " + e.Message, e);
        }
    }

    [RelayCommand]
    private void CopyConfig(Window window)
    {
        var selected = SelectedDiGRegionConfigModel;
        if (selected == null)
        {
            MessageBars.AddWarning("无法复制", "请先选择一个要复制的配置！");
            return;
        }

        try
        {
            // The source config is cloned, so edits to the copy go to a separate DiGRegionConfig
            // object.
            var config = (DiGRegionConfig)selected.DiGRegionConfig.Clone();
            var model = new DiGRegionConfigModel(config, this)
            {
                Name = SolveName(config.CadConfigurationData.Name),
                Action = DiGRegionAction.Add,
                IsChanged = true
            };
            RegionConfigs.Add(model);

            // Selecting the copy lets the user edit it straight away.
            SelectedDiGRegionConfigModel = model;
        }
        catch (Exception e)
        {
            _logger.Error("复制区域配置发生错误：{@Exception}", e);
            MessageBars.AddError("复制区域配置错误：" + e.Message, e);
        }
    }

    /// <summary>
    /// Builds a name not used by any current model. For example, if the trimmed base is "A" and the
    /// list holds "A" and "A1", the loop tries "A1" and then returns "A2"; an unused base is
    /// returned as is.
    /// </summary>
    private string SolveName(string name)
    {
        name = CharUtils.TrimEndDigit(name);
        var baseName = name;
        // The name list is captured once; the copy being named is not in it yet.
        var configNames = RegionConfigs.Select(p => p.Name).ToList();
        var index = 1;
        while (configNames.Contains(name))
        {
            name = baseName + index++;
        }

        return name;
    }

    [RelayCommand]
    private void ActiveSelectedConfig(Window window)
    {
        var config = SelectedDiGRegionConfigModel;
        if (SelectedDiGRegionConfigModel == null)
        {
            MessageBars.AddWarning("无法激活, 请先选择一个要设为当前的配置");
            return;
        }

        // Clears every other model so exactly one is marked active.
        foreach (var item in RegionConfigs)
        {
            if (item == config) continue;
            item.IsActive = false;
        }

        SelectedDiGRegionConfigModel.IsActive = true;

        // Only changes the in-memory drawing config; it reaches the server when Ok saves
        // DrawingConfig.
        DrawingConfig!.ActiveRegionInfoConfigId = SelectedDiGRegionConfigModel.DiGRegionConfig.CadConfigurationData
            .ConfigId;
    }

    [RelayCommand]
    private void DeleteConfig(Window window)
    {
        var config = SelectedDiGRegionConfigModel;
        if (config == null)
        {
            MessageBars.AddWarning("无法删除", "请先选择一个要删除的配置！");
            return;
        }

        try
        {
            // 在界面上移除
            var result = RegionConfigs.Remove(config);
            // Remove returns false when the model is not in the collection, and nothing else is
            // changed.
            if (!result)
            {
                MessageBars.AddError("删除失败", "无法删除配置！");
                return;
            }

            // A model still marked Add was never sent to the server, so removing it from the list
            // is enough; all others are queued as deletes.
            if (config.Action != DiGRegionAction.Add)
            {
                config.Action = DiGRegionAction.Delete;
                _configToDelete.Add(config);
            }
        }
        catch (Exception e)
        {
            _logger.Error("删除区域配置发生错误：{@Exception}", e);
            MessageBars.AddError("删除区域配置错误：" + e.Message, e);
        }
    }

    [RelayCommand]
    private async Task Ok(Window window)
    {
        IsWorking = true;
        try
        {
            // Union merges the live list with queued deletions without duplicates, and models
            // whose Action is None are skipped. Items are processed in list order, then deletions.
            var items = RegionConfigs.Union(_configToDelete)
                .Where(p => p.Action != DiGRegionAction.None)
                .ToList();
            for (var i = 0; i < items.Count; i++)
            {
                var item = items[i];
                // An unknown action throws here, before any call is made for that item.
                var action = item.Action switch
                {
                    DiGRegionAction.Modify => "修改",
                    DiGRegionAction.Add => "添加",
                    DiGRegionAction.Delete => "删除",
                    _ => throw new NotSupportedException(item.Action.ToString())
                };

                WorkingMsg = $"({i + 1}/{items.Count})正在{action}...";

                if (item.Action == DiGRegionAction.Add)
                {
                    // Save runs before the service call so the service receives a DiGRegionConfig
                    // that includes the model's edits.
                    item.Save();
                    await _ocpDiGRegionConfigsService.AddConfig(item.DiGRegionConfig);
                }
                else if (item.Action == DiGRegionAction.Modify)
                {
                    item.Save();
                    await _ocpDiGRegionConfigsService.UpdateConfig(item.DiGRegionConfig);
                }
                else if (item.Action == DiGRegionAction.Delete)
                {
                    // Deletes send the config without calling Save first.
                    await _ocpDiGRegionConfigsService.DeleteConfig(item.DiGRegionConfig);
                }
                else
                {
                    throw new NotSupportedException($"不支持的操作:{item.Action}");
                }
            }

            // 保存图纸配置
            WorkingMsg = "保存活动配置中...";
            // The drawing config is always saved last, even when no region config changed, so the
            // active config ID chosen in this session is stored.
            await _ocpDiGRegionConfigsService.UpdateConfig(DrawingConfig!);
        }
        catch (Exception e)
        {
            // Service calls made before a failure are not undone; the error is shown and the
            // window still closes in finally.
            _logger.Error("新建区域配置发生错误：{@Exception}", e);
            AcadTaskDialogUtils.ShowError("新建区域配置", e, null);
        }
        finally
        {
            IsWorking = false;
            // Closing here happens on both success and failure, and UserCancel stays false.
            window.Close();
        }
    }

    [RelayCommand]
    private void Cancel(Window window)
    {
        try
        {
            // The window stays open when the user declines to discard changes.
            if (PromptUserCancel(window))
            {
                UserCancel = true;
                window.Close();
            }
        }
        catch (Exception e)
        {
            _logger.Error("新建区域配置发生错误：{@Exception}", e);
            AcadTaskDialogUtils.ShowError("新建区域配置", e, null);

            // The window is closed even when the prompt itself fails.
            window?.Close();
        }
    }

    internal bool PromptUserCancel(Window window)
    {
        // 这里判断是否有修改, 确定是否提示用户
        var items = RegionConfigs.Union(_configToDelete).Where(p => p.Action != DiGRegionAction.None).ToList();
        // With no pending actions the window closes without asking.
        if (items.Count == 0) return true;

        // The count shown is the number of pending actions, including queued deletions.
        return AcadTaskDialogUtils.Prompt("放弃更改？", $"当前有{items.Count}项修改，确定要放弃更改吗？", window);
    }

    private async Task<bool> GetProject(Window window, Autodesk.AutoCAD.ApplicationServices.Document doc)
    {
        // The document's full path is used both to parse the project and to find the drawing.
        Project = await _projectProvider.ParseFromDrawingAsync(doc.Name, true);
        // The drawing is matched by an exact, case-sensitive comparison of its FilePath with the
        // document name.
        Drawing = DiGProject.GetAllNodesRecursive(Project).OfType<DiGDrawing>().FirstOrDefault(p => p.FilePath == doc.Name);
        if (Drawing == null)
        {
            MessageBox.Show(window, "图纸在项目目录下，但未在服务器找到对应！" + doc.Name, "图纸无法对应服务器",
                MessageBoxButton.OK,
                MessageBoxImage.Hand);
            window.Close();
            return false;
        }

        return true;
    }

    private async Task GetAllConfigs(DiGProject project)
    {
        var regionConfigs = new ObservableCollection<DiGRegionConfigModel>();
        // Only results of type DiGRegionConfig are kept; each becomes a model linked to this view
        // model.
        foreach (var config in (await _ocpDiGRegionConfigsService.QueryConfigs(project.Name, DiGConfigType.Region))
                 .OfType<DiGRegionConfig>()
                 .Select(p => new DiGRegionConfigModel(p, this)))
        {
            regionConfigs.Add(config);
        }

        // Assigning the finished collection raises a single change notification for RegionConfigs.
        RegionConfigs = regionConfigs;
    }

    private bool GetLibraryInfo(Window window)
    {
        // An empty result is treated as a standard library that has not been synced.
        var standardNodes = _libraryInfoProvider.LoadLibsFile<StandardNodeDataItem>(_desktopWeaker.Workspace!.LocalDirectory);
        if (standardNodes.Count == 0)
        {
            MessageBox.Show(window, "当前标准库未同步，请先前往 客户端->标准库 同步节点信息。", "未同步库！",
                MessageBoxButton.OK,
                MessageBoxImage.Hand);
            window.Close();
            return false;
        }

        // Duplicate system names from several nodes appear once.
        SystemNames = standardNodes.Select(p => p.SystemName).Distinct().ToList();
        return true;
    }

    private async Task GetDrawingConfig(DiGProject project, DiGDrawing drawing)
    {
        // Results for the drawing's name are narrowed to the one whose DrawingId equals the
        // drawing's file item Id.
        DrawingConfig = (await _ocpDiGRegionConfigsService.QueryConfigs(project.Name, DiGConfigType.Drawing,
                drawing.Name))
            .OfType<DiGDrawingConfig>().FirstOrDefault(p => p.DrawingId == drawing.FileItem!.Id);
        // With no drawing config on the server, one is created and added at once, before Ok, with
        // the first region config (if any) as active.
        if (DrawingConfig == null)
        {
            DrawingConfig = DiGDrawingConfig.Create(project.Name, drawing.Name, _desktopWeaker!.Workspace!.UserInfo,
                drawing.FileItem!);
            var activeRegionConfig = RegionConfigs.FirstOrDefault();
            if (activeRegionConfig != null)
            {
                DrawingConfig.ActiveRegionInfoConfigId =
                    activeRegionConfig.DiGRegionConfig.CadConfigurationData.ConfigId;
                activeRegionConfig.IsActive = true;
            }

            await _ocpDiGRegionConfigsService.AddConfig(DrawingConfig);
        }
        else
        {
            // The stored active ID selects the matching model; the model is marked active and
            // nothing is sent.
            var activeRegionConfig = RegionConfigs.FirstOrDefault(p =>
                p.DiGRegionConfig.CadConfigurationData.ConfigId == DrawingConfig.ActiveRegionInfoConfigId);
            if (activeRegionConfig != null)
            {
                activeRegionConfig.IsActive = true;
            }
            else
            {
                // When the stored ID matches no model, the first model becomes active and the
                // drawing config is updated on the server at once. With no region configs at all,
                // no model is active.
                activeRegionConfig = RegionConfigs.FirstOrDefault();
                if (activeRegionConfig != null)
                {
                    activeRegionConfig.IsActive = true;
                    DrawingConfig.ActiveRegionInfoConfigId =
                        activeRegionConfig.DiGRegionConfig.CadConfigurationData.ConfigId;
                    await _ocpDiGRegionConfigsService.UpdateConfig(DrawingConfig);
                }
            }
        }
    }

    private async Task<DiGRegionConfig> GetRegionConfig(NewRegionConfigDialogViewModel vm)
    {
        // Parameters come from the API for the system chosen in the dialog.
        var parameters = await _ocpCADApiClient.QueryNodeAndStyleParamterBySystemAsync(vm.SelectedSystem);
        var regionParameters = new List<RegionParameter>();
        // Each key becomes a "节点参数" parameter whose options are its values, whose default is the
        // first value, and whose options are empty when values are null.
        regionParameters.AddRange(parameters.DeserializedData!.Keys.Select(key => new RegionParameter()
        {
            Name = key.Name, Options = key.Values?.ToArray() ?? [], Value = key.Values?.FirstOrDefault(),
            GroupName = "节点参数"
        }));
        // Each Shoubian entry becomes a "基础参数" parameter flagged with Shoubian = true and given no
        // options.
        regionParameters.AddRange(
            parameters.DeserializedData.Shoubian.Select(shoubian => new RegionParameter()
            {
                Name = shoubian, Shoubian = true, GroupName = "基础参数"
            }));

        // 创建配置
        var config = DiGRegionConfig.Create(Project!.Name, vm.Name, vm.SelectedSystem!,
            _desktopWeaker.Workspace!.UserInfo, regionParameters);
        return config;
    }
}
