#pragma warning disable 1591

namespace Brirolin.Droid
{
	
	
	public partial class Resource
	{
		
		public partial class String
		{
			
			public const int abc_action_bar_home_description = 2131820545;
			
			public const int abc_action_bar_up_description = 2131820546;
			
			public const int abc_action_menu_overflow_description = 2131820547;
			
			public const int abc_action_mode_done = 2131820548;
			
			public const int abc_activity_chooser_view_see_all = 2131820549;
			
			public const int abc_activitychooserview_choose_application = 2131820550;
			
			public const int abc_capital_off = 2131820551;
			
			public const int abc_capital_on = 2131820552;
			
			public const int abc_font_family_body_1_material = 2131820553;
			
			public const int abc_font_family_body_2_material = 2131820554;
			
			public const int abc_font_family_button_material = 2131820555;
			
			public const int abc_font_family_caption_material = 2131820556;
			
			public const int abc_font_family_display_1_material = 2131820557;
			
			public const int abc_font_family_display_2_material = 2131820558;
			
			public const int abc_font_family_display_3_material = 2131820559;
			
			public const int abc_font_family_display_4_material = 2131820560;
			
			public const int abc_font_family_headline_material = 2131820561;
			
			public const int abc_font_family_menu_material = 2131820562;
			
			public const int abc_font_family_subhead_material = 2131820563;
			
			public const int abc_font_family_title_material = 2131820564;
			
			public const int abc_menu_alt_shortcut_label = 2131820565;
			
			public const int abc_menu_ctrl_shortcut_label = 2131820566;
			
			public const int abc_menu_delete_shortcut_label = 2131820567;
			
			public const int abc_menu_enter_shortcut_label = 2131820568;
			
			public const int abc_menu_function_shortcut_label = 2131820569;
			
			public const int abc_menu_meta_shortcut_label = 2131820570;
			
			public const int abc_menu_shift_shortcut_label = 2131820571;
			
			public const int abc_menu_space_shortcut_label = 2131820572;
			
			public const int abc_menu_sym_shortcut_label = 2131820573;
			
			public const int abc_prepend_shortcut_label = 2131820574;
			
			public const int abc_search_hint = 2131820575;
			
			public const int abc_searchview_description_clear = 2131820576;
			
			public const int abc_searchview_description_query = 2131820577;
			
			public const int abc_searchview_description_search = 2131820578;
			
			public const int abc_searchview_description_submit = 2131820579;
			
			public const int abc_searchview_description_voice = 2131820580;
			
			public const int abc_shareactionprovider_share_with = 2131820581;
			
			public const int abc_shareactionprovider_share_with_application = 2131820582;
			
			public const int abc_toolbar_collapse_description = 2131820583;
			
			public const int appbar_scrolling_view_behavior = 2131820584;
			
			public const int ApplicationName = 2131820544;
			
			public const int asset_statements = 2131820585;
			
			public const int bottom_sheet_behavior = 2131820586;
			
			public const int box_connection_format = 2131820587;
			
			public const int box_connection_lost = 2131820588;
			
			public const int calendar_text_cancel = 2131820589;
			
			public const int calendar_text_go = 2131820590;
			
			public const int calendar_text_title = 2131820591;
			
			public const int character_counter_content_description = 2131820592;
			
			public const int character_counter_pattern = 2131820593;
			
			public const int common_google_play_services_enable_button = 2131820594;
			
			public const int common_google_play_services_enable_text = 2131820595;
			
			public const int common_google_play_services_enable_title = 2131820596;
			
			public const int common_google_play_services_install_button = 2131820597;
			
			public const int common_google_play_services_install_text = 2131820598;
			
			public const int common_google_play_services_install_title = 2131820599;
			
			public const int common_google_play_services_notification_ticker = 2131820600;
			
			public const int common_google_play_services_unknown_issue = 2131820601;
			
			public const int common_google_play_services_unsupported_text = 2131820602;
			
			public const int common_google_play_services_update_button = 2131820603;
			
			public const int common_google_play_services_update_text = 2131820604;
			
			public const int common_google_play_services_update_title = 2131820605;
			
			public const int common_google_play_services_updating_text = 2131820606;
			
			public const int common_google_play_services_wear_update_text = 2131820607;
			
			public const int common_open_on_phone = 2131820608;
			
			public const int common_signin_button_text = 2131820609;
			
			public const int common_signin_button_text_long = 2131820610;
			
