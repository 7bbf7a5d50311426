/*
 * Requests binding an external number to a card id, and listing gift cards by face number.
 */
namespace DALLALIN.RMS.Models.ParamModel.Member
{
    public class SaveExternalCardNumberParam
    {
        public long CardId { get; set; }
        public string ExternalCardNumber { get; set; }
    }

    public class GiftCardListParamModel
    {
        public string CardFaceNum { get; set; }
    }
}
