namespace eAU_Manager.core.Serialisation
{
    /// <summary>
    /// The serialisation of the insurers' final reply (Rueckmeldung_eAU_KK). The test console
    /// imports it statically; it uses none of its members, so it has none: the reply classes
    /// themselves are those of eAU_2_0.
    /// </summary>
    public static class eAU_Rueck_KK_Final
    {
    }
}
