namespace DirectX
{
    /// <summary>
    /// What the Windows Forms SDK generates for .NET 6 and later, of the defaults that net48 has.
    /// </summary>
    internal static class ApplicationConfiguration
    {
        public static void Initialize()
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
