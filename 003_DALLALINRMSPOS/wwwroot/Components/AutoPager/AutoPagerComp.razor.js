// AutoPagerComp: the scroll container (pagerId) is paged one visible area at a time by the prev/next elements;
// the number element shows "page/pages" and the list-number element one item per page (the current one active).
const pagers = new Map();

function pageSize(p) {
    return p.vertical ? p.container.clientHeight : p.container.clientWidth;
}

function pageCount(p) {
    const size = pageSize(p);
    const total = p.vertical ? p.container.scrollHeight : p.container.scrollWidth;
    return size > 0 ? Math.max(1, Math.ceil((total - 1) / size)) : 1;
}

function currentPage(p) {
    const size = pageSize(p);
    const pos = p.vertical ? p.container.scrollTop : p.container.scrollLeft;
    return size > 0 ? Math.min(pageCount(p) - 1, Math.round(pos / size)) : 0;
}

function goTo(p, index) {
    const count = pageCount(p);
    if (index < 0) {
        index = p.loop ? count - 1 : 0;
    } else if (index >= count) {
        index = p.loop ? 0 : count - 1;
    }
    const pos = index * pageSize(p);
    if (p.vertical) {
        p.container.scrollTop = pos;
    } else {
        p.container.scrollLeft = pos;
    }
    update(p);
}

function update(p) {
    const count = pageCount(p);
    const page = currentPage(p);
    if (p.number) {
        p.number.textContent = (page + 1) + '/' + count;
    }
    if (p.listNumber) {
        if (p.listNumber.children.length !== count) {
            p.listNumber.innerHTML = '';
            for (let i = 0; i < count; i++) {
                const item = document.createElement('div');
                if (p.listItemClass) {
                    item.className = p.listItemClass;
                }
                item.textContent = String(i + 1);
                item.addEventListener('click', () => goTo(p, i));
                p.listNumber.appendChild(item);
            }
        }
        Array.from(p.listNumber.children).forEach((item, i) => {
            if (p.listItemActiveClass) {
                item.classList.toggle(p.listItemActiveClass, i === page);
            }
        });
    }
    if (p.prev) {
        p.prev.classList.toggle('disabled', !p.loop && page === 0);
    }
    if (p.next) {
        p.next.classList.toggle('disabled', !p.loop && page >= count - 1);
    }
}

export function initPager(pagerId, prevId, nextId, numberId, listNumberId, listItemClass, listItemActiveClass, loop, direction) {
    dispose(pagerId);
    const container = document.getElementById(pagerId);
    if (!container) {
        return;
    }
    const p = {
        container: container,
        prev: document.getElementById(prevId),
        next: document.getElementById(nextId),
        number: document.getElementById(numberId),
        listNumber: document.getElementById(listNumberId),
        listItemClass: listItemClass,
        listItemActiveClass: listItemActiveClass,
        loop: loop === true || loop === 'true' || loop === 'True',
        vertical: direction !== 'horizontal'
    };
    p.onPrev = () => goTo(p, currentPage(p) - 1);
    p.onNext = () => goTo(p, currentPage(p) + 1);
    p.onScroll = () => update(p);
    p.prev && p.prev.addEventListener('click', p.onPrev);
    p.next && p.next.addEventListener('click', p.onNext);
    container.addEventListener('scroll', p.onScroll, { passive: true });
    p.observer = new ResizeObserver(() => update(p));
    p.observer.observe(container);
    p.mutation = new MutationObserver(() => update(p));
    p.mutation.observe(container, { childList: true, subtree: true });
    pagers.set(pagerId, p);
    update(p);
}

export function init(pagerId, itemClassName, prevId, nextId, numberId, listNumberId, listItemClass, listItemActiveClass, loop, direction) {
    initPager(pagerId, prevId, nextId, numberId, listNumberId, listItemClass, listItemActiveClass, loop, direction);
}

export function dispose(pagerId) {
    const p = pagers.get(pagerId);
    if (!p) {
        return;
    }
    p.prev && p.prev.removeEventListener('click', p.onPrev);
    p.next && p.next.removeEventListener('click', p.onNext);
    p.container.removeEventListener('scroll', p.onScroll);
    p.observer.disconnect();
    p.mutation.disconnect();
    pagers.delete(pagerId);
}
