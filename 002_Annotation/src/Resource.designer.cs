namespace nornedex.android.ui.NuggetHost
{
    /// <summary>
    /// The ids of the resources under Resources/, as the Android build generates them; the ids the code names as
    /// numbers keep those numbers.
    /// </summary>
    public partial class Resource
    {
        public partial class Color
        {
            public const int button_background = 2130968633;
            public const int dialog_background = 2130968635;
        }

        public partial class Drawable
        {
            public const int aopmp_sync_meter = 2131099648;
            public const int aopmp_sync_rr_meter = 2131099649;
            public const int extender_button_expand_off_light = 2131099650;
            public const int extender_button_expand_on_light = 2131099651;
            public const int toggle_custom_work_order_order_action = 2131099652;
            public const int toggle_custom_work_order_order_photo = 2131099653;
            public const int toggle_damage_work_order_photo = 2131099654;
            public const int toggle_edit_grey = 2131099655;
            public const int txClear = 2131099656;
            public const int nudge_move = 2131099744;
            public const int filter_cancel = 2131099812;
            public const int tool_track = 2131099816;
            public const int tool_pin = 2131099818;
            public const int tool_multi_measure = 2131099822;
            public const int tool_pen = 2131099827;
            public const int nudge_done = 2131099829;
            public const int tool_single_measure = 2131099833;
            public const int filter_add = 2131099843;
        }

        public partial class Id
        {
            public const int AnnotationDamageEntry_ImageCamera = 2131230720;
            public const int MainFragmentContainer = 2131230721;
            public const int combo_text = 2131230798;
        }

        public partial class Layout
        {
            public const int fragment_zxing = 2131361800;
            public const int filter_button = 2131361820;
            public const int combo_dropdown_item = 2131361873;
            public const int combo_item = 2131361874;
            public const int tab_host = 2131361876;
            public const int combo_item_expanded = 2131361878;
        }
    }
}
