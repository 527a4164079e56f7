#pragma warning disable 1591

// Constants the app code uses that the four generated pieces lack; values are new and unique,
// except the ids that ThemingUtilities, MySimpleImageLoadingListener and HomeMyTvFragment named
// by number, whose values are kept here.
namespace Brirolin.Droid
{
    public partial class Resource
    {
        public class Animation
        {
            static Animation()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Animation()
            {
            }

            public const int enter_left = 2130771968;
            public const int enter_right = 2130771969;
            public const int exit_left = 2130771970;
            public const int exit_right = 2130771971;
            public const int slide_in_left = 2130771972;
            public const int slide_in_right = 2130771973;
            public const int slide_out_left = 2130771974;
            public const int slide_out_right = 2130771975;
        }

        public class Array
        {
            static Array()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Array()
            {
            }

            public const int counties_array = 2130903040;
            public const int products_array = 2130903041;
        }

        public class Attribute
        {
            static Attribute()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Attribute()
            {
            }

            public const int colorPrimary = 2130969144;
        }

        public class Boolean
        {
            static Boolean()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Boolean()
            {
            }

            public const int FixedTvGuide = 2131034112;
            public const int IsTablet = 2131034113;
            public const int TvGuideSplitScreen = 2131034114;
        }

        public class Color
        {
            static Color()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Color()
            {
            }

            public const int accent = 2131099648;
            public const int backgroundBlack = 2131099649;
            public const int brirolin_accent_light = 2131099650;
            public const int Brirolin_MediumLight = 2131099651;
            public const int Brirolin_PrimaryTranslucent = 2131099652;
            public const int color_tx_sb_green = 2131099653;
            public const int color_tx_sc_pink = 2131099654;
            public const int game_card_opaque = 2131099655;
            public const int grey_50pc_opacity = 2131099656;
            public const int gridEventName = 2131099657;
            public const int gridEventPast = 2131099658;
            public const int gridEventTime = 2131099659;
            public const int highlight_menu = 2131099660;
            public const int myTvDarkBlue = 2131099661;
            public const int searchBlue = 2131099662;
            public const int showcase_grey = 2131099663;
            public const int tertiaryRed = 2131099664;
            public const int transparent = 2131099665;
            public const int tvGuideDarkBlue = 2131099666;
            public const int white = 2131099667;
        }

        public class Dimension
        {
            static Dimension()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Dimension()
            {
            }

            public const int button_corner_radius = 2131165184;
            public const int calendar_layout_highlight_corner_radius = 2131165185;
            public const int calendarWidth = 2131165186;
            public const int expanded_calendar_corner_radius = 2131165187;
            public const int home_carousel_tile_space = 2131165188;
            public const int home_showcase_recyclerView_itemSpacing = 2131165189;
            public const int tvguide_grid_calendar_button_size = 2131165190;
            public const int tvguide_grid_calendar_expanded_corners = 2131165191;
            public const int tvGuideChannelCellHeight = 2131165192;
            public const int tvGuideChannelCellWidth = 2131165193;
            public const int tvGuideCurrentTimeCellWidth = 2131165194;
            public const int tvGuideDayCellHeight = 2131165195;
            public const int tvGuideDayCellWidth = 2131165196;
            public const int tvGuideTimeCellHeight = 2131165197;
            public const int tvGuideTimeCellWidth = 2131165198;
            public const int weather_cards_item_divider_width = 2131165199;
        }

        public class Drawable
        {
            static Drawable()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Drawable()
            {
            }

