/*
 * Carries a response string and a success flag.
 */
namespace TelviVo.DataModel.MobileEntities
{
    public class GalralinResponseDTO {
        public string Response { get; set; }
        public bool IsSuccessful { get; set; }
    }
}
