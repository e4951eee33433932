/*
 * Reports removal through RemoveSuccess, kept apart from the inherited Success flag.
 */
namespace Renvedor.MobileApplicationV3.Models.Rest
{
    public class RemoveFavoriteCampgroundResponse: BaseResponse
    {
        public bool RemoveSuccess { get; set; }
    }
}
