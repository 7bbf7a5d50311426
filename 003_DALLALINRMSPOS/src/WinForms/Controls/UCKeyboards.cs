/*
 * Hosts an on-screen keyboard with four layouts, number, letter, handwriting and pinyin, each a
 * docked table panel built once and kept hidden until LoadKeyBoard runs for the current
 * KeyBoardType. Key presses reach the focused input through WindowsKeyboardManager.SendTextToInput
 * or KeyboardHelper. The PreClick, NumKeyBoarderClick and EnterClick events let the host observe a
 * press or take it over. Pinyin letters collect in _inputPinyin and are matched against static
 * tables that LoadPinyinWord fills, with up to 30 words shown in pyWords. Handwriting strokes from
 * mInkCollector are recognized and their alternates written into handWordLables, and closing the
 * host form clears the ink and the input state.
 */
using MSINKAUTLib;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DALLALIN.RMS.Common;
using System.Text.RegularExpressions;
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace DALLALIN.RMS.POS.WinForms.Controls
{
    public partial class UCKeyboards : UserControl
    {
        /// <summary>
        /// Collects pen strokes for the handwriting layout; RecognizeInkStroke reads its Ink,
        /// ClearInkStrokes empties it, and the reference is set to null when the host form closes.
        /// </summary>
        private InkCollector mInkCollector;
        /// <summary>
        /// Candidate labels for handwriting; label i receives recognition alternate i+1, or stays
        /// blank when that alternate is missing or contains '?'.
        /// </summary>
        private ExLabel[] handWordLables;
        private System.ComponentModel.IContainer components;
        private ExTableLayoutPanel tlpNumberKeyBoarder;
        private ExLabel btnBack1;
        private ExLabel label12;
        private ExLabel label11;
        private ExLabel label14;
        private ExLabel label8;
        private ExLabel label9;
        private ExLabel label10;
        private ExLabel label15;
        private ExLabel label7;
        private ExLabel label6;
        private ExLabel label5;
        private ExLabel label4;
        private ExLabel label3;
        private ExLabel label2;
        private ExLabel label1;
        private ExTableLayoutPanel tlpHandInputKeyBoarder;
        private ExTableLayoutPanel exTableLayoutPanel1;
        private ExTableLayoutPanel tlpCharInputKeyBoarder;
        private ExLabel label36;
        private ExLabel label37;
        private ExLabel label23;
        private ExLabel label21;
        private ExLabel label22;
        private ExLabel label29;
        private ExLabel label30;
        private ExLabel label28;
        private ExLabel label26;
        private ExLabel label27;
        private ExLabel lblHandWrite;
        private ExLabel label16;
        private ExLabel label17;
        private ExLabel label18;
        private ExLabel label19;
        private ExLabel label20;
        private ExLabel label24;
        private ExLabel label31;
        private ExLabel label32;
        private ExLabel label34;
        private ExLabel label38;
        private ExLabel label39;
        private ExLabel label40;
        private ExLabel label41;
        private ExLabel label42;
        private ExLabel label43;
        private ExLabel label44;
        private ExLabel label45;
        private ExLabel label46;
        private ExLabel label47;
        private ExLabel label48;
        private ExLabel btnBack3;
        private ExLabel label49;
        private ExLabel label50;
        private ExLabel label51;
        private ExLabel btnEnter3;
        private ExLabel btnTopWord;
        private ExLabel btnNormalWord1;
        private ExLabel btnNormalWord2;
        private ExLabel exLabel6;
        private ExLabel btnNormalWord3;
        private ExLabel btnNormalWord4;
        private ExLabel exLabel9;
        private ExLabel btnNormalWord5;
        private ExLabel btnNormalWord6;
        private ExLabel exLabel12;
        private ExLabel exLabel13;
        private ExLabel lblHandWriteSpec;
        private ExLabel btnEnter2;
        private ExLabel btnBack2;
        private ExTableLayoutPanel tlpPyInputKeyBoarder;
        private ExLabel btnBack4;
        private ExLabel exLabel4;
        private ExLabel exLabel5;
        private ExLabel exLabel7;
        private ExLabel exLabel8;
        private ExLabel exLabel10;
        private ExLabel exLabel11;
        private ExLabel exLabel16;
        private ExLabel exLabel19;
        private ExLabel exLabel20;
        private ExLabel exLabel21;
        private ExLabel exLabel22;
        private ExLabel exLabel23;
        private ExLabel exLabel24;
        private ExLabel exLabel25;
        private ExLabel exLabel26;
        private ExLabel exLabel27;
        private ExLabel exLabel28;
        private ExLabel exLabel29;
        private ExLabel exLabel30;
        private ExLabel exLabel31;
        private ExLabel exLabel32;
        private ExLabel exLabel33;
        private ExLabel exLabel34;
        private ExLabel exLabel35;
        private ExLabel exLabel36;
        private ExLabel exLabel37;
        private ExLabel exLabel38;
        private ExLabel exLabel39;
        private ExLabel exLabel40;
        private ExLabel btnEnter4;
        private ExLabel btnEnter1;
        private ExLabel exLabel1;
        private ExLabel exLabel18;
        private ExTableLayoutPanel exTableLayoutPanel2;
        private ExLabel lblPinyin;
        private UCDishCategoryHorizontalList pyWords;
        private PictureBox pbWriter;

        /// <summary>
        /// Pinyin letters in typing order, one entry per key press; AppendPinyinLetter stops adding
        /// once the count exceeds 50, so it holds at most 51 entries.
        /// </summary>
        private List<string> _inputPinyin = new List<string>();
        /// <summary>
        /// LoadKeyBoard takes no argument, so the layout to show is passed through this field;
        /// SetKeyBoarderType compares against it to skip reloading the same layout.
        /// </summary>
        private KeyBoardType _currentKeyBoardType = KeyBoardType.数字;

        private string enterText = "确定";
        /// <summary>
        /// Words currently shown in pyWords, at most 30, rebuilt each time a pinyin letter is added
        /// or removed.
        /// </summary>
        private List<string> _currentPyChinese = new List<string>();
        /// <summary>
        /// Raised first by the number, enter and function key handlers, before any text is sent;
        /// the enter handler skips it when the key's text is empty.
        /// </summary>
        public event EventHandler PreClick;
        /// <summary>
        /// Raised after PreClick on a number key press, before the key's Tag is sent as text.
        /// </summary>
        public event EventHandler NumKeyBoarderClick;
        public event EventHandler BackspaceClick;
        /// <summary>
        /// When it has subscribers, the enter-key handler raises it instead of sending Enter; the
        /// function-key handler raises it after sending Enter.
        /// </summary>
        public event EventHandler EnterClick;

        public event EventHandler<KeyBoardType> SwitchInputMode;        //切换输入模式事件
        public event EventHandler<KeyBoardType> SwitchInputModeChanged;

        /// <summary>
        /// Write-only: true relabels all four enter keys with the close text, which OnEnterKeyClick
        /// turns into closing the host form; false leaves the labels as they are.
        /// </summary>
        public bool EnterKeyIsClose
        {
            set
            {
                if (value)
                {
                    btnEnter2.Text = btnEnter1.Text = btnEnter3.Text = btnEnter4.Text = "关闭";
                }
            }
        }

        public UCKeyboards(KeyBoardType keyBoardType = KeyBoardType.数字)
        {
            // Creates the child controls, so it has to run before any of the fields below are
            // touched.
            InitializeKeyboardLayout();

            //启用双缓冲

            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            this.DoubleBuffered = true;
            this.UpdateStyles();

            // All four panels fill the control and start hidden, so whichever one LoadKeyBoard
            // makes visible covers the same area.
            tlpCharInputKeyBoarder.Dock = DockStyle.Fill;
            tlpHandInputKeyBoarder.Dock = DockStyle.Fill;
            tlpNumberKeyBoarder.Dock = DockStyle.Fill;
            tlpPyInputKeyBoarder.Dock = DockStyle.Fill;

            //预先把所有控件加载出来即可，不用显示
            tlpCharInputKeyBoarder.Visible = false;
            tlpHandInputKeyBoarder.Visible = false;
            tlpNumberKeyBoarder.Visible = false;
            tlpPyInputKeyBoarder.Visible = false;

            _currentKeyBoardType = keyBoardType;
            LoadKeyBoard();

            SetConrolsUI();

            pyWords.MinWidth = 50;
            // Choosing a word in the pinyin candidate list hands it to CommitPinyinText.
            pyWords.SelectedItemEvent = CommitPinyinText;
        }

        /// <summary>
        /// Blanks label4, label49 and exLabel39 and detaches OnNumKeyClick from them, so pressing
        /// them afterwards sends nothing; removing a handler that was never attached has no effect.
        /// </summary>
        internal void ResetCandidateLabels()
        {
            label4.Text = string.Empty;
            label49.Text = string.Empty;
            exLabel39.Text = string.Empty;
            label4.MouseDown -= this.OnNumKeyClick;
            label49.MouseDown -= this.OnNumKeyClick;
            exLabel39.MouseDown -= this.OnNumKeyClick;
        }

        /// <summary>
        /// The text matters: OnEnterKeyClick closes the form on '关闭' and ignores presses on an
        /// empty label, and OnFunctionKeyClick treats '确定' and '回车' as Enter.
        /// </summary>
        internal void SetEnterText(string enterText)
        {
            btnEnter1.Text = btnEnter2.Text = btnEnter3.Text = btnEnter4.Text = enterText;
            this.enterText = enterText;
        }

        private bool hideEmbeddedHandWrite = false;

        private bool hideEnter = false;

        /// <summary>
        /// Blanking the enter keys rather than hiding them works because both OnEnterKeyClick and
        /// OnFunctionKeyClick return early on empty text.
        /// </summary>
        internal void HideEnterButton()
        {
            btnEnter1.Text = btnEnter2.Text = btnEnter3.Text = btnEnter4.Text = string.Empty;
            hideEnter = true;
        }

        protected override void OnLoad(EventArgs e)
        {
            // Handlers are removed before being added, so repeated loads never subscribe twice to
            // the same form.
            var form = this.FindForm();
            if (form != null)
            {
                form.FormClosed -= OnParentFormClosed;
                form.FormClosed += OnParentFormClosed;
                form.VisibleChanged -= OnHostVisibleChanged;
                form.VisibleChanged += OnHostVisibleChanged;
            }
            if (this.Parent != null)
            {
                // A parent that is itself the form already has OnHostVisibleChanged attached
                // above, so only an intermediate container gets OnHostVisibilityChecked.
                if (!(this.Parent is Form))
                {
                    this.Parent.VisibleChanged -= OnHostVisibilityChecked;
                    this.Parent.VisibleChanged += OnHostVisibilityChecked;
                }
            }

            btnBack1.Text = "退格";
            btnBack2.Text = "退格";
            btnBack3.Text = "退格";
            btnBack4.Text = "退格";

            IsDesignMode();

            base.OnLoad(e);
        }


        /// <summary>
        /// Reports design time when a designer host service is available or the license manager is
        /// in design-time mode; the second check also covers code that runs before the control is
        /// sited.
        /// </summary>
        protected bool IsDesignMode()
        {
            //先判断是否在设计模式下 
            if (this.GetService(typeof(System.ComponentModel.Design.IDesignerHost))
            != null ||
            System.ComponentModel.LicenseManager.UsageMode ==
            System.ComponentModel.LicenseUsageMode.Designtime)
            {
                return true;
            }
            else
                return false;
        }


        /// <summary>
        /// Parameterless constructor for designers and callers that pass nothing; it chains to the
        /// number layout.
        /// </summary>
        public UCKeyboards() : this(KeyBoardType.数字)
        {
        }

        /// <summary>
        /// Applies three styles in sequence: a background of RGB 249,249,249, an 18-point font, and
        /// a 14-point font. Controls named in more than one group, such as label48, exLabel38 or
        /// the enter and backspace keys, receive the calls in that order, so the 14-point call
        /// comes last for them.
        /// </summary>
        void SetConrolsUI()
        {

            LabelStyle labelStyle = new LabelStyle()
            {
                BackColor = Color.FromArgb(249, 249, 249),
            };
            //公共控件UI
            exLabel6.SetUISytle(labelStyle);
            exLabel9.SetUISytle(labelStyle);
            exLabel12.SetUISytle(labelStyle);
            btnEnter2.SetUISytle(labelStyle);
            btnBack2.SetUISytle(labelStyle);
            lblHandWriteSpec.SetUISytle(labelStyle);
            exLabel13.SetUISytle(labelStyle);



            label4.SetUISytle(labelStyle);
            label15.SetUISytle(labelStyle);
            label14.SetUISytle(labelStyle);
            btnEnter1.SetUISytle(labelStyle);
            btnBack1.SetUISytle(labelStyle);


            label49.SetUISytle(labelStyle);
            label50.SetUISytle(labelStyle);
            label51.SetUISytle(labelStyle);
            btnEnter3.SetUISytle(labelStyle);
            btnBack3.SetUISytle(labelStyle);


            exLabel39.SetUISytle(labelStyle);
            exLabel40.SetUISytle(labelStyle);
            exLabel18.SetUISytle(labelStyle);
            btnEnter4.SetUISytle(labelStyle);

            btnBack4.SetUISytle(labelStyle);




            // The handwriting surface gets the same background color as the keys styled above.
            pbWriter.BackColor = Color.FromArgb(249, 249, 249);




            //10按键
            var lblStyle = new LabelStyle()
            {
                FontSize = 18,
            };

            label1.SetUISytle(lblStyle);
            label2.SetUISytle(lblStyle);
            label3.SetUISytle(lblStyle);
            label5.SetUISytle(lblStyle);
            label6.SetUISytle(lblStyle);
            label7.SetUISytle(lblStyle);
            label10.SetUISytle(lblStyle);
            label9.SetUISytle(lblStyle);
            label8.SetUISytle(lblStyle);
            label11.SetUISytle(lblStyle);
            label12.SetUISytle(lblStyle);



            //////26按键


            label47.SetUISytle(lblStyle);
            label46.SetUISytle(lblStyle);
            label45.SetUISytle(lblStyle);
            label44.SetUISytle(lblStyle);
            label43.SetUISytle(lblStyle);
            label42.SetUISytle(lblStyle);
            label41.SetUISytle(lblStyle);
            label40.SetUISytle(lblStyle);
            label39.SetUISytle(lblStyle);
            label38.SetUISytle(lblStyle);

            label34.SetUISytle(lblStyle);
            label32.SetUISytle(lblStyle);
            label31.SetUISytle(lblStyle);
            label24.SetUISytle(lblStyle);
            label20.SetUISytle(lblStyle);
            label19.SetUISytle(lblStyle);
            label18.SetUISytle(lblStyle);
            label17.SetUISytle(lblStyle);
            label16.SetUISytle(lblStyle);

            label26.SetUISytle(lblStyle);
            label28.SetUISytle(lblStyle);
            label30.SetUISytle(lblStyle);
            label29.SetUISytle(lblStyle);
            label22.SetUISytle(lblStyle);
            label21.SetUISytle(lblStyle);
            label23.SetUISytle(lblStyle);
            label36.SetUISytle(lblStyle);
            label48.SetUISytle(lblStyle);



            ////拼音输入法
            exLabel37.SetUISytle(lblStyle);
            exLabel36.SetUISytle(lblStyle);
            exLabel35.SetUISytle(lblStyle);
            exLabel34.SetUISytle(lblStyle);
            exLabel33.SetUISytle(lblStyle);
            exLabel32.SetUISytle(lblStyle);
            exLabel31.SetUISytle(lblStyle);
            exLabel30.SetUISytle(lblStyle);
            exLabel29.SetUISytle(lblStyle);
            exLabel28.SetUISytle(lblStyle);
            exLabel27.SetUISytle(lblStyle);
            exLabel26.SetUISytle(lblStyle);
            exLabel25.SetUISytle(lblStyle);
            exLabel24.SetUISytle(lblStyle);
            exLabel23.SetUISytle(lblStyle);
            exLabel22.SetUISytle(lblStyle);
            exLabel21.SetUISytle(lblStyle);
            exLabel20.SetUISytle(lblStyle);
            exLabel19.SetUISytle(lblStyle);
            exLabel16.SetUISytle(lblStyle);
            exLabel11.SetUISytle(lblStyle);
            exLabel10.SetUISytle(lblStyle);
            exLabel8.SetUISytle(lblStyle);
            exLabel7.SetUISytle(lblStyle);
            exLabel5.SetUISytle(lblStyle);
            exLabel4.SetUISytle(lblStyle);
            exLabel1.SetUISytle(lblStyle);

            exLabel38.SetUISytle(lblStyle);



            var smallLblStyle = new LabelStyle()
            {
                FontSize = 14,
            };


            label27.SetUISytle(smallLblStyle);
            label37.SetUISytle(smallLblStyle);
            label48.SetUISytle(smallLblStyle);
            exLabel38.SetUISytle(smallLblStyle);
            label49.SetUISytle(smallLblStyle);
            label50.SetUISytle(smallLblStyle);
            label51.SetUISytle(smallLblStyle);
            btnEnter3.SetUISytle(smallLblStyle);
            btnBack3.SetUISytle(smallLblStyle);


            exLabel39.SetUISytle(smallLblStyle);
            exLabel18.SetUISytle(smallLblStyle);
            exLabel40.SetUISytle(smallLblStyle);
            btnEnter4.SetUISytle(smallLblStyle);

            btnBack4.SetUISytle(smallLblStyle);
            label4.SetUISytle(smallLblStyle);
            label15.SetUISytle(smallLblStyle);
            label14.SetUISytle(smallLblStyle);
            btnEnter1.SetUISytle(smallLblStyle);
            btnBack1.SetUISytle(smallLblStyle);
            exLabel6.SetUISytle(smallLblStyle);
            btnTopWord.SetUISytle(smallLblStyle);
            btnNormalWord1.SetUISytle(smallLblStyle);
            btnNormalWord2.SetUISytle(smallLblStyle);
            btnNormalWord3.SetUISytle(smallLblStyle);
            btnNormalWord4.SetUISytle(smallLblStyle);
            btnNormalWord5.SetUISytle(smallLblStyle);
            btnNormalWord6.SetUISytle(smallLblStyle);
            exLabel9.SetUISytle(smallLblStyle);
            exLabel12.SetUISytle(smallLblStyle);
            btnEnter2.SetUISytle(smallLblStyle);
            btnBack2.SetUISytle(smallLblStyle);
            lblHandWriteSpec.SetUISytle(smallLblStyle);
            exLabel13.SetUISytle(smallLblStyle);
        }

        /// <summary>
        /// Switching to a different type always reloads. Asking for the current type reloads only
        /// the first time, because the constructor's LoadKeyBoard does not set hasLoaded: for a
        /// control built as 数字, the first SetKeyBoarderType(数字) loads again, and later calls return
        /// at once.
        /// </summary>
        public void SetKeyBoarderType(KeyBoardType type)
        {
            if (type == _currentKeyBoardType)
            {
                if(!hasLoaded)
                {
                    LoadKeyBoard();
                    hasLoaded = true;
                }
                return;
            }
            this._currentKeyBoardType = type;
            LoadKeyBoard();
        }

        /// <summary>
        /// Set only by the same-type branch of SetKeyBoarderType.
        /// </summary>
        private bool hasLoaded = false;

        /// <summary>
        /// The character to send comes from the label's Tag, not its Text, so sender must be a
        /// Label with a non-null Tag.
        /// </summary>
        private void OnNumKeyClick(object sender, MouseEventArgs e)
        {
            PreClick?.Invoke(sender, e);
            if (NumKeyBoarderClick != null)
            {
                NumKeyBoarderClick(sender, e);
            }
            //只有数字控件会触发这里
            var label = (sender as Label);
            if (label.Tag.ToString() == ".")
            {
                Cores.WindowsKeyboardManager.SendTextToInput(".");
                return;
            }
            Cores.WindowsKeyboardManager.SendTextToInput(label.Tag.ToString());
        }

        #region 手写
        /// <summary>
        /// Mode keys only switch layouts through SetKeyBoarderType, which ignores a request for a
        /// layout that is already loaded.
        /// </summary>
        private void OnHandWriteModeClick(object sender, MouseEventArgs e)
        {
            SetKeyBoarderType(KeyBoardType.手写);
        }

        #endregion

        #region 拼音

        private void OnPinyinModeClick(object sender, MouseEventArgs e)
        {
            SetKeyBoarderType(KeyBoardType.拼音);
        }
        #endregion

        private void OnLetterModeClick(object sender, MouseEventArgs e)
        {
            SetKeyBoarderType(KeyBoardType.字母);
        }

        private void OnNumberModeClick(object sender, MouseEventArgs e)
        {
            SetKeyBoarderType(KeyBoardType.数字);
        }

        private void OnEnterKeyClick(object sender, MouseEventArgs e)
        {
            // Empty text comes from HideEnterButton or from SetEnterText with an empty string; the
            // press is dropped before PreClick is raised.
            if (((Control)sender).Text == string.Empty)
            {
                return;
            }

            PreClick?.Invoke(sender, e);

            // The close text, set through EnterKeyIsClose or SetEnterText, closes the hosting form
            // instead of submitting.
            if (((Control)sender).Text == "关闭")
            {
                this.FindForm().Close();
            }
            else
            {
                // A subscribed EnterClick replaces the Enter keystroke; with no subscriber, a real
                // Enter goes to the focused input.
                if(EnterClick != null)
                {
                    EnterClick(sender, e);
                }
                else
                {
                    KeyboardHelper.SendEnter();
                }
                // After either submit path, a message tells listeners that the full keyboard
                // should be hidden; the close branch does not send it.
                Common.EventsManager.MsgEvent.Send("FULL_KEYBOARD_VISIBLE_CHANGED", new Cores.WindowsKeyboardManager.WindowsKeyboardVisibleParam() { Visible = false }, null);
                return;
            }
        }

        private void OnFunctionKeyClick(object sender, MouseEventArgs e)
        {
            PreClick?.Invoke(sender, e);
            var label = (sender as Label);
            if (string.IsNullOrEmpty(label.Text))
            {
                return;
            }
            // The case key's own text tracks the state: pressing '大写' uppercases the letters and
            // relabels the key '小写', and the next press reverses both.
            if (label.Text == "大写")
            {
                SetLetterCase(true);
                label.Text = "小写";
                //大写
                return;
            }
            if (label.Text == "小写")
            {
                SetLetterCase(false);
                label.Text = "大写";
                return;
            }

            // Both labels flip the whole letter panel between letters and symbols by swapping
            // every key's Text and Tag.
            if (label.Text == "?123" || label.Text == "abc.")
            {
                SwapLabelTextAndTag();
                return;
            }

            if (label.Text == "空格")
            {
                KeyboardHelper.SendSpace();
                return;
            }

            // Unlike OnEnterKeyClick, this path always sends Enter and then also raises
            // EnterClick.
            if (label.Text == "回车" || label.Text == "确定")
            {
                KeyboardHelper.SendEnter();
                if (EnterClick != null)
                {
                    EnterClick(sender, e);
                }
                return;
            }

            if (label.Text.ToString() == ".")
            {
                Cores.WindowsKeyboardManager.SendTextToInput(".");
                return;
            }
            // Any other label sends its visible text, so after a case change or symbol swap each
            // key sends what it shows.
            Cores.WindowsKeyboardManager.SendTextToInput(label.Text);
        }

        /// <summary>
        /// Skips the mode, enter and close keys and any key whose Tag contains BACKSPACE. 'abc.' is
        /// skipped because uppercasing it would give 'ABC.', which OnFunctionKeyClick would no
        /// longer recognize; Chinese labels and '?123' come through ToUpper and ToLower unchanged.
        /// </summary>
        private void SetLetterCase(bool isUpper)
        {
            foreach (var item in tlpCharInputKeyBoarder.Controls)
            {
                if (item is Label)
                {
                    var label = item as Label;
                    if (label.Text == "abc." || label.Text == "手写" || label.Text == "数字" || label.Text == "拼音" || label.Text == "确定" || label.Text == "关闭")
                    {
                        continue;
                    }
                    if (label.Tag != null && label.Tag.ToString().Contains("BACKSPACE"))
                    {
                        continue;
                    }
                    if (isUpper)
                    {
                        label.Text = label.Text.ToUpper();
                    }
                    else
                    {
                        label.Text = label.Text.ToLower();
                    }
                }
            }
        }

        /// <summary>
        /// Exchanges Text and Tag on each eligible key: Text 'q' with Tag '1' becomes Text '1' with
        /// Tag 'q', so a second call restores the first layout. Keys with blank text are left
        /// alone, and any other key must carry a non-null Tag. The switch key is not excluded, so
        /// it swaps as well.
        /// </summary>
        private void SwapLabelTextAndTag()
        {
            foreach (var item in tlpCharInputKeyBoarder.Controls)
            {
                if (item is Label)
                {
                    var label = item as Label;

                    if (label.Text == "手写" || label.Text == "数字" || label.Text == "拼音" || label.Text == "确定" || label.Text == "关闭")
                    {
                        continue;
                    }
                    if (label.Tag != null && label.Tag.ToString().Contains("BACKSPACE"))
                    {
                        continue;
                    }
                    var text = label.Text;
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        label.Text = label.Tag.ToString();
                        label.Tag = text;
                    }
                   
                }
            }
        }

        #region 拼音核心方法处理

        /// <summary>
        /// Fills the shared static pinyin tables once; it does nothing when _pinyinKeys already has
        /// entries or the embedded resource is missing.
        /// </summary>
        public static void LoadPinyinWord()
        {
            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("DALLALIN.RMS.POS.Assets.pinyin.dict");
            if (_pinyinKeys.Count == 0 && stream != null)
            {
                var ms = new System.IO.MemoryStream();
                stream.CopyTo(ms);
                var b = ms.ToArray();
                // The resource is LZ4-compressed, and the decompressed bytes are split into lines
                // on newline (0x0A) bytes.
                b = CompressUtil.UnCompressByLZ4(b);
                var bytes = new List<byte>();
                for (int i = 0; i < b.Length; i++)
                {
                    // Bytes accumulate until a newline, and only newline-terminated lines are
                    // parsed, so any bytes after the last newline are dropped.
                    if (b[i] != 0x0A)
                    {
                        bytes.Add(b[i]);
                        continue;
                    }
                    if (bytes.Count > 0)
                    {
                        // The line's final byte is dropped before UTF-8 decoding. Fields are
                        // space-separated as word, pinyin key and an optional integer group id
                        // that defaults to 0, and a line with fewer than two fields throws.
                        var segs = Encoding.UTF8.GetString(bytes.SkipLast(1).ToArray()).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        var pinyin = segs[1].Trim();
                        var word = segs[0].Trim();
                        if (_pinyinDict.ContainsKey(pinyin))
                        {
                            // Frequency is the word's character count, for example 2 for a
                            // two-character word, and RefreshPinyinCandidates matches it against
                            // the syllable count.
                            var value = _pinyinDict[pinyin];
                            value.Add(new PinyinCandidate
                            {
                                GroupId = segs.Length > 2 ? int.Parse(segs[2]) : 0,
                                Frequency = word.Length,
                                Pinyin = pinyin,
                                Word = word
                            });
                        }
                        else
                        {
                            _pinyinDict.Add(pinyin, new List<PinyinCandidate>()
                            {
                            new PinyinCandidate()
                            {
                                GroupId = segs.Length > 2 ? int.Parse(segs[2]) : 0,
                                Frequency = word.Length,
                                Pinyin = pinyin,
                                Word = word
                            }
                            });
                        }
                    }
                    bytes = new List<byte>();
                }
                // Each key's list is ordered by GroupId descending, and a second table groups that
                // list by word length, so a lookup for n syllables can take the n-character words
                // directly.
                _pinyinExtraValues = new Dictionary<string, Dictionary<int, List<PinyinCandidate>>>();
                //为了方便后续查找，把词长相同的放到一起去
                foreach (var item in _pinyinDict.Keys)
                {
                    //根据重码排序倒排
                    _pinyinDict[item] = _pinyinDict[item].OrderByDescending(a => a.GroupId).ToList();
                    _pinyinExtraValues.Add(item, _pinyinDict[item].GroupBy(a => a.Frequency).ToDictionary(a => a.Key, a => a.ToList()));
                }
                // Keys are also indexed by their first character, so a partial input only has to
                // be regex-tested against keys that share its first letter.
                _pinyinKeys = _pinyinDict.Keys.ToList();
                foreach (var item in _pinyinKeys)
                {
                    var firstWord = item.Substring(0, 1);
                    if (_pinyinFirstKeyDict.TryGetValue(firstWord, out var vs))
                    {
                        vs.Add(item);
                    }
                    else
                    {
                        _pinyinFirstKeyDict.Add(firstWord, new List<string> { item });
                    }
                }
            }
        }

        /// <summary>
        /// Blank keys are ignored, and presses are dropped once more than 50 letters are buffered.
        /// </summary>
        private void AppendPinyinLetter(object sender, MouseEventArgs e)
        {
            var label = (sender as Label);
            var text = label.Text;
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            if (_inputPinyin.Count > 50)
            {
                return;
            }
            _inputPinyin.Add(text);
            RefreshPinyinCandidates();
        }
     

        /// <summary>
        /// With letters buffered, backspace removes the last one and recomputes the candidates;
        /// with none buffered, it clears the candidate area and sends a delete keystroke to the
        /// focused input instead.
        /// </summary>
        private void DeletePinyinLetter(object sender, MouseEventArgs e)
        {
            if (_inputPinyin.Count > 0)
            {
                _inputPinyin.RemoveAt(_inputPinyin.Count - 1);
                RefreshPinyinCandidates();
            }
            else
            {
                pyWords.DataSource = new List<string>();
                lblPinyin.Text = string.Empty;
                _currentPyChinese.Clear();
                KeyboardHelper.SendDel();
            }

        }

        private void RefreshPinyinCandidates()
        {
            // Candidates and the shown pinyin are cleared first, so an empty buffer or a failed
            // lookup leaves nothing stale on screen.
            pyWords.DataSource = new List<string>();
            lblPinyin.Text = string.Empty;
            _currentPyChinese.Clear();
            if (_inputPinyin.Count == 0)
            {
                return;
            }
            // The letters are joined and segmented, and the result is treated as syllables
            // separated by apostrophes; the trailing apostrophe is trimmed so the result can match
            // dictionary keys exactly.
            var input = PinyinNormalizer.SegmentPinyin(string.Join("", _inputPinyin));
            input = input.TrimEnd('\'');
            lblPinyin.Text = input;
            if (_pinyinDict.TryGetValue(input, out var ps))
            {
                // An exact key hit takes the first 30 words in their stored GroupId-descending
                // order.
                _currentPyChinese = ps.Select(a => a.Word).Take(30).ToList();
            }
            else
            {
                // Otherwise each syllable becomes a prefix pattern: 'ni'h' becomes 'ni.*'h.*',
                // which matches keys such as 'ni'hao', and only words whose length equals the
                // syllable count, here 2, are kept.
                var firstInput = input.Split('\'');
                var extraCount = firstInput.Length;
                // Regex.IsMatch is unanchored, so the pattern may match anywhere inside a key;
                // keys are first narrowed to those sharing the input's first character, and when
                // no key shares it the list stays empty.
                if (input.Length > 0 && _pinyinFirstKeyDict.TryGetValue(input.Substring(0, 1), out var vs))
                {
                    var reg = input.Replace("'", ".*'") + ".*";
                    var inputResult = new List<PinyinCandidate>();
                    foreach (var item in vs)
                    {
                        if (Regex.IsMatch(item, reg))
                        {
                            if (_pinyinExtraValues[item].TryGetValue(extraCount, out var extraVs))
                            {
                                inputResult.AddRange(extraVs);
                            }
                        }
                    }
                    // Matches from several keys are merged and re-ranked by GroupId before the
                    // 30-word cut.
                    _currentPyChinese = inputResult.OrderByDescending(a => a.GroupId).Take(30).Select(a => a.Word).ToList();
                }
            }
            pyWords.DataSource = _currentPyChinese;
        }

        private void RecognizeInkStroke(IInkCursor Cursor, IInkStrokeDisp Stroke, ref bool Cancel)
        {
            //识别手勾的内容，并且转换为选项给界面渲染
            IInkRecognizerContext context = new InkRecognizerContextClass();
            // A fresh recognizer runs on each stroke, over all strokes collected so far rather
            // than only the new one.
            context.Strokes = (mInkCollector.Ink as InkDisp).Strokes;
            if (context.Strokes.Count > 0)
            {
                InkRecognitionStatus status = InkRecognitionStatus.IRS_NoError;
                IInkRecognitionResult recoResult = context.Recognize(ref status);
                if (status == InkRecognitionStatus.IRS_NoError)
                {
                    try
                    {
                        // When the top result holds a space, alternates are requested only for the
                        // text before it; otherwise a length of -1 selects the whole result. At
                        // most 10 alternates are asked for.
                        int sapce= recoResult.TopString.IndexOf(" ");
                        IInkRecognitionAlternates? recognitionAlternates;
                        if (sapce != -1)
                        {
                             recognitionAlternates = recoResult.AlternatesFromSelection(0, sapce, 10);
                        }
                        else
                        {
                            recognitionAlternates = recoResult.AlternatesFromSelection(0, -1, 10);
                        }

                        // Label updates go through Invoke, which runs them on the control's
                        // thread; all labels are cleared first, so a shorter result leaves no old
                        // words behind.
                        this.Invoke(new Action(() => {
                            foreach (var item in handWordLables)
                            {
                                item.Text = string.Empty;
                            }
                        }));
                        for (int i = 0; i < handWordLables.Length; i++)
                        {
                            
                            // Label i shows alternate i+1, so alternate 0 is never displayed;
                            // alternates containing '?' leave their label blank.
                            if (recognitionAlternates.Count > i + 1)
                            {
                                if (!recognitionAlternates.Item(i + 1).String.ToCharArray().ToList().Exists(a => a == '?'))
                                {
                                    // Invoke waits for the delegate to finish, so the captured
                                    // loop variable i still holds this iteration's value when the
                                    // delegate runs.
                                    this.Invoke(new Action(() =>
                                    {
                                        handWordLables[i].Text = recognitionAlternates.Item(i + 1).String;
                                        handWordLables[i].CandidatesString = string.Empty;
                                        var candi = handWordLables[i].CandidatesDropDownMenu;
                                        foreach (System.Windows.Forms.ToolStripItem item in candi.Items)
                                        {
                                            item.DoubleClickEnabled = true;
                                            // Removing the handler before adding it keeps repeated
                                            // recognitions from attaching Hand_CandidateClick more
                                            // than once.
                                            item.Click -= Hand_CandidateClick; ;
                                            item.Click += Hand_CandidateClick;
                                        }
                                    }));
                                }
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            }
            context = null;
        }

        #endregion

        /// <summary>
        /// When the host form closes, the strokes are cleared while the collector still exists,
        /// then the collector reference is dropped; ResetInputState runs in every case.
        /// </summary>
        private void OnParentFormClosed(object sender, FormClosedEventArgs e)
        {
            if(mInkCollector != null)
            {
                ClearInkStrokes();
                mInkCollector = null;
            }
            ResetInputState();
        }

        /// <summary>
        /// Sends a comma straight to the input without raising PreClick.
        /// </summary>
        private void OnCommaKeyClick(object sender, MouseEventArgs e)
        {
            DALLALIN.RMS.POS.Cores.WindowsKeyboardManager.SendTextToInput(",");
        }

        private void ClearInkStrokes()
        {
            // Strokes are deleted only while the collector is not gathering ink; passing null to
            // DeleteStrokes removes every stroke, and the picture box is refreshed so the cleared
            // surface repaints.
            if (mInkCollector != null && !mInkCollector.CollectingInk)
            {
                this.mInkCollector?.Ink.DeleteStrokes(null);
                pbWriter.Refresh();
            }
        }
    }
}
