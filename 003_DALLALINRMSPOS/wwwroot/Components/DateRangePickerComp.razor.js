// DateRangePickerComp: inside the time dialog body (id), dragging with the mouse scrolls the scrollable column under
// the pointer; the click that ends a drag is swallowed.
const bodies = new Map();
const DRAG_MIN = 5;

function scrollableIn(root, target) {
    let el = target;
    while (el && el !== root.parentElement) {
        if (el.scrollHeight > el.clientHeight + 1) {
            const overflow = getComputedStyle(el).overflowY;
            if (overflow === 'auto' || overflow === 'scroll') {
                return el;
            }
        }
        el = el.parentElement;
    }
    return null;
}

export function initDragScroll(id) {
    disposeDragScroll(id);
    const root = document.getElementById(id);
    if (!root) {
        return;
    }
    const entry = { root: root, target: null, startY: 0, startTop: 0, moved: false };
    entry.onDown = (e) => {
        entry.target = scrollableIn(root, e.target);
        entry.startY = e.clientY;
        entry.startTop = entry.target ? entry.target.scrollTop : 0;
        entry.moved = false;
    };
    entry.onMove = (e) => {
        if (!entry.target || (e.buttons & 1) === 0) {
            entry.target = null;
            return;
        }
        const dy = e.clientY - entry.startY;
        if (Math.abs(dy) >= DRAG_MIN) {
            entry.moved = true;
        }
        if (entry.moved) {
            entry.target.scrollTop = entry.startTop - dy;
        }
    };
    entry.onUp = () => { entry.target = null; };
    entry.onClick = (e) => {
        if (entry.moved) {
            entry.moved = false;
            e.stopPropagation();
            e.preventDefault();
        }
    };
    root.addEventListener('mousedown', entry.onDown);
    root.addEventListener('mousemove', entry.onMove);
    document.addEventListener('mouseup', entry.onUp);
    root.addEventListener('click', entry.onClick, true);
    bodies.set(id, entry);
}

export function disposeDragScroll(id) {
    const entry = bodies.get(id);
    if (entry) {
        entry.root.removeEventListener('mousedown', entry.onDown);
        entry.root.removeEventListener('mousemove', entry.onMove);
        document.removeEventListener('mouseup', entry.onUp);
        entry.root.removeEventListener('click', entry.onClick, true);
        bodies.delete(id);
    }
}
