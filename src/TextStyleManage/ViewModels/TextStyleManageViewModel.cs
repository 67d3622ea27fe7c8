/*
 * Backs a WPF window for editing a list of text styles loaded from a JSON config, and pushes those
 * edits to the style dictionary, the drawing and the config file. On construction the config is
 * read, duplicate style names are dropped, and the result fills both the private info list and the
 * bound TextStyleItems collection. Each command rebuilds TextStyleInfo objects from the grid
 * items, refreshes the TextStyleManager dictionary first, then adds or overwrites drawing styles
 * or only saves, and writes the file last. Errors in every command are logged and shown in a
 * message box instead of being rethrown.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Alrato.DiG.CAD.Public.TextStyleManage.Models;
using Alrato.DiG.CAD.Public.TextStyleManage.Utils;
using Alrato.DiG.CAD.Main.TextStyleManage.Models;

namespace Alrato.DiG.CAD.Main.TextStyleManage.ViewModels
{
    public partial class TextStyleManageViewModel : ObservableObject
    {
        public TextStyleManageViewModel()
        {
            // Field initializers run before this call, so if loading fails the window still opens
            // with empty collections and no selection.
            InitSource();
        }

        /// <summary>
        /// 初始化界面数据
        /// </summary>
        private void InitSource()
        {
            try
            {
                _textStyleInfoList = TextStyleConfigUtil.GetStyleInfosFromJsonFile(TextStyleManager.ConfigPath);
                // Keeps only the first entry for each StyleName, in file order; for names A, B, A
                // the result is A (first one) and B.
                _textStyleInfoList = _textStyleInfoList
                .GroupBy(info => info.StyleName)
                .Select(group => group.First())
                .ToList();
                TextStyleItems = ConvertItemSource(_textStyleInfoList);
                // SelectedItem stays null when the config holds no styles.
                SelectedItem = TextStyleItems.FirstOrDefault();
                // The dictionary is filled from the deduplicated list, so it matches what the grid
                // shows.
                TextStyleManager.UpdateTextStyleDictionary(_textStyleInfoList);
            }
            catch (Exception ex)
            {
                Log.Error("初始化界面数据失败: {@Exception}", ex);
                System.Windows.MessageBox.Show("初始化界面数据失败，原因：" + ex.Message, "错误");
            }
        }

        /// <summary>
        /// 转换文字样式界面列表
        /// </summary>
        /// <param name="infoList"></param>
        /// <returns></returns>
        private ObservableCollection<TextStyleItem> ConvertItemSource(List<TextStyleInfo> infoList)
        {
            ObservableCollection<TextStyleItem> obItemList = new ObservableCollection<TextStyleItem>();
            // Builds a new collection rather than refilling the old one; callers assign it to
            // TextStyleItems, which raises the change notification for the bound view.
            foreach (var item in infoList.Select(ToTextStyleItem))
            {
                obItemList.Add(item);
            }
            return obItemList;
        }

        /// <summary>
        /// 文字样式信息转成界面列表项
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public TextStyleItem ToTextStyleItem(TextStyleInfo info)
        {
            // Copies each field one by one, so a field added to both classes must also be added
            // here.
            TextStyleItem item = new TextStyleItem();
            item.TextStyleTag = info.TextStyleTag;
            item.StyleMeaning = info.StyleMeaning;
            item.StyleName = info.StyleName;
            item.FontName = info.FontName;
            item.IsUseBigFont = info.IsUseBigFont;
            item.BigFontName = info.BigFontName;
            item.FontHeight = info.FontHeight;
            item.FontHeightForPrint = info.FontHeightForPrint;
            item.XScale = info.XScale;
            item.FontStyle = info.FontStyle;
            item.Annotative = info.Annotative;
            item.PaperOrientation = info.PaperOrientation;
            item.UpsideDown = info.UpsideDown;
            item.Backwards = info.Backwards;
            item.IsVertical = info.IsVertical;
            item.ObliquingAngle = info.ObliquingAngle;
            return item;
        }

        /// <summary>
        /// 界面数据转换为文字样式信息
        /// </summary>
        /// <returns></returns>
        private List<TextStyleInfo> ConvertStyleInfos(ObservableCollection<TextStyleItem> itemList) 
        {
            // Does the reverse of ToTextStyleInfo's counterpart here, using the item's own
            // conversion; duplicate names typed in the grid are not removed, so they reach the
            // file and are dropped only at the next load.
            return itemList.Select(styleInfo => styleInfo.ToTextStyleInfo()).ToList();
        }

        #region 命令执行方法
        /// <summary>
        /// 补充生成方法
        /// </summary>
        /// <param name="window"></param>
        [RelayCommand]
        private void GenerateAdd(Window window) 
        {
            try
            {
                List<TextStyleInfo> infoList = ConvertStyleInfos(TextStyleItems);
                TextStyleManager.UpdateTextStyleDictionary(infoList);
                // Styles are created from the edited infoList, so grid edits reach the drawing.
                foreach (var info in infoList)
                {
                    // Rows with an empty or null name are skipped for the drawing but are still
                    // written to the file below.
                    if (string.IsNullOrEmpty(info.StyleName))
                    {
                        continue;
                    }
                    // Only missing styles are created; styles already present keep their current
                    // settings.
                    if (!TextStyleManager.CheckStyleExist(info.StyleName))
                    {
                        TextStyleManager.AddStyleByStyleInfo(info);
                    }
                }
                // Saving comes after the loop, so an exception while adding a style jumps to the
                // catch and the file is left unchanged.
                TextStyleConfigUtil.SetJsonFile(infoList, TextStyleManager.ConfigPath);
                System.Windows.MessageBox.Show(window, "生成完成,正在保存当前配置。", "提示");
            }
            catch (Exception ex)
            {
                Log.Error("补充生成失败: {@Exception}", ex);
                System.Windows.MessageBox.Show(window, "补充生成失败", "错误");
            }
        }

        /// <summary>
        /// 覆盖生成方法
        /// </summary>
        [RelayCommand]
        private void GenerateReplace(Window window)
        {
            try
            {
                List<TextStyleInfo> infoList = ConvertStyleInfos(TextStyleItems);
                TextStyleManager.UpdateTextStyleDictionary(infoList);
                // Styles are overwritten from the edited infoList, the list written to the file.
                foreach (var info in infoList)
                {
                    if (string.IsNullOrEmpty(info.StyleName))
                    {
                        continue;
                    }
                    // The opposite filter to GenerateAdd: only existing styles are overwritten,
                    // and names not in the drawing are not created.
                    if (TextStyleManager.CheckStyleExist(info.StyleName))
                    {
                        TextStyleManager.UpdateStyleByStyleModel(info);
                    }
                }
                TextStyleConfigUtil.SetJsonFile(infoList, TextStyleManager.ConfigPath);
                System.Windows.MessageBox.Show(window, "生成完成,正在保存当前配置。", "提示");
            }
            catch (Exception ex)
            {
                Log.Error("覆盖生成失败: {@Exception}", ex);
                System.Windows.MessageBox.Show(window, "覆盖生成失败", "错误");
            }
        }

        /// <summary>
        /// 保存配置文件
        /// </summary>
        /// <param name="window"></param>
        [RelayCommand]
        private void SaveConfig(Window window) 
        {
            try
            {
                List<TextStyleInfo> infoList = ConvertStyleInfos(TextStyleItems);
                // Saving touches only the dictionary and the file; no drawing styles are added or
                // changed.
                TextStyleManager.UpdateTextStyleDictionary(infoList);
                TextStyleConfigUtil.SetJsonFile(infoList, TextStyleManager.ConfigPath);
                System.Windows.MessageBox.Show(window, "保存成功。", "提示");
            }
            catch (Exception ex)
            {
                Log.Error("保存配置文件失败: {@Exception}", ex);
                System.Windows.MessageBox.Show(window, "保存配置文件失败", "错误");
            }
        }

        /// <summary>
        /// 恢复默认
        /// </summary>
        [RelayCommand]
        private void RecoverDefault(Window window)
        {
            try
            {
                // Only the grid and the private list are replaced; the dictionary and the config
                // file are left as they were until a save or generate command runs. Unlike
                // InitSource, duplicate names are not removed here.
                _textStyleInfoList = TextStyleConfigUtil.GetStyleInfosFromJsonFile(TextStyleManager.DefaultConfigPath);
                TextStyleItems = ConvertItemSource(_textStyleInfoList);
                SelectedItem = TextStyleItems.FirstOrDefault();
            }
            catch (Exception ex)
            {
                Log.Error("恢复默认失败: {@Exception}", ex);
                System.Windows.MessageBox.Show(window, "恢复默认失败", "错误");
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="window"></param>
        [RelayCommand]
        private void Close(Window window)
        {
            // The window is passed in as the command parameter, so the view model holds no
            // reference to it.
            window.Close();
        }
        #endregion

        #region 命令属性
        [ObservableProperty]
        private ObservableCollection<TextStyleItem> _textStyleItems = [];

        /// <summary>
        /// The generator builds a SelectedItem property from this field; the code assigns that
        /// property so the view is notified.
        /// </summary>
        [ObservableProperty]
        public TextStyleItem _selectedItem = null;

        /// <summary>
        /// Holds the infos last loaded from a file; the commands read the grid items instead of
        /// this list.
        /// </summary>
        private List<TextStyleInfo> _textStyleInfoList = [];

        private List<TextStyleMenuItem> _menuItems = [];

        [ObservableProperty]
        public int _runningNum = 0;

        [ObservableProperty]
        public int _runningSucessNum = 0;

        [ObservableProperty]
        public int _runningFailNum = 0;
        #endregion
    }
}