            public const int bg_mytv = 2131230720;
            public const int bg_search = 2131230721;
            public const int bg_showcase = 2131230722;
            public const int bg_tvguide = 2131230723;
            public const int certificate_logo = 2131230724;
            public const int cost_money_logo = 2131230725;
            public const int DialogButtonBackground = 2131230726;
            public const int earlier_icon = 2131230727;
            public const int epg_diagonal_gradient = 2131230728;
            public const int event_placeholder = 2131230729;
            public const int generic_channel_tile = 2131230730;
            public const int gradient = 2131230731;
            public const int HmPlaceholder = 2131230732;
            public const int ic_action_remote_control = 2131230733;
            public const int ic_action_remote_control_connected = 2131230734;
            public const int ic_filter_tinted = 2131230735;
            public const int ic_filter_white = 2131230736;
            public const int ic_remote_control = 2131230737;
            public const int ic_remote_control_active = 2131230738;
            public const int IconBrirolinMessage = 2131230739;
            public const int Info = 2131230740;
            public const int lines = 2131230741;
            public const int placeholder = 2131230742;
            public const int placeholder_11x7 = 2131230743;
            public const int placeholder_showcase_home = 2131230744;
            public const int play_icon = 2131230745;
            public const int RadioButton = 2131230746;
            public const int recording = 2131230747;
            public const int Remote_1 = 2131230748;
            public const int Remote_2 = 2131230749;
            public const int Remote_3 = 2131230750;
            public const int Remote_4 = 2131230751;
            public const int savedItems_diagonal_gradient = 2131230752;
            public const int search_diagonal_gradient = 2131230753;
            public const int seekbar_search = 2131230754;
            public const int seekbar_showcase = 2131230755;
            public const int selected_calendar_day_background = 2131230756;
            public const int showcase_diagonal_gradient = 2131230757;
            public const int tv_event_placeholder_low_res = 2131230758;
            public const int TvGuideDivider = 2131230759;
            public const int TvGuideNextDivider = 2131230760;
            public const int unavailable = 2131230761;
            public const int zoom_icon_catchup = 2131230762;
            public const int zoom_icon_guidance = 2131230763;
            public const int zoom_icon_hd = 2131230764;
            public const int zoom_icon_hdlinkage = 2131230765;
            public const int zoom_icon_screstriction = 2131230766;
            public const int zoom_icon_seriesrestriction = 2131230767;
            public const int zoom_icon_signed = 2131230768;
            public const int zoom_icon_ssound = 2131230769;
            public const int zoom_icon_subtitles = 2131230770;
            public const int zoom_icon_watchon_tv = 2131230771;
            public const int zoom_icon_watchon_tv_active = 2131230772;
            public const int zoom_record_active = 2131230773;
            public const int zoom_record_off = 2131230774;
            public const int zoom_watch_on_tv = 2131230775;
            public const int zoom_watch_on_tv_off = 2131230776;
            public const int button_background_primary = 2131230814;
            public const int button_background_secondary = 2131230815;
            public const int button_background_primary_showcase = 2131230816;
            public const int button_background_secondary_showcase = 2131230817;
            public const int button_text_primary_brirolin = 2131230824;
            public const int button_text_primary_settings = 2131230825;
            public const int button_text_primary_mytv = 2131230827;
            public const int button_text_primary_search = 2131230828;
            public const int button_text_primary_showcase = 2131230829;
            public const int button_text_primary_tvguide = 2131230830;
            public const int button_text_primary_default = 2131230831;
            public const int button_text_secondary_brirolin = 2131230832;
            public const int button_text_secondary_settings = 2131230833;
            public const int button_text_secondary_mytv = 2131230835;
            public const int button_text_secondary_search = 2131230836;
            public const int button_text_secondary_showcase = 2131230837;
            public const int button_text_secondary_tvguide = 2131230838;
            public const int ondemand_placeholder = 2131230975;
            public const int placeholder_mytv = 2131230976;
            public const int placeholder_search = 2131230977;
            public const int placeholder_showcase = 2131230978;
            public const int placeholder_tvguide = 2131230979;
        }

