/*
 * Holds the image source string for one carousel entry.
 */
namespace BelbeVo.Models
{
    public class CarouselItem
    {
        public string ImageSrc { get; set; }
    }
}
