namespace Brabenia.TimeCard.EntityFramework
{

    public enum DeviceType
    {
        /// <summary>
        /// Other is 0, so an unset value reads as Other. Codes run from 0 to 10 without gaps.
        /// </summary>
        Other = 0,
        Terminal3 = 1, // Zeitterminal 3.0
        ZetBBa = 2, // Zeitterminal Basic
        AccessBox = 3, // TCCOMPACT (NexusBOX, EASYXS, EASY2S, TCPassBase)
        Bonobox = 4, // Bonobox und BranetorUnits (PhoneTerminal) sowie TimeterminalNet
        Select = 5, // NexusSelect, NexusFX (grosses Display)
        AAIpHub = 6, // IP Netzwerkerweiterung
        UZLanModul = 7, // UZ LANModul (Bio Schnittstelle)
        T3Light = 8, // Terminal 3.0 light
        T3Accessbox = 9, // Terminal 3.0 passage
        TerminalApp = 10,
        AAHHT = 11, // Assa Abloy handheld terminal
        SeltaVia = ZetBBa, // the web server's name (005) of the SeltaVia terminal
    }
}
