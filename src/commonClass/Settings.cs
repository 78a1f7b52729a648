namespace miraTra.commonClass
{
    using System.IO.IsolatedStorage;

    /// <summary>
    /// Provides static values for typical app settings.
    /// Add suitable values here to ensure consistency across app sessions.
    /// </summary>
    public static class Settings
    {
        /* 主選單 */
        // 功能選擇
        public static readonly Setting<string> mainMenuTask = new Setting<string>("mainMenuTask", "");

        // 站牌ID
        public static readonly Setting<string> stationID = new Setting<string>("stationID", "");

        // 站牌去程返程
        public static readonly Setting<string> stationDirection = new Setting<string>("stationDirection", "0");

        // BUS NODE 全域暫存
        public static readonly Setting<ClassBusNode> busNode = new Setting<ClassBusNode>("busNode", null);

        // 使用GPS
        public static readonly Setting<string> usingGPS = new Setting<string>("usingGPS", "No");



    }
}
