/*
 * Builds the reply to a booking sent by the device. The constructor routes the booking by its type
 * to one of four handlers. Each handler passes the data to the device application and reports Ok,
 * or Locked if that call throws. The resulting state is written as a four-byte integer payload
 * behind the standard header, with both parameters cleared to zero.
 */
using System;
using System.Linq;
using Brabenia.TimeCard.EntityFramework;

namespace SeltaVia.mb90574based
{
    public class ResponseReceiveBooking : ResponseMB90574<MB90574Based>
    {
        public ResponseReceiveBooking(RequestReceiveBooking request) : base(request)
        {
            // Both parameters are zeroed, so the outcome travels only in the four-byte payload.
            this.Param_1 = 0;
            this.Param_2 = 0;

            // Locked is only a starting value, because every switch branch, including default,
            // overwrites it.
            BookingReceiveState state = BookingReceiveState.Locked;
            switch (request.Booking.Type)
            {
                case BookingType.Message:
                    Log.Debug("Device message...");
                    state = ReceiveMessageBooking(request.Booking);
                    break;
                case BookingType.AccessControl:
                    Log.Debug("Access control request...");
                    state = ReceiveAccessControlBooking(request.Booking);
                    break;
                case BookingType.System:
                    Log.Debug("System message...");
                    state = ReceiveSystemBooking(request.Booking);
                    break;
                // All types that are not message, access or system are person bookings. Comming,
                // PrjBegin and ProjectBooking are passed on as coming, the others as going.
                default:
                    Log.Debug("Person booking...");
                    state = ReceiveBooking(request.Booking);
                    break;
            }
            
            // BitConverter.GetBytes on an Int32 always returns exactly four bytes in host byte
            // order, so the copy fills the buffer completely.
            var bytes = new byte[4];
            Array.Copy(BitConverter.GetBytes((Int32)state), bytes, 4);
            
            this.bytes.AddRange(GenerateResultWithHeader(bytes));
        }

        /// <summary>
        /// Forwards a system booking to the device application, including project number, reason
        /// and value. Any exception is logged at debug level and turned into Locked. The reply then
        /// reports the refusal instead of the exception escaping the response constructor.
        /// </summary>
        internal BookingReceiveState ReceiveSystemBooking(DeviceMessage msg)
        {
            try
            {
                Log.Info("Systembuchung wird übernommen...");
                
                this.Device.DevApp.AddSystemMessage(this.Device, msg.CardNo, msg.Time, msg.ProjectNo, msg.Reason, msg.Value);
                
                return BookingReceiveState.Ok;
            }
            catch (Exception e)
            {
                Log.Debug(e, "Systembuchung konnte nicht übernommen werden.");
                return BookingReceiveState.Locked;
            }
        }
        

        /// <summary>
        /// Receive booking from zetbb
        /// </summary>
        /// <returns></returns>
        internal BookingReceiveState ReceiveAccessControlBooking(DeviceMessage msg)
        {
            try
            {
                Log.Info("ZuKo Buchung wird übernommen...");

                // Access-control bookings forward card, time, reason and value, but no project
                // number.
                this.Device.DevApp.AddAccessControlMessage(this.Device, msg.CardNo, msg.Time, msg.Reason, msg.Value);

                return BookingReceiveState.Ok;
            }
            catch (Exception e)
            {
                Log.Debug(e, "Systembuchung konnte nicht übernommen werden.");
                return BookingReceiveState.Locked;
            }
        }

        /// <summary>
        /// Plain device messages forward only card number, time and reason. Project and value are
        /// not passed on.
        /// </summary>
        internal BookingReceiveState ReceiveMessageBooking(DeviceMessage msg)
        {
            try
            {
                Log.Info("Nachricht wird übernommen...");
                this.Device.DevApp.AddMessage(this.Device, msg.CardNo, msg.Time, msg.Reason);

                return BookingReceiveState.Ok;
            }
            catch (Exception e)
            {
                Log.Debug(e, "Systembuchung konnte nicht übernommen werden.");
                return BookingReceiveState.Locked;
            }
        }


        /// <summary>
        /// Receive booking from zetbb
        /// </summary>
        /// <returns></returns>
        internal BookingReceiveState ReceiveBooking(DeviceMessage msg)
        {
            try
            {
                Log.Info("Buchung wird übernommen...");

                // This is the only handler that passes a coming flag. It is true for Comming,
                // PrjBegin and ProjectBooking and false for every other type that reaches the
                // default branch. Project, reason and value are forwarded as well.
                this.Device.DevApp.AddBooking(this.Device, msg.CardNo, msg.Time, msg.ProjectNo, msg.Reason, msg.Value, msg.Type == BookingType.Comming || msg.Type == BookingType.PrjBegin || msg.Type == BookingType.ProjectBooking);
                return BookingReceiveState.Ok;
            }
            catch(Exception e )
            {
                Log.Debug(e, "Systembuchung konnte nicht übernommen werden.");
                return BookingReceiveState.Locked;
            }
        }
    }
}
