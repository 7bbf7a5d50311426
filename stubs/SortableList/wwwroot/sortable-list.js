// Stand-in for BootstrapBlazor.SortableList's script (package not served): HTML5 drag-and-drop reordering of a container's children.
const lists = new Map()

export function init(id, invoke, option, method) {
    const el = document.getElementById(id)
    if (el === null) {
        return
    }
    const root = (option.rootSelector && el.querySelector(option.rootSelector)) || el
    const state = { root, dragged: null, oldIndex: -1, armed: false, placeholder: null }
    const items = () => [...root.children]
    const indexOf = node => items().indexOf(node)
    const itemOf = target => {
        let node = target
        while (node && node.parentElement !== root) {
            node = node.parentElement
        }
        return node
    }

    state.down = e => {
        // 只有按在把手上才允许拖动
        state.armed = !option.handle || e.target.closest(option.handle) !== null
        const item = itemOf(e.target)
        if (item) {
            item.draggable = state.armed
        }
    }
    state.start = e => {
        const item = itemOf(e.target)
        if (!state.armed || item === null) {
            e.preventDefault()
            return
        }
        state.oldIndex = indexOf(item)
        if (option.clone) {
            // 复制模式：原位置留下一份副本，放下后移除
            state.placeholder = item.cloneNode(true)
            root.insertBefore(state.placeholder, item)
        }
        state.dragged = item
        e.dataTransfer.effectAllowed = 'move'
        item.classList.add('sortable-chosen')
    }
    state.over = e => {
        if (state.dragged === null) {
            return
        }
        e.preventDefault()
        const item = itemOf(e.target)
        if (item === null || item === state.dragged || item === state.placeholder) {
            return
        }
        const rect = item.getBoundingClientRect()
        const after = (e.clientY - rect.top) > rect.height / 2
        root.insertBefore(state.dragged, after ? item.nextSibling : item)
    }
    state.end = e => {
        const item = state.dragged
        if (item === null) {
            return
        }
        item.classList.remove('sortable-chosen')
        item.draggable = false
        if (state.placeholder) {
            state.placeholder.remove()
            state.placeholder = null
        }
        const dropped = e.dataTransfer && e.dataTransfer.dropEffect !== 'none'
        const all = items()
        if (!dropped && option.putback) {
            // 拖出列表后放回原位置
            root.insertBefore(item, all.filter(n => n !== item)[state.oldIndex] || null)
        }
        const newIndex = indexOf(item)
        const oldIndex = state.oldIndex
        state.dragged = null
        if (newIndex !== oldIndex && newIndex >= 0) {
            // DOM 还原后交给 Blazor 按新顺序重新渲染
            root.insertBefore(item, items().filter(n => n !== item)[oldIndex] || null)
            invoke.invokeMethodAsync(method, { oldIndex, newIndex })
        }
    }
    state.drop = e => e.preventDefault()

    root.addEventListener('pointerdown', state.down)
    root.addEventListener('dragstart', state.start)
    root.addEventListener('dragover', state.over)
    root.addEventListener('drop', state.drop)
    root.addEventListener('dragend', state.end)
    lists.set(id, state)
}

export function dispose(id) {
    const state = lists.get(id)
    if (state) {
        lists.delete(id)
        state.root.removeEventListener('pointerdown', state.down)
        state.root.removeEventListener('dragstart', state.start)
        state.root.removeEventListener('dragover', state.over)
        state.root.removeEventListener('drop', state.drop)
        state.root.removeEventListener('dragend', state.end)
    }
}
