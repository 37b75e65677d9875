    /*
     * Lists schedule interval kinds from Now to Date as the values 1 to 11.
     */
    namespace eAU_Entity
    {
        /// <summary>
        /// Values run in sequence rather than as single bits, so a bitwise OR of two members can
        /// equal a third: Now | Minute gives 0x03, the value of Hour.
        /// </summary>
        [System.Flags]
        public enum TimeInterval
        {
            Now = 0x01,
            Minute = 0x02,
            Hour = 0x03,
            Second = 0x04,
            StartOfTheDay = 0x05,
            Daily = 0x06,
            Weekly = 0x07,
            Monthly = 0x08,
            Annually = 0x09,
            Weekdays = 0x0A,
            Date = 0x0B
        };
    }
