/*
 * Declares the int-backed enumerations the program uses for states, codes, levels, ranks and menu
 * entries. Because each enum is backed by int, any int can be cast to any of them even when no
 * member has that value, so Enum.IsDefined or a range check is needed to accept only named values.
 * Some enums start at a negative or nonzero value, which changes what default(T) means for them.
 */
namespace App
{
    public enum ToggleMode : int
    {
        /// <summary>
        /// ToggleMode and SwitchState both map Off to 0 and On to 1, but they are separate types,
        /// so converting between them needs an explicit cast.
        /// </summary>
        Off = 0,
        On = 1,
    }

    public enum ScoringStage : int
    {
        Stage0 = 0,
        Stage1 = 1,
        Stage2 = 2,
        Stage3 = 3,
        Stage4 = 4,
        Stage5 = 5,
        Stage6 = 6,
        Stage7 = 7,
        Stage8 = 8,
    }

    public enum LoadState : int
    {
        Idle = 0,
        Loading = 1,
        Loaded = 2,
    }

    public enum DisplayMode : int
    {
        Compact = 0,
        Normal = 1,
        Wide = 2,
    }

    public enum ErrorCode : int
    {
        /// <summary>
        /// ErrorNone is 0, so default(ErrorCode) and any field that was never set read as
        /// ErrorNone.
        /// </summary>
        ErrorNone = 0,
        Error1 = 1,
        Error2 = 2,
        Error3 = 3,
        Error4 = 4,
        Error5 = 5,
        Error6 = 6,
        Error7 = 7,
        Error8 = 8,
        Error9 = 9,
        Error10 = 10,
        Error11 = 11,
        Error12 = 12,
        Error13 = 13,
        Error14 = 14,
        Error15 = 15,
        Error16 = 16,
        Error17 = 17,
        Error18 = 18,
        Error19 = 19,
        Error20 = 20,
        Error21 = 21,
        Error22 = 22,
        Error23 = 23,
        Error24 = 24,
        Error25 = 25,
        Error26 = 26,
        Error27 = 27,
        Error28 = 28,
    }

    public enum ViewState : int
    {
        Hidden = 0,
        Visible = 1,
        Disabled = 2,
        Focused = 3,
        Selected = 4,
    }

    public enum CompareResult : int
    {
        /// <summary>
        /// Less is -1 and no member lies below it, so casting any other negative int gives a value
        /// with no named member.
        /// </summary>
        Less = -1,
        Equal = 0,
        Greater1 = 1,
        Greater2 = 2,
        Greater3 = 3,
        Greater4 = 4,
        Greater5 = 5,
    }

    public enum ButtonKind : int
    {
        Ok = 0,
        Cancel = 1,
        Yes = 2,
        No = 3,
        Retry = 4,
        Close = 5,
        Help = 6,
    }

    public enum ProductCode : int
    {
        /// <summary>
        /// Codes run from 0 to 74 with no gaps, so a range check of 0 to 74 accepts exactly the
        /// named members.
        /// </summary>
        Code0 = 0,
        Code1 = 1,
        Code2 = 2,
        Code3 = 3,
        Code4 = 4,
        Code5 = 5,
        Code6 = 6,
        Code7 = 7,
        Code8 = 8,
        Code9 = 9,
        Code10 = 10,
        Code11 = 11,
        Code12 = 12,
        Code13 = 13,
        Code14 = 14,
        Code15 = 15,
        Code16 = 16,
        Code17 = 17,
        Code18 = 18,
        Code19 = 19,
        Code20 = 20,
        Code21 = 21,
        Code22 = 22,
        Code23 = 23,
        Code24 = 24,
        Code25 = 25,
        Code26 = 26,
        Code27 = 27,
        Code28 = 28,
        Code29 = 29,
        Code30 = 30,
        Code31 = 31,
        Code32 = 32,
        Code33 = 33,
        Code34 = 34,
        Code35 = 35,
        Code36 = 36,
        Code37 = 37,
        Code38 = 38,
        Code39 = 39,
        Code40 = 40,
        Code41 = 41,
        Code42 = 42,
        Code43 = 43,
        Code44 = 44,
        Code45 = 45,
        Code46 = 46,
        Code47 = 47,
        Code48 = 48,
        Code49 = 49,
        Code50 = 50,
        Code51 = 51,
        Code52 = 52,
        Code53 = 53,
        Code54 = 54,
        Code55 = 55,
        Code56 = 56,
        Code57 = 57,
        Code58 = 58,
        Code59 = 59,
        Code60 = 60,
        Code61 = 61,
        Code62 = 62,
        Code63 = 63,
        Code64 = 64,
        Code65 = 65,
        Code66 = 66,
        Code67 = 67,
        Code68 = 68,
        Code69 = 69,
        Code70 = 70,
        Code71 = 71,
        Code72 = 72,
        Code73 = 73,
        Code74 = 74,
    }

