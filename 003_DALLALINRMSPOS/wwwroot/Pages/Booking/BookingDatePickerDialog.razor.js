// BookingDatePickerDialog: each picker column (containerId) scrolls its slides (data-index) under the middle of the
// column; the slide that settles there, or a tapped slide, is the choice, sent to .NET (callbackName) as
// (type, value): year = 2000 + index, month and day = index + 1.
const pickers = new Map();

function valueOf(type, index) {
    return type === 'year' ? 2000 + index : index + 1;
}

function slideList(el) {
    return Array.from(el.querySelectorAll('.swiper-slide'));
}

function scrollToIndex(entry, index, smooth) {
    const slide = slideList(entry.el).find((s) => Number(s.getAttribute('data-index')) === index);
    if (!slide) {
        return;
    }
    const top = slide.offsetTop - entry.el.offsetTop - (entry.el.clientHeight - slide.offsetHeight) / 2;
    entry.el.scrollTo({ top: top, behavior: smooth ? 'smooth' : 'auto' });
}

function centerIndex(entry) {
    const middle = entry.el.getBoundingClientRect().top + entry.el.clientHeight / 2;
    let best = null;
    let bestDistance = Infinity;
    slideList(entry.el).forEach((s) => {
        const rect = s.getBoundingClientRect();
        const distance = Math.abs(rect.top + rect.height / 2 - middle);
        if (distance < bestDistance) {
            bestDistance = distance;
            best = Number(s.getAttribute('data-index'));
        }
    });
    return best;
}

function choose(entry, index) {
    if (index === null || index === entry.index) {
        return;
    }
    entry.index = index;
    entry.interop.invokeMethodAsync(entry.callbackName, entry.type, valueOf(entry.type, index));
}

export function init(containerId, type, index, interop, callbackName) {
    disposePicker(containerId);
    const el = document.getElementById(containerId);
    if (!el) {
        return;
    }
    el.style.overflowY = 'auto';
    const entry = { el: el, type: type, index: index, interop: interop, callbackName: callbackName, timer: null };
    entry.onScroll = () => {
        clearTimeout(entry.timer);
        entry.timer = setTimeout(() => {
            const i = centerIndex(entry);
            scrollToIndex(entry, i, true);
            choose(entry, i);
        }, 150);
    };
    entry.onClick = (e) => {
        const slide = e.target.closest ? e.target.closest('.swiper-slide') : null;
        if (slide && el.contains(slide)) {
            const i = Number(slide.getAttribute('data-index'));
            scrollToIndex(entry, i, true);
            choose(entry, i);
        }
    };
    scrollToIndex(entry, index, false);
    el.addEventListener('scroll', entry.onScroll, { passive: true });
    el.addEventListener('click', entry.onClick);
    pickers.set(containerId, entry);
}

function disposePicker(containerId) {
    const entry = pickers.get(containerId);
    if (entry) {
        clearTimeout(entry.timer);
        entry.el.removeEventListener('scroll', entry.onScroll);
        entry.el.removeEventListener('click', entry.onClick);
        pickers.delete(containerId);
    }
}

export function disposeAllSwiper() {
    Array.from(pickers.keys()).forEach(disposePicker);
}

// Called by the base dispose with the dialog id: the dialog's pickers are those whose ids end with it.
export function dispose(id) {
    Array.from(pickers.keys()).filter((key) => key.endsWith('-' + id)).forEach(disposePicker);
}
