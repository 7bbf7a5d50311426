/*
 * Declares an internal Helper class with no members in the Models.Helpers namespace.
 */
namespace DALLALIN.RMS.Models.Helpers;

internal class Helper
{
}
