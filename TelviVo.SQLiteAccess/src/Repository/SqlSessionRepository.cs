/*
 * Keeps the single login session in the SQLite Session table and mirrors it in a static Session
 * object that every instance of this repository shares. The constructor loads the first stored
 * row, CreateSession builds and inserts a new one from a LoginResult, and UpdateSession overwrites
 * the token data after a later login. Each writable property is write-through: it changes the
 * in-memory field and then saves the whole row through Update. Every accessor first calls
 * CheckSession, so reading or setting a property before a session has been created or loaded
 * throws. Delete clears both the table and the static field, and all database calls share the
 * common locker.
 */
using TelviVo.DataAccess.Model;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;
using System;
using System.Linq;   

namespace TelviVo.SQLiteAccess.Repository
{
    /// <summary>
    /// Repository for all the SqlSession database functions.
    /// </summary>
    public class SqlSessionRepository : SQLiteDatabaseBase, ISqlSessionRepository
    {
        /// <summary>
        /// Done so that no more than one thread accesses to the database at the same time.
        /// This must be consistantly in every class using the database or it is still
        /// possible to get a lock errors on the database.
        /// </summary>
        private static object locker = DatabaseLocker;

        /// <summary>
        /// Only one session can exists at the same time. This is the current active session
        /// </summary>
        private static Session _session;

        /// <summary>
        /// The code that all tokens returns in when received. Used to parse the input into a proper DateTimeOffset
        /// output.
        /// </summary>
        private string _dateTimeOffSetFormat = "ddd, dd MMM yyyy HH:mm:ss GMT";

        public SqlSessionRepository()
        {
            // Because _session is static, creating any instance reloads it from the table and
            // replaces the session held by every other instance; if the table is empty it becomes
            // null.
            _session = GetCurrentSession();
        }

        /// <summary>
        /// Gets the CompanyURL. The adress of the current site to connect to
        /// </summary>
        public string CompanyURL 
        {
            get
            {
                // CheckSession runs first in every accessor, so a missing session ends in an
                // Exception("No session defined") instead of a NullReferenceException on _session.
                CheckSession();

                return _session.CompanyUrl;
            }
            set
            {
                CheckSession();

                // The new value is persisted at once: Update writes the complete row, not only
                // this column.
                _session.CompanyUrl = value;
                Update();
            }
        }
        

        /// <summary>
        /// Gets the email that is used getting the token
        /// </summary>
        public string Email
        {
            get
            {
                CheckSession();


                // Only the returned value is lower-cased; the setter stores the email with its
                // original casing, so the database copy may differ in case from what callers read.
                return _session.Email.ToLower();
            }
            set
            {
                CheckSession();

                _session.Email = value;
                Update();
            }
        }

        /// <summary>
        /// Gets the users username
        /// </summary>
        public string Username
        {
            get
            {
                CheckSession();

                return _session.UserName; 
            }
            set
            {
                CheckSession();

                _session.UserName = value;
                Update();
            }
        }

        /// <summary>
        /// Gets the password that is used getting the token
        /// </summary>
        public string Password 
        {
            get
            {
                CheckSession();

                return _session.Password;
            }
            set
            {
                CheckSession();

                _session.Password = value;
                Update();
            }
        }

        /// <summary>
        /// Gets the number of seconds the access token is valid
        /// </summary>
        public long? ExpiresIn {
            get
            {
                CheckSession();

                return _session.ExpiresIn;
            }
        }

        /// <summary>
        /// Gets IsAdmin property from the login result
        /// </summary>
        public bool? IsAdmin
        {
            get
            {
                CheckSession();

                return _session.IsAdmin;
            }
        }

        /// <summary>
        /// Gets IsSuperAdmin property from the login result
        /// </summary>
        public bool? IsSuperAdmin
        {
            get
            {
                CheckSession();

                return _session.IsSuperAdmin;
            }
        }

        /// <summary>
        /// Gets the BearerToken (TokenType + AccessToken) 
        /// </summary>
        public string BearerToken
        {
            get
            {
                CheckSession();

                // The result is type and token joined by one space, for example TokenType "Bearer"
                // and AccessToken "abc" give "Bearer abc"; if both are null the result is a single
                // space.
                return $"{_session.TokenType} {_session.AccessToken}";
            }
        }

