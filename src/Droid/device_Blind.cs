/*
 * Payload naming a blind and the percent to set, serialized to JSON.
 */
namespace Dorsaria.Droid
{
    public class device_Blind
    {
        public string Name { get; set; }
        public string Percent { get; set; }
    }
}
