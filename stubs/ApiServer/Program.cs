// Stand-in for the company servers (the company-lookup server and the company web API), which can't be had.
// Start: dotnet run --project stubs/ApiServer [--urls http://localhost:5080] [--seed path/to/seed.json] [--tokenSeconds 1800]
// The route table below holds every call it answers; Store.cs holds the data and the work behind them.
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TelviVo.DataModel.Search.TransferObjects;
using static ApiServer.Store;

namespace ApiServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// The server, ready to start (tests start it in-process).
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls("http://localhost:5080");
            }
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var store = Store.Load(builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
            if (int.TryParse(builder.Configuration["tokenSeconds"], out var tokenSeconds))
            {
                store.TokenLife = TimeSpan.FromSeconds(tokenSeconds);
            }
            builder.Services.AddSingleton(store);
            var app = builder.Build();
            var data = store.Data;

            // Each company's web API is served under its own path, the ApiUrl the lookup answers for it ("/nwf-01/token"):
            // the path names the company (so /token and the bearer tokens are that company's) and comes off before the routes.
            app.Use((http, next) =>
            {
                foreach (var company in data.Companies)
                {
                    if (http.Request.Path.StartsWithSegments("/" + company.InstanceId, out var rest))
                    {
                        http.Items[typeof(Company)] = company;
                        http.Request.PathBase = "/" + company.InstanceId;
                        http.Request.Path = rest;
                    }
                }
                return next(http);
            });
            app.UseRouting();

            // Every call but the anonymous ones needs "Authorization: bearer <token>"; calls run one at a time on the data.
            void Map(string verb, string pattern, Func<Call, object> handler, bool anonymous = false)
            {
                app.MapMethods(pattern, new[] { verb }, async (HttpContext http) =>
                {
                    // Buffered, so a file upload can read the body again as a form.
                    http.Request.EnableBuffering();
                    var call = new Call { Http = http, Text = await new StreamReader(http.Request.Body, leaveOpen: true).ReadToEndAsync() };
                    http.Request.Body.Position = 0;
                    lock (store)
                    {
                        call.User = store.UserFor(http.Request.Headers.Authorization, call.Company);
                        if (call.User == null && !anonymous)
                        {
                            return Results.Unauthorized();
                        }
                        var answer = handler(call);
                        return answer == null ? Results.NotFound() : answer as IResult ?? Json(answer);
                    }
                });
            }

            // the company lookup (the app's TasServerURL): the companies an email belongs to, whatever the password
            Map("GET", "/api/Instances/{email}/{password?}", c => store.Companies(c.Route("email"), c.BaseUrl), true);

            // signing in and passwords
            Map("POST", "/token", c => store.Token(c.Text, c.Company), true);
            Map("POST", "/api/Account/ForgotPassword", c => store.ForgotPassword(c.Str("Email"), c.Company), true);
            Map("POST", "/api/Account/SetPasswordWithToken", c => store.SetPassword(c.Str("Token"), c.Str("NewPassword"), c.Int("GroupId")), true);
            Map("POST", "/api/User/ValidatePasswordComplexity/{id}", c => c.Id() == c.User.UserGroupId
                ? store.ChangePassword(c.User, c.Str("CurrentPassword"), c.Str("Password"), c.Str("ConfirmPassword")) : Json("Failed: not your account.", 403));
            Map("GET", "/api/permission/Update", c => true);

            // user groups and settings
            Map("GET", "/api/odata/UserGroups", c => ODataValue(store.CompanyOf(c.User).UserGroupIds.Select(store.UserGroup).Where(g => g != null)));
            Map("GET", "/api/odata/UserGroups({id})", c => store.CompanyOf(c.User).UserGroupIds.Contains(c.Id()) ? store.UserGroup(c.Id()) : null);
            Map("GET", "/api/GlobalSetting/List", c => ODataValue(data.GlobalSettings));
            Map("GET", "/api/admin/GetCompanyAdminInfo", c => store.CompanyOf(c.User).AdminInfo);

            // modules
            Map("GET", "/api/Module/GetPrimaryModuleForUser", c => ODataValue(store.Modules(c.User).Select(m => m["Module"]).Where(m => BoolOf(m, "IsPrimary"))));
            Map("POST", "/api/permission/getmoduleperms", c => ODataValue(store.ModulePermissions(c.User).Where(p => c.Ints("moduleIds").Contains(IntOf(p, "ModuleId")))));
            Map("POST", "/api/Module/GetHydratedModules", c => store.HydratedModules(c.User, c.Ints("moduleIds")));
            Map("GET", "/api/Module/GetHydratedModules", c => store.HydratedModules(c.User,
                int.TryParse(c.Http.Request.Query["moduleId"], out var id) ? new[] { id } : new int[0]));

            // module contents, search, recent locations
            Map("POST", "/api/ModuleContent/Search", c => store.Search(c.User, c.Body.ToObject<ModuleContentSearchRequest>()));
            Map("POST", "/api/ModuleContent/GetByIds", c => ODataValue(store.Contents(c.User).Where(m => c.Ints("moduleContentIds").Contains(IntOf(m, "ModuleContentId")))));
            Map("GET", "/api/ModuleContent/GetRecent", c => ODataValue(data.RecentModuleContents.Where(r => IntOf(r, "UserGroupId") == c.User.UserGroupId)));
            Map("GET", "/api/ModuleContent/{ids}", c => ODataValue(store.Contents(c.User).Where(m => c.Route("ids").Split(',').Contains(IntOf(m, "ModuleContentId").ToString()))));
            Map("GET", "/api/PartialHydration/GetHydratedModuleContentRecentAndBook", c => ODataValue(data.RecentModuleContents
                .Where(r => IntOf(r, "UserGroupId") == c.User.UserGroupId).OrderByDescending(r => When(r, "Modified"))
                .Join(store.Contents(c.User).Where(m => IntOf(m, "ModuleId") == store.LocationModuleId), r => IntOf(r, "ModuleContentId"), m => IntOf(m, "ModuleContentId"), (r, m) => m)));
            Map("GET", "/api/RecentLocation/{id}", c => store.Visit(c.User, c.Id()));

            // bookmarks
            Map("GET", "/api/Bookmark/GetByUserId/{moduleId?}", c => ODataValue(data.Bookmarks.Where(b => IntOf(b, "UserGroupId") == c.User.UserGroupId
                && (c.Route("moduleId") == null || data.ModuleContents.Any(m => IntOf(m, "ModuleContentId") == IntOf(b, "ModuleContentId") && IntOf(m, "ModuleId") == c.Id("moduleId"))))));
            Map("GET", "/api/Bookmark/GetByModuleContentId/{id}", c => ODataValue(data.Bookmarks
                .Where(b => IntOf(b, "UserGroupId") == c.User.UserGroupId && IntOf(b, "ModuleContentId") == c.Id()).Select(b => new { BookmarkId = IntOf(b, "BookmarkId"), ModuleContentId = c.Id() })));
            Map("POST", "/api/odata/Bookmarks", c =>
            {
                c.Body["UserGroupId"] = c.User.UserGroupId;
                return Json(Stamp((JObject)c.Body, "BookmarkId", data.Bookmarks, c.User), 201);
            });
            Map("DELETE", "/api/odata/Bookmarks({id})", c =>
                data.Bookmarks.RemoveAll(b => IntOf(b, "BookmarkId") == c.Id() && IntOf(b, "UserGroupId") == c.User.UserGroupId) > 0 ? Results.NoContent() : null);

            // assessments, surveys, reports
            Map("GET", "/api/Assessment/GetAssessmentsWithAssessmentInstanceCount", c => ODataValue(store.Assessments(c.User).Select(store.HydratedAssessment)));
            Map("POST", "/api/AssessmentInstance/Tablet/GetLastCompletedAndActive", c => ODataValue(LastCompletedAndActive(data.AssessmentInstances,
                i => store.MasterOfAssessment(IntOf(i, "AssessmentId")), c.Ints("masterAssessmentIds"), c.Ints("moduleContentIds"))
                .Select(i => store.AssessmentContent(c.User, i)).Where(i => i != null)));

            // assessments on a record: counts, new, paged lists, summary, complete
            Map("GET", "/api/Assessment/GetAssessmentsWithAssessmentInstanceCount/{id:int}", c => store.AssessmentCounts(c.User, c.Id()));
            Map("GET", "/api/Assessment/GetPublishedId/{id:int}", c => ODataValue(store.PublishedAssessmentId(c.Id())));
            Map("GET", "/api/AssessmentInstance/New/{assessmentId:int}/{moduleContentId:int}", c => store.NewAssessmentInstance(c.User, c.Id("assessmentId"), c.Id("moduleContentId")));
            Map("GET", "/api/AssessmentInstance/GetByPage/{master:int}/{moduleContentId:int}/{page:int}/{size:int}/{completed}", c => ODataValue(store
                .AssessmentInstances(c.User, c.Id("master"), c.Id("moduleContentId"), c.Route("completed")).Skip((Math.Max(c.Id("page"), 1) - 1) * c.Id("size")).Take(c.Id("size"))));
            Map("POST", "/api/odata/AssessmentInstances", c => store.AddAssessmentInstance(c.User, (JObject)c.Body));
            Map("GET", "/api/AssessmentInstance/{id:int}/Summary", c => store.AssessmentInstance(c.User, c.Id()) is JObject i ? store.AssessmentContent(c.User, i) : null);
            Map("POST", "/api/AssessmentInstance/{id:int}/", c => store.CompleteAssessmentInstance(c.User, c.Id()));
            Map("POST", "/api/AssessmentInstance/{id:int}/UpdateModifiedDate", c => store.AssessmentInstance(c.User, c.Id()) is JObject i
                ? i["Modified"] = c.Str("modifiedDate") ?? Now : null);

            Map("POST", "/api/permission/GetLoggedIn", c => ODataValue(data.SurveyPermissions.Where(p => store.GroupsOf(c.User).Contains(IntOf(p, "UserGroupId"))
                && (c.Ints("surveyIds").Count == 0 || c.Ints("surveyIds").Contains(IntOf(p, "SurveyId"))) && (!BoolOf(c.Body, "activeOnly") || store.SurveyIsActive(IntOf(p, "SurveyId"))))));
            Map("POST", "/api/Survey/tablet/GetActive", c => ODataValue(c.Ints("masterSurveyIds").Where(store.SurveyIsActive)));
            Map("POST", "/api/Survey/Tablet/Ids", c => ODataValue(store.SurveyIdsToLoad(c.Ints("masterSurveyIds"), c.Ints("moduleContentIds"))));
            Map("POST", "/api/Survey/GetHydratedSurveys", c => store.HydratedSurveys(c.Ints("surveyIds")));
            Map("POST", "/api/SurveyInstance/GetLastCompletedAndActive", c => ODataValue(LastCompletedAndActive(data.SurveyInstances,
                i => store.MasterOfSurvey(IntOf(i, "SurveyId")), c.Ints("masterSurveyIds"), c.Ints("moduleContentIds"))));
            Map("GET", "/api/Report/GetHydratedReport/{id}", c => data.Reports.FirstOrDefault(r => IntOf(r, "ReportId") == c.Id()));

            // surveys on a record: survey lists, instances with their answers and files, complete, share, delete
            Map("GET", "/api/Survey/GetPublished/{id}", c => store.HydratedSurvey(c.User, store.PublishedSurvey(c.Id())));
            Map("GET", "/api/Survey/GetHydratedSurvey/{id}", c => store.HydratedSurvey(c.User, data.Surveys.Concat(data.SubSurveys).FirstOrDefault(s => IntOf(s, "SurveyId") == c.Id())));
            Map("GET", "/api/Survey/GetSurveyInstanceCount/{id}", c => ODataValue(store.SurveyInstanceCounts(c.User, c.Id())));
            Map("GET", "/api/SurveyInstance/GetByPage/{master}/{content}/{page}/{size}/{completed}", c => ODataValue(store.SurveyInstancePage(c.User,
                c.Id("master"), c.Id("content"), c.Id("page"), c.Id("size"), c.Route("completed"))));
            Map("GET", "/api/SurveyInstance/GetLastOfSurvey/{survey}/{content}", c => Json(store.LastCompleted(c.User, c.Id("survey"), c.Id("content"))));
            Map("GET", "/api/SurveyInstance/GetHydratedSurveyInstance/{id}", c => ODataValue(new[] { store.SurveyInstance(c.User, c.Id()) }.Where(i => i != null)));
            Map("POST", "/api/odata/SurveyInstances", c => Json(store.SaveSurveyInstance(c.User, (JObject)c.Body), 201));
            Map("PUT", "/api/odata/SurveyInstances({id})", c => store.SaveSurveyInstance(c.User, (JObject)c.Body, c.Id()));
            Map("POST", "/api/SurveyInstance/Complete/{id}", c => store.Complete(c.User, c.Id(), (JObject)c.Body));
            Map("POST", "/api/Survey/ShareSurvey/{id}", c => store.Share(c.User, c.Id(), (JObject)c.Body));
            Map("DELETE", "/api/SurveyInstance/{id}", c =>
            {
                var instance = store.SurveyInstance(c.User, c.Id());
                return instance == null ? null : instance["IsDeleted"] = true;
            });
            Map("POST", "/api/Files/Upload", c => store.Upload(c.User, c.Http.Request.ReadFormAsync().Result.Files["image"], c.Http.Request.Headers));

            // preview surveys (admins): the module's surveys changed since they were last published
            Map("GET", "/api/Survey/tablet/GetModified/{id}", c => c.User.IsAdmin ? ODataValue(store.ModifiedSurveys(c.User, c.Id())) : Json("Preview is for admins.", 403));

            // work orders: the Galralin customer lookup and work orders; SI7 (token or REST calls, as the company is configured)
            Map("POST", "/api/Sevice/Get", c => store.GalralinTasks(c.User, c.Str("CustomerNumber")));
            Map("POST", "/api/Sevice", c => store.GalralinWorkOrder(c.User, (JObject)c.Body));
            Map("GET", "/api/SI7/Visibility", c => ODataValue(BoolOf(store.SI7Of(c.User), "Visible") ? "true" : "false"));
            Map("POST", "/api/SI7/RestIsConfigured", c => ODataValue(BoolOf(store.SI7Of(c.User), "RestConfigured") ? "true" : "false"));
            Map("POST", "/api/SI7/Login", c => store.SI7Login(c.User, c.Str("email")));
            Map("POST", "/api/SI7/{call}", c => store.SI7(c.User, c.Route("call"), (JObject)c.Body));

            // what the app sends in: feedback and its error log
            Map("POST", "/api/Feedback/FeedbackEmailFromTablet", c => Stamp((JObject)c.Body, "FeedbackId", data.Feedback, c.User) != null);
            Map("POST", "/api/error/LogOnTelviVo/{**rest}", c =>
            {
                Console.WriteLine($"app log ({c.User.Username}): {c.Str("Message")}");
                return Stamp((JObject)c.Body, "LogId", data.Logs, c.User) != null;
            });
            return app;
        }

        public static IResult Json(object answer, int status = 200) =>
            Results.Content(JsonConvert.SerializeObject(answer), "application/json", Encoding.UTF8, status);
    }

    /// <summary>
    /// One call: who makes it, its route values and its body.
    /// </summary>
    public class Call
    {
        public HttpContext Http;
        public Account User;
        public string Text;
        JToken body;

        public JToken Body => body ??= string.IsNullOrWhiteSpace(Text) ? new JObject() : JsonConvert.DeserializeObject<JToken>(Text, Settings);

        public string BaseUrl => $"{Http.Request.Scheme}://{Http.Request.Host}";

        /// <summary>The company whose ApiUrl the call came to.</summary>
        public Company Company => Http.Items[typeof(Company)] as Company;

        public string Route(string name) => (string)Http.GetRouteValue(name);

        public int Id(string name = "id") => int.Parse(Route(name));

        public string Str(string name) => (string)Field(name);

        public int Int(string name) => (int?)Field(name) ?? 0;

        public List<int> Ints(string name) => Field(name)?.Values<int>().ToList() ?? new List<int>();

        JToken Field(string name) => (Body as JObject)?.GetValue(name, StringComparison.OrdinalIgnoreCase);
    }
}
