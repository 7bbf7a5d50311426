/*
 * Holds which settings submenu entry is selected, and changes it only when a different index is
 * requested.
 */
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.ShopSetting;

public class BaseSettingIndexComp : BaseComponent
{
    /// <summary>
    /// 当前选中的菜单
    /// </summary>
    protected int selectedIndex = 0;


    protected void SetSelectedIndex(int idx)
    {
        if(selectedIndex == idx)
            return;
        selectedIndex = idx;
    }
}
