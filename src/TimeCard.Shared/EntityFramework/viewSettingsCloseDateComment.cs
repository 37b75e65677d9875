/*
 * A plain data shape for a change-log row: action code and time, table, column and primary key,
 * user, value and an optional event-log reference.
 */
using System;

using Newtonsoft.Json;

using NLog;
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
public class viewSettingsCloseDateComment
{
    public int Id {get; set;}

    public int eAction {get; set;}

    public DateTime ActionTime {get; set;}

    public string TableName {get; set;}

    public string ColumnName {get; set;}

    public int TablePk {get; set;}

    public string User {get; set;}

    public string Value {get; set;}

    public int? refEventlog {get; set;}
}

}
