/*
 * Pager scroll axis; AutoPagerComp passes it to its script through ToStr.
 */
namespace DALLALIN.RMS.POS.Components;

public enum DirectionType
{
    vertical = 0,
    horizontal = 1
}
