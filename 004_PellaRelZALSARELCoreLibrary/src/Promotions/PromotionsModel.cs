/*
 * Gives the shape of the promotions JSON that PromotionsManager deserialises with Newtonsoft.Json;
 * property names match the JSON keys as written, and every scalar, counts included, is kept as a
 * string.
 */
using System.Collections.Generic;

namespace PellaRel.ZALSAREL.CoreLibrary.Promotions
{
    public class PromotionsModel
    {
        public string timestamp { get; set; }
        public string local_code { get; set; }
        public string total_games { get; set; }
        public List<Games> games { get; set; }
    }

    public class Games
    {
        public string sequence { get; set; }
        public string title_id { get; set; }
        public string title_name { get; set; }
        public string total_languages { get; set; }
        /// <summary>
        /// GetPromotionImagesAsync handles a game only when this is exactly "0".
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// PromotionsManager downloads only the first entry's promo_image, so an empty list makes
        /// that lookup throw.
        /// </summary>
        public List<BannerPromo> banner_promo { get; set; }
    }

    public class BannerPromo
    {
        public string lang_code { get; set; }
        public Banner banner { get; set; }
        public PromoImage promo_image { get; set; }
    }

    public class Banner
    {
        public string header { get; set; }
        public string body { get; set; }
        public CallToAction call_to_action { get; set; }
    }

    public class CallToAction
    {
        public string text { get; set; }
        public string url { get; set; }
    }

    public class PromoImage
    {
        public string size { get; set; }
        public string url { get; set; }
        public string localPath { get; set; }
    }
}