			public const int date_picker_today_title = 2131820611;
			
			public const int date_picker_tomorrow_title = 2131820612;
			
			public const int date_picker_yesterday_title = 2131820613;
			
			public const int default_web_client_id = 2131820614;
			
			public const int delete_feature_text = 2131820615;
			
			public const int discover_remote_control_subtitle = 2131820616;
			
			public const int discover_remote_control_title = 2131820617;
			
			public const int discover_remote_no_wifi = 2131820618;
			
			public const int discover_remote_searching = 2131820619;
			
			public const int discover_remote_select_box = 2131820620;
			
			public const int fab_transformation_scrim_behavior = 2131820621;
			
			public const int fab_transformation_sheet_behavior = 2131820622;
			
			public const int firebase_database_url = 2131820623;
			
			public const int cynotix = 2131820624;
			
			public const int cynotix_paring_server_fail = 2131820625;
			
			public const int cynotix_paring_server_fail_title = 2131820626;
			
			public const int ga_trackingId = 2131820627;
			
			public const int gcm_defaultSenderId = 2131820628;
			
			public const int google_api_key = 2131820629;
			
			public const int google_app_id = 2131820630;
			
			public const int google_crash_reporting_api_key = 2131820631;
			
			public const int google_storage_bucket = 2131820632;
			
			public const int guide_earlier = 2131820633;
			
			public const int guide_earlier_today = 2131820634;
			
			public const int guide_genre_all = 2131820635;
			
			public const int guide_genre_unavailable_msg = 2131820636;
			
			public const int guide_genre_unavailable_title = 2131820637;
			
			public const int guide_grid = 2131820638;
			
			public const int guide_grid_now = 2131820639;
			
			public const int guide_grid_toggle_time_disable = 2131820640;
			
			public const int guide_grid_toggle_time_enable = 2131820641;
			
			public const int guide_grid_tonight = 2131820642;
			
			public const int guide_later = 2131820643;
			
			public const int guide_later_today = 2131820644;
			
			public const int guide_later_tomorrow = 2131820645;
			
			public const int guide_listings_unavailable = 2131820646;
			
			public const int guide_menu_calendar = 2131820647;
			
			public const int guide_menu_genres = 2131820648;
			
			public const int guide_menu_genres_title = 2131820649;
			
			public const int guide_next = 2131820650;
			
			public const int guide_no_listing = 2131820651;
			
			public const int guide_now = 2131820652;
			
			public const int guide_now_next = 2131820653;
			
			public const int guide_title = 2131820654;
			
			public const int guide_yesterday = 2131820655;
			
			public const int hide_bottom_view_on_scroll_behavior = 2131820656;
			
			public const int ios_on_demand_install_on_device = 2131820657;
			
			public const int ios_on_demand_install_on_phone = 2131820658;
			
			public const int ios_on_demand_install_on_tablet = 2131820659;
			
			public const int ios_on_demand_launch_on_phone = 2131820660;
			
			public const int ios_on_demand_launch_on_tablet = 2131820661;
			
			public const int ios_registration_day_button_title = 2131820662;
			
			public const int ios_registration_month_button_title = 2131820663;
			
			public const int ios_registration_year_button_title = 2131820664;
			
			public const int ios_reminder_dismiss = 2131820665;
			
			public const int ios_reminder_notification_title = 2131820666;
			
			public const int ios_reminder_open = 2131820667;
			
			public const int ios_reminder_starting_15_minutes = 2131820668;
			
			public const int ios_reminder_starting_5_minutes = 2131820669;
			
			public const int ios_remote_record_episode_or_series_message = 2131820670;
			
			public const int ios_remote_record_episode_or_series_title = 2131820671;
			
			public const int ios_search_episodes_episode = 2131820672;
			
			public const int ios_search_episodes_series = 2131820673;
			
			public const int ios_search_other_episodes_today = 2131820674;
			
			public const int ios_search_other_episodes_tomorrow = 2131820675;
			
			public const int ios_search_query_hint = 2131820676;
			
			public const int ios_settings_contact_highlight_text = 2131820677;
			
			public const int ios_settings_contact_message = 2131820678;
			
			public const int ios_settings_help_message = 2131820679;
			
			public const int ios_settings_user_status_logged_in = 2131820680;
			
			public const int ios_settings_user_status_logged_out = 2131820681;
			
			public const int ios_zoom_hours_minutes_remaining = 2131820682;
			
			public const int ios_zoom_minutes_remaining = 2131820683;
			
