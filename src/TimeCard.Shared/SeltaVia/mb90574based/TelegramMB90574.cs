using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SeltaVia.mb90574based
{
#if REQUESTMB90574_COPY // a second copy of RequestMB90574<T>, left out: the build uses the one in MB90574Based.cs
  /// <summary>
  /// specific TelegramMB90574 Request
  /// </summary>
  public class RequestMB90574<T> : Telegram<T> where T:MB90574Based
  {
    /// <summary>
    /// Every reply is zero-padded to exactly this length.
    /// </summary>
    public static int ONLINE_BUFLEN = 160; // len of always transfered data in each telegram on host<->terminal
    /// <summary>
    /// 160 minus the 14-byte header of three Int32 values and one Int16 gives 146 bytes of payload.
    /// </summary>
    public static uint ONLINE_MAXDATA = (uint) (ONLINE_BUFLEN - 3 * sizeof( int ) - sizeof( short )); // len of always transfered data in each telegram on host<->terminal - header = max data len (146 bytes)

    public int Number { get; protected set; }
    public Int16 Function { get; protected set; }
    public int Param_1 { get; protected set; }
    public int Param_2 { get; protected set; }

    public RequestMB90574 (T device, byte[] data) : base(device, data)
    {
      // The 14-byte header is Number(4), Function(2), Param_1(4) and Param_2(4); anything shorter
      // throws.
      if (data == null || data.Length < 4 + 2 + 2 * 4)
      {
        throw new System.IO.InvalidDataException( "online request data" );
      }
      Number = BitConverter.ToInt32( data , 0 );
      Function = BitConverter.ToInt16( data , 4 );
      Param_1 = BitConverter.ToInt32( data , 6 );
      Param_2 = BitConverter.ToInt32( data , 10 );
      Log.Debug("Number {0}, Function: {1}, Param 1: {2}, Param 2: {3}", this.Number, this.Function, this.Param_1, Param_2);
    }

    /// <summary>
    /// Echoes the request header so the terminal can match the reply, then appends the data and
    /// pads to ONLINE_BUFLEN.
    /// </summary>
    protected byte[] GenerateResultHeader(byte[] data = null)
    {
      List<byte> result = new List<byte>();
      result.AddRange( BitConverter.GetBytes(Number) );
      result.AddRange( BitConverter.GetBytes(Function) );
      result.AddRange( BitConverter.GetBytes(Param_1));
      result.AddRange( BitConverter.GetBytes(Param_2));
      if (data != null)
        result.AddRange(data);

      // Longer results are not truncated, so the caller must keep data within ONLINE_MAXDATA.
      if( result.Count < ONLINE_BUFLEN )
        result.AddRange( new byte[ ONLINE_BUFLEN - result.Count ] );

      return result.ToArray();
    }
  }
#endif

  /// <summary>
  /// One booking record of 30 bytes: transaction, card, a 14-digit timestamp, type, reason,
  /// project, in-use flag and value.
  /// </summary>
  public class DeviceMessage
  {
    public UInt32 Transaction { get; private set; }
    public UInt32 CardNo { get; private set; }
    public DateTime Time { get; private set; }
    public BookingType Type { get; private set; }
    public byte Reason { get; private set; }
    public int ProjectNo { get; private set; }
    public bool InUse { get; private set; }
    public byte Value { get; private set; }

    public DeviceMessage(byte[] data) : this(data, 0)
    {
    }
    public DeviceMessage(byte[] data, int start)
    {
      // 4+4+14+1+1+4+1+1 gives 30 bytes, required from start onwards.
      if (data == null || data.Length < start + 4 + 4 + 14 + 1 + 1 + 4 + 1 + 1)
      {
        throw new System.IO.InvalidDataException("device booking length");
      }
      Transaction = BitConverter.ToUInt32( data , start);
      start += 4;
      CardNo = BitConverter.ToUInt32( data , start );
      start += 4;

      // convert string containing date and time (exactly 14 digits) to DateTime
      String strScanDateTime = System.Text.Encoding.ASCII.GetString(data, start, 14);
      // The digits are read as day, month, year, hour, minute, second; a malformed string throws
      // FormatException.
      this.Time = DateTime.ParseExact(strScanDateTime, "ddMMyyyyHHmmss", new System.Globalization.CultureInfo("de-DE"));
      start += 14;
      Type = (BookingType)data[start];
      start++;
      Reason = data[start];
      start++;
      ProjectNo = BitConverter.ToInt32( data , start );
      start += 4;
      // Only a byte value of 1 counts as in use.
      InUse = data[start++] == 1;
      Value = data[start++];
    }

    public override string ToString()
    {
      return string.Format( "Transaction: {0}, CardNo: {1}, Time: {2}, Type: {3}, Reason/Abs: {4}, PrjNo: {5}, InUse: {6}, Value/WO: {7}" , this.Transaction, this.CardNo, this.Time.ToString( "dd.MM.yyyy HH:mm:ss" ), this.Type.ToString(), this.Reason, this.ProjectNo, this.InUse, this.Value);
    }
  }

  public class RequestReceiveBooking : RequestMB90574<MB90574Based>
  {
    public DeviceMessage Booking { get; private set; }

    public RequestReceiveBooking (MB90574Based device, byte[] data) : base(device, data)
    {
      Log.Debug("Function: {0}", OnlineRequest.ReceiveNextBooking.ToString() );
    }

    /// <summary>
    /// Checks the function code before reading; the booking starts after the 14-byte request
    /// header.
    /// </summary>
    public override void Parse (byte[] data)
    {
      if (Function != (short) OnlineRequest.ReceiveNextBooking)
      {
        throw new InvalidOperationException("Online request: Function ID");
      }
      // Offset 14 skips Number, Function, Param_1 and Param_2.
      Booking = new DeviceMessage(data, 14);
      Log.Debug(Booking.ToString());
      Log.Trace(Hex.Dump(data,16,writeLineNo: true,hideZero: true,writeChar: true));
    }
    internal override TelegramMB90574<MB90574Based> CreateResponse ()
    {
      return new ResponseReceiveBooking(this);
    }
  }

  public class RequestSendAbsence : RequestMB90574<MB90574Based>
  {
    public RequestSendAbsence (MB90574Based device, byte[] data) : base(device, data)
    {
      Log.Debug("Function: {0}", OnlineRequest.SendAbsence.ToString());
    }

    /// <summary>
    /// Only checks the function code; the reply is built by ResponseSendAbsence.
    /// </summary>
    public override void Parse(byte[] data)
    {
      if (Function != (short)OnlineRequest.SendAbsence)
      {
        throw new InvalidOperationException("Online request: Function ID");
      }
    }
    internal override TelegramMB90574<MB90574Based> CreateResponse()
    {
      return new ResponseSendAbsence(this);
    }
  }

  public class RequestSendAccSignature : RequestMB90574<MB90574Based>
  {
    /// <summary>
    /// The list index is taken from Param_1 of the request header.
    /// </summary>
    public int Index
    {
      get { return Param_1; }
    }
    public RequestSendAccSignature (MB90574Based device, byte[] data) : base(device, data)
    {
      Log.Debug("Function: {0}", OnlineRequest.SendAccSignature.ToString());
    }
    /// <summary>
    /// Rejects requests whose function code does not match.
    /// </summary>
    public override void Parse( byte[] data )
    {
      if( Function != (short)OnlineRequest.SendAccSignature )
      {
        throw new InvalidOperationException( "Online request: Function ID" );
      }
      Log.Debug( "List Index: {0}" , Index );
    }

    internal override TelegramMB90574<MB90574Based> CreateResponse ()
    {
      return new ResponseSendAccSignature(this);
    }
  }

  public class RequestSendAccTimeList : RequestMB90574<MB90574Based>
  {
    public int Index
    {
      get { return Param_1; }
    }
    public RequestSendAccTimeList (MB90574Based device, byte[] data) : base(device, data)
    {
      Log.Debug("Function: {0}", OnlineRequest.SendAccTimeList.ToString());
    }
    /// <summary>
    /// Rejects requests whose function code does not match.
    /// </summary>
    public override void Parse( byte[] data )
    {
      if( Function != (short)OnlineRequest.SendAccTimeList )
      {
        throw new InvalidOperationException( "Online request: Function ID" );
      }
      Log.Debug( "List Index: {0}" , Index );
    }

    internal override TelegramMB90574<MB90574Based> CreateResponse ()
    {
      return new ResponseSendAccTimeList(this);
    }
  }

  public class RequestSendAccPerson : RequestMB90574<MB90574Based>
  {
    public int Index
    {
      get { return Param_1; }
    }
    public RequestSendAccPerson (MB90574Based device, byte[] data) : base(device, data)
    {
      Log.Debug("Function: {0}", OnlineRequest.SendAccPerson.ToString());
    }

    /// <summary>
    /// Rejects requests whose function code does not match.
    /// </summary>
    public override void Parse( byte[] data )
    {
      if( Function != (short)OnlineRequest.SendAccPerson )
      {
        throw new InvalidOperationException( "Online request: Function ID" );
      }
      Log.Debug( "Person index: {0}" , Index );
    }
    internal override TelegramMB90574<MB90574Based> CreateResponse ()
    {
      return new ResponseSendAccPerson(this);
    }
  }

  public class RequestSendNextCommand : RequestMB90574<MB90574Based>
  {
    public RequestSendNextCommand (MB90574Based device, byte[] data) : base(device, data)
    {
      Log.Debug("Function: {0}", OnlineRequest.SendCommand.ToString());
    }

    /// <summary>
    /// Only checks the function code; the next queued command is chosen by ResponseSendNextCommand.
    /// </summary>
    public override void Parse( byte[] data )
    {
      if( Function != (short)OnlineRequest.SendCommand )
      {
        throw new InvalidOperationException( "Online request: Function ID" );
      }
    }

    internal override TelegramMB90574<MB90574Based> CreateResponse ()
    {
      return new ResponseSendNextCommand(this);
    }
  }

  public class RequestSendPerson : RequestMB90574<MB90574Based>
  {
    public RequestSendPerson (MB90574Based device, byte[] data) : base(device, data)
    {
      Log.Debug("Function: {0}", OnlineRequest.SendPerson.ToString());
    }

    /// <summary>
    /// Only checks the function code; the record is produced by ResponseSendPerson.
    /// </summary>
    public override void Parse(byte[] data)
    {
      if (Function != (short)OnlineRequest.SendPerson)
      {
        throw new InvalidOperationException("Online request: Function ID");
      }
    }

    internal override TelegramMB90574<MB90574Based> CreateResponse()
    {
      return new ResponseSendPerson(this);
    }
  }

  public class RequestSendProject : RequestMB90574<MB90574Based>
  {
    public RequestSendProject (MB90574Based device, byte[] data) : base(device, data)
    {
      Log.Debug("Function: {0}", OnlineRequest.SendProject.ToString());
    }
    /// <summary>
    /// Only checks the function code; the record is produced by ResponseSendProject.
    /// </summary>
    public override void Parse( byte[] data )
    {
      if( Function != (short)OnlineRequest.SendProject )
      {
        throw new InvalidOperationException( "Online request: Function ID" );
      }
    }

    internal override TelegramMB90574<MB90574Based> CreateResponse()
    {
      return new ResponseSendProject(this);
    }
  }
}
