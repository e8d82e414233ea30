namespace UtilityHelper
{
    /// <summary>
    /// Who a file is made for, as MakeRcdb.CreateFile takes it: 0 a service user (assist blocks
    /// and params are left out), 1 the programming software itself.
    /// </summary>
    public static class UserTypeId
    {
        public const int Service = 0;
        public const int RCPS = 1;
    }

    /// <summary>
    /// The values of ModelNumberArgs.ModelType: 0 analog and digital zones together (six zone
    /// records), 1 analog only ('a' models: no digital channel records), 2 digital only (no analog
    /// channel records).
    /// </summary>
    public static class ModleTypeId
    {
        public const int SigleMode = 0;
        public const int DoubleMode = 1;
        public const int Conventional = 2;
    }

    /// <summary>
    /// Block ids of the database that MakeRcdb fills with default records; the same ids stand in
    /// ChannelDefaultDataFactory, DefaultDataFactory and OneTouchCallDefaultFactory.
    /// </summary>
    public enum BlockId
    {
        DigitChannel = 1,
        Contact = 3,
        TxChannelAsInseparability = 4,
        Zone = 7,
        ZONEALIAS = 8,
        OneTouchCall = 807,
        B808 = 808,
        QI = 921,
        CPSX = 954,
    }
}
