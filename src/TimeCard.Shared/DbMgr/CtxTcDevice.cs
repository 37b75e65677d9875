/*
 * Builds the project and absence lists offered to a time-recording device, using the allowed-item
 * functions inherited from the shared context and filtering them further.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Spatial;
using Brabenia.TimeCard.EntityFramework;

namespace Brabenia.TimeCard.DbMgr
{
    public class CtxTcDevice : CtxTcPublic
    {
        public CtxTcDevice(string connection)
            : base(connection, true)
        {
        }

        public virtual List<tblPROJECT> uspGetDeviceProjectsAsTableObject(int? id)
        {
            var idParameter = id.HasValue ?
                new ObjectParameter("id", id) :
                new ObjectParameter("id", typeof(int));

            // Starts from the projects that fctGetAllowedProjects allows. Then only active,
            // non-deleted projects with Number up to 9999999 are kept, sorted by Number.
            var prj_ids = this.fctGetAllowedProjects(0, 7, DateTime.Now).Select(x => x.Id).ToArray();
            var projects = new List<tblPROJECT>();
            var q1 = tblPROJECT.Where(t => prj_ids.Contains(t.Id) && t.Active && !t.Deleted && t.Number <= 9999999).OrderBy(t => t.Number);
            // A null id or an unknown device id leaves the device without a first project.
            var device = id.HasValue ? tblDEVICE.Where(d => d.Id == id.Value).FirstOrDefault() : null;
            // The device's own project list is not sorted here, so whichever project it yields
            // first is used.
            var firstProject = device != null ? device.tblPROJECT.Where(t => t.Number <= 9999999).FirstOrDefault() : null;
            // The device's first project is placed at index 0 and removed from the sorted
            // remainder. For example, with first project Id 5 and allowed Ids 3, 5 and 8, the
            // result is 5, 3, 8 when 3 sorts before 8 by Number.
            if (firstProject != null)
            {
                projects.Insert(0, firstProject);
                projects.AddRange(q1.Where(p => p.Id != firstProject.Id).ToList());
            }
            else
                projects.AddRange(q1.ToList());

            return projects;
        }

        public virtual tblABSENCE[] uspGetDeviceAbsencesAsTableObject(int? id)
        {
            var idParameter = id.HasValue ?
                new ObjectParameter("id", id) :
                new ObjectParameter("id", typeof(int));

            // Sick, short-time, vacation-without-machine, short-time-off and time-compensation
            // absences are removed, so none of these types can be booked from a device.
            var abs_ids = this.fctGetAllowedAbsences(0, 7, DateTime.Now).Where(x => x.eType != (int)AbsenceType.Sick &&
                                                                                x.eType != (int)AbsenceType.ShortTime_without_machine &&
                                                                                x.eType != (int)AbsenceType.Vacation_without_machine &&
                                                                                x.eType != (int)AbsenceType.ShortTime_Off &&
                                                                                x.eType != (int)AbsenceType.TimeCompensation).Select(x => x.Id).ToArray();

            // An absence is returned only if it is in the allowed list and its AllowedAbsBooking
            // flag is true.
            var q = this.tblABSENCE.Where(t => abs_ids.Contains(t.Id) && t.AllowedAbsBooking == true).ToArray();

            return q;
        }
    }
}
