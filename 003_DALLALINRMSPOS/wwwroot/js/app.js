// Page helpers that the POS components call by name through IJSRuntime.
(function () {
    'use strict';

    // 当前焦点是否在可输入的文本元素上
    window.isTextFoucs = function () {
        const el = document.activeElement;
        if (!el) {
            return false;
        }
        if (el.isContentEditable) {
            return true;
        }
        if (el.tagName === 'TEXTAREA') {
            return !el.readOnly && !el.disabled;
        }
        if (el.tagName === 'INPUT') {
            const textTypes = ['text', 'search', 'tel', 'password', 'number', 'email', 'url', ''];
            return textTypes.indexOf((el.getAttribute('type') || '').toLowerCase()) >= 0 && !el.readOnly && !el.disabled;
        }
        return false;
    };

    // 当前选中的文本（输入框内选中的部分或页面选区）
    window.getRangeText = function () {
        const el = document.activeElement;
        if (el && (el.tagName === 'INPUT' || el.tagName === 'TEXTAREA') && typeof el.selectionStart === 'number') {
            return (el.value || '').substring(el.selectionStart, el.selectionEnd);
        }
        const selection = window.getSelection();
        return selection ? selection.toString() : '';
    };

    // 日期/时间输入：type 为 date、datetime、time；range 为 "true" 时元素内的每个输入框都设置
    window.renderDateTime = function (id, type, range) {
        const root = document.getElementById(id);
        if (!root) {
            return;
        }
        const inputType = type === 'datetime' ? 'datetime-local' : (type === 'time' ? 'time' : 'date');
        const inputs = root.tagName === 'INPUT' ? [root] : Array.from(root.querySelectorAll('input'));
        const targets = range === 'true' || range === true ? inputs : inputs.slice(0, 1);
        targets.forEach(function (input) {
            input.setAttribute('type', inputType);
        });
    };

    // 屏幕键盘的按键（class 含 nofocus）按下时不抢走输入框的焦点
    let keyboardNoFocusRegistered = false;
    window.registerKeyboardNoFocus = function () {
        if (keyboardNoFocusRegistered) {
            return;
        }
        keyboardNoFocusRegistered = true;
        document.addEventListener('mousedown', function (e) {
            if (e.target && e.target.closest && e.target.closest('.nofocus, .keyboard-wrap')) {
                e.preventDefault();
            }
        }, true);
    };

    // 容器一行可放下的按钮数：容器宽度减去"更多"按钮区域（moreCells 格宽 + gapCells 格间距），再除以一格的宽度
    window.getVisibleItemCount = function (id, moreCells, gapCells) {
        const container = document.getElementById(id);
        if (!container) {
            return 0;
        }
        const first = container.firstElementChild;
        const cellWidth = first ? first.getBoundingClientRect().width : 0;
        if (cellWidth <= 0) {
            return 0;
        }
        const available = container.clientWidth - (Number(moreCells) + Number(gapCells)) * cellWidth;
        return available > 0 ? available / cellWidth : 0;
    };

    // 提示消息：type 1 普通，2 错误；duration 毫秒
    window.showToast = function (message, type, duration) {
        const toast = document.createElement('div');
        toast.className = type === 2 ? 'app-toast app-toast--error' : 'app-toast';
        toast.textContent = message;
        document.body.appendChild(toast);
        setTimeout(function () {
            toast.remove();
        }, duration > 0 ? duration : 2000);
    };

    // 把列表中 id 或 data-id 为 itemId 的行滚动到容器的可见区域
    window.scrollIntoView = function (itemId, containerId) {
        const container = document.getElementById(containerId);
        if (!container) {
            return;
        }
        const item = container.querySelector('[data-id="' + CSS.escape(String(itemId)) + '"]')
            || document.getElementById(String(itemId));
        if (item && container.contains(item)) {
            item.scrollIntoView({ block: 'nearest' });
        }
    };

    window.scrollToBottom = function (id) {
        const el = document.getElementById(id);
        if (el) {
            el.scrollTop = el.scrollHeight;
        }
    };

    // 对话框显示后，把焦点放到对话框内第一个可输入元素上，没有则放在对话框本身
    window.initDialog = function (id) {
        const dialog = document.getElementById(id);
        if (!dialog) {
            return;
        }
        const input = dialog.querySelector('input:not([type=hidden]):not([readonly]):not([disabled]), textarea:not([readonly]):not([disabled])');
        if (input) {
            input.focus();
        } else {
            if (!dialog.hasAttribute('tabindex')) {
                dialog.setAttribute('tabindex', '-1');
            }
            dialog.focus();
        }
    };

    // 返回 "宽,高,根字体大小"
    window.getElementSizeById = function (id) {
        const el = document.getElementById(id);
        if (!el) {
            return '';
        }
        const rect = el.getBoundingClientRect();
        const rootFontSize = parseFloat(getComputedStyle(document.documentElement).fontSize) || 16;
        return rect.width + ',' + rect.height + ',' + rootFontSize;
    };

    window.refreshPage = function () {
        window.location.reload();
    };

    // ---- 电子菜单图片：图片字节由 .NET 的 GetImageBytes(url, version) 提供 ----
    const emenuState = {};

    function emenuEntry(rootId) {
        if (!emenuState[rootId]) {
            emenuState[rootId] = { objectUrls: [], timers: [] };
        }
        return emenuState[rootId];
    }

    async function loadEmenuImage(interop, url, version, entry) {
        const item = await interop.invokeMethodAsync('GetImageBytes', url, version);
        if (!item || !item.bytes) {
            return null;
        }
        const objectUrl = URL.createObjectURL(new Blob([item.bytes], { type: item.mimeType || 'image/png' }));
        entry.objectUrls.push(objectUrl);
        return objectUrl;
    }

    window.getEmenuScreenSize = function () {
        return { width: window.innerWidth, height: window.innerHeight };
    };

    window.initEmenuImages = async function (rootId, interop, version) {
        const root = document.getElementById(rootId);
        if (!root) {
            return;
        }
        const entry = emenuEntry(rootId);
        const bgUrl = root.getAttribute('data-emenu-bg-url');
        if (bgUrl) {
            const objectUrl = await loadEmenuImage(interop, bgUrl, version, entry);
            if (objectUrl) {
                root.style.backgroundImage = 'url("' + objectUrl + '")';
            }
        }
        const images = root.querySelectorAll('img[data-emenu-image-url]');
        for (const img of images) {
            const objectUrl = await loadEmenuImage(interop, img.getAttribute('data-emenu-image-url'), version, entry);
            if (objectUrl) {
                img.src = objectUrl;
            }
        }
    };

    window.initEmenuCarousel = async function (id, urls, intervalMs, loop, fitMode, interop, version) {
        const container = document.getElementById(id);
        if (!container || !urls || urls.length === 0) {
            return;
        }
        const rootEl = container.closest('[id^="emenu_runtime_"]');
        const entry = emenuEntry(rootEl ? rootEl.id : id);
        const sources = [];
        for (const url of urls) {
            const objectUrl = await loadEmenuImage(interop, url, version, entry);
            if (objectUrl) {
                sources.push(objectUrl);
            }
        }
        if (sources.length === 0) {
            return;
        }
        let img = container.querySelector('img');
        if (!img) {
            img = document.createElement('img');
            container.appendChild(img);
        }
        img.style.width = '100%';
        img.style.height = '100%';
        img.style.objectFit = fitMode || 'cover';
        let index = 0;
        img.src = sources[index];
        if (sources.length > 1) {
            const timer = setInterval(function () {
                if (index === sources.length - 1 && !loop) {
                    clearInterval(timer);
                    return;
                }
                index = (index + 1) % sources.length;
                img.src = sources[index];
            }, intervalMs > 0 ? intervalMs : 3000);
            entry.timers.push(timer);
        }
        return null;
    };

    window.disposeEmenuImages = function (rootId) {
        const entry = emenuState[rootId];
        if (!entry) {
            return;
        }
        entry.timers.forEach(clearInterval);
        entry.objectUrls.forEach(function (u) { URL.revokeObjectURL(u); });
        delete emenuState[rootId];
    };
})();
