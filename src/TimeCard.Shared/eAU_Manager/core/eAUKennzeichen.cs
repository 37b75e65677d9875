namespace eAU_Manager.core
{
    /// <summary>
    /// The states of a sick leave's history (ltblSICKLEAVE_RESPONSE.eState) that the request
    /// generation writes and waits on. The values are those of IllnessState, which the response
    /// readers write as plain numbers: the insurer's reply mark 1 becomes 1, mark 4 (no certificate
    /// yet) 3, a certificate 4, mark 7 (under review) 12 and mark 9 (forwarding procedure) 14.
    /// </summary>
    public enum eAUKennzeichen
    {
        /// <summary>The insurer is not responsible (IllnessState.eAUNotPossible).</summary>
        keine_Kasse = 1,
        /// <summary>A request was queued (IllnessState.eAURequested).</summary>
        request = 2,
        /// <summary>No certificate is available yet (IllnessState.eAUNotAvailable).</summary>
        in_Pruefung = 3,
        /// <summary>A first or follow-up certificate (IllnessState.eAUConfirmation).</summary>
        folgebesch = 4,
        /// <summary>The insurer is still reviewing (IllnessState.InPruefung).</summary>
        in_Pruefung2 = 12,
        /// <summary>The request was forwarded to another body (IllnessState.Weiterleitungsverfahren).</summary>
        weiterleitungsverfahren = 14,
    }
}
