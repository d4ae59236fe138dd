/*
 * Reads and inserts Company rows, with each call holding the shared DatabaseLocker so it does not
 * interleave with other repositories that take the same lock. Every method catches its own
 * exceptions and logs them, with the SQL or arguments, through SqlUoW.Logs. On failure it returns
 * an empty list or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;
using Newtonsoft.Json;

namespace TelviVo.SQLiteAccess.Repository
{
    public class SqlCompanyRepository : SQLiteDatabaseBase, ISqlCompanyRepository
    {
        private static readonly object locker = DatabaseLocker;
        /// <summary>
        /// Returns every company that has a User row with the given email, which is bound as a
        /// parameter; a company appears more than once if several of its users share that email.
        /// </summary>
        public List<Company> GetByUser(string email, string password)
        {
            lock(locker)
            {
                try
                {
                    SqlStatement =
                        "select c.* from company c join User u on c.Id = u.CompanyId where u.Email = ?";
                    return Database.Query<Company>(SqlStatement, email);
                }
                catch (Exception e)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlCompanyRepository method GetByUser executing SQL: " + SqlStatement,
                        e);
                }
                return new List<Company>();
            }
        }

        public Company GetByName(string name, string url)
        {
            lock(locker)
            {
                try
                {
                    SqlStatement = "select * from company where Name = ? COLLATE NOCASE and ApiUrl = ? COLLATE NOCASE";
                    return Database.Query<Company>(SqlStatement, name, url).FirstOrDefault();
                }
                catch (Exception e)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlCompanyRepository method GetByUser executing SQL: " + SqlStatement,
                        e);
                }
                return null;
            }
        }

        public Company GetById(int id)
        {
            lock(locker)
            {
                try
                {
                    // The id is an int, so it is formatted straight into the SQL text; no matching
                    // row gives null.
                    SqlStatement = $"select * from Company Where Id = {id}";
                    return Database.Query<Company>(SqlStatement).FirstOrDefault();
                }
                catch (Exception e)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlCompanyRepository method GetById executing SQL: " + SqlStatement,
                        e);
                }
                return null;
            }
        }

        public Company AddCompany(string name, string url)
        {
            lock (locker)
            {
                try
                {
                    var company = new Company()
                    {
                        ApiUrl = url,
                        Name = name
                    };
                    Add(company);
                    // Returns the same object handed to Add, so any fields Add sets on it are
                    // visible to the caller; on failure null is returned.
                    return company;
                }
                catch (Exception e)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlCompanyRepository method AddCompany Name = " + name + " URL = " + url,
                        e);
                }
                return null;
            }
        }
    }
}
