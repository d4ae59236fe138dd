/*
 * Shared base for the SQLite repositories. The first read of Database opens one static connection
 * through the platform's ISQLite service and creates a table for every type in the tables array.
 * The generic CRUD and upload methods run their statements on that connection under a single
 * static lock. Their failures are logged through SqlUoW.Logs and turned into an empty list,
 * default(T) or 0, so callers get no exception. Raw SQL is built from typeof(T).Name, so each
 * entity's class name must match its table name.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TelviVo.SQLiteAccess.Interface;
using SQLite;
using TelviVo.SQLiteAccess.Tables;

namespace TelviVo.SQLiteAccess.Repository
{
    public class SQLiteDatabaseBase : ISQLiteDatabaseBase
    {
        /// <summary>
        /// C# locks are re-entrant, so BuildTables, reached through Database from inside an already
        /// locked method, takes this lock again on the same thread without blocking.
        /// </summary>
        static object locker = new object();
        /// <summary>
        /// The one lock every repository takes, so no two threads use the shared connection at once.
        /// </summary>
        protected static object DatabaseLocker => locker;
        /// <summary>
        /// Created on the first read of SqlUoW and then shared by every repository instance. This
        /// class uses only its Logs and Sessions.
        /// </summary>
        private static TelviVo.SQLiteAccess.UoW.UoW _sqluow;
        /// <summary>
        /// These are the entity types BuildTables creates tables for and TableNames lists. An
        /// entity type not added here gets no table from BuildTables.
        /// </summary>
        static Type[] tables = new Type[] { typeof(Assessment),
            typeof(AssessmentInstance),
            typeof(AssessmentSurvey),
            typeof(Bookmark),
            typeof(Company),
            typeof(Configuration),
            typeof(GalralinCategory),
            typeof(GalralinFloor),
            typeof(GalralinProblemArea),
            typeof(GalralinSite),
            typeof(GalralinTask),
            typeof(Feedback),
            typeof(GlobalSetting),
            typeof(Image),
            typeof(Log),
            typeof(Tables.Module),
            typeof(ModuleAssessment),
            typeof(ModuleContent),
            typeof(ModuleContentModuleContent),           
            typeof(ModuleAttributeSearch),
            typeof(ModulePermission),
            typeof(RecentModuleContent),
            typeof(Report),
            typeof(Session),
            typeof(Survey),
            typeof(SurveyInstance),
            typeof(SurveyPermission),
            typeof(User),
            typeof(ValueList),
            typeof(CompanyAdminInfo),
            typeof(SI7_EquipmentGroup),
            typeof(SI7_EquipmentStyle),
            typeof(SI7_L1Basic),
            typeof(SI7_L2Basic),
            typeof(SI7_L3Basic),
            typeof(SI7_L4Basic),
            typeof(SI7_ProblemCode)
        };
        /// <summary>
        /// Static, so all repositories share one connection. It stays null until Database is first
        /// read.
        /// </summary>
        private static SQLiteConnection _database;
        
        /// <summary>
        /// Each instance copies the simple type names from tables, in array order, into its own
        /// TableNames list.
        /// </summary>
        public SQLiteDatabaseBase()
        {
            TableNames = new List<String>();
            foreach (var item in tables)
            {
                this.TableNames.Add(item.Name);
            }
        }

        public static TelviVo.SQLiteAccess.UoW.UoW SqlUoW
        {
            get
            {
                if (_sqluow == null)
                {
                    _sqluow = new TelviVo.SQLiteAccess.UoW.UoW();
                }

                return _sqluow;
            }
        }

        #region properties
        /// <summary>
        /// Holds Type.Name values. sqlite-net uses the class name as the table name unless a Table
        /// attribute maps it otherwise.
        /// </summary>
        public List<string> TableNames { get; set; }


        /// <summary>
        /// The first read opens the connection and runs BuildTables, so tables exist before any
        /// query. Later reads return the cached connection.
        /// </summary>
        public static SQLiteConnection Database
        {
            get 
            {
                if (_database == null)
                {
                    //this is a depenancy service that access SQLite native to the devise
                    _database = Xamarin.Forms.DependencyService.Get<ISQLite>().GetConnection();
                    //this creates all tables if they have been droped or have not been created
                    BuildTables();
                }
                return _database;
            
            }
            set
            {
                // Assigning null disposes the open connection and clears it, so the next read
                // opens a fresh one and runs BuildTables again. A non-null value leaves the field
                // unchanged.
                if (value == null)
                {
                    _database.Dispose();
                    _database = value;
                }

            }
        }
        /// <summary>
        /// Keeps the SQL most recently built by GetById or GetForUpload so their catch blocks can
        /// log the statement. Both write it while holding the lock.
        /// </summary>
        protected string SqlStatement { get; set; }
        #endregion

        #region BuildTable
        /// <summary>
        /// CreateFlags.AllImplicit makes a property named Id the primary key and indexes properties
        /// whose names end in Id. AutoIncPK makes that key autoincrement, which Add relies on to
        /// read back the new id.
        /// </summary>
        private static void BuildTables()
        {
            lock (locker)
            {
                foreach (var table in tables)
                {
                    // Each table is tried on its own, so one failing CreateTable is logged and the
                    // remaining tables are still created.
                    try
                    {
                        _database.CreateTable(table, CreateFlags.AllImplicit | CreateFlags.AutoIncPK);
                    }
                    catch (Exception ex)
                    {

                        SqlUoW.Logs.AddLog(string.Format("Exception Creating table {0}", table.Name), ex);
                    }

                }

            }
        }
        #endregion
        #region CT Functions

        /// <summary>
        /// Reads the whole table through Table&lt;T&gt;(). On error it logs the type name and
        /// returns an empty list, never null.
        /// </summary>
        public virtual List<T> GetAll<T>()
            where T : new()
        {
            lock (locker)
            {
                try
                {
                    return Database.Table<T>().ToList();
                }

                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog(string.Format("Exception in SQLiteDatabaseBase method GetAll for Table: {0}", typeof(T).Name), ex);

                }
                return new List<T>();

            }
        }

        /// <summary>
        /// Builds "select * from TypeName where Id = id". For example, GetById&lt;Company&gt;(5)
        /// runs select * from Company where Id = 5. No matching row, or an error, gives default(T),
        /// which is null for a class.
        /// </summary>
        public virtual T  GetById<T>(int id)
            where T : new()
        {
            lock (locker)
            {
                try
                {
                    this.SqlStatement = "select * from "
                        + typeof(T).Name
                        + " where Id = " + id;
                    return Database.Query<T>(this.SqlStatement).FirstOrDefault();
                }

                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog(string.Format("Exception in SQLiteDatabaseBase method GetById executing SQL: {0}", this.SqlStatement), ex);

                }
                return default(T);

            }
        }

        /// <summary>
        /// Inserts the entity, then reads its Id property by reflection. With an autoincrement key,
        /// sqlite-net writes the new key back onto the object during Insert, so this is the new
        /// row's id. The (int) unboxing needs Id to be exactly int. Any failure is logged and
        /// returns 0, so 0 means nothing usable was returned.
        /// </summary>
        public virtual int Add<T>(T entity)
            where T : new()

        {
            lock (locker)
            {
                Type type = typeof(T);
                try
                {
                    // For SurveyInstance this sets the touched flag before the row is written, so
                    // the stored row carries it.
                    this.UpdateHaseBeenTouched<T>(entity);
                    Database.Insert(entity);
                    return (int) (type.GetRuntimeProperty("Id").GetValue(entity));
                }
                catch (Exception ex)
                {
                    
                    SqlUoW.Logs.AddLog(string.Format("Exception in SQLiteDatabaseBase method Add for Table: {0}", type.Name), ex);
                }
                return 0;
            }

        }

        /// <summary>
        /// sqlite-net's Update matches on the primary key and returns the number of rows changed. 0
        /// therefore also comes back when no row has that key. Errors log the type and the entity's
        /// Id and return 0.
        /// </summary>
        public virtual int Update<T>(T entity)
            where T : new()
        {
            lock (locker)
            {
                try
                {
                    this.UpdateHaseBeenTouched<T>(entity);
                    return Database.Update(entity);
                }
                catch (Exception ex)
                {
                    Type type = typeof(T);
                    SqlUoW.Logs.AddLog(string.Format("Exception in SQLiteDatabaseBase method Update for Table: {0} Row: {1}", type.Name, type.GetRuntimeProperty("Id").GetValue(entity)), ex);

                }
                return 0;
            }

        }

        /// <summary>
        /// Matches on the type's simple name, not the Type itself. Only SurveyInstance gets
        /// HasBeenTouchedByDevice set to true, on every Add and Update, and other types are left as
        /// they are. It runs inside the caller's lock and try, so an exception here is logged as
        /// that call's failure.
        /// </summary>
        private void UpdateHaseBeenTouched<T>(T entity)
            where T : new()
        {
            Type type = typeof(T);
            if (type.Name == "SurveyInstance")
            {
                type.GetRuntimeProperty("HasBeenTouchedByDevice").SetValue(entity, true);

            }
        }

        /// <summary>
        /// Deletes by primary key through sqlite-net and returns the number of rows removed: 0 when
        /// the id is absent or after a logged error.
        /// </summary>
        public virtual int Delete<T>(int id)
            where T : new()
        {
            lock (locker)
            {
                try
                {
                    return Database.Delete<T>(id);
                }
                catch (Exception ex)
                {
                    Type type = typeof(T);
                    SqlUoW.Logs.AddLog(string.Format("Exception in SQLiteDatabaseBase method Delete for Table: {0} Row: {1}", type.Name, id), ex);

                }
                return 0;
            }
        }
        #endregion

        #region CUSTOM
        /// <summary>
        /// Only types with a DoSync property are queried. Other types get an empty list without
        /// taking the lock or touching the database.
        /// </summary>
        public virtual List<T> GetForUpload<T>()
            where T : new()
        {
            Type type = typeof(T);
            if (type.GetRuntimeProperty("DoSync") != null)
            {
                lock (locker)
                {
                    try
                    {
                        // Selects rows flagged for sync for the current session. For example,
                        // group 4 and company 2 give "select * from Survey where DoSync = 1 and
                        // UserGroupId = 4 and CompanyId = 2". If UserGroupId is null, .Value
                        // throws inside the try, so the error is logged and an empty list is
                        // returned.
                        this.SqlStatement = string.Format("select * from {0} where DoSync = 1 and UserGroupId = {1} and CompanyId = {2}", type.Name, SqlUoW.Sessions.UserGroupId.Value, SqlUoW.Sessions.CompanyId);
                        return Database.Query<T>(this.SqlStatement);

                    }
                    catch (Exception ex)
                    {
                        SqlUoW.Logs.AddLog(string.Format("Exception in SQLiteDatabaseBase method GetForUpload executing SQL:  {0}", this.SqlStatement), ex);

                    }

                }

            }
            return new List<T>();

        }
        #endregion

        /// <summary>
        /// These check IsInTransaction so nested begin calls do not nest, and commit or rollback
        /// with no open transaction do nothing. Begin and commit take the lock, so they never run
        /// while another thread's locked InsertAll/UpdateAll opens or releases its savepoint.
        /// </summary>
        public void BeginTransaction()
        {
            // Every repository shares the static connection, so a transaction begun through one
            // also covers writes made through any other until commit or rollback.
            lock (locker)
            {
                if (!Database.IsInTransaction)
                {
                    Database.BeginTransaction();
                }
            }
        }

        public void CommitTransaction()
        {
            // Commit ends the shared transaction for all repositories at once, whichever
            // repository began it.
            lock (locker)
            {
                if (Database.IsInTransaction)
                {
                    Database.Commit();
                }
            }

        }

        public void RollbackTransaction()
        {
            // Discards every uncommitted write on the shared connection since the begin, whichever
            // repository made it.
            if (Database.IsInTransaction)
            {
                Database.Rollback();
            }

        }


    }
}
