/*
 * Holds the default font name, a font factory and one lazily built, process-wide set of styles.
 * The first read of Default builds a DefaultStyleSet, whose constructor creates one label, button,
 * common and dish-category style. Later reads return that same object. The null check outside the
 * lock skips locking once the set exists. The ??= inside the lock stops two threads that both saw
 * null from building it twice.
 */
using System.Drawing;

namespace DALLALIN.RMS.POS.WinForms.Controls;

/// <summary>
/// 样式管理器
/// </summary>
public static class StyleManager
{
    /// <summary>
    /// 默认字体
    /// </summary>
    public const string DefaultName = "微软雅黑";
    /// <summary>
    /// 创建字体
    /// </summary>
    /// <param name="size">字体大小</param>
    /// <returns></returns>
    public static Font CreateDefaultFont(float size)
    {
        // Each call returns a new Font that the caller owns and must dispose.
        return new(DefaultName, size);
    }
    /// <summary>
    /// 获取a一套样式
    /// </summary>
    public static IStyleDefined Default
    {
        get
        {
            if (_default == null)
            {
                lock (_locker)
                {
                    _default ??= DefaultStyleSet.Create();
                }
            }
            return _default;
        }
    }
    /// <summary>
    /// Written only while holding _locker, but read without the lock once it is set.
    /// </summary>
    private static IStyleDefined _default = default;
    private static readonly object _locker = new();
    /// <summary>
    /// 样式集合
    /// </summary>
    private class DefaultStyleSet : IStyleDefined
    {
        /// <inheritdoc/>
        public IStyle LableStyle { get; private set; }
        /// <inheritdoc/>
        public IStyle ButtonStyle { get; private set; }
        /// <inheritdoc/>
        public IStyle CommonStyle { get; private set; }

        /// <inheritdoc/>
        public IStyle UCDishCategoryHorizontalListStyle { get; private set; }

        public static DefaultStyleSet Create()
        {
            return new DefaultStyleSet();
        }

        /// <summary>
        /// Every style is created once here, so all controls reading Default share these four
        /// instances.
        /// </summary>
        private DefaultStyleSet()
        {
            LableStyle = CreateLabelStyle();
            ButtonStyle = CreateButtonStyle();
            CommonStyle = GetCommonStyle();
            UCDishCategoryHorizontalListStyle = GetUCDishCategoryHorizontalListStyle();
        }

        private IStyle GetUCDishCategoryHorizontalListStyle()
        {
            return new UCDishCategoryHorizontalListStyle();
        }

        private IStyle GetCommonStyle()
        {
            return new CommonStyle();
        }

        public IStyle CreateLabelStyle()
        {
            return new LabelStyle();
        }

        public IStyle CreateButtonStyle()
        {
            return new ButtonStyle();
        }
    }
}
