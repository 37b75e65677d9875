/*
 * Holds one wide flat row: a leading set of columns followed by several prefixed blocks, each
 * block repeating the same field set under a different prefix. Only sId, eType, GlobalValidation
 * and ValidationQueueNo are non-nullable; every other column can be null, so any block can be
 * entirely empty for a given row. The class has no logic, so callers must test each prefixed block
 * for null before using it.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewCurrentSUPERVISORWithSubordinated
        {
            /// <summary>
            /// sId, eType, GlobalValidation and ValidationQueueNo always have a value; they default
            /// to 0 or false when unset.
            /// </summary>
            public int sId { get; set; }
            public Nullable<int> refTrecProfile { get; set; }
            public int eType { get; set; }
            public Nullable<int> srefGroup { get; set; }
            public Nullable<int> srefPerson { get; set; }
            public bool GlobalValidation { get; set; }
            /// <summary>
            /// ValidationQueueNo is a short, so it holds -32768 to 32767; sorting rows on it
            /// compares these signed values.
            /// </summary>
            public short ValidationQueueNo { get; set; }
            public Nullable<int> refApplGroup { get; set; }
            /// <summary>
            /// The ltblP_A columns form a three-column block of nullable ints: an id, a person
            /// reference and a group reference.
            /// </summary>
            public Nullable<int> ltblP_AId { get; set; }
            public Nullable<int> ltblP_ArefPerson { get; set; }
            public Nullable<int> ltblP_A_refGroup { get; set; }
            /// <summary>
            /// The pg block holds Id, refPerson, refGroup, Leader, IsDefault, ValidFrom and
            /// ValidTo; the pg1, pg2 and pg5 blocks repeat exactly this field set under their own
            /// prefixes.
            /// </summary>
            public Nullable<int> pgId { get; set; }
            public Nullable<int> pgrefPerson { get; set; }
            public Nullable<int> pgrefGroup { get; set; }
            public Nullable<bool> pgLeader { get; set; }
            public Nullable<bool> pgIsDefault { get; set; }
            /// <summary>
            /// Both ends of this validity window are nullable and unchecked, so a test for whether
            /// the block applies on a date must treat a null bound separately.
            /// </summary>
            public Nullable<System.DateTime> pgValidFrom { get; set; }
            public Nullable<System.DateTime> pgValidTo { get; set; }
            /// <summary>
            /// The g block repeats the column set of viewDEPARTMENT (Id, Name, Description, Format,
            /// Department, Level, Deleted, Generated, Active) in nullable form; g2 and g5 repeat it
            /// again.
            /// </summary>
            public Nullable<int> gId { get; set; }
            public string gName { get; set; }
            public string gDescription { get; set; }
            public string gFormat { get; set; }
            public Nullable<bool> gDepartment { get; set; }
            /// <summary>
            /// gLevel is a nullable byte, so a present value lies between 0 and 255.
            /// </summary>
            public Nullable<byte> gLevel { get; set; }
            public Nullable<bool> gDeleted { get; set; }
            public Nullable<bool> gGenerated { get; set; }
            public Nullable<bool> gActive { get; set; }
            /// <summary>
            /// Same field set as the pg block, under the pg1 prefix.
            /// </summary>
            public Nullable<int> pg1Id { get; set; }
            public Nullable<int> pg1refPerson { get; set; }
            public Nullable<int> pg1refGroup { get; set; }
            public Nullable<bool> pg1Leader { get; set; }
            public Nullable<bool> pg1IsDefault { get; set; }
            public Nullable<System.DateTime> pg1ValidFrom { get; set; }
            public Nullable<System.DateTime> pg1ValidTo { get; set; }
            /// <summary>
            /// Same field set as the pg block, under the pg2 prefix.
            /// </summary>
            public Nullable<int> pg2Id { get; set; }
            public Nullable<int> pg2refPerson { get; set; }
            public Nullable<int> pg2refGroup { get; set; }
            public Nullable<bool> pg2Leader { get; set; }
            public Nullable<bool> pg2IsDefault { get; set; }
            public Nullable<System.DateTime> pg2ValidFrom { get; set; }
            public Nullable<System.DateTime> pg2ValidTo { get; set; }
            /// <summary>
            /// Same nullable department-style columns as the g block, under the g2 prefix.
            /// </summary>
            public Nullable<int> g2Id { get; set; }
            public string g2Name { get; set; }
            public string g2Description { get; set; }
            public string g2Format { get; set; }
            public Nullable<bool> g2Department { get; set; }
            public Nullable<byte> g2Level { get; set; }
            public Nullable<bool> g2Deleted { get; set; }
            public Nullable<bool> g2Generated { get; set; }
            public Nullable<bool> g2Active { get; set; }
            /// <summary>
            /// The tr block holds an id, group and person references and a validity window, all
            /// nullable.
            /// </summary>
            public Nullable<int> trId { get; set; }
            public Nullable<int> trrefGroup { get; set; }
            public Nullable<int> trrefPerson { get; set; }
            public Nullable<System.DateTime> trValidFrom { get; set; }
            public Nullable<System.DateTime> trValidTo { get; set; }
            /// <summary>
            /// Same nullable department-style columns as the g block, under the g5 prefix.
            /// </summary>
            public Nullable<int> g5Id { get; set; }
            public string g5Name { get; set; }
            public string g5Description { get; set; }
            public string g5Format { get; set; }
            public Nullable<bool> g5Department { get; set; }
            public Nullable<byte> g5Level { get; set; }
            public Nullable<bool> g5Deleted { get; set; }
            public Nullable<bool> g5Generated { get; set; }
            public Nullable<bool> g5Active { get; set; }
            /// <summary>
            /// Same field set as the pg block, under the pg5 prefix.
            /// </summary>
            public Nullable<int> pg5Id { get; set; }
            public Nullable<int> pg5refPerson { get; set; }
            public Nullable<int> pg5refGroup { get; set; }
            public Nullable<bool> pg5Leader { get; set; }
            public Nullable<bool> pg5IsDefault { get; set; }
            public Nullable<System.DateTime> pg5ValidFrom { get; set; }
            public Nullable<System.DateTime> pg5ValidTo { get; set; }
        }
    
}
