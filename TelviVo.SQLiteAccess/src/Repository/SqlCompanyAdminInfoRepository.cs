/*
 * Keeps one company's administrative contacts in a static cache that every instance shares, and
 * stores them in the CompanyAdminInfo table. Building an instance reloads the cache for the stored
 * session's company, and the properties then read and change only that cache.
 * InsertCompanyAdminInfo writes the row for the unit of work's session company and refreshes the
 * cache. GetCompanyAdminInfoById does the lookups for both, and inserts, updates and lookups by id
 * run inside the lock object taken from the base class.
 */
using System;
using System.Linq;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;

namespace TelviVo.SQLiteAccess.Repository
{
    public class SqlCompanyAdminInfoRepository : SQLiteDatabaseBase, ISqlCompanyAdminInfoRepository
    {
        /// <summary>
        /// Static, so every instance reads and writes the same object, and constructing any
        /// instance or calling InsertCompanyAdminInfo replaces it for all of them.
        /// </summary>
        private static CompanyAdminInfo _companyAdminInfo;
        private static readonly object locker = DatabaseLocker;

        public SqlCompanyAdminInfoRepository()
        {
            // Each new instance replaces the shared cache with the row of the stored session's
            // company. The session row is read here, as this runs while the repositories are
            // being built. The cache is an empty row when there is no session or that company has
            // no row.
            var session = Database.Query<Session>("select * from Session").FirstOrDefault();
            // The ?? covers three cases: no session row, no row for that company, and a lookup
            // that threw and was logged. Each leaves a new CompanyAdminInfo with default values
            // rather than null, so the property accessors can dereference the cache.
            _companyAdminInfo = (session == null ? null : GetCompanyAdminInfoById(session.CompanyId)) ?? new CompanyAdminInfo();

        }

        #region Public Methods

        /// <summary>
        /// These accessors read and write only the cached object. They never save.
        /// </summary>
        public int CompanyId
        {
            // Because the cache is static, a value set through one instance is seen through every
            // other. It stays only until constructing an instance or calling
            // InsertCompanyAdminInfo reloads the cache.
            set { _companyAdminInfo.CompanyId = value; }
            get { return _companyAdminInfo.CompanyId; }
        }

        public string PrimaryContactName
        {
            set { _companyAdminInfo.PrimaryContactName = value; }
            get { return _companyAdminInfo.PrimaryContactName; }
        }

        public string PrimaryContactPhone
        {
            set { _companyAdminInfo.PrimaryContactPhone = value; }
            get { return _companyAdminInfo.PrimaryContactPhone; }
        }

        public string PrimaryContactEmail
        {
            set { _companyAdminInfo.PrimaryContactEmail = value; }
            get { return _companyAdminInfo.PrimaryContactEmail; }
        }

        public string SecondaryContactName
        {
            set { _companyAdminInfo.SecondaryContactName = value; }
            get { return _companyAdminInfo.SecondaryContactName; }
        }

        public string SecondaryContactPhone
        {
            set { _companyAdminInfo.SecondaryContactPhone = value; }
            get { return _companyAdminInfo.SecondaryContactPhone; }
        }

        public string SecondaryContactEmail
        {
            set { _companyAdminInfo.SecondaryContactEmail = value; }
            get { return _companyAdminInfo.SecondaryContactEmail; }
        }



        #endregion

        #region Private Methods

        CompanyAdminInfo GetCompanyAdminInfo()
        {
            lock (locker)
            {
                return Database.Query<CompanyAdminInfo>("select * from CompanyAdminInfo").FirstOrDefault();
            }
        }

        #endregion

        /// <summary>
        /// Upserts the row for the session's company and caches it. Both the insert and the update
        /// path refresh the cache with the new values.
        /// </summary>
        public void InsertCompanyAdminInfo(CompanyAdminInfoDTO result)
        {
            // The cache is first replaced by the row read for the unit of work's session company,
            // which may differ from the one the constructor used. A lookup that throws is logged
            // and returns null, so it also takes the insert branch.
            _companyAdminInfo = GetCompanyAdminInfoById(SqlUoW.Sessions.CompanyId);
            if (_companyAdminInfo == null)
            {
                _companyAdminInfo = new CompanyAdminInfo();
                _companyAdminInfo.CompanyId = SqlUoW.Sessions.CompanyId;
                _companyAdminInfo.PrimaryContactEmail = result.PrimaryContactEmail;
                _companyAdminInfo.PrimaryContactName = result.PrimaryContactName;
                _companyAdminInfo.PrimaryContactPhone = result.PrimaryContactPhone;
                _companyAdminInfo.SecondaryContactEmail = result.SecondaryContactEmail;
                _companyAdminInfo.SecondaryContactName = result.SecondaryContactName;
                _companyAdminInfo.SecondaryContactPhone = result.SecondaryContactPhone;
                lock (locker)
                {
                    Database.Insert(_companyAdminInfo);
                }
            }
            else
            {
                lock (locker)
                {
                    // The ? placeholders are bound by position to the arguments of Execute, so the
                    // argument list must follow the column order. Swapping two arguments would,
                    // for example, write the email into the name column.
                    SqlStatement = "update CompanyAdminInfo set " +
                                   "PrimaryContactEmail = ?, PrimaryContactName = ?, PrimaryContactPhone = ?, SecondaryContactEmail = ?, " +
                                   "SecondaryContactName = ?, SecondaryContactPhone = ? where CompanyId = ?";
                    Database.Execute(SqlStatement
                                     , result.PrimaryContactEmail
                                     , result.PrimaryContactName
                                     , result.PrimaryContactPhone
                                     , result.SecondaryContactEmail
                                     , result.SecondaryContactName
                                     , result.SecondaryContactPhone
                                     , SqlUoW.Sessions.CompanyId);
                    // The cache holds the row read just before, so after these copies it matches
                    // what the update wrote without a second query.
                    _companyAdminInfo.PrimaryContactEmail = result.PrimaryContactEmail;
                    _companyAdminInfo.PrimaryContactName = result.PrimaryContactName;
                    _companyAdminInfo.PrimaryContactPhone = result.PrimaryContactPhone;
                    _companyAdminInfo.SecondaryContactEmail = result.SecondaryContactEmail;
                    _companyAdminInfo.SecondaryContactName = result.SecondaryContactName;
                    _companyAdminInfo.SecondaryContactPhone = result.SecondaryContactPhone;
                }
            }
        }

        /// <summary>
        /// Returns the first row for the company or null. Null also comes back, after logging, when
        /// the query throws, so a null result covers both a missing row and a failed read.
        /// </summary>
        public CompanyAdminInfo GetCompanyAdminInfoById(int id)
        {
            lock (locker)
            {

                try
                {
                    // SqlStatement is set before the query so the catch can log the exact text; id
                    // 7 gives "select * from CompanyAdminInfo Where CompanyId = 7".
                    SqlStatement = string.Format("select * from CompanyAdminInfo Where CompanyId = {0}", id);
                    return Database.Query<CompanyAdminInfo>(SqlStatement).FirstOrDefault();
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog("Exception in CompanyAdminInfo method GetById executing SQL: " + SqlStatement, ex);
                }
                return null;
            }
        }

        /// <summary>
        /// True when at least one table row has the session company's id; the cached object is not
        /// consulted.
        /// </summary>
        public bool CompanyAdminInfoExists()
        {
            var statement = string.Format("select * from CompanyAdminInfo where CompanyId={0}",SqlUoW.Sessions.CompanyId);
            return Database.Query<CompanyAdminInfo>(statement).FirstOrDefault() != null;
        }
    }
}
