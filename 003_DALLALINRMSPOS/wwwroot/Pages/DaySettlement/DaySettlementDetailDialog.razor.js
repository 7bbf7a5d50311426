// DaySettlementDetailDialog: tabs (itemClass items in navId) follow the panels (panelClass in mainId): scrolling the
// main area selects the tab of the panel at its top and tells .NET (callbackName) its data-id; a tab click scrolls
// its panel into view. Panels and tabs are matched by data-id.
const tabs = new Map();

function panels(entry) {
    return Array.from(entry.main.querySelectorAll('.' + entry.panelClass));
}

function select(entry, id, notify) {
    if (entry.nav) {
        entry.nav.querySelectorAll('.' + entry.itemClass).forEach((item) => {
            item.classList.toggle('selected', item.getAttribute('data-id') === id);
        });
    }
    if (notify && id !== entry.current) {
        entry.current = id;
        entry.interop.invokeMethodAsync(entry.callbackName, id);
    }
}

export function init(navId, itemClass, mainId, panelClass, interop, callbackName) {
    dispose(navId, mainId);
    const main = document.getElementById(mainId);
    if (!main) {
        return;
    }
    const entry = {
        nav: document.getElementById(navId), main: main, itemClass: itemClass, panelClass: panelClass,
        interop: interop, callbackName: callbackName, current: null
    };
    entry.onScroll = () => {
        const top = main.getBoundingClientRect().top;
        let id = null;
        panels(entry).forEach((panel) => {
            if (panel.getBoundingClientRect().top - top <= 1) {
                id = panel.getAttribute('data-id');
            }
        });
        if (id !== null) {
            select(entry, id, true);
        }
    };
    entry.onNavClick = (e) => {
        const item = e.target.closest ? e.target.closest('.' + itemClass) : null;
        if (!item) {
            return;
        }
        const id = item.getAttribute('data-id');
        const panel = panels(entry).find((p) => p.getAttribute('data-id') === id);
        if (panel) {
            main.scrollTop += panel.getBoundingClientRect().top - main.getBoundingClientRect().top;
        }
        select(entry, id, true);
    };
    main.addEventListener('scroll', entry.onScroll, { passive: true });
    entry.nav && entry.nav.addEventListener('click', entry.onNavClick);
    tabs.set(navId + '|' + mainId, entry);
}

export function dispose(navId, mainId) {
    const key = navId + '|' + mainId;
    const entry = tabs.get(key);
    if (entry) {
        entry.main.removeEventListener('scroll', entry.onScroll);
        entry.nav && entry.nav.removeEventListener('click', entry.onNavClick);
        tabs.delete(key);
    }
}
