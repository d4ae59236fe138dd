/*
 * Plain integer width and height pair, with no validation.
 */
namespace TelviVo.DataModel.TransferObjects
{
    public class ImageSize
    {
        public int Width {get; set;}
        public int Height {get; set;}
    }
}