        public partial class Id
        {
            public const int addId = 2131362483;
            public const int addPaired = 2131362484;
            public const int adult = 2131362485;
            public const int BottomText = 2131362486;
            public const int btn_okay = 2131362487;
            public const int btnIconHelp = 2131362488;
            public const int btnIconRecord = 2131362489;
            public const int btnIconSetReminder = 2131362490;
            public const int btnIconWatchOnDevice = 2131362491;
            public const int btnIconWatchOnTv = 2131362492;
            public const int btnNegative = 2131362493;
            public const int btnNeutral = 2131362494;
            public const int btnPositive = 2131362495;
            public const int button = 2131362496;
            public const int button_channel_pick = 2131362497;
            public const int ButtonContinue = 2131362498;
            public const int ButtonCreateAccount = 2131362499;
            public const int ButtonFind = 2131362500;
            public const int ButtonLogin = 2131362501;
            public const int buttons = 2131362502;
            public const int ButtonSkip = 2131362503;
            public const int calendar_button = 2131362504;
            public const int calendar_label_1 = 2131362505;
            public const int calendar_label_2 = 2131362506;
            public const int calendar_label_3 = 2131362507;
            public const int calendar_label_4 = 2131362508;
            public const int calendar_label_5 = 2131362509;
            public const int calendar_label_6 = 2131362510;
            public const int calendar_label_7 = 2131362511;
            public const int calendar_label_8 = 2131362512;
            public const int calendar_label_day_offset_tag = 2131362513;
            public const int calloutBackground = 2131362514;
            public const int carousel_header_text = 2131362515;
            public const int Channel = 2131362516;
            public const int channel = 2131362517;
            public const int channel_list_view = 2131362518;
            public const int close = 2131362519;
            public const int coachClose = 2131362520;
            public const int coachLayout = 2131362521;
            public const int coachMessage = 2131362522;
            public const int coachNew = 2131362523;
            public const int coachTitle = 2131362524;
            public const int confirmCheckBox = 2131362525;
            public const int constraint_node = 2131362526;
            public const int constralint = 2131362527;
            public const int contentRecycler = 2131362528;
            public const int continue_button = 2131362529;
            public const int continueButton = 2131362530;
            public const int customerRadioGroup = 2131362531;
            public const int day = 2131362532;
            public const int deeplink = 2131362533;
            public const int descText = 2131362534;
            public const int detail_categories_layout = 2131362535;
            public const int detailHolder = 2131362536;
            public const int DetailLayout = 2131362537;
            public const int deviceIsDefault = 2131362538;
            public const int deviceName = 2131362539;
            public const int dropdown_menu_value = 2131362540;
            public const int editText_channel_pick = 2131362541;
            public const int email = 2131362542;
            public const int email_text = 2131362543;
            public const int error = 2131362544;
            public const int expand_cover = 2131362545;
            public const int faq = 2131362546;
            public const int filter_section_title = 2131362547;
            public const int forgot_your_password = 2131362548;
            public const int fragment_container = 2131362549;
            public const int Fragment_EarlierList = 2131362550;
            public const int fragment_grid_tvguide_calendar = 2131362551;
            public const int fragment_grid_tvguide_constraint_layout = 2131362552;
            public const int fragment_grid_tvguide_filter_constraint_container = 2131362553;
            public const int fragment_grid_tvguide_recycler = 2131362554;
            public const int fragment_home_tvguide_recycler = 2131362555;
            public const int fragment_home_tvguide_title = 2131362556;
            public const int Fragment_NextList = 2131362557;
            public const int Fragment_NowList = 2131362558;
            public const int frame_filter_fragment_container = 2131362559;
            public const int happy = 2131362560;
            public const int hearMoreCheckBox = 2131362561;
            public const int holder = 2131362562;
            public const int home_showcase_row_badge = 2131362563;
            public const int home_showcase_row_channel = 2131362564;
            public const int home_showcase_row_program_film = 2131362565;
            public const int home_showcase_row_program_time = 2131362566;
            public const int home_showcase_row_program_title = 2131362567;
            public const int home_showcase_row_thumbnail = 2131362568;
            public const int homeOnDemandTitle = 2131362569;
            public const int icon_film = 2131362570;
            public const int icon_pick = 2131362571;
            public const int iconHolder = 2131362572;
            public const int iconView = 2131362573;
            public const int image_onboarding = 2131362574;
            public const int imageBadge = 2131362575;
            public const int imageChannel = 2131362576;
            public const int images = 2131362577;
            public const int imageShow = 2131362578;
            public const int imgRecording = 2131362579;
            public const int imgThumbnail = 2131362580;
            public const int items = 2131362581;
            public const int ivChannelLogo = 2131362582;
            public const int ivHasEarlier = 2131362583;
            public const int later_button = 2131362584;
            public const int lay_dim_background = 2131362585;
            public const int LayoutOnboardingHost = 2131362586;
            public const int layoutOther = 2131362587;
            public const int layoutOtherEpisodes = 2131362588;
            public const int layoutPrevious = 2131362589;
            public const int layoutPreviousTitle = 2131362590;
            public const int layoutShowingAgain = 2131362591;
            public const int layoutShowingAgainTitle = 2131362592;
            public const int llButtonHolder = 2131362593;
            public const int login = 2131362594;
            public const int loginCallToAction = 2131362595;
            public const int lowData = 2131362596;
            public const int mainFragment = 2131362597;
            public const int menu_filter = 2131362598;
            public const int menu_loading = 2131362599;
            public const int my_tv_container = 2131362600;
            public const int my_tv_recycler = 2131362601;
            public const int name = 2131362602;
            public const int no = 2131362603;
            public const int no_button = 2131362604;
            public const int now_next_list = 2131362605;
            public const int number = 2131362606;
            public const int Offline = 2131362607;
            public const int offline = 2131362608;
            public const int offline_banner = 2131362609;
            public const int offline_tvguide = 2131362610;
            public const int ok_button = 2131362611;
            public const int onDemandRecyclerView = 2131362612;
            public const int onDemandThumbnail = 2131362613;
            public const int Pager = 2131362614;
            public const int pair_button = 2131362615;
            public const int pair_edit_1 = 2131362616;
            public const int pair_edit_2 = 2131362617;
            public const int pair_edit_3 = 2131362618;
            public const int pair_edit_4 = 2131362619;
            public const int pair_edit_5 = 2131362620;
            public const int pair_edit_6 = 2131362621;
            public const int pairedBusy = 2131362622;
            public const int pairedDevices = 2131362623;
            public const int pairedNoBoxes = 2131362624;
            public const int pairedNotLoggedIn = 2131362625;
            public const int pairingFooter = 2131362626;
            public const int password = 2131362627;
            public const int phoneNumberAsterisk = 2131362628;
            public const int phoneNumberEdit = 2131362629;
            public const int pk_Cancel = 2131362630;
            public const int pk_OK = 2131362631;
            public const int pk_picker = 2131362632;
            public const int planned = 2131362633;
            public const int popup = 2131362634;
            public const int popup_close = 2131362635;
            public const int post_title = 2131362636;
            public const int Postcode = 2131362637;
            public const int pre_title = 2131362638;
            public const int Preview = 2131362639;
            public const int preview = 2131362640;
            public const int privacy = 2131362641;
            public const int Progress = 2131362642;
            public const int progress = 2131362643;
            public const int quick_view_intro = 2131362644;
            public const int rcButton = 2131362645;
            public const int recorded = 2131362646;
            public const int recordLabelEpisode = 2131362647;
            public const int recordProgName = 2131362648;
            public const int recordShowDateTime = 2131362649;
            public const int recordTitle = 2131362650;
            public const int recordTitleDescription = 2131362651;
            public const int region = 2131362652;
            public const int regionDividerEarly = 2131362653;
            public const int RegionName = 2131362654;
            public const int regionOverride = 2131362655;
            public const int register = 2131362656;
            public const int remoteControlDevices = 2131362657;
            public const int remoterecord_alternate = 2131362658;
            public const int remoterecord_cancel = 2131362659;
            public const int remoterecord_channel_logo = 2131362660;
            public const int remoterecord_event1 = 2131362661;
            public const int remoterecord_event2 = 2131362662;
            public const int remoterecord_inHd = 2131362663;
            public const int remoterecord_inSd = 2131362664;
            public const int remoterecord_LabelEpisode = 2131362665;
            public const int remoterecord_programmelogo = 2131362666;
            public const int remoterecord_programmename = 2131362667;
            public const int remoterecord_RecordEpisode = 2131362668;
            public const int remoterecord_recordseries = 2131362669;
            public const int remoterecord_showdatetime = 2131362670;
            public const int remoterecord_showing_date_time = 2131362671;
            public const int remoterecord_title = 2131362672;
            public const int remoterecordloadingspinner = 2131362673;
            public const int root = 2131362674;
            public const int rootDialog = 2131362675;
            public const int sad = 2131362676;
            public const int scanPaired = 2131362677;
            public const int scanRemote = 2131362678;
            public const int search_button_tvguide = 2131362679;
            public const int search_results_date_header_textview = 2131362680;
            public const int search_results_detail_empty = 2131362681;
            public const int search_results_detail_list = 2131362682;
            public const int search_row_channel = 2131362683;
            public const int search_row_series = 2131362684;
            public const int search_row_time = 2131362685;
            public const int search_view_tvguide = 2131362686;
            public const int SeriesIcon = 2131362687;
            public const int settingsFragmentHolder = 2131362688;
            public const int settingsLayout = 2131362689;
            public const int settingsUserEmail = 2131362690;
            public const int settingsUserName = 2131362691;
            public const int settingsUserRemove = 2131362692;
            public const int show_progress = 2131362693;
            public const int showcase_event_channel_logo = 2131362694;
            public const int showcase_event_film = 2131362695;
            public const int showcase_event_pick = 2131362696;
            public const int showcase_event_thumb = 2131362697;
            public const int showcase_recycler = 2131362698;
            public const int sidebar_scrim = 2131362699;
            public const int skip_button = 2131362700;
            public const int tab_layout = 2131362701;
            public const int terms = 2131362702;
            public const int textMoreDiagGuidance = 2131362703;
            public const int textProgrammeDescription = 2131362704;
            public const int textProgrammeInfo = 2131362705;
            public const int textProgrammeSubtitle = 2131362706;
            public const int textProgrammeTime = 2131362707;
            public const int textProgrammeTitle = 2131362708;
            public const int thumbnail = 2131362709;
            public const int titleText = 2131362710;
            public const int TopText = 2131362711;
            public const int tv_event_description = 2131362712;
            public const int tv_event_guidance = 2131362713;
            public const int tv_event_image = 2131362714;
            public const int tv_event_name = 2131362715;
            public const int tv_event_see_more = 2131362716;
            public const int tv_event_time = 2131362717;
            public const int tv_event_title_episode = 2131362718;
            public const int tv_quick_view = 2131362719;
            public const int tvDay = 2131362720;
            public const int tvguide_channel_item_preview_icon = 2131362721;
            public const int tvguide_channel_item_progress_bar = 2131362722;
            public const int tvguide_grid_calendar_day_1 = 2131362723;
            public const int tvguide_grid_calendar_day_2 = 2131362724;
            public const int tvguide_grid_calendar_day_3 = 2131362725;
            public const int tvguide_grid_calendar_day_4 = 2131362726;
            public const int tvguide_grid_calendar_day_5 = 2131362727;
            public const int tvguide_grid_calendar_day_6 = 2131362728;
            public const int tvguide_grid_calendar_day_7 = 2131362729;
            public const int tvguide_grid_calendar_offset_tag = 2131362730;
            public const int tvguide_grid_calendar_week_1_1 = 2131362731;
            public const int tvguide_grid_calendar_week_1_2 = 2131362732;
            public const int tvguide_grid_calendar_week_1_3 = 2131362733;
            public const int tvguide_grid_calendar_week_1_4 = 2131362734;
            public const int tvguide_grid_calendar_week_1_5 = 2131362735;
            public const int tvguide_grid_calendar_week_1_6 = 2131362736;
            public const int tvguide_grid_calendar_week_1_7 = 2131362737;
            public const int tvguide_grid_calendar_week_2_1 = 2131362738;
            public const int tvguide_grid_calendar_week_2_2 = 2131362739;
            public const int tvguide_grid_calendar_week_2_3 = 2131362740;
            public const int tvguide_grid_calendar_week_2_4 = 2131362741;
            public const int tvguide_grid_calendar_week_2_5 = 2131362742;
            public const int tvguide_grid_calendar_week_2_6 = 2131362743;
            public const int tvguide_grid_calendar_week_2_7 = 2131362744;
            public const int tvguide_item_channel_logo = 2131362745;
            public const int tvguide_item_channel_number = 2131362746;
            public const int tvguide_item_film = 2131362747;
            public const int tvguide_item_pick = 2131362748;
            public const int tvguide_item_time = 2131362749;
            public const int tvguide_item_title = 2131362750;
            public const int tvguide_next_item_name = 2131362751;
            public const int tvguide_next_item_time = 2131362752;
            public const int tvguide_now_item_image = 2131362753;
            public const int tvguide_now_item_name = 2131362754;
            public const int tvguide_now_item_time = 2131362755;
            public const int tvGuideGrideSelectorCancelButton = 2131362756;
            public const int tvGuideGridSelectorGuidelineButtonStart = 2131362757;
            public const int tvGuideGridSelectorGuidelineStart = 2131362758;
            public const int tvGuideGridSelectorLayout = 2131362759;
            public const int tvGuideGridSelectorRoot = 2131362760;
            public const int tvGuideGridSelectorScroll = 2131362761;
            public const int tvTime = 2131362762;
            public const int txtMessage = 2131362763;
            public const int txtSubTitle = 2131362764;
            public const int txtTime = 2131362765;
            public const int txtTitle = 2131362766;
            public const int UnwatchedIcon = 2131362767;
            public const int users = 2131362768;
            public const int versionText = 2131362769;
            public const int vibration = 2131362770;
            public const int yes = 2131362771;
            public const int retry_button = 2131362772;
            public const int my_tv_tabs = 2131362773;
            public const int on_demand_watch_tv = 2131362774;
            public const int on_demand_open_app = 2131362775;
        }