			public const int ios_zoom_one_hour_minutes_remaining = 2131820684;
			
			public const int ios_zoom_one_minute_remaining = 2131820685;
			
			public const int loading_message_authenticating = 2131820686;
			
			public const int loading_message_grid_guide = 2131820687;
			
			public const int loading_message_pairing = 2131820688;
			
			public const int loading_message_registering = 2131820689;
			
			public const int login_email = 2131820690;
			
			public const int login_email_blank = 2131820691;
			
			public const int login_failed = 2131820692;
			
			public const int login_forgot_password = 2131820693;
			
			public const int login_password = 2131820694;
			
			public const int login_password_blank = 2131820695;
			
			public const int login_register = 2131820696;
			
			public const int login_subtitle = 2131820697;
			
			public const int login_title = 2131820698;
			
			public const int login_try_again = 2131820699;
			
			public const int menu_cancel = 2131820700;
			
			public const int menu_continue = 2131820701;
			
			public const int menu_error = 2131820702;
			
			public const int menu_filter = 2131820703;
			
			public const int menu_remote_control = 2131820704;
			
			public const int menu_search = 2131820705;
			
			public const int menu_settings = 2131820706;
			
			public const int mtrl_chip_close_icon_content_description = 2131820707;
			
			public const int no = 2131820708;
			
			public const int offline_banner_offline_message = 2131820709;
			
			public const int offline_banner_online_message = 2131820710;
			
			public const int ok = 2131820711;
			
			public const int on_demand_coach_device_msg = 2131820712;
			
			public const int on_demand_coach_tv_msg = 2131820713;
			
			public const int on_demand_install = 2131820714;
			
			public const int on_demand_launch = 2131820715;
			
			public const int on_demand_launch_tv = 2131820716;
			
			public const int on_demand_title = 2131820717;
			
			public const int pair_begin = 2131820718;
			
			public const int pair_header = 2131820719;
			
			public const int pair_pairing_code = 2131820720;
			
			public const int pair_pairing_code_invalid_message = 2131820721;
			
			public const int pair_pairing_failed_message = 2131820722;
			
			public const int pair_pairing_failed_title = 2131820723;
			
			public const int pair_pairing_successful_message = 2131820724;
			
			public const int pair_pairing_successful_title = 2131820725;
			
			public const int pair_subtitle = 2131820726;
			
			public const int pair_title = 2131820727;
			
			public const int password_toggle_content_description = 2131820728;
			
			public const int path_password_eye = 2131820729;
			
			public const int path_password_eye_mask_strike_through = 2131820730;
			
			public const int path_password_eye_mask_visible = 2131820731;
			
			public const int path_password_strike_through = 2131820732;
			
			public const int please_choose = 2131820733;
			
			public const int postcode_confirm_message = 2131820734;
			
			public const int postcode_default = 2131820735;
			
			public const int postcode_entry_hint = 2131820736;
			
			public const int postcode_error_message = 2131820737;
			
			public const int postcode_find = 2131820738;
			
			public const int postcode_header = 2131820739;
			
			public const int postcode_message = 2131820740;
			
			public const int postcode_skip = 2131820741;
			
			public const int quick_view_feature_text = 2131820742;
			
			public const int rate_app_email = 2131820743;
			
			public const int rate_app_later = 2131820744;
			
			public const int rate_app_msg_happy = 2131820745;
			
			public const int rate_app_msg_initial = 2131820746;
			
			public const int rate_app_msg_sad = 2131820747;
			
			public const int rate_app_no = 2131820748;
			
			public const int rate_app_ok = 2131820749;
			
			public const int rate_app_subject = 2131820750;
			
			public const int registration_address_hint = 2131820751;
			
			public const int registration_confirm_password_hint = 2131820752;
			
			public const int registration_confirm_text = 2131820753;
			
			public const int registration_confirm_text_email = 2131820754;
			
			public const int registration_confirm_title = 2131820755;
			
			public const int registration_confirmation_question1 = 2131820756;
			
			public const int registration_confirmation_question2 = 2131820757;
			
			public const int registration_confirmation_question3 = 2131820758;
			
			public const int registration_confirmation_question4 = 2131820759;
			
			public const int registration_county_hint = 2131820760;
			
			public const int registration_dob_question = 2131820761;
			
			public const int registration_email_hint = 2131820762;
			
			public const int registration_error_email_incorrect = 2131820763;
			
