namespace Suite.Client.Av.Presentation
{
    /// <summary>
    /// Texts the antivirus shows on the taskbar button.
    /// </summary>
    internal static class Tray
    {
        public static string Title_UpdateDatabase_Msg => "Updating the virus database";
    }
}
