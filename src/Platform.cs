public static class Platform
{
    /// <summary>
    /// The quality the game runs at; the start sets it from the saved quality.
    /// </summary>
    public static HardwareLevel hardwareLevel = HardwareLevel.LEVEL_1;
}
