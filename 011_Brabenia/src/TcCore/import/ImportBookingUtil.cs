/*
 * Moves offline terminal bookings into the database in two stages. ReadFilesToDatabase parses a
 * .DAT or .conf file and hands each record to the terminal utilities, which store it as a shadow
 * booking. ImportShadowBookings later turns shadow rows into real bookings, together with their
 * absence, project and extension rows, and skips any shadow that already has a nearby matching
 * booking. It then deletes the converted shadow rows. Both methods work on the context passed in,
 * and ImportShadowBookings calls ResetAll on it after a failure and before deleting.
 */
using Brabenia.TimeCard.Core;
using Newtonsoft.Json;
using Brabenia.TimeCard.EntityFramework;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Brabenia.TimeCard.Core.Terminal.Terminal3;

namespace TcCore.import
{
    public class ImportBookingUtil
    {
        private static ILogger log = LogManager.GetLogger("ImportBookingUtil");

        /// <summary>
        /// The parser is chosen by file extension, ignoring case; a name ending in neither .DAT nor
        /// .conf reads nothing and returns 0. The result counts the records whose insert call
        /// returned false, so three data rows with one rejected return 1.
        /// </summary>
        public static int ReadFilesToDatabase(TIMECARDEntities entities,string filename, string localfilePath)
        {
            int ret = 0;
            List<string> fileData = new List<string>();
            string head = "";
            if (filename.EndsWith(".DAT", StringComparison.OrdinalIgnoreCase))
            {

                using (StreamReader sr = new StreamReader(localfilePath))
                {
                    String line;
                    int i = 0;
                    //Read line by line 
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (i == 0)//first line is the head
                        {
                            head = line;
                        }
                        else if (i >= 2)//every row from the third on
                        {
                            fileData.Add(line);//add data row
                        }
                        i = i + 1;
                    }
                    sr.Close();//clean up
                }
                foreach (var line in fileData)
                {
                    ret += TcCore.terminal.TerminalLegacyOfflineUtils.InsertIntoShadowBookingsSelect(entities, line, head, false) ? 0 : 1;
                }
            }

            if (filename.EndsWith(".conf", StringComparison.OrdinalIgnoreCase))
            {
                string lines = "";
                using (StreamReader sr = new StreamReader(localfilePath))
                {
                    lines = sr.ReadToEnd();
                    sr.Close();//clean up
                }
                if(!string.IsNullOrWhiteSpace(lines))
                {
                    // The .conf text is first treated as JSON objects separated by semicolons,
                    // each deserialized on its own; a chunk that fails is only logged, so the
                    // others still load.
                    var dataLines = lines.Split(';').ToList();
                    var listTerminalDreiOfflineBooking = new List<TerminalDreiOfflineBooking>();
                    foreach (var d in dataLines)
                    {
                        try
                        {
                            listTerminalDreiOfflineBooking.Add(JsonConvert.DeserializeObject<TerminalDreiOfflineBooking>(d));
                        }
                        catch (Exception ex)
                        {
                            log.Warn(JsonConvert.SerializeObject(ex));
                        }
                    }
                    // If no chunk produced an object, the whole text is read as one JSON array
                    // instead; a failure at this point is not caught and leaves the method.
                    if (listTerminalDreiOfflineBooking.Count() == 0)
                    {
                        listTerminalDreiOfflineBooking = JsonConvert.DeserializeObject<List<TerminalDreiOfflineBooking>>(lines);
                    }
                    foreach (var line in listTerminalDreiOfflineBooking)
                    {
                        ret += TcCore.terminal.TerminalDreiOfflineUtils.InsertIntoShadowBookings(entities, line, "Terminal 3 (Rescue)", false) ? 0 : 1;
                    }
                }
                
            }

            return ret;
        }

