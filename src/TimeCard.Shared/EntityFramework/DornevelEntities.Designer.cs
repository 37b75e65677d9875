#pragma warning disable 1591

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblABSAPP_DETAILS
    {
        public tblABSAPP_DETAILS()
        {
            this.tblABSAPP_BOOKING = new HashSet<tblABSAPP_BOOKING>();
            this.tblABSAPP_HISTORY = new HashSet<tblABSAPP_HISTORY>();
        }
    
        public int Id { get; set; }
        public int refAbsApp { get; set; }
        public bool Finished { get; set; }
        public int eType { get; set; }
        public System.DateTime Begin { get; set; }
        public System.DateTime End { get; set; }
        public int WeekDayMask { get; set; }
        public int Duration { get; set; }
        public Nullable<int> Factor { get; set; }
        public Nullable<byte> Queue { get; set; }
        public int eTimeType { get; set; }
        public bool CalcOnHolidays { get; set; }
        public bool CalcOnLeisureTime { get; set; }
    
        public virtual tblABSAPP tblABSAPP { get; set; }
        public virtual ICollection<tblABSAPP_BOOKING> tblABSAPP_BOOKING { get; set; }
        public virtual ICollection<tblABSAPP_HISTORY> tblABSAPP_HISTORY { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblABSAPP_HISTORY
    {
        public tblABSAPP_HISTORY()
        {
            this.tblPERSONMESSAGE = new HashSet<tblPERSONMESSAGE>();
        }
    
        public int Id { get; set; }
        public int refAbsApp { get; set; }
        public int refAbsAppDetails { get; set; }
        public Nullable<int> refPerson { get; set; }
        public Nullable<bool> AsDeputy { get; set; }
        public System.DateTime ActionTime { get; set; }
        public int eActionType { get; set; }
        public string Description { get; set; }
        public Nullable<int> refDeputy { get; set; }
    
        public virtual tblABSAPP tblABSAPP { get; set; }
        public virtual tblABSAPP_DETAILS tblABSAPP_DETAILS { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }
        public virtual ICollection<tblPERSONMESSAGE> tblPERSONMESSAGE { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblABSENCE
    {
        public tblABSENCE()
        {
            this.lltblABSENCE_SUBSYSTEMS = new HashSet<lltblABSENCE_SUBSYSTEMS>();
            this.ltblCALC_EXT_ABSENCE = new HashSet<ltblCALC_EXT_ABSENCE>();
            this.ltblDAILY_ABSENCES = new HashSet<ltblDAILY_ABSENCES>();
            this.ltblWAGEEXPORT_ABSENCE = new HashSet<ltblWAGEEXPORT_ABSENCE>();
            this.tblABSAPP = new HashSet<tblABSAPP>();
            this.tblABSENCE_AUTO_RESPONDER = new HashSet<tblABSENCE_AUTO_RESPONDER>();
            this.tblABSENCE_BOOKING = new HashSet<tblABSENCE_BOOKING>();
            this.tblFREEFIELD_ABSENCE = new HashSet<tblFREEFIELD_ABSENCE>();
            this.tblILLNESS = new HashSet<tblILLNESS>();
            this.tblDEVICE = new HashSet<tblDEVICE>();
            this.tblGROUP = new HashSet<tblGROUP>();
        }
    
        public int Id { get; set; }
        public int OrderNo { get; set; }
        public string Token { get; set; }
        public int RGB { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsWorkingTime { get; set; }
        public int eType { get; set; }
        public Nullable<System.TimeSpan> BreakThreshold { get; set; }
        public Nullable<int> eReplaceTimeState { get; set; }
        public Nullable<System.TimeSpan> ReplaceTime { get; set; }
        public bool AnalysisRounding { get; set; }
        public bool AnalysisProject { get; set; }
        public bool AllowedAbsApp { get; set; }
        public bool AllowedAbsBooking { get; set; }
        public bool AllowedAbsManual { get; set; }
        public bool UsePauseRule { get; set; }
        public bool RoundingLastGo { get; set; }
        public bool OnlyCoreTime { get; set; }
        public Nullable<int> AltRGB { get; set; }
        public string AltName { get; set; }
        public bool PresenceAllowed { get; set; }
        public bool AlsoIllness { get; set; }
        public bool ReduceIllness { get; set; }
        public Nullable<System.DateTime> Created { get; set; }
        public Nullable<int> refCreator { get; set; }
        public bool NotifyAbsBooking { get; set; }
        public bool AllowedSelf { get; set; }
        public bool UserRestrictions { get; set; }
        public int WeightingType { get; set; }
        public bool isInAbsOverview { get; set; }
        public bool isInAbsOvrCol1 { get; set; }
        public bool isInAbsOvrCol2 { get; set; }
        public bool isInAbsOvrCol3 { get; set; }
    
        public virtual ICollection<lltblABSENCE_SUBSYSTEMS> lltblABSENCE_SUBSYSTEMS { get; set; }
        public virtual ICollection<ltblCALC_EXT_ABSENCE> ltblCALC_EXT_ABSENCE { get; set; }
        public virtual ICollection<ltblDAILY_ABSENCES> ltblDAILY_ABSENCES { get; set; }
        public virtual ICollection<ltblWAGEEXPORT_ABSENCE> ltblWAGEEXPORT_ABSENCE { get; set; }
        public virtual ICollection<tblABSAPP> tblABSAPP { get; set; }
        public virtual ICollection<tblABSENCE_AUTO_RESPONDER> tblABSENCE_AUTO_RESPONDER { get; set; }
        public virtual ICollection<tblABSENCE_BOOKING> tblABSENCE_BOOKING { get; set; }
        public virtual ICollection<tblFREEFIELD_ABSENCE> tblFREEFIELD_ABSENCE { get; set; }
        public virtual ICollection<tblILLNESS> tblILLNESS { get; set; }
        public virtual ICollection<tblDEVICE> tblDEVICE { get; set; }
        public virtual ICollection<tblGROUP> tblGROUP { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblABSENCE_AUTO_RESPONDER
    {
        public int Id { get; set; }
        public int refAbsence { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool UseInternal { get; set; }
        public string SubjectInternal { get; set; }
        public string BodyInternal { get; set; }
    
        public virtual tblABSENCE tblABSENCE { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblABSENCE_BOOKING
    {
        public tblABSENCE_BOOKING()
        {
            this.tblABSAPP_BOOKING = new HashSet<tblABSAPP_BOOKING>();
        }
    
        public int Id { get; set; }
        public int refBooking { get; set; }
        public int refAbsence { get; set; }
        public bool IsWorkingTime { get; set; }
        public int Duration { get; set; }
        public int eDurationState { get; set; }
        public Nullable<System.TimeSpan> StartTime { get; set; }
    
        public virtual ICollection<tblABSAPP_BOOKING> tblABSAPP_BOOKING { get; set; }
        public virtual tblABSENCE tblABSENCE { get; set; }
        public virtual tblBOOKING tblBOOKING { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblACCESS_KEY
    {
        public tblACCESS_KEY()
        {
            this.ltblACCESS_PIN = new HashSet<ltblACCESS_PIN>();
        }
    
        public int Id { get; set; }
        public int refPerson { get; set; }
        public int eType { get; set; }
        public string AccessKey { get; set; }
        public string Name { get; set; }
        public string TypeDesc { get; set; }
        public int State { get; set; }
        public System.DateTime ValidFrom { get; set; }
        public Nullable<System.DateTime> ValidTo { get; set; }
        public bool Deleted { get; set; }
    
        public virtual ICollection<ltblACCESS_PIN> ltblACCESS_PIN { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblAC_ACCESS
    {
        public tblAC_ACCESS()
        {
            this.tblAC_BOOKING = new HashSet<tblAC_BOOKING>();
            this.tblAC_PERMISSION = new HashSet<tblAC_PERMISSION>();
            this.tblAC_ACCESSGROUP = new HashSet<tblAC_ACCESSGROUP>();
        }
    
        public int Id { get; set; }
        public Nullable<int> refDevice { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public byte OpenSignalInSec { get; set; }
        public bool OfficeMode { get; set; }
    
        public virtual ICollection<tblAC_BOOKING> tblAC_BOOKING { get; set; }
        public virtual tblDEVICE tblDEVICE { get; set; }
        public virtual ICollection<tblAC_PERMISSION> tblAC_PERMISSION { get; set; }
        public virtual ICollection<tblAC_ACCESSGROUP> tblAC_ACCESSGROUP { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblAC_ACCESSGROUP
    {
        public tblAC_ACCESSGROUP()
        {
            this.ltblAC_PROFILE = new HashSet<ltblAC_PROFILE>();
            this.tblAC_ACCESS = new HashSet<tblAC_ACCESS>();
        }
    
        public int Id { get; set; }
        public string Name { get; set; }
        public byte Level { get; set; }
        public string AccessType { get; set; }
        public string Description { get; set; }
        public bool FreeForVisitors { get; set; }
        public bool Generated { get; set; }
    
        public virtual ICollection<ltblAC_PROFILE> ltblAC_PROFILE { get; set; }
        public virtual ICollection<tblAC_ACCESS> tblAC_ACCESS { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblAC_BOOKING
    {
        public int Id { get; set; }
        public System.DateTime BookingTime { get; set; }
        public int refAcAccess { get; set; }
        public byte eReason { get; set; }
        public string AccessKey { get; set; }
        public Nullable<int> refPerson { get; set; }
    
        public virtual tblAC_ACCESS tblAC_ACCESS { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblAC_PERMISSION
    {
        public tblAC_PERMISSION()
        {
            this.tblAC_ACCESS = new HashSet<tblAC_ACCESS>();
            this.tblAC_PERMISSIONGROUP = new HashSet<tblAC_PERMISSIONGROUP>();
        }
    
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public System.TimeSpan From { get; set; }
        public System.TimeSpan To { get; set; }
        public bool Allowed { get; set; }
        public System.DateTime Begin { get; set; }
        public Nullable<System.DateTime> End { get; set; }
        public int Iteration { get; set; }
        public int WeekDayMask { get; set; }
        public Nullable<int> refHolidayProfile { get; set; }
        public int eTimeIntervalType { get; set; }
    
        public virtual tblHOLIDAY_PROFILE tblHOLIDAY_PROFILE { get; set; }
        public virtual ICollection<tblAC_ACCESS> tblAC_ACCESS { get; set; }
        public virtual ICollection<tblAC_PERMISSIONGROUP> tblAC_PERMISSIONGROUP { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblAC_PERMISSIONGROUP
    {
        public tblAC_PERMISSIONGROUP()
        {
            this.ltblAC_PROFILE = new HashSet<ltblAC_PROFILE>();
            this.tblAC_PERMISSION = new HashSet<tblAC_PERMISSION>();
        }
    
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool FreeForVisitors { get; set; }
        public bool Generated { get; set; }
    
        public virtual ICollection<ltblAC_PROFILE> ltblAC_PROFILE { get; set; }
        public virtual ICollection<tblAC_PERMISSION> tblAC_PERMISSION { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblAC_PERSON
    {
        public tblAC_PERSON()
        {
            this.tblVISITOR = new HashSet<tblVISITOR>();
        }
    
        public int Id { get; set; }
        public int refPerson { get; set; }
        public int Level { get; set; }
        public System.DateTime ValidFrom { get; set; }
        public Nullable<System.DateTime> ValidTo { get; set; }
        public bool UseACLicense { get; set; }
    
        public virtual ICollection<tblVISITOR> tblVISITOR { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblAC_PROFILENAME
    {
        public tblAC_PROFILENAME()
        {
            this.ltblAC_PROFILE = new HashSet<ltblAC_PROFILE>();
        }
    
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    
        public virtual ICollection<ltblAC_PROFILE> ltblAC_PROFILE { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblADDRESS
    {
        public int Id { get; set; }
        public int refPerson { get; set; }
        public int refPostCode { get; set; }
        public string Street { get; set; }
        public string StreetAdd { get; set; }
        public string StreetNo { get; set; }
    
        public virtual tblPERSON tblPERSON { get; set; }
        public virtual tblPOSTCODE tblPOSTCODE { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblAPPLICATIONMESSAGE
    {
        /// <summary>The values of eType (as MessageType).</summary>
        public enum MessageEType { Error = MessageType.Error }
        /// <summary>The values of eState (as MessageState).</summary>
        public enum MessageEState { NotRead = MessageState.Created }

        public int Id { get; set; }
        public System.DateTime Date { get; set; }
        public string Text { get; set; }
        public string Subject { get; set; }
        public int eType { get; set; }
        public int eState { get; set; }
        public Nullable<System.DateTime> StateDate { get; set; }
        public Nullable<int> refStatePerson { get; set; }
    
        public virtual tblPERSON tblPERSON { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblAPPLICATION_MESSAGE_NOTIFICATION_LIST
    {
        public int Id { get; set; }
        public int refPerson { get; set; }
        public int appMsgModuleType { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblAUTO_RESPONDER
    {
        public int Id { get; set; }
        public int refPerson { get; set; }
        public bool UseOffset { get; set; }
        public string Offset { get; set; }
        public bool UseTemplate { get; set; }
        public string SubjectExternal { get; set; }
        public string BodyExternal { get; set; }
        public bool UseInternal { get; set; }
        public string SubjectInternal { get; set; }
        public string BodyInternal { get; set; }
    
        public virtual tblPERSON tblPERSON { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblBILLING
    {
        public int Id { get; set; }
        public int eAction { get; set; }
        public System.DateTime ActionTime { get; set; }
        public string User { get; set; }
        public string Person { get; set; }
        public int PersonTotalCount { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblBOOKING
    {
        /// <summary>The values of eType that the core's checks look for (further to BookingType).</summary>
        public enum eTypes { PostingCorrection = 45 }

        public tblBOOKING()
        {
            this.tblABSENCE_BOOKING = new HashSet<tblABSENCE_BOOKING>();
            this.tblBOOKING_EVAL = new HashSet<tblBOOKING_EVAL>();
            this.tblSYSTEM_EVALUATING = new HashSet<tblSYSTEM_EVALUATING>();
            this.tblBOOKING_EXT = new HashSet<tblBOOKING_EXT>();
            this.tblBOOKING_HISTORY = new HashSet<tblBOOKING_HISTORY>();
            this.tblSYSTEM_BOOKING = new HashSet<tblSYSTEM_BOOKING>();
            this.tblILLNESS_BOOKING = new HashSet<tblILLNESS_BOOKING>();
            this.tblPROJECT_BOOKING = new HashSet<tblPROJECT_BOOKING>();
            this.ltblDAILY_PROJECTS = new HashSet<ltblDAILY_PROJECTS>();
        }
    
        public int Id { get; set; }
        public int eSubSystem { get; set; }
        public int refPerson { get; set; }
        public System.DateTime BookingTime { get; set; }
        public int eType { get; set; }
    
        public virtual ICollection<tblABSENCE_BOOKING> tblABSENCE_BOOKING { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }
        public virtual ICollection<tblBOOKING_EVAL> tblBOOKING_EVAL { get; set; }
        public virtual ICollection<tblSYSTEM_EVALUATING> tblSYSTEM_EVALUATING { get; set; }
        public virtual ICollection<tblBOOKING_EXT> tblBOOKING_EXT { get; set; }
        public virtual ICollection<tblBOOKING_HISTORY> tblBOOKING_HISTORY { get; set; }
        public virtual ICollection<tblSYSTEM_BOOKING> tblSYSTEM_BOOKING { get; set; }
        public virtual ICollection<tblILLNESS_BOOKING> tblILLNESS_BOOKING { get; set; }
        public virtual ICollection<tblPROJECT_BOOKING> tblPROJECT_BOOKING { get; set; }
        public virtual ICollection<ltblDAILY_PROJECTS> ltblDAILY_PROJECTS { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblBOOKING_EVAL
    {
        public int Id { get; set; }
        public int refBooking { get; set; }
        public Nullable<System.TimeSpan> From { get; set; }
        public Nullable<System.TimeSpan> To { get; set; }
    
        public virtual tblBOOKING tblBOOKING { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblBOOKING_EXT
    {
        public int Id { get; set; }
        public int refBooking { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public Nullable<double> LocationX { get; set; }
        public Nullable<double> LocationY { get; set; }
        public string TerminalName { get; set; }
        public Nullable<int> refExecutingPerson { get; set; }
        public Nullable<double> Accuracy { get; set; }
    
        public virtual tblBOOKING tblBOOKING { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblBOOKING_HISTORY
    {
        public int Id { get; set; }
        public int refBooking { get; set; }
        public System.DateTime Created { get; set; }
        public bool Changed { get; set; }
        public int eSubSystem { get; set; }
        public string User { get; set; }
    
        public virtual tblBOOKING tblBOOKING { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblBREAKTIME
    {
        public tblBREAKTIME()
        {
            this.tblWORKING_DAY = new HashSet<tblWORKING_DAY>();
        }
    
        public int Id { get; set; }
        public bool CreateAtBegin { get; set; }
        public bool WithBreathingTime { get; set; }
        public System.TimeSpan Duration { get; set; }
        public int eType { get; set; }
        public System.TimeSpan FirstValue { get; set; }
        public Nullable<System.TimeSpan> SecondValue { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Active { get; set; }
        public bool CompletePresent { get; set; }
    
        public virtual ICollection<tblWORKING_DAY> tblWORKING_DAY { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblCALCULATION
    {
        public tblCALCULATION()
        {
            this.ltblCALC_EXT_ABSENCE = new HashSet<ltblCALC_EXT_ABSENCE>();
            this.ltblCALC_EXT_CALCULATION = new HashSet<ltblCALC_EXT_CALCULATION>();
            ltblCALC_EXT_CALCULATION1 = new HashSet<ltblCALC_EXT_CALCULATION>();
            this.ltblCALC_EXT_PROJECT = new HashSet<ltblCALC_EXT_PROJECT>();
            this.ltblSCHEDULE_CALCULATION = new HashSet<ltblSCHEDULE_CALCULATION>();
            this.ltblWAGEEXPORT_CALCULATION = new HashSet<ltblWAGEEXPORT_CALCULATION>();
            this.tblCALC_ACCOUNT = new HashSet<tblCALC_ACCOUNT>();
            this.tblCALC_PERIOD_BALANCE = new HashSet<tblCALC_PERIOD_BALANCE>();
            this.tblCALCULATION_OUT = new HashSet<tblCALCULATION_OUT>();
            tblCALCULATION_OUT1 = new HashSet<tblCALCULATION_OUT>();
            this.tblFREEFIELD_CALCULATION = new HashSet<tblFREEFIELD_CALCULATION>();
            this.tblCLASS = new HashSet<tblCLASS>();
            this.tblSURCHARGE = new HashSet<tblSURCHARGE>();
        }
    
        public int Id { get; set; }
        public int eType { get; set; }
        public int eTargetType { get; set; }
        public string Name { get; set; }
        public System.DateTime LastChange { get; set; }
        public int ePeriodType { get; set; }
        public Nullable<int> LimitMin { get; set; }
        public Nullable<int> LimitMax { get; set; }
        public Nullable<int> Threshold { get; set; }
        public bool SubtractIfLess { get; set; }
        public bool SubtractIfMore { get; set; }
        public bool SystemAccount { get; set; }
        public int OrderNo { get; set; }
        public bool Active { get; set; }
        public bool Deleted { get; set; }
        public bool UseScript { get; set; }
        public string Script { get; set; }
        public bool SubtractIfEqual { get; set; }
        public bool DynamicLimitMax { get; set; }
        public bool DefaultMonthOverview { get; set; }
        public bool Hidden { get; set; }
    
        public virtual ICollection<ltblCALC_EXT_ABSENCE> ltblCALC_EXT_ABSENCE { get; set; }
        public virtual ICollection<ltblCALC_EXT_CALCULATION> ltblCALC_EXT_CALCULATION { get; set; }
        public virtual ICollection<ltblCALC_EXT_CALCULATION> ltblCALC_EXT_CALCULATION1 { get; set; }
        public virtual ICollection<ltblCALC_EXT_PROJECT> ltblCALC_EXT_PROJECT { get; set; }
        public virtual ICollection<ltblSCHEDULE_CALCULATION> ltblSCHEDULE_CALCULATION { get; set; }
        public virtual ICollection<ltblWAGEEXPORT_CALCULATION> ltblWAGEEXPORT_CALCULATION { get; set; }
        public virtual ICollection<tblCALC_ACCOUNT> tblCALC_ACCOUNT { get; set; }
        public virtual ICollection<tblCALC_PERIOD_BALANCE> tblCALC_PERIOD_BALANCE { get; set; }
        public virtual ICollection<tblCALCULATION_OUT> tblCALCULATION_OUT { get; set; }
        public virtual ICollection<tblCALCULATION_OUT> tblCALCULATION_OUT1 { get; set; }
        public virtual ICollection<tblFREEFIELD_CALCULATION> tblFREEFIELD_CALCULATION { get; set; }
        public virtual ICollection<tblCLASS> tblCLASS { get; set; }
        public virtual ICollection<tblSURCHARGE> tblSURCHARGE { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblCALCULATION_OUT
    {
        public int Id { get; set; }
        public int refCalculation { get; set; }
        public int refOutputCalculation { get; set; }
        public int ePeriodValueType { get; set; }
        public byte BalanceDateAdd { get; set; }
        public bool BalanceAddToTotal { get; set; }
        public bool NegativValue { get; set; }
    
        public virtual tblCALCULATION tblCALCULATION { get; set; }
        public virtual tblCALCULATION tblCALCULATION1 { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblCALC_ACCOUNT
    {
        public tblCALC_ACCOUNT()
        {
            this.tblCALC_ACC_BALANCE = new HashSet<tblCALC_ACC_BALANCE>();
            this.tblCALC_ACC_PERIOD = new HashSet<tblCALC_ACC_PERIOD>();
        }
    
        public int Id { get; set; }
        public int refCalculation { get; set; }
        public int refPerson { get; set; }
        public System.DateTime CalculateDate { get; set; }
    
        public virtual ICollection<tblCALC_ACC_BALANCE> tblCALC_ACC_BALANCE { get; set; }
        public virtual ICollection<tblCALC_ACC_PERIOD> tblCALC_ACC_PERIOD { get; set; }
        public virtual tblCALCULATION tblCALCULATION { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.ComponentModel;
    using System.Data.Entity.Infrastructure;
    
    public class tblCALC_ACC_BALANCE
    {
        public int Id { get; set; }
        public int refCalcAccount { get; set; }
        public System.DateTime BalanceDate { get; set; }
        public float Value { get; set; }
        public string Reason { get; set; }
        public bool AddToTotal { get; set; }
        public bool ManualChange { get; set; }
        public Nullable<System.DateTime> Created { get; set; }
        public Nullable<int> refCreator { get; set; }
    
        public virtual tblCALC_ACCOUNT tblCALC_ACCOUNT { get; set; }
    }
}
