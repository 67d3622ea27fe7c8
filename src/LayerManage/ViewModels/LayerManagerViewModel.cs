/*
 * Backs the layer manager window. It loads layer rows from the user sheet, or from the application
 * sheet when no user sheet exists, and keeps every row in _allLayerModel. ItemSource shows only
 * the rows of the group in SelectGroup, and OnSelectGroupChanged rebuilds it whenever that group
 * changes. The save and generate commands convert all rows back and pass them to
 * LayerManager.UpdateLayerDic, then write them to the user sheet. The generate commands also add
 * or update drawing layers, one per distinct layer name.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Alrato.DiG.CAD.Main.LayerManage.Models;
using Alrato.DiG.CAD.Main.LayerManage.Views;
using Alrato.DiG.CAD.Public.LayerManage.Models;
using Alrato.DiG.CAD.Public.LayerManage.Utils;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace Alrato.DiG.CAD.Main.LayerManage.ViewModels
{
   internal partial class LayerManagerViewModel : ObservableObject
   {

      [ObservableProperty]
      private ObservableCollection<LayerInfoModel> _itemSource;

      [ObservableProperty]
      private List<string> _groupList = new List<string>();

      [ObservableProperty]
      private string _selectGroup;

      /// <summary>
      /// Keeps the first row for each LayerName, in _allLayerModel order, so a name that appears in
      /// several groups takes the settings of its earliest row. For example, rows A/g1, B/g1, A/g2
      /// give A from g1, then B. Each row is checked by a linear scan of the results, so the cost
      /// grows with the square of the row count.
      /// </summary>
      private List<LayerInfo> DistinctLayerInfos
      {
         get
         {
            // 创建一个用于存储结果的新列表
            var resultList = new List<LayerInfo>();

            // 遍历 _allLayerModel 中的每个元素
            foreach (LayerInfoModel item in _allLayerModel)
            {
               // 检查结果列表中是否已经存在与当前项具有相同 LayerName 的元素
               var existingItem = resultList.FirstOrDefault(temp => temp.layerName == item.LayerName);


               // 如果不存在
               if (existingItem == null)
               {
                  // 添加缺少的项到结果列表的末尾
                  var missingItem = new LayerInfo
                  {
                     groupName = item.GroupName,
                     layerTag = item.LayerTag,
                     layerName = item.LayerName,
                     layerLabel = item.LayerLabel,
                     layerColor = item.LayerColor,
                     lineType = item.LineType,
                     layerExplain = item.LayerExplain,
                     lineWidth = item.LineWidth,
                     isPrint = item.IsPrint,
                     transparence = item.Transparence,
                  };
                  resultList.Add(missingItem);
               }
            }

            return resultList;
         }
      }

      /// <summary>
      ///  储存配置文件的全部数据
      /// </summary>
      List<LayerInfoModel> _allLayerModel;

      /// <summary>
      /// InitSource has no try/catch, so any exception from reading the sheet propagates out of
      /// this constructor.
      /// </summary>
      public LayerManagerViewModel()
      {
         InitSource();
      }

      /// <summary>
      /// Like the other commands, this receives the window as its parameter; the others use it as
      /// the owner of their message boxes.
      /// </summary>
      [RelayCommand]
      void Close(LayerManagerView view)
      {
         view.Close();
      }

      [RelayCommand]
      void RecoverDefault(LayerManagerView view)
      {
         // Reloads from the application sheet only and discards in-memory edits. Nothing is
         // written to disk until SaveConfig or a generate command runs.
         try
         {
            var layerInfos = ConvertCSVUtil.GetLayerListFromSheet(LayerManager.CfgAppPath);

            _allLayerModel = ConvertItemSource(layerInfos);
            // The default sheet may hold other groups, so the list is rebuilt as InitSource does.
            GroupList = _allLayerModel.Select(item => item.GroupName).Distinct().ToList();
            // Keeps the current group if it still exists and otherwise picks the first one. If
            // SelectGroup is unchanged, the toolkit does not call OnSelectGroupChanged, so the
            // filter is rebuilt by hand below.
            if (!GroupList.Contains(SelectGroup)) SelectGroup = GroupList.FirstOrDefault();
            var filtered = new ObservableCollection<LayerInfoModel>();
            foreach (var item in _allLayerModel.Where(item => item.GroupName == SelectGroup))
            {
               filtered.Add(item);
            }
            ItemSource = filtered;

            MessageBox.Show(view, "已恢复", "提示");
         }
         catch (Exception e)
         {
            MessageBox.Show(view, "恢复失败:" + e.Message, "错误");
            Log.Error("RecoverDefault发生异常: {@Exception}", e);
         }
      }

      [RelayCommand]
      void GenerateAdd(LayerManagerView view)
      {

         try
         {
            // Converts every row, including duplicate names, so the saved sheet keeps all groups
            // while only DistinctLayerInfos reaches the drawing.
            var layerInfos = ConvertLayerInfos(_allLayerModel);
            // The dictionary is updated with the full list before any layer is added, so the loop
            // runs after the refresh.
            LayerManager.UpdateLayerDic(layerInfos);

            foreach (var info in DistinctLayerInfos)
            {
               // Add mode only creates layers whose names are not yet present. Layers that already
               // exist are left untouched by this loop.
               if (!LayerManager.CheckStyleExist(info.layerName))
               {
                  LayerManager.AddLayerByLayerModel(info);
               }
            }
            // The sheet is written only after every layer call has succeeded. An exception earlier
            // skips the save and shows the error instead.
            ConvertCSVUtil.SetExcelFile(layerInfos, LayerManager.CfgUserPath);
            MessageBox.Show(view, "生成完成", "提示");
         }
         catch (Exception e)
         {
            MessageBox.Show(view, "生成失败:" + e.Message, "错误");
            Log.Error("GenerateAdd发生异常: {@Exception}", e);
         }
      }

      [RelayCommand]
      void GenerateReplace(LayerManagerView view)
      {
         try
         {
            var layerInfos = ConvertLayerInfos(_allLayerModel);
            LayerManager.UpdateLayerDic(layerInfos);

            foreach (var info in DistinctLayerInfos)
            {
               // Replace mode only updates layers that already exist. Names that are not present
               // are skipped, not created.
               if (LayerManager.CheckStyleExist(info.layerName))
               {
                  LayerManager.UpdateLayerByLayerModel(info);
               }
            }
            ConvertCSVUtil.SetExcelFile(layerInfos, LayerManager.CfgUserPath);
            MessageBox.Show(view, "生成完成", "提示");
         }
         catch (Exception e)
         {
            MessageBox.Show(view, "生成失败:" + e.Message, "错误");
            Log.Error("GenerateReplace发生异常: {@Exception}", e);
         }
      }

      [RelayCommand]
      void SaveConfig(LayerManagerView view)
      {
         try
         {
            // Uses the same conversion, dictionary update and sheet write as the generate
            // commands, but touches no drawing layers.
            var layerInfos = ConvertLayerInfos(_allLayerModel);
            LayerManager.UpdateLayerDic(layerInfos);
            ConvertCSVUtil.SetExcelFile(layerInfos, LayerManager.CfgUserPath);
            MessageBox.Show(view, "保存成功。", "提示");
         }
         catch (Exception e)
         {
            MessageBox.Show(view, "保存失败:" + e.Message, "错误");
            Log.Error("SaveConfig发生异常: {@Exception}", e);
         }
      }




      private void InitSource()
      {
         // The user sheet replaces the application sheet entirely; the two are never merged.
         List<LayerInfo> layerInfos = new List<LayerInfo>();

         //判断用户配置文件是否存在
         if (File.Exists(LayerManager.CfgUserPath))
         {
            layerInfos = ConvertCSVUtil.GetLayerListFromSheet(LayerManager.CfgUserPath);
         }
         else
         {
            layerInfos = ConvertCSVUtil.GetLayerListFromSheet(LayerManager.CfgAppPath);
         }

         _allLayerModel = ConvertItemSource(layerInfos);
         // ConvertItemSource always returns a list, never null. An empty sheet therefore gives an
         // empty GroupList and a null SelectGroup.
         GroupList = _allLayerModel?.Select(item => item.GroupName).Distinct().ToList()
            ?? new List<string>();
         // Setting a non-null group triggers OnSelectGroupChanged, which fills ItemSource. When
         // there are no groups, the value stays null and ItemSource is left unset.
         SelectGroup = GroupList.FirstOrDefault();

      }

      /// <summary>
      /// Field-by-field copy; a field added to LayerInfo must be added here, in ConvertLayerInfos
      /// and in DistinctLayerInfos, or it is lost on round trip.
      /// </summary>
      List<LayerInfoModel> ConvertItemSource(List<LayerInfo> layerInfos)
      {
         var list = new List<LayerInfoModel>();
         foreach (var item in layerInfos)
         {
            LayerInfoModel layerInfoModel = new LayerInfoModel()
            {
               GroupName = item.groupName,
               LayerTag = item.layerTag,
               LayerName = item.layerName,
               LayerLabel = item.layerLabel,
               LayerColor = item.layerColor,
               LineType = item.lineType,
               LayerExplain = item.layerExplain,
               LineWidth = item.lineWidth,
               IsPrint = item.isPrint,
               Transparence = item.transparence,
            };
            list.Add(layerInfoModel);
         }
         return list;
      }

      /// <summary>
      /// Inverse of ConvertItemSource: it keeps every row in order, duplicate layer names included.
      /// </summary>
      List<LayerInfo> ConvertLayerInfos(List<LayerInfoModel> layerInfoModels)
      {
         var list = new List<LayerInfo>();
         foreach (var item in layerInfoModels)
         {
            LayerInfo layerInfoModel = new LayerInfo()
            {
               groupName = item.GroupName,
               layerTag = item.LayerTag,
               layerName = item.LayerName,
               layerLabel = item.LayerLabel,
               layerColor = item.LayerColor,
               lineType = item.LineType,
               layerExplain = item.LayerExplain,
               lineWidth = item.LineWidth,
               isPrint = item.IsPrint,
               transparence = item.Transparence,
            };
            list.Add(layerInfoModel);
         }
         return list;
      }



      partial void OnSelectGroupChanged(string value)
      {
         // A null or empty group, as with an empty group list, leaves the previous ItemSource in
         // place.
         if (!string.IsNullOrEmpty(value))
         {
            // A new collection is assigned rather than the old one being refilled, so bound views
            // get one ItemSource change instead of one per item.
            var filtered = new ObservableCollection<LayerInfoModel>();
            foreach (var item in _allLayerModel.Where(item => item.GroupName == value))
            {
               filtered.Add(item);
            }
            ItemSource = filtered;
         }
      }
   }

}