        /// <summary>
        /// Converting of multiple shadow bookings as one transaction to a system 
        /// booking. Why ? If one system booking could not be converted successfully 
        /// than all created shadow bookings have to be deleted.
        /// </summary>
        /// <param name="dataset"></param>
        /// <param name="throwException"></param>
        /// <returns></returns>
        public static List<int> ImportShadowBookings(TIMECARDEntities entities, List<int>  dataset = null, bool throwException = true)
        {
            // A null dataset converts every shadow row; otherwise only rows whose Id is in the
            // list are loaded.
            var shadows = dataset == null ? entities.tblSHADOW_BOOKING.ToList() : entities.tblSHADOW_BOOKING.Where(x => dataset.Contains(x.Id)).ToList();
            List<int> todelete = new List<int>();
            if(shadows != null)
            {
                var shadowdubplikate = new List<tblSHADOW_BOOKING>();
                foreach (var book in shadows)
                {
                    // A shadow is kept for conversion only when no booking of the same type and
                    // person lies within 15 minutes on either side. For example, a shadow at 08:10
                    // with a booking at 08:00 (difference 10) is skipped, and because it is not
                    // converted it also stays in the shadow table.
                    if(!entities.tblBOOKING.Any(x => (
                    System.Data.Entity.DbFunctions.DiffMinutes(x.BookingTime, book.BookingTime) <= 15
                     && System.Data.Entity.DbFunctions.DiffMinutes(x.BookingTime, book.BookingTime) >= -15
                    && x.eType == book.BookingType
                    && x.refPerson == book.PersonId
                    )))
                    {
                        shadowdubplikate.Add(book);
                    }
                }
                foreach (var item in shadowdubplikate)
                {
                    try
                    {
                        // A missing PersonId becomes 0 here, which the person check below rejects,
                        // so such shadows are neither converted nor deleted.
                        tblBOOKING ret = new tblBOOKING()
                        {
                            BookingTime = item.BookingTime,
                            eType = item.BookingType,
                            eSubSystem = item.Subsystem,
                            refPerson = item.PersonId ?? 0
                        };
                        // Only bookings from midnight 70 days before today onward are converted;
                        // older shadows are left untouched.
                        if (ret.BookingTime >= DateTime.Now.Date.AddDays(-70))
                        {
                            if (ret.refPerson != 0)
                            {
                                // A positive absence account turns the booking into an
                                // absence-count booking and adds a linked absence row with zero
                                // duration that counts as working time.
                                if (item.AbsenceAccount != null && item.AbsenceAccount > 0)
                                {
                                    ret.eType = (int)tblBOOKING.BookingEType.AbsenceCount;
                                    entities.tblABSENCE_BOOKING.Add(new tblABSENCE_BOOKING()
                                    {
                                        refBooking = ret.Id,
                                        refAbsence = item.AbsenceAccount == -1 ? 0 : item.AbsenceAccount.Value,
                                        Duration = 0,
                                        eDurationState = (int)tblABSENCE_BOOKING.DurationState.Value,
                                        IsWorkingTime = true
                                    });
                                }
                                // Any non-zero project adds a project row; ProjectendBooking
                                // decides whether it marks a start or an end, and the activity is
                                // attached only when it is positive.
                                if (item.ProjectId != null && item.ProjectId != 0)
                                {
                                    int? refWorkO = null;
                                    if (item.ActivityId != null && item.ActivityId > 0)
                                    {
                                        refWorkO = item.ActivityId.Value;
                                    }
                                    entities.tblPROJECT_BOOKING.Add(new tblPROJECT_BOOKING()
                                    {
                                        refBooking = ret.Id,
                                        Begin = !item.ProjectendBooking,
                                        refProject = item.ProjectId == -1 ? 0 : item.ProjectId.Value,
                                        refWorkOperations = refWorkO
                                    });
                                }

                                ret.tblBOOKING_EXT.Add(new tblBOOKING_EXT()
                                {
                                    refBooking = ret.Id,
                                    TerminalName = item.TerminalName
                                });
                                entities.tblBOOKING.Add(ret);
                                // Each booking is saved as soon as it is built, and the shadow Id
                                // is recorded for deletion only after that save succeeds.
                                entities.SaveChanges();


                                todelete.Add(item.Id);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // On failure the context is reset and the error logged. With
                        // throwException false the loop moves on to the next shadow; otherwise the
                        // exception leaves the method before any shadow is deleted.
                        entities.ResetAll();
                        log.Fatal(JsonConvert.SerializeObject(ex));
                        if (throwException)
                            throw ex;
                    }
                }
                try
                {
                    // The context is reset again before deleting. Only recorded shadows that still
                    // have a PersonId are then removed, in one save. The returned list holds the
                    // converted shadow Ids and is empty when nothing was converted.
                    entities.ResetAll();
                    if (todelete != null && todelete.Count > 0)
                    {
                        var delete = entities.tblSHADOW_BOOKING.Where(x => todelete.Contains(x.Id) && x.PersonId != null).OrderBy(x => x.Id).ToList();
                        entities.tblSHADOW_BOOKING.RemoveRange(delete);
                        entities.SaveChanges();
                        return todelete;
                    }
                }
                catch (Exception e)
                {
                    log.Debug(JsonConvert.SerializeObject(e));
                    throw e;
                }

            }
            return todelete;
        }
    }
}
