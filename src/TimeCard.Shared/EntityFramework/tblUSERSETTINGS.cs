namespace Brabenia.TimeCard.EntityFramework {
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public partial class tblUSERSETTINGS
    {
		/// <summary>
		/// Keys for per-person settings rows; like tblSETTINGS, one typed value column carries the
		/// data.
		/// </summary>
		public static readonly string USER_DOES_NOT_USE_BOOKING_IMAGES = "timecard.user.no.bookingImages";
		/**
		 * <summary>
		 *Legt fest ob vom Endgerät beim Buchen GPS Daten mitgeschickt werden müssen
		 * BooleanValue auswerten
		 *</summary>
		 */
		public static readonly string USER_HAS_TO_SEND_GPS_DATA_WITH_APP_BOOKING = "timecard.user.hasttosendgpsdata.booking";

		/// <summary>
		/// Key whose value sets how the period is configured.
		/// </summary>
		public static readonly string USER_AU_PERIOD = "timecard.user.eau.required";

		/**
		 * <summary>
		 *Legt fest ob der Benutzer wichtige Informationen von Timecard empfangen möchte.
		 *BooleanValue auswerten.
		 *</summary>
		 */
		public static readonly string USER_HAS_GIVEN_CONSENT_FOR_IMPORTANT_INFORMATION = "timecard.user.consentForImportantInfo";

		/**
		 * <summary>
		 *Legt fest ob der Benutzer allgemeine Informationen von Timecard empfangen möchte.
		 *BooleanValue auswerten.
		 *</summary>
		 */
		public static readonly string USER_HAS_GIVEN_CONSENT_FOR_GENERAL_INFORMATION = "timecard.user.consentForGeneralInfo";

        public tblUSERSETTINGS() {}

        public int Id { get; set; }
        /// <summary>
        /// Settings are scoped per person, so the same key may appear once for each person.
        /// </summary>
        public int refPerson { get; set; }
        public string Key { get; set; }
        public string StringValue { get; set; }
        public Nullable<int> IntValue { get; set; }
        public Nullable<float> FloatValue { get; set; }
        public Nullable<System.DateTime> DateValue { get; set; }
        public Nullable<System.DateTime> TimestampValue { get; set; }
        public Nullable<bool> BooleanValue { get; set; }
    
        public virtual tblPERSON tblPERSON { get; set; }
    }
}
