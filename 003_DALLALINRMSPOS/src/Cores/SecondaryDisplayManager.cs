/*
 * Opens and hides a full-screen form on the first non-primary monitor, but only when more than one
 * screen exists and the cached second-screen config is enabled. The form is created once and
 * reused on later calls; Hide only hides it. `_isShow` guards both calls, and the static
 * `ScreenInitType` is set to 1 when the form is created and to 0 when the screen or config is
 * missing.
 */
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Client;
using System.Windows.Forms;
using System.Drawing;

namespace DALLALIN.RMS.POS.Cores;

/// <summary>
/// 副屏控制管理
/// </summary>
public class SecondaryDisplayManager
{
    /// <summary>
    /// Shared across all instances; it stays unchanged when an existing form is shown again.
    /// </summary>
    public static int ScreenInitType = 0;
    private SecondaryDisplayFrom? _page;

    private bool _isShow = false;

    public bool IsShow()
    {
        return _isShow;
    }
    /// <summary>
    /// 开启副屏
    /// </summary>
    public bool Show()
    {
        // Returns false when already shown, so a repeat call is a no-op.
        if (_isShow == true)
            return false;

        try
        {
            if (Screen.AllScreens.Length > 1 && DataCache.Instance.CurrentSecondScreenConfig != null && DataCache.Instance.CurrentSecondScreenConfig.IsEnable == 1)
            {
                if (_page == null)
                {
                    ScreenInitType = 1;
                    // The first screen not marked primary is used; with two monitors this is the
                    // one that is not the main display.
                    Screen? screen = Screen.AllScreens.Where(c => c.Primary != true).FirstOrDefault();
                    _page = new SecondaryDisplayFrom();
                    _page.Location = new Point(screen!.Bounds.X, screen!.Bounds.Y);
                    _page.Width = screen.Bounds.Width;
                    _page.Height = screen.Bounds.Height;
                    _page.StartPosition = FormStartPosition.Manual;
                    _page.Show();
                    _isShow = true;
                }
                else
                {
                    _page.Show();
                    _isShow = true;
                }
            }
            else
            {
                ScreenInitType = 0;
            }
            // Also returns true when no second screen is available or the feature is disabled,
            // even though nothing was shown and `_isShow` stays false.
            return true;
        }
        catch (Exception ex)
        {
            // Any failure while creating or showing the form is logged, and false is returned with
            // the shown state unchanged.
            DALLALIN.RMS.Common.Log.LogUtil.Error($"副屏开启失败，{ex.ToString()}");
            return false;
        }
    }

    /// <summary>
    /// 隐藏副屏
    /// </summary>
    public bool Hide()
    {
        if (_isShow == false)
            return false;

        if (_page != null)
        {
            // The form is hidden, not disposed, so the next `Show` reuses it.
            _page.Hide();
        }
        _isShow = false;
        return true;
    }
}
