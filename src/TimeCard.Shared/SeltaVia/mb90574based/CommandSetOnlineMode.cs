/*
 * Holds four application commands: an online-mode switch sent as 0x02, 0x2D and a 0 or 1 flag, two
 * single-byte commands sending 1 and 2, and a relay test.
 */
using System;

namespace SeltaVia.mb90574based
{
  public class CommandSetOnlineMode : CommandMB90574<MB90574Based>
  {
    public CommandSetOnlineMode( MB90574Based device , bool isOnline ) : base( device , TargetApp.ID_APPLIC )
    {
      byte isOnl = 0;
      if( isOnline == true )
      {
        isOnl = 1;
      }
      bytes.Add( (byte)0X02 );
      bytes.Add( (byte)0X2D );
      bytes.Add( isOnl );
    }
  }

  public class OnlineCmdResetHostIsOnline : CommandMB90574<MB90574Based>
  {
    public OnlineCmdResetHostIsOnline( MB90574Based device ) : base( device , TargetApp.ID_APPLIC )
    {
      bytes.Add( (byte)1 );
    }
  }

  public class OnlineCmdLoadAccData : CommandMB90574<MB90574Based>
  {
    public OnlineCmdLoadAccData( MB90574Based device ) : base( device , TargetApp.ID_APPLIC )
    {
      bytes.Add( (byte)0x2 );
    }
  }

  public class OnlineCmdRelaisTest : CommandMB90574<MB90574Based>
  {
    public OnlineCmdRelaisTest( MB90574Based device , int relaisNo , int timeInSec ) : base( device , TargetApp.ID_APPLIC )
    {
      // Relay 1 gives 0x12 and any other number 0x22, the values CommandActivateRelais computes as
      // 1*16+2 and 2*16+2.
      byte relNo = (byte)( relaisNo == 1 ? 0x12 : 0x22 );
      bytes.Add( (byte)0x3 );
      bytes.Add( (byte)0x00 );
      bytes.Add( (byte)0x00 );
      bytes.Add( (byte)0x00 );
      bytes.Add( (byte)relNo );
      bytes.Add( (byte)0x00 );
      bytes.Add( (byte)0x00 );
      bytes.Add( (byte)0x00 );
      // Unlike CommandActivateRelais, the duration is an int and adds four bytes in the machine's
      // byte order.
      bytes.AddRange( BitConverter.GetBytes( timeInSec ) );
    }
  }
}
