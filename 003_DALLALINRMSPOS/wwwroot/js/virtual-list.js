// Virtual list (Blazor.Virtualization.VirtualList): the scroll container is the list element's parent.
const lists = new Map();

export function init(id, dotnet) {
    const el = document.getElementById(id);
    if (!el || !el.parentElement) {
        return null;
    }
    dispose(id);
    const scroller = el.parentElement;
    const onScroll = () => dotnet.invokeMethodAsync('OnScroll', scroller.scrollTop);
    scroller.addEventListener('scroll', onScroll, { passive: true });
    const observer = new ResizeObserver(() => dotnet.invokeMethodAsync('OnResize', scroller.clientWidth, scroller.clientHeight));
    observer.observe(scroller);
    lists.set(id, { scroller, onScroll, observer });
    if (scroller.clientWidth <= 0 || scroller.clientHeight <= 0) {
        return null;
    }
    return [scroller.clientWidth, scroller.clientHeight];
}

export function scrollTo(id, top) {
    const item = lists.get(id);
    if (item) {
        item.scroller.scrollTop = top;
    }
}

export function dispose(id) {
    const item = lists.get(id);
    if (item) {
        item.scroller.removeEventListener('scroll', item.onScroll);
        item.observer.disconnect();
        lists.delete(id);
    }
}