			public const int registration_error_mandatory_fields_message = 2131820764;
			
			public const int registration_error_password_length = 2131820765;
			
			public const int registration_error_password_match = 2131820766;
			
			public const int registration_error_postcode = 2131820767;
			
			public const int registration_error_select_value = 2131820768;
			
			public const int registration_error_terms_privacy_messages = 2131820769;
			
			public const int registration_failed = 2131820770;
			
			public const int registration_forename_hint = 2131820771;
			
			public const int registration_cynotix_customer_question = 2131820772;
			
			public const int registration_header = 2131820773;
			
			public const int registration_hear_more_question = 2131820774;
			
			public const int registration_password_hint_ios = 2131820775;
			
			public const int registration_password_tip = 2131820776;
			
			public const int registration_phone_hint = 2131820777;
			
			public const int registration_postcode_hint = 2131820778;
			
			public const int registration_product_question = 2131820779;
			
			public const int registration_product_title = 2131820780;
			
			public const int registration_subheader = 2131820781;
			
			public const int registration_submit = 2131820782;
			
			public const int registration_success = 2131820783;
			
			public const int registration_surname_hint = 2131820784;
			
			public const int registration_title = 2131820785;
			
			public const int reminder_cancel_series = 2131820786;
			
			public const int reminder_cancel_series_message = 2131820787;
			
			public const int reminder_cancel_series_title = 2131820788;
			
			public const int reminder_cancel_single = 2131820789;
			
			public const int reminder_first_use_message = 2131820790;
			
			public const int reminder_first_use_title = 2131820791;
			
			public const int reminder_open = 2131820792;
			
			public const int reminder_series_message = 2131820793;
			
			public const int reminder_series_set = 2131820794;
			
			public const int reminder_series_title = 2131820795;
			
			public const int reminder_single_set = 2131820796;
			
			public const int reminder_snooze = 2131820797;
			
			public const int reminder_title = 2131820798;
			
			public const int remote_control_dpad_back = 2131820799;
			
			public const int remote_control_dpad_center_ok = 2131820800;
			
			public const int remote_control_dpad_chan_down = 2131820801;
			
			public const int remote_control_dpad_chan_up = 2131820802;
			
			public const int remote_control_dpad_exit = 2131820803;
			
			public const int remote_control_dpad_home = 2131820804;
			
			public const int remote_control_dpad_vul_down = 2131820805;
			
			public const int remote_control_dpad_vul_up = 2131820806;
			
			public const int remote_control_numpad_0 = 2131820807;
			
			public const int remote_control_numpad_1 = 2131820808;
			
			public const int remote_control_numpad_2 = 2131820809;
			
			public const int remote_control_numpad_3 = 2131820810;
			
			public const int remote_control_numpad_4 = 2131820811;
			
			public const int remote_control_numpad_5 = 2131820812;
			
			public const int remote_control_numpad_6 = 2131820813;
			
			public const int remote_control_numpad_7 = 2131820814;
			
			public const int remote_control_numpad_8 = 2131820815;
			
			public const int remote_control_numpad_9 = 2131820816;
			
			public const int remote_control_tab_controls = 2131820817;
			
			public const int remote_control_tab_numbers = 2131820818;
			
			public const int remote_control_title = 2131820819;
			
			public const int remote_record_alert_button_text = 2131820820;
			
			public const int remote_record_alert_inform_text_failure = 2131820821;
			
			public const int remote_record_alert_inform_text_success = 2131820822;
			
			public const int remote_record_alert_switch_series_no = 2131820823;
			
			public const int remote_record_alert_switch_series_yes = 2131820824;
			
			public const int remote_record_alert_switch_text = 2131820825;
			
			public const int remote_record_alert_title_failure = 2131820826;
			
			public const int remote_record_alert_title_success = 2131820827;
			
			public const int remote_record_clash_cancel_recording_format = 2131820828;
			
			public const int remote_record_clash_message_cancel = 2131820829;
			
			public const int remote_record_clash_message_next = 2131820830;
			
			public const int remote_record_clash_next_showing = 2131820831;
			
			public const int remote_record_clash_title = 2131820832;
			
			public const int remote_record_record_cancel = 2131820833;
			
			public const int remote_record_record_hd = 2131820834;
			
			public const int remote_record_record_sd = 2131820835;
			
			public const int remote_record_record_title = 2131820836;
			
			public const int saved_item_filter_hd = 2131820837;
			
			public const int saved_item_filter_none = 2131820838;
			
