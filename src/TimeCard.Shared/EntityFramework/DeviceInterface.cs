namespace Brabenia.TimeCard.EntityFramework
{

    public enum DeviceInterface
    {
        /// <summary>
        /// Values start at 1, so the default of 0 is not a named member.
        /// </summary>
        SeltaViaDll = 1, // zeitterm2.dll (bonodll.dll) 
        TServer = 2, // tcserver.exe
        Direct = 3, // zeitterm2.exa (direct device connection)
        Tcp = 4, // direct TCP connection of the agent
    }
}