        public partial class Layout
        {
            public const int activity_main = 2131558567;
            public const int Activity_Onboarding = 2131558568;
            public const int Activity_Showcase = 2131558569;
            public const int activity_showcase_event_item = 2131558570;
            public const int activity_whatsnew = 2131558571;
            public const int ActivitySplashOnboarding = 2131558572;
            public const int DialogCustomAlert = 2131558573;
            public const int DialogCustomAlertNoMessage = 2131558574;
            public const int feature_tile_home_my_tv = 2131558575;
            public const int frag_zoom_event = 2131558576;
            public const int frag_zoom_more_info = 2131558577;
            public const int Fragment_BoxSetup = 2131558578;
            public const int fragment_grid_tv_guide = 2131558579;
            public const int fragment_home_my_tv = 2131558580;
            public const int fragment_home_tvguide = 2131558581;
            public const int Fragment_OnboardingStart = 2131558582;
            public const int Fragment_Postcode_Confirm = 2131558583;
            public const int Fragment_Postcode_Entry = 2131558584;
            public const int fragment_showcase = 2131558585;
            public const int fragment_tvguide_double = 2131558586;
            public const int fragment_tvguide_earlier = 2131558587;
            public const int grid_item_other_episodes = 2131558588;
            public const int home_on_demand_fragment = 2131558589;
            public const int home_on_demand_fragment_thumbnail = 2131558590;
            public const int homeshowcase_row = 2131558591;
            public const int item_home_section = 2131558592;
            public const int layout_whatsnew_item = 2131558593;
            public const int ListCell = 2131558594;
            public const int ListCellChannel = 2131558595;
            public const int ListCells = 2131558596;
            public const int my_tv_series_cell_layout = 2131558597;
            public const int MyTvDeleteLayout = 2131558598;
            public const int new_tvguide_channel_item = 2131558599;
            public const int now_next_with_list = 2131558600;
            public const int rate_app_dialog = 2131558601;
            public const int record_series_episode = 2131558602;
            public const int remote_record_clashdialog = 2131558603;
            public const int remote_record_recordhd = 2131558604;
            public const int remote_record_responsedialog = 2131558605;
            public const int search_results_date_header = 2131558606;
            public const int search_results_list_item = 2131558607;
            public const int SeriesListFragment = 2131558608;
            public const int setings_user = 2131558609;
            public const int settings = 2131558610;
            public const int SettingsActivity = 2131558611;
            public const int SettingsActivityRow = 2131558612;
            public const int tv_grid_guide_detail = 2131558613;
            public const int tvguide_grid_calendar_fragment = 2131558614;
            public const int tvguide_grid_channel_item = 2131558615;
            public const int tvguide_grid_current_time_item = 2131558616;
            public const int tvguide_grid_day_item = 2131558617;
            public const int tvguide_grid_event_item = 2131558618;
            public const int tvguide_grid_intersect_item = 2131558619;
            public const int tvguide_grid_placeholder_item = 2131558620;
            public const int tvguide_grid_time_item = 2131558621;
            public const int tvGuideFragment = 2131558622;
            public const int TvGuideGridButtonSelector = 2131558623;
            public const int ugly_loading_menu_spinner = 2131558624;
            public const int view_dialog_options = 2131558625;
            public const int view_dialog_options_item = 2131558626;
            public const int view_dialog_picker = 2131558627;
            public const int view_filter_item = 2131558628;
            public const int view_filter_section = 2131558629;
            public const int view_offline = 2131558630;
            public const int view_online = 2131558631;
            public const int Widget_Button_Push = 2131558632;
            public const int zoom_pager_view = 2131558633;
        }

