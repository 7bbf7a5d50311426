// FloatingBallComp: the ball (id) can be dragged anywhere inside the window.
const balls = new Map();

export function init(id) {
    dispose(id);
    const el = document.getElementById(id);
    if (!el) {
        return;
    }
    const entry = { el: el, dragging: false, offsetX: 0, offsetY: 0 };
    entry.onDown = (e) => {
        const rect = el.getBoundingClientRect();
        entry.dragging = true;
        entry.offsetX = e.clientX - rect.left;
        entry.offsetY = e.clientY - rect.top;
        el.setPointerCapture(e.pointerId);
    };
    entry.onMove = (e) => {
        if (!entry.dragging) {
            return;
        }
        const left = Math.min(Math.max(0, e.clientX - entry.offsetX), window.innerWidth - el.offsetWidth);
        const top = Math.min(Math.max(0, e.clientY - entry.offsetY), window.innerHeight - el.offsetHeight);
        el.style.position = 'fixed';
        el.style.left = left + 'px';
        el.style.top = top + 'px';
        el.style.right = 'auto';
        el.style.bottom = 'auto';
    };
    entry.onUp = (e) => {
        entry.dragging = false;
        if (el.hasPointerCapture(e.pointerId)) {
            el.releasePointerCapture(e.pointerId);
        }
    };
    el.addEventListener('pointerdown', entry.onDown);
    el.addEventListener('pointermove', entry.onMove);
    el.addEventListener('pointerup', entry.onUp);
    balls.set(id, entry);
}

export function dispose(id) {
    const entry = balls.get(id);
    if (entry) {
        entry.el.removeEventListener('pointerdown', entry.onDown);
        entry.el.removeEventListener('pointermove', entry.onMove);
        entry.el.removeEventListener('pointerup', entry.onUp);
        balls.delete(id);
    }
}
