namespace App
{
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    public class ClientFormsStrings
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ClientFormsStrings()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(StringDecoder.DecodeString(189754), typeof(ClientFormsStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        public static string CLIENTFORMS_About
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(189825), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Action_required
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(189860), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Action_timescale
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(189915), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Add_action
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(189972), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Add_finding
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(190017), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Add_New
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(190064), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Address
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(190103), resourceCulture);
            }
        }

        public static string CLIENTFORMS_All_mandatory_items_are_complete
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(190142), resourceCulture);
            }
        }

        public static string CLIENTFORMS_All_mandatory_items_are_complete_but
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(190231), resourceCulture);
            }
        }

        public static string CLIENTFORMS_An_upgrade_is_available_it_will_now_be
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(190328), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Annotate
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(190429), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Annotating
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(190470), resourceCulture);
            }
        }

        public static string CLIENTFORMS_are
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(190515), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Are_you_sure_that_you_wish_to_Cancel_any
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(190546), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Are_you_sure_that_you_wish_to_Delete
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(190651), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Are_you_sure_that_you_wish_to_Delete_the
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(190748), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Are_you_sure_that_you_wish_to_Exit
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(190853), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Attach_Existing_Photo
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(190946), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Attachment_is_not_present_try_Receive
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(191013), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Auditor_notes
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(191112), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Authentication_failed_please_double
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(191163), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Back
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(191258), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Cancel
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(191291), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Checking_database
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(191328), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Complete
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(191387), resourceCulture);
            }
        }

        public static string CLIENTFORMS_contact
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(191428), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Contact_name
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(191467), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Copy_results
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(191516), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Copy_results_from_previous_page_NB
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(191565), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Create_New
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(191658), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Create_new1
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(191703), resourceCulture);
            }
        }

        public static string CLIENTFORMS_customer
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(191750), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Data_Transfer
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(191791), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Data_Transfer_cancelled
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(191842), resourceCulture);
            }
        }

        public static string CLIENTFORMS_data_transfer_is_already_running_do
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(191913), resourceCulture);
            }
        }

        public static string CLIENTFORMS_data_transfer_will_be_run_to_download
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(192008), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Database_file_attached
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(192107), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Debug
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(192176), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Delete_Action_Timescale
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(192211), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Delete_finding
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(192282), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Delete_findings
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(192335), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Delete1
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(192390), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Deleted
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(192429), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Description
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(192468), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Details
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(192515), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Do_you_intend_to_further_edit_this
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(192554), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Do_you_wish_to_delete_this_attachment
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(192647), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Document_complete_but_remains_open
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(192746), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Duplicate_finding
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(192839), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Edit_text
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(192898), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Enter_any_other_standard
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(192941), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Error_initialising_database_from
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(193014), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Exit
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(193103), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Finding
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(193136), resourceCulture);
            }
        }

        public static string CLIENTFORMS_finding_exists_without_any_follow_up
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(193175), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Finding1
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(193272), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Findings_Actions
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(193313), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Finished
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(193370), resourceCulture);
            }
        }

        public static string CLIENTFORMS_follow_up_exists_without_timescale
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(193411), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Follow_up_text_exists_without_finding
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(193504), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Forms_awaiting_upload_Attachments
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(193603), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Full_question
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(193694), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Full_question1
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(193745), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Go
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(193798), resourceCulture);
            }
        }

        public static string CLIENTFORMS_has
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(193827), resourceCulture);
            }
        }

        public static string CLIENTFORMS_have
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(193858), resourceCulture);
            }
        }

        public static string CLIENTFORMS_If_you_Cancel_the_image_will_not_be
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(193891), resourceCulture);
            }
        }

        public static string CLIENTFORMS_If_you_Cancel_then_you_will_lose_the
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(193986), resourceCulture);
            }
        }

        public static string CLIENTFORMS_If_you_change_the_username_for_the
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(194083), resourceCulture);
            }
        }

        public static string CLIENTFORMS_If_you_change_the_username_for_the1
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(194176), resourceCulture);
            }
        }

        public static string CLIENTFORMS_If_you_Exit_you_will_lose_any_unsaved
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(194271), resourceCulture);
            }
        }

        public static string CLIENTFORMS_In_progress
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(194370), resourceCulture);
            }
        }

        public static string CLIENTFORMS_in_with_the_sat_nav_not_implemented
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(194417), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Incorrect_length_please_check_and_re
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(194512), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Initialised_database_from_initial
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(194609), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Initialising
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(194700), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Invalid_date_specified_please_try
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(194749), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Invalid_entry_please_check_and_re_scan
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(194840), resourceCulture);
            }
        }

        public static string CLIENTFORMS_is
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(194941), resourceCulture);
            }
        }

        public static string CLIENTFORMS_it
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(194970), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Joining_existing_data_transfer
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(194999), resourceCulture);
            }
        }

        public static string CLIENTFORMS_list_entry
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(195084), resourceCulture);
            }
        }

        public static string CLIENTFORMS_location
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(195129), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Locked
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(195170), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Log_files_have_been_mailed
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(195207), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Login
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(195284), resourceCulture);
            }
        }

        public static string CLIENTFORMS_mail
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(195319), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Mandatory_items_awaiting_completion
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(195352), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Menu
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(195447), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Mobile_number
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(195480), resourceCulture);
            }
        }

        public static string CLIENTFORMS_New_Form
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(195531), resourceCulture);
            }
        }

        public static string CLIENTFORMS_new_form_has_been_generated
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(195572), resourceCulture);
            }
        }

        public static string CLIENTFORMS_No
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(195651), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Not_Started
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(195680), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Number_of_forms_to_sign_off
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(195727), resourceCulture);
            }
        }

        public static string CLIENTFORMS_OK
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(195806), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Option_not_configured_correctly
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(195835), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Option_not_configured_correctly1
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(195922), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Option_not_configured_correctly2
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(196011), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Options
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(196100), resourceCulture);
            }
        }

        public static string CLIENTFORMS_or_delete_the_row
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(196139), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Pan_or_pinch_to_zoom_Tap_on_the_pen_icon
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(196198), resourceCulture);
            }
        }

        public static string CLIENTFORMS_password_is_required_in_order_to_use
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(196303), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Password1
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(196400), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Phone_number
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(196443), resourceCulture);
            }
        }

        public static string CLIENTFORMS_photo1
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(196492), resourceCulture);
            }
        }

        public static string CLIENTFORMS_photo2
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(196529), resourceCulture);
            }
        }

        public static string CLIENTFORMS_photos
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(196566), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Please_access_the_following_items
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(196603), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Please_choose_customer_form_and
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(196694), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Please_complete_all_mandatory_items
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(196781), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Please_complete_all_necessary_items
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(196876), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Please_complete_before_choosing_this
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(196971), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Please_contact_your_administrator_if
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(197068), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Please_enter_an_initial_value_for_this
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(197165), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Please_enter_at_least_characters_to
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(197266), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Please_enter_date_no_later_than
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(197361), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Please_enter_date_not_before
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(197448), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Please_enter_description
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(197529), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Please_enter_the_current_value_for
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(197602), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Please_enter_the_date_of_the_form
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(197695), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Please_enter_the_password_needed_to
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(197786), resourceCulture);
            }
        }

        public static string CLIENTFORMS_please_enter_valid_value
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(197881), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Please_enter_your_username
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(197954), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Please_enter_your_username_and
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(198031), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Please_re_check_scans
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(198116), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Please_select_customer_to_associate
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(198183), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Please_select_form
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(198278), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Please_select_user
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(198339), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Please_sign_here
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(198400), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Please_specify_quantity
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(198457), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Please_use_Finished_to_confirm_that
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(198528), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Release
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(198623), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Retrieving_updates_from_server
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(198662), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Retrieving_updates_from_web_site
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(198747), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Risk
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(198836), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Save
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(198869), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Save_or_Cancel_changes
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(198902), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Saved_drawing_location_tap_elsewhere
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(198971), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Score
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(199068), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Select_a_file
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(199103), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Select_an_image
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(199154), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Select_photo
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(199209), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Sequence_number
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(199258), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Show_findings
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(199313), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Show_incomplete
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(199364), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Sign_Off
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(199419), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Sorry_you_are_not_allowed_to_save
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(199460), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Sorry_you_are_not_allowed_to_save1
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(199551), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Sorry_you_are_unable_to_create_contact
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(199644), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Start_of_day_question
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(199745), resourceCulture);
            }
        }

        public static string CLIENTFORMS_String221
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(199812), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Support_mail_database
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(199855), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Support_mail_log_files
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(199922), resourceCulture);
            }
        }

        public static string CLIENTFORMS_TEMP_Add_photo
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(199991), resourceCulture);
            }
        }

        public static string CLIENTFORMS_TEMP_Annotate_drawing
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(200044), resourceCulture);
            }
        }

        public static string CLIENTFORMS_that_you_have_taken
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(200111), resourceCulture);
            }
        }

        public static string CLIENTFORMS_that_you_have_taken_which_not_been
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(200174), resourceCulture);
            }
        }

        public static string CLIENTFORMS_The_attachment_has_been_deleted
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(200267), resourceCulture);
            }
        }

        public static string CLIENTFORMS_The_end_date_time_must_not_be_before_the
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(200354), resourceCulture);
            }
        }

        public static string CLIENTFORMS_The_file_has_been_successfully
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(200459), resourceCulture);
            }
        }

        public static string CLIENTFORMS_The_image_has_been_successfully
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(200544), resourceCulture);
            }
        }

        public static string CLIENTFORMS_The_mail_has_been_sent
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(200631), resourceCulture);
            }
        }

        public static string CLIENTFORMS_The_new_photo_has_been_successfully
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(200700), resourceCulture);
            }
        }

        public static string CLIENTFORMS_The_photo_has_been_successfully
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(200795), resourceCulture);
            }
        }

        public static string CLIENTFORMS_The_screen_image_has_been
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(200882), resourceCulture);
            }
        }

        public static string CLIENTFORMS_them
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(200957), resourceCulture);
            }
        }

        public static string CLIENTFORMS_There_are_no_items_to_send_to_the_server
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(200990), resourceCulture);
            }
        }

        public static string CLIENTFORMS_There_has_been_an_error
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(201095), resourceCulture);
            }
        }

        public static string CLIENTFORMS_There_has_been_an_error_printing
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(201166), resourceCulture);
            }
        }

        public static string CLIENTFORMS_There_item_awaiting_upload_to_the
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(201255), resourceCulture);
            }
        }

        public static string CLIENTFORMS_There_was_an_error_adding_the
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(201346), resourceCulture);
            }
        }

        public static string CLIENTFORMS_There_was_an_error_processing_this
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(201429), resourceCulture);
            }
        }

        public static string CLIENTFORMS_There_was_an_error_processing_this1
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(201522), resourceCulture);
            }
        }

        public static string CLIENTFORMS_they
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(201617), resourceCulture);
            }
        }

        public static string CLIENTFORMS_This_document_is_incomplete_Are_you
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(201650), resourceCulture);
            }
        }

        public static string CLIENTFORMS_This_feature_is_not_implemented_It
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(201745), resourceCulture);
            }
        }

        public static string CLIENTFORMS_This_is_the_first_time_that_this_form
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(201838), resourceCulture);
            }
        }

        public static string CLIENTFORMS_This_job_has_been_copied_to_the_user
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(201937), resourceCulture);
            }
        }

        public static string CLIENTFORMS_This_mail_address_does_not_appear_to_be
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(202034), resourceCulture);
            }
        }

        public static string CLIENTFORMS_This_value_cannot_be_greater_than
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(202137), resourceCulture);
            }
        }

        public static string CLIENTFORMS_This_value_cannot_be_less_than
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(202228), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Timescale
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(202313), resourceCulture);
            }
        }

        public static string CLIENTFORMS_timescale_exists_without_finding_or
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(202356), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Unable_to_find_any_user_information_If
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(202451), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Unable_to_find_values_for_all_of_the
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(202552), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Unable_to_load_the_annotated_image
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(202649), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Unable_to_run_this_option_please
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(202742), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Update_completed_successfully
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(202831), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Uploading_results_to_web_site
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(202914), resourceCulture);
            }
        }

        public static string CLIENTFORMS_use
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(202997), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Username1
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(203028), resourceCulture);
            }
        }

        public static string CLIENTFORMS_when_complete
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(203071), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Work_List_changes
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(203122), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Would_you_like_to_try_this_username
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(203181), resourceCulture);
            }
        }

        public static string CLIENTFORMS_Yes
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(203276), resourceCulture);
            }
        }

        public static string CLIENTFORMS_You_can_enter_new_values_for_both_the
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(203307), resourceCulture);
            }
        }

        public static string CLIENTFORMS_You_cannot_delete_the_only_row_in_table
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(203406), resourceCulture);
            }
        }

        public static string CLIENTFORMS_You_have
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(203509), resourceCulture);
            }
        }

        public static string CLIENTFORMS_You_have_not_specified_both_hours_and
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(203550), resourceCulture);
            }
        }

        public static string CLIENTFORMS_You_have_scanned_item_this_does_not
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(203649), resourceCulture);
            }
        }

        public static string CLIENTFORMS_You_must_enter_at_least_characters_in
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(203744), resourceCulture);
            }
        }

        public static string CLIENTFORMS_You_must_enter_the_full_amount_with
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(203843), resourceCulture);
            }
        }

        public static string CLIENTFORMS_You_must_select_at_least_one_form_to
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(203938), resourceCulture);
            }
        }

        public static string CLIENTFORMS_You_must_specify_quantity_of_at_least
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(204035), resourceCulture);
            }
        }

        public static string CLIENTFORMS_You_must_specify_value_for_all
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(204134), resourceCulture);
            }
        }

        public static string String211
        {
            get
            {
                return ResourceManager.GetString(StringDecoder.DecodeString(204219), resourceCulture);
            }
        }
    }
}
