/*
 * Combinable role bits: Employee 1, Admin 2, DA 4, so Employee|Admin equals 3.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;

namespace Brabenia.TimeCard.DbMgr
{
    [Flags]
    public enum DbRole
    {
        None = 0,
        Employee = 1,
        Admin = 2,
        DA = 4,
    }
}