    /// <summary>
    /// Levels run from 0 to 5 with no gaps; comparisons by size order Notice below Warning.
    /// </summary>
    public enum AlertLevel : int
    {
        Info = 0,
        Notice = 1,
        /// <summary>
        /// None has the value 2, so in numeric comparisons it ranks above Notice and below Warning
        /// rather than lowest.
        /// </summary>
        None = 2,
        Warning = 3,
        Severe = 4,
        Critical = 5,
    }

    public enum ColorScheme : int
    {
        Default = 0,
        Light = 1,
        Dark = 2,
        Blue = 3,
        Green = 4,
        Amber = 5,
        Custom = 6,
    }

    public enum Alignment : int
    {
        /// <summary>
        /// Unknown is -1, so default(Alignment) is Left, not Unknown.
        /// </summary>
        Unknown = -1,
        Left = 0,
        Center = 1,
        Right = 2,
    }

    public enum SwitchState : int
    {
        Off = 0,
        On = 1,
    }

    public enum MenuItem2 : int
    {
        File = 0,
        Edit = 1,
        View = 2,
        Insert = 3,
        Format = 4,
        Tools = 5,
        Table = 6,
        Window = 7,
        Help = 8,
        Export = 9,
        Import = 10,
        Print = 11,
        Share = 12,
        Settings = 13,
        Account = 14,
        /// <summary>
        /// Values 15 to 18 name states, yet they continue the same numbering as the menu entries
        /// before them.
        /// </summary>
        Expanded = 15,
        Collapsed = 16,
        Selected = 17,
        Focused = 18,
    }

    public enum PaymentStatus : int
    {
        Pending = 0,
        Paid = 1,
        Failed = 2,
        Refunded = 3,
        Cancelled = 4,
        Expired = 5,
        Disputed = 6,
        Voided = 7,
    }

    public enum Direction : int
    {
        Descending = -1,
        /// <summary>
        /// None is 0, so default(Direction) is None.
        /// </summary>
        None = 0,
        Ascending = 1,
        Both = 2,
        Random = 3,
    }

    public enum Tier : int
    {
        Tier0 = 0,
        Tier1 = 1,
        Tier2 = 2,
        Tier3 = 3,
        Tier4 = 4,
        Tier5 = 5,
        Tier6 = 6,
    }

    public enum Rank : int
    {
        /// <summary>
        /// Numbering starts at 1, so default(Rank) is 0, which matches no named member.
        /// </summary>
        Rank1 = 1,
        Rank2 = 2,
        Rank3 = 3,
        Rank4 = 4,
        Rank5 = 5,
        Rank6 = 6,
        Rank7 = 7,
        Rank8 = 8,
        Rank9 = 9,
        Rank10 = 10,
        Rank11 = 11,
        Rank12 = 12,
        Rank13 = 13,
        Rank14 = 14,
        Rank15 = 15,
        Rank16 = 16,
        Rank17 = 17,
        Rank18 = 18,
        Rank19 = 19,
        Rank20 = 20,
        Rank21 = 21,
    }

    public enum LegacyCode : int
    {
        /// <summary>
        /// Each A and B pair shares one value, so the two names compare equal and cannot be told
        /// apart at run time, and ToString on such a value returns one of the two names without
        /// specifying which.
        /// </summary>
        LegacyA0 = 0,
        LegacyB0 = 0,
        LegacyA1 = 1,
        LegacyB1 = 1,
        LegacyA2 = 2,
        LegacyB2 = 2,
        LegacyA3 = 3,
        LegacyB3 = 3,
        LegacyA4 = 4,
        LegacyB4 = 4,
        LegacyA5 = 5,
        LegacyB5 = 5,
        LegacyA6 = 6,
        LegacyB6 = 6,
        LegacyA7 = 7,
        LegacyB7 = 7,
    }
}
