/*
 * Holds one text style as bindable properties for a WPF editor and moves it between the editor and
 * the drawing through TextStyleManager. ExtractTextStyle fills the properties from a style found
 * by ObjectId, and CreateTextStyle writes them back as a new or overwritten style. The partial
 * On...Changed handlers run from the generated setters and keep visibility, enabled flags and
 * warning colours in step with the chosen font. ToTextStyleInfo turns the current values into a
 * TextStyleInfo.
 */
using Autodesk.AutoCAD.DatabaseServices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Serilog;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Alrato.DiG.CAD.Public.TextStyleManage.Models;
using Alrato.DiG.CAD.Public.TextStyleManage.Utils;

namespace Alrato.DiG.CAD.Main.TextStyleManage.Models
{
    public partial class TextStyleItem : ObservableObject
    {
        /// <summary>
        /// The generated properties raise change notification and call the matching On...Changed
        /// handler only when the new value differs from the old one.
        /// </summary>
        [ObservableProperty] private string _textStyleTag;
        [ObservableProperty] private string _styleMeaning;
        [ObservableProperty] private string _styleName;
        [ObservableProperty] private string _fontName;
        [ObservableProperty] private string _bigFontName;
        [ObservableProperty] private bool _isUseBigFont;
        [ObservableProperty] private double _fontHeight;
        [ObservableProperty] private double _fontHeightForPrint;
        [ObservableProperty] private double _xScale;
        [ObservableProperty] private string _fontStyle;
        [ObservableProperty] private bool _annotative;
        [ObservableProperty] private bool _paperOrientation;
        [ObservableProperty] private bool _upsideDown;
        [ObservableProperty] private bool _backwards;
        [ObservableProperty] private bool _isVertical;
        [ObservableProperty] private double _obliquingAngle;

        /// <summary>
        /// These defaults match IsUseBigFont being false. Field initializers don't run the change
        /// handlers, so the two must agree from the start.
        /// </summary>
        [ObservableProperty]
        private Visibility _bigFontBoxVisibility = Visibility.Collapsed;
        [ObservableProperty]
        private Visibility _fontStyleBoxVisibility = Visibility.Visible;
        [ObservableProperty]
        private Visibility _tTImageVisibility = Visibility.Hidden;
        [ObservableProperty]
        private Visibility _sHXImageVisibility = Visibility.Hidden;

        /// <summary>
        /// These flags start false and only become true through OnFontNameChanged or
        /// OnAnnotativeChanged.
        /// </summary>
        [ObservableProperty]
        private bool _isVerticalBoxEnabled = false;
        [ObservableProperty]
        private bool _useBigFontBoxEnabled = false;
        [ObservableProperty]
        private bool _fontStyleComboxEnabled = false;
        [ObservableProperty]
        private bool _paperOrientationBoxEnbled = false;

        /// <summary>
        /// Black is normal; the handlers switch the brush to red when the font can't be found.
        /// </summary>
        [ObservableProperty]
        private Brush _fontNameForeground = new SolidColorBrush(Colors.Black);
        [ObservableProperty]
        private Brush _bigFontNameForeground = new SolidColorBrush(Colors.Black);

        [ObservableProperty]
        private List<TextStyleMenuItem> _menuItems = new List<TextStyleMenuItem>();

        [RelayCommand]
        private void ExtractTextStyle(ObjectId objectId)
        {
            try
            {
                // A null result returns without changing any property.
                var extractTextStyle = TextStyleManager.GetStyleInfoByObjectId(objectId);
                if (extractTextStyle is null) return;
                // FontName is assigned first because its handler resets FontStyle, IsVertical and
                // IsUseBigFont. The assignments after it then overwrite those with the extracted
                // values. The same holds for IsUseBigFont before BigFontName, since turning it off
                // clears the name. StyleName, tag, meaning and FontHeightForPrint are not copied.
                this.FontName = extractTextStyle.FontName;
                this.IsUseBigFont = extractTextStyle.IsUseBigFont;
                this.BigFontName = extractTextStyle.BigFontName;
                this.FontHeight = extractTextStyle.FontHeight;
                this.XScale = extractTextStyle.XScale;
                this.FontStyle = extractTextStyle.FontStyle;
                this.Annotative = extractTextStyle.Annotative;
                this.PaperOrientation = extractTextStyle.PaperOrientation;
                this.UpsideDown = extractTextStyle.UpsideDown;
                this.Backwards = extractTextStyle.Backwards;
                this.IsVertical = extractTextStyle.IsVertical;
                this.ObliquingAngle = extractTextStyle.ObliquingAngle;
            }
            catch (System.Exception e)
            {
                // Properties assigned before the exception keep their new values.
                Log.Error("从dwg中提取文字样式失败: {@Exception}", e);
                System.Windows.MessageBox.Show("从dwg中提取文字样式失败", "错误");
            }
        }

