// CarouselImageComp: the slides of the carousel (id) show one at a time, their images filled with the bytes of .NET's
// GetImageBytes(index); they change every `interval` ms (wrapping when loop), by the prev/next buttons and the
// pagination bullets, and each change is reported to .NET (callbackName).
const carousels = new Map();

async function loadImages(entry) {
    const images = entry.el.querySelectorAll('img[data-carousel-index]');
    for (const img of images) {
        const index = Number(img.getAttribute('data-carousel-index'));
        const item = await entry.interop.invokeMethodAsync('GetImageBytes', index);
        if (!carousels.has(entry.id) || !item || !item.bytes) {
            continue;
        }
        const url = URL.createObjectURL(new Blob([item.bytes], { type: item.mimeType || 'image/jpeg' }));
        entry.urls.push(url);
        img.src = url;
    }
}

function slides(entry) {
    return Array.from(entry.el.querySelectorAll('.swiper-slide'));
}

function show(entry, index, notify) {
    const all = slides(entry);
    if (all.length === 0) {
        return;
    }
    index = ((index % all.length) + all.length) % all.length;
    entry.index = index;
    all.forEach((slide, i) => { slide.style.display = i === index ? '' : 'none'; });
    if (entry.pagination) {
        Array.from(entry.pagination.children).forEach((b, i) => b.classList.toggle('swiper-pagination-bullet-active', i === index));
    }
    if (notify) {
        entry.interop.invokeMethodAsync(entry.callbackName, index);
    }
}

function move(entry, delta) {
    const count = slides(entry).length;
    const target = entry.index + delta;
    if (!entry.loop && (target < 0 || target >= count)) {
        return;
    }
    show(entry, target, true);
}

function restartTimer(entry) {
    if (entry.timer) {
        clearInterval(entry.timer);
    }
    entry.timer = slides(entry).length > 1
        ? setInterval(() => {
            if (!entry.loop && entry.index >= slides(entry).length - 1) {
                clearInterval(entry.timer);
                entry.timer = null;
                return;
            }
            move(entry, 1);
        }, entry.interval > 0 ? entry.interval : 3000)
        : null;
}

export async function init(id, interval, loop, interop, callbackName, optionsJson) {
    dispose(id);
    const el = document.getElementById(id);
    if (!el) {
        return;
    }
    const root = el.parentElement || el;
    const entry = {
        id: id, el: el, interval: interval, loop: loop, interop: interop, callbackName: callbackName,
        index: 0, urls: [], timer: null,
        pagination: root.querySelector('.swiper-pagination'),
        next: root.querySelector('.swiper-button-next'),
        prev: root.querySelector('.swiper-button-prev')
    };
    carousels.set(id, entry);
    if (entry.pagination) {
        entry.pagination.innerHTML = '';
        slides(entry).forEach((_, i) => {
            const bullet = document.createElement('span');
            bullet.className = 'swiper-pagination-bullet';
            bullet.addEventListener('click', () => { show(entry, i, true); restartTimer(entry); });
            entry.pagination.appendChild(bullet);
        });
    }
    entry.onNext = () => { move(entry, 1); restartTimer(entry); };
    entry.onPrev = () => { move(entry, -1); restartTimer(entry); };
    entry.next && entry.next.addEventListener('click', entry.onNext);
    entry.prev && entry.prev.addEventListener('click', entry.onPrev);
    show(entry, 0, false);
    restartTimer(entry);
    await loadImages(entry);
}

export function slideTo(id, index) {
    const entry = carousels.get(id);
    if (entry) {
        show(entry, index, false);
        restartTimer(entry);
    }
}

export function dispose(id) {
    const entry = carousels.get(id);
    if (!entry) {
        return;
    }
    if (entry.timer) {
        clearInterval(entry.timer);
    }
    entry.next && entry.next.removeEventListener('click', entry.onNext);
    entry.prev && entry.prev.removeEventListener('click', entry.onPrev);
    entry.urls.forEach((u) => URL.revokeObjectURL(u));
    carousels.delete(id);
}
