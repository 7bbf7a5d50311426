// LongPressContainerComp: a press held on the element (id) for 600 ms calls .NET back with the element's box and the
// press point; the click that ends a long press is swallowed.
const containers = new Map();
const LONG_PRESS_MS = 600;
const MOVE_TOLERANCE = 10;

export function init(id, interop, callbackName) {
    dispose(id);
    const el = document.getElementById(id);
    if (!el) {
        return;
    }
    const entry = { el: el, timer: null, fired: false, startX: 0, startY: 0 };
    const cancel = () => {
        if (entry.timer) {
            clearTimeout(entry.timer);
            entry.timer = null;
        }
    };
    entry.onDown = (e) => {
        cancel();
        entry.fired = false;
        entry.startX = e.clientX;
        entry.startY = e.clientY;
        entry.timer = setTimeout(() => {
            entry.timer = null;
            entry.fired = true;
            const rect = el.getBoundingClientRect();
            interop.invokeMethodAsync(callbackName, {
                width: rect.width, height: rect.height, top: rect.top, left: rect.left,
                x: entry.startX, y: entry.startY
            });
        }, LONG_PRESS_MS);
    };
    entry.onMove = (e) => {
        if (entry.timer && (Math.abs(e.clientX - entry.startX) > MOVE_TOLERANCE || Math.abs(e.clientY - entry.startY) > MOVE_TOLERANCE)) {
            cancel();
        }
    };
    entry.onUp = cancel;
    entry.onClick = (e) => {
        if (entry.fired) {
            entry.fired = false;
            e.stopPropagation();
            e.preventDefault();
        }
    };
    entry.onContextMenu = (e) => e.preventDefault();
    el.addEventListener('pointerdown', entry.onDown);
    el.addEventListener('pointermove', entry.onMove);
    el.addEventListener('pointerup', entry.onUp);
    el.addEventListener('pointerleave', entry.onUp);
    el.addEventListener('pointercancel', entry.onUp);
    el.addEventListener('click', entry.onClick, true);
    el.addEventListener('contextmenu', entry.onContextMenu);
    entry.cancel = cancel;
    containers.set(id, entry);
}

export function dispose(id) {
    const entry = containers.get(id);
    if (!entry) {
        return;
    }
    entry.cancel();
    const el = entry.el;
    el.removeEventListener('pointerdown', entry.onDown);
    el.removeEventListener('pointermove', entry.onMove);
    el.removeEventListener('pointerup', entry.onUp);
    el.removeEventListener('pointerleave', entry.onUp);
    el.removeEventListener('pointercancel', entry.onUp);
    el.removeEventListener('click', entry.onClick, true);
    el.removeEventListener('contextmenu', entry.onContextMenu);
    containers.delete(id);
}
