/*
 * Declares five plain data classes made only of public auto-properties, with no constructors,
 * methods or checks, so code elsewhere both fills and reads every instance. Three of them share
 * one shape: a few identifying and summary members, then four string slots for each of days 1 to
 * 31, which is 124 day properties per class. They differ in whether Id may be null and in whether
 * the second and third sums are int or double. The fourth holds one flat row of nullable flags,
 * reference numbers, measures and a TimeSpan, and the fifth holds a wide row of person, profile,
 * flag and address-list fields. Nothing here links the classes, so copying values between them
 * depends on the C# conversions noted at each property.
 */
using NLog;
using System;
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
    /// <summary>
    /// Holds one row per person: identity and department members, three nullable sums, then the day
    /// groups. Every member is either Nullable or a string, so an instance made with new has all
    /// 138 properties null, and none of them can be read as holding a value without a check.
    /// </summary>
    public class getAbsOvrPersonAll_Result
    {
        /// <summary>
        /// Id and DepId are int?, so Id == 5 is simply false when Id is null rather than throwing.
        /// Id.Value throws InvalidOperationException on null, while GetValueOrDefault() returns 0,
        /// which makes a missing id look like a real id of 0.
        /// </summary>
        public Nullable<int> Id { get; set; }
        public Nullable<int> DepId { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        /// <summary>
        /// PersonalNo is int? here but a string in getAllImportDataIntern_Result, so moving it
        /// between the two needs parsing or formatting. For example, a text value "0042" parsed
        /// with int.TryParse becomes 42 and is written back by ToString() as "42", so the leading
        /// zeros are lost.
        /// </summary>
        public Nullable<int> PersonalNo { get; set; }
        public Nullable<int> EmployeeId { get; set; }
        /// <summary>
        /// RecordingBegin and DateOfTermination are DateTime?. A lifted comparison such as
        /// RecordingBegin &lt;= day returns false when RecordingBegin is null, so a filter written
        /// that way drops rows that have no value without raising any error.
        /// </summary>
        public Nullable<System.DateTime> RecordingBegin { get; set; }
        public Nullable<System.DateTime> DateOfTermination { get; set; }
        public string Department { get; set; }
        /// <summary>
        /// DepStart and DepEnd are independent DateTime? values. Nothing here orders them, so a
        /// DepEnd earlier than DepStart, or either one null, is stored exactly as set.
        /// </summary>
        public Nullable<System.DateTime> DepStart { get; set; }
        public Nullable<System.DateTime> DepEnd { get; set; }
        /// <summary>
        /// The three sums are int? and use lifted arithmetic: if any operand is null, the result is
        /// null. With absSumCol1 = 4 and absSumCol2 = null, absSumCol1 + absSumCol2 is null, not 4,
        /// so a total needs GetValueOrDefault() on each operand.
        /// </summary>
        public Nullable<int> absSumCol1 { get; set; }
        public Nullable<int> absSumCol2 { get; set; }
        public Nullable<int> absSumCol3 { get; set; }
        /// <summary>
        /// From here on, properties come in fixed groups of four per day number (DayInfos,
        /// DayColors, CircleData, CircleInfo) for days 1 to 31. There is no array or indexer, so
        /// code that visits every day must name each property or build the name from the number,
        /// such as "Day" + 7 + "CircleData". Type.GetProperty returns null if the built name is
        /// misspelt.
        /// </summary>
        public string Day1DayInfos { get; set; }
        public string Day1DayColors { get; set; }
        public string Day1CircleData { get; set; }
        public string Day1CircleInfo { get; set; }
        public string Day2DayInfos { get; set; }
        public string Day2DayColors { get; set; }
        public string Day2CircleData { get; set; }
        public string Day2CircleInfo { get; set; }
        public string Day3DayInfos { get; set; }
        public string Day3DayColors { get; set; }
        public string Day3CircleData { get; set; }
        public string Day3CircleInfo { get; set; }
        public string Day4DayInfos { get; set; }
        public string Day4DayColors { get; set; }
        public string Day4CircleData { get; set; }
        public string Day4CircleInfo { get; set; }
        public string Day5DayInfos { get; set; }
        public string Day5DayColors { get; set; }
        public string Day5CircleData { get; set; }
        public string Day5CircleInfo { get; set; }
        public string Day6DayInfos { get; set; }
        public string Day6DayColors { get; set; }
        public string Day6CircleData { get; set; }
        public string Day6CircleInfo { get; set; }
        public string Day7DayInfos { get; set; }
        public string Day7DayColors { get; set; }
        public string Day7CircleData { get; set; }
        public string Day7CircleInfo { get; set; }
        public string Day8DayInfos { get; set; }
        public string Day8DayColors { get; set; }
        public string Day8CircleData { get; set; }
        public string Day8CircleInfo { get; set; }
        public string Day9DayInfos { get; set; }
        public string Day9DayColors { get; set; }
        public string Day9CircleData { get; set; }
        public string Day9CircleInfo { get; set; }
        public string Day10DayInfos { get; set; }
        public string Day10DayColors { get; set; }
        public string Day10CircleData { get; set; }
        public string Day10CircleInfo { get; set; }
        public string Day11DayInfos { get; set; }
        public string Day11DayColors { get; set; }
        public string Day11CircleData { get; set; }
        public string Day11CircleInfo { get; set; }
        public string Day12DayInfos { get; set; }
        public string Day12DayColors { get; set; }
        public string Day12CircleData { get; set; }
        public string Day12CircleInfo { get; set; }
        public string Day13DayInfos { get; set; }
        public string Day13DayColors { get; set; }
        public string Day13CircleData { get; set; }
        public string Day13CircleInfo { get; set; }
        public string Day14DayInfos { get; set; }
        public string Day14DayColors { get; set; }
        public string Day14CircleData { get; set; }
        public string Day14CircleInfo { get; set; }
        public string Day15DayInfos { get; set; }
        public string Day15DayColors { get; set; }
        public string Day15CircleData { get; set; }
        public string Day15CircleInfo { get; set; }
        public string Day16DayInfos { get; set; }
        public string Day16DayColors { get; set; }
        public string Day16CircleData { get; set; }
        public string Day16CircleInfo { get; set; }
        public string Day17DayInfos { get; set; }
        public string Day17DayColors { get; set; }
        public string Day17CircleData { get; set; }
        public string Day17CircleInfo { get; set; }
        public string Day18DayInfos { get; set; }
        public string Day18DayColors { get; set; }
        public string Day18CircleData { get; set; }
        public string Day18CircleInfo { get; set; }
        public string Day19DayInfos { get; set; }
        public string Day19DayColors { get; set; }
        public string Day19CircleData { get; set; }
        public string Day19CircleInfo { get; set; }
        public string Day20DayInfos { get; set; }
        public string Day20DayColors { get; set; }
        public string Day20CircleData { get; set; }
        public string Day20CircleInfo { get; set; }
        public string Day21DayInfos { get; set; }
        public string Day21DayColors { get; set; }
        public string Day21CircleData { get; set; }
        public string Day21CircleInfo { get; set; }
        public string Day22DayInfos { get; set; }
        public string Day22DayColors { get; set; }
        public string Day22CircleData { get; set; }
        public string Day22CircleInfo { get; set; }
        public string Day23DayInfos { get; set; }
        public string Day23DayColors { get; set; }
        public string Day23CircleData { get; set; }
        public string Day23CircleInfo { get; set; }
        public string Day24DayInfos { get; set; }
        public string Day24DayColors { get; set; }
        public string Day24CircleData { get; set; }
        public string Day24CircleInfo { get; set; }
        public string Day25DayInfos { get; set; }
        public string Day25DayColors { get; set; }
        public string Day25CircleData { get; set; }
        public string Day25CircleInfo { get; set; }
        public string Day26DayInfos { get; set; }
        public string Day26DayColors { get; set; }
        public string Day26CircleData { get; set; }
        public string Day26CircleInfo { get; set; }
        public string Day27DayInfos { get; set; }
        public string Day27DayColors { get; set; }
        public string Day27CircleData { get; set; }
        public string Day27CircleInfo { get; set; }
        public string Day28DayInfos { get; set; }
        public string Day28DayColors { get; set; }
        public string Day28CircleData { get; set; }
        public string Day28CircleInfo { get; set; }
        public string Day29DayInfos { get; set; }
        public string Day29DayColors { get; set; }
        public string Day29CircleData { get; set; }
        public string Day29CircleInfo { get; set; }
        public string Day30DayInfos { get; set; }
        public string Day30DayColors { get; set; }
        public string Day30CircleData { get; set; }
        public string Day30CircleInfo { get; set; }
        /// <summary>
        /// Day31 closes the groups. Nothing in the class relates day numbers to a calendar, so
        /// slots 29 to 31 exist on every instance and keep whatever value was last assigned.
        /// </summary>
        public string Day31DayInfos { get; set; }
        public string Day31DayColors { get; set; }
        public string Day31CircleData { get; set; }
        public string Day31CircleInfo { get; set; }
    }

    /// <summary>
    /// Uses the same 124-slot day layout as getAbsOvrPersonAll_Result. In place of the person and
    /// department members, it has only an Id and a monthId ahead of the sums.
    /// </summary>
    public class getAbsOvrYearDataIntern_Result
    {
        /// <summary>
        /// Id is a plain int, so it can never be null. On an instance where Id was never assigned
        /// it reads 0, which cannot be told apart from a row whose Id really is 0.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// monthId is int? and nothing here limits its range. Code that maps it to a calendar month
        /// must handle null and out-of-range numbers itself.
        /// </summary>
        public Nullable<int> monthId { get; set; }
        /// <summary>
        /// All three sums are int? here, while getAbsOvrYearData_Result uses double? for the second
        /// and third. Copying into that class is an implicit conversion: 3 becomes 3.0 and null
        /// stays null. Copying back needs an explicit cast.
        /// </summary>
        public Nullable<int> absSumCol1 { get; set; }
        public Nullable<int> absSumCol2 { get; set; }
        public Nullable<int> absSumCol3 { get; set; }
        /// <summary>
        /// The day strings match the other two classes name for name, so a copy by property name
        /// pairs every slot. Only Id and the sums differ in type between the three classes.
        /// </summary>
        public string Day1DayInfos { get; set; }
        public string Day1DayColors { get; set; }
        public string Day1CircleData { get; set; }
        public string Day1CircleInfo { get; set; }
        public string Day2DayInfos { get; set; }
        public string Day2DayColors { get; set; }
        public string Day2CircleData { get; set; }
        public string Day2CircleInfo { get; set; }
        public string Day3DayInfos { get; set; }
        public string Day3DayColors { get; set; }
        public string Day3CircleData { get; set; }
        public string Day3CircleInfo { get; set; }
        public string Day4DayInfos { get; set; }
        public string Day4DayColors { get; set; }
        public string Day4CircleData { get; set; }
        public string Day4CircleInfo { get; set; }
        public string Day5DayInfos { get; set; }
        public string Day5DayColors { get; set; }
        public string Day5CircleData { get; set; }
        public string Day5CircleInfo { get; set; }
        public string Day6DayInfos { get; set; }
        public string Day6DayColors { get; set; }
        public string Day6CircleData { get; set; }
        public string Day6CircleInfo { get; set; }
        public string Day7DayInfos { get; set; }
        public string Day7DayColors { get; set; }
        public string Day7CircleData { get; set; }
        public string Day7CircleInfo { get; set; }
        public string Day8DayInfos { get; set; }
        public string Day8DayColors { get; set; }
        public string Day8CircleData { get; set; }
        public string Day8CircleInfo { get; set; }
        public string Day9DayInfos { get; set; }
        public string Day9DayColors { get; set; }
        public string Day9CircleData { get; set; }
        public string Day9CircleInfo { get; set; }
        public string Day10DayInfos { get; set; }
        public string Day10DayColors { get; set; }
        public string Day10CircleData { get; set; }
        public string Day10CircleInfo { get; set; }
        public string Day11DayInfos { get; set; }
        public string Day11DayColors { get; set; }
        public string Day11CircleData { get; set; }
        public string Day11CircleInfo { get; set; }
        public string Day12DayInfos { get; set; }
        public string Day12DayColors { get; set; }
        public string Day12CircleData { get; set; }
        public string Day12CircleInfo { get; set; }
        public string Day13DayInfos { get; set; }
        public string Day13DayColors { get; set; }
        public string Day13CircleData { get; set; }
        public string Day13CircleInfo { get; set; }
        public string Day14DayInfos { get; set; }
        public string Day14DayColors { get; set; }
        public string Day14CircleData { get; set; }
        public string Day14CircleInfo { get; set; }
        public string Day15DayInfos { get; set; }
        public string Day15DayColors { get; set; }
        public string Day15CircleData { get; set; }
        public string Day15CircleInfo { get; set; }
        public string Day16DayInfos { get; set; }
        public string Day16DayColors { get; set; }
        public string Day16CircleData { get; set; }
        public string Day16CircleInfo { get; set; }
        public string Day17DayInfos { get; set; }
        public string Day17DayColors { get; set; }
        public string Day17CircleData { get; set; }
        public string Day17CircleInfo { get; set; }
        public string Day18DayInfos { get; set; }
        public string Day18DayColors { get; set; }
        public string Day18CircleData { get; set; }
        public string Day18CircleInfo { get; set; }
        public string Day19DayInfos { get; set; }
        public string Day19DayColors { get; set; }
        public string Day19CircleData { get; set; }
        public string Day19CircleInfo { get; set; }
        public string Day20DayInfos { get; set; }
        public string Day20DayColors { get; set; }
        public string Day20CircleData { get; set; }
        public string Day20CircleInfo { get; set; }
        public string Day21DayInfos { get; set; }
        public string Day21DayColors { get; set; }
        public string Day21CircleData { get; set; }
        public string Day21CircleInfo { get; set; }
        public string Day22DayInfos { get; set; }
        public string Day22DayColors { get; set; }
        public string Day22CircleData { get; set; }
        public string Day22CircleInfo { get; set; }
        public string Day23DayInfos { get; set; }
        public string Day23DayColors { get; set; }
        public string Day23CircleData { get; set; }
        public string Day23CircleInfo { get; set; }
        public string Day24DayInfos { get; set; }
        public string Day24DayColors { get; set; }
        public string Day24CircleData { get; set; }
        public string Day24CircleInfo { get; set; }
        public string Day25DayInfos { get; set; }
        public string Day25DayColors { get; set; }
        public string Day25CircleData { get; set; }
        public string Day25CircleInfo { get; set; }
        public string Day26DayInfos { get; set; }
        public string Day26DayColors { get; set; }
        public string Day26CircleData { get; set; }
        public string Day26CircleInfo { get; set; }
        public string Day27DayInfos { get; set; }
        public string Day27DayColors { get; set; }
        public string Day27CircleData { get; set; }
        public string Day27CircleInfo { get; set; }
        public string Day28DayInfos { get; set; }
        public string Day28DayColors { get; set; }
        public string Day28CircleData { get; set; }
        public string Day28CircleInfo { get; set; }
        public string Day29DayInfos { get; set; }
        public string Day29DayColors { get; set; }
        public string Day29CircleData { get; set; }
        public string Day29CircleInfo { get; set; }
        public string Day30DayInfos { get; set; }
        public string Day30DayColors { get; set; }
        public string Day30CircleData { get; set; }
        public string Day30CircleInfo { get; set; }
        public string Day31DayInfos { get; set; }
        public string Day31DayColors { get; set; }
        public string Day31CircleData { get; set; }
        public string Day31CircleInfo { get; set; }
    }

    /// <summary>
    /// Shares the day layout. Unlike getAbsOvrYearDataIntern_Result, its Id is nullable, so it can
    /// hold a row that has no id at all.
    /// </summary>
    public class getAbsOvrYearData_Result
    {
        /// <summary>
        /// A nullable Id combined with a nullable monthId means two instances can both have null
        /// keys. Any lookup or grouping by these members must decide how to treat null, since LINQ
        /// grouping places all null keys in one group.
        /// </summary>
        public Nullable<int> Id { get; set; }
        public Nullable<int> monthId { get; set; }
        public Nullable<int> absSumCol1 { get; set; }
        /// <summary>
        /// absSumCol2 and absSumCol3 are double?, while absSumCol1 stays int?. An explicit cast
        /// back to int? truncates toward zero: (int?)2.75 gives 2 and (int?)-2.75 gives -2. A
        /// double outside the int range gives an unspecified value in an unchecked context and
        /// throws OverflowException in a checked one.
        /// </summary>
        public Nullable<double> absSumCol2 { get; set; }
        public Nullable<double> absSumCol3 { get; set; }
        /// <summary>
        /// Because absSumCol2 is double? here, adding it to absSumCol1 yields a double?. For
        /// example, 4 + 1.5 gives 5.5, and the result is still null if either operand is null.
        /// </summary>
        public string Day1DayInfos { get; set; }
        public string Day1DayColors { get; set; }
        public string Day1CircleData { get; set; }
        public string Day1CircleInfo { get; set; }
        public string Day2DayInfos { get; set; }
        public string Day2DayColors { get; set; }
        public string Day2CircleData { get; set; }
        public string Day2CircleInfo { get; set; }
        public string Day3DayInfos { get; set; }
        public string Day3DayColors { get; set; }
        public string Day3CircleData { get; set; }
        public string Day3CircleInfo { get; set; }
        public string Day4DayInfos { get; set; }
        public string Day4DayColors { get; set; }
        public string Day4CircleData { get; set; }
        public string Day4CircleInfo { get; set; }
        public string Day5DayInfos { get; set; }
        public string Day5DayColors { get; set; }
        public string Day5CircleData { get; set; }
        public string Day5CircleInfo { get; set; }
        public string Day6DayInfos { get; set; }
        public string Day6DayColors { get; set; }
        public string Day6CircleData { get; set; }
        public string Day6CircleInfo { get; set; }
        public string Day7DayInfos { get; set; }
        public string Day7DayColors { get; set; }
        public string Day7CircleData { get; set; }
        public string Day7CircleInfo { get; set; }
        public string Day8DayInfos { get; set; }
        public string Day8DayColors { get; set; }
        public string Day8CircleData { get; set; }
        public string Day8CircleInfo { get; set; }
        public string Day9DayInfos { get; set; }
        public string Day9DayColors { get; set; }
        public string Day9CircleData { get; set; }
        public string Day9CircleInfo { get; set; }
        public string Day10DayInfos { get; set; }
        public string Day10DayColors { get; set; }
        public string Day10CircleData { get; set; }
        public string Day10CircleInfo { get; set; }
        public string Day11DayInfos { get; set; }
        public string Day11DayColors { get; set; }
        public string Day11CircleData { get; set; }
        public string Day11CircleInfo { get; set; }
        public string Day12DayInfos { get; set; }
        public string Day12DayColors { get; set; }
        public string Day12CircleData { get; set; }
        public string Day12CircleInfo { get; set; }
        public string Day13DayInfos { get; set; }
        public string Day13DayColors { get; set; }
        public string Day13CircleData { get; set; }
        public string Day13CircleInfo { get; set; }
        public string Day14DayInfos { get; set; }
        public string Day14DayColors { get; set; }
        public string Day14CircleData { get; set; }
        public string Day14CircleInfo { get; set; }
        public string Day15DayInfos { get; set; }
        public string Day15DayColors { get; set; }
        public string Day15CircleData { get; set; }
        public string Day15CircleInfo { get; set; }
        public string Day16DayInfos { get; set; }
        public string Day16DayColors { get; set; }
        public string Day16CircleData { get; set; }
        public string Day16CircleInfo { get; set; }
        public string Day17DayInfos { get; set; }
        public string Day17DayColors { get; set; }
        public string Day17CircleData { get; set; }
        public string Day17CircleInfo { get; set; }
        public string Day18DayInfos { get; set; }
        public string Day18DayColors { get; set; }
        public string Day18CircleData { get; set; }
        public string Day18CircleInfo { get; set; }
        public string Day19DayInfos { get; set; }
        public string Day19DayColors { get; set; }
        public string Day19CircleData { get; set; }
        public string Day19CircleInfo { get; set; }
        public string Day20DayInfos { get; set; }
        public string Day20DayColors { get; set; }
        public string Day20CircleData { get; set; }
        public string Day20CircleInfo { get; set; }
        public string Day21DayInfos { get; set; }
        public string Day21DayColors { get; set; }
        public string Day21CircleData { get; set; }
        public string Day21CircleInfo { get; set; }
        public string Day22DayInfos { get; set; }
        public string Day22DayColors { get; set; }
        public string Day22CircleData { get; set; }
        public string Day22CircleInfo { get; set; }
        public string Day23DayInfos { get; set; }
        public string Day23DayColors { get; set; }
        public string Day23CircleData { get; set; }
        public string Day23CircleInfo { get; set; }
        public string Day24DayInfos { get; set; }
        public string Day24DayColors { get; set; }
        public string Day24CircleData { get; set; }
        public string Day24CircleInfo { get; set; }
        public string Day25DayInfos { get; set; }
        public string Day25DayColors { get; set; }
        public string Day25CircleData { get; set; }
        public string Day25CircleInfo { get; set; }
        public string Day26DayInfos { get; set; }
        public string Day26DayColors { get; set; }
        public string Day26CircleData { get; set; }
        public string Day26CircleInfo { get; set; }
        public string Day27DayInfos { get; set; }
        public string Day27DayColors { get; set; }
        public string Day27CircleData { get; set; }
        public string Day27CircleInfo { get; set; }
        public string Day28DayInfos { get; set; }
        public string Day28DayColors { get; set; }
        public string Day28CircleData { get; set; }
        public string Day28CircleInfo { get; set; }
        public string Day29DayInfos { get; set; }
        public string Day29DayColors { get; set; }
        public string Day29CircleData { get; set; }
        public string Day29CircleInfo { get; set; }
        public string Day30DayInfos { get; set; }
        public string Day30DayColors { get; set; }
        public string Day30CircleData { get; set; }
        public string Day30CircleInfo { get; set; }
        /// <summary>
        /// As in the other two classes, any of the Day31 strings may be null. Calling Split or
        /// Length on a null string throws NullReferenceException, so each slot needs a null check
        /// before it is parsed or measured.
        /// </summary>
        public string Day31DayInfos { get; set; }
        public string Day31DayColors { get; set; }
        public string Day31CircleData { get; set; }
        public string Day31CircleInfo { get; set; }
    }

    /// <summary>
    /// Holds one flat row of nullable members: reference numbers, flags, two integer measures, a
    /// TimeSpan, a name and a reducer value. Since every member is nullable, a new instance reads
    /// null everywhere, and callers decide what a missing value means.
    /// </summary>
    public class getAllAbsenceBooking_Result
    {
        /// <summary>
        /// refPerson, refAbsence, refIllness, refAbsApp and refWP are only int? numbers. The class
        /// does not tie them to other objects or check that they point at anything.
        /// </summary>
        public Nullable<int> refPerson { get; set; }
        public Nullable<System.DateTime> calendarDate { get; set; }
        /// <summary>
        /// colPercent and colMinute are independent int? values. No relation or range is enforced
        /// between them, so a percent above 100 or a negative minute count is stored as given.
        /// </summary>
        public Nullable<int> colPercent { get; set; }
        public Nullable<int> colMinute { get; set; }
        /// <summary>
        /// The flags are bool?, which has three states. if (isTemp == true) treats null as false,
        /// while if (isTemp != false) treats null as true, so the comparison chosen decides how a
        /// missing flag behaves. Also, !isTemp on null yields null, not true.
        /// </summary>
        public Nullable<bool> isTemp { get; set; }
        public Nullable<bool> ovrFD { get; set; }
        public Nullable<bool> isDayOff { get; set; }
        public Nullable<int> refAbsence { get; set; }
        public Nullable<bool> isHoliday { get; set; }
        public Nullable<bool> isIllness { get; set; }
        public Nullable<int> refIllness { get; set; }
        public Nullable<bool> isAbsApp { get; set; }
        public Nullable<int> refAbsApp { get; set; }
        /// <summary>
        /// TargetTime is TimeSpan?, and a TimeSpan can exceed 24 hours or be negative. For 26
        /// hours, TargetTime.Value.Hours returns only the hour component, 2, while TotalHours
        /// returns 26.
        /// </summary>
        public Nullable<System.TimeSpan> TargetTime { get; set; }
        /// <summary>
        /// showTemp is int? while isTemp is bool?, and C# has no conversion between int and bool.
        /// An expression comparing the two with == does not compile, so any mapping between them
        /// has to be written out.
        /// </summary>
        public Nullable<int> showTemp { get; set; }
        public Nullable<int> refWP { get; set; }
        /// <summary>
        /// absName is a string and may be null. String concatenation treats null as empty, but
        /// calling a method on it such as Trim() throws NullReferenceException.
        /// </summary>
        public string absName { get; set; }
        /// <summary>
        /// reducer is another int? with no range or unit enforced here. Any arithmetic using it
        /// follows the null-propagating rules, so a null reducer makes the whole expression null.
        /// </summary>
        public Nullable<int> reducer { get; set; }
    }

    /// <summary>
    /// Holds one wide row of person, account, profile and address-list members. Only Id and State
    /// are value types that cannot be null, so a new instance has Id 0, State 0 and null for every
    /// other property.
    /// </summary>
    public class getAllImportDataIntern_Result
    {
        public int Id { get; set; }
        /// <summary>
        /// Selected is bool? rather than bool, so a filter must decide whether null counts as
        /// selected. Where(r =&gt; r.Selected == true) skips null rows, while r.Selected != false
        /// keeps them.
        /// </summary>
        public Nullable<bool> Selected { get; set; }
        /// <summary>
        /// State is a plain int with no enum or range check. Any integer is stored as given,
        /// including the default 0 of an instance whose State was never set.
        /// </summary>
        public int State { get; set; }
        public Nullable<System.DateTime> ValidFrom { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string NamePrefix { get; set; }
        public string Title { get; set; }
        public string Birthname { get; set; }
        public Nullable<System.DateTime> Birthday { get; set; }
        public Nullable<System.DateTime> DateOfEntry { get; set; }
        public Nullable<System.DateTime> RecordingBegin { get; set; }
        /// <summary>
        /// MonthlyTargetHours and NumberOfHolidays are double?, whereas CarryOverFlexitime and
        /// CarryOverHolidays are float?. Mixing them promotes float to double: 0.1f widens to about
        /// 0.100000001490116, so an equality test across the two types can fail on values that look
        /// equal.
        /// </summary>
        public Nullable<double> MonthlyTargetHours { get; set; }
        public Nullable<System.DateTime> DateOfTermination { get; set; }
        public string UserProfile { get; set; }
        public string UserProfileElevated { get; set; }
        public Nullable<bool> HasLicenseEmployee { get; set; }
        public Nullable<bool> HasLicenseAU { get; set; }
        public Nullable<bool> HasLicenseExchSyncCal { get; set; }
        public Nullable<bool> HasLicenseAccessControl { get; set; }
        /// <summary>
        /// PersonalNo is a string here, so empty, blank or non-numeric text can all be stored.
        /// int.TryParse returns false for such text and leaves 0 in its out value, so a caller must
        /// check the return value before using the number.
        /// </summary>
        public string PersonalNo { get; set; }
        public Nullable<double> NumberOfHolidays { get; set; }
        /// <summary>
        /// CarryOverFlexitime is float?, which keeps about seven significant decimal digits. A
        /// value such as 1234.567891 is stored only approximately, and adding many small
        /// carry-overs in float can drift from the same sum done in double.
        /// </summary>
        public Nullable<float> CarryOverFlexitime { get; set; }
        public string CalculationTemplates { get; set; }
        public string HolidayProfile { get; set; }
        /// <summary>
        /// FirstDayOfMonth, Sex, FirstAt and LeaveType are int? values with no enum or range here.
        /// Any integer or null passes through unchanged, so the code that reads them must
        /// bound-check them.
        /// </summary>
        public Nullable<int> FirstDayOfMonth { get; set; }
        public Nullable<float> CarryOverHolidays { get; set; }
        public string AccessKey { get; set; }
        public string Department { get; set; }
        /// <summary>
        /// Groups, CalculationTemplates and the ESCal members are single strings. Any list a caller
        /// keeps in them has to be split by that caller, and a null value must be checked before
        /// Split is called.
        /// </summary>
        public string Groups { get; set; }
        public string Email { get; set; }
        public string LoginName { get; set; }
        public Nullable<int> Sex { get; set; }
        public string WorkingtimeProfile { get; set; }
        /// <summary>
        /// TimecardUser, GPSRequired, NoBookingImage, ExchSyncEvents and the HasLicense members are
        /// all bool?. Each needs the same explicit choice about null as Selected, because a plain
        /// if cannot test a bool? without == true, != false or GetValueOrDefault().
        /// </summary>
        public Nullable<bool> TimecardUser { get; set; }
        public string Password { get; set; }
        public Nullable<int> FirstAt { get; set; }
        public Nullable<int> LeaveType { get; set; }
        public Nullable<bool> GPSRequired { get; set; }
        public Nullable<bool> NoBookingImage { get; set; }
        public string ProfileRecognition { get; set; }
        public string ApplicationGroup { get; set; }
        /// <summary>
        /// The ESCal members come in Full and Alt variants, with Marked forms of the email lists,
        /// but the class keeps each as an unrelated string. Nothing here keeps a Full list and its
        /// Marked form in step, so code that edits one must update the other itself.
        /// </summary>
        public string ESCalEmailAddressesFull { get; set; }
        public string ESCalEmailAddressesFullMarked { get; set; }
        public string ESCalCalendarAddressesFull { get; set; }
        public string ESCalEmailAddressesAlt { get; set; }
        public string ESCalEmailAddressesAltMarked { get; set; }
        public string ESCalCalendarAddressesAlt { get; set; }
        public string ESCalBookingEmailAddressesFull { get; set; }
        public string ESCalBookingCalendarAddressesFull { get; set; }
        public string ESCalBookingEmailAddressesAlt { get; set; }
        public string ESCalBookingCalendarAddressesAlt { get; set; }
        public string ESAutoEmailAddress { get; set; }
        public Nullable<bool> ExchSyncEvents { get; set; }
        /// <summary>
        /// HasLicenseExchSyncAuto is one more bool? flag. Like the others, it starts as null, so a
        /// new instance reports neither true nor false for it until it is assigned.
        /// </summary>
        public Nullable<bool> HasLicenseExchSyncAuto { get; set; }
    }
}