        public partial class Mipmap
        {
            public const int ic_launcher = 2131689474;
        }

        public partial class Plurals
        {
            public const int broadcast_mins_remaining = 2131755010;
            public const int remoterecord_tuners = 2131755011;
        }

        public partial class String
        {
            public const int alert_error_enter_email = 2131820993;
            public const int alert_error_enter_password = 2131820994;
            public const int alert_error_incorrect_credentials = 2131820995;
            public const int alert_error_title = 2131820996;
            public const int back = 2131820997;
            public const int broadcast_event_ends_at = 2131820998;
            public const int broadcast_event_now = 2131820999;
            public const int broadcast_event_today_evening = 2131821000;
            public const int broadcast_event_today_morning = 2131821001;
            public const int broadcast_event_tomorrow = 2131821002;
            public const int ByCategoriesMovies = 2131821003;
            public const int ByCategoriesNews = 2131821004;
            public const int BySeriesGenreSection = 2131821005;
            public const int CancelRecordMessage = 2131821006;
            public const int CancelRecordTitle = 2131821007;
            public const int CancelSeriesReminderMessage = 2131821008;
            public const int CancelSeriesReminderTitle = 2131821009;
            public const int ChannelGenreAll = 2131821010;
            public const int ChannelLogoTransitionName = 2131821011;
            public const int ChannelTitleSortItem = 2131821012;
            public const int CoachInfoMessage = 2131821013;
            public const int CoachInfoTitle = 2131821014;
            public const int CoachRecordMessage = 2131821015;
            public const int CoachRecordTitle = 2131821016;
            public const int CoachSetReminderMessage = 2131821017;
            public const int CoachSetReminderTitle = 2131821018;
            public const int CoachWatchOnDeviceMessage = 2131821019;
            public const int CoachWatchOnDeviceTitle = 2131821020;
            public const int CoachWatchOnTvMessage = 2131821021;
            public const int CoachWatchOnTvTitle = 2131821022;
            public const int common_filter_everything = 2131821023;
            public const int confirm_error = 2131821024;
            public const int confirm_spans_0 = 2131821025;
            public const int confirm_spans_1 = 2131821026;
            public const int confirm_spans_2 = 2131821027;
            public const int confirm_spans_3 = 2131821028;
            public const int continue_ = 2131821029;
            public const int Current = 2131821030;
            public const int custom_name = 2131821031;
            public const int deep_link_required_title = 2131821032;
            public const int DeleteRecordMessage = 2131821033;
            public const int DeleteRecordTitle = 2131821034;
            public const int details = 2131821035;
            public const int device_default = 2131821036;
            public const int dialog_error_title = 2131821037;
            public const int dialog_option_ok = 2131821038;
            public const int email_validation_error = 2131821039;
            public const int EpgMoreInfo = 2131821040;
            public const int EpgSeriesInfo = 2131821041;
            public const int EpgTitle = 2131821042;
            public const int forgot_your_password = 2131821043;
            public const int guide_earlier_title = 2131821044;
            public const int guide_filter_channel_genres = 2131821045;
            public const int guide_filter_none = 2131821046;
            public const int guide_filter_none_message = 2131821047;
            public const int guide_filter_none_title = 2131821048;
            public const int guide_filter_title = 2131821049;
            public const int guide_later_title = 2131821050;
            public const int guide_next_title = 2131821051;
            public const int guide_now_title = 2131821052;
            public const int guide_return_to_time = 2131821053;
            public const int guide_tstv_last_week = 2131821054;
            public const int guide_tstv_yesterday = 2131821055;
            public const int info_unavailable = 2131821056;
            public const int label_episodes = 2131821057;
            public const int label_nowNext = 2131821058;
            public const int loader_login = 2131821059;
            public const int log_in = 2131821060;
            public const int log_out = 2131821061;
            public const int menu_tv_guide = 2131821062;
            public const int migrationNoticeDeeplinksMessage = 2131821063;
            public const int migrationNoticeDeeplinksTitle = 2131821064;
            public const int migrationNoticeLogoutMessage = 2131821065;
            public const int migrationNoticeLogoutTitle = 2131821066;
            public const int missing_fields_error = 2131821067;
            public const int MyTvEmptyPlannedText = 2131821068;
            public const int MyTvEmptyRecordedText = 2131821069;
            public const int MyTvFilterSport = 2131821070;
            public const int MyTvOptionSortByLongest = 2131821071;
            public const int MyTvOptionSortByRecentlyRecorded = 2131821072;
            public const int MyTvOptionSortBySoonest = 2131821073;
            public const int MyTvQuickDeleteAll = 2131821074;
            public const int MyTvQuickDeleteItem = 2131821075;
            public const int MyTvQuickDeleteItemMsg1 = 2131821076;
            public const int MyTvQuickDeleteSeriesMsg1 = 2131821077;
            public const int MyTvQuickDeleteSeriesMsg2 = 2131821078;
            public const int MyTvSeriesCountItem = 2131821079;
            public const int MyTvSeriesListHeader = 2131821080;
            public const int MyTvSortSection = 2131821081;
            public const int NationwideRegionName = 2131821082;
            public const int No = 2131821083;
            public const int no_preference = 2131821084;
            public const int not_signed_in_with_email = 2131821085;
            public const int NotCurrent = 2131821086;
            public const int Ok = 2131821087;
            public const int ondemand_date = 2131821088;
            public const int OnTvRecordingPaired = 2131821089;
            public const int pairing = 2131821090;
            public const int pairing_error_code = 2131821091;
            public const int pairing_error_message = 2131821092;
            public const int pairing_error_ok = 2131821093;
            public const int pairing_error_title = 2131821094;
            public const int password_error = 2131821095;
            public const int password_mismatch_error = 2131821096;
            public const int postcode_error = 2131821097;
            public const int product = 2131821098;
            public const int ProgrammeImageTransitionName = 2131821099;
            public const int rate_app_feedback_email = 2131821100;
            public const int rate_app_feedback_email_subject = 2131821101;
            public const int rate_app_happy_message = 2131821102;
            public const int rate_app_sad_message = 2131821103;
            public const int recording_clash_title = 2131821104;
            public const int recording_issue = 2131821105;
            public const int RecordingEventSettingDetail = 2131821106;
            public const int RecordingWarningText = 2131821107;
            public const int RecordingWarningTitle = 2131821108;
            public const int recordTitleDescriptionFailed = 2131821109;
            public const int recordTitleDescriptionSuccess = 2131821110;
            public const int recordTitleFailed = 2131821111;
            public const int recordTitleSuccess = 2131821112;
            public const int region_none = 2131821113;
            public const int region_override_prompt_message = 2131821114;
            public const int region_override_prompt_title = 2131821115;
            public const int RegionLookupProblemDescription = 2131821116;
            public const int RegionLookupProblemTitle = 2131821117;
            public const int register_error = 2131821118;
            public const int registering = 2131821119;
            public const int registration_check = 2131821120;
            public const int registration_sent = 2131821121;
            public const int reminder_dialogText = 2131821122;
            public const int reminder_dialogTitle = 2131821123;
            public const int reminder_notification_channel_name = 2131821124;
            public const int remoterecord_episode_and_series_number = 2131821125;
            public const int remoterecord_removeEvent = 2131821126;
            public const int remoterecord_removeEventOrOther = 2131821127;
            public const int remoterecord_removeEvents = 2131821128;
            public const int RemoteRecordUnavailableText = 2131821129;
            public const int RemoteRecordUnavailableTitle = 2131821130;
            public const int remove_account = 2131821131;
            public const int search = 2131821132;
            public const int search_no_demand_results = 2131821133;
            public const int search_no_results = 2131821134;
            public const int search_series_and_ep_no = 2131821135;
            public const int settings_user_email_text = 2131821136;
            public const int showcase_filter_type = 2131821137;
            public const int showcase_ondemand_title = 2131821138;
            public const int showcase_ontv_title = 2131821139;
            public const int showcase_watch_now = 2131821140;
            public const int ShowcaseFilterDialog_FilterByThemesTitle = 2131821141;
            public const int signed_in_with_email = 2131821142;
            public const int TagLocalId = 2131821143;
            public const int TagTransientEventId = 2131821144;
            public const int TagTransientServiceId = 2131821145;
            public const int title_activity_showcase = 2131821146;
            public const int title_cast_earlier = 2131821147;
            public const int title_cast_later = 2131821148;
            public const int title_cast_next = 2131821149;
            public const int title_cast_now = 2131821150;
            public const int title_zoom = 2131821151;
            public const int Today = 2131821152;
            public const int today_tomorrow = 2131821153;
            public const int Tomorrow = 2131821154;
            public const int tv_guide_group_filter = 2131821155;
            public const int tv_guide_title_episode = 2131821156;
            public const int tv_guide_today = 2131821157;
            public const int tv_guide_tomorrow = 2131821158;
            public const int tv_guide_yesterday = 2131821159;
            public const int version_text = 2131821160;
            public const int widget_planned = 2131821161;
            public const int widget_recorded = 2131821162;
            public const int Yes = 2131821163;
            public const int Yesterday = 2131821164;
            public const int yourTv_isDefault = 2131821165;
            public const int zoom_event_available_on_demand = 2131821166;
            public const int zoom_event_no_info = 2131821167;
            public const int zoom_event_watch_on_demand = 2131821168;
            public const int ZoomToday = 2131821169;
            public const int ZoomTomorrow = 2131821170;
        }

