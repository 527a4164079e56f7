#pragma warning disable 1591

namespace Brirolin.Droid
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		public class Integer
		{
			
			// aapt resource value: 0x7f0b0000
			public const int abc_config_activityDefaultDur = 2131427328;
			
			// aapt resource value: 0x7f0b0001
			public const int abc_config_activityShortDur = 2131427329;
			
			// aapt resource value: 0x7f0b0002
			public const int app_bar_elevation_anim_duration = 2131427330;
			
			// aapt resource value: 0x7f0b0003
			public const int bottom_sheet_slide_duration = 2131427331;
			
			// aapt resource value: 0x7f0b0004
			public const int cancel_button_image_alpha = 2131427332;
			
			// aapt resource value: 0x7f0b0005
			public const int config_tooltipAnimTime = 2131427333;
			
			// aapt resource value: 0x7f0b0006
			public const int design_snackbar_text_max_lines = 2131427334;
			
			// aapt resource value: 0x7f0b0007
			public const int design_tab_indicator_anim_duration_ms = 2131427335;
			
			// aapt resource value: 0x7f0b0008
			public const int google_play_services_version = 2131427336;
			
			// aapt resource value: 0x7f0b0009
			public const int hide_password_duration = 2131427337;
			
			// aapt resource value: 0x7f0b000a
			public const int mtrl_btn_anim_delay_ms = 2131427338;
			
			// aapt resource value: 0x7f0b000b
			public const int mtrl_btn_anim_duration_ms = 2131427339;
			
			// aapt resource value: 0x7f0b000c
			public const int mtrl_chip_anim_duration = 2131427340;
			
			// aapt resource value: 0x7f0b000d
			public const int mtrl_tab_indicator_anim_duration_ms = 2131427341;
			
			// aapt resource value: 0x7f0b000e
			public const int show_password_duration = 2131427342;
			
			// aapt resource value: 0x7f0b000f
			public const int status_bar_notification_info_maxnum = 2131427343;
			
			static Integer()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer()
			{
			}
		}
		
		public class Interpolator
		{
			
			// aapt resource value: 0x7f0c0000
			public const int mtrl_fast_out_linear_in = 2131492864;
			
			// aapt resource value: 0x7f0c0001
			public const int mtrl_fast_out_slow_in = 2131492865;
			
			// aapt resource value: 0x7f0c0002
			public const int mtrl_linear = 2131492866;
			
			// aapt resource value: 0x7f0c0003
			public const int mtrl_linear_out_slow_in = 2131492867;
			
			static Interpolator()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Interpolator()
			{
			}
		}
		
		public partial class Layout
		{
			
			// aapt resource value: 0x7f0d0000
			public const int abc_action_bar_title_item = 2131558400;
			
			// aapt resource value: 0x7f0d0001
			public const int abc_action_bar_up_container = 2131558401;
			
			// aapt resource value: 0x7f0d0002
			public const int abc_action_menu_item_layout = 2131558402;
			
			// aapt resource value: 0x7f0d0003
			public const int abc_action_menu_layout = 2131558403;
			
			// aapt resource value: 0x7f0d0004
			public const int abc_action_mode_bar = 2131558404;
			
			// aapt resource value: 0x7f0d0005
			public const int abc_action_mode_close_item_material = 2131558405;
			
			// aapt resource value: 0x7f0d0006
			public const int abc_activity_chooser_view = 2131558406;
			
			// aapt resource value: 0x7f0d0007
			public const int abc_activity_chooser_view_list_item = 2131558407;
			
			// aapt resource value: 0x7f0d0008
			public const int abc_alert_dialog_button_bar_material = 2131558408;
			
			// aapt resource value: 0x7f0d0009
			public const int abc_alert_dialog_material = 2131558409;
			
			// aapt resource value: 0x7f0d000a
			public const int abc_alert_dialog_title_material = 2131558410;
			
			// aapt resource value: 0x7f0d000b
			public const int abc_cascading_menu_item_layout = 2131558411;
			
			// aapt resource value: 0x7f0d000c
			public const int abc_dialog_title_material = 2131558412;
			
			// aapt resource value: 0x7f0d000d
			public const int abc_expanded_menu_layout = 2131558413;
			
			// aapt resource value: 0x7f0d000e
			public const int abc_list_menu_item_checkbox = 2131558414;
			
			// aapt resource value: 0x7f0d000f
			public const int abc_list_menu_item_icon = 2131558415;
			
			// aapt resource value: 0x7f0d0010
			public const int abc_list_menu_item_layout = 2131558416;
			
			// aapt resource value: 0x7f0d0011
			public const int abc_list_menu_item_radio = 2131558417;
			
			// aapt resource value: 0x7f0d0012
			public const int abc_popup_menu_header_item_layout = 2131558418;
			
			// aapt resource value: 0x7f0d0013
			public const int abc_popup_menu_item_layout = 2131558419;
			
			// aapt resource value: 0x7f0d0014
			public const int abc_screen_content_include = 2131558420;
			
			// aapt resource value: 0x7f0d0015
			public const int abc_screen_simple = 2131558421;
			
			// aapt resource value: 0x7f0d0016
			public const int abc_screen_simple_overlay_action_mode = 2131558422;
			
			// aapt resource value: 0x7f0d0017
			public const int abc_screen_toolbar = 2131558423;
			
			// aapt resource value: 0x7f0d0018
			public const int abc_search_dropdown_item_icons_2line = 2131558424;
			
			// aapt resource value: 0x7f0d0019
			public const int abc_search_view = 2131558425;
			
			// aapt resource value: 0x7f0d001a
			public const int abc_select_dialog_material = 2131558426;
			
			// aapt resource value: 0x7f0d001b
			public const int abc_tooltip = 2131558427;
			
			// aapt resource value: 0x7f0d001c
			public const int actionbar_tab = 2131558428;
			
			// aapt resource value: 0x7f0d001d
			public const int actionbar_toolbar = 2131558429;
			
			// aapt resource value: 0x7f0d001e
			public const int activity_filter = 2131558430;
			
			// aapt resource value: 0x7f0d001f
			public const int activity_home = 2131558431;
			
			// aapt resource value: 0x7f0d0020
			public const int activity_my_tv_episode_list = 2131558432;
			
			// aapt resource value: 0x7f0d0021
			public const int activity_my_tv_series_list = 2131558433;
			
			// aapt resource value: 0x7f0d0022
			public const int activity_new_home = 2131558434;
			
			// aapt resource value: 0x7f0d0023
			public const int activity_no_connection = 2131558435;
			
			// aapt resource value: 0x7f0d0026
			public const int activity_onboarding = 2131558438;
			
			// aapt resource value: 0x7f0d0024
			public const int activity_on_demand = 2131558436;
			
			// aapt resource value: 0x7f0d0025
			public const int activity_on_demand_detail = 2131558437;
			
			// aapt resource value: 0x7f0d0027
			public const int activity_remote = 2131558439;
			
			// aapt resource value: 0x7f0d0028
			public const int activity_remote_control = 2131558440;
			
			// aapt resource value: 0x7f0d0029
			public const int activity_root = 2131558441;
			
			// aapt resource value: 0x7f0d002a
			public const int activity_search = 2131558442;
			
			// aapt resource value: 0x7f0d002b
			public const int activity_search_results_holder = 2131558443;
			
			// aapt resource value: 0x7f0d002c
			public const int activity_settings = 2131558444;
			
			// aapt resource value: 0x7f0d002d
			public const int activity_showcase = 2131558445;
			
			// aapt resource value: 0x7f0d002e
			public const int activity_splash_first_run = 2131558446;
			
			// aapt resource value: 0x7f0d002f
			public const int activity_toolbar_with_fragment = 2131558447;
			
			// aapt resource value: 0x7f0d0030
			public const int activity_tv_guide_grid = 2131558448;
			
			// aapt resource value: 0x7f0d0031
			public const int activity_tv_guide_now_next = 2131558449;
			
			// aapt resource value: 0x7f0d0032
			public const int activity_whats_new = 2131558450;
			
			// aapt resource value: 0x7f0d0033
			public const int activity_zoom = 2131558451;
			
			// aapt resource value: 0x7f0d0034
			public const int browser_actions_context_menu_page = 2131558452;
			
			// aapt resource value: 0x7f0d0035
			public const int browser_actions_context_menu_row = 2131558453;
			
			// aapt resource value: 0x7f0d0036
			public const int button_dialog = 2131558454;
			
			// aapt resource value: 0x7f0d0037
			public const int button_discovery = 2131558455;
			
			// aapt resource value: 0x7f0d0038
			public const int design_bottom_navigation_item = 2131558456;
			
			// aapt resource value: 0x7f0d0039
			public const int design_bottom_sheet_dialog = 2131558457;
			
			// aapt resource value: 0x7f0d003a
			public const int design_layout_snackbar = 2131558458;
			
			// aapt resource value: 0x7f0d003b
			public const int design_layout_snackbar_include = 2131558459;
			
			// aapt resource value: 0x7f0d003c
			public const int design_layout_tab_icon = 2131558460;
			
			// aapt resource value: 0x7f0d003d
			public const int design_layout_tab_text = 2131558461;
			
			// aapt resource value: 0x7f0d003e
			public const int design_menu_item_action_area = 2131558462;
			
			// aapt resource value: 0x7f0d003f
			public const int design_navigation_item = 2131558463;
			
			// aapt resource value: 0x7f0d0040
			public const int design_navigation_item_header = 2131558464;
			
			// aapt resource value: 0x7f0d0041
			public const int design_navigation_item_separator = 2131558465;
			
			// aapt resource value: 0x7f0d0042
			public const int design_navigation_item_subheader = 2131558466;
			
			// aapt resource value: 0x7f0d0043
			public const int design_navigation_menu = 2131558467;
			
			// aapt resource value: 0x7f0d0044
			public const int design_navigation_menu_item = 2131558468;
			
			// aapt resource value: 0x7f0d0045
			public const int design_text_input_password_icon = 2131558469;
			
			// aapt resource value: 0x7f0d0046
			public const int dialog_alert_custom = 2131558470;
			
			// aapt resource value: 0x7f0d0047
			public const int dialog_alert_custom_no_scroll = 2131558471;
			
			// aapt resource value: 0x7f0d0048
			public const int dialog_calendar = 2131558472;
			
			// aapt resource value: 0x7f0d0049
			public const int dialog_grid_guide_zoom = 2131558473;
			
			// aapt resource value: 0x7f0d004a
			public const int dialog_options = 2131558474;
			
			// aapt resource value: 0x7f0d004b
			public const int dialog_picker = 2131558475;
			
			// aapt resource value: 0x7f0d004c
			public const int dialog_rate_app = 2131558476;
			
			// aapt resource value: 0x7f0d004d
			public const int dialog_remote_record = 2131558477;
			
			// aapt resource value: 0x7f0d004e
			public const int dialog_remote_record_alert = 2131558478;
			
			// aapt resource value: 0x7f0d004f
			public const int dialog_remote_record_clash = 2131558479;
			
			// aapt resource value: 0x7f0d0050
			public const int dialog_remote_record_delete = 2131558480;
			
			// aapt resource value: 0x7f0d0051
			public const int dialog_remote_record_hd = 2131558481;
			
			// aapt resource value: 0x7f0d0052
			public const int dialog_saved_item_delete = 2131558482;
			
			// aapt resource value: 0x7f0d0053
			public const int dialog_zoom_more_info = 2131558483;
			
			// aapt resource value: 0x7f0d0054
			public const int fragment_double = 2131558484;
			
			// aapt resource value: 0x7f0d0055
			public const int fragment_filter = 2131558485;
			
			// aapt resource value: 0x7f0d0056
			public const int fragment_home_horizontal_list = 2131558486;
			
			// aapt resource value: 0x7f0d0057
			public const int fragment_home_tv_guide = 2131558487;
			
			// aapt resource value: 0x7f0d0058
			public const int fragment_login = 2131558488;
			
			// aapt resource value: 0x7f0d0059
			public const int fragment_new_home = 2131558489;
			
			// aapt resource value: 0x7f0d005a
			public const int fragment_new_home_horizontal_list = 2131558490;
			
			// aapt resource value: 0x7f0d005c
			public const int fragment_onboarding_start = 2131558492;
			
			// aapt resource value: 0x7f0d005b
			public const int fragment_on_demand_detail = 2131558491;
			
			// aapt resource value: 0x7f0d005d
			public const int fragment_pair_code_confirmation = 2131558493;
			
			// aapt resource value: 0x7f0d005e
			public const int fragment_pair_code_entry = 2131558494;
			
			// aapt resource value: 0x7f0d005f
			public const int fragment_postcode_confirmation = 2131558495;
			
			// aapt resource value: 0x7f0d0060
			public const int fragment_postcode_entry = 2131558496;
			
			// aapt resource value: 0x7f0d0061
			public const int fragment_rc_dpad = 2131558497;
			
			// aapt resource value: 0x7f0d0062
			public const int fragment_rc_dpad_split = 2131558498;
			
			// aapt resource value: 0x7f0d0063
			public const int fragment_rc_numpad = 2131558499;
			
			// aapt resource value: 0x7f0d0064
			public const int fragment_rc_numpad_split = 2131558500;
			
			// aapt resource value: 0x7f0d0065
			public const int fragment_register = 2131558501;
			
			// aapt resource value: 0x7f0d0066
			public const int fragment_register_confirmation = 2131558502;
			
			// aapt resource value: 0x7f0d0067
			public const int fragment_remote_control_discovery = 2131558503;
			
			// aapt resource value: 0x7f0d0068
			public const int fragment_search_results = 2131558504;
			
			// aapt resource value: 0x7f0d0069
			public const int fragment_settings_user = 2131558505;
			
			// aapt resource value: 0x7f0d006a
			public const int fragment_tv_guide_grid_calendar = 2131558506;
			
			// aapt resource value: 0x7f0d006b
			public const int fragment_tvguide_programmes = 2131558507;
			
			// aapt resource value: 0x7f0d006c
			public const int fragment_vertical_grid = 2131558508;
			
			// aapt resource value: 0x7f0d006d
			public const int fragment_zoom = 2131558509;
			
			// aapt resource value: 0x7f0d006e
			public const int include_offline_bar = 2131558510;
			
			// aapt resource value: 0x7f0d006f
			public const int include_online_bar = 2131558511;
			
			// aapt resource value: 0x7f0d0070
			public const int include_tv_guide_grid_callout = 2131558512;
			
			// aapt resource value: 0x7f0d0071
			public const int list_header = 2131558513;
			
			// aapt resource value: 0x7f0d0072
			public const int list_item_calendar = 2131558514;
			
			// aapt resource value: 0x7f0d0073
			public const int list_item_channel = 2131558515;
			
			// aapt resource value: 0x7f0d0074
			public const int list_item_filter_item = 2131558516;
			
			// aapt resource value: 0x7f0d0075
			public const int list_item_filter_section = 2131558517;
			
			// aapt resource value: 0x7f0d0076
			public const int list_item_grid_channel = 2131558518;
			
			// aapt resource value: 0x7f0d0077
			public const int list_item_grid_current_time = 2131558519;
			
			// aapt resource value: 0x7f0d0078
			public const int list_item_grid_day = 2131558520;
			
			// aapt resource value: 0x7f0d0079
			public const int list_item_grid_event = 2131558521;
			
			// aapt resource value: 0x7f0d007a
			public const int list_item_grid_intersect = 2131558522;
			
			// aapt resource value: 0x7f0d007b
			public const int list_item_grid_placeholder = 2131558523;
			
			// aapt resource value: 0x7f0d007c
			public const int list_item_grid_time = 2131558524;
			
			// aapt resource value: 0x7f0d007d
			public const int list_item_home_on_demand = 2131558525;
			
			// aapt resource value: 0x7f0d007e
			public const int list_item_home_thumbnail_channel = 2131558526;
			
			// aapt resource value: 0x7f0d007f
			public const int list_item_home_tv_guide = 2131558527;
			
			// aapt resource value: 0x7f0d0080
			public const int list_item_later = 2131558528;
			
			// aapt resource value: 0x7f0d0081
			public const int list_item_my_tv_episode = 2131558529;
			
			// aapt resource value: 0x7f0d0082
			public const int list_item_my_tv_episode_item_header = 2131558530;
			
			// aapt resource value: 0x7f0d0083
			public const int list_item_my_tv_episode_table_header = 2131558531;
			
			// aapt resource value: 0x7f0d0084
			public const int list_item_my_tv_series = 2131558532;
			
			// aapt resource value: 0x7f0d0085
			public const int list_item_new_home_on_demand = 2131558533;
			
			// aapt resource value: 0x7f0d0086
			public const int list_item_new_home_thumbnail_channel = 2131558534;
			
			// aapt resource value: 0x7f0d0087
			public const int list_item_now_next = 2131558535;
			
			// aapt resource value: 0x7f0d0088
			public const int list_item_on_demand = 2131558536;
			
			// aapt resource value: 0x7f0d0089
			public const int list_item_other_episodes = 2131558537;
			
			// aapt resource value: 0x7f0d008a
			public const int list_item_record_fail = 2131558538;
			
			// aapt resource value: 0x7f0d008b
			public const int list_item_search = 2131558539;
			
			// aapt resource value: 0x7f0d008c
			public const int list_item_settings_pairing = 2131558540;
			
			// aapt resource value: 0x7f0d008d
			public const int list_item_settings_user = 2131558541;
			
			// aapt resource value: 0x7f0d008e
			public const int list_item_showcase = 2131558542;
			
			// aapt resource value: 0x7f0d008f
			public const int list_item_whats_new = 2131558543;
			
			// aapt resource value: 0x7f0d0090
			public const int mtrl_layout_snackbar = 2131558544;
			
			// aapt resource value: 0x7f0d0091
			public const int mtrl_layout_snackbar_include = 2131558545;
			
			// aapt resource value: 0x7f0d0092
			public const int notification_action = 2131558546;
			
			// aapt resource value: 0x7f0d0093
			public const int notification_action_tombstone = 2131558547;
			
			// aapt resource value: 0x7f0d0094
			public const int notification_media_action = 2131558548;
			
			// aapt resource value: 0x7f0d0095
			public const int notification_media_cancel_action = 2131558549;
			
			// aapt resource value: 0x7f0d0096
			public const int notification_template_big_media = 2131558550;
			
			// aapt resource value: 0x7f0d0097
			public const int notification_template_big_media_custom = 2131558551;
			
			// aapt resource value: 0x7f0d0098
			public const int notification_template_big_media_narrow = 2131558552;
			
			// aapt resource value: 0x7f0d0099
			public const int notification_template_big_media_narrow_custom = 2131558553;
			
			// aapt resource value: 0x7f0d009a
			public const int notification_template_custom_big = 2131558554;
			
			// aapt resource value: 0x7f0d009b
			public const int notification_template_icon_group = 2131558555;
			
			// aapt resource value: 0x7f0d009c
			public const int notification_template_lines_media = 2131558556;
			
			// aapt resource value: 0x7f0d009d
			public const int notification_template_media = 2131558557;
			
			// aapt resource value: 0x7f0d009e
			public const int notification_template_media_custom = 2131558558;
			
			// aapt resource value: 0x7f0d009f
			public const int notification_template_part_chronometer = 2131558559;
			
			// aapt resource value: 0x7f0d00a0
			public const int notification_template_part_time = 2131558560;
			
			// aapt resource value: 0x7f0d00a1
			public const int refresh_action_view = 2131558561;
			
			// aapt resource value: 0x7f0d00a2
			public const int select_dialog_item_material = 2131558562;
			
			// aapt resource value: 0x7f0d00a3
			public const int select_dialog_multichoice_material = 2131558563;
			
			// aapt resource value: 0x7f0d00a4
			public const int select_dialog_singlechoice_material = 2131558564;
			
			// aapt resource value: 0x7f0d00a5
			public const int support_simple_spinner_dropdown_item = 2131558565;
			
			// aapt resource value: 0x7f0d00a6
			public const int toolbar = 2131558566;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
		}
		
		public class Menu
		{
			
			// aapt resource value: 0x7f0e0000
			public const int activity_base_old = 2131623936;
			
			// aapt resource value: 0x7f0e0001
			public const int bottom_navigation_main = 2131623937;
			
			// aapt resource value: 0x7f0e0002
			public const int toolbar_menu = 2131623938;
			
			static Menu()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu()
			{
			}
		}
		
		public partial class Mipmap
		{
			
			// aapt resource value: 0x7f0f0000
			public const int ic_notification = 2131689472;
			
			// aapt resource value: 0x7f0f0001
			public const int launch_icon = 2131689473;
			
			static Mipmap()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Mipmap()
			{
			}
		}
		
		public partial class Plurals
		{
			
			// aapt resource value: 0x7f100000
			public const int remote_record_clash_message_format = 2131755008;
			
			// aapt resource value: 0x7f100001
			public const int zoom_inprogress = 2131755009;
			
			static Plurals()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Plurals()
			{
			}
		}
	}
}
#pragma warning restore 1591
