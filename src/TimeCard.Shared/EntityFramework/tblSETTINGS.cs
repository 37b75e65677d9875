/*
 * Key–value settings store in which each row holds its value in a column chosen by type. Static
 * helpers find a row by key, write a value into the matching typed column, or read the two key
 * strings stored under fixed names. Every lookup uses a TIMECARDEntities context passed in by the
 * caller. Writes only change tracked entities or queue additions, so the caller must call
 * SaveChanges to persist them.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Linq;

    public partial class tblSETTINGS
    {
		/// <summary>
		/// Rows are matched on the exact Key text, so editing any of these constant strings stops
		/// the code from finding rows stored under the old text.
		/// </summary>
		public static readonly string TIMECARD_ZUKO_PRIVATE = "timecard.zuko.privatekey";

		public static readonly string TIMECARD_ZUKO_PUBLIC = "timecard.zuko.publickey";

		public static readonly string TIMECARD_SMTP_SETTINGS_SERVER = "timecard.smtp.settings.server";

		public static readonly string TIMECARD_SMTP_SETTINGS_USER = "timecard.smtp.settings.user";

		public static readonly string TIMECARD_SMTP_SETTINGS_PASSWORD = "timecard.smtp.settings.passwort";

		public static readonly string TIMECARD_SMTP_SETTINGS_CERTIFICATE = "timecard.smtp.settings.certificat";

		public static readonly string TIMECARD_SMTP_SETTINGS_PORT = "timecard.smtp.settings.port";

		public static readonly string TIMECARD_SMTP_SETTINGS_SECURITY = "timecard.smtp.settings.security";

		public static readonly string TIMECARD_SMTP_SETTINGS_ENABLED = "timecard.smtp.settings.enabled";

		public static readonly string TIMECARD_SMTP_SETTINGS_SENDER = "timecard.smtp.settings.sender";

        public int Id { get; set; }
        public string Key { get; set; }
        public string StringValue { get; set; }
        public Nullable<int> IntValue { get; set; }
        public Nullable<float> FloatValue { get; set; }
        public Nullable<System.DateTime> DateValue { get; set; }
        public Nullable<System.DateTime> TimestampValue { get; set; }
        public Nullable<bool> BooleanValue { get; set; }

        /// <summary>
        /// Returns the first tracked row whose Key equals key, or null when there is none. If a key
        /// is duplicated, which row comes first is not fixed, because the query has no ordering.
        /// The query goes to the database, so a row that was added to the context but not yet saved
        /// is not found.
        /// </summary>
        public static tblSETTINGS KeyExists(string key, TIMECARDEntities entitiys) {
            var q = entitiys.tblSETTINGS.FirstOrDefault(x => x.Key == key);
            if(q != null) {
                return q;
            }
            return null;
		}

        /// <summary>
        /// Updates StringValue on the existing row, or queues a new row with only Key and
        /// StringValue set. The other typed columns of an existing row keep their old values.
        /// Nothing is saved here, and KeyExists skips unsaved rows, so two calls for the same new
        /// key before SaveChanges queue two rows.
        /// </summary>
        public static void InsertOrCreate(string key, string value, TIMECARDEntities entitiys) {
            var e = KeyExists(key, entitiys);
            if(e != null) {
                e.StringValue = value;
            } else {
                entitiys.tblSETTINGS.Add(new tblSETTINGS() {
                    Key = key,
                    StringValue = value
                });
            }

        }

        /// <summary>
        /// Follows the same update-or-add pattern as the string overload but writes only
        /// BooleanValue; the float, int and DateTime overloads below do the same for their columns.
        /// </summary>
        public static void InsertOrCreate(string key, bool value, TIMECARDEntities entitiys) {
            var e = KeyExists(key, entitiys);
            if(e != null) {
                e.BooleanValue = value;
            } else {
                entitiys.tblSETTINGS.Add(new tblSETTINGS() {
                    Key = key,
                    BooleanValue = value
                });
            }
        }

        public static void InsertOrCreate(string key, float value, TIMECARDEntities entitiys) {
            var e = KeyExists(key, entitiys);
            if(e != null) {
                e.FloatValue = value;
            } else {
                entitiys.tblSETTINGS.Add(new tblSETTINGS() {
                    Key = key,
                    FloatValue = value
                });
            }
        }

        public static void InsertOrCreate(string key, int value, TIMECARDEntities entitiys) {
            var e = KeyExists(key, entitiys);
            if(e != null) {
                e.IntValue = value;
            } else {
                entitiys.tblSETTINGS.Add(new tblSETTINGS() {
                    Key = key,
                    IntValue = value
                });
            }
        }

        public static void InsertOrCreate(string key, DateTime value, TIMECARDEntities entitiys) {
            var e = KeyExists(key, entitiys);
            if(e != null) {
                e.DateValue = value;
            } else {
                entitiys.tblSETTINGS.Add(new tblSETTINGS() {
                    Key = key,
                    DateValue = value
                });
            }
        }

		/// <summary>
		/// Reads both rows with AsNoTracking, so they are not attached to the context. Each out
		/// value stays null when its row is missing or its StringValue is null.
		/// </summary>
		public static void GetZuKoKey(TIMECARDEntities entities, out String privateKey, out String publicKey) {
            privateKey = null;
            publicKey = null;
            var q1 = entities.tblSETTINGS.AsNoTracking().FirstOrDefault(x => x.Key == TIMECARD_ZUKO_PRIVATE);
            var q2 = entities.tblSETTINGS.AsNoTracking().FirstOrDefault(x => x.Key == TIMECARD_ZUKO_PUBLIC);
            if(q1 != null) privateKey = q1.StringValue;
            if(q2 != null) publicKey = q2.StringValue;
        }
    }
}
