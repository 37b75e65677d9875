/*
 * A plain, settable holder for five URL strings, with no behaviour or validation of its own.
 */
using Newtonsoft.Json;

using NLog;

namespace Brabenia.TimeCard.EntityFramework
{
public class tblDISTRIBUTOR
{
    public string URLContact {get; set;}

    public string URLHomepage {get; set;}

    public string URLSupport {get; set;}

    public string URLHardwareShop {get; set;}

    public string URLSoftwareShop {get; set;}
}

}