        /// <summary>
        /// Gets the refreshToken (must always be used after a login)
        /// </summary>
        public string RefreshToken
        {
            get
            {
                CheckSession();

                return _session.RefreshToken;
            }
        }

        /// <summary>
        /// Gets or sets the UserGroupId
        /// </summary>
        public int? UserGroupId
        {
            get
            {
                CheckSession();

                return _session.UserGroupId;
            }
            set
            {
                CheckSession();

                // A null value is stored as 0, so after setting null the getter returns 0 rather
                // than null.
                _session.UserGroupId = value ?? 0;
                Update();
            }
        }

        /// <summary>
        /// Gets or sets the company id
        /// </summary>
        public int CompanyId
        {
            get
            {
                CheckSession();

                return _session.CompanyId;
            }
            set
            {
                CheckSession();

                _session.CompanyId = value;
                Update();
            }
        }
        
        /// <summary>
        /// Gets the issued
        /// </summary>
        public DateTimeOffset Issued
        {
            get
            {
                CheckSession();

                return _session.Issued;
            }
        }

        /// <summary>
        /// Gets the expiration
        /// </summary>
        public DateTimeOffset Expires
        {
            get
            {
                CheckSession();

                return _session.Expires;
            }
        }

        /// <summary>
        /// Gets or sets the ModuleContentId
        /// </summary>
        public int? ModuleContentId
        {
            get
            {
                CheckSession();

                return _session.ModuleContentId;
            }
            set
            {
                CheckSession();

                _session.ModuleContentId = value;
                Update();
            }
        }
        

        /// <summary>
        /// The name of the Company
        /// </summary>
        public string CompanyName
        {
            get
            {
                CheckSession();

                return _session.CompanyName;
            }
        }
        
        /// <summary>
        /// The Reset token from the server. This token is used for password reset of the user
        /// </summary>
        public string ResetToken
        {
            get
            {
                CheckSession();

                return _session.ResetToken;
            }
            set
            {
                CheckSession();

                _session.ResetToken = value;
                Update();
            }
        }

        /// <summary>
        /// Gets the current running session.
        /// WHEN GETTING AN ERROR THAT THE TABLEMAPPING IS NOT INITIALIZED
        /// THEN DELETE SESSION DATABASE AND START THE PROGRAM AGAIN
        /// That is because the table has been changed too much.
        /// </summary>
        /// <returns></returns>
        private Session GetCurrentSession()
        {
            lock (locker)
            {
                // Only the first row counts; when the table is empty this returns null, which
                // leaves SessionExists false until CreateSession runs.
                return Database.Query<Session>("select * from Session").FirstOrDefault();
            }
        }

        /// <summary>
        /// Creates the session.
        /// </summary>
        /// <param name="result">The result from the server, necessary to get tokens and time</param>
        /// <param name="email">The currently used email</param>
        /// <param name="password">The currently used password</param>
        /// <param name="companyUrl">The url to the current company</param>
        /// <param name="userName">The name of the usergroup (person) beeing used.</param>
        /// <param name="companyId">The id of the company that the user belongs to.</param>
        public void CreateSession(LoginResult result, string email, string password, string companyUrl, string userName, int companyId)
        {
            // The static session is replaced before anything is written, and the fields are set
            // directly rather than through the properties, so no Update runs until the insert has
            // happened.
            _session = new Session();
            _session.Email = email;
            _session.Password = password;
            _session.CompanyId = companyId;
            _session.CompanyUrl = companyUrl;            
            _session.UserName = userName;
            _session.AccessToken = result.access_token;
            _session.TokenType = result.token_type;
            _session.ExpiresIn = result.expires_in;
            _session.IsAdmin = result.IsAdmin;
            _session.IsSuperAdmin = result.IsSuperAdmin;
            _session.RefreshToken = result.refresh_token;
            _session.UserGroupId = result.UserGroupId;
            // Both timestamps must match _dateTimeOffSetFormat exactly under the invariant
            // culture, with English day and month abbreviations. Any other shape throws here: the
            // exception leaves this method, nothing is inserted, but _session already points at
            // the new unsaved object.
            _session.Issued = DateTimeOffset.ParseExact(result.issued, _dateTimeOffSetFormat, System.Globalization.CultureInfo.InvariantCulture);
            _session.Expires = DateTimeOffset.ParseExact(result.expires, _dateTimeOffSetFormat, System.Globalization.CultureInfo.InvariantCulture);

            lock (locker)
            {
                // Insert must come before the Update below, because Update only rewrites an
                // existing row.
                Database.Insert(_session);
            }

            // Refreshes the session just in case.
            Update();
        }

