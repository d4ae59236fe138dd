// Stand-in for the company servers (the company-lookup server and the company web API), which can't be had.
// The data behind it: seed.json, loaded at start and then kept in memory; the accounts and their bearer tokens;
// and the work the calls ask for (permissions, hydration, searches, last completed instances).
using System.Globalization;
using System.Security.Cryptography;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TelviVo.DataModel.Entities;
using TelviVo.DataModel.Search.TransferObjects;
using TelviVo.DataModel.TransferObjects;

namespace ApiServer
{
    public class Company
    {
        public int CompanyId;
        public string CompanyName;
        public string InstanceId;
        public List<int> UserGroupIds = new List<int>();
        public JObject AdminInfo = new JObject();
    }

    /// <summary>
    /// A user's sign-in to one company (an email may have one per company).
    /// </summary>
    public class Account
    {
        public string Email;
        public string Password;
        public int CompanyId;
        public int UserGroupId;
        public string Username;
        public bool IsAdmin;
        public bool PasswordExpired;
        public string ResetToken;
    }

    /// <summary>
    /// Two module contents joined through a ModuleModule (the related tab, related searches).
    /// </summary>
    public class Relation
    {
        public int ModuleModuleId;
        public int LeftModuleContentId;
        public int RightModuleContentId;
    }

    public class Seed
    {
        public List<Company> Companies = new List<Company>();
        public List<Account> Accounts = new List<Account>();
        public List<Relation> Relations = new List<Relation>();
        public List<JObject> PasswordResets = new List<JObject>();
        public List<JObject> UserGroups = new List<JObject>(), GlobalSettings = new List<JObject>(), ModulePermissions = new List<JObject>(),
            SurveyPermissions = new List<JObject>(), Modules = new List<JObject>(), ValueLists = new List<JObject>(), ModuleContents = new List<JObject>(),
            Surveys = new List<JObject>(), SubSurveys = new List<JObject>(), Assessments = new List<JObject>(), Reports = new List<JObject>(),
            Bookmarks = new List<JObject>(), RecentModuleContents = new List<JObject>(), SurveyInstances = new List<JObject>(),
            AssessmentInstances = new List<JObject>(), Logs = new List<JObject>(), Feedback = new List<JObject>(),
            SurveyShares = new List<JObject>(), Documents = new List<JObject>();
        public List<JObject> GalralinSites = new List<JObject>(), GalralinWorkOrders = new List<JObject>(),
            SI7 = new List<JObject>(), SI7Locations = new List<JObject>(), SI7Equipment = new List<JObject>(), SI7WorkOrders = new List<JObject>();
    }

    public class Store
    {
        /// <summary>
        /// The app's DTO each seed item (by JSON path) is read as, so a name the app does not know stops the load.
        /// </summary>
        static readonly Dictionary<string, Type> Shapes = new Dictionary<string, Type>
        {
            ["UserGroups[*]"] = typeof(UserGroup), ["GlobalSettings[*]"] = typeof(GlobalSettingDTO), ["ModulePermissions[*]"] = typeof(ModulePermissionDTO),
            ["SurveyPermissions[*]"] = typeof(SurveyPermissionDTO), ["Modules[*]"] = typeof(ModuleHydratedDTO), ["ValueLists[*]"] = typeof(ValueListDTO),
            ["ModuleContents[*]"] = typeof(ModuleContentHydratedDTO), ["Surveys[*]"] = typeof(SurveyDTO), ["SubSurveys[*]"] = typeof(SubSurveyDTO),
            ["Assessments[*]"] = typeof(AssessmentFullDTO), ["Reports[*]"] = typeof(ReportDTO), ["Bookmarks[*]"] = typeof(Bookmark),
            ["RecentModuleContents[*]"] = typeof(MobileRecentModuleContent), ["SurveyInstances[*]"] = typeof(SurveyInstanceHydrateDTO),
            ["AssessmentInstances[*]"] = typeof(AssessmentInstanceContentDTO), ["Companies[*].AdminInfo"] = typeof(CompanyAdminInfoDTO),
        };

        /// <summary>
        /// How long an access token lasts (setting tokenSeconds, default 30 minutes); a call with an older one is answered 401.
        /// </summary>
        public TimeSpan TokenLife = TimeSpan.FromMinutes(30);

        /// <summary>
        /// Dates stay the text they came as (the app may run in the same process, so the global defaults are left alone).
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        public Seed Data;
        readonly Dictionary<string, (Account User, DateTimeOffset Expires)> tokens = new Dictionary<string, (Account, DateTimeOffset)>();
        readonly Dictionary<string, Account> refreshTokens = new Dictionary<string, Account>();

