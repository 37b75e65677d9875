/*
 * Records one update run for an IP address or an optional device, with its start time, state
 * number, error text and a cloud flag; it has no navigation properties.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
public class tblSCHEDULEDUPDATES
{

    public string IPAddress { get; set; }

    public Nullable<int> refDevice { get; set; }

    public System.DateTime StartedAt { get; set; }

    public int eState { get; set; }

    public string Errortext { get; set; }

    public bool CloudUpdate { get; set; }

    public int Id { get; set; }

}

}
