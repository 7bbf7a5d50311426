/*
 * Routes keyboard input in the POS UI. It keeps a stack of per-component shortcut maps and a stack
 * of key-input callbacks, and only the top entry of each, held in the "current" fields, receives
 * keys. OnKeyInputFinished takes a finished key sequence. A single key goes first to every
 * component-level callback, then to a matching shortcut, and otherwise to the current key-input
 * callback. A longer sequence goes to the key-input callback and can then fire the Enter shortcut.
 * Closing a component pops it and everything pushed after it, and a stack of booleans lets pages
 * nest their focus-monitoring setting.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using static DALLALIN.RMS.Common.KeyboardHelper;

namespace DALLALIN.RMS.POS.Components.Cores
{
    public class KeyService : IDisposable
    {
        #region; ShortcutKey
        /// <summary>
        /// Pairs are kept in the order they were opened; after a close, the last remaining pair
        /// becomes _curShortcutKeyComponent and _curShortcutKey.
        /// </summary>
        private List<(BaseComponent, Dictionary<string, Func<Task>>)> _shortcutKeyCallbacks { get; set; } = new List<(BaseComponent, Dictionary<string, Func<Task>>)>();
        private Dictionary<string, Func<Task>> _curShortcutKey = null;
        private BaseComponent _curShortcutKeyComponent = null;
        /// <summary>
        /// Static, so one lock is shared by every instance; it also guards
        /// RegisterKeyInputCallback.
        /// </summary>
        private static readonly object _lockShortcutKey = new object();

        /// <summary>
        /// Makes comp current with a new empty map, merges dic into it, then pushes that same map
        /// object, so registering before Add still lands in the stack. C# locks are reentrant, so
        /// the nested lock in RegisterShortcutKey does not deadlock.
        /// </summary>
        public void OpenShortcutKey(BaseComponent comp, Dictionary<string, Func<Task>> dic = null)
        {
            lock (_lockShortcutKey)
            {
                _curShortcutKeyComponent = comp;
                _curShortcutKey = new Dictionary<string, Func<Task>>();
                RegisterShortcutKey(dic);
                _shortcutKeyCallbacks.Add((comp, _curShortcutKey));
            }
        }
        /// <summary>
        /// Merges into the current map, so a later registration of the same key replaces the
        /// earlier one; a null dic adds nothing, and a MessageException is thrown when no map is
        /// open.
        /// </summary>
        public void RegisterShortcutKey(Dictionary<string, Func<Task>> dic)
        {
            lock (_lockShortcutKey)
            {
                if (_curShortcutKey == null)
                    throw MessageException.GetException("当前页面没有开启快捷键");
                if (dic != null)
                {
                    foreach (var key in dic.Keys)
                    {
                        _curShortcutKey[key] = dic[key];
                    }
                }
            }
        }
        public void RegisterShortcutKey(string key, Func<Task> func)
        {
            RegisterShortcutKey(new Dictionary<string, Func<Task>>() { { key, func } });
        }
        /// <summary>
        /// The key is stored under the enum name, for example "RETURN", and matched later against
        /// InputKey.ShortcutKey ignoring case.
        /// </summary>
        public void RegisterShortcutKey(VirtualKeyCode code, Func<Task> func)
        {
            RegisterShortcutKey(new Dictionary<string, Func<Task>>() { { code.ToString(), func } });
        }
        public void RegisterEnterKey(Func<Task> callback)
        {
            RegisterShortcutKey(new Dictionary<string, Func<Task>>() { { VirtualKeyCode.RETURN.ToString(), callback } });
        }
        public void RegisterEscKey(Func<Task> callback)
        {
            RegisterShortcutKey(new Dictionary<string, Func<Task>>() { { VirtualKeyCode.ESCAPE.ToString(), callback } });
        }
        /// <summary>
        /// Removes comp's first entry and every entry after it; for example, with [A, B, C],
        /// closing B leaves [A] and A becomes current. If the list ends up empty, LastOrDefault
        /// yields a default tuple and both current fields become null. An unknown comp changes
        /// nothing.
        /// </summary>
        public void CloseShortcutKey(BaseComponent comp)
        {
            lock (_lockShortcutKey)
            {
                if (_shortcutKeyCallbacks.Count > 0)
                {
                    var index = GetIndexForShortcutKey(comp);
                    if (index >= 0)
                    {
                        var count = _shortcutKeyCallbacks.Count - index;
                        _shortcutKeyCallbacks.RemoveRange(index, count);
                        (_curShortcutKeyComponent, _curShortcutKey) = _shortcutKeyCallbacks.LastOrDefault();
                    }
                }
            }
        }
        /// <summary>
        /// Returns the first index holding comp, or -1 when it is absent.
        /// </summary>
        private int GetIndexForShortcutKey(BaseComponent comp)
        {
            lock (_lockShortcutKey)
            {
                var result = -1;
                for (var i = 0; i < _shortcutKeyCallbacks.Count; i++)
                {
                    if (_shortcutKeyCallbacks[i].Item1 == comp)
                    {
                        result = i;
                        break;
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Resets every shortcut registration; comp is not consulted.
        /// </summary>
        public void ClearShortcutKey(BaseComponent comp)
        {
            lock (_lockShortcutKey)
            {
                _curShortcutKeyComponent = null;
                _curShortcutKey = null;
                _shortcutKeyCallbacks.Clear();
            }
        }
        #endregion; ShortcutKey

        #region; KeyFocus
        /// <summary>
        /// Current focus-confirmation flag; earlier values wait on _needConfirmInputs.
        /// </summary>
        private bool _needConfirmInputFoucs = false;
        private List<(BaseComponent, Func<List<InputKey>, Task>)> _keyInputCallbacks { get; set; } = new List<(BaseComponent, Func<List<InputKey>, Task>)>();
        private BaseComponent _curKeyInputCallbackComponent = null;
        private Func<List<InputKey>, Task> _curKeyInputCallback;

        /// <summary>
        /// A null callback is still pushed and becomes current, which makes OnKeyInputFinished skip
        /// the key-input callback.
        /// </summary>
        public void RegisterKeyInputCallback(BaseComponent comp, Func<List<InputKey>, Task> callback = null)
        {
            lock (_lockShortcutKey)
            {
                _curKeyInputCallbackComponent = comp;
                _curKeyInputCallback = callback;
                _keyInputCallbacks.Add((comp, _curKeyInputCallback));
            }
        }
        /// <summary>
        /// Keyed by component guid; TryAdd keeps the first callback when the same guid is
        /// registered again.
        /// </summary>
        ConcurrentDictionary<string, Func<InputKey, Task>> _keyComponentInputCallbacks { get; set; } = new ConcurrentDictionary<string, Func<InputKey, Task>>();
        public void RegisterComponentKeyInputCallback(string compGuid, Func<InputKey, Task> callback = null)
        {
            _keyComponentInputCallbacks.TryAdd(compGuid, callback);
        }
        public void UnRegisterComponentKeyInputCallback(string compGuid)
        {
            Func<InputKey, Task> removed;
            _keyComponentInputCallbacks.TryRemove(compGuid, out removed);
        }
        /// <summary>
        /// An empty list falls to the single-key branch, where LastOrDefault returns null and
        /// nothing runs. A multi-key sequence is handled only when a current key-input callback
        /// exists, so the Enter shortcut below is never reached without one.
        /// </summary>
        public async Task OnKeyInputFinished(List<InputKey> keys)
        {
            if (keys.Count > 1)
            {
                if (_curKeyInputCallback != null)
                {
                    //条码枪其实是长按键，最后一个会是 vbKeyReturn//13，忽略
                    if (keys.Count <= 4)
                    {
                        if (!await IsInputFoucs())
                        {
                            await _curKeyInputCallback.Invoke(keys);
                        }
                    }
                    else
                    {
                        await _curKeyInputCallback.Invoke(keys);
                    }
                    var lastKey = keys.LastOrDefault();
                    if (lastKey != null && lastKey.Code == VirtualKeyCode.RETURN
                        && _curShortcutKey != null)
                    {
                        if (_curShortcutKey.ContainsKey(VirtualKeyCode.RETURN.ToString()))
                        {
                            var callback = _curShortcutKey[VirtualKeyCode.RETURN.ToString()];
                            if (callback != null)
                            {
                                // Pauses 50 ms after the key-input callback before calling the
                                // Enter shortcut.
                                await Task.Delay(50);
                                await callback.Invoke();
                            }
                        }
                    }
                }
            }
            else
            {
                var key = keys.LastOrDefault();
                if (key != null)
                {
                    // Every component-level callback gets each single key, before the shortcut
                    // lookup and whether or not a shortcut matches.
                    if (_keyComponentInputCallbacks.Count > 0)
                    {
                        var keyComs = _keyComponentInputCallbacks.Keys;
                        foreach (var item in keyComs)
                        {
                            if (_keyComponentInputCallbacks.TryGetValue(item, out var compCallback) && compCallback != null)
                                await compCallback.Invoke(key);
                        }
                    }
                    var isGoing = true;
                    if (_curShortcutKey != null)
                    {
                        Func<Task> callback = null;
                        lock (_lockShortcutKey)
                        {
                            // The keys are copied under the lock and the callback runs outside it;
                            // the first case-insensitive match wins, for example a key with IsCtrl
                            // and Value "S" gives "Ctrl+S", which matches a registered "ctrl+s".
                            foreach (var curkey in _curShortcutKey.Keys.ToList())
                            {
                                if (key.ShortcutKey.Equals(curkey, StringComparison.OrdinalIgnoreCase))
                                {
                                    callback = _curShortcutKey[curkey];
                                    break;
                                }
                            }
                        }
                        if (callback != null)
                        {
                            isGoing = false;
                            await callback.Invoke();
                        }
                    }
                    // A key taken by a shortcut is not passed on; otherwise it reaches the
                    // key-input callback unless a focused input is confirmed.
                    if (isGoing && _curKeyInputCallback != null)
                    {
                        if (!await IsInputFoucs())
                        {
                            await _curKeyInputCallback.Invoke(keys);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Uses the same pop rule as CloseShortcutKey: comp's entry and every later one are
        /// removed, and the new last entry becomes current.
        /// </summary>
        public void UnRegisterKeyInputCallback(BaseComponent comp)
        {
            if (_keyInputCallbacks.Count > 0)
            {
                var index = GetIndexForKeyInputCallback(comp);
                if (index >= 0)
                {
                    var count = _keyInputCallbacks.Count - index;
                    _keyInputCallbacks.RemoveRange(index, count);
                    (_curKeyInputCallbackComponent, _curKeyInputCallback) = _keyInputCallbacks.LastOrDefault();
                }
            }
        }
        private int GetIndexForKeyInputCallback(BaseComponent comp)
        {
            var result = -1;
            for (var i = 0; i < _keyInputCallbacks.Count; i++)
            {
                if (_keyInputCallbacks[i].Item1 == comp)
                {
                    result = i;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Resets all key-input registrations whatever comp is passed.
        /// </summary>
        public void ClearAllRegisterKeyInputCallback(BaseComponent comp)
        {
            _curKeyInputCallbackComponent = null;
            _curKeyInputCallback = null;
            _keyInputCallbacks.Clear();
        }
        #endregion; KeyFocus

        #region 输入焦点监控
        /// <summary>
        /// Set by InitFoucsMonitoring; while it is null, IsInputFoucs always returns false.
        /// </summary>
        private Func<Task<bool>> _isInputFoucsCallback = null;
        public void InitFoucsMonitoring(Func<Task<bool>> isInputFoucsCallback)
        {
            _isInputFoucsCallback = isInputFoucsCallback;
        }
        ConcurrentStack<bool> _needConfirmInputs = new ConcurrentStack<bool>();
        /// <summary>
        /// 开启焦点监控（开启前，需要先初始化焦点判断「InitFoucsMonitoring」）.
        /// </summary>
        public void BeginFoucsMonitoring(bool needConfirmInputFoucs = false)
        {
            // Saves the current flag so EndFoucsMonitoring can restore it; for example, with flag
            // false, Begin(true) leaves the stack [false] and the flag true, and End pops false
            // back.
            _needConfirmInputs.Push(_needConfirmInputFoucs);
            _needConfirmInputFoucs = needConfirmInputFoucs;
        }
        /// <summary>
        /// Short-circuits: the callback is awaited only when the flag is true and a callback is
        /// set, otherwise false is returned and key-input callbacks run.
        /// </summary>
        private async Task<bool> IsInputFoucs()
        {
            return _needConfirmInputFoucs
                && _isInputFoucsCallback != null
                && await _isInputFoucsCallback();
        }
        /// <summary>
        /// 结束焦点监控.
        /// </summary>
        public void EndFoucsMonitoring()
        {
            var popOut = false;
            // On an empty stack TryPop fails and popOut becomes false, so the flag ends false.
            _needConfirmInputs.TryPop(out popOut);
            _needConfirmInputFoucs = popOut;
        }
        /// <summary>
        /// 清除焦点监控标志
        /// </summary>
        public void ClearFoucsMonitoringSign()
        {
            _needConfirmInputs.Clear();
            _needConfirmInputFoucs = false;
        }
        #endregion

        /// <summary>
        /// Drops only the focus callback; shortcut and key-input registrations stay as they are.
        /// </summary>
        public void Dispose()
        {
            _isInputFoucsCallback = null;
        }
    }
    /// <summary>
    /// One key press together with its modifier states, as passed to OnKeyInputFinished.
    /// </summary>
    public class InputKey
    {
        public VirtualKeyCode Code { get; set; }
        public string Value { get; set; }
        public bool IsShift { get; set; }
        public bool IsCapsLock { get; set; }
        public bool IsAlt { get; set; }
        public bool IsCtrl { get; set; }
        public bool IsFunctionKey { get; set; }
        /// <summary>
        /// Function keys, and values that already contain "Ctrl", "Alt" or "Shift", are returned as
        /// they are; otherwise only the first set modifier, in the order Ctrl, Alt, Shift, is
        /// prefixed, so IsCtrl and IsShift with Value "A" give "Ctrl+A".
        /// </summary>
        public string ShortcutKey
        {
            get
            {
                if (IsFunctionKey)
                    return this.Value;
                else if (this.Value.Contains("Ctrl") ||
                    this.Value.Contains("Alt") ||
                    this.Value.Contains("Shift"))
                    return this.Value;
                else if (this.IsCtrl)
                    return $"Ctrl+{this.Value}";
                else if (this.IsAlt)
                    return $"Alt+{this.Value}";
                else if (this.IsShift)
                    return $"Shift+{this.Value}";
                else
                    return this.Value;
            }
        }
    }
}
