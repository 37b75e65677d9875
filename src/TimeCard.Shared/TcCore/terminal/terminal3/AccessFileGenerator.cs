/*
 * Builds the access data that is sent to one terminal for a time window. It first finds the access
 * record for the device. It then splits the database rows for that record into locked keys and
 * permitted persons. Next it sets the latest date the data stays valid from the licenses. Finally
 * it adds the relay and door-sensor settings and the lock times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.TcTerminalServer.Data;

namespace TcCore.terminal.terminal3 {
	public static class AccessFileGenerator {

		public static AccessData GenerateAccessFile(TIMECARDEntities Entities, int deviceid, DateTime begin, DateTime end) {
			// SingleOrDefault throws if more than one access row points at this device.
			var acc = Entities.tblAC_ACCESS.SingleOrDefault(x => x.refDevice == deviceid);

			var accessdata = new AccessData();
			// The exception is thrown before any access or permission query runs.
			if (acc == null) {
				throw new Exception("No Access has been declared for this terminal");
			}

			var data = Entities.fctGetAccessDataForTerminals(acc.Id, begin, end).ToList();
			if (data.Any()) {
				// Rows whose key state is above zero count as locked. For example, 5 rows with 2
				// locked give 2 locked keys and 3 access persons.
				var list = data.Where(d2 => d2.AcKey_State > 0).Select(d3 => d3.accesskey).ToList();
				// RemoveAll returns how many rows it removed. It uses the same predicate as the
				// line above, so that number must equal the locked-key count. After this call,
				// data holds only unlocked rows.
				if (list.Count != data.RemoveAll(d2 => d2.AcKey_State > 0)) {
					throw new System.IO.InvalidDataException("lockedkeys count and data removed not the same");
				}

				// Duplicate keys are allowed in the rows, so they are collapsed here.
				accessdata.LockedKeys = list.Distinct().ToList();

				accessdata.AccessPersons = data.Select(d1 => new AccessData.TerminalAccessPerson {
					accesskey = d1.accesskey,
					Allowed = d1.Allowed,
					Description = d1.Description,
					Begin = d1.Begin,
					End = d1.End,
					Firstname = d1.Firstname,
					From = d1.From,
					Iteration = d1.Iteration,
					Id = d1.Id.GetValueOrDefault(),
					Name = d1.Name,
					refPerson = d1.refPerson,
					Surname = d1.Surname,
					To = d1.To,
					WeekDayMask = d1.WeekDayMask,
					AcpersValidFrom = d1.Acpers_ValidFrom,
					AcpersValidTo = d1.Acpers_ValidTo,
					PersongValidFrom = d1.Persong_ValidFrom,
					PersongValidTo = d1.Persong_ValidTo,
					AcKeyValidFrom = d1.AcKey_ValidFrom,
					AcKeyValidTo = d1.AcKey_ValidTo
				}).ToList();
			} else {
				// In this case LockedKeys and AccessPersons are not assigned here.
				log.Error("No AccessData from database");
			}

			accessdata.TimeStamp = DateTime.Now;
			// The 31-day value is the fallback when no license date can be read below.
			accessdata.MaxValidDate = DateTime.Now.AddDays(31d);
			try {
				_ = new eLicenceType();
				// Picks the valid license with the latest expiry date, leaving out any type whose
				// name contains "Base".
				var validLicenses = Entities.viewValidLicenses
										.Where(lic => lic.LicenseExpirationDate > DateTime.Now && !lic.NameType.Contains("Base"))
										.OrderByDescending(lic1 => lic1.LicenseExpirationDate)
										.Take(1)
										.FirstOrDefault();

				// When no license matches, validLicenses is null and this line throws. The catch
				// then keeps the 31-day date.
				accessdata.MaxValidDate = validLicenses.LicenseExpirationDate;
			} catch (Exception ex) {
				log.Warn(ex);
			}

			// With no settings row for the device, the defaults are 30 for the door sensor, 5 for
			// each relay, and VCCGND true.
			var acSetting = Entities.tblDEVICE_AC_SETTINGS.Where(setting => setting.refDevice == deviceid).FirstOrDefault() ?? new tblDEVICE_AC_SETTINGS {
				DoorSensorOpenTime = 30,
				Relais1 = 5,
				Relais2 = 5,
				VCCGND = true
			};

			accessdata.R1Time = acSetting.Relais1;
			accessdata.R2Time = acSetting.Relais2;
			accessdata.OpenTime = acSetting.DoorSensorOpenTime;
			// VCCGND true maps to flag 0 and false maps to flag 1.
			accessdata.OpenTimeFlag = (acSetting.VCCGND ? 0 : 1);

			// Uses the same access id and window as the person query. A null Id becomes 0.
			var persistentPermissions = Entities.fctGetPermissionsForAccess(acc.Id, begin, end);
			accessdata.Locktimes = persistentPermissions.Select(d3 => new AccessData.LockTimes {
				Id = d3.Id ?? 0,
				Begin = d3.Begin,
				End = d3.End,
				Allowed = d3.Allowed,
				Description = d3.Description,
				From = d3.From,
				Iteration = d3.Iteration,
				Name = d3.Name,
				To = d3.To,
				WeekDayMask = d3.WeekDayMask
			}).ToList();

			return accessdata;
		}
		private static NLog.ILogger log = NLog.LogManager.GetCurrentClassLogger(); 
	}
}
