// DallalinInput: the input (id) asks .NET to show the popup keyboard at its place when it gets focus and to hide it
// when focus leaves; disableKeyboard turns the popup off for this input.
const inputs = new Map();

function keyboardParam(el) {
    const rect = el.getBoundingClientRect();
    return { width: rect.width, height: rect.height, top: rect.top, left: rect.left };
}

function show(entry) {
    return entry.interop.invokeMethodAsync(entry.showName, keyboardParam(entry.el));
}

export function init(id, disableKeyboard, interop, showName, hideName) {
    dispose(id);
    const el = document.getElementById(id);
    if (!el) {
        return;
    }
    const entry = { el: el, interop: interop, showName: showName, hideName: hideName };
    entry.onFocus = () => {
        if (!disableKeyboard) {
            show(entry);
        }
    };
    entry.onBlur = () => {
        if (!disableKeyboard) {
            interop.invokeMethodAsync(hideName);
        }
    };
    el.addEventListener('focus', entry.onFocus);
    el.addEventListener('blur', entry.onBlur);
    inputs.set(id, entry);
}

export function focus(id) {
    const el = document.getElementById(id);
    if (el) {
        el.focus();
    }
}

export function showKeyboard(id) {
    const entry = inputs.get(id);
    if (entry) {
        show(entry);
    }
}

export function focusAndSelectAll(id) {
    const el = document.getElementById(id);
    if (el) {
        el.focus();
        if (typeof el.select === 'function') {
            el.select();
        }
    }
}

export function dispose(id) {
    const entry = inputs.get(id);
    if (entry) {
        entry.el.removeEventListener('focus', entry.onFocus);
        entry.el.removeEventListener('blur', entry.onBlur);
        inputs.delete(id);
    }
}
