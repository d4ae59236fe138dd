/*
 * Static type registry that maps a key type, usually a view-model type, to a concrete type, and
 * creates instances with Activator.CreateInstance on request. Pages are resolved from a view
 * model's runtime type, bound to that view model, and by default cached per concrete type, so
 * repeated requests return the same instance. Types must be registered through RegisterPages,
 * RegisterModals or Reset before they are resolved; an unregistered key yields default(T), which
 * is null for pages. Reset drops every registration and cached instance, then rebuilds the
 * built-in page and modal maps.
 */
using System;
using System.Collections.Generic;
using TelviVo.View;
using TelviVo.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TelviVo.Services
{
    public class IoCService
    {
        /// <summary>
        /// Maps a key type to a concrete type; registering the same key again overwrites the
        /// earlier mapping.
        /// </summary>
        private static readonly Dictionary<Type, Type> RegisteredTypes = new Dictionary<Type, Type> ();
        /// <summary>
        /// Keyed by the concrete type rather than the key, so keys that map to the same concrete
        /// type share one instance; both ListItemsVM registrations below resolve to the same cached
        /// ListItemsPage.
        /// </summary>
        private static readonly Dictionary<Type, object> Singletons = new Dictionary<Type, object>();

        /// <summary>
        /// The constraint checks assignability at compile time; the Type-based overload below
        /// performs no check, so a mismatch only appears as a cast failure when the type is
        /// resolved.
        /// </summary>
        public static void Register<TType, TType1>() where TType1 : TType {
            RegisteredTypes[typeof(TType)] = typeof(TType1);
        }

        public static void Register(Type type, Type type2)
        {
            RegisteredTypes[type] = type2;
        }

        public static void RegisterPage<TType, TType1>() where TType : ViewModelBase where TType1 : Page {
            RegisteredTypes[typeof(TType)] = typeof(TType1);
        }

        /// <summary>
        /// Looks the page up by the model's runtime type and rebinds it, so a cached page takes the
        /// newest model as its context.
        /// </summary>
        public static Page GetPage (ViewModelBase model, bool singleton=true) {
            var view = GetPage(model.GetType(), singleton);
            view.BindingContext = model;
            return view;
        }

        public static T GetPage<T>(ViewModelBase model, bool singleton = true) where T : Page {
            return (T) GetPage(model, singleton);
        }

        public static Page GetPage<T>(bool singleton=true)
        {
            return GetObject<T, Page>(singleton);
        }

        public static Page GetPage (Type type, bool singleton = true)
        {
            return GetObject<Page> (type, singleton);
        }

        public static T GetObject<T>(bool singleton=true)
        {
            return GetObject<T, T>(singleton);
        }

        public static T1 GetObject<T, T1>(bool singleton=true)
        {
            return GetObject<T1> (typeof(T), singleton);
        }

        /// <summary>
        /// Each resolution path ends here. The concrete type needs a public parameterless
        /// constructor for Activator.CreateInstance.
        /// </summary>
        public static T GetObject<T> (Type type, bool singleton = true)
        {
            if (!RegisteredTypes.TryGetValue(type, out Type returnType))
                return default(T);

            if (!singleton)
                return (T)Activator.CreateInstance(returnType);

            // Creates the instance on the first request for a concrete type and returns that same
            // object on every later singleton request.
            if(!Singletons.TryGetValue(returnType, out object returnObj))
                Singletons[returnType] = returnObj =  (T)Activator.CreateInstance(returnType);

            return (T)returnObj;
        }

        /// <summary>
        /// Each call binds one view-model type to the page type that displays it.
        /// </summary>
        public static void RegisterPages()
        {
            RegisterPage<LoginPageViewModel, LoginPage> ();
            RegisterPage<AvailableCompaniesVM, AvailableCompanies>();
            RegisterPage<MainPageViewModel, MainPage> ();
            RegisterPage<ModuleContentPageViewModel, ModuleContentPage>();
            RegisterPage<SurveyInstanceListVM, SurveyInstanceListPage>();
            RegisterPage<QuestionGroupListVM, QuestionGroupListPage>();
            RegisterPage<QuestionAnswerPageVM, QuestionAnswerPage>();
            RegisterPage<QuestionAnswerListViewPageVM, QuestionAnswerListViewPage>();
            RegisterPage<SearchResultsVM, SearchResults>();
            RegisterPage<AppSettingsListVM, AppSettingsListPage>();
            RegisterPage<LandingPageSettingsVM, LandingPageSettingsPage>();
            RegisterPage<ModuleContentListVM, FavoritesListPage>();
            RegisterPage<PreviewSurveyListVM, PreviewSurveyListPage>();
            RegisterPage<ModuleSearchBuilderVM, ModuleSearchBuilderPage>();
            RegisterPage<SurveyManagerVM, SurveyManagerPage>();
            RegisterPage<SurveyTabVM, SurveyTab>();
            RegisterPage<SummaryTabVM, SummaryTab>();
            RegisterPage<RelatedTabVM, RelatedTab>();
            RegisterPage<WorkOrderTabVM, WorkOrderTab>();
            RegisterPage<SI7WorkOrderTabVM, SI7WorkOrderTab>();
            RegisterPage<AssessmentInstanceLandingPageVM, AssessmentInstanceLandingPage>();
            RegisterPage<AssessmentInstancesListPageVM, AssessmentInstancesListPage>();
            RegisterPage<CompanyAdminInfoViewModel, CompanyAdminInfo>();
		}

        public static void RegisterModals()
        {
            RegisterPage<CreateSignatureVM, CreateSignaturePage>();
            RegisterPage<DisplayPlacesNearMePageVM, DisplayPlacesNearMePage>();
            RegisterPage<EnterEmailAddressVM, EnterEmailAddressPage>();
            RegisterPage<EnterCommentsVM, EnterCommentsPage>();
            RegisterPage<SearchConditionsVM, SearchConditionsPage>();
            RegisterPage<SendFeedbackVM, SendFeedbackPage>();
            RegisterPage<ListItemsVM<DataModel.TransferObjects.ValueListValueDTO>, ListItemsPage>();
            RegisterPage<ListItemsVM<SQLiteAccess.Tables.User>, ListItemsPage>();
            RegisterPage<SurveyMapVM, SurveyMapPage>();
            // These map to the same page types as WorkOrderTabVM and SI7WorkOrderTabVM, so with
            // caching the tab and the modal share one page instance.
            RegisterPage<CreateWorkOrdersModalVM, WorkOrderTab>();
            RegisterPage<CreateSI7WorkOrdersModalVM, SI7WorkOrderTab>();
            RegisterPage<ResetPasswordVM, ResetPassword>();
            RegisterPage<ForgotPasswordVM, ForgotPassword>();
            RegisterPage<ChangePasswordVM, ChangePassword>();
            RegisterPage<SelectCompanyVM, SelectCompany>();
            RegisterPage<SessionTimeOutPageVM, SessionTimeOutPage>();
        }

        /// <summary>
        /// Clears the cache along with the registrations, so every page is rebuilt on its next
        /// request.
        /// </summary>
        public static void Reset()
        {
            RegisteredTypes.Clear ();
            Singletons.Clear();
            RegisterPages ();
            RegisterModals();
        }
	}
}