        public class Style
        {
            static Style()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Style()
            {
            }

            public const int BrirolinAlertDialog = 2131886092;
            public const int Theme_Brirolin_Dialog = 2131886096;
            public const int Theme_Cynotix_Settings = 2131886100;
            public const int Theme_Cynotix_SavedItems = 2131886102;
            public const int MyTvThemeDialog = 2131886104;
            public const int Theme_Cynotix_Search = 2131886106;
            public const int SearchThemeDialog = 2131886108;
            public const int Theme_Cynotix_Showcase = 2131886110;
            public const int ShowcaseThemeDialog = 2131886112;
            public const int Theme_Cynotix_TvGuide = 2131886114;
            public const int TvGuideThemeDialog = 2131886116;
            public const int BlackishTheme = 2131886130;
            public const int BlueTheme = 2131886131;
            public const int CynotixThemeMyTv = 2131886133;
            public const int DialogTheme = 2131886134;
            public const int PickerDialogTheme = 2131886135;
            public const int ProgressDialogTheme = 2131886137;
            public const int PurpleTheme = 2131886138;
            public const int RateAppDialogTheme = 2131886139;
            public const int RedTheme = 2131886140;
            public const int ShowcaseTheme = 2131886141;
            public const int TealishTheme = 2131886142;
            public const int Theme_Brirolin = 2131886143;
            public const int Theme_Brirolin_Filter = 2131886144;
            public const int Theme_Brirolin_Filter_NoTranslucency = 2131886145;
            public const int Theme_Brirolin_Onboarding = 2131886146;
            public const int Theme_Brirolin_Settings = 2131886147;
            public const int Theme_Brirolin_Showcase = 2131886148;
            public const int Theme_Brirolin_Splash_WithLogo = 2131886149;
            public const int Theme_Brirolin_TvGuide = 2131886150;
            public const int Theme_Brirolin_WhatsNew = 2131886151;
        }

