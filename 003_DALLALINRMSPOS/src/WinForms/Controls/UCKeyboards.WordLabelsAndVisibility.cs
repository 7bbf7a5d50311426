/*
 * Manages the keyboard's word-suggestion labels and how it reacts to being hidden. Clicking a
 * label sends its text to the input through WindowsKeyboardManager, then clears the ink strokes
 * and all labels so the next word starts empty. Hiding this control or its host calls
 * ResetInputState.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using DALLALIN.RMS.POS.Cores;

namespace DALLALIN.RMS.POS.WinForms.Controls;

public partial class UCKeyboards : UserControl
{
    private void ClearWordLabels()
    {
        btnTopWord.Text = string.Empty;

        foreach (var handWordLabel in handWordLables)
        {
            handWordLabel.Text = string.Empty;
        }
    }

    private void OnWordLabelClick(object sender, MouseEventArgs e)
    {
        var keyword = ((Control)sender).Text;

        if (!string.IsNullOrEmpty(keyword))
        {
            WindowsKeyboardManager.SendTextToInput(keyword);
        }

        // Runs even when the label was blank, so clicking an empty label still discards pending
        // strokes.
        ClearInkStrokes();
        ClearWordLabels();
    }

    protected override CreateParams CreateParams
    {
        get
        {
            // In the designer the parameters are returned unchanged; at runtime one extended style
            // bit is cleared.
            if (GetService(typeof(IDesignerHost)) != null || LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                return base.CreateParams;
            }

            var cp = base.CreateParams;
            cp.ExStyle &= ~0x02000000;

            return cp;
        }
    }

    ~UCKeyboards()
    {
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
        if (!Visible)
        {
            ResetInputState();
        }

        base.OnVisibleChanged(e);
    }

    private void OnHostVisibleChanged(object sender, EventArgs e)
    {
        if (!((Control)sender).Visible)
        {
            ResetInputState();
        }
    }

    private void ResetInputState()
    {
    }

    private void OnHostVisibilityChecked(object sender, EventArgs e)
    {
        if (!((Control)sender).Visible)
        {
            ResetInputState();
        }
    }

    protected override void Dispose(bool disposing)
    {
        // components stays null when the designer added none.
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }
}
