/*
 * Administrative helpers over the shared SQLite connection. One tears down the local store by
 * dropping every table listed in TableNames, then closing and discarding the connection. The other
 * turns a module content record into the display text of its module's primary attribute. The text
 * path reads the attribute definition from the module, finds the matching content entry, and
 * formats its typed values by field type. Select and user group fields go back to the value list
 * and user repositories on SqlUoW.
 */
using System;
using System.Linq;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;
using Newtonsoft.Json;
using TelviVo.DataModel.Enum;

namespace TelviVo.SQLiteAccess.Repository
{
    public class SqlAdminRepository : SQLiteDatabaseBase, ISqlAdminRepository
    {
        public void DropTables()
        {
            // Locks on the connection object itself, so the drops, commit and close run as one
            // block against other code that locks the same object.
            lock (Database)
            {
                foreach (var tableName in TableNames)
                {
                    // Each drop has its own try, so a table that is missing or fails to drop is
                    // logged and the loop moves on to the next name.
                    try
                    {
                        SqlStatement = $"drop table {tableName}";
                        Database.Query<ValueList>(SqlStatement);
                    }
                    catch (Exception e)
                    {
                        SqlUoW.Logs.AddLog($"Exception dropping table {tableName}", e);
                    }
                }
                Database.Commit();
                Database.Close();
                // Setting Database to null after Close leaves no closed connection in place to be
                // reused.
                Database = null;
            }
        }

        /// <summary>
        /// Returns "" when module or content is null, when the module has no primary attribute,
        /// when the content holds no entry for it, or when the field type has no case below.
        /// </summary>
        public string GetPrimaryModuleAttributeContentValue(ModuleHydratedDTO module, ModuleContentHydratedDTO content)
        {
            if (module != null && content != null)
            {
                var primaryAttribute = module.Module.ModuleAttributes.FirstOrDefault(x => x.IsPrimaryAttribute);
                if (primaryAttribute != null)
                {
                    var primaryContent = content.ModuleAttributeContents.FirstOrDefault(x => x.ModuleAttributeId == primaryAttribute.ModuleAttributeId);
                    if (primaryContent == null)
                    {
                        return "";
                    }
                    switch((FieldType) primaryAttribute.FieldTypeId)
                    {
                        case FieldType.Select:
                        case FieldType.MultiSelect:
                            var retVal = "";
                            if (primaryAttribute.ValueListId != null)
                            {
                                var valueList = SqlUoW.ValueLists.GetByValueListId(primaryAttribute.ValueListId.Value);
                                if (valueList != null)
                                {
                                    var vl = JsonConvert.DeserializeObject<ValueListDTO>(valueList.Data);
                                    // Keeps value-list order, not selection order: with list
                                    // values 1 "Red", 2 "Green", 3 "Blue" and stored ids 3 and 1,
                                    // the result is "Red, Blue".
                                    retVal = string.Join(", ",
                                        vl.ValueListValues.Where(x => primaryContent.ModuleAttributeContentValues.Select(y => y.Value).Contains(x.ValueListValueId)).Select(x => x.Value));
                                }
                            }
                            return retVal;
                        case FieldType.Text:
                        case FieldType.LongText:
                        case FieldType.Hyperlink:
                        case FieldType.Color:
                            // Only the first stored value is shown; an empty list gives "".
                            return primaryContent?.ModuleAttributeContentVarchars.FirstOrDefault()?.Value ?? "";
                        case FieldType.Date:
                            // Value.Date is a DateTime at midnight, so ToString still prints a
                            // time part of 00:00:00 in the current culture's format.
                            return primaryContent?.ModuleAttributeContentDateTimeOffsets.FirstOrDefault()?.Value.Date.ToString() ?? "";
                        case FieldType.Time:
                            // Date shows the stored date part only, while Time converts to
                            // device local time before formatting with the current culture.
                            return primaryContent?.ModuleAttributeContentDateTimeOffsets.FirstOrDefault()?.Value.ToLocalTime().ToString() ?? "";
                        case FieldType.UserGroup:
                            var userGroupsString = "";
                            // primaryContent cannot be null here because the earlier check
                            // returned; GetNamesForUserGroupIds receives every stored group id.
                            if (primaryContent.ModuleAttributeContentUserGroups.Count > 0)
                            {
                                var userGroups = primaryContent.ModuleAttributeContentUserGroups.Select(x => x.Value).ToList();
                                if (userGroups.Count > 0)
                                    userGroupsString = SqlUoW.Users.GetNamesForUserGroupIds(userGroups);
                            }
                            return userGroupsString;
                        case FieldType.WholeNumber:
                            return primaryContent?.ModuleAttributeContentInts.FirstOrDefault()?.Value.ToString() ?? "";
                        case FieldType.Decimal:
                            // G8 keeps at most eight significant digits, so 3.14159265 prints as
                            // 3.1415927.
                            return primaryContent?.ModuleAttributeContentDecimals.FirstOrDefault()?.Value.ToString("G8") ?? "";
                        case FieldType.YesNo:
                            // No stored bit gives an empty string.
                            if (primaryContent.ModuleAttributeContentBits.Count == 0)
                                return "";
                            return primaryContent.ModuleAttributeContentBits[0].Value ? "Yes" : "No";
                    }
                }
            }
            return "";
        }
    }
}
