// Stand-in for the Google Mobile Ads plugin: the banner size and position values AdmobService uses.
namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();

        private AdSize()
        {
        }
    }

    public enum AdPosition
    {
        Bottom
    }
}
