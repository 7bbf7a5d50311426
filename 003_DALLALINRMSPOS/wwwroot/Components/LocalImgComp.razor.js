// LocalImgComp: the img element (id) is filled with the bytes that .NET's GetImageBytes(version) returns.
const images = new Map();

function release(id) {
    const url = images.get(id);
    if (url) {
        URL.revokeObjectURL(url);
        images.delete(id);
    }
}

export async function setImage(id, interop, version) {
    const item = await interop.invokeMethodAsync('GetImageBytes', version);
    const img = document.getElementById(id);
    if (!img || !item || !item.bytes) {
        return;
    }
    release(id);
    const url = URL.createObjectURL(new Blob([item.bytes], { type: item.mimeType || 'image/png' }));
    images.set(id, url);
    img.src = url;
}

export function clearImage(id) {
    release(id);
    const img = document.getElementById(id);
    if (img) {
        img.removeAttribute('src');
    }
}

export function dispose(id) {
    release(id);
}