        public partial class Styleable
        {
            public static int[] ActionBar;
            public static int[] ActionBarLayout;
            public static int[] ActionMenuItemView;
            public static int[] ActionMenuView;
            public static int[] ActionMode;
            public static int[] ActivityChooserView;
            public static int[] AlertDialog;
            public static int[] AnimatedStateListDrawableCompat;
            public static int[] AnimatedStateListDrawableItem;
            public static int[] AnimatedStateListDrawableTransition;
            public static int[] AppBarLayout;
            public static int[] AppBarLayoutStates;
            public static int[] AppBarLayout_Layout;
            public static int[] AppCompatImageView;
            public static int[] AppCompatSeekBar;
            public static int[] AppCompatTextHelper;
            public static int[] AppCompatTextView;
            public static int[] AppCompatTheme;
            public static int[] BottomAppBar;
            public static int[] BottomNavigationView;
            public static int[] BottomSheetBehavior_Layout;
            public static int[] ButtonBarLayout;
            public static int[] CalloutBackgroundView;
            public static int[] CardView;
            public static int[] Chip;
            public static int[] ChipGroup;
            public static int[] CollapsingToolbarLayout;
            public static int[] CollapsingToolbarLayout_Layout;
            public static int[] ColorStateListItem;
            public static int[] CompoundButton;
            public static int[] ConstraintLayout_Layout;
            public static int[] ConstraintLayout_placeholder;
            public static int[] ConstraintSet;
            public static int[] CoordinatorLayout;
            public static int[] CoordinatorLayout_Layout;
            public static int[] DesignTheme;
            public static int[] DrawerArrowToggle;
            public static int[] FloatingActionButton;
            public static int[] FloatingActionButton_Behavior_Layout;
            public static int[] FlowLayout;
            public static int[] FontFamily;
            public static int[] FontFamilyFont;
            public static int[] ForegroundLinearLayout;
            public static int[] GradientColor;
            public static int[] GradientColorItem;
            public static int[] LinearConstraintLayout;
            public static int[] LinearLayoutCompat;
            public static int[] LinearLayoutCompat_Layout;
            public static int[] ListPopupWindow;
            public static int[] LoadingImageView;
            public static int[] MaterialButton;
            public static int[] MaterialCardView;
            public static int[] MaterialComponentsTheme;
            public static int[] MenuGroup;
            public static int[] MenuItem;
            public static int[] MenuView;
            public static int[] BrirolinCheckBox;
            public static int[] BrirolinRadioButton;
            public static int[] NavigationView;
            public static int[] PopupWindow;
            public static int[] PopupWindowBackgroundState;
            public static int[] ProgressBarCompat;
            public static int[] RecycleListView;
            public static int[] RecyclerView;
            public static int[] ScrimInsetsFrameLayout;
            public static int[] ScrollingViewBehavior_Layout;
            public static int[] SearchView;
            public static int[] SignInButton;
            public static int[] Snackbar;
            public static int[] SnackbarLayout;
            public static int[] Spinner;
            public static int[] StateListDrawable;
            public static int[] StateListDrawableItem;
            public static int[] SwitchCompat;
            public static int[] TabItem;
            public static int[] TabLayout;
            public static int[] TextAppearance;
            public static int[] TextInputLayout;
            public static int[] ThemeEnforcement;
            public static int[] Toolbar;
            public static int[] View;
            public static int[] ViewBackgroundHelper;
            public static int[] ViewStubCompat;

            public const int CalloutBackgroundView_calloutBackgroundColor = 0;
            public const int CalloutBackgroundView_calloutBorderColor = 1;
            public const int CalloutBackgroundView_calloutBorderWidth = 2;
            public const int CalloutBackgroundView_calloutCenterXOffset = 3;
            public const int CalloutBackgroundView_calloutCenterYOffset = 4;
            public const int CalloutBackgroundView_calloutRadius = 5;
        }
    }
}
#pragma warning restore 1591
