// The ids of the resources in Resources/, as the Android build (aapt) numbers them and a Xamarin project commits them.
namespace Ellalor.Ssp.Android
{
    public partial class Resource
    {
        public partial class Id
        {
            public const int sg_ssp_button_restart = 2131230720;
            public const int sg_ssp_button_restart1 = 2131230721;
            public const int sg_ssp_error_pane = 2131230722;
            public const int sg_ssp_error_text = 2131230723;
            public const int sg_ssp_progress_pane = 2131230724;
            public const int sg_ssp_web_view_main = 2131230725;
        }

        public partial class Layout
        {
            public const int sg_ssp_activity_main = 2131427328;
        }

        public partial class Mipmap
        {
            public const int ic_launcher = 2131558400;
        }

        public partial class String
        {
            public const int sg_ssp_app_name = 2131755008;
            public const int sg_ssp_message_failed_to_connect = 2131755009;
            public const int sg_ssp_message_other_urls = 2131755010;
            public const int sg_ssp_url_home = 2131755011;
            public const int sg_ssp_url_inapp_home_page = 2131755012;
        }

        public partial class Style
        {
            public const int Theme_App_Starting = 2131820544;
        }
    }
}
