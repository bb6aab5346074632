/*
 * Turns an icon name from a view model into an Android drawable resource id through one
 * case-insensitive lookup table. The binding calls Convert, which delegates to the static
 * EncodeIcon, so other code can resolve names without a binding. Several names share a drawable,
 * and any name not in the table resolves to the poker icon, so an unknown or mistyped name shows
 * that icon instead of failing.
 */
using Android.Icu.Lang;
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace BrariFen.Mobile.Client.Droid.Views.Helpers
{
    public class ImagePathConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be non-null, since ToString is called on it directly; any object
            // works, as only its string form is matched.
            return EncodeIcon(value.ToString());
        }

        /// <summary>
        /// Returns an int id from the generated Resource.Drawable class, not a file path.
        /// </summary>
        public static int EncodeIcon(string iconName)
        {
            // Lowercasing with the invariant culture makes matching independent of case and device
            // locale, so "Menu_Casino_Icon" and "menu_casino_icon" both reach the icon_casino
            // case. A null name throws here.
            switch (iconName.ToLowerInvariant())
            {
                case "casino":
                    return Resource.Drawable.icon_casino;
                case "deposit":
                    return Resource.Drawable.icon_deposit;
                case "ebingo":
                    return Resource.Drawable.icon_ebingo;
                case "ezreby":
                    return Resource.Drawable.icon_ezreby;
                case "information":
                    return Resource.Drawable.icon_information;
                case "lottery":
                    return Resource.Drawable.icon_lottery;
                case "sport":
                    return Resource.Drawable.icon_sport;
                // The short names shield, message and player share drawables with their header_
                // variants below, and message also with feeds_message_icon.
                case "shield":
                    return Resource.Drawable.shield_icon;
                case "message":
                    return Resource.Drawable.message_icon;
                case "player":
                    return Resource.Drawable.player_icon;
                case "poker":
                    return Resource.Drawable.icon_poker;
                case "sport_live_icon":
                    return Resource.Drawable.sport_live_icon;
                // menu_sport_icon resolves to the same sport_live_icon drawable as the case above,
                // not to icon_sport.
                case "menu_sport_icon":
                    return Resource.Drawable.sport_live_icon;
                case "menu_live_icon":
                    return Resource.Drawable.icon_live;
                // Menu entries reuse the plain-name drawables where they exist: menu_casino_icon,
                // menu_lottery_icon and menu_poker_icon match casino, lottery and poker, and
                // menu_scratch_icon matches ezreby.
                case "menu_casino_icon":
                    return Resource.Drawable.icon_casino;
                case "menu_lottery_icon":
                    return Resource.Drawable.icon_lottery;
                case "menu_scratch_icon":
                    return Resource.Drawable.icon_ezreby;
                case "menu_blog_icon":
                    return Resource.Drawable.icon_blog;
                case "menu_promo_icon":
                    return Resource.Drawable.icon_promo;
                case "menu_info_icon":
                    return Resource.Drawable.icon_info;
                case "menu_wallet_icon":
                    return Resource.Drawable.icon_wallet;
                case "menu_myaccount_icon":
                    return Resource.Drawable.menu_myaccount_icon;
                case "menu_mybonuses_icon":
                    return Resource.Drawable.icon_bonuses;
                case "menu_settings_icon":
                    return Resource.Drawable.icon_settings;
                case "menu_logout_icon":
                    return Resource.Drawable.icon_logout;
                case "menu_techsupport_icon":
                    return Resource.Drawable.icon_techsupport;
                case "menu_phone_icon":
                    return Resource.Drawable.icon_phone;
                case "menu_casinovenues_icon":
                    return Resource.Drawable.icon_casinovenues;
                case "menu_news_icon":
                    return Resource.Drawable.icon_newspaper;
                case "menu_benefit_icon":
                    return Resource.Drawable.icon_benefit;
                case "menu_affiliate_icon":
                    return Resource.Drawable.icon_affiliate;
                case "menu_stakes_icon":
                    return Resource.Drawable.icon_stakes;
                case "menu_challenge_icon":
                    return Resource.Drawable.icon_challenge;
                case "menu_accounts_icon":
                    return Resource.Drawable.icon_accounts;
                case "header_shield_icon":
                    return Resource.Drawable.shield_icon;
                case "header_message_icon":
                    return Resource.Drawable.message_icon;
                case "header_player_icon":
                    return Resource.Drawable.player_icon;
                case "header_register_icon":
                    return Resource.Drawable.icon_user_register;
                // Of the feed names, only win and alert get drawables that no other case uses.
                case "feeds_win_icon":
                    return Resource.Drawable.icon_win;
                case "feeds_message_icon":
                    return Resource.Drawable.message_icon;
                case "feeds_alert_icon":
                    return Resource.Drawable.icon_alert;
                case "menu_poker_icon":
                    return Resource.Drawable.icon_poker;
                case "menu_gamerules_icon":
                    return Resource.Drawable.icon_gamerules;
                case "menu_diagnostic_icon":
                    return Resource.Drawable.icon_diagnostic;
                case "menu_support_icon":
                    return Resource.Drawable.icon_support;
                case "menu_personaldata_icon":
                    return Resource.Drawable.icon_personaldata;
                case "menu_topwin_icon":
                    return Resource.Drawable.icon_topwin;
                case "menu_tournaments_icon":
                    return Resource.Drawable.icon_tournaments;
                case "menu_questions_icon":
                    return Resource.Drawable.icon_questions;
                // Fallback for any unlisted name, including an empty string: it returns the poker
                // drawable, the same id as "poker" and "menu_poker_icon".
                default:
                    return Resource.Drawable.icon_poker;
            }
        }

        /// <summary>
        /// Returns the value as received; no id-to-name mapping is done.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
