// NavigationPage: the menu tiles (.navigation-page__items inside .navigation-page__pager of the page id) are paged
// one pager width at a time by a horizontal swipe; the page shown is restored from pageIndex and each change is
// reported to .NET (callbackName).
const pages = new Map();
const SWIPE_MIN = 50;

function pageCount(entry) {
    const width = entry.pager.clientWidth;
    return width > 0 ? Math.max(1, Math.ceil((entry.items.scrollWidth - 1) / width)) : 1;
}

function show(entry, index, notify) {
    const count = pageCount(entry);
    index = Math.min(Math.max(0, index), count - 1);
    entry.index = index;
    entry.items.scrollLeft = index * entry.pager.clientWidth;
    if (notify && entry.interop) {
        entry.interop.invokeMethodAsync(entry.callbackName, index);
    }
}

export function init(id, pageIndex, interop, callbackName) {
    const root = document.getElementById(id);
    const pager = root ? root.querySelector('.navigation-page__pager') : null;
    const items = pager ? pager.querySelector('.navigation-page__items') : null;
    if (!items) {
        return;
    }
    const old = pages.get(id);
    if (old && old.items === items) {
        old.interop = interop || old.interop;
        old.callbackName = callbackName || old.callbackName;
        show(old, typeof pageIndex === 'number' ? pageIndex : old.index, false);
        return;
    }
    dispose(id);
    items.style.overflow = 'hidden';
    const entry = { pager: pager, items: items, interop: interop, callbackName: callbackName, index: 0, startX: null };
    entry.onDown = (e) => { entry.startX = e.clientX; };
    entry.onUp = (e) => {
        if (entry.startX === null) {
            return;
        }
        const dx = e.clientX - entry.startX;
        entry.startX = null;
        if (Math.abs(dx) >= SWIPE_MIN) {
            show(entry, entry.index + (dx < 0 ? 1 : -1), true);
        }
    };
    entry.onResize = () => show(entry, entry.index, false);
    pager.addEventListener('pointerdown', entry.onDown);
    pager.addEventListener('pointerup', entry.onUp);
    window.addEventListener('resize', entry.onResize);
    pages.set(id, entry);
    show(entry, typeof pageIndex === 'number' ? pageIndex : 0, false);
}

export function dispose(id) {
    const entry = pages.get(id);
    if (entry) {
        entry.pager.removeEventListener('pointerdown', entry.onDown);
        entry.pager.removeEventListener('pointerup', entry.onUp);
        window.removeEventListener('resize', entry.onResize);
        pages.delete(id);
    }
}
