/*
 * Defines the booking messages a terminal sends. Booking holds the fields every booking shares,
 * and each sealed subclass fixes BookingType in its constructor and adds its own data, such as
 * GoBooking's AbsenceAccount or ProjectBooking's Project and Activity. A bare Booking keeps
 * BookingType.Unknown.
 */
using System;
using System.Runtime.Serialization;


namespace Brabenia.TimeCard.TcTerminalServer.Data
{
    [DataContract]
    public class Booking
    {
        [DataMember]
        public bool IsFromOfflineBooking { get; set; } = false;

        [DataMember]
        public RequestData Authentication { get; set; }

        [DataMember]
        public BookingType BookingType { get; set; } = BookingType.Unknown;

        [DataMember]
        public Guid ImageGuid { get => this.imageGuid ; set => this.imageGuid = value ; }
        [DataMember]
        public string ImageStream { get; set; }

        /// <summary>
        /// LocationX, LocationY and Accuracy are nullable and stay null unless the sender sets
        /// them.
        /// </summary>
        [DataMember]
        public double? LocationX { get; set; }

        [DataMember]
        public double? LocationY { get; set; }

        [DataMember]
        public double? Accuracy { get; set; }

        [DataMember]
        public int Specialmode { get; set; } = 0;

        Guid imageGuid = new Guid();
    }

    [DataContract]
    public sealed class ComeBooking : Booking
    {
        public ComeBooking()
        {
            BookingType = BookingType.Come;
        }
    }

    [DataContract]
    public sealed class GoBooking : Booking
    {
        [DataMember]
        public AbsenceAccount AbsenceAccount { get; set; }

        public GoBooking()
        {
            BookingType = BookingType.Go;
        }
    }

    [DataContract]
    public sealed class ProjectBooking : Booking
    {
        public ProjectBooking()
        {
            BookingType = BookingType.Project;
        }

        [DataMember]
        public Project Project { get; set; }

        [DataMember]
        public Activity Activity { get; set; }
    }

    [DataContract]
    public sealed class AlertBooking : Booking
    {
        /// <summary>
        /// The Alert initializer of -1 runs before this body, so an AlertBooking built here carries
        /// the passed alert instead of -1.
        /// </summary>
        public AlertBooking(int alert)
        {
            this.Alert = alert; 
            this.BookingType = BookingType.Alert;
        }

        [DataMember]
        public int Alert { get; set; } = -1;
    }
}
