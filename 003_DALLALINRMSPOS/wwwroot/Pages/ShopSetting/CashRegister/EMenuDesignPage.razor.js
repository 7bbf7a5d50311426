// EMenuDesignPage: the designer canvas (#emenu-canvas). Components dragged from the toolbar (.toolbar-item, data-type)
// are dropped at canvas coordinates (OnCanvasDropJS); a canvas element (.canvas-element, data-element-id) is selected
// on press (OnElementSelected), moved by dragging (OnElementMoving, then OnElementChanged), resized by its
// .resize-handle (data-direction) and rotated by its .rotate-handle (OnElementChanged). The canvas is first scaled to
// fit its wrapper (OnAutoScaleCalculated); applyManualScale sets the scale the pointer maths uses afterwards.
const state = { id: null, interop: null, canvas: null, scale: 1, drag: null, bound: null };
const MIN_SIZE = 20;

function canvasPoint(e) {
    const rect = state.canvas.getBoundingClientRect();
    return { x: (e.clientX - rect.left) / state.scale, y: (e.clientY - rect.top) / state.scale };
}

function box(el) {
    return {
        left: parseFloat(el.style.left) || 0,
        top: parseFloat(el.style.top) || 0,
        width: parseFloat(el.style.width) || el.offsetWidth,
        height: parseFloat(el.style.height) || el.offsetHeight,
        rotate: (() => {
            const m = /rotate\(([-\d.]+)deg\)/.exec(el.style.transform || '');
            return m ? parseFloat(m[1]) : 0;
        })()
    };
}

function applyBox(el, b) {
    el.style.left = b.left + 'px';
    el.style.top = b.top + 'px';
    el.style.width = b.width + 'px';
    el.style.height = b.height + 'px';
    el.style.transform = b.rotate ? 'rotate(' + b.rotate + 'deg)' : '';
}

function onDragStart(e) {
    const item = e.target.closest ? e.target.closest('.toolbar-item') : null;
    if (item && e.dataTransfer) {
        e.dataTransfer.setData('text/plain', item.getAttribute('data-type') || '');
    }
}

function onDragOver(e) {
    e.preventDefault();
}

function onDrop(e) {
    e.preventDefault();
    const type = parseInt(e.dataTransfer ? e.dataTransfer.getData('text/plain') : '', 10);
    if (!isNaN(type)) {
        const p = canvasPoint(e);
        state.interop.invokeMethodAsync('OnCanvasDropJS', type, p.x, p.y);
    }
}

function onPointerDown(e) {
    const el = e.target.closest ? e.target.closest('.canvas-element') : null;
    if (!el || e.target.closest('.element-delete-btn')) {
        return;
    }
    const id = el.getAttribute('data-element-id');
    const handle = e.target.getAttribute('data-handle');
    const start = canvasPoint(e);
    const b = box(el);
    state.drag = { el: el, id: id, mode: handle || 'move', direction: e.target.getAttribute('data-direction') || '', start: start, box: b };
    if (!el.classList.contains('selected')) {
        state.interop.invokeMethodAsync('OnElementSelected', id);
    }
    e.preventDefault();
}

function onPointerMove(e) {
    const d = state.drag;
    if (!d) {
        return;
    }
    const p = canvasPoint(e);
    const dx = p.x - d.start.x;
    const dy = p.y - d.start.y;
    const b = Object.assign({}, d.box);
    if (d.mode === 'move') {
        b.left = Math.max(0, d.box.left + dx);
        b.top = Math.max(0, d.box.top + dy);
        applyBox(d.el, b);
        state.interop.invokeMethodAsync('OnElementMoving', d.id, b.left, b.top);
    } else if (d.mode === 'resize') {
        if (d.direction.indexOf('e') >= 0) {
            b.width = Math.max(MIN_SIZE, d.box.width + dx);
        }
        if (d.direction.indexOf('s') >= 0) {
            b.height = Math.max(MIN_SIZE, d.box.height + dy);
        }
        if (d.direction.indexOf('w') >= 0) {
            b.width = Math.max(MIN_SIZE, d.box.width - dx);
            b.left = d.box.left + d.box.width - b.width;
        }
        if (d.direction.indexOf('n') >= 0) {
            b.height = Math.max(MIN_SIZE, d.box.height - dy);
            b.top = d.box.top + d.box.height - b.height;
        }
        applyBox(d.el, b);
    } else if (d.mode === 'rotate') {
        const cx = d.box.left + d.box.width / 2;
        const cy = d.box.top + d.box.height / 2;
        b.rotate = Math.round(Math.atan2(p.y - cy, p.x - cx) * 180 / Math.PI + 90);
        applyBox(d.el, b);
    }
    d.current = b;
}

function onPointerUp() {
    const d = state.drag;
    state.drag = null;
    if (d && d.current) {
        const b = d.current;
        state.interop.invokeMethodAsync('OnElementChanged', d.id, b.left, b.top, b.width, b.height, b.rotate);
    }
}

function unbind() {
    const b = state.bound;
    if (!b) {
        return;
    }
    b.root.removeEventListener('dragstart', onDragStart);
    b.canvas.removeEventListener('dragover', onDragOver);
    b.canvas.removeEventListener('drop', onDrop);
    b.canvas.removeEventListener('pointerdown', onPointerDown);
    document.removeEventListener('pointermove', onPointerMove);
    document.removeEventListener('pointerup', onPointerUp);
    state.bound = null;
}

export function refreshEventListeners() {
    const root = document.getElementById(state.id) || document;
    const canvas = document.getElementById('emenu-canvas');
    if (!canvas || !state.interop) {
        return;
    }
    if (state.bound && state.bound.canvas === canvas && state.bound.root === root) {
        return;
    }
    unbind();
    state.canvas = canvas;
    root.addEventListener('dragstart', onDragStart);
    canvas.addEventListener('dragover', onDragOver);
    canvas.addEventListener('drop', onDrop);
    canvas.addEventListener('pointerdown', onPointerDown);
    document.addEventListener('pointermove', onPointerMove);
    document.addEventListener('pointerup', onPointerUp);
    state.bound = { root: root, canvas: canvas };
}

export function applyManualScale(scale) {
    state.scale = scale > 0 ? scale : 1;
}

export function init(id, options, interop) {
    state.id = id;
    state.interop = interop;
    refreshEventListeners();
    const canvas = state.canvas;
    const wrap = canvas ? canvas.parentElement : null;
    if (canvas && wrap && canvas.offsetWidth > 0 && canvas.offsetHeight > 0) {
        const fit = Math.min(wrap.clientWidth / canvas.offsetWidth, wrap.clientHeight / canvas.offsetHeight, 1);
        const percent = Math.max(1, Math.floor(fit * 100));
        state.scale = percent / 100;
        interop.invokeMethodAsync('OnAutoScaleCalculated', percent);
    }
}

export function dispose() {
    unbind();
    state.id = null;
    state.interop = null;
    state.canvas = null;
    state.drag = null;
}
