// DallalinPopover: a press outside the open content (dallalin_popover_{id}) and its trigger (dallalin_trigger_{id})
// asks .NET to close it; with isAutoPosition the open content is moved back inside the viewport container.
const popovers = new Map();

function place(id, options) {
    const content = document.getElementById('dallalin_popover_' + id);
    if (!content || !options || !options.isAutoPosition) {
        return;
    }
    const container = options.viewportContainerId ? document.getElementById(options.viewportContainerId) : null;
    const bounds = container ? container.getBoundingClientRect() : { top: 0, left: 0, right: window.innerWidth, bottom: window.innerHeight };
    content.style.transform = '';
    const rect = content.getBoundingClientRect();
    let dx = 0;
    let dy = 0;
    if (rect.right > bounds.right) {
        dx = bounds.right - rect.right;
    }
    if (rect.left + dx < bounds.left) {
        dx = bounds.left - rect.left;
    }
    if (rect.bottom > bounds.bottom) {
        dy = bounds.bottom - rect.bottom;
    }
    if (rect.top + dy < bounds.top) {
        dy = bounds.top - rect.top;
    }
    if (dx !== 0 || dy !== 0) {
        content.style.transform = 'translate(' + dx + 'px, ' + dy + 'px)';
    }
}

export function init(id, options, interop, closeName) {
    dispose(id);
    const entry = {};
    entry.onPointerDown = (e) => {
        const content = document.getElementById('dallalin_popover_' + id);
        if (!content) {
            return;
        }
        const trigger = document.getElementById('dallalin_trigger_' + id);
        if (content.contains(e.target) || (trigger && trigger.contains(e.target))) {
            return;
        }
        interop.invokeMethodAsync(closeName, id);
    };
    entry.observer = new MutationObserver(() => place(id, options));
    entry.observer.observe(document.body, { childList: true, subtree: true });
    document.addEventListener('mousedown', entry.onPointerDown, true);
    popovers.set(id, entry);
}

export function triggerClick(triggerId) {
    const trigger = document.getElementById(triggerId);
    if (trigger) {
        trigger.click();
    }
}

export function dispose(id) {
    const entry = popovers.get(id);
    if (entry) {
        document.removeEventListener('mousedown', entry.onPointerDown, true);
        entry.observer.disconnect();
        popovers.delete(id);
    }
}
