/*
 * Declares a parameter type that has no fields.
 */
namespace DALLALIN.RMS.Models.ParamModel.Expiry
{
    public class ExpiryMaterialListParamModel
    {

    }
}