			public const int saved_item_filter_recordings = 2131820839;
			
			public const int saved_item_filter_series = 2131820840;
			
			public const int saved_item_filter_unwatched = 2131820841;
			
			public const int saved_item_sort_az = 2131820842;
			
			public const int saved_item_sort_newest = 2131820843;
			
			public const int saved_item_sort_oldest = 2131820844;
			
			public const int saved_item_sort_planned = 2131820845;
			
			public const int saved_items_cancel_message = 2131820846;
			
			public const int saved_items_cancel_recording = 2131820847;
			
			public const int saved_items_cancel_recording_message = 2131820848;
			
			public const int saved_items_delete_episode = 2131820849;
			
			public const int saved_items_delete_message = 2131820850;
			
			public const int saved_items_delete_no = 2131820851;
			
			public const int saved_items_delete_recording = 2131820852;
			
			public const int saved_items_delete_series = 2131820853;
			
			public const int saved_items_delete_series_message = 2131820854;
			
			public const int saved_items_delete_yes = 2131820855;
			
			public const int saved_items_episode = 2131820856;
			
			public const int saved_items_episode_count = 2131820857;
			
			public const int saved_items_episodes = 2131820858;
			
			public const int saved_items_load_fail = 2131820859;
			
			public const int saved_items_next_planned_recording = 2131820860;
			
			public const int saved_items_no_planned_recordings = 2131820861;
			
			public const int saved_items_no_saved_recordings = 2131820862;
			
			public const int saved_items_order_by = 2131820863;
			
			public const int saved_items_planned = 2131820864;
			
			public const int saved_items_recorded = 2131820865;
			
			public const int saved_items_series = 2131820866;
			
			public const int saved_items_series_episode = 2131820867;
			
			public const int saved_items_title = 2131820868;
			
			public const int saved_items_yesterday = 2131820869;
			
			public const int search_earlier_today = 2131820870;
			
			public const int search_empty = 2131820871;
			
			public const int search_empty_ondemand = 2131820872;
			
			public const int search_empty_ontv = 2131820873;
			
			public const int search_future = 2131820874;
			
			public const int search_history_clear = 2131820875;
			
			public const int search_history_label = 2131820876;
			
			public const int search_menu_title = 2131820877;
			
			public const int search_on_demand = 2131820878;
			
			public const int search_on_tv = 2131820879;
			
			public const int search_query_hint = 2131820880;
			
			public const int search_title = 2131820881;
			
			public const int search_today = 2131820882;
			
			public const int search_yesterday = 2131820883;
			
			public const int see_more = 2131820884;
			
			public const int settings_add_id = 2131820885;
			
			public const int settings_add_paired = 2131820886;
			
			public const int settings_adult_channels = 2131820887;
			
			public const int settings_cta_text = 2131820888;
			
			public const int settings_faq = 2131820889;
			
			public const int settings_grid = 2131820890;
			
			public const int settings_header_alerts = 2131820891;
			
			public const int settings_header_channels = 2131820892;
			
			public const int settings_header_cynotixid = 2131820893;
			
			public const int settings_header_help = 2131820894;
			
			public const int settings_header_paired_devices = 2131820895;
			
			public const int settings_header_rc = 2131820896;
			
			public const int settings_header_version = 2131820897;
			
			public const int settings_log_in = 2131820898;
			
			public const int settings_log_out = 2131820899;
			
			public const int settings_logged_in = 2131820900;
			
			public const int settings_logged_out = 2131820901;
			
			public const int settings_low_data = 2131820902;
			
			public const int settings_pair_default = 2131820903;
			
			public const int settings_pair_default_not_logged_in = 2131820904;
			
			public const int settings_pair_no_box = 2131820905;
			
			public const int settings_preferences = 2131820906;
			
			public const int settings_privacy = 2131820907;
			
			public const int settings_refresh_paired = 2131820908;
			
			public const int settings_region = 2131820909;
			
			public const int settings_region_change_warning = 2131820910;
			
			public const int settings_region_warning = 2131820911;
			
			public const int settings_reminders = 2131820912;
			
			public const int settings_remote_chosen = 2131820913;
			
			public const int settings_remote_scan = 2131820914;
			
			public const int settings_terms = 2131820915;
			
			public const int settings_title = 2131820916;
			
			public const int settings_user_delete = 2131820917;
			
			public const int settings_user_delete_msg = 2131820918;
			
			public const int settings_user_status = 2131820919;
			
