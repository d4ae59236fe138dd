/*
 * Boolean settings in pairs for images, scoring and condition calculation. Each pair says whether
 * the option is shown and whether it is required or included.
 */
namespace TelviVo.Model
{
    public class ShareInstanceConfig
    {
        public bool ShowIncludeImages { get; set; }
        public bool RequireIncludeImages { get; set; }
        public bool ShowIncludeScoring { get; set; }
        public bool RequireIncludeScoring { get; set; }
        public bool ShowIncludeConditionCalculation { get; set; }
        public bool IncludeConditionCalculation { get; set; }
    }
}
