// TextEllipsis: the text element is clamped to `lines` lines and .NET is told (callbackName) whether the text overflows;
// the check runs again when the element is resized.
const elements = new Map();

function clamp(el, lines) {
    el.style.display = '-webkit-box';
    el.style.webkitBoxOrient = 'vertical';
    el.style.webkitLineClamp = String(lines > 0 ? lines : 1);
    el.style.overflow = 'hidden';
}

function isOverflow(el) {
    return el.scrollHeight > el.clientHeight + 1 || el.scrollWidth > el.clientWidth + 1;
}

function report(entry) {
    const value = isOverflow(entry.el);
    entry.last = value;
    return entry.interop.invokeMethodAsync(entry.callbackName, value);
}

export function init(el, lines, interop, callbackName) {
    if (!el || !el.getBoundingClientRect) {
        return;
    }
    dispose(el);
    clamp(el, lines);
    const entry = { el: el, interop: interop, callbackName: callbackName, last: null };
    entry.observer = new ResizeObserver(() => {
        if (isOverflow(el) !== entry.last) {
            report(entry);
        }
    });
    entry.observer.observe(el);
    elements.set(el, entry);
    return report(entry);
}

export function reflow(el, lines, interop, callbackName) {
    if (!el || !el.getBoundingClientRect) {
        return;
    }
    const entry = elements.get(el);
    if (!entry) {
        return init(el, lines, interop, callbackName);
    }
    clamp(el, lines);
    return report(entry);
}

// Called with the text element, or with the component id by the base dispose (nothing is kept by id).
export function dispose(el) {
    const entry = elements.get(el);
    if (entry) {
        entry.observer.disconnect();
        elements.delete(el);
    }
}
