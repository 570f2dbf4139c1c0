#pragma warning disable 1591

namespace ZENVERO.Languages.Resx {
    using System;
    
    
    /// <summary>
    ///Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis exécutez de nouveau ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class localisation_ko_KR {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal localisation_ko_KR() {
        }
        
        /// <summary>
        ///Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZENVERO.Languages.Resx.localisation-ko-KR", typeof(localisation_ko_KR).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string About_CloseButton_Text {
            get {
                return ResourceManager.GetString("About.CloseButton.Text", resourceCulture);
            }
        }
        
        internal static string About_Message {
            get {
                return ResourceManager.GetString("About.Message", resourceCulture);
            }
        }
        
        internal static string About_title {
            get {
                return ResourceManager.GetString("About.title", resourceCulture);
            }
        }
        
        internal static string About_Version_Text {
            get {
                return ResourceManager.GetString("About.Version.Text", resourceCulture);
            }
        }
        
        internal static string add_location_Plans_Select_Text {
            get {
                return ResourceManager.GetString("add_location.Plans.Select.Text", resourceCulture);
            }
        }
        
        internal static string add_location_Plans_Select_Title {
            get {
                return ResourceManager.GetString("add_location.Plans.Select.Title", resourceCulture);
            }
        }
        
        internal static string add_location_source_info {
            get {
                return ResourceManager.GetString("add_location.source.info", resourceCulture);
            }
        }
        
        internal static string add_location_use_current_file {
            get {
                return ResourceManager.GetString("add_location.use_current_file", resourceCulture);
            }
        }
        
        internal static string alert_use_plan_items_description_with_items {
            get {
                return ResourceManager.GetString("alert.use_plan.items.description_with_items", resourceCulture);
            }
        }
        
        internal static string alert_use_plan_items_description_without_items {
            get {
                return ResourceManager.GetString("alert.use_plan.items.description_without_items", resourceCulture);
            }
        }
        
        internal static string alert_use_plan_items_title {
            get {
                return ResourceManager.GetString("alert.use_plan.items.title", resourceCulture);
            }
        }
        
        internal static string AnErrorOccured {
            get {
                return ResourceManager.GetString("AnErrorOccured", resourceCulture);
            }
        }
        
        internal static string authentication_account_creation_back {
            get {
                return ResourceManager.GetString("authentication.account_creation.back", resourceCulture);
            }
        }
        
        internal static string authentication_account_creation_button {
            get {
                return ResourceManager.GetString("authentication.account_creation.button", resourceCulture);
            }
        }
        
        internal static string authentication_account_creation_description {
            get {
                return ResourceManager.GetString("authentication.account_creation.description", resourceCulture);
            }
        }
        
        internal static string authentication_account_creation_first_name {
            get {
                return ResourceManager.GetString("authentication.account_creation.first_name", resourceCulture);
            }
        }
        
        internal static string authentication_account_creation_last_name {
            get {
                return ResourceManager.GetString("authentication.account_creation.last_name", resourceCulture);
            }
        }
        
        internal static string authentication_account_creation_organization_placeholder {
            get {
                return ResourceManager.GetString("authentication.account_creation.organization_placeholder", resourceCulture);
            }
        }
        
        internal static string authentication_account_creation_organization_title {
            get {
                return ResourceManager.GetString("authentication.account_creation.organization_title", resourceCulture);
            }
        }
        
        internal static string authentication_account_creation_password {
            get {
                return ResourceManager.GetString("authentication.account_creation.password", resourceCulture);
            }
        }
        
        internal static string authentication_account_creation_password_rules {
            get {
                return ResourceManager.GetString("authentication.account_creation.password_rules", resourceCulture);
            }
        }
        
        internal static string authentication_account_creation_privacy_policies {
            get {
                return ResourceManager.GetString("authentication.account_creation.privacy_policies", resourceCulture);
            }
        }
        
        internal static string authentication_account_creation_profile_title {
            get {
                return ResourceManager.GetString("authentication.account_creation.profile_title", resourceCulture);
            }
        }
        
        internal static string authentication_account_creation_title {
            get {
                return ResourceManager.GetString("authentication.account_creation.title", resourceCulture);
            }
        }
        
        internal static string authentication_account_information1 {
            get {
                return ResourceManager.GetString("authentication.account_information1", resourceCulture);
            }
        }
        
        internal static string authentication_account_information2 {
            get {
                return ResourceManager.GetString("authentication.account_information2", resourceCulture);
            }
        }
        
        internal static string authentication_account_information3 {
            get {
                return ResourceManager.GetString("authentication.account_information3", resourceCulture);
            }
        }
        
        internal static string authentication_blocked_account_button {
            get {
                return ResourceManager.GetString("authentication.blocked_account.button", resourceCulture);
            }
        }
        
        internal static string authentication_blocked_account_description {
            get {
                return ResourceManager.GetString("authentication.blocked_account.description", resourceCulture);
            }
        }
        
        internal static string authentication_blocked_account_title {
            get {
                return ResourceManager.GetString("authentication.blocked_account.title", resourceCulture);
            }
        }
        
        internal static string authentication_deactivated_account_button {
            get {
                return ResourceManager.GetString("authentication.deactivated_account.button", resourceCulture);
            }
        }
        
        internal static string authentication_deactivated_account_description {
            get {
                return ResourceManager.GetString("authentication.deactivated_account.description", resourceCulture);
            }
        }
        
        internal static string authentication_deactivated_account_title {
            get {
                return ResourceManager.GetString("authentication.deactivated_account.title", resourceCulture);
            }
        }
        
        internal static string authentication_email_sent_back {
            get {
                return ResourceManager.GetString("authentication.email_sent.back", resourceCulture);
            }
        }
        
        internal static string authentication_email_sent_button {
            get {
                return ResourceManager.GetString("authentication.email_sent.button", resourceCulture);
            }
        }
        
        internal static string authentication_email_sent_description {
            get {
                return ResourceManager.GetString("authentication.email_sent.description", resourceCulture);
            }
        }
        
        internal static string authentication_email_sent_title {
            get {
                return ResourceManager.GetString("authentication.email_sent.title", resourceCulture);
            }
        }
        
        internal static string authentication_error_account_button {
            get {
                return ResourceManager.GetString("authentication.error_account.button", resourceCulture);
            }
        }
        
        internal static string authentication_error_account_message {
            get {
                return ResourceManager.GetString("authentication.error_account.message", resourceCulture);
            }
        }
        
        internal static string authentication_error_account_title {
            get {
                return ResourceManager.GetString("authentication.error_account.title", resourceCulture);
            }
        }
        
        internal static string authentication_forgot_password_back {
            get {
                return ResourceManager.GetString("authentication.forgot_password.back", resourceCulture);
            }
        }
        
        internal static string authentication_forgot_password_continue {
            get {
                return ResourceManager.GetString("authentication.forgot_password.continue", resourceCulture);
            }
        }
        
        internal static string authentication_forgot_password_description {
            get {
                return ResourceManager.GetString("authentication.forgot_password.description", resourceCulture);
            }
        }
        
        internal static string authentication_forgot_password_placeholder {
            get {
                return ResourceManager.GetString("authentication.forgot_password.placeholder", resourceCulture);
            }
        }
        
        internal static string authentication_forgot_password_title {
            get {
                return ResourceManager.GetString("authentication.forgot_password.title", resourceCulture);
            }
        }
        
        internal static string authentication_no_authorization_button {
            get {
                return ResourceManager.GetString("authentication.no_authorization.button", resourceCulture);
            }
        }
        
        internal static string authentication_no_authorization_description {
            get {
                return ResourceManager.GetString("authentication.no_authorization.description", resourceCulture);
            }
        }
        
        internal static string authentication_no_authorization_title {
            get {
                return ResourceManager.GetString("authentication.no_authorization.title", resourceCulture);
            }
        }
        
        internal static string authentication_sign_in_browser_in_progress {
            get {
                return ResourceManager.GetString("authentication.sign_in.browser.in_progress", resourceCulture);
            }
        }
        
        internal static string authentication_sign_in_password_back {
            get {
                return ResourceManager.GetString("authentication.sign_in_password.back", resourceCulture);
            }
        }
        
        internal static string authentication_sign_in_password_button {
            get {
                return ResourceManager.GetString("authentication.sign_in_password.button", resourceCulture);
            }
        }
        
        internal static string authentication_sign_in_password_description {
            get {
                return ResourceManager.GetString("authentication.sign_in_password.description", resourceCulture);
            }
        }
        
        internal static string authentication_sign_in_password_forgot_password {
            get {
                return ResourceManager.GetString("authentication.sign_in_password.forgot_password", resourceCulture);
            }
        }
        
        internal static string authentication_sign_in_password_password_field_placeholder {
            get {
                return ResourceManager.GetString("authentication.sign_in_password.password_field_placeholder", resourceCulture);
            }
        }
        
        internal static string authentication_sign_in_password_title {
            get {
                return ResourceManager.GetString("authentication.sign_in_password.title", resourceCulture);
            }
        }
        
        internal static string authentication_sign_in_password_wrong_password {
            get {
                return ResourceManager.GetString("authentication.sign_in_password.wrong_password", resourceCulture);
            }
        }
        
        internal static string authentication_splashscreen_version {
            get {
                return ResourceManager.GetString("authentication.splashscreen.version", resourceCulture);
            }
        }
        
        internal static string authentication_success_back {
            get {
                return ResourceManager.GetString("authentication.success.back", resourceCulture);
            }
        }
        
        internal static string authentication_success_browser_description {
            get {
                return ResourceManager.GetString("authentication.success.browser.description", resourceCulture);
            }
        }
        
        internal static string authentication_success_button {
            get {
                return ResourceManager.GetString("authentication.success.button", resourceCulture);
            }
        }
        
        internal static string authentication_success_description {
            get {
                return ResourceManager.GetString("authentication.success.description", resourceCulture);
            }
        }
        
        internal static string authentication_success_title {
            get {
                return ResourceManager.GetString("authentication.success.title", resourceCulture);
            }
        }
        
        internal static string authentication_title {
            get {
                return ResourceManager.GetString("authentication.title", resourceCulture);
            }
        }
        
        internal static string authentication_welcome_apple_connect {
            get {
                return ResourceManager.GetString("authentication.welcome.apple_connect", resourceCulture);
            }
        }
        
        internal static string authentication_welcome_button {
            get {
                return ResourceManager.GetString("authentication.welcome.button", resourceCulture);
            }
        }
        
        internal static string authentication_welcome_cad_title {
            get {
                return ResourceManager.GetString("authentication.welcome.cad.title", resourceCulture);
            }
        }
        
        internal static string authentication_welcome_description {
            get {
                return ResourceManager.GetString("authentication.welcome.description", resourceCulture);
            }
        }
        
        internal static string authentication_welcome_email_placeholder {
            get {
                return ResourceManager.GetString("authentication.welcome.email_placeholder", resourceCulture);
            }
        }
        
        internal static string authentication_welcome_google_connect {
            get {
                return ResourceManager.GetString("authentication.welcome.google_connect", resourceCulture);
            }
        }
        
        internal static string authentication_welcome_microsoft_connect {
            get {
                return ResourceManager.GetString("authentication.welcome.microsoft_connect", resourceCulture);
            }
        }
        
        internal static string authentication_welcome_or {
            get {
                return ResourceManager.GetString("authentication.welcome.or", resourceCulture);
            }
        }
        
        internal static string authentication_welcome_revit_title {
            get {
                return ResourceManager.GetString("authentication.welcome.revit.title", resourceCulture);
            }
        }
        
        internal static string Avert_Modal_Cancel_Text {
            get {
                return ResourceManager.GetString("Avert.Modal.Cancel.Text", resourceCulture);
            }
        }
        
        internal static string Avert_Modal_Continue_Text {
            get {
                return ResourceManager.GetString("Avert.Modal.Continue.Text", resourceCulture);
            }
        }
        
        internal static string cad_no_workspace {
            get {
                return ResourceManager.GetString("cad.no_workspace", resourceCulture);
            }
        }
        
        internal static string cad_workspace {
            get {
                return ResourceManager.GetString("cad.workspace", resourceCulture);
            }
        }
        
        internal static string commands_automatic_texts_default_name {
            get {
                return ResourceManager.GetString("commands.automatic_texts.default_name", resourceCulture);
            }
        }
        
        internal static string commands_automatic_texts_zone_name {
            get {
                return ResourceManager.GetString("commands.automatic_texts.zone_name", resourceCulture);
            }
        }
        
        internal static string Commands_Enter_Quotation {
            get {
                return ResourceManager.GetString("Commands.Enter.Quotation", resourceCulture);
            }
        }
        
        internal static string commands_fillcolor_ask_rgb {
            get {
                return ResourceManager.GetString("commands.fillcolor.ask_rgb", resourceCulture);
            }
        }
        
        internal static string commands_measure_check {
            get {
                return ResourceManager.GetString("commands.measure.check", resourceCulture);
            }
        }
        
        internal static string commands_measure_error_description {
            get {
                return ResourceManager.GetString("commands.measure.error.description", resourceCulture);
            }
        }
        
        internal static string commands_measure_error_title {
            get {
                return ResourceManager.GetString("commands.measure.error.title", resourceCulture);
            }
        }
        
        internal static string commands_measure_unit {
            get {
                return ResourceManager.GetString("commands.measure.unit", resourceCulture);
            }
        }
        
        internal static string commands_project_openbyid_forbidden {
            get {
                return ResourceManager.GetString("commands.project.openbyid.forbidden", resourceCulture);
            }
        }
        
        internal static string commands_project_openbyid_text {
            get {
                return ResourceManager.GetString("commands.project.openbyid.text", resourceCulture);
            }
        }
        
        internal static string commands_project_openbyid_title {
            get {
                return ResourceManager.GetString("commands.project.openbyid.title", resourceCulture);
            }
        }
        
        internal static string commands_run_need_measure {
            get {
                return ResourceManager.GetString("commands.run.need_measure", resourceCulture);
            }
        }
        
        internal static string commands_run_need_zoning_file {
            get {
                return ResourceManager.GetString("commands.run.need_zoning_file", resourceCulture);
            }
        }
        
        internal static string commands_select_entities_to_align {
            get {
                return ResourceManager.GetString("commands.select.entities_to_align", resourceCulture);
            }
        }
        
        internal static string commands_select_invalid {
            get {
                return ResourceManager.GetString("commands.select.invalid", resourceCulture);
            }
        }
        
        internal static string commands_select_island {
            get {
                return ResourceManager.GetString("commands.select.island", resourceCulture);
            }
        }
        
        internal static string commands_select_pair_of_point_ask_first {
            get {
                return ResourceManager.GetString("commands.select.pair_of_point.ask_first", resourceCulture);
            }
        }
        
        internal static string commands_select_pair_of_point_ask_second {
            get {
                return ResourceManager.GetString("commands.select.pair_of_point.ask_second", resourceCulture);
            }
        }
        
        internal static string commands_select_point {
            get {
                return ResourceManager.GetString("commands.select.point", resourceCulture);
            }
        }
        
        internal static string commands_select_polyline {
            get {
                return ResourceManager.GetString("commands.select.polyline", resourceCulture);
            }
        }
        
        internal static string Commands_Select_Quotation {
            get {
                return ResourceManager.GetString("Commands.Select.Quotation", resourceCulture);
            }
        }
        
        internal static string commands_select_text {
            get {
                return ResourceManager.GetString("commands.select.text", resourceCulture);
            }
        }
        
        internal static string commands_select_text_to_copy {
            get {
                return ResourceManager.GetString("commands.select.text_to_copy", resourceCulture);
            }
        }
        
        internal static string commands_select_text_to_merge {
            get {
                return ResourceManager.GetString("commands.select.text_to_merge", resourceCulture);
            }
        }
        
        internal static string commands_select_wrong {
            get {
                return ResourceManager.GetString("commands.select.wrong", resourceCulture);
            }
        }
        
        internal static string Copy_Zip_Ok {
            get {
                return ResourceManager.GetString("Copy.Zip.Ok", resourceCulture);
            }
        }
        
        internal static string Copy_Zip_Text {
            get {
                return ResourceManager.GetString("Copy.Zip.Text", resourceCulture);
            }
        }
        
        internal static string Copy_Zip_Zoning_Text {
            get {
                return ResourceManager.GetString("Copy.Zip.Zoning.Text", resourceCulture);
            }
        }
        
        internal static string BelnovikOneHelpCenterUrl {
            get {
                return ResourceManager.GetString("BelnovikOneHelpCenterUrl", resourceCulture);
            }
        }
        
        internal static string BelnovikUrl {
            get {
                return ResourceManager.GetString("BelnovikUrl", resourceCulture);
            }
        }
        
        internal static string GenA0_Error_description {
            get {
                return ResourceManager.GetString("GenA0.Error.description", resourceCulture);
            }
        }
        
        internal static string GenA0_Error_description1 {
            get {
                return ResourceManager.GetString("GenA0.Error.description1", resourceCulture);
            }
        }
        
        internal static string GenA0_Error_message {
            get {
                return ResourceManager.GetString("GenA0.Error.message", resourceCulture);
            }
        }
        
        internal static string GenA0_Error_title {
            get {
                return ResourceManager.GetString("GenA0.Error.title", resourceCulture);
            }
        }
        
        internal static string global_actions_select_all {
            get {
                return ResourceManager.GetString("global.actions.select_all", resourceCulture);
            }
        }
        
        internal static string global_actions_unselect_all {
            get {
                return ResourceManager.GetString("global.actions.unselect_all", resourceCulture);
            }
        }
        
        internal static string global_close {
            get {
                return ResourceManager.GetString("global.close", resourceCulture);
            }
        }
        
        internal static string global_error_command_in_progress_description {
            get {
                return ResourceManager.GetString("global.error.command_in_progress.description", resourceCulture);
            }
        }
        
        internal static string global_error_command_in_progress_title {
            get {
                return ResourceManager.GetString("global.error.command_in_progress.title", resourceCulture);
            }
        }
        
        internal static string global_error_title {
            get {
                return ResourceManager.GetString("global.error.title", resourceCulture);
            }
        }
        
        internal static string global_http_error_badgateway_description {
            get {
                return ResourceManager.GetString("global.http_error.badgateway.description", resourceCulture);
            }
        }
        
        internal static string global_http_error_badgateway_title {
            get {
                return ResourceManager.GetString("global.http_error.badgateway.title", resourceCulture);
            }
        }
        
        internal static string global_http_error_badrequest_description {
            get {
                return ResourceManager.GetString("global.http_error.badrequest.description", resourceCulture);
            }
        }
        
        internal static string global_http_error_badrequest_title {
            get {
                return ResourceManager.GetString("global.http_error.badrequest.title", resourceCulture);
            }
        }
        
        internal static string global_http_error_conflict_description {
            get {
                return ResourceManager.GetString("global.http_error.conflict.description", resourceCulture);
            }
        }
        
        internal static string global_http_error_conflict_title {
            get {
                return ResourceManager.GetString("global.http_error.conflict.title", resourceCulture);
            }
        }
        
        internal static string global_http_error_forbidden_description {
            get {
                return ResourceManager.GetString("global.http_error.forbidden.description", resourceCulture);
            }
        }
        
        internal static string global_http_error_forbidden_title {
            get {
                return ResourceManager.GetString("global.http_error.forbidden.title", resourceCulture);
            }
        }
        
        internal static string global_http_error_hostunreachable_description {
            get {
                return ResourceManager.GetString("global.http_error.hostunreachable.description", resourceCulture);
            }
        }
        
        internal static string global_http_error_hostunreachable_title {
            get {
                return ResourceManager.GetString("global.http_error.hostunreachable.title", resourceCulture);
            }
        }
        
        internal static string global_http_error_internalservererror_description {
            get {
                return ResourceManager.GetString("global.http_error.internalservererror.description", resourceCulture);
            }
        }
        
        internal static string global_http_error_internalservererror_title {
            get {
                return ResourceManager.GetString("global.http_error.internalservererror.title", resourceCulture);
            }
        }
        
        internal static string global_http_error_nameresolutionfailure_description {
            get {
                return ResourceManager.GetString("global.http_error.nameresolutionfailure.description", resourceCulture);
            }
        }
        
        internal static string global_http_error_nameresolutionfailure_title {
            get {
                return ResourceManager.GetString("global.http_error.nameresolutionfailure.title", resourceCulture);
            }
        }
        
        internal static string global_http_error_notfound_description {
            get {
                return ResourceManager.GetString("global.http_error.notfound.description", resourceCulture);
            }
        }
        
        internal static string global_http_error_notfound_title {
            get {
                return ResourceManager.GetString("global.http_error.notfound.title", resourceCulture);
            }
        }
        
        internal static string global_http_error_serviceunavailable_description {
            get {
                return ResourceManager.GetString("global.http_error.serviceunavailable.description", resourceCulture);
            }
        }
        
        internal static string global_http_error_serviceunavailable_title {
            get {
                return ResourceManager.GetString("global.http_error.serviceunavailable.title", resourceCulture);
            }
        }
        
        internal static string global_http_error_timedout_description {
            get {
                return ResourceManager.GetString("global.http_error.timedout.description", resourceCulture);
            }
        }
        
        internal static string global_http_error_timedout_title {
            get {
                return ResourceManager.GetString("global.http_error.timedout.title", resourceCulture);
            }
        }
        
        internal static string global_http_error_title {
            get {
                return ResourceManager.GetString("global.http_error.title", resourceCulture);
            }
        }
        
        internal static string global_http_error_unauthorized_description {
            get {
                return ResourceManager.GetString("global.http_error.unauthorized.description", resourceCulture);
            }
        }
        
        internal static string global_http_error_unauthorized_title {
            get {
                return ResourceManager.GetString("global.http_error.unauthorized.title", resourceCulture);
            }
        }
        
        internal static string global_network_error_description {
            get {
                return ResourceManager.GetString("global.network_error.description", resourceCulture);
            }
        }
        
        internal static string global_network_error_title {
            get {
                return ResourceManager.GetString("global.network_error.title", resourceCulture);
            }
        }
        
        internal static string global_update {
            get {
                return ResourceManager.GetString("global.update", resourceCulture);
            }
        }
        
        internal static string global_update_description {
            get {
                return ResourceManager.GetString("global.update.description", resourceCulture);
            }
        }
        
        internal static string global_update_release {
            get {
                return ResourceManager.GetString("global.update.release", resourceCulture);
            }
        }
        
        internal static string global_update_release_url {
            get {
                return ResourceManager.GetString("global.update.release.url", resourceCulture);
            }
        }
        
        internal static string global_update_title {
            get {
                return ResourceManager.GetString("global.update.title", resourceCulture);
            }
        }
        
        internal static string global_update_url {
            get {
                return ResourceManager.GetString("global.update.url", resourceCulture);
            }
        }
        
        internal static string ImportRevitError1 {
            get {
                return ResourceManager.GetString("ImportRevitError1", resourceCulture);
            }
        }
        
        internal static string ImportRevitError2 {
            get {
                return ResourceManager.GetString("ImportRevitError2", resourceCulture);
            }
        }
        
        internal static string ImportRevitError3 {
            get {
                return ResourceManager.GetString("ImportRevitError3", resourceCulture);
            }
        }
        
        internal static string ImportRevitError4 {
            get {
                return ResourceManager.GetString("ImportRevitError4", resourceCulture);
            }
        }
        
        internal static string ImportRevitErrorMessage {
            get {
                return ResourceManager.GetString("ImportRevitErrorMessage", resourceCulture);
            }
        }
        
        internal static string ImportRevitErrorTitle {
            get {
                return ResourceManager.GetString("ImportRevitErrorTitle", resourceCulture);
            }
        }
        
        internal static string ImportRevitJsonChoiceFilter {
            get {
                return ResourceManager.GetString("ImportRevitJsonChoiceFilter", resourceCulture);
            }
        }
        
        internal static string ImportRevitJsonChoiceTitle {
            get {
                return ResourceManager.GetString("ImportRevitJsonChoiceTitle", resourceCulture);
            }
        }
        
        internal static string ImportRevitLevelChoice {
            get {
                return ResourceManager.GetString("ImportRevitLevelChoice", resourceCulture);
            }
        }
        
        internal static string ImportRevitSectorChoice {
            get {
                return ResourceManager.GetString("ImportRevitSectorChoice", resourceCulture);
            }
        }
        
        internal static string items_set_assigned_to_company_error_forbidden_description {
            get {
                return ResourceManager.GetString("items.set_assigned_to_company.error.forbidden.description", resourceCulture);
            }
        }
        
        internal static string items_set_assigned_to_company_error_forbidden_message {
            get {
                return ResourceManager.GetString("items.set_assigned_to_company.error.forbidden.message", resourceCulture);
            }
        }
        
        internal static string items_set_assigned_to_company_error_forbidden_title {
            get {
                return ResourceManager.GetString("items.set_assigned_to_company.error.forbidden.title", resourceCulture);
            }
        }
        
        internal static string items_set_assigned_to_error_forbidden_description {
            get {
                return ResourceManager.GetString("items.set_assigned_to.error.forbidden.description", resourceCulture);
            }
        }
        
        internal static string items_set_assigned_to_error_forbidden_message {
            get {
                return ResourceManager.GetString("items.set_assigned_to.error.forbidden.message", resourceCulture);
            }
        }
        
        internal static string items_set_assigned_to_error_forbidden_title {
            get {
                return ResourceManager.GetString("items.set_assigned_to.error.forbidden.title", resourceCulture);
            }
        }
        
        internal static string items_set_phase_error_forbidden_description {
            get {
                return ResourceManager.GetString("items.set_phase.error.forbidden.description", resourceCulture);
            }
        }
        
        internal static string items_set_phase_error_forbidden_message {
            get {
                return ResourceManager.GetString("items.set_phase.error.forbidden.message", resourceCulture);
            }
        }
        
        internal static string items_set_phase_error_forbidden_title {
            get {
                return ResourceManager.GetString("items.set_phase.error.forbidden.title", resourceCulture);
            }
        }
        
        internal static string lateral_bar_empty_button {
            get {
                return ResourceManager.GetString("lateral_bar.empty.button", resourceCulture);
            }
        }
        
        internal static string lateral_bar_empty_description {
            get {
                return ResourceManager.GetString("lateral_bar.empty.description", resourceCulture);
            }
        }
        
        internal static string lateral_bar_empty_title {
            get {
                return ResourceManager.GetString("lateral_bar.empty.title", resourceCulture);
            }
        }
        
        internal static string lateral_bar_title {
            get {
                return ResourceManager.GetString("lateral_bar.title", resourceCulture);
            }
        }
        
        internal static string LayerChoice_ButtonCancel {
            get {
                return ResourceManager.GetString("LayerChoice.ButtonCancel", resourceCulture);
            }
        }
        
        internal static string LayerChoice_ButtonOk {
            get {
                return ResourceManager.GetString("LayerChoice.ButtonOk", resourceCulture);
            }
        }
        
        internal static string LayerChoice_ColFolder {
            get {
                return ResourceManager.GetString("LayerChoice.ColFolder", resourceCulture);
            }
        }
        
        internal static string LayerChoice_ColMaster {
            get {
                return ResourceManager.GetString("LayerChoice.ColMaster", resourceCulture);
            }
        }
        
        internal static string LayerChoice_ColSel {
            get {
                return ResourceManager.GetString("LayerChoice.ColSel", resourceCulture);
            }
        }
        
        internal static string LayerChoice_Title {
            get {
                return ResourceManager.GetString("LayerChoice.Title", resourceCulture);
            }
        }
        
        internal static string layers_add_layer {
            get {
                return ResourceManager.GetString("layers.add_layer", resourceCulture);
            }
        }
        
        internal static string layers_add_layer_popin_add {
            get {
                return ResourceManager.GetString("layers.add_layer_popin.add", resourceCulture);
            }
        }
        
        internal static string layers_add_layer_popin_add_and_continue {
            get {
                return ResourceManager.GetString("layers.add_layer_popin.add_and_continue", resourceCulture);
            }
        }
        
        internal static string layers_add_layer_popin_cancel {
            get {
                return ResourceManager.GetString("layers.add_layer_popin.cancel", resourceCulture);
            }
        }
        
        internal static string layers_add_layer_popin_dropfile_description {
            get {
                return ResourceManager.GetString("layers.add_layer_popin.dropfile_description", resourceCulture);
            }
        }
        
        internal static string layers_add_layer_popin_dropfile_title {
            get {
                return ResourceManager.GetString("layers.add_layer_popin.dropfile_title", resourceCulture);
            }
        }
        
        internal static string layers_add_layer_popin_file_type {
            get {
                return ResourceManager.GetString("layers.add_layer_popin.file_type", resourceCulture);
            }
        }
        
        internal static string layers_add_layer_popin_name_field {
            get {
                return ResourceManager.GetString("layers.add_layer_popin.name_field", resourceCulture);
            }
        }
        
        internal static string layers_add_layer_popin_title {
            get {
                return ResourceManager.GetString("layers.add_layer_popin.title", resourceCulture);
            }
        }
        
        internal static string layers_add_location_button {
            get {
                return ResourceManager.GetString("layers.add_location_button", resourceCulture);
            }
        }
        
        internal static string layers_back_button {
            get {
                return ResourceManager.GetString("layers.back_button", resourceCulture);
            }
        }
        
        internal static string layers_edit_source_files_popin_cancel {
            get {
                return ResourceManager.GetString("layers.edit_source_files_popin.cancel", resourceCulture);
            }
        }
        
        internal static string layers_edit_source_files_popin_done {
            get {
                return ResourceManager.GetString("layers.edit_source_files_popin.done", resourceCulture);
            }
        }
        
        internal static string layers_edit_source_files_popin_dropfiles_description {
            get {
                return ResourceManager.GetString("layers.edit_source_files_popin.dropfiles_description", resourceCulture);
            }
        }
        
        internal static string layers_edit_source_files_popin_dropfiles_file_type {
            get {
                return ResourceManager.GetString("layers.edit_source_files_popin.dropfiles_file_type", resourceCulture);
            }
        }
        
        internal static string layers_edit_source_files_popin_dropfiles_title {
            get {
                return ResourceManager.GetString("layers.edit_source_files_popin.dropfiles_title", resourceCulture);
            }
        }
        
        internal static string layers_edit_source_files_popin_title {
            get {
                return ResourceManager.GetString("layers.edit_source_files_popin.title", resourceCulture);
            }
        }
        
        internal static string layers_empty_zones_description {
            get {
                return ResourceManager.GetString("layers.empty_zones.description", resourceCulture);
            }
        }
        
        internal static string layers_empty_zones_title {
            get {
                return ResourceManager.GetString("layers.empty_zones.title", resourceCulture);
            }
        }
        
        internal static string Layers_Localisation_Type_Plan_SizeUnit {
            get {
                return ResourceManager.GetString("Layers.Localisation.Type.Plan.SizeUnit", resourceCulture);
            }
        }
        
        internal static string layers_master_plan {
            get {
                return ResourceManager.GetString("layers.master_plan", resourceCulture);
            }
        }
        
        internal static string layers_menu_delete {
            get {
                return ResourceManager.GetString("layers.menu.delete", resourceCulture);
            }
        }
        
        internal static string layers_menu_duplicate {
            get {
                return ResourceManager.GetString("layers.menu.duplicate", resourceCulture);
            }
        }
        
        internal static string layers_menu_edit_source_files {
            get {
                return ResourceManager.GetString("layers.menu.edit_source_files", resourceCulture);
            }
        }
        
        internal static string layers_menu_open {
            get {
                return ResourceManager.GetString("layers.menu.open", resourceCulture);
            }
        }
        
        internal static string layers_menu_publish_to_project {
            get {
                return ResourceManager.GetString("layers.menu.publish_to_project", resourceCulture);
            }
        }
        
        internal static string layers_menu_rename {
            get {
                return ResourceManager.GetString("layers.menu.rename", resourceCulture);
            }
        }
        
        internal static string layers_menu_run_quality_check {
            get {
                return ResourceManager.GetString("layers.menu.run_quality_check", resourceCulture);
            }
        }
        
        internal static string layers_menu_search {
            get {
                return ResourceManager.GetString("layers.menu.search", resourceCulture);
            }
        }
        
        internal static string layers_menu_sort_zones {
            get {
                return ResourceManager.GetString("layers.menu.sort.zones", resourceCulture);
            }
        }
        
        internal static string layers_modal_files_to_upload {
            get {
                return ResourceManager.GetString("layers.modal_files_to_upload", resourceCulture);
            }
        }
        
        internal static string location_action_go_to_linked_plan {
            get {
                return ResourceManager.GetString("location_action.go_to_linked_plan", resourceCulture);
            }
        }
        
        internal static string location_action_go_to_linked_plan_error_description {
            get {
                return ResourceManager.GetString("location_action.go_to_linked_plan.error.description", resourceCulture);
            }
        }
        
        internal static string location_action_go_to_linked_plan_error_message_1 {
            get {
                return ResourceManager.GetString("location_action.go_to_linked_plan.error.message.1", resourceCulture);
            }
        }
        
        internal static string location_action_go_to_linked_plan_error_message_2 {
            get {
                return ResourceManager.GetString("location_action.go_to_linked_plan.error.message.2", resourceCulture);
            }
        }
        
        internal static string location_action_go_to_linked_plan_error_title {
            get {
                return ResourceManager.GetString("location_action.go_to_linked_plan.error.title", resourceCulture);
            }
        }
        
        internal static string location_action_go_to_linked_zone {
            get {
                return ResourceManager.GetString("location_action.go_to_linked_zone", resourceCulture);
            }
        }
        
        internal static string location_action_go_to_linked_zone_error_description {
            get {
                return ResourceManager.GetString("location_action.go_to_linked_zone.error.description", resourceCulture);
            }
        }
        
        internal static string location_action_go_to_linked_zone_error_message {
            get {
                return ResourceManager.GetString("location_action.go_to_linked_zone.error.message", resourceCulture);
            }
        }
        
        internal static string location_action_go_to_linked_zone_error_title {
            get {
                return ResourceManager.GetString("location_action.go_to_linked_zone.error.title", resourceCulture);
            }
        }
        
        internal static string location_action_zoom {
            get {
                return ResourceManager.GetString("location_action.zoom", resourceCulture);
            }
        }
        
        internal static string locations_list_locations_section {
            get {
                return ResourceManager.GetString("locations_list.locations_section", resourceCulture);
            }
        }
        
        internal static string locations_list_menu_generate_previews {
            get {
                return ResourceManager.GetString("locations_list.menu.generate_previews", resourceCulture);
            }
        }
        
        internal static string locations_list_menu_publish_previews {
            get {
                return ResourceManager.GetString("locations_list.menu.publish_previews", resourceCulture);
            }
        }
        
        internal static string locations_list_zoning_section {
            get {
                return ResourceManager.GetString("locations_list.zoning_section", resourceCulture);
            }
        }
        
        internal static string locations_menu_action_button {
            get {
                return ResourceManager.GetString("locations_menu.action_button", resourceCulture);
            }
        }
        
        internal static string LoginLogout {
            get {
                return ResourceManager.GetString("LoginLogout", resourceCulture);
            }
        }
        
        internal static string LoginLogoutMsg1 {
            get {
                return ResourceManager.GetString("LoginLogoutMsg1", resourceCulture);
            }
        }
        
        internal static string LoginLogoutMsg3 {
            get {
                return ResourceManager.GetString("LoginLogoutMsg3", resourceCulture);
            }
        }
        
        internal static string LoginLogoutMsg4 {
            get {
                return ResourceManager.GetString("LoginLogoutMsg4", resourceCulture);
            }
        }
        
        internal static string LoginPanel3Msg014 {
            get {
                return ResourceManager.GetString("LoginPanel3Msg014", resourceCulture);
            }
        }
        
        internal static string modules_filter_description {
            get {
                return ResourceManager.GetString("modules.filter_description", resourceCulture);
            }
        }
        
        internal static string modules_filter_options_all {
            get {
                return ResourceManager.GetString("modules.filter_options_all", resourceCulture);
            }
        }
        
        internal static string modules_filter_title {
            get {
                return ResourceManager.GetString("modules.filter_title", resourceCulture);
            }
        }
        
        internal static string palet_assignee {
            get {
                return ResourceManager.GetString("palet.assignee", resourceCulture);
            }
        }
        
        internal static string palet_button {
            get {
                return ResourceManager.GetString("palet.button", resourceCulture);
            }
        }
        
        internal static string palet_common_observation {
            get {
                return ResourceManager.GetString("palet.common_observation", resourceCulture);
            }
        }
        
        internal static string palet_company {
            get {
                return ResourceManager.GetString("palet.company", resourceCulture);
            }
        }
        
        internal static string palet_due_date {
            get {
                return ResourceManager.GetString("palet.due_date", resourceCulture);
            }
        }
        
        internal static string palet_empty_no_assignee {
            get {
                return ResourceManager.GetString("palet.empty.no_assignee", resourceCulture);
            }
        }
        
        internal static string palet_empty_no_company {
            get {
                return ResourceManager.GetString("palet.empty.no_company", resourceCulture);
            }
        }
        
        internal static string palet_empty_no_due_date {
            get {
                return ResourceManager.GetString("palet.empty.no_due_date", resourceCulture);
            }
        }
        
        internal static string palet_empty_no_phase {
            get {
                return ResourceManager.GetString("palet.empty.no_phase", resourceCulture);
            }
        }
        
        internal static string palet_empty_no_status {
            get {
                return ResourceManager.GetString("palet.empty.no_status", resourceCulture);
            }
        }
        
        internal static string palet_form_template {
            get {
                return ResourceManager.GetString("palet.form_template", resourceCulture);
            }
        }
        
        internal static string palet_inputbutton_label {
            get {
                return ResourceManager.GetString("palet.inputbutton.label", resourceCulture);
            }
        }
        
        internal static string palet_inputbutton_ok {
            get {
                return ResourceManager.GetString("palet.inputbutton.ok", resourceCulture);
            }
        }
        
        internal static string palet_IsLoading {
            get {
                return ResourceManager.GetString("palet.IsLoading", resourceCulture);
            }
        }
        
        internal static string palet_LastModif {
            get {
                return ResourceManager.GetString("palet.LastModif", resourceCulture);
            }
        }
        
        internal static string palet_LastModif_disabled {
            get {
                return ResourceManager.GetString("palet.LastModif.disabled", resourceCulture);
            }
        }
        
        internal static string palet_module {
            get {
                return ResourceManager.GetString("palet.module", resourceCulture);
            }
        }
        
        internal static string palet_phase {
            get {
                return ResourceManager.GetString("palet.phase", resourceCulture);
            }
        }
        
        internal static string palet_position {
            get {
                return ResourceManager.GetString("palet.position", resourceCulture);
            }
        }
        
        internal static string palet_position_button {
            get {
                return ResourceManager.GetString("palet.position.button", resourceCulture);
            }
        }
        
        internal static string palet_priority {
            get {
                return ResourceManager.GetString("palet.priority", resourceCulture);
            }
        }
        
        internal static string palet_statut {
            get {
                return ResourceManager.GetString("palet.statut", resourceCulture);
            }
        }
        
        internal static string palett_designation {
            get {
                return ResourceManager.GetString("palett.designation", resourceCulture);
            }
        }
        
        internal static string pin_preview_module {
            get {
                return ResourceManager.GetString("pin_preview.module", resourceCulture);
            }
        }
        
        internal static string plan_duplicate_name {
            get {
                return ResourceManager.GetString("plan.duplicate.name", resourceCulture);
            }
        }
        
        internal static string plan_items_count_info {
            get {
                return ResourceManager.GetString("plan.items_count_info", resourceCulture);
            }
        }
        
        internal static string plan_items_count_info2 {
            get {
                return ResourceManager.GetString("plan.items_count_info2", resourceCulture);
            }
        }
        
        internal static string Plan_Modal_Moveto_Reject_endMessage {
            get {
                return ResourceManager.GetString("Plan.Modal.Moveto.Reject.endMessage", resourceCulture);
            }
        }
        
        internal static string Plan_Modal_Moveto_Reject_Message1 {
            get {
                return ResourceManager.GetString("Plan.Modal.Moveto.Reject.Message1", resourceCulture);
            }
        }
        
        internal static string Plan_Modal_Moveto_Reject_Message2 {
            get {
                return ResourceManager.GetString("Plan.Modal.Moveto.Reject.Message2", resourceCulture);
            }
        }
        
        internal static string Plan_Modal_Moveto_Reject_Message3 {
            get {
                return ResourceManager.GetString("Plan.Modal.Moveto.Reject.Message3", resourceCulture);
            }
        }
        
        internal static string Plan_Modal_Moveto_Reject_Title {
            get {
                return ResourceManager.GetString("Plan.Modal.Moveto.Reject.Title", resourceCulture);
            }
        }
        
        internal static string plans_drag_error_cycle {
            get {
                return ResourceManager.GetString("plans.drag.error.cycle", resourceCulture);
            }
        }
        
        internal static string plans_drag_error_zone {
            get {
                return ResourceManager.GetString("plans.drag.error.zone", resourceCulture);
            }
        }
        
        internal static string plans_drag_result {
            get {
                return ResourceManager.GetString("plans.drag.result", resourceCulture);
            }
        }
        
        internal static string plans_localisations_label {
            get {
                return ResourceManager.GetString("plans.localisations.label", resourceCulture);
            }
        }
        
        internal static string plans_menu_create_partitioning {
            get {
                return ResourceManager.GetString("plans.menu.create_partitioning", resourceCulture);
            }
        }
        
        internal static string plans_menu_created_by {
            get {
                return ResourceManager.GetString("plans.menu.created_by", resourceCulture);
            }
        }
        
        internal static string plans_menu_edit_source_files {
            get {
                return ResourceManager.GetString("plans.menu.edit_source_files", resourceCulture);
            }
        }
        
        internal static string plans_modal_add_button {
            get {
                return ResourceManager.GetString("plans.modal.add_button", resourceCulture);
            }
        }
        
        internal static string plans_modal_add_location_fail_description {
            get {
                return ResourceManager.GetString("plans.modal.add_location.fail_description", resourceCulture);
            }
        }
        
        internal static string plans_modal_add_location_fail_title {
            get {
                return ResourceManager.GetString("plans.modal.add_location.fail_title", resourceCulture);
            }
        }
        
        internal static string plans_modal_add_location_title {
            get {
                return ResourceManager.GetString("plans.modal.add_location_title", resourceCulture);
            }
        }
        
        internal static string plans_modal_add_master_plan_title {
            get {
                return ResourceManager.GetString("plans.modal.add_master_plan_title", resourceCulture);
            }
        }
        
        internal static string plans_modal_cancel_button {
            get {
                return ResourceManager.GetString("plans.modal.cancel_button", resourceCulture);
            }
        }
        
        internal static string plans_modal_cancel_button_copy {
            get {
                return ResourceManager.GetString("plans.modal.cancel_button-copy", resourceCulture);
            }
        }
        
        internal static string plans_modal_create_button {
            get {
                return ResourceManager.GetString("plans.modal.create_button", resourceCulture);
            }
        }
        
        internal static string plans_modal_delete_button {
            get {
                return ResourceManager.GetString("plans.modal.delete_button", resourceCulture);
            }
        }
        
        internal static string plans_modal_delete_folder_with_items_description {
            get {
                return ResourceManager.GetString("plans.modal.delete_folder_with_items.description", resourceCulture);
            }
        }
        
        internal static string plans_modal_delete_folder_with_items_modal_title {
            get {
                return ResourceManager.GetString("plans.modal.delete_folder_with_items.modal_title", resourceCulture);
            }
        }
        
        internal static string plans_modal_delete_folder_with_items_title {
            get {
                return ResourceManager.GetString("plans.modal.delete_folder_with_items.title", resourceCulture);
            }
        }
        
        internal static string plans_modal_delete_localisation_description {
            get {
                return ResourceManager.GetString("plans.modal.delete_localisation.description", resourceCulture);
            }
        }
        
        internal static string plans_modal_delete_localisation_title {
            get {
                return ResourceManager.GetString("plans.modal.delete_localisation.title", resourceCulture);
            }
        }
        
        internal static string plans_modal_delete_master_message {
            get {
                return ResourceManager.GetString("plans.modal.delete_master.message", resourceCulture);
            }
        }
        
        internal static string plans_modal_delete_master_title {
            get {
                return ResourceManager.GetString("plans.modal.delete_master.title", resourceCulture);
            }
        }
        
        internal static string plans_modal_delete_plan_description {
            get {
                return ResourceManager.GetString("plans.modal.delete_plan.description", resourceCulture);
            }
        }
        
        internal static string plans_modal_delete_plan_title {
            get {
                return ResourceManager.GetString("plans.modal.delete_plan.title", resourceCulture);
            }
        }
        
        internal static string plans_modal_delete_plan_with_items_description {
            get {
                return ResourceManager.GetString("plans.modal.delete_plan_with_items.description", resourceCulture);
            }
        }
        
        internal static string plans_modal_delete_plan_with_items_modal_title {
            get {
                return ResourceManager.GetString("plans.modal.delete_plan_with_items.modal_title", resourceCulture);
            }
        }
        
        internal static string plans_modal_delete_plan_with_items_title {
            get {
                return ResourceManager.GetString("plans.modal.delete_plan_with_items.title", resourceCulture);
            }
        }
        
        internal static string plans_modal_delete_planfromzone_description {
            get {
                return ResourceManager.GetString("plans.modal.delete_planfromzone.description", resourceCulture);
            }
        }
        
        internal static string plans_modal_delete_planfromzone_title {
            get {
                return ResourceManager.GetString("plans.modal.delete_planfromzone.title", resourceCulture);
            }
        }
        
        internal static string plans_modal_done_button {
            get {
                return ResourceManager.GetString("plans.modal.done_button", resourceCulture);
            }
        }
        
        internal static string plans_modal_empty_screen_create_project_button {
            get {
                return ResourceManager.GetString("plans.modal.empty_screen.create_project_button", resourceCulture);
            }
        }
        
        internal static string plans_modal_files_to_upload {
            get {
                return ResourceManager.GetString("plans.modal.files_to_upload", resourceCulture);
            }
        }
        
        internal static string plans_modal_folder_name_field {
            get {
                return ResourceManager.GetString("plans.modal.folder_name_field", resourceCulture);
            }
        }
        
        internal static string plans_modal_folder_tab {
            get {
                return ResourceManager.GetString("plans.modal.folder_tab", resourceCulture);
            }
        }
        
        internal static string plans_modal_plan_tab {
            get {
                return ResourceManager.GetString("plans.modal.plan_tab", resourceCulture);
            }
        }
        
        internal static string plans_modal_switch_project_created_by {
            get {
                return ResourceManager.GetString("plans.modal.switch_project.created_by", resourceCulture);
            }
        }
        
        internal static string plans_modal_switch_project_creation_date {
            get {
                return ResourceManager.GetString("plans.modal.switch_project.creation_date", resourceCulture);
            }
        }
        
        internal static string plans_modal_switch_project_date {
            get {
                return ResourceManager.GetString("plans.modal.switch_project.date", resourceCulture);
            }
        }
        
        internal static string plans_modal_switch_project_end_date {
            get {
                return ResourceManager.GetString("plans.modal.switch_project.end_date", resourceCulture);
            }
        }
        
        internal static string plans_modal_switch_project_name_description {
            get {
                return ResourceManager.GetString("plans.modal.switch_project.name_description", resourceCulture);
            }
        }
        
        internal static string plans_modal_switch_project_organization {
            get {
                return ResourceManager.GetString("plans.modal.switch_project.organization", resourceCulture);
            }
        }
        
        internal static string plans_modal_switch_project_search {
            get {
                return ResourceManager.GetString("plans.modal.switch_project.search", resourceCulture);
            }
        }
        
        internal static string plans_modal_switch_project_title {
            get {
                return ResourceManager.GetString("plans.modal.switch_project.title", resourceCulture);
            }
        }
        
        internal static string plans_modal_switch_project_title_project {
            get {
                return ResourceManager.GetString("plans.modal.switch_project.title_project", resourceCulture);
            }
        }
        
        internal static string plans_modal_title_rename {
            get {
                return ResourceManager.GetString("plans.modal.title_rename", resourceCulture);
            }
        }
        
        internal static string plans_modal_upload_fail_alert {
            get {
                return ResourceManager.GetString("plans.modal.upload_fail_alert", resourceCulture);
            }
        }
        
        internal static string plans_modal_upload_plan_description {
            get {
                return ResourceManager.GetString("plans.modal.upload_plan_description", resourceCulture);
            }
        }
        
        internal static string plans_modal_upload_plan_pdf {
            get {
                return ResourceManager.GetString("plans.modal.upload_plan_pdf", resourceCulture);
            }
        }
        
        internal static string plans_modal_upload_plan_title {
            get {
                return ResourceManager.GetString("plans.modal.upload_plan_title", resourceCulture);
            }
        }
        
        internal static string plans_modal_use_existing_plan {
            get {
                return ResourceManager.GetString("plans.modal.use_existing_plan", resourceCulture);
            }
        }
        
        internal static string plans_modal_use_existing_plan_description {
            get {
                return ResourceManager.GetString("plans.modal.use_existing_plan_description", resourceCulture);
            }
        }
        
        internal static string plans_modal_use_existing_plan_warning_description {
            get {
                return ResourceManager.GetString("plans.modal.use_existing_plan_warning_description", resourceCulture);
            }
        }
        
        internal static string plans_palette_batch_rename_download_names {
            get {
                return ResourceManager.GetString("plans.palette.batch_rename_download_names", resourceCulture);
            }
        }
        
        internal static string plans_palette_batch_rename_title {
            get {
                return ResourceManager.GetString("plans.palette.batch_rename_title", resourceCulture);
            }
        }
        
        internal static string plans_palette_batch_rename_with_csv {
            get {
                return ResourceManager.GetString("plans.palette.batch_rename_with_csv", resourceCulture);
            }
        }
        
        internal static string plans_palette_destructive_actions_darken_colors {
            get {
                return ResourceManager.GetString("plans.palette.destructive_actions.darken_colors", resourceCulture);
            }
        }
        
        internal static string plans_palette_destructive_actions_remove_solid_hatches {
            get {
                return ResourceManager.GetString("plans.palette.destructive_actions.remove_solid_hatches", resourceCulture);
            }
        }
        
        internal static string plans_palette_destructive_actions_turn_to_black_white {
            get {
                return ResourceManager.GetString("plans.palette.destructive_actions.turn_to_black_white", resourceCulture);
            }
        }
        
        internal static string plans_palette_destructive_actions_wipeout {
            get {
                return ResourceManager.GetString("plans.palette.destructive_actions.wipeout", resourceCulture);
            }
        }
        
        internal static string plans_palette_partitioning_define_orientation {
            get {
                return ResourceManager.GetString("plans.palette.partitioning_define_orientation", resourceCulture);
            }
        }
        
        internal static string plans_palette_partitioning_extract_text {
            get {
                return ResourceManager.GetString("plans.palette.partitioning_extract_text", resourceCulture);
            }
        }
        
        internal static string plans_palette_partitioning_polyline {
            get {
                return ResourceManager.GetString("plans.palette.partitioning_polyline", resourceCulture);
            }
        }
        
        internal static string plans_palette_partitioning_polyline_substraction {
            get {
                return ResourceManager.GetString("plans.palette.partitioning_polyline_substraction", resourceCulture);
            }
        }
        
        internal static string plans_palette_partitioning_polyline_union {
            get {
                return ResourceManager.GetString("plans.palette.partitioning_polyline_union", resourceCulture);
            }
        }
        
        internal static string plans_palette_partitioning_rectangle {
            get {
                return ResourceManager.GetString("plans.palette.partitioning_rectangle", resourceCulture);
            }
        }
        
        internal static string plans_palette_partitioning_rectangle_substraction {
            get {
                return ResourceManager.GetString("plans.palette.partitioning_rectangle_substraction", resourceCulture);
            }
        }
        
        internal static string plans_palette_partitioning_rectangle_union {
            get {
                return ResourceManager.GetString("plans.palette.partitioning_rectangle_union", resourceCulture);
            }
        }
        
        internal static string plans_palette_partitioning_scale {
            get {
                return ResourceManager.GetString("plans.palette.partitioning_scale", resourceCulture);
            }
        }
        
        internal static string plans_palette_partitioning_scalealign {
            get {
                return ResourceManager.GetString("plans.palette.partitioning_scalealign", resourceCulture);
            }
        }
        
        internal static string plans_palette_partitioning_text_orient {
            get {
                return ResourceManager.GetString("plans.palette.partitioning_text_orient", resourceCulture);
            }
        }
        
        internal static string plans_palette_partitioning_title {
            get {
                return ResourceManager.GetString("plans.palette.partitioning_title", resourceCulture);
            }
        }
        
        internal static string plans_palette_partitioning_ucs {
            get {
                return ResourceManager.GetString("plans.palette.partitioning_ucs", resourceCulture);
            }
        }
        
        internal static string plans_palette_partitioning_units {
            get {
                return ResourceManager.GetString("plans.palette.partitioning_units", resourceCulture);
            }
        }
        
        internal static string plans_palette_plan_preparation_add_other_files {
            get {
                return ResourceManager.GetString("plans.palette.plan_preparation_add_other_files", resourceCulture);
            }
        }
        
        internal static string plans_palette_plan_preparation_cleanfix {
            get {
                return ResourceManager.GetString("plans.palette.plan_preparation_cleanfix", resourceCulture);
            }
        }
        
        internal static string plans_palette_plan_preparation_title {
            get {
                return ResourceManager.GetString("plans.palette.plan_preparation_title", resourceCulture);
            }
        }
        
        internal static string plans_palette_plan_preparation_update_file {
            get {
                return ResourceManager.GetString("plans.palette.plan_preparation_update_file", resourceCulture);
            }
        }
        
        internal static string plans_palette_plan_preparation_verify_scale {
            get {
                return ResourceManager.GetString("plans.palette.plan_preparation_verify_scale", resourceCulture);
            }
        }
        
        internal static string plans_palette_plan_preparation_warning {
            get {
                return ResourceManager.GetString("plans.palette.plan_preparation_warning", resourceCulture);
            }
        }
        
        internal static string plans_palette_title {
            get {
                return ResourceManager.GetString("plans.palette.title", resourceCulture);
            }
        }
        
        internal static string plans_palette_tooltip_create_manually {
            get {
                return ResourceManager.GetString("plans.palette.tooltip.create_manually", resourceCulture);
            }
        }
        
        internal static string plans_palette_zones_categorization_elevations {
            get {
                return ResourceManager.GetString("plans.palette.zones_categorization_elevations", resourceCulture);
            }
        }
        
        internal static string plans_palette_zones_categorization_exteriors {
            get {
                return ResourceManager.GetString("plans.palette.zones_categorization_exteriors", resourceCulture);
            }
        }
        
        internal static string plans_palette_zones_categorization_horizontal_circulation {
            get {
                return ResourceManager.GetString("plans.palette.zones_categorization_horizontal_circulation", resourceCulture);
            }
        }
        
        internal static string plans_palette_zones_categorization_main_area {
            get {
                return ResourceManager.GetString("plans.palette.zones_categorization_main_area", resourceCulture);
            }
        }
        
        internal static string plans_palette_zones_categorization_roofs {
            get {
                return ResourceManager.GetString("plans.palette.zones_categorization_roofs", resourceCulture);
            }
        }
        
        internal static string plans_palette_zones_categorization_secondary_area {
            get {
                return ResourceManager.GetString("plans.palette.zones_categorization_secondary_area", resourceCulture);
            }
        }
        
        internal static string plans_palette_zones_categorization_title {
            get {
                return ResourceManager.GetString("plans.palette.zones_categorization_title", resourceCulture);
            }
        }
        
        internal static string plans_palette_zones_categorization_vertical_circulation {
            get {
                return ResourceManager.GetString("plans.palette.zones_categorization_vertical_circulation", resourceCulture);
            }
        }
        
        internal static string plans_palette_zones_creation_add_all {
            get {
                return ResourceManager.GetString("plans.palette.zones_creation_add_all", resourceCulture);
            }
        }
        
        internal static string plans_palette_zones_creation_create_all {
            get {
                return ResourceManager.GetString("plans.palette.zones_creation_create_all", resourceCulture);
            }
        }
        
        internal static string plans_palette_zones_creation_create_manually {
            get {
                return ResourceManager.GetString("plans.palette.zones_creation_create_manually", resourceCulture);
            }
        }
        
        internal static string plans_palette_zones_creation_reset_zoning {
            get {
                return ResourceManager.GetString("plans.palette.zones_creation_reset_zoning", resourceCulture);
            }
        }
        
        internal static string plans_palette_zones_creation_title {
            get {
                return ResourceManager.GetString("plans.palette.zones_creation_title", resourceCulture);
            }
        }
        
        internal static string plans_zoning_add_layer {
            get {
                return ResourceManager.GetString("plans.zoning.add_layer", resourceCulture);
            }
        }
        
        internal static string plans_zoning_add_location_button {
            get {
                return ResourceManager.GetString("plans.zoning.add_location_button", resourceCulture);
            }
        }
        
        internal static string plans_zoning_add_master_plan {
            get {
                return ResourceManager.GetString("plans.zoning.add_master_plan", resourceCulture);
            }
        }
        
        internal static string plans_zoning_back_button {
            get {
                return ResourceManager.GetString("plans.zoning.back_button", resourceCulture);
            }
        }
        
        internal static string plans_zoning_bim_type {
            get {
                return ResourceManager.GetString("plans.zoning.bim_type", resourceCulture);
            }
        }
        
        internal static string plans_zoning_edit {
            get {
                return ResourceManager.GetString("plans.zoning.edit", resourceCulture);
            }
        }
        
        internal static string plans_zoning_empty_screen_add_location {
            get {
                return ResourceManager.GetString("plans.zoning.empty_screen.add_location", resourceCulture);
            }
        }
        
        internal static string plans_zoning_empty_screen_add_plans_description {
            get {
                return ResourceManager.GetString("plans.zoning.empty_screen.add_plans_description", resourceCulture);
            }
        }
        
        internal static string plans_zoning_empty_screen_add_your_first {
            get {
                return ResourceManager.GetString("plans.zoning.empty_screen.add_your_first", resourceCulture);
            }
        }
        
        internal static string plans_zoning_empty_screen_all_your_plans_title {
            get {
                return ResourceManager.GetString("plans.zoning.empty_screen.all_your_plans_title", resourceCulture);
            }
        }
        
        internal static string plans_zoning_empty_screen_empty_text {
            get {
                return ResourceManager.GetString("plans.zoning.empty_screen.empty.text", resourceCulture);
            }
        }
        
        internal static string plans_zoning_empty_screen_empty_title {
            get {
                return ResourceManager.GetString("plans.zoning.empty_screen.empty.title", resourceCulture);
            }
        }
        
        internal static string plans_zoning_empty_screen_no_zones_title {
            get {
                return ResourceManager.GetString("plans.zoning.empty_screen.no_zones_title", resourceCulture);
            }
        }
        
        internal static string plans_zoning_empty_screen_start_dividing_description {
            get {
                return ResourceManager.GetString("plans.zoning.empty_screen.start_dividing_description", resourceCulture);
            }
        }
        
        internal static string plans_zoning_empty_state_no_partitioning_description {
            get {
                return ResourceManager.GetString("plans.zoning.empty_state.no_partitioning_description", resourceCulture);
            }
        }
        
        internal static string plans_zoning_empty_state_no_partitioning_title {
            get {
                return ResourceManager.GetString("plans.zoning.empty_state.no_partitioning_title", resourceCulture);
            }
        }
        
        internal static string plans_zoning_empty_state_start_partitioning_button {
            get {
                return ResourceManager.GetString("plans.zoning.empty_state.start_partitioning_button", resourceCulture);
            }
        }
        
        internal static string plans_zoning_folder_type {
            get {
                return ResourceManager.GetString("plans.zoning.folder_type", resourceCulture);
            }
        }
        
        internal static string plans_zoning_master_plan {
            get {
                return ResourceManager.GetString("plans.zoning.master_plan", resourceCulture);
            }
        }
        
        internal static string plans_zoning_menu_delete {
            get {
                return ResourceManager.GetString("plans.zoning.menu_delete", resourceCulture);
            }
        }
        
        internal static string plans_zoning_menu_edit_source_files {
            get {
                return ResourceManager.GetString("plans.zoning.menu_edit_source_files", resourceCulture);
            }
        }
        
        internal static string plans_zoning_menu_move_to {
            get {
                return ResourceManager.GetString("plans.zoning.menu_move_to", resourceCulture);
            }
        }
        
        internal static string plans_zoning_menu_move_to_locations {
            get {
                return ResourceManager.GetString("plans.zoning.menu.move_to.locations", resourceCulture);
            }
        }
        
        internal static string plans_zoning_menu_move_to_move_here {
            get {
                return ResourceManager.GetString("plans.zoning.menu.move_to.move_here", resourceCulture);
            }
        }
        
        internal static string plans_zoning_menu_move_to_new_folder {
            get {
                return ResourceManager.GetString("plans.zoning.menu.move_to.new_folder", resourceCulture);
            }
        }
        
        internal static string plans_zoning_menu_move_to_title {
            get {
                return ResourceManager.GetString("plans.zoning.menu.move_to.title", resourceCulture);
            }
        }
        
        internal static string plans_zoning_menu_publish_to_project {
            get {
                return ResourceManager.GetString("plans.zoning.menu_publish_to_project", resourceCulture);
            }
        }
        
        internal static string plans_zoning_menu_rename {
            get {
                return ResourceManager.GetString("plans.zoning.menu_rename", resourceCulture);
            }
        }
        
        internal static string plans_zoning_menu_run_quality_check {
            get {
                return ResourceManager.GetString("plans.zoning.menu_run_quality_check", resourceCulture);
            }
        }
        
        internal static string plans_zoning_no_project {
            get {
                return ResourceManager.GetString("plans.zoning.no_project", resourceCulture);
            }
        }
        
        internal static string plans_zoning_open_project_button {
            get {
                return ResourceManager.GetString("plans.zoning.open_project_button", resourceCulture);
            }
        }
        
        internal static string plans_zoning_plan_type {
            get {
                return ResourceManager.GetString("plans.zoning.plan_type", resourceCulture);
            }
        }
        
        internal static string plans_zoning_your_FC_project {
            get {
                return ResourceManager.GetString("plans.zoning.your_FC_project", resourceCulture);
            }
        }
        
        internal static string plans_zoning_zone_type {
            get {
                return ResourceManager.GetString("plans.zoning.zone_type", resourceCulture);
            }
        }
        
        internal static string project_Close_Message {
            get {
                return ResourceManager.GetString("project.Close.Message", resourceCulture);
            }
        }
        
        internal static string Project_Closed_Checkbox_Label {
            get {
                return ResourceManager.GetString("Project.Closed.Checkbox.Label", resourceCulture);
            }
        }
        
        internal static string Project_Closed_Label_Done {
            get {
                return ResourceManager.GetString("Project.Closed.Label.Done", resourceCulture);
            }
        }
        
        internal static string Project_Closed_Label_InProgress {
            get {
                return ResourceManager.GetString("Project.Closed.Label.InProgress", resourceCulture);
            }
        }
        
        internal static string project_download_error_folder {
            get {
                return ResourceManager.GetString("project.download.error.folder", resourceCulture);
            }
        }
        
        internal static string project_download_error_forbidden_description {
            get {
                return ResourceManager.GetString("project.download.error.forbidden.description", resourceCulture);
            }
        }
        
        internal static string project_download_error_forbidden_message {
            get {
                return ResourceManager.GetString("project.download.error.forbidden.message", resourceCulture);
            }
        }
        
        internal static string project_download_error_forbidden_title {
            get {
                return ResourceManager.GetString("project.download.error.forbidden.title", resourceCulture);
            }
        }
        
        internal static string project_download_error_plan {
            get {
                return ResourceManager.GetString("project.download.error.plan", resourceCulture);
            }
        }
        
        internal static string Project_empty_error_text {
            get {
                return ResourceManager.GetString("Project.empty-error_text", resourceCulture);
            }
        }
        
        internal static string Project_empty_error_title {
            get {
                return ResourceManager.GetString("Project.empty-error_title", resourceCulture);
            }
        }
        
        internal static string project_empty_space_text {
            get {
                return ResourceManager.GetString("project.empty_space.text", resourceCulture);
            }
        }
        
        internal static string project_empty_space_text2 {
            get {
                return ResourceManager.GetString("project.empty_space.text2", resourceCulture);
            }
        }
        
        internal static string project_empty_space_title {
            get {
                return ResourceManager.GetString("project.empty_space.title", resourceCulture);
            }
        }
        
        internal static string project_empty_space_title_modal {
            get {
                return ResourceManager.GetString("project.empty_space.title_modal", resourceCulture);
            }
        }
        
        internal static string project_no_authorization_button {
            get {
                return ResourceManager.GetString("project.no_authorization.button", resourceCulture);
            }
        }
        
        internal static string project_open_button_created_project {
            get {
                return ResourceManager.GetString("project.open.button_created_project", resourceCulture);
            }
        }
        
        internal static string project_open_search {
            get {
                return ResourceManager.GetString("project.open.search", resourceCulture);
            }
        }
        
        internal static string project_open_search_modal {
            get {
                return ResourceManager.GetString("project.open.search_modal", resourceCulture);
            }
        }
        
        internal static string project_open_table_created_by {
            get {
                return ResourceManager.GetString("project.open.table.created_by", resourceCulture);
            }
        }
        
        internal static string project_open_table_creation_date {
            get {
                return ResourceManager.GetString("project.open.table.creation_date", resourceCulture);
            }
        }
        
        internal static string project_open_table_end_date {
            get {
                return ResourceManager.GetString("project.open.table.end_date", resourceCulture);
            }
        }
        
        internal static string project_open_table_name_description {
            get {
                return ResourceManager.GetString("project.open.table.name_description", resourceCulture);
            }
        }
        
        internal static string project_open_table_organization {
            get {
                return ResourceManager.GetString("project.open.table.organization", resourceCulture);
            }
        }
        
        internal static string project_open_table_search_modal {
            get {
                return ResourceManager.GetString("project.open.table.search_modal", resourceCulture);
            }
        }
        
        internal static string project_open_text_modal_no_found {
            get {
                return ResourceManager.GetString("project.open.text_modal_no_found", resourceCulture);
            }
        }
        
        internal static string project_open_title_modal_no_found {
            get {
                return ResourceManager.GetString("project.open.title_modal_no_found", resourceCulture);
            }
        }
        
        internal static string project_open_title_organization_all_projects_tootlip {
            get {
                return ResourceManager.GetString("project.open.title_organization.all_projects_tootlip", resourceCulture);
            }
        }
        
        internal static string project_open_title_organization_more_projects_tootlip {
            get {
                return ResourceManager.GetString("project.open.title_organization.more_projects_tootlip", resourceCulture);
            }
        }
        
        internal static string Project_publish_PngLengthError_Message {
            get {
                return ResourceManager.GetString("Project.publish.PngLengthError.Message", resourceCulture);
            }
        }
        
        internal static string Project_Refresh_Warning_Button_Cancel_Caption {
            get {
                return ResourceManager.GetString("Project.Refresh.Warning.Button.Cancel.Caption", resourceCulture);
            }
        }
        
        internal static string Project_Refresh_Warning_Button_Erase_Caption {
            get {
                return ResourceManager.GetString("Project.Refresh.Warning.Button.Erase.Caption", resourceCulture);
            }
        }
        
        internal static string Project_Refresh_Warning_Column1_Title {
            get {
                return ResourceManager.GetString("Project.Refresh.Warning.Column1.Title", resourceCulture);
            }
        }
        
        internal static string Project_Refresh_Warning_Column2_Title {
            get {
                return ResourceManager.GetString("Project.Refresh.Warning.Column2.Title", resourceCulture);
            }
        }
        
        internal static string Project_Refresh_Warning_Column3_Title {
            get {
                return ResourceManager.GetString("Project.Refresh.Warning.Column3.Title", resourceCulture);
            }
        }
        
        internal static string Project_Refresh_Warning_DateMissing {
            get {
                return ResourceManager.GetString("Project.Refresh.Warning.DateMissing", resourceCulture);
            }
        }
        
        internal static string Project_Refresh_Warning_Message1 {
            get {
                return ResourceManager.GetString("Project.Refresh.Warning.Message1", resourceCulture);
            }
        }
        
        internal static string Project_Refresh_Warning_Message2 {
            get {
                return ResourceManager.GetString("Project.Refresh.Warning.Message2", resourceCulture);
            }
        }
        
        internal static string Project_Refresh_Warning_Title {
            get {
                return ResourceManager.GetString("Project.Refresh.Warning.Title", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_Button_Cancel_Caption {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.Button.Cancel.Caption", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_Button_Erase_Caption {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.Button.Erase.Caption", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_Column1_Title {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.Column1.Title", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_Column2_Title {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.Column2.Title", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_Column3_Title {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.Column3.Title", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_Message1 {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.Message1", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_Message2 {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.Message2", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_MoveImpossible_Description {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.MoveImpossible.Description", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_MoveImpossible_Error {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.MoveImpossible.Error", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_MoveImpossible_Title {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.MoveImpossible.Title", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_NoFolder_Description {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.NoFolder.Description", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_NoFolder_Error {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.NoFolder.Error", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_NoFolder_Title {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.NoFolder.Title", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_PlanMissing_No {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.PlanMissing.No", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_PlanMissing_Text {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.PlanMissing.Text", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_PlanMissing_Yes {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.PlanMissing.Yes", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_PlanMoved_No {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.PlanMoved.No", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_PlanMoved_Text {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.PlanMoved.Text", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_PlanMoved_Yes {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.PlanMoved.Yes", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_PlanRenamed_No {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.PlanRenamed.No", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_PlanRenamed_Text {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.PlanRenamed.Text", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_PlanRenamed_Yes {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.PlanRenamed.Yes", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_Publish_Description {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.Publish.Description", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_Publish_Error {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.Publish.Error", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_Publish_Error2 {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.Publish.Error2", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_Publish_Title {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.Publish.Title", resourceCulture);
            }
        }
        
        internal static string Project_RefreshFolder_Warning_Title {
            get {
                return ResourceManager.GetString("Project.RefreshFolder.Warning.Title", resourceCulture);
            }
        }
        
        internal static string project_search_text_modal_no_found {
            get {
                return ResourceManager.GetString("project.search.text_modal_no_found", resourceCulture);
            }
        }
        
        internal static string project_search_title_modal_no_found {
            get {
                return ResourceManager.GetString("project.search.title_modal_no_found", resourceCulture);
            }
        }
        
        internal static string Projects {
            get {
                return ResourceManager.GetString("Projects", resourceCulture);
            }
        }
        
        internal static string revit_plans_modal_description_revit_to_belnovik {
            get {
                return ResourceManager.GetString("revit_plans.modal.description_revit_to_belnovik", resourceCulture);
            }
        }
        
        internal static string revit_plans_modal_error_description {
            get {
                return ResourceManager.GetString("revit_plans.modal.error.description", resourceCulture);
            }
        }
        
        internal static string revit_plans_modal_error_message {
            get {
                return ResourceManager.GetString("revit_plans.modal.error.message", resourceCulture);
            }
        }
        
        internal static string revit_plans_modal_error_title {
            get {
                return ResourceManager.GetString("revit_plans.modal.error.title", resourceCulture);
            }
        }
        
        internal static string revit_plans_modal_option_save_in_folder {
            get {
                return ResourceManager.GetString("revit_plans.modal.option.save_in_folder", resourceCulture);
            }
        }
        
        internal static string revit_plans_modal_title_plans_to_add {
            get {
                return ResourceManager.GetString("revit_plans.modal.title_plans_to_add", resourceCulture);
            }
        }
        
        internal static string ribbon_connected_about {
            get {
                return ResourceManager.GetString("ribbon.connected.about", resourceCulture);
            }
        }
        
        internal static string ribbon_connected_account {
            get {
                return ResourceManager.GetString("ribbon.connected.account", resourceCulture);
            }
        }
        
        internal static string ribbon_connected_GenA0Recap {
            get {
                return ResourceManager.GetString("ribbon.connected.GenA0Recap", resourceCulture);
            }
        }
        
        internal static string ribbon_connected_help_center {
            get {
                return ResourceManager.GetString("ribbon.connected.help_center", resourceCulture);
            }
        }
        
        internal static string ribbon_connected_hide_panels {
            get {
                return ResourceManager.GetString("ribbon.connected.hide_panels", resourceCulture);
            }
        }
        
        internal static string ribbon_connected_publish_change {
            get {
                return ResourceManager.GetString("ribbon.connected.publish_change", resourceCulture);
            }
        }
        
        internal static string ribbon_connected_refresh {
            get {
                return ResourceManager.GetString("ribbon.connected.refresh", resourceCulture);
            }
        }
        
        internal static string ribbon_connected_see_on_web {
            get {
                return ResourceManager.GetString("ribbon.connected.see_on_web", resourceCulture);
            }
        }
        
        internal static string ribbon_connected_SeeA0OnWeb {
            get {
                return ResourceManager.GetString("ribbon.connected.SeeA0OnWeb", resourceCulture);
            }
        }
        
        internal static string ribbon_connected_show_panels {
            get {
                return ResourceManager.GetString("ribbon.connected.show_panels", resourceCulture);
            }
        }
        
        internal static string ribbon_disconnected_about {
            get {
                return ResourceManager.GetString("ribbon.disconnected.about", resourceCulture);
            }
        }
        
        internal static string ribbon_disconnected_help_center {
            get {
                return ResourceManager.GetString("ribbon.disconnected.help_center", resourceCulture);
            }
        }
        
        internal static string ribbon_disconnected_login {
            get {
                return ResourceManager.GetString("ribbon.disconnected.login", resourceCulture);
            }
        }
        
        internal static string ribbon_help {
            get {
                return ResourceManager.GetString("ribbon.help", resourceCulture);
            }
        }
        
        internal static string ribbon_hide_hatches {
            get {
                return ResourceManager.GetString("ribbon.hide_hatches", resourceCulture);
            }
        }
        
        internal static string ribbon_hide_items {
            get {
                return ResourceManager.GetString("ribbon.hide_items", resourceCulture);
            }
        }
        
        internal static string ribbon_see_hatches {
            get {
                return ResourceManager.GetString("ribbon.see_hatches", resourceCulture);
            }
        }
        
        internal static string ribbon_see_items {
            get {
                return ResourceManager.GetString("ribbon.see_items", resourceCulture);
            }
        }
        
        internal static string ribbon_see_itemsParam {
            get {
                return ResourceManager.GetString("ribbon.see_itemsParam", resourceCulture);
            }
        }
        
        internal static string ribbon_tools {
            get {
                return ResourceManager.GetString("ribbon.tools", resourceCulture);
            }
        }
        
        internal static string Zone_Menu_HideAllHatch {
            get {
                return ResourceManager.GetString("Zone.Menu.HideAllHatch", resourceCulture);
            }
        }
        
        internal static string Zone_Menu_HideHatch {
            get {
                return ResourceManager.GetString("Zone.Menu.HideHatch", resourceCulture);
            }
        }
        
        internal static string Zone_Menu_ShowAllHatch {
            get {
                return ResourceManager.GetString("Zone.Menu.ShowAllHatch", resourceCulture);
            }
        }
        
        internal static string Zone_Menu_ShowHatch {
            get {
                return ResourceManager.GetString("Zone.Menu.ShowHatch", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
