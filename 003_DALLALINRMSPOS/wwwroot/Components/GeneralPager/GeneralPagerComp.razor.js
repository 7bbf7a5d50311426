// GeneralPagerComp: the same paging as AutoPagerComp's module, without an item class.
import { initPager, dispose as disposePager } from '../AutoPager/AutoPagerComp.razor.js';

export function init(pagerId, prevId, nextId, numberId, listNumberId, listItemClass, listItemActiveClass, loop, direction) {
    initPager(pagerId, prevId, nextId, numberId, listNumberId, listItemClass, listItemActiveClass, loop, direction);
}

export function dispose(pagerId) {
    disposePager(pagerId);
}
