    /*
     * Named illness states, kept as int-backed enum values.
     */
    namespace eAU_Entity
    {
        public enum IllnessState
        {
            /// <summary>
            /// Fixed at 1, and each later member counts up by one up to Weiterleitungsverfahren at
            /// 14, so the default value 0 names no member.
            /// </summary>
            eAUNotPossible = 1,
            eAURequested,
            eAUNotAvailable,
            eAUConfirmation,
            Manual,
            Overdue,
            Information,
            eAUAcknowledgement,
            Krankenhaus,
            Reha,
            KrankenhausTeilstationaer,
            InPruefung,
            AndererNachweis,
            Weiterleitungsverfahren
        }
    }