        public static Store Load(string path)
        {
            var seed = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(path), Settings);
            var strict = JsonSerializer.Create(new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Error, DateParseHandling = DateParseHandling.None });
            foreach (var shape in Shapes)
            {
                foreach (var item in seed.SelectTokens(shape.Key))
                {
                    try
                    {
                        item.ToObject(shape.Value, strict);
                    }
                    catch (JsonException e)
                    {
                        throw new InvalidDataException($"{path} {item.Path}: {e.Message}");
                    }
                }
            }
            // A record's attribute values name the record they belong to, as the server's tables have them.
            foreach (var value in seed.SelectTokens("ModuleContents[*].ModuleAttributeContents[*]").ToList())
            {
                value["ModuleContentId"] = value.Parent.Parent.Parent["ModuleContentId"];
            }
            return new Store { Data = seed.ToObject<Seed>(JsonSerializer.Create(Settings)) };
        }

        #region helpers

        public static int IntOf(JToken t, string name) => (int?)t?[name] ?? 0;

        public static bool BoolOf(JToken t, string name) => (bool?)t?[name] ?? false;

        public static object ODataValue(object list) => new { value = list };

        public static string Now => DateTimeOffset.Now.ToString("o");

        public static DateTimeOffset When(JToken t, string name) =>
            DateTimeOffset.TryParse((string)t?[name], CultureInfo.InvariantCulture, DateTimeStyles.None, out var when) ? when : DateTimeOffset.MinValue;

        static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24));

        /// <summary>
        /// The integer values of every property with that name anywhere below the roots (ids a survey or module refers to).
        /// </summary>
        static HashSet<int> Refs(IEnumerable<JToken> roots, string name) =>
            roots.OfType<JContainer>().SelectMany(r => r.Descendants()).OfType<JProperty>()
                .Where(p => p.Name == name && p.Value.Type == JTokenType.Integer).Select(p => (int)p.Value).ToHashSet();

        /// <summary>
        /// Gives a new row its id, owner and times.
        /// </summary>
        public static JObject Stamp(JObject row, string idName, List<JObject> list, Account user)
        {
            row[idName] = list.Select(x => IntOf(x, idName)).DefaultIfEmpty(0).Max() + 1;
            row["Created"] = row["Modified"] = Now;
            row["CreatedByUserId"] = row["LastModifiedByUserId"] = user.UserGroupId;
            list.Add(row);
            return row;
        }

        #endregion

        #region sign in

        public Company CompanyOf(Account user) => Data.Companies.First(c => c.CompanyId == user.CompanyId);

        /// <summary>
        /// The company lookup: every company the email has a sign-in for, each served under its own path of this server's address.
        /// </summary>
        public object Companies(string email, string baseUrl) =>
            Data.Accounts.Where(a => a.Email.Equals(email, StringComparison.OrdinalIgnoreCase)).Select(a => new
            {
                CompanyOf(a).CompanyId, CompanyOf(a).CompanyName, ApiUrl = baseUrl + "/" + CompanyOf(a).InstanceId, a.Username, a.UserGroupId, IsLoaded = false, CompanyOf(a).InstanceId,
            }).ToList();

        /// <summary>
        /// POST /token: the password and refresh_token grants; the body is a form whatever its content type.
        /// </summary>
        public object Token(string body, Company company)
        {
            var form = QueryHelpers.ParseQuery(body);
            string Field(string key) => form.TryGetValue(key, out var v) ? v.ToString() : null;
            Account user;
            if (Field("grant_type") == "refresh_token")
            {
                if (!refreshTokens.TryGetValue(Field("refresh_token") ?? "", out user) || user.CompanyId != company?.CompanyId)
                {
                    return Program.Json(new { error = "invalid_grant", error_description = "The refresh token is invalid." }, 400);
                }
            }
            else
            {
                user = Data.Accounts.FirstOrDefault(a => a.CompanyId == company?.CompanyId && a.Username.Equals(Field("username"), StringComparison.OrdinalIgnoreCase));
                if (user == null || user.Password != Field("password"))
                {
                    return Program.Json(new { error = "invalid_grant", error_description = "The username or password is incorrect." }, 400);
                }
                if (user.PasswordExpired)
                {
                    user.ResetToken = NewToken();
                    return Program.Json(new { error = "Password Reset", error_description = user.ResetToken + "/" + user.UserGroupId }, 400);
                }
            }
            var issued = DateTimeOffset.UtcNow;
            var access = NewToken();
            var refresh = NewToken();
            tokens[access] = (user, issued + TokenLife);
            refreshTokens[refresh] = user;
            return new JObject
            {
                ["access_token"] = access, ["token_type"] = "bearer", ["expires_in"] = (long)TokenLife.TotalSeconds - 1, ["refresh_token"] = refresh,
                ["UserGroupId"] = user.UserGroupId, ["IsAdmin"] = user.IsAdmin, ["IsSuperAdmin"] = false,
                [".issued"] = issued.ToString("r"), [".expires"] = (issued + TokenLife).ToString("r"),
            };
        }

        /// <summary>
        /// The account an "Authorization: bearer token" header stands for at that company, or null.
        /// </summary>
        public Account UserFor(string authorization, Company company)
        {
            var parts = (authorization ?? "").Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            return parts.Length == 2 && parts[0].Equals("bearer", StringComparison.OrdinalIgnoreCase) && tokens.TryGetValue(parts[1].Trim(), out var token)
                && token.Expires > DateTimeOffset.UtcNow && token.User.CompanyId == company?.CompanyId ? token.User : null;
        }

        #endregion

        #region passwords

        /// <summary>
        /// The one password complexity rule: eight characters or more, an upper-case letter, a lower-case letter and a digit.
        /// </summary>
        static bool MeetsRule(string password) =>
            System.Text.RegularExpressions.Regex.IsMatch(password ?? "", "^(?=.*[A-Z])(?=.*[0-9])(?=.*[a-z]).{8,}$");

        /// <summary>
        /// Forgot password: the email's sign-in to the company asked (each one when none is named) gets a reset token, and the email that carries it is recorded.
        /// </summary>
        public object ForgotPassword(string email, Company company)
        {
            var users = Data.Accounts.Where(a => a.Email.Equals(email, StringComparison.OrdinalIgnoreCase) && (company == null || a.CompanyId == company.CompanyId)).ToList();
            if (users.Count == 0)
            {
                return Program.Json("No account has that email.", 400);
            }
            foreach (var user in users)
            {
                user.ResetToken = NewToken();
                Stamp(new JObject { ["Email"] = user.Email, ["UserGroupId"] = user.UserGroupId, ["Token"] = user.ResetToken }, "PasswordResetId", Data.PasswordResets, user);
                Console.WriteLine($"password reset email to {user.Email} ({user.Username}), token {user.ResetToken}");
            }
            return "Email Sent";
        }

        /// <summary>
        /// Sets the password with a reset token (an expired password's or a forgot-password email's).
        /// </summary>
        public object SetPassword(string resetToken, string newPassword, int userGroupId)
        {
            var user = Data.Accounts.FirstOrDefault(a => a.UserGroupId == userGroupId && a.ResetToken != null && a.ResetToken == resetToken);
            if (user == null)
            {
                return Program.Json("The reset token is not valid.", 400);
            }
            if (!MeetsRule(newPassword))
            {
                return Program.Json("The new password does not meet the complexity rule.", 400);
            }
            user.Password = newPassword;
            user.PasswordExpired = false;
            user.ResetToken = null;
            return "Password Set";
        }

        /// <summary>
        /// Change password; the app treats an answer holding "Not" or "Fail" as a failure.
        /// </summary>
        public object ChangePassword(Account user, string current, string password, string confirm)
        {
            var problem = current != user.Password ? "Failed: the current password is not correct."
                : password != confirm ? "Failed: the new passwords do not match."
                : !MeetsRule(password) ? "Failed: the new password does not meet the complexity rule."
                : null;
            if (problem != null)
            {
                return Program.Json(problem, 400);
            }
            user.Password = password;
            return "Password Changed";
        }

        #endregion

        #region permissions and modules

        public JObject UserGroup(int id) => Data.UserGroups.FirstOrDefault(g => IntOf(g, "UserGroupId") == id);

        /// <summary>
        /// The user and the groups the user is bound to: the holders of the user's permissions.
        /// </summary>
        public List<int> GroupsOf(Account user) =>
            (UserGroup(user.UserGroupId)?["Groups"] ?? new JArray()).Select(g => IntOf(g, "GroupUserGroupId")).Append(user.UserGroupId).ToList();

        public IEnumerable<JObject> ModulePermissions(Account user) => Data.ModulePermissions.Where(p => GroupsOf(user).Contains(IntOf(p, "UserGroupId")));

        public IEnumerable<JObject> Modules(Account user)
        {
            var readable = ModulePermissions(user).Where(p => BoolOf(p, "Read")).Select(p => IntOf(p, "ModuleId")).ToHashSet();
            return Data.Modules.Where(m => readable.Contains(IntOf(m["Module"], "ModuleId")));
        }

        public IEnumerable<JObject> Contents(Account user)
        {
            var modules = Modules(user).Select(m => IntOf(m["Module"], "ModuleId")).ToHashSet();
            return Data.ModuleContents.Where(c => modules.Contains(IntOf(c, "ModuleId")) && !BoolOf(c, "IsDeleted"));
        }

        public List<JObject> ValueListsFor(IEnumerable<JToken> roots)
        {
            var ids = Refs(roots, "ValueListId");
            return Data.ValueLists.Where(v => ids.Contains(IntOf(v, "ValueListId"))).ToList();
        }

        /// <summary>
        /// HydratedModuleDTO: the readable modules asked for (all when none are named) and the value lists they use.
        /// </summary>
        public object HydratedModules(Account user, ICollection<int> ids)
        {
            var modules = Modules(user).Where(m => ids.Count == 0 || ids.Contains(IntOf(m["Module"], "ModuleId"))).ToList();
            return new { HydratedModules = modules, HydratedValueLists = ValueListsFor(modules) };
        }

        /// <summary>
        /// Records the user's visit to a module content (recent locations).
        /// </summary>
        public JObject Visit(Account user, int moduleContentId)
        {
            var row = Data.RecentModuleContents.FirstOrDefault(r => IntOf(r, "UserGroupId") == user.UserGroupId && IntOf(r, "ModuleContentId") == moduleContentId)
                ?? Stamp(new JObject { ["ModuleContentId"] = moduleContentId, ["UserGroupId"] = user.UserGroupId }, "MobileRecentModuleContentId", Data.RecentModuleContents, user);
            row["Modified"] = Now;
            return row;
        }

        public int LocationModuleId => int.TryParse((string)Data.GlobalSettings.FirstOrDefault(g => (string)g["Name"] == "Location ModuleId")?["Value"], out var id) ? id : 1;

        #endregion

        #region surveys and assessments

        public int MasterOfSurvey(int surveyId) => (int?)Data.Surveys.FirstOrDefault(s => IntOf(s, "SurveyId") == surveyId)?["MasterSurveyId"] ?? surveyId;

        public bool SurveyIsActive(int masterSurveyId) =>
            Data.Surveys.Any(s => (int?)s["MasterSurveyId"] == masterSurveyId && IntOf(s, "SurveyStatusTypeId") == (int)TelviVo.DataModel.Enum.SurveyStatusType.Active);

        /// <summary>
        /// The newest active version of each master survey, and the versions the instances on those contents were taken with.
        /// </summary>
        public List<int> SurveyIdsToLoad(List<int> masterSurveyIds, List<int> moduleContentIds) =>
            masterSurveyIds.Select(m => Data.Surveys.Where(s => (int?)s["MasterSurveyId"] == m && IntOf(s, "SurveyStatusTypeId") == 1).Select(s => IntOf(s, "SurveyId")).DefaultIfEmpty(0).Max())
                .Where(id => id > 0)
                .Concat(Data.SurveyInstances.Where(i => moduleContentIds.Contains(IntOf(i, "ModuleContentId")) && masterSurveyIds.Contains(MasterOfSurvey(IntOf(i, "SurveyId")))).Select(i => IntOf(i, "SurveyId")))
                .Distinct().ToList();

        /// <summary>
        /// SurveysHydratedDTO: the surveys, the sub surveys their questions open and the value lists both use.
        /// </summary>
        public object HydratedSurveys(List<int> surveyIds)
        {
            var surveys = Data.Surveys.Where(s => surveyIds.Contains(IntOf(s, "SurveyId"))).ToList();
            var subIds = Refs(surveys, "SubSurveyId");
            var subSurveys = Data.SubSurveys.Where(s => subIds.Contains(IntOf(s, "SurveyId"))).ToList();
            return new { Surveys = surveys, SubSurveys = subSurveys, ValueLists = ValueListsFor(surveys.Concat(subSurveys)) };
        }

        /// <summary>
        /// AssessmentFullDTO with the modules and surveys it names by id filled in.
        /// </summary>
        public JObject HydratedAssessment(JObject assessment)
        {
            var copy = (JObject)assessment.DeepClone();
            var moduleIds = Refs(assessment["Modules"] ?? new JArray(), "ModuleId");
            var surveyIds = Refs(assessment["Surveys"] ?? new JArray(), "SurveyId");
            copy["Modules"] = new JArray(Data.Modules.Select(m => m["Module"]).Where(m => moduleIds.Contains(IntOf(m, "ModuleId"))));
            copy["Surveys"] = new JArray(Data.Surveys.Where(s => surveyIds.Contains(IntOf(s, "SurveyId"))));
            return copy;
        }

        /// <summary>
        /// The assessments whose top module the user can read.
        /// </summary>
        public IEnumerable<JObject> Assessments(Account user)
        {
            var modules = Modules(user).Select(m => IntOf(m["Module"], "ModuleId")).ToHashSet();
            return Data.Assessments.Where(a => (a["Assessment"]["ModuleModuleAssessments"] ?? new JArray()).Any(m => modules.Contains(IntOf(m, "ModuleId"))));
        }

        public int MasterOfAssessment(int assessmentId) =>
            Data.Assessments.Select(a => a["Assessment"]).Where(a => IntOf(a, "AssessmentId") == assessmentId).Select(a => (int?)a["MasterAssessmentId"]).FirstOrDefault() ?? assessmentId;

        /// <summary>
        /// Per master and module content: the instances still open and the last completed one.
        /// </summary>
        public static List<JObject> LastCompletedAndActive(IEnumerable<JObject> instances, Func<JObject, int> master, List<int> masterIds, List<int> moduleContentIds) =>
            instances.Where(i => !BoolOf(i, "IsDeleted") && masterIds.Contains(master(i)) && moduleContentIds.Contains(IntOf(i, "ModuleContentId")))
                .GroupBy(i => (master(i), IntOf(i, "ModuleContentId")))
                .SelectMany(g => g.Where(i => (string)i["Completed"] == null)
                    .Concat(g.Where(i => (string)i["Completed"] != null).OrderByDescending(i => When(i, "Completed")).Take(1)))
                .ToList();

        #endregion

        #region preview surveys

        /// <summary>
        /// MobileSurveyDisplayDTO rows of the module's master surveys (the rows without a MasterSurveyId, the copy admins
        /// edit) changed since their newest version was published, or never published.
        /// </summary>
        public List<object> ModifiedSurveys(Account user, int moduleId) =>
            Modules(user).Where(m => IntOf(m["Module"], "ModuleId") == moduleId).SelectMany(m => m["Module"]["ModuleSurveys"] ?? new JArray())
                .Select(link => Data.Surveys.FirstOrDefault(s => IntOf(s, "SurveyId") == IntOf(link, "SurveyId") && IntOf(s, "MasterSurveyId") == 0))
                .Where(master => master != null && When(master, "Modified") > Data.Surveys.Where(s => IntOf(s, "MasterSurveyId") == IntOf(master, "SurveyId"))
                    .Select(s => When(s, "Created")).DefaultIfEmpty(DateTimeOffset.MinValue).Max())
                .Select(master => (object)new { SurveyId = IntOf(master, "SurveyId"), Name = (string)master["Name"] }).ToList();

        #endregion

        #region survey instances (surveys on a record)

        /// <summary>
        /// SurveyHydratedDTO: one survey (or sub survey) carrying the user's permissions on its master, with the sub surveys
        /// its questions open and the value lists both use.
        /// </summary>
        public object HydratedSurvey(Account user, JObject survey)
        {
            if (survey == null)
            {
                return null;
            }
            var copy = (JObject)survey.DeepClone();
            copy["SurveyPermissions"] = new JArray(SurveyPermissions(user, (int?)survey["MasterSurveyId"] ?? IntOf(survey, "SurveyId")));
            var subIds = Refs(new[] { survey }, "SubSurveyId");
            var subSurveys = Data.SubSurveys.Where(s => subIds.Contains(IntOf(s, "SurveyId"))).ToList();
            return new { Survey = copy, SubSurveys = subSurveys, ValueLists = ValueListsFor(subSurveys.Prepend(survey)) };
        }

        public IEnumerable<JObject> SurveyPermissions(Account user, int masterSurveyId) =>
            Data.SurveyPermissions.Where(p => IntOf(p, "SurveyId") == masterSurveyId && GroupsOf(user).Contains(IntOf(p, "UserGroupId")));

        public JObject PublishedSurvey(int masterSurveyId) =>
            Data.Surveys.Where(s => (int?)s["MasterSurveyId"] == masterSurveyId && IntOf(s, "SurveyStatusTypeId") == (int)TelviVo.DataModel.Enum.SurveyStatusType.Active)
                .OrderByDescending(s => IntOf(s, "SurveyId")).FirstOrDefault();

        /// <summary>
        /// The instances the user's company holds (made by one of its users), not deleted.
        /// </summary>
        public IEnumerable<JObject> SurveyInstances(Account user) =>
            Data.SurveyInstances.Where(i => !BoolOf(i, "IsDeleted") && CompanyOf(user).UserGroupIds.Contains(IntOf(i, "CreatedByUserId")));

        public JObject SurveyInstance(Account user, int id) => SurveyInstances(user).FirstOrDefault(i => IntOf(i, "SurveyInstanceId") == id);

        /// <summary>
        /// The instances of a master survey taken on a record on their own (not inside an assessment).
        /// </summary>
        IEnumerable<JObject> SurveyInstances(Account user, int masterSurveyId, int moduleContentId) =>
            SurveyInstances(user).Where(i => IntOf(i, "ModuleContentId") == moduleContentId && MasterOfSurvey(IntOf(i, "SurveyId")) == masterSurveyId && IntOf(i, "AssessmentInstanceId") == 0);

        /// <summary>
        /// The surveys of the record's module the user may read, with the instances of each on the record (those outside assessments).
        /// </summary>
        public object SurveyInstanceCounts(Account user, int moduleContentId)
        {
            var content = Contents(user).FirstOrDefault(c => IntOf(c, "ModuleContentId") == moduleContentId);
            var module = Modules(user).FirstOrDefault(m => IntOf(m["Module"], "ModuleId") == IntOf(content, "ModuleId"));
            var masters = (module?["Module"]?["ModuleSurveys"] ?? new JArray()).Select(s => IntOf(s, "SurveyId"))
                .Where(m => PublishedSurvey(m) != null && SurveyPermissions(user, m).Any(p => BoolOf(p, "Read")));
            return masters.Select(m => new
            {
                MasterSurveyId = m, Name = (string)PublishedSurvey(m)["Name"],
                SurveyInstanceCount = SurveyInstances(user, m, moduleContentId).Count(),
            }).ToList();
        }

        /// <summary>
        /// SurveyInstanceByPageDTO rows of a survey's instances on a record, newest change first; completed "true", "false" or
        /// "null" (all).
        /// </summary>
        public object SurveyInstancePage(Account user, int masterSurveyId, int moduleContentId, int page, int pageSize, string completed) =>
            SurveyInstances(user, masterSurveyId, moduleContentId).Where(i => completed == "null" || ((string)i["Completed"] != null) == (completed == "true"))
                .OrderByDescending(i => When(i, "Modified")).Skip((Math.Max(page, 1) - 1) * pageSize).Take(pageSize)
                .Select(i => new
                {
                    SurveyInstanceId = IntOf(i, "SurveyInstanceId"), SurveyId = IntOf(i, "SurveyId"), MasterSurveyId = masterSurveyId,
                    Name = (string)Data.Surveys.FirstOrDefault(s => IntOf(s, "SurveyId") == IntOf(i, "SurveyId"))?["Name"],
                    Created = i["Created"], CreatedByUserId = IntOf(i, "CreatedByUserId"), Modified = i["Modified"], LastModifiedByUserId = IntOf(i, "LastModifiedByUserId"), Completed = i["Completed"],
                }).ToList();

        /// <summary>
        /// The last completed instance of a survey's master on a record, or null.
        /// </summary>
        public JObject LastCompleted(Account user, int surveyId, int moduleContentId) =>
            SurveyInstances(user).Where(i => IntOf(i, "ModuleContentId") == moduleContentId && MasterOfSurvey(IntOf(i, "SurveyId")) == MasterOfSurvey(surveyId) && (string)i["Completed"] != null)
                .OrderByDescending(i => When(i, "Completed")).FirstOrDefault();

        /// <summary>
        /// Stores an instance the app sends (new, or replacing the one with its id) with its answers; every id still 0
        /// (instance, answer contents and their typed values) gets the next free one.
        /// </summary>
        public JObject SaveSurveyInstance(Account user, JObject instance, int id = 0)
        {
            var old = id == 0 ? null : SurveyInstance(user, id);
            if (id != 0 && old == null)
            {
                return null;
            }
            instance["ModuleContent"] = null;
            if (old == null)
            {
                Stamp(instance, "SurveyInstanceId", Data.SurveyInstances, user);
            }
            else
            {
                instance["SurveyInstanceId"] = id;
                instance["Created"] = old["Created"];
                instance["CreatedByUserId"] = old["CreatedByUserId"];
                instance["Modified"] = Now;
                instance["LastModifiedByUserId"] = user.UserGroupId;
                Data.SurveyInstances[Data.SurveyInstances.IndexOf(old)] = instance;
            }
            foreach (var answer in instance["AnswerContents"] ?? new JArray())
            {
                Assign(answer, "AnswerContentId");
                answer["SurveyInstanceId"] = instance["SurveyInstanceId"];
                foreach (var values in answer.Children<JProperty>().Where(p => p.Value is JArray))
                {
                    foreach (var value in values.Value)
                    {
                        Assign(value, values.Name.TrimEnd('s') + "Id");
                        value["AnswerContentId"] = answer["AnswerContentId"];
                    }
                }
            }
            return instance;
        }

        void Assign(JToken row, string idName)
        {
            if (IntOf(row, idName) == 0)
            {
                row[idName] = Refs(Data.SurveyInstances, idName).DefaultIfEmpty(0).Max() + 1;
            }
        }

        /// <summary>
        /// Completes an instance; an e-mail asked for with it is recorded as a share.
        /// </summary>
        public JObject Complete(Account user, int id, JObject email)
        {
            var instance = SurveyInstance(user, id);
            if (instance != null)
            {
                instance["Completed"] = instance["Modified"] = Now;
                instance["CompletedByUserId"] = instance["LastModifiedByUserId"] = user.UserGroupId;
                if (!string.IsNullOrWhiteSpace((string)email["Recipients"]))
                {
                    Share(user, id, email);
                }
            }
            return instance;
        }

        /// <summary>
        /// Records that the instance was e-mailed: recipients, subject and what the mail holds.
        /// </summary>
        public JObject Share(Account user, int id, JObject email)
        {
            if (SurveyInstance(user, id) == null)
            {
                return null;
            }
            email["SurveyInstanceId"] = id;
            return Stamp(email, "SurveyShareId", Data.SurveyShares, user);
        }

        /// <summary>
        /// Stores a file the app uploads (photo, signature or document) as a Document and answers its DocumentDTO.
        /// </summary>
        public JObject Upload(Account user, IFormFile file, IHeaderDictionary headers)
        {
            if (file == null)
            {
                return null;
            }
            using var bytes = new MemoryStream();
            file.CopyTo(bytes);
            decimal? Number(string name) => decimal.TryParse(headers[name], NumberStyles.Any, CultureInfo.InvariantCulture, out var n) ? n : null;
            return Stamp(new JObject
            {
                ["DocumentGuid"] = Guid.NewGuid(), ["Name"] = (string)headers["DocumentName"] ?? file.FileName, ["Summary"] = (string)headers["DocumentSummary"],
                ["ModuleContentId"] = int.TryParse(headers["ModuleContentId"], out var mc) ? mc : 0, ["OwnerUserId"] = user.UserGroupId, ["OwnerGroupId"] = user.UserGroupId,
                ["Lat"] = Number("Latitude"), ["Lon"] = Number("Longitude"), ["Length"] = bytes.Length, ["DocumentDate"] = Now, ["Version"] = 1,
                ["File"] = Convert.ToBase64String(bytes.ToArray()),
            }, "DocumentId", Data.Documents, user);
        }

        #endregion

        #region work orders (Galralin and SI7)

        readonly Dictionary<string, Account> si7Tokens = new Dictionary<string, Account>();

        JObject GalralinSite(Account user, string customerNumber) => Data.GalralinSites.FirstOrDefault(s => IntOf(s, "CompanyId") == user.CompanyId
            && string.Equals((string)s["CustomerNumber"], customerNumber, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// The customer lookup: the site's tasks as "floor>area|category|task" where they have a category (retail sites),
        /// else "floor|area|task".
        /// </summary>
        public object GalralinTasks(Account user, string customerNumber)
        {
            var site = GalralinSite(user, customerNumber);
            return site == null ? null : ODataValue(site["Tasks"].Select(t =>
                t["Category"] == null ? $"{t["Floor"]}|{t["Area"]}|{t["Task"]}" : $"{t["Floor"]}>{t["Area"]}|{t["Category"]}|{t["Task"]}"));
        }

        /// <summary>
        /// A work order for one of the site's tasks (the category goes as POC); the answer is the number it is given.
        /// </summary>
        public object GalralinWorkOrder(Account user, JObject order)
        {
            var tasks = GalralinSite(user, (string)order["CustomerNumber"])?["Tasks"] ?? new JArray();
            if (!tasks.Any(t => (string)t["Floor"] == (string)order["Floor"] && (string)t["Area"] == (string)order["Area"]
                && (string)t["Task"] == (string)order["Task"] && ((string)t["Category"] ?? "") == ((string)order["POC"] ?? "")))
            {
                return Program.Json(ODataValue("The site has no such task."), 400);
            }
            return ODataValue(IntOf(Stamp(order, "WorkOrderNumber", Data.GalralinWorkOrders, user), "WorkOrderNumber").ToString());
        }

        public JObject SI7Of(Account user) => Data.SI7.FirstOrDefault(s => IntOf(s, "CompanyId") == user.CompanyId);

        /// <summary>
        /// SI7 Login: a token for the signed-in user's own email where the company has SI7, else "".
        /// </summary>
        public object SI7Login(Account user, string email)
        {
            if (SI7Of(user) == null || !user.Email.Equals(email ?? "", StringComparison.OrdinalIgnoreCase))
            {
                return ODataValue("");
            }
            var token = NewToken();
            si7Tokens[token] = user;
            return ODataValue(token);
        }

        /// <summary>
        /// The SI7 lists and work orders. The token calls need the user's token from SI7 Login, the REST ones (GetRest...,
        /// RestCreateWorkOrder) a company configured for REST. A level, group or style is chosen by its Number or Name.
        /// </summary>
        public object SI7(Account user, string call, JObject body)
        {
            var rest = call.Contains("Rest");
            if (SI7Of(user) == null || rest != BoolOf(SI7Of(user), "RestConfigured"))
            {
                return Program.Json(ODataValue($"SI7 is not configured for {(rest ? "REST" : "token")} calls."), 400);
            }
            if (!rest && !(si7Tokens.TryGetValue((string)body["token"] ?? "", out var holder) && holder == user))
            {
                return Program.Json(ODataValue("The SI7 token is not valid."), 400);
            }
            var locations = Data.SI7Locations.Where(l => IntOf(l, "CompanyId") == user.CompanyId);
            var equipment = Data.SI7Equipment.Where(e => IntOf(e, "CompanyId") == user.CompanyId);
            var problemCodes = equipment.SelectMany(g => g["Items"]).Where(s => body["E2"] == null || Is(s, body["E2"])).SelectMany(s => s["Items"]);
            switch (call.Replace("Rest", ""))
            {
                case "GetL1Basics": return Listed(locations);
                case "GetL2Basics": return Listed(Items(locations, body["L1"]));
                case "GetL3Basics": return Listed(Items(locations, body["L1"], body["L2"]));
                case "GetL4Basics": case "GetL4Basics3.4": return Listed(Items(locations, body["L1"], body["L2"], body["L3"]));
                case "GetEquipGroupsListBasics": case "GetEquipGroupsList": return Listed(equipment);
                case "GetEquipStyleListBasics": case "GetEquipStyleList": return Listed(Items(equipment, body["E1"]));
                case "GetProblemCodeListBasics": case "GetProblemCodeList": return Listed(problemCodes);
                case "CreateWorkOrder":
                    var space = Items(locations, body["L1"], body["L2"], body["L3"]).FirstOrDefault(s => Is(s, body["L4"]));
                    var currencies = ((string)Data.GlobalSettings.FirstOrDefault(g => (string)g["Name"] == "SI7 Currency Codes")?["Value"] ?? "").Split(',');
                    if (space == null || !problemCodes.Any(p => Is(p, body["ProblemCode"]))
                        || rest && ((string)body["customerNumber"] != (string)space["Number"] || !currencies.Contains((string)body["CurrencyCode"])))
                    {
                        return Program.Json(ODataValue("No such space, problem code or currency."), 400);
                    }
                    body.Remove("token");
                    body["CompanyId"] = user.CompanyId;
                    return ODataValue(IntOf(Stamp(body, "WorkOrderNumber", Data.SI7WorkOrders, user), "WorkOrderNumber").ToString());
                default:
                    return null;
            }
        }

        static bool Is(JToken item, JToken key) => (string)item["Number"] == (string)key || (string)item["Name"] == (string)key;

        /// <summary>
        /// The items below the one chosen at each level of the path.
        /// </summary>
        static IEnumerable<JToken> Items(IEnumerable<JToken> list, params JToken[] path) =>
            path.Aggregate(list, (items, key) => items.FirstOrDefault(i => Is(i, key))?["Items"] ?? new JArray());

        static object Listed(IEnumerable<JToken> items) => ODataValue(items.Select(i => new JObject(((JObject)i).Properties().Where(p => p.Name != "Items" && p.Name != "CompanyId"))));

        #endregion

        #region assessment instances

        JObject AssessmentById(int assessmentId) => Data.Assessments.FirstOrDefault(a => IntOf(a["Assessment"], "AssessmentId") == assessmentId);

        /// <summary>
        /// The newest active version of a master assessment, or 0.
        /// </summary>
        public int PublishedAssessmentId(int masterAssessmentId) =>
            Data.Assessments.Select(a => a["Assessment"])
                .Where(a => MasterOfAssessment(IntOf(a, "AssessmentId")) == masterAssessmentId && IntOf(a, "AssessmentStatusTypeId") == (int)TelviVo.DataModel.Enum.AssessmentStatusType.Active)
                .Select(a => IntOf(a, "AssessmentId")).DefaultIfEmpty(0).Max();

        /// <summary>
        /// The user's instances of a master assessment on a module content, newest first; completed "true" or "false" keeps those only.
        /// </summary>
        public IEnumerable<JObject> AssessmentInstances(Account user, int masterAssessmentId, int moduleContentId, string completed = "null") =>
            Data.AssessmentInstances.Where(i => !BoolOf(i, "IsDeleted") && IntOf(i, "ModuleContentId") == moduleContentId && MasterOfAssessment(IntOf(i, "AssessmentId")) == masterAssessmentId
                    && Contents(user).Any(c => IntOf(c, "ModuleContentId") == moduleContentId)
                    && (!bool.TryParse(completed, out var done) || ((string)i["Completed"] != null) == done))
                .OrderByDescending(i => When(i, "Modified"));

        /// <summary>
        /// The assessments whose top module is the content's module, with the number of instances taken on it.
        /// </summary>
        public object AssessmentCounts(Account user, int moduleContentId)
        {
            var content = Contents(user).FirstOrDefault(c => IntOf(c, "ModuleContentId") == moduleContentId);
            return content == null ? null : ODataValue(Data.Assessments.Select(a => a["Assessment"])
                .Where(a => (a["ModuleModuleAssessments"] ?? new JArray()).Any(m => IntOf(m, "ModuleId") == IntOf(content, "ModuleId")))
                .GroupBy(a => MasterOfAssessment(IntOf(a, "AssessmentId")))
                .Select(g => new
                {
                    MasterAssessmentId = g.Key, Name = (string)g.OrderByDescending(a => IntOf(a, "AssessmentId")).First()["Name"],
                    AssessmentInstanceCount = AssessmentInstances(user, g.Key, moduleContentId).Count(),
                }));
        }

        /// <summary>
        /// AssessmentInstanceContentDTO: the instance with its module content, the contents the assessment's module links reach
        /// from it, the assessment and the survey instances taken inside it.
        /// </summary>
        public JObject AssessmentContent(Account user, JObject instance)
        {
            var assessment = AssessmentById(IntOf(instance, "AssessmentId"));
            var content = Contents(user).FirstOrDefault(c => IntOf(c, "ModuleContentId") == IntOf(instance, "ModuleContentId"));
            var top = (assessment?["Assessment"]["ModuleModuleAssessments"] ?? new JArray()).FirstOrDefault(m => IntOf(m, "ModuleId") == IntOf(content, "ModuleId"));
            if (top == null)
            {
                return null;
            }
            var copy = (JObject)instance.DeepClone();
            copy["ModuleContent"] = content;
            copy["ModuleContentChildren"] = new JArray(AssessmentNode(user, content, top, 0, null));
            copy["Assessment"] = HydratedAssessment(assessment);
            copy["SurveyInstances"] = new JArray(Data.SurveyInstances.Where(s => (int?)s["AssessmentInstanceId"] == IntOf(instance, "AssessmentInstanceId") && !BoolOf(s, "IsDeleted"))
                .Select(s => JObject.FromObject(s.ToObject<SurveyInstanceDTO>())));
            return copy;
        }

        /// <summary>
        /// One content of the assessment tree and, below it, the contents related to it through each child link of its module link.
        /// </summary>
        JObject AssessmentNode(Account user, JObject content, JToken link, int parentId, int? moduleModuleId)
        {
            var id = IntOf(content, "ModuleContentId");
            var primary = Data.Modules.Select(m => m["Module"]).Where(m => IntOf(m, "ModuleId") == IntOf(content, "ModuleId"))
                .SelectMany(m => m["ModuleAttributes"]).Where(a => BoolOf(a, "IsPrimaryAttribute")).Select(a => IntOf(a, "ModuleAttributeId")).ToList();
            var children = (link["ModuleModuleAssessmentChildren"] ?? new JArray()).SelectMany(child => Data.Relations
                .Where(r => r.ModuleModuleId == IntOf(child, "ModuleModuleId") && (r.LeftModuleContentId == id || r.RightModuleContentId == id))
                .Select(r => r.LeftModuleContentId == id ? r.RightModuleContentId : r.LeftModuleContentId).Where(r => r != parentId).Distinct()
                .Select(r => Contents(user).FirstOrDefault(c => IntOf(c, "ModuleContentId") == r)).Where(c => c != null)
                .Select(c => AssessmentNode(user, c, child, id, IntOf(child, "ModuleModuleId"))));
            return new JObject
            {
                ["ModuleContentId"] = id, ["ModuleId"] = IntOf(content, "ModuleId"), ["DisplayName"] = Texts(content, primary).LastOrDefault(),
                ["ModuleModuleId"] = moduleModuleId, ["ModuleModuleAssessmentId"] = IntOf(link, "ModuleModuleAssessmentId"), ["ModuleContentChildren"] = new JArray(children),
            };
        }

        /// <summary>
        /// A new instance of the assessment on the content, not stored (the app posts it when it is saved).
        /// </summary>
        public JObject NewAssessmentInstance(Account user, int assessmentId, int moduleContentId) => AssessmentContent(user, new JObject
        {
            ["AssessmentInstanceId"] = 0, ["AssessmentId"] = assessmentId, ["ModuleContentId"] = moduleContentId, ["IsDeleted"] = false,
            ["Completed"] = null, ["CompletedByUserId"] = null, ["Created"] = Now, ["Modified"] = Now,
            ["CreatedByUserId"] = user.UserGroupId, ["LastModifiedByUserId"] = user.UserGroupId,
        });

        /// <summary>
        /// Stores a posted AssessmentInstanceDTO under a new id; one finished offline keeps its completion time.
        /// </summary>
        public object AddAssessmentInstance(Account user, JObject posted)
        {
            var row = posted.ToObject<AssessmentInstanceDTO>();
            if (AssessmentById(row.AssessmentId) == null || !Contents(user).Any(c => IntOf(c, "ModuleContentId") == row.ModuleContentId))
            {
                return Program.Json("No such assessment or module content.", 400);
            }
            var stored = Stamp(new JObject
            {
                ["AssessmentId"] = row.AssessmentId, ["ModuleContentId"] = row.ModuleContentId, ["IsDeleted"] = false,
                ["Completed"] = row.Completed?.ToString("o"), ["CompletedByUserId"] = row.Completed == null ? null : (int?)user.UserGroupId,
            }, "AssessmentInstanceId", Data.AssessmentInstances, user);
            return Program.Json(stored, 201);
        }

        /// <summary>
        /// Completes an instance (once: a second call keeps the first completion).
        /// </summary>
        public object CompleteAssessmentInstance(Account user, int id)
        {
            var row = AssessmentInstance(user, id);
            if (row != null && (string)row["Completed"] == null)
            {
                row["Completed"] = row["Modified"] = Now;
                row["CompletedByUserId"] = row["LastModifiedByUserId"] = user.UserGroupId;
            }
            return row;
        }

        public JObject AssessmentInstance(Account user, int id) =>
            Data.AssessmentInstances.FirstOrDefault(i => IntOf(i, "AssessmentInstanceId") == id && !BoolOf(i, "IsDeleted") && Contents(user).Any(c => IntOf(c, "ModuleContentId") == IntOf(i, "ModuleContentId")));

        #endregion

        #region search

        /// <summary>
        /// ModuleContentSearchResult: the readable contents the filter keeps, sorted and paged.
        /// </summary>
        public object Search(Account user, ModuleContentSearchRequest request)
        {
            var hits = Contents(user).Where(c => Matches(c, request.Filter, true)).ToList();
            var sortId = request.SortAttributes?.FirstOrDefault()?.ModuleAttributeId ?? 0;
            var sorted = hits.OrderBy(c => sortId == 0 ? IntOf(c, "ModuleContentId").ToString("D10") : Texts(c, new[] { sortId }).FirstOrDefault() ?? "", StringComparer.OrdinalIgnoreCase).ToList();
            if (request.SortFieldType == TelviVo.DataModel.Enum.FieldType.Geography)
            {
                sorted = hits.OrderBy(c => Nearness(c, request.Filter, new[] { sortId })).ToList();
            }
            if (request.SortDescending == true)
            {
                sorted.Reverse();
            }
            int page = Math.Max(request.Page ?? 1, 1), size = request.PageSize ?? 25;
            var rows = sorted.Skip((page - 1) * size).Take(size).ToList();
            var valueIds = Refs(rows.SelectMany(r => r.SelectTokens("ModuleAttributeContents[*].ModuleAttributeContentValues[*]")), "Value");
            return new
            {
                CurrentPage = page, MaxResults = hits.Count, SearchResultsCollection = rows,
                ValueListHash = Data.ValueLists.SelectMany(v => v["ValueListValues"]).Where(v => valueIds.Contains(IntOf(v, "ValueListValueId"))).ToList(),
            };
        }

        bool Matches(JObject content, IFilter filter, bool top)
        {
            if (filter == null)
            {
                return true;
            }
            if (top && filter.ModuleId.HasValue && IntOf(content, "ModuleId") != filter.ModuleId)
            {
                return false;
            }
            IEnumerable<IFilter> inner = filter is FilterDTO f ? f.Filters : (filter as FilterAltDTO)?.Filters;
            var or = filter.LogicalOperatorId == (int)TelviVo.DataModel.Enum.LogicalOperator.Or;
            var conditions = filter.Conditions ?? new List<ConditionDTO>();
            // A condition picking list values narrows the search whatever the filter's operator: the app adds its Status
            // condition to a quick search or a scan (joined with Or) to narrow it.
            var narrowing = conditions.Where(c => or && c.ConditionTypeId == (int)TelviVo.DataModel.Enum.ConditionType.ModuleAttributeCondtion
                && (c.ConditionValues ?? new List<ConditionValueDTO>()).Any(v => v.Value != null)).ToList();
            var results = conditions.Except(narrowing).Select(c => Matches(content, c))
                .Concat((inner ?? new List<IFilter>()).Select(x => Matches(content, x, false))).ToList();
            return narrowing.All(c => Matches(content, c)) && (or ? results.Count == 0 || results.Contains(true) : !results.Contains(false));
        }

        bool Matches(JObject content, ConditionDTO condition)
        {
            var values = condition.ConditionValues ?? new List<ConditionValueDTO>();
            var attributes = (condition.ModuleAttributeConditions ?? new List<ModuleAttributeConditionDTO>()).Select(a => a.ModuleAttributeId).ToList();
            if (condition.ConditionTypeId == (int)TelviVo.DataModel.Enum.ConditionType.RelatedModuleContentCondition)
            {
                var links = (condition.RelatedModuleContentConditions ?? new List<RelatedModuleContentConditionDTO>()).Select(r => r.ModuleModuleId).ToList();
                var id = IntOf(content, "ModuleContentId");
                return values.Any(v => Data.Relations.Any(r => (links.Count == 0 || links.Contains(r.ModuleModuleId))
                    && ((r.LeftModuleContentId == id && r.RightModuleContentId == (v.Int ?? v.Value)) || (r.RightModuleContentId == id && r.LeftModuleContentId == (v.Int ?? v.Value)))));
            }
            if (condition.ConditionValueTypeId == (int)TelviVo.DataModel.Enum.ConditionValueType.Geo)
            {
                var places = Places(content, attributes);
                return values.Any(v => v.ConditionValueGeo != null && places.Any(p => Metres(p, v.ConditionValueGeo) <= v.ConditionValueGeo.Distance * Unit(v.ConditionValueGeo.UnitOfDistance)));
            }
            var have = Texts(content, attributes).Where(t => t != "").ToList();
            // Text comes with its single quotes doubled, as a SQL literal has them.
            var want = values.Select(v => v.Value?.ToString() ?? v.Int?.ToString() ?? v.String?.Replace("''", "'") ?? v.Decimal ?? v.Bit?.ToString() ?? v.DateTimeOffset?.ToString("o") ?? v.UserGroup?.ToString()).ToList();
            switch (condition.OperatorId)
            {
                case (int)TelviVo.DataModel.Enum.Operator.IsNullOrEmpty:
                    // The search card's optional text field: with text it keeps the contents whose value holds it; without,
                    // Bit true asks for contents without a value, otherwise for contents with one.
                    var text = values.Select(v => v.String?.Replace("''", "'")).FirstOrDefault(t => !string.IsNullOrEmpty(t));
                    return text != null ? have.Any(h => Test(11, h, text)) : (have.Count == 0) == (values.FirstOrDefault()?.Bit == true);
                case (int)TelviVo.DataModel.Enum.Operator.NotEquals:
                case (int)TelviVo.DataModel.Enum.Operator.NotAny:
                    return !have.Any(h => want.Any(w => Test(1, h, w)));
                case (int)TelviVo.DataModel.Enum.Operator.NotLike:
                    return !have.Any(h => want.Any(w => Test(11, h, w)));
                default:
                    return have.Any(h => want.Any(w => w != null && Test(condition.OperatorId, h, w)));
            }
        }

        static bool Test(int op, string have, string want)
        {
            var numbers = decimal.TryParse(have, NumberStyles.Any, CultureInfo.InvariantCulture, out var h) & decimal.TryParse(want, NumberStyles.Any, CultureInfo.InvariantCulture, out var w);
            // Dates compare by the day each names (a date picked on the phone comes at its local midnight).
            var dates = !numbers & DateTimeOffset.TryParse(have, CultureInfo.InvariantCulture, DateTimeStyles.None, out var hd)
                & DateTimeOffset.TryParse(want, CultureInfo.InvariantCulture, DateTimeStyles.None, out var wd);
            var compared = numbers ? h.CompareTo(w) : dates ? hd.Date.CompareTo(wd.Date) : string.Compare(have, want, StringComparison.OrdinalIgnoreCase);
            switch (op)
            {
                case 5: return compared > 0;
                case 6: return compared < 0;
                case 7: return compared >= 0;
                case 8: return compared <= 0;
                case 9:
                case 11: return have.IndexOf(want, StringComparison.OrdinalIgnoreCase) >= 0;
                default: return compared == 0;
            }
        }

        static IEnumerable<JToken> AttributeContents(JObject content, ICollection<int> attributes) =>
            (content["ModuleAttributeContents"] ?? new JArray()).Where(a => attributes.Count == 0 || attributes.Contains(IntOf(a, "ModuleAttributeId")));

        /// <summary>
        /// The values of the content's attributes as text; a value list value gives its id and its text.
        /// </summary>
        IEnumerable<string> Texts(JObject content, ICollection<int> attributes) =>
            AttributeContents(content, attributes).SelectMany(a => a.Children<JProperty>()).Where(p => p.Value is JArray)
                .SelectMany(p => p.Value.Select(v => v["Value"]).OfType<JValue>().SelectMany(v => p.Name == "ModuleAttributeContentValues"
                    ? new[] { v.ToString(CultureInfo.InvariantCulture), (string)Data.ValueLists.SelectMany(l => l["ValueListValues"]).FirstOrDefault(x => IntOf(x, "ValueListValueId") == (int)v)?["Value"] ?? "" }
                    : new[] { v.ToString(CultureInfo.InvariantCulture) }));

        static double Metres(JToken place, ConditionValueGeoDTO from)
        {
            // WellKnownText "POINT (lon lat)"
            var point = ((string)place?.SelectToken("Geography.WellKnownText") ?? "").Replace("POINT", "").Trim(' ', '(', ')').Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (point.Length < 2 || string.IsNullOrEmpty(from.Lat) || string.IsNullOrEmpty(from.Lon))
            {
                return double.MaxValue;
            }
            double Number(string s) => double.Parse(s.Replace(',', '.'), CultureInfo.InvariantCulture) * Math.PI / 180;
            double lat1 = Number(point[1]), lat2 = Number(from.Lat), dLat = lat2 - lat1, dLon = Number(from.Lon) - Number(point[0]);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 6371000 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        static double Unit(int unitOfDistance) => unitOfDistance switch { 1 => 1609.344, 2 => 1000, 4 => 0.3048, 5 => 1852, 6 => 0.9144, _ => 1 };

        #endregion

        #region places near me

        static IEnumerable<JToken> Places(JObject content, ICollection<int> attributes) =>
            AttributeContents(content, attributes).SelectMany(a => a["ModuleAttributeContentGeographies"] ?? new JArray()).Select(g => g["Value"]);

        /// <summary>
        /// How far the content's place lies from the point of the filter's geo condition (a search sorted by a
        /// geography attribute lists the nearest first).
        /// </summary>
        static double Nearness(JObject content, FilterDTO filter, ICollection<int> attributes)
        {
            var from = (filter?.Conditions ?? new List<ConditionDTO>()).Where(c => c.ConditionValueTypeId == (int)TelviVo.DataModel.Enum.ConditionValueType.Geo)
                .SelectMany(c => c.ConditionValues ?? new List<ConditionValueDTO>()).Select(v => v.ConditionValueGeo).FirstOrDefault(g => g != null);
            return from == null ? 0 : Places(content, attributes).Select(p => Metres(p, from)).DefaultIfEmpty(double.MaxValue).Min();
        }

        #endregion
    }
}
