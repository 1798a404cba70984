namespace DirectX;

static class Program
{
    /// <summary>
    /// Windows Forms and its COM calls need a single-threaded apartment.
    /// </summary>
    [STAThread]
    static void Main()
    {
        // To customize application configuration such as set high DPI settings or default font,
        // see https://aka.ms/applicationconfiguration
        ApplicationConfiguration.Initialize();
        Application.Run(new DXForm());
    }
}