			public const int settings_vib = 2131820920;
			
			public const int showcase_menu_categories = 2131820921;
			
			public const int showcase_menu_categories_title = 2131820922;
			
			public const int showcase_on_demand = 2131820923;
			
			public const int showcase_on_now = 2131820924;
			
			public const int showcase_on_tv = 2131820925;
			
			public const int showcase_title = 2131820926;
			
			public const int showcase_watch_on_demand = 2131820927;
			
			public const int splash_login = 2131820928;
			
			public const int splash_register = 2131820929;
			
			public const int splash_skip = 2131820930;
			
			public const int splash_subtitle = 2131820931;
			
			public const int splash_welcome = 2131820932;
			
			public const int status_bar_notification_info_overflow = 2131820933;
			
			public const int transition_home_guide = 2131820934;
			
			public const int transition_home_guide_channels = 2131820935;
			
			public const int transition_home_guide_title = 2131820936;
			
			public const int transition_home_saved = 2131820937;
			
			public const int transition_home_showcase = 2131820938;
			
			public const int transition_home_zoom = 2131820939;
			
			public const int transition_home_zoom_channel = 2131820940;
			
			public const int transition_home_zoom_time = 2131820941;
			
			public const int transition_home_zoom_title = 2131820942;
			
			public const int tv_guide_calendar_header_0 = 2131820943;
			
			public const int tv_guide_calendar_header_1 = 2131820944;
			
			public const int tv_guide_calendar_header_2 = 2131820945;
			
			public const int tv_guide_calendar_header_3 = 2131820946;
			
			public const int tv_guide_calendar_header_4 = 2131820947;
			
			public const int tv_guide_calendar_header_5 = 2131820948;
			
			public const int tv_guide_calendar_header_6 = 2131820949;
			
			public const int tv_guide_calendar_title = 2131820950;
			
			public const int unknown_channel = 2131820951;
			
			public const int whats_new_deeplink_message = 2131820952;
			
			public const int whats_new_deeplink_title = 2131820953;
			
			public const int whats_new_gridguide_message = 2131820954;
			
			public const int whats_new_gridguide_overlay_extra = 2131820955;
			
			public const int whats_new_gridguide_title = 2131820956;
			
			public const int whats_new_logout_message = 2131820957;
			
			public const int whats_new_logout_title = 2131820958;
			
			public const int whats_new_ok = 2131820959;
			
			public const int whats_new_title = 2131820960;
			
			public const int yes = 2131820961;
			
			public const int zoom_coach_device_msg = 2131820962;
			
			public const int zoom_coach_device_title = 2131820963;
			
			public const int zoom_coach_help_msg = 2131820964;
			
			public const int zoom_coach_help_title = 2131820965;
			
			public const int zoom_coach_record_msg = 2131820966;
			
			public const int zoom_coach_record_title = 2131820967;
			
			public const int zoom_coach_reminder_msg = 2131820968;
			
			public const int zoom_coach_reminder_title = 2131820969;
			
			public const int zoom_coach_tv_msg = 2131820970;
			
			public const int zoom_coach_tv_title = 2131820971;
			
			public const int zoom_detail_other_episodes = 2131820972;
			
			public const int zoom_detail_previous_episodes = 2131820973;
			
			public const int zoom_detail_showing_again = 2131820974;
			
			public const int zoom_disabled_text = 2131820975;
			
			public const int zoom_inprogress_hours = 2131820976;
			
			public const int zoom_less_info = 2131820977;
			
			public const int zoom_more_info = 2131820978;
			
			public const int zoom_no_content = 2131820979;
			
			public const int zoom_on_demand_now = 2131820980;
			
			public const int zoom_on_demand_soon = 2131820981;
			
			public const int zoom_other_episodes_today = 2131820982;
			
			public const int zoom_other_episodes_tomorrow = 2131820983;
			
			public const int zoom_record_on_default_box = 2131820984;
			
			public const int zoom_record_prosessing_button = 2131820985;
			
			public const int zoom_record_unavailable = 2131820986;
			
			public const int zoom_series = 2131820987;
			
			public const int zoom_today = 2131820988;
			
			public const int zoom_tomorrow = 2131820989;
			
			public const int zoom_tonight = 2131820990;
			
			public const int zoom_watch_box_mismatch = 2131820991;
			
			public const int zoom_watch_on_demand = 2131820992;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String()
			{
			}
		}
	}
}
#pragma warning restore 1591
