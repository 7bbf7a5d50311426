// DishDataListDishItemForPicComp: the dish card's img element (id) shows the dish image bytes.
const images = new Map();

function release(id) {
    const item = images.get(id);
    if (item) {
        URL.revokeObjectURL(item.url);
        images.delete(id);
    }
}

export function setImage(id, dishId, bytes, mimeType) {
    const img = document.getElementById(id);
    if (!img || !bytes) {
        return;
    }
    release(id);
    const url = URL.createObjectURL(new Blob([bytes], { type: mimeType || 'image/png' }));
    images.set(id, { dishId: dishId, url: url });
    img.src = url;
}

export function dispose(id) {
    release(id);
}