        /// <summary>
        /// Updates a session with a new result
        /// </summary>
        /// <param name="result">The result from the server, necessary to get tokens and time</param>
        /// <param name="companyUrl">The url to the current company</param>
        /// <param name="companyId">The id of the company that the user belongs to.</param>
        public void UpdateSession(LoginResult result, string companyUrl, int companyId)
        {
            // Without a loaded or created session this method does nothing, and the new login
            // result is dropped without an error.
            if (_session != null)
            {
                _session.CompanyUrl = companyUrl;
                _session.CompanyId = companyId;
                // CompanyName is set only here and never in CreateSession, so a freshly created
                // session has no company name until UpdateSession runs.
                _session.CompanyName = SqlUoW.Companies.GetById(companyId).Name;

                _session.AccessToken = result.access_token;
                _session.TokenType = result.token_type;
                _session.ExpiresIn = result.expires_in;
                _session.IsAdmin = result.IsAdmin;
                _session.IsSuperAdmin = result.IsSuperAdmin;
                _session.IsSuperAdmin = result.IsSuperAdmin;
                _session.RefreshToken = result.refresh_token;
                _session.UserGroupId = result.UserGroupId;
                // If parsing throws here, the in-memory fields above have already changed but the
                // database row has not, so memory and table differ until the next successful
                // Update.
                _session.Issued = DateTimeOffset.ParseExact(result.issued, _dateTimeOffSetFormat, System.Globalization.CultureInfo.InvariantCulture);
                _session.Expires = DateTimeOffset.ParseExact(result.expires, _dateTimeOffSetFormat, System.Globalization.CultureInfo.InvariantCulture);

                lock (locker)
                {
                    Database.Update(_session);
                }
            }
        }

        /// <summary>
        /// Updates the current session with new information on the current row in the database
        /// </summary>
        public void Update()
        {
            // Calls CheckSession, so calling Update without a session throws instead of saving.
            CheckSession();

            lock (locker)
            {
                Database.Update(_session);
            }
        }

        /// <summary>
        /// Deletes the current session and removes the data in the database.
        /// </summary>
        public void Delete()
        {
            CheckSession();

            lock (locker)
            {
                // This removes every row in the Session table, not only the current one. Clearing
                // _session afterwards makes every property throw until CreateSession runs or a new
                // instance finds a row.
                Database.Query<Session>("Delete From Session");
            }
                        
            _session = null;
        }

        /// <summary>
        /// Checks if a session has ben defined before using this repository.
        /// Should be call in all functions where some data is neede.
        /// </summary>
        private void CheckSession()
        {
            // The exception is the plain Exception type, so callers can only tell this case apart
            // by its message.
            if (_session == null)
                throw new Exception("No session defined");
        }

        /// <summary>
        /// Checks if a session exists where SessonDatabase has all the neccessary data to perform updates between the mobile device and
        /// the site.
        /// </summary>
        /// <returns></returns>
        public bool SessionExists()
        {
            // Only the in-memory field is checked; the table is not queried again.
            if (_session != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Helper to check if a user is either a normal admin user or super admin user
        /// </summary>
        /// <returns></returns>
        public bool UserIsAdmin()
        {
            // SessionExists is checked first because the IsAdmin and IsSuperAdmin getters would
            // throw without a session; null flags count as false, so the result is true only when
            // one of the two flags is explicitly true.
            if (!SessionExists())
                return false;
            else if (IsAdmin.HasValue && IsAdmin.Value)
                return true;
            else
                return IsSuperAdmin.HasValue && IsSuperAdmin.Value;
        }

    }
}
