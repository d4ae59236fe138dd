/*
 * Runs the SQLite data layer's rules against a real database file instead of a device. A static
 * constructor gives Xamarin.Forms a proxied platform-services object and registers TempFileSQLite,
 * so when the data layer resolves ISQLite through DependencyService it opens one temp file. Each
 * test goes through the shared SqlUoW, starts its own session first, then asserts on values read
 * back from the repositories or straight from the tables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SQLite;
using TelviVo.DataAccess.Model;
using TelviVo.DataModel.Entities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Repository;
using TelviVo.SQLiteAccess.Tables;
using Xunit;

namespace TelviVo.Tests
{
    /// <summary>
    /// Test ISQLite: a SQLite file in a temp folder, opened as 005's SQLiteAndroid opens its file.
    /// </summary>
    public class TempFileSQLite : ISQLite
    {
        /// <summary>
        /// The Guid folder keeps test runs apart, and because the field is static every connection
        /// in a run opens the same file, so rows left by one test are visible to the next.
        /// </summary>
        public static readonly string DbPath = Path.Combine(Path.GetTempPath(), "telvivo-tests-" + Guid.NewGuid().ToString("N"), "SiteTools.db");

        public SQLiteConnection GetConnection()
        {
            // Creating a folder that already exists does nothing, so this is harmless on each
            // call; without it SQLite could not create the file under a folder that is not there
            // yet.
            Directory.CreateDirectory(Path.GetDirectoryName(DbPath));
            return new SQLiteConnection(DbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache);
        }
    }

    /// <summary>
    /// Off a device Forms has no platform services; DependencyService only needs the assemblies
    /// and the log only the platform name.
    /// </summary>
    public class TestPlatformServices : DispatchProxy
    {
        /// <summary>
        /// DispatchProxy builds the IPlatformServices implementation at run time and routes every
        /// member call here by name; a property getter arrives as get_ plus the property name.
        /// </summary>
        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            switch (targetMethod.Name)
            {
                case "GetAssemblies":
                    return AppDomain.CurrentDomain.GetAssemblies();
                case "get_RuntimePlatform":
                    return Xamarin.Forms.Device.Android;
                default:
                    // Any other platform call fails with the member's name, which shows what a new
                    // test path needs added here.
                    throw new NotSupportedException(targetMethod.Name);
            }
        }
    }

    /// <summary>
    /// 004's rules against a real SQLite file. The connection and session are static in 004, so
    /// these tests share one database and run one after another.
    /// </summary>
    public class SqlRulesTests
    {
        static SqlRulesTests()
        {
            // Runs once, before the first test; platform services are set before the registration
            // because DependencyService needs the assembly list they supply.
            Xamarin.Forms.Device.PlatformServices = DispatchProxy.Create<Xamarin.Forms.Internals.IPlatformServices, TestPlatformServices>();
            Xamarin.Forms.DependencyService.Register<ISQLite, TempFileSQLite>();
        }

        static LoginResult Login(int userGroupId) => new LoginResult
        {
            access_token = "token",
            token_type = "bearer",
            expires_in = 3600,
            UserGroupId = userGroupId,
            issued = "Tue, 01 Apr 2025 10:00:00 GMT",
            expires = "Tue, 01 Apr 2025 11:00:00 GMT"
        };

        static TelviVo.SQLiteAccess.UoW.UoW Sql => SQLiteDatabaseBase.SqlUoW;

        /// <summary>
        /// Because the database is shared, a session left by an earlier test is removed first, so
        /// each test starts with its own user group and company.
        /// </summary>
        static void StartSession(int userGroupId, int companyId)
        {
            if (Sql.Sessions.SessionExists())
            {
                Sql.Sessions.Delete();
            }
            Sql.Sessions.CreateSession(Login(userGroupId), "a@b.c", "pw", "http://localhost:5080", "Ann", companyId);
        }

        [Fact]
        public void SessionIsCreatedUpdatedAndDeleted()
        {
            StartSession(7, 1);
            // Expires is read from the expires string passed in Login, one hour after issued, with
            // an offset of zero.
            Assert.Equal(new DateTimeOffset(2025, 4, 1, 11, 0, 0, TimeSpan.Zero), Sql.Sessions.Expires);

            Sql.Sessions.ModuleContentId = 42;
            // A fresh repository reads the row back, which proves the module content id was
            // written to the table and not only held in memory.
            var stored = new SqlSessionRepository();
            Assert.Equal(42, stored.ModuleContentId);
            Assert.Equal(7, stored.UserGroupId);

            Sql.Sessions.Delete();
            Assert.False(new SqlSessionRepository().SessionExists());
            // Checking the table directly confirms that Delete removed the row and did not only
            // change the repository's view of it.
            Assert.Empty(SQLiteDatabaseBase.Database.Table<Session>().ToList());
        }

        [Fact]
        public void LoginAddsOneDefaultConfigurationForTheCompany()
        {
            var company = Sql.Companies.AddCompany("Acme", "http://localhost:5080");
            StartSession(8, company.Id);
            Sql.Users.AddUsers(new List<UserGroup> { new UserGroup { UserGroupId = 8, Email = "a@b.c", Name = "Ann", IsActive = true } });

            Sql.Configurations.AddDefaultCompanyConfiguration(8);
            // This is called twice for the same user group; the single row asserted below shows
            // that the second call adds nothing.
            Sql.Configurations.AddDefaultCompanyConfiguration(8);

            var config = Sql.Configurations.GetConfigurationForUser();
            // These are the default values: 15 miles for places near me and 3 map rows.
            Assert.Equal(15, config.PlacesNearMeDistance);
            Assert.Equal((int)TelviVo.DataModel.Enum.UnitDistance.Miles, config.PlacesNearMeUnitOfDistance);
            Assert.Equal(3, config.MapDisplayRows);
            Assert.Single(SQLiteDatabaseBase.Database.Table<Configuration>().Where(x => x.CompanyId == company.Id).ToList());
        }

        [Fact]
        public void LocalSurveyInstancesAreCountedPerMasterSurvey()
        {
            StartSession(9, 2);
            Sql.Surveys.AddSurveys(new List<SurveyDTO> { new SurveyDTO { SurveyId = 11, MasterSurveyId = 10, Name = "Roof" } }, false);
            Sql.SurveyInstances.CreateSurveyInstance(11, 5);
            Sql.SurveyInstances.CreateSurveyInstance(11, 5);

            // The instances are made on survey 11 but counted under its master survey 10; 5 is the
            // record they were created on, and two creations give a count of 2.
            var count = Sql.SurveyInstances.GetSurveysAndSurveyInstanceCount(5, true).Single();
            Assert.Equal(10, count.MasterSurveyId);
            Assert.Equal("Roof", count.Name);
            Assert.Equal(2, count.SurveyInstanceCount);
        }

        [Fact]
        public void LocalSurveyInstancesPageOnAndACompletionStillToSyncIsKept()
        {
            StartSession(11, 4);
            Sql.Surveys.AddSurveys(new List<SurveyDTO> { new SurveyDTO { SurveyId = 21, MasterSurveyId = 20, Name = "Fence" } }, false);
            var first = Sql.SurveyInstances.CreateSurveyInstance(21, 6);
            Sql.SurveyInstances.CreateSurveyInstance(21, 6);
            Sql.SurveyInstances.CreateSurveyInstance(21, 6);

            // 20 is the master survey and 6 the record; of the three instances, this page call
            // returns exactly one.
            Assert.Single(Sql.SurveyInstances.GetSurveyInstancesByPage(20, 6, 2, 2));

            // Completed offline: the server's last completion replaces only completions already sent.
            Sql.SurveyInstances.CompleteSurveyInstance(first.Id, true);
            Sql.SurveyInstances.DeleteCompletedSurveyInstances(21, 6);
            // GetById still finding the row is what shows that the completion waiting to sync was
            // kept.
            Assert.NotNull(Sql.SurveyInstances.GetById<TelviVo.SQLiteAccess.Tables.SurveyInstance>(first.Id));
        }

        [Fact]
        public void PrimaryAttributeWithNoValueReadsEmpty()
        {
            var module = new ModuleHydratedDTO();
            module.Module.ModuleAttributes.Add(new ModuleAttributeDTO { ModuleAttributeId = 4, FieldTypeId = (int)TelviVo.DataModel.Enum.FieldType.Text, IsPrimaryAttribute = true });
            var content = new ModuleContentHydratedDTO();
            // The content entry names the attribute but sets no value, so the primary value lookup
            // meets a missing value.
            content.ModuleAttributeContents.Add(new ModuleAttributeContentDTO { ModuleAttributeId = 4 });

            // The result is an empty string, not null.
            Assert.Equal("", Sql.Admins.GetPrimaryModuleAttributeContentValue(module, content));
        }

        [Fact]
        public void SI7LevelOneListIsReadFromItsTable()
        {
            // The row goes in through the raw connection, so only the read path of SI7_GetL1Basics
            // is under test.
            SQLiteDatabaseBase.Database.Insert(new SI7_L1Basic { Number = 1, Name = "North" });

            Assert.Equal("North", Sql.SI7.SI7_GetL1Basics().Single().Name);
        }
    }
}
