// DishDataListDishTypeComp: a category list (listId) shows `rows` rows of its items (itemClass) at a time; the prev/next
// buttons page through it (disabled at the ends) and the pagination is hidden when everything fits. A re-init keeps
// the page with the selected item in view.
const lists = new Map();
const DISABLED = 'category-pagination__btn--disabled';

function rowHeight(entry) {
    const item = entry.list.querySelector('.' + entry.itemClass);
    if (!item) {
        return 0;
    }
    const style = getComputedStyle(entry.list);
    const gap = parseFloat(style.rowGap) || 0;
    return item.getBoundingClientRect().height + gap;
}

function update(entry) {
    const list = entry.list;
    const height = rowHeight(entry);
    if (height > 0) {
        const gap = parseFloat(getComputedStyle(list).rowGap) || 0;
        list.style.maxHeight = (height * entry.rows - gap) + 'px';
        list.style.overflow = 'hidden';
    }
    const hasMore = list.scrollHeight > list.clientHeight + 1;
    if (entry.pagination) {
        entry.pagination.style.display = hasMore ? '' : 'none';
    }
    entry.prev && entry.prev.classList.toggle(DISABLED, list.scrollTop <= 0);
    entry.next && entry.next.classList.toggle(DISABLED, list.scrollTop + list.clientHeight >= list.scrollHeight - 1);
}

function step(entry, direction) {
    const list = entry.list;
    const page = Math.max(rowHeight(entry), Math.floor(list.clientHeight / Math.max(1, rowHeight(entry))) * rowHeight(entry));
    list.scrollTop = Math.min(Math.max(0, list.scrollTop + direction * page), list.scrollHeight - list.clientHeight);
    update(entry);
}

export function init(listId, itemClass, paginationId, prevId, nextId, rows) {
    dispose(listId);
    const list = document.getElementById(listId);
    if (!list) {
        return;
    }
    const entry = {
        list: list,
        itemClass: itemClass,
        rows: rows > 0 ? rows : 1,
        pagination: document.getElementById(paginationId),
        prev: document.getElementById(prevId),
        next: document.getElementById(nextId)
    };
    entry.onPrev = () => step(entry, -1);
    entry.onNext = () => step(entry, 1);
    entry.prev && entry.prev.addEventListener('click', entry.onPrev);
    entry.next && entry.next.addEventListener('click', entry.onNext);
    entry.observer = new ResizeObserver(() => update(entry));
    entry.observer.observe(list);
    lists.set(listId, entry);
    update(entry);
    const selected = list.querySelector('.' + itemClass + '.selected');
    if (selected) {
        const height = rowHeight(entry);
        const visible = Math.max(height, Math.floor(list.clientHeight / Math.max(1, height)) * height);
        const top = selected.offsetTop - list.offsetTop;
        list.scrollTop = visible > 0 ? Math.floor(top / visible) * visible : 0;
        update(entry);
    }
}

export function dispose(listId) {
    const entry = lists.get(listId);
    if (entry) {
        entry.prev && entry.prev.removeEventListener('click', entry.onPrev);
        entry.next && entry.next.removeEventListener('click', entry.onNext);
        entry.observer.disconnect();
        lists.delete(listId);
    }
}
