/*
 * Switches the keyboard between its number, letter, pinyin and handwriting panels and handles two
 * handwriting-related inputs. LoadKeyBoard shows one panel, hides the others, clears pinyin or
 * handwriting state left behind by the panel being left, then raises SwitchInputModeChanged. The
 * backspace handler and the candidate-menu handler both send text through WindowsKeyboardManager
 * and then reset the ink strokes and candidate labels.
 */
using System.Windows.Forms;
using DALLALIN.RMS.POS.Cores;

namespace DALLALIN.RMS.POS.WinForms.Controls
{
    public partial class UCKeyboards
    {
        /// <summary>
        /// 按当前键盘类型显示对应的面板（数字、字母、拼音、手写），其余面板隐藏；
        /// 离开拼音面板时清掉未上屏的拼音，离开手写面板时清掉笔迹和候选字
        /// </summary>
        private void LoadKeyBoard()
        {
            var type = _currentKeyBoardType;
            // Any type other than letter, pinyin or handwriting falls back to the number panel.
            ExTableLayoutPanel panel = type switch
            {
                KeyBoardType.字母 => tlpCharInputKeyBoarder,
                KeyBoardType.拼音 => tlpPyInputKeyBoarder,
                KeyBoardType.手写 => tlpHandInputKeyBoarder,
                _ => tlpNumberKeyBoarder
            };

            // Layout is suspended so hiding, adding and reordering the panels is applied in one
            // pass.
            this.SuspendLayout();
            foreach (var item in new[] { tlpNumberKeyBoarder, tlpCharInputKeyBoarder, tlpPyInputKeyBoarder, tlpHandInputKeyBoarder })
            {
                item.Visible = item == panel;
            }
            // A panel not yet on the control is added on first use; BringToFront then places it
            // above the others.
            if (panel.Parent == null)
            {
                this.Controls.Add(panel);
            }
            panel.BringToFront();
            this.ResumeLayout();

            if (panel != tlpPyInputKeyBoarder)
            {
                _inputPinyin.Clear();
                lblPinyin.Text = string.Empty;
                pyWords.DataSource = new List<string>();
            }
            if (panel != tlpHandInputKeyBoarder)
            {
                ClearInkStrokes();
                ClearWordLabels();
            }

            // Raised on every call, after the clearing, even when the type has not changed.
            SwitchInputModeChanged?.Invoke(this, type);
        }

        /// <summary>
        /// 手写、数字面板的退格键：发送键的 Tag（{BACKSPACE}）到输入框；手写时同时清掉笔迹和候选字
        /// </summary>
        private async void HandleHandWriteInputAsync(object sender, MouseEventArgs e)
        {
            // PreClick fires before the Tag check, so it runs even when no key is sent.
            PreClick?.Invoke(sender, e);
            var key = (sender as Control)?.Tag?.ToString();
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            await WindowsKeyboardManager.SendTextToInput(key);
            if (_currentKeyBoardType == KeyBoardType.手写)
            {
                ClearInkStrokes();
                ClearWordLabels();
            }
        }

        /// <summary>
        /// 点候选字菜单的一项：把该字发送到输入框，然后清掉笔迹和候选字
        /// </summary>
        private void Hand_CandidateClick(object sender, EventArgs e)
        {
            var text = (sender as ToolStripItem)?.Text;
            if (!string.IsNullOrEmpty(text))
            {
                // The returned task is not awaited here, so the clearing below does not wait for
                // the send.
                WindowsKeyboardManager.SendTextToInput(text);
            }
            // Strokes and candidates are cleared even when the clicked item has no text.
            ClearInkStrokes();
            ClearWordLabels();
        }
    }
}
