/*
 * Photo-update reply with no payload, so its result is only the inherited error status.
 */
namespace Renvedor.MobileApplicationV3.Models.Rest
{
    public class UpdateProfilePhotoResponse : BaseResponse
    {
    }
}
