/*
 * Loads the command menu from CmdsMenu.csv into button groups keyed by a pair of first and second
 * control values. It exposes the groups for the selected pair. Construction reads the file and
 * then restores font size and row height from UserSettings. Changing either control swaps Groups
 * to the matching collection, or to an empty one for a pair with no rows. The bigger and smaller
 * commands step both sizes, clamp them to fixed ranges and save them back to UserSettings.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Alrato.DiG.Core.DiGSettings;
using Alrato.DiG.CAD.Main.OperateWizard.Models;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;

namespace Alrato.DiG.CAD.Main.OperateWizard.ViewModel
{
    internal partial class OperateWizardViewModel : ObservableObject
    {
        private string _configPath = Path.Combine(TheMainApp.LoadPath, "Assets", "CmdsMenu.csv");
        private string _icoDir = Path.Combine(TheMainApp.LoadPath, "Assets", "Icons");
        /// <summary>
        /// Stays null when the file is missing or yields no valid row, which makes both control
        /// change handlers do nothing.
        /// </summary>
        private IReadOnlyDictionary<(string, string), ObservableCollection<GroupModel>> _allGroups;
        private UserSettings _userSettings;

        public OperateWizardViewModel()
        {
            ReadCmdsConfig();
            // LoadHeight assigns through the properties but never calls SaveHeight, so loading
            // does not rewrite the settings.
            LoadHeight();
        }

        [ObservableProperty]
        private ObservableCollection<GroupModel> _groups = new ObservableCollection<GroupModel>();

        [ObservableProperty]
        List<string> firstControlList;

        [ObservableProperty]
        List<string> secondControlList;

        partial void OnFirstControlChanged(string value)
        {
            // During ReadCmdsConfig _allGroups is still null, so this does nothing and
            // ReadCmdsConfig sets Groups itself.
            if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(SecondControl))
            {
                if (_allGroups != null)
                {
                    // Clearing first forces a change notification even when the lookup returns the
                    // same collection instance, which the generated setter would otherwise ignore.
                    Groups = null;
                    // The two lists are filled independently, so a selected pair may have no rows;
                    // it then gets an empty collection.
                    Groups = _allGroups.TryGetValue((FirstControl, SecondControl), out var groups) ? groups : new ObservableCollection<GroupModel>();
                }
            }
        }

        partial void OnSecondControlChanged(string value)
        {
            if (!string.IsNullOrEmpty(FirstControl) && !string.IsNullOrEmpty(value))
            {
                if (_allGroups != null)
                {
                    Groups = null;
                    Groups = _allGroups.TryGetValue((FirstControl, value), out var groups) ? groups : new ObservableCollection<GroupModel>();
                }
            }
        }

        [ObservableProperty]
        string firstControl;
        [ObservableProperty]
        string secondControl;

        [ObservableProperty]
        int rowHeight = 28;
        [ObservableProperty]
        int fontSize = 12;

        [RelayCommand]
        private void DisplayBigger()
        {
            try
            {
                // One step from 28 and 12 gives 30 and 13; row height reaches its cap of 40 after
                // six steps, when font size is 18.
                RowHeight += 2;
                FontSize += 1;
                ClampValues();
            }
            catch (System.Exception ex)
            {
                Serilog.Log.Error("DisplayBigger发生异常: {@Exception}", ex);
            }
        }

        [RelayCommand]
        private void DisplaySmaller()
        {
            try
            {
                RowHeight -= 2;
                FontSize -= 1;
                ClampValues();
            }
            catch (System.Exception ex)
            {
                Serilog.Log.Error("DisplaySmaller发生异常: {@Exception}", ex);
            }
        }

        private void ClampValues()
        {
            // Keeps row height within 28 to 40 and font size within 12 to 20; for example 40 + 2 =
            // 42 is set back to 40.
            RowHeight = RowHeight < 28 ? 28 : RowHeight > 40 ? 40 : RowHeight;
            FontSize = FontSize < 12 ? 12 : FontSize > 20 ? 20 : FontSize;
            // Every button press saves the settings, even when clamping leaves the values
            // unchanged.
            SaveHeight();
        }

        private void ReadCmdsConfig()
        {
            Dictionary<(string, string), ObservableCollection<GroupModel>> allGroups = new();
            FirstControlList = new List<string>();
            SecondControlList = new List<string>();

            // A missing file leaves both lists empty and _allGroups null.
            if (!File.Exists(_configPath))
            {
                // 命令配置文件不存在,请检查
                var dialog = new Autodesk.Windows.TaskDialog()
                {
                    ContentText = "命令配置文件不存在,请检查:\n" + _configPath,
                    WindowTitle = "警告",
                };
                dialog.Show();
                return;
            }

            using (StreamReader reader = new StreamReader(_configPath, Encoding.UTF8))
            {
                // The first line is the header.
                reader.ReadLine();
                string line;
                // Reading stops at the first blank line, so rows after it are ignored.
                while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                {
                    // Plain comma split with no quote handling. Rows with fewer than seven fields
                    // are skipped, and fields past the seventh are ignored.
                    string[] strs = line.Split(',');
                    if (strs.Length > 6)
                        ReadLine(strs, ref allGroups);
                }
            }
            // Both defaults come from the first valid row, so this pair is always a key of
            // allGroups when Groups is set below.
            FirstControl = FirstControlList.FirstOrDefault();
            SecondControl = SecondControlList.FirstOrDefault();

            if (string.IsNullOrEmpty(FirstControl) || string.IsNullOrEmpty(SecondControl))
            {
                // 命令配置文件无效
                var dialog = new Autodesk.Windows.TaskDialog()
                {
                    ContentText = "未成功读取命令配置文件,请检查该文件是否存在有效内容",
                    WindowTitle = "警告",
                };
                dialog.Show();
            }
            else
            {
                _allGroups = allGroups;
                Groups = _allGroups[(FirstControl, SecondControl)];
            }
        }

        private void ReadLine(string[] fields, ref Dictionary<(string, string), ObservableCollection<GroupModel>> allGroups)
        {
            string first = fields[0];
            string second = fields[1];
            string groupName = fields[2];
            string btnName = fields[3];
            string cmd = fields[4];
            string note = fields[5];
            string image = fields[6];

            // The note and image columns are optional; a row missing any of the other five is
            // dropped.
            if (string.IsNullOrEmpty(first) || string.IsNullOrEmpty(second) || string.IsNullOrEmpty(groupName) || string.IsNullOrEmpty(btnName) || string.IsNullOrEmpty(cmd))
                return;

            // The lists keep first-seen order without duplicates.
            if (!FirstControlList.Contains(first))
                FirstControlList.Add(first);
            if (!SecondControlList.Contains(second))
                SecondControlList.Add(second);

            if (!allGroups.ContainsKey((first, second)))
            {
                allGroups.Add((first, second), new ObservableCollection<GroupModel>());
            }
            var groups = allGroups[(first, second)];
            // Groups with the same header within one pair are merged, and buttons are appended in
            // file order.
            var group = groups.FirstOrDefault(item => item.Header == groupName);
            if (group == null)
            {
                group = new GroupModel(groupName);
                groups.Add(group);
            }
            // Cmd holds the command text and CmdName the button name.
            var btn = new ButtonModel(cmd, btnName, note);
            // Uses the named icon if it exists, otherwise NotFoundIcon.png if that exists; an
            // empty image column skips both.
            if (!string.IsNullOrEmpty(image))
            {
                string noFoundPath = Path.Combine(_icoDir, "NotFoundIcon.png");
                string imagePath = Path.Combine(_icoDir, image);
                if (File.Exists(imagePath))
                    btn.ImageSource = imagePath;
                else if (File.Exists(noFoundPath))
                    btn.ImageSource = noFoundPath;
            }
            group.Buttons.Add(btn);
        }

        private void LoadHeight()
        {
            // GetRequiredService throws if UserSettings is not registered.
            _userSettings = TheMainApp.ServiceProvider.GetRequiredService<UserSettings>();
            // Without saved settings the defaults 28 and 12 stay. Loaded values are not clamped
            // until the next resize command.
            if (_userSettings.PluginMenuSettings != null)
            {
                FontSize = _userSettings.PluginMenuSettings.FontSize;
                RowHeight = _userSettings.PluginMenuSettings.RowHeight;
            }
        }

        private void SaveHeight()
        {
            // Creates the settings section the first time sizes are saved.
            if (_userSettings.PluginMenuSettings == null)
                _userSettings.PluginMenuSettings = new PluginMenuSettings();
            _userSettings.PluginMenuSettings.FontSize = FontSize;
            _userSettings.PluginMenuSettings.RowHeight = RowHeight;
            _userSettings.Save();
        }
    }
}
