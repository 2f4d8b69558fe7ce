using System.Windows;
using BRAVANIA.Core.Models;

namespace BRAVANIA.UI.Foundation.Abstractions;

/// <summary>
/// 向导编辑点位时创建内嵌的点数据编辑器。
/// </summary>
public interface IPointEditorViewProvider
{
    /// <summary>
    /// 创建工程器材编辑用的点位编辑器（含分类，分类只读）。
    /// </summary>
    FrameworkElement CreateWorkPointEditor(PointCategory fixedCategory, bool structureReadOnly = false);
}