        [RelayCommand]
        private void CreateTextStyle()
        {
            try
            {
                // The snapshot is taken before the existence check, so both paths write the same
                // values.
                var textStyle = this.ToTextStyleInfo();
                // A null StyleName is checked as an empty string, but textStyle still carries the
                // null.
                var curDocStyleName = this.StyleName ?? string.Empty;

                // 同名样式已在图纸中存在时，弹窗确认是否覆盖
                if (TextStyleManager.CheckStyleExist(curDocStyleName))
                {
                    // Choosing No leaves the drawing unchanged. The overwrite path shows no
                    // success message.
                    var ret = MessageBox.Show($"已存在该字体样式是否覆盖", "提示", MessageBoxButton.YesNo);
                    if (ret == MessageBoxResult.Yes)
                    {
                        TextStyleManager.UpdateStyleByStyleModel(textStyle);
                    }
                }
                else
                {
                    // The success message appears only when the add call returns true.
                    if (TextStyleManager.AddStyleByStyleInfo(textStyle))
                        System.Windows.MessageBox.Show("创建成功!", "提示");
                }
            
            }
            catch (System.Exception e)
            {
                Log.Error("创建文字样式到dwg中失败: {@Exception}", e);
                System.Windows.MessageBox.Show("创建文字样式到dwg中失败", "错误");
            }
        }

        /// <summary>
        /// 当字体名称改变时触发,如果字体名称不存在,则框体是红色
        /// </summary>
        /// <param name="value"></param>
        partial void OnFontNameChanged(string value)
        {
            // Null or empty leaves the previous visibility and colour state as it was.
            if (string.IsNullOrEmpty(value)) return;
            // The suffix test ignores case, so "TXT.SHX" and "txt.shx" both take the SHX branch,
            // while a name such as "Arial" takes the branch below.
            if (value.EndsWith(".shx", System.StringComparison.OrdinalIgnoreCase))
            {
                this.FontStyle = "常规"; // SHX字体样式恒为"常规"
                this.SHXImageVisibility = Visibility.Visible;
                this.TTImageVisibility = Visibility.Hidden;
                this.IsVerticalBoxEnabled = true;
                UseBigFontBoxEnabled = true;
                FontStyleComboxEnabled = false;
                // Red means the font file lookup returned null or empty.
                this.FontNameForeground = new SolidColorBrush(string.IsNullOrEmpty(TextStyleUtil.FindFontFileByFontName(value)) ? Colors.Red : Colors.Black);
            }

            // This test is the negation of the one above, so exactly one branch runs for each
            // non-empty value.
            if (!value.EndsWith(".shx", System.StringComparison.OrdinalIgnoreCase))
            {
                this.TTImageVisibility = Visibility.Visible;
                this.SHXImageVisibility = Visibility.Hidden;
                this.IsVerticalBoxEnabled = false;
                // Vertical and big font are only offered for SHX fonts, so they are cleared here.
                // Setting IsUseBigFont to false also clears BigFontName and swaps the boxes
                // through OnIsUseBigFontChanged, if the value actually changed.
                this.IsVertical = false;
                FontStyleComboxEnabled = true;
                UseBigFontBoxEnabled = false;
                IsUseBigFont = false;
                // Red means the name is not in SystemFontList.
                this.FontNameForeground = new SolidColorBrush(!TextStyleManager.SystemFontList.Contains(value) ? Colors.Red : Colors.Black);
            }

        }

        partial void OnBigFontNameChanged(string value)
        {
            // Only SHX names are checked. Any other name keeps the previous brush.
            if (string.IsNullOrEmpty(value)) return;
            if (value.EndsWith(".shx", System.StringComparison.OrdinalIgnoreCase))
            {
                this.BigFontNameForeground = new SolidColorBrush(string.IsNullOrEmpty(TextStyleUtil.FindFontFileByFontName(value)) ? Colors.Red : Colors.Black);
            }
        }

        partial void OnIsUseBigFontChanged(bool value)
        {
            // Clearing the name calls OnBigFontNameChanged, which returns early on empty, so
            // BigFontNameForeground keeps its last colour.
            if (!value)
            {
                // 取消"使用大字体"时同步清空大字体名称
                this.BigFontName = "";
            }
            // The big font box and the font style box are never visible at the same time.
            this.BigFontBoxVisibility = value ? Visibility.Visible : Visibility.Collapsed;
            this.FontStyleBoxVisibility = value ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// 当注释性改变时触发,如果注释性为true,则图纸方向可以修改
        /// </summary>
        /// <param name="value"></param>
        partial void OnAnnotativeChanged(bool value)
        {
            // Turning annotative off only disables the box and leaves PaperOrientation's current
            // value in place.
            this.PaperOrientationBoxEnbled = value;
        }

        /// <summary>
        /// Copies the sixteen style values, including tag, meaning and FontHeightForPrint.
        /// Visibility, enabled flags, brushes and MenuItems are not carried over.
        /// </summary>
        public TextStyleInfo ToTextStyleInfo()
        {
            TextStyleInfo textStyle = new TextStyleInfo();
            textStyle.TextStyleTag = this.TextStyleTag;
            textStyle.StyleMeaning = this.StyleMeaning;
            textStyle.StyleName = this.StyleName;
            textStyle.FontName = this.FontName;
            textStyle.IsUseBigFont = this.IsUseBigFont;
            textStyle.BigFontName = this.BigFontName;
            textStyle.FontHeight = this.FontHeight;
            textStyle.FontHeightForPrint = this.FontHeightForPrint;
            textStyle.XScale = this.XScale;
            textStyle.FontStyle = this.FontStyle;
            textStyle.Annotative = this.Annotative;
            textStyle.PaperOrientation = this.PaperOrientation;
            textStyle.UpsideDown = this.UpsideDown;
            textStyle.Backwards = this.Backwards;
            textStyle.IsVertical = this.IsVertical;
            textStyle.ObliquingAngle = this.ObliquingAngle;
            return textStyle;
        }
    }
}
