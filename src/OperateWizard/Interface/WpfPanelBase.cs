/*
 * Base class for an AutoCAD PaletteSet that hosts WPF visuals. Derived classes construct it by
 * name, or by name and GUID, add visuals through AddWPFPanel, and toggle visibility with Show and
 * Close. IsEnable gates both Show and Close, so while it is false the set keeps whatever
 * visibility it already had.
 */
using Autodesk.AutoCAD.Windows;
using System;
using System.Windows.Media;

namespace Alrato.DiG.CAD.Main.OperateWizard.Interface
{
    public abstract class WpfPanelBase
    {
        protected PaletteSet PaletteSet { get; set; }
        private string PaletteSetName { get; set; }

        /// <summary>
        /// Reads visibility straight from the palette set, so it reflects the set's current
        /// visibility, not only what Show and Close set.
        /// </summary>
        public bool IsVisible => PaletteSet.Visible;
        public bool IsEnable { get; set; } = true;


        /// <summary>
        /// 构造面板集合
        /// </summary>
        /// <param name="paletteSetName">面板集合名称</param>
        /// <param name="paletteGuid">面板集合GUID</param>
        public WpfPanelBase(string paletteSetName, Guid paletteGuid)
        {
            PaletteSet = new PaletteSet(paletteSetName, paletteGuid);
            PaletteSetName = paletteSetName;
        }
        /// <summary>
        /// 构造面板集合
        /// </summary>
        /// <param name="paletteSetName">面板集合名称</param>
        public WpfPanelBase(string paletteSetName)
        {
            PaletteSet = new PaletteSet(paletteSetName);
            PaletteSetName = paletteSetName;
        }

        /// <summary>
        /// 添加WPF窗体
        /// </summary>
        /// <param name="Name">窗体名称</param>
        /// <param name="control">窗体控件</param>
        public Palette AddWPFPanel(string Name, Visual control)
        {
            // Returns the created Palette so callers can adjust the tab after adding it.
            return PaletteSet.AddVisual(Name, control);
        }

        /// <summary>
        /// 显示面板
        /// </summary>
        public virtual void Show()
        {
            // A disabled panel ignores the request.
            if (PaletteSet != null && IsEnable)
            {
                PaletteSet.Visible = true;
            }
        }

        /// <summary>
        /// 关闭面板集合
        /// </summary>
        public virtual void Close()
        {
            if (PaletteSet != null && IsEnable)
            {
                PaletteSet.Visible = false;
            }
        }
    }
}
